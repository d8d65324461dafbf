/*
 * Builds a signal-analysis graph on channel 1 of a sound card, runs it block by block and passes
 * its results to a LAN communication object. The constructor only stores settings. run creates
 * every block, wires them in Connect and then stays in Compute until running is cleared; after
 * that the sound card is disposed and all blocks are freed. The graph has third-octave and octave
 * banks from 400 Hz to 10 kHz at the full rate and the same banks from 25 Hz to 315 Hz on a signal
 * resampled to a 24th of the rate. It also has A, C and unweighted broadband chains, peak and
 * overload detection, and an FFT of an upsampled signal. The public setters act on blocks that
 * only exist once run has built them.
 */
using System;

using ZALRERIX.Sound;
namespace ZALRERIX.Applications
{
	/// <summary>
	/// Every processing block is a field that stays null until run assigns it, so Reset, PC, the
	/// setters and Free throw NullReferenceException if called before run.
	/// </summary>
	public class Machine
	{
		// Classes
		private ISoundCard      soundCard;
		// Class pointing to current sound card
		private ISoundCard      actualSoundCard;
		// Filter bank
		private AWeighting      aWeighting;
		private CWeighting      cWeighting;
        // Filter bank 25 Hz - 315 Hz
        private Resampling2000  cpbResampling;
        /// <summary>
        /// The noFilters value of this bank sets the width of the squarer, RMS and Leq banks
        /// created after it, so it must be built first.
        /// </summary>
        private CPBFilterbank   cpbFilters3;                // 1/3 oct bandpass filters
		private SquarerBank     squarersSpectra3;           // Squarer bank
		private RMSDetectorBank rmsDetectorsSpectra3;       // RMS detector bank
		private LeqDetectorBank leqDetectorsSpectra3;       // Leq detector bank
		
		private CPBFilterbank   cpbFilters1;                // Octave bandpass filters
		private SquarerBank     squarersSpectra1;           // Squarer bank
		private RMSDetectorBank rmsDetectorsSpectra1;       // RMS detector bank
		private LeqDetectorBank leqDetectorsSpectra1;       // Leq detector bank
        
        /// <summary>
        /// The _2000 banks are fed from cpbResampling rather than the raw channel, so they are
        /// built for fs/24 and blocks of length/24.
        /// </summary>
        private CPBFilterbank   cpbFilters3_2000;           // 1/3 oct bandpass filters
		private SquarerBank     squarersSpectra3_2000;      // Squarer bank
		private RMSDetectorBank rmsDetectorsSpectra3_2000;  // RMS detector bank
		private LeqDetectorBank leqDetectorsSpectra3_2000;  // Leq detector bank
        
        private CPBFilterbank   cpbFilters1_2000;           // Octave bandpass filters
		private SquarerBank     squarersSpectra1_2000;      // Squarer bank
		private RMSDetectorBank rmsDetectorsSpectra1_2000;  // RMS detector bank
		private LeqDetectorBank leqDetectorsSpectra1_2000;  // Leq detector bank

        /// <summary>
        /// Z is the unweighted channel taken straight from the sound card and A is the output of
        /// the A-weighting filter; SetRmsAveragingBB sets the S detectors to slow and the F
        /// detectors to fast.
        /// </summary>
        private Squarer         squarersBroadBandZ;         // Squarers
        private Squarer         squarersBroadBandA;
        private RMSDetector     rmsDetectorsBroadBandZS;    // RMS detectors
        private RMSDetector     rmsDetectorsBroadBandZF;
        private RMSDetector     rmsDetectorsBroadBandAS;
        private RMSDetector     rmsDetectorsBroadBandAF;
        /// <summary>
        /// The statistics detectors read the fast RMS outputs (rmsOutput), not the squared signal,
        /// so they follow the F detectors' averaging.
        /// </summary>
        private StatisticsDetector statisticsDetectorZ;
        private StatisticsDetector statisticsDetectorA;
        private LeqDetector     leqDetectorsBroadBandZ;     // Leq detector
        private LeqDetector     leqDetectorsBroadBandA;     // Leq detector
        private OverloadDetector overloadDetector;          // Overload detector
        /// <summary>
        /// Fed by the C-weighted signal, not by Z or A.
        /// </summary>
        private PeakDetector    peakDetectorsBroadBand;      // Peak detectors
        private ResamplingFftClass upsampling;                   // Upsample class
        private FFTClass        fft;
		private ILANCom         lanCom;           // TCP/IP over LAN communication class

        /// <summary>
        /// fs and length are divided by 24 for the resampled banks; recordLength sizes every
        /// squarer and detector.
        /// </summary>
        private int             fs;
		private int             recordLength;
		private int             length;

		/// <summary>
		/// Timing data for the last processed pass: start ticks, end ticks, elapsed milliseconds
		/// and a running count of passes.
		/// </summary>
		private long[] ret = new long[4];

		/// <summary>
		/// Compute keeps looping while this is true; setting it to false from outside ends the
		/// loop, disposes the sound card and frees all blocks.
		/// </summary>
		public bool running;
		
		private int nAverages;
		private double gain;

		/// <summary>
		/// Only stores its arguments, so nAverages and gain take effect when run applies them.
		/// </summary>
		public Machine(ILANCom lanCom, 
		               ISoundCard soundCard, 
		               int fs, 
		               int recordLength, 
		               int length, 
		               int nAverages,
		               double gain)
		{
			this.lanCom = lanCom;
			
			this.soundCard = soundCard;
			
			this.fs = fs;
			this.recordLength = recordLength;
			this.length = length;
			
			this.nAverages = nAverages;
			this.gain = gain;
		}
		
		/// <summary>
		/// Blocks the caller, because it ends by entering the Compute loop and returns only after
		/// running is cleared and everything is freed.
		/// </summary>
		public void run()
		{
			// Filter bank 400 Hz to 10 kHz
			const double lowerCenterFreq3 = 400.0;	
			const double upperCenterFreq3 = 10000.0;
			
			cpbFilters3 = new CPBFilterbank(OctaveFilterType.ThirdOctave, 
			                                lowerCenterFreq3, 
			                                upperCenterFreq3, 
			                                fs);
			cpbFilters3.Initialize(1, length);
			
			squarersSpectra3 = new SquarerBank(recordLength, 
			                                   cpbFilters3.noFilters, 
			                                   48);
			
			rmsDetectorsSpectra3 = new RMSDetectorBank(1, 
			                                           recordLength, 
			                                           cpbFilters3.noFilters);
			
			leqDetectorsSpectra3 = new LeqDetectorBank(recordLength, 
			                                           cpbFilters3.noFilters);
			
			// Filterbank octaves 400 Hz to 10 kHz
			cpbFilters1 = new CPBFilterbank(OctaveFilterType.Octave, 
			                                lowerCenterFreq3, 
			                                upperCenterFreq3, 
			                                fs);
			cpbFilters1.Initialize(1, length);

			squarersSpectra1 = new SquarerBank(recordLength, 
			                                   cpbFilters1.noFilters, 
			                                   48);

			rmsDetectorsSpectra1 = new RMSDetectorBank(1, 
			                                           recordLength, 
			                                           cpbFilters1.noFilters);

			leqDetectorsSpectra1 = new LeqDetectorBank(recordLength, 
			                                           cpbFilters1.noFilters);

			
			// Filter bank 25 Hz to 315 Hz
            cpbResampling = new Resampling2000(length);

			// Integer division truncates, so fs and length should be multiples of 24. For example,
			// fs 48000 and length 4800 give 2000 and 200. The squarer bank's 48 is divided by 24
			// in the same way, giving 2.
			const double lowerCenterFreq3_2000 = 25.0;	
			const double upperCenterFreq3_2000 = 315.0;
			
			cpbFilters3_2000 = new CPBFilterbank(OctaveFilterType.ThirdOctave, 
			                                     lowerCenterFreq3_2000, 
			                                     upperCenterFreq3_2000, 
			                                     fs/24);
			cpbFilters3_2000.Initialize(1, length/24);
			
			squarersSpectra3_2000 = new SquarerBank(recordLength, 
			                                        cpbFilters3_2000.noFilters, 
			                                        48/24);
			
			rmsDetectorsSpectra3_2000 = new RMSDetectorBank(1, 
			                                                recordLength, 
			                                                cpbFilters3_2000.noFilters);
			
			leqDetectorsSpectra3_2000 = new LeqDetectorBank(recordLength, 
			                                                cpbFilters3_2000.noFilters);

            // Filterbank octaves 25 Hz to 315 Hz
			cpbFilters1_2000 = new CPBFilterbank(OctaveFilterType.Octave, 
			                                     lowerCenterFreq3_2000, 
			                                     upperCenterFreq3_2000, 
			                                     fs/24);
			cpbFilters1_2000.Initialize(1, length/24);

			squarersSpectra1_2000 = new SquarerBank(recordLength, 
			                                        cpbFilters1_2000.noFilters, 
			                                        48/24);

			rmsDetectorsSpectra1_2000 = new RMSDetectorBank(1, 
			                                                recordLength, 
			                                                cpbFilters1_2000.noFilters);

			leqDetectorsSpectra1_2000 = new LeqDetectorBank(recordLength, 
			                                                cpbFilters1_2000.noFilters);

			
			// A-weighting filter
			aWeighting = new AWeighting(length, 0);

            // C-weighting filter
            cWeighting = new CWeighting(length, 0);
			
            // Squarers
			squarersBroadBandZ = new Squarer(length, recordLength);
			squarersBroadBandA = new Squarer(length, recordLength);

			// Statistics detector
			statisticsDetectorZ = new StatisticsDetector(recordLength);
			statisticsDetectorA = new StatisticsDetector(recordLength);
			
			// RMS detectors
			rmsDetectorsBroadBandZS = new RMSDetector(1, recordLength);
			rmsDetectorsBroadBandZF = new RMSDetector(1, recordLength);
			rmsDetectorsBroadBandAS = new RMSDetector(1, recordLength);
			rmsDetectorsBroadBandAF = new RMSDetector(1, recordLength);

			// Leq detectors
			leqDetectorsBroadBandZ = new LeqDetector(recordLength);
			leqDetectorsBroadBandA = new LeqDetector(recordLength);

			// Overload detector
			overloadDetector = new OverloadDetector(length);

			// Peak detector			
			peakDetectorsBroadBand = new PeakDetector(length);

			// Upsampling
			upsampling = new ResamplingFftClass(length);

			// FFT Analysis
			fft = new FFTClass(length);


			// For phone
			actualSoundCard = soundCard;
			
			// Average
			fft.SetAveraging(nAverages);
			
			// Set gain
			lanCom.SetSystemGain(gain);
			
			// The same gain reaches lanCom and both statistics detectors; SetSystemGain updates
			// the same three targets later.
			statisticsDetectorZ.SetSystemGain(gain);
			statisticsDetectorA.SetSystemGain(gain);

			// Connect
			Connect();
			
			// Compute
			Compute();
		}
		
		/// <summary>
		/// Only links each block's input to another block's output; no samples move until Compute.
		/// Every source traces back to channel 1, either directly or through the weighting,
		/// resampling or upsampling blocks.
		/// </summary>
		private void Connect()
		{
			//#-----------------------------
			// Broad band
			//#-----------------------------
			aWeighting.Connect(actualSoundCard.Output(1));
			
            // C-weighted
            cWeighting.Connect(actualSoundCard.Output(1));
            
			// Resampling for 25 - 315 Hz
			cpbResampling.Connect(actualSoundCard.Output(1));
			
			// 1/3 octave bank
			cpbFilters3.Connect(actualSoundCard.Output(1));

            // Octave bank
			cpbFilters1.Connect(actualSoundCard.Output(1));

			// 1/3 octave bank 25 - 315 Hz			
			cpbFilters3_2000.Connect(cpbResampling.Output);

            // Octave bank 25 - 315 Hz
			cpbFilters1_2000.Connect(cpbResampling.Output);

			// Upsampling signal
			upsampling.Connect(actualSoundCard.Output(1));

			// FFT-Analyse
			fft.Connect(upsampling.Output);

			// 1/3 octave connected to squarer and Leq and rms detector
			squarersSpectra3.Connect(cpbFilters3.Output);
			// One squarer bank feeds both the RMS and the Leq bank, so both detectors see the same
			// squared band signals.
			rmsDetectorsSpectra3.Connect(squarersSpectra3.Output);
			leqDetectorsSpectra3.Connect(squarersSpectra3.Output);
			
			squarersSpectra1.Connect(cpbFilters1.Output);
			rmsDetectorsSpectra1.Connect(squarersSpectra1.Output);
			leqDetectorsSpectra1.Connect(squarersSpectra1.Output);
			
			// 25 Hz - 315 Hz
			squarersSpectra3_2000.Connect(cpbFilters3_2000.Output);
			rmsDetectorsSpectra3_2000.Connect(squarersSpectra3_2000.Output);
			leqDetectorsSpectra3_2000.Connect(squarersSpectra3_2000.Output);

			squarersSpectra1_2000.Connect(cpbFilters1_2000.Output);
			rmsDetectorsSpectra1_2000.Connect(squarersSpectra1_2000.Output);
			leqDetectorsSpectra1_2000.Connect(squarersSpectra1_2000.Output);
			
			// Z-weighted
			squarersBroadBandZ.Connect(actualSoundCard.Output(1));
		
			// A-weighted
			squarersBroadBandA.Connect(aWeighting.Output);

			// Z-weighted
			rmsDetectorsBroadBandZS.Connect(squarersBroadBandZ.Output);
			rmsDetectorsBroadBandZF.Connect(squarersBroadBandZ.Output);
			
			// A-weighted
			rmsDetectorsBroadBandAS.Connect(squarersBroadBandA.Output);
			rmsDetectorsBroadBandAF.Connect(squarersBroadBandA.Output);
			
			// Statistics detector
			statisticsDetectorZ.Connect(rmsDetectorsBroadBandZF.rmsOutput);
			// The statistics inputs come from the fast RMS detectors' rmsOutput, while lanCom
			// receives those detectors' Output.
			statisticsDetectorA.Connect(rmsDetectorsBroadBandAF.rmsOutput);

			// Z-weighted
			leqDetectorsBroadBandZ.Connect(squarersBroadBandZ.Output);
			
			// A-weighted
			leqDetectorsBroadBandA.Connect(squarersBroadBandA.Output);
		
            // C-weighted
     	    peakDetectorsBroadBand.Connect(cWeighting.Output);

			// Overload index
			overloadDetector.Connect(actualSoundCard.Output(1));

			//#-----------------------------
			// Connections for network
			//#-----------------------------
			lanCom.Connect(rmsDetectorsSpectra1_2000.Output, (int)ExpectedInput.rmsSpectrum1);
			// Each spectrum uses two consecutive input slots: the 25–315 Hz part at the base index
			// and the 400 Hz–10 kHz part at base + 1.
			lanCom.Connect(rmsDetectorsSpectra1.Output, (int)ExpectedInput.rmsSpectrum1 + 1);
			lanCom.Connect(rmsDetectorsSpectra3_2000.Output, (int)ExpectedInput.rmsSpectrum3);
			lanCom.Connect(rmsDetectorsSpectra3.Output, (int)ExpectedInput.rmsSpectrum3 + 1);
			
			lanCom.Connect(leqDetectorsSpectra1_2000.Output, (int)ExpectedInput.leqSpectrum1);
			lanCom.Connect(leqDetectorsSpectra1.Output, (int)ExpectedInput.leqSpectrum1 + 1);
			lanCom.Connect(leqDetectorsSpectra3_2000.Output, (int)ExpectedInput.leqSpectrum3);
			lanCom.Connect(leqDetectorsSpectra3.Output, (int)ExpectedInput.leqSpectrum3 + 1);

			// RMS
			lanCom.Connect(rmsDetectorsBroadBandZS.Output, (int)ExpectedInput.rmsZS);
			lanCom.Connect(rmsDetectorsBroadBandZF.Output, (int)ExpectedInput.rmsZF);
			lanCom.Connect(rmsDetectorsBroadBandAS.Output, (int)ExpectedInput.rmsAS);
			lanCom.Connect(rmsDetectorsBroadBandAF.Output, (int)ExpectedInput.rmsAF);
			
			// Leq
			lanCom.Connect(leqDetectorsBroadBandZ.Output, (int)ExpectedInput.leqZ);
			lanCom.Connect(leqDetectorsBroadBandA.Output, (int)ExpectedInput.leqA);

			// Peak
			lanCom.Connect(peakDetectorsBroadBand.Output, (int)ExpectedInput.peak);
			
			// Statistics
			lanCom.Connect(statisticsDetectorZ.Output, (int)ExpectedInput.statisticsZ);
			lanCom.Connect(statisticsDetectorA.Output, (int)ExpectedInput.statisticsA);
			
			// Overload
			lanCom.Connect(overloadDetector.Output, (int)ExpectedInput.overload);
			
			// Autospectrum
			lanCom.Connect(fft.Output, (int)ExpectedInput.autospectrum);
		}
		
		/// <summary>
		/// The sound card is computed on every pass, even when no client is connected, and a
		/// connection is awaited whenever lanCom reports it is ready. While connected, each block
		/// runs after the block that feeds it, and lanCom.Compute runs last, after all the blocks
		/// connected to it. Without a connection the thread sleeps 1 ms so the loop does not spin.
		/// </summary>
		private void Compute()
		{
			running = true;
			while(running) {
				actualSoundCard.Compute();
				 if (lanCom.ReadyForConnection()) {
					lanCom.WaitForConnection();
				}
				
				if (lanCom.Connected()) {
					// Start timestamp of the processing pass, read back through Timing.
					ret[0] = DateTime.Now.Ticks;
					
					// A-weighting filter
					aWeighting.Compute();
					
                    cWeighting.Compute();
                    
					// 1/3 octave bank
					cpbFilters3.Compute();
					
					// Octave bank
					cpbFilters1.Compute();
					
                    // Must run before the two _2000 banks that read its output; the full-rate
                    // banks above do not depend on it.
                    cpbResampling.Compute();
                    
                    // 1/3 octave bank
					cpbFilters3_2000.Compute();
					
					// Octave bank
					cpbFilters1_2000.Compute();
					
					// Runs before the FFT, which is connected to its output.
					upsampling.Compute();
					
					// FFT analysis
					fft.Compute();
					
					// Squarers
					squarersSpectra3.Compute();
					
					// RMS analysers
					rmsDetectorsSpectra3.Compute();
					
					// Leq analysers
					leqDetectorsSpectra3.Compute();
					
					// Squarers
					squarersSpectra1.Compute();
					
					// RMS analysers
					rmsDetectorsSpectra1.Compute();
					
					// Leq analysers
					leqDetectorsSpectra1.Compute();

					// Squarers
					squarersSpectra3_2000.Compute();
					
					// RMS analysers
					rmsDetectorsSpectra3_2000.Compute();
					
					// Leq analysers
					leqDetectorsSpectra3_2000.Compute();
					
					// Squarers
					squarersSpectra1_2000.Compute();
					
					// RMS analysers
					rmsDetectorsSpectra1_2000.Compute();
					
					// Leq analysers
					leqDetectorsSpectra1_2000.Compute();

					// Squarers
					squarersBroadBandZ.Compute();
					squarersBroadBandA.Compute();
					
					// RMS analysers
					rmsDetectorsBroadBandZS.Compute();
					rmsDetectorsBroadBandZF.Compute();
					rmsDetectorsBroadBandAS.Compute();
					rmsDetectorsBroadBandAF.Compute();

					// Statistics analyser
					statisticsDetectorZ.Compute();
					statisticsDetectorA.Compute();
					
					// Leq analysers
					leqDetectorsBroadBandZ.Compute();
					leqDetectorsBroadBandA.Compute();
					
					// Peak detector
					peakDetectorsBroadBand.Compute();
					
					// Overload detector
					overloadDetector.Compute();
					
					//#-----------------------------
					// Compute Lan com
					//#-----------------------------
					lanCom.Compute();
					
					// End timestamp, taken after lanCom.Compute so the measured time covers the
					// whole pass.
					ret[1] = DateTime.Now.Ticks;
					
					// Ticks are 100 ns units, so dividing by 10000 gives milliseconds; for
					// example, 250000 ticks gives 25 ms.
					ret[2] = (ret[1] - ret[0]) / 10000;
					// Counts only passes made while connected; nothing here resets it.
					ret[3]++;
				} 
				else {
					 // Without this pause the loop would poll the sound card and lanCom with no
					 // delay.
					 System.Threading.Thread.Sleep(1);
				}
			}
			// Reached only after running turns false; the sound card is disposed before the blocks
			// are freed.
			soundCard.Dispose();
			Free();
		}
		
		/// <summary>
		/// Clears the FFT as well as both statistics detectors, whereas ResetStatistics leaves the
		/// FFT untouched.
		/// </summary>
		public void Reset()
		{
			fft.Reset();
			
			statisticsDetectorZ.Reset();
			statisticsDetectorA.Reset();
		}
		
		public void ResetStatistics()
		{
			statisticsDetectorZ.Reset();
			statisticsDetectorA.Reset();
		}
		
		/// <summary>
		/// Forwards the call to the upsampling block, the FFT and both statistics detectors.
		/// </summary>
		public void PC()
		{
			upsampling.PC();
			fft.PC();			
			statisticsDetectorZ.PC();
			statisticsDetectorA.PC();
		}
		
		public void SetFftAveraging(int nAverages)
		{
			fft.SetAveraging(nAverages);
		}
		
		/// <summary>
		/// Sets each broadband detector to the averaging its name carries and touches only these
		/// four; SetRmsAveraging handles the spectral banks.
		/// </summary>
		public void SetRmsAveragingBB()
		{
			rmsDetectorsBroadBandZS.SetAveraging(RMSDetector.Averaging.Slow);
			rmsDetectorsBroadBandZF.SetAveraging(RMSDetector.Averaging.Fast);
			rmsDetectorsBroadBandAS.SetAveraging(RMSDetector.Averaging.Slow);
			rmsDetectorsBroadBandAF.SetAveraging(RMSDetector.Averaging.Fast);
		}
		
		/// <summary>
		/// Applies one averaging mode to all four spectral RMS banks, the two full-rate ones and
		/// the two resampled ones alike.
		/// </summary>
		public void SetRmsAveraging(RMSDetector.Averaging averaging)
		{
			rmsDetectorsSpectra1.SetAveraging(averaging);
			rmsDetectorsSpectra3.SetAveraging(averaging);
			
			// RMS detectors with 25 Hz - 315 Hz resampled input
			rmsDetectorsSpectra1_2000.SetAveraging(averaging);
			rmsDetectorsSpectra3_2000.SetAveraging(averaging);
		}
		
		/// <summary>
		/// Updates the same three targets as the setup in run.
		/// </summary>
		public void SetSystemGain(double gain)
		{
			lanCom.SetSystemGain(gain);
			
			statisticsDetectorZ.SetSystemGain(gain);
			statisticsDetectorA.SetSystemGain(gain);
		}
		
		/// <summary>
		/// Goes to the stored soundCard, which is the same object that actualSoundCard refers to
		/// after run.
		/// </summary>
		public void SetIpAddress(string ipAddress)
		{
			soundCard.SetIpAddress(ipAddress);
		}
			
		/// <summary>
		/// Returns the ret field itself, so the caller's array keeps changing as Compute runs.
		/// </summary>
		public long[] Timing()
		{
			return ret;
		}

		/// <summary>
		/// Frees every block created in run but not lanCom; the sound card is disposed separately
		/// in Compute, which calls this once its loop ends.
		/// </summary>
		public void Free()
		{
			// Free memory
			cpbFilters3.Free();
			squarersSpectra3.Free();
			rmsDetectorsSpectra3.Free();
			leqDetectorsSpectra3.Free();
			
			cpbFilters1.Free();
			squarersSpectra1.Free();
			rmsDetectorsSpectra1.Free();
			leqDetectorsSpectra1.Free();
			
			// Free memory
			cpbResampling.Free();
			
			// From 25 - 315 Hz
			cpbFilters3_2000.Free();
			squarersSpectra3_2000.Free();
			rmsDetectorsSpectra3_2000.Free();
			leqDetectorsSpectra3_2000.Free();
			
			cpbFilters1_2000.Free();
			squarersSpectra1_2000.Free();
			rmsDetectorsSpectra1_2000.Free();
			leqDetectorsSpectra1_2000.Free();
			
			// Free memory
			aWeighting.Free();
            cWeighting.Free();
			squarersBroadBandZ.Free();
			squarersBroadBandA.Free();
			statisticsDetectorZ.Free();
			statisticsDetectorA.Free();
			
			// Free memory
			rmsDetectorsBroadBandZS.Free();
			rmsDetectorsBroadBandZF.Free();
			rmsDetectorsBroadBandAS.Free();
			rmsDetectorsBroadBandAF.Free();
			
			// Free memory
			leqDetectorsBroadBandZ.Free();
			leqDetectorsBroadBandA.Free();
			peakDetectorsBroadBand.Free();
			overloadDetector.Free();
			
			// Free memory
			upsampling.Free();
			fft.Free();
		}
	}
}
