/*
 * Runs each ZALRERIX.Sound block in ChainRulesTests through the same steps: copy doubles into
 * unmanaged memory with Native, Connect that pointer, Compute, copy Output back with Read, then
 * Free the block. The inputs are sines, steps and chosen level sequences, and each test checks its
 * result against a stated range. Each test frees the memory it gets from Native with
 * Marshal.FreeHGlobal itself.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZALRERIX.Sound;

namespace ZALRERIX.Applications.Tests
{
    /// <summary>
    /// The rules that Machine's chain rests on, block by block.
    /// </summary>
    public class ChainRulesTests
    {
        /// <summary>
        /// Blocks are connected by pointer, so the data is copied into unmanaged memory, which the
        /// caller owns and must free.
        /// </summary>
        internal static nint Native(double[] data)
        {
            nint pointer = Marshal.AllocHGlobal(data.Length * sizeof(double));
            Marshal.Copy(data, 0, pointer, data.Length);
            return pointer;
        }

        /// <summary>
        /// Copies count doubles from a block's output pointer, so count must not exceed what the
        /// block wrote.
        /// </summary>
        internal static double[] Read(nint pointer, int count)
        {
            double[] data = new double[count];
            Marshal.Copy(pointer, data, 0, count);
            return data;
        }

        /// <summary>
        /// Sample n is amplitude·sin(2πfn/fs); for example, f = 1000 and fs = 48000 give 48 samples
        /// a period.
        /// </summary>
        internal static double[] Sine(double f, double fs, double amplitude, int count) =>
            Enumerable.Range(0, count).Select(n => amplitude * Math.Sin(2 * Math.PI * f * n / fs)).ToArray();

        /// <summary>
        /// Output-to-input power ratio in dB over the second half of each signal only, where a
        /// filter's response has built up; halving the amplitude gives about -6.02 dB.
        /// </summary>
        private static double Db(double[] x, double[] y) =>
            10 * Math.Log10(y.Skip(y.Length / 2).Average(v => v * v) / x.Skip(x.Length / 2).Average(v => v * v));

        [Fact]
        public void WeightingsFollowTheirCurves()
        {
            // One second of samples at the 48 kHz rate that Gain passes to Sine.
            const int length = 48000;
            double Gain(bool aWeighted, double f)
            {
                double[] x = Sine(f, 48000, 1000, length);
                nint input = Native(x);
                double[] y;
                if (aWeighted)
                {
                    AWeighting a = new AWeighting(length, 0);
                    a.Connect(input); a.Compute(); y = Read(a.Output, length); a.Free();
                }
                else
                {
                    CWeighting c = new CWeighting(length, 0);
                    c.Connect(input); c.Compute(); y = Read(c.Output, length); c.Free();
                }
                Marshal.FreeHGlobal(input);
                return Db(x, y);
            }
            // These ranges bracket about 0 dB at 1 kHz for both weightings, about -19.1 dB for A
            // at 100 Hz and about -3 dB for C at 31.5 Hz.
            Assert.InRange(Gain(true, 1000), -0.3, 0.3);
            Assert.InRange(Gain(true, 100), -19.4, -18.8);
            Assert.InRange(Gain(false, 1000), -0.3, 0.3);
            Assert.InRange(Gain(false, 31.5), -3.3, -2.7);
        }

        [Fact]
        public void FilterBanksHaveMachinesBandsAndUnitGainAtTheirCentres()
        {
            // Third-octave centres from 400 to 10000 Hz number 15 and octave ones 5 (500 to 8000);
            // from 25 to 315 Hz there are 12 and 4 (31.5 to 250).
            Assert.Equal(15, new CPBFilterbank(OctaveFilterType.ThirdOctave, 400, 10000, 48000).noFilters);
            Assert.Equal(5, new CPBFilterbank(OctaveFilterType.Octave, 400, 10000, 48000).noFilters);
            Assert.Equal(12, new CPBFilterbank(OctaveFilterType.ThirdOctave, 25, 315, 2000).noFilters);
            Assert.Equal(4, new CPBFilterbank(OctaveFilterType.Octave, 25, 315, 2000).noFilters);

            // 1 kHz is band 4 of the high third-octave bank, 100 Hz band 6 of the low one.
            foreach ((int fs, double low, double high, int band, double fm) in new[] { (48000, 400.0, 10000.0, 4, 1000.0), (2000, 25.0, 315.0, 6, 1000 * Math.Pow(2, -10 / 3.0)) })
            {
                CPBFilterbank bank = new CPBFilterbank(OctaveFilterType.ThirdOctave, low, high, fs);
                // The bank is reused for each Gain call, so it is initialized for 4·fs samples,
                // the length of every signal fed to it.
                bank.Initialize(1, 4 * fs);
                double Gain(double f)
                {
                    double[] x = Sine(f, fs, 1000, 4 * fs);
                    nint input = Native(x);
                    bank.Connect(input);
                    bank.Compute();
                    Marshal.FreeHGlobal(input);
                    return Db(x, Read(bank.Output[band], 4 * fs));
                }
                Assert.InRange(Gain(fm), -0.1, 0.1);
                // Halfway to the next centre lies the band edge: -3 dB.
                Assert.InRange(Gain(fm * Math.Pow(2, 1 / 6.0)), -3.3, -2.7);
                // An octave above the centre must be more than 20 dB down.
                Assert.True(Gain(fm * 2) < -20);
                bank.Free();
            }
        }

        [Fact]
        public void FastFollowsAStepEightTimesFasterThanSlow()
        {
            // Each sample is an energy of 1e8: 10·log10(1e8) = 80 dB, and the output uses
            // hundredths of a dB, hence full = 8000.
            double energy = 1e8;
            nint input = Native(Enumerable.Repeat(energy, 125).ToArray());
            double Level(RMSDetector.Averaging averaging)
            {
                RMSDetector detector = new RMSDetector(1, 125);
                detector.SetAveraging(averaging);
                detector.Connect(input);
                detector.Compute();
                double level = Read(detector.Output, 3)[0];
                detector.Free();
                return level;
            }
            // Traced for Fast: 0.992^125 ≈ 0.366 gives about -1.98 dB, or 7802. For Slow:
            // 0.999^125 ≈ 0.882 gives about -9.30 dB, or 7070. The per-sample decays 0.008 and
            // 0.001 differ eightfold.
            double full = 8000;
            // After one Fast time constant 1 - 0.992^125 of the step, for Slow 1 - 0.999^125.
            Assert.InRange(Level(RMSDetector.Averaging.Fast), full + 10 * Math.Log10(1 - Math.Pow(0.992, 125)) * 100 - 2, full + 10 * Math.Log10(1 - Math.Pow(0.992, 125)) * 100 + 2);
            Assert.InRange(Level(RMSDetector.Averaging.Slow), full + 10 * Math.Log10(1 - Math.Pow(0.999, 125)) * 100 - 2, full + 10 * Math.Log10(1 - Math.Pow(0.999, 125)) * 100 + 2);
            Marshal.FreeHGlobal(input);
        }

        private static double[] Percentiles(StatisticsDetector detector, double[] levels)
        {
            // Levels in hundredths of a dB become powers: 2050 gives 10^2.05, that is 20.5 dB.
            nint input = Native(levels.Select(level => Math.Pow(10, level / 1000)).ToArray());
            detector.Connect(input);
            detector.Compute();
            Marshal.FreeHGlobal(input);
            return Read(detector.Output, 3);
        }

        [Fact]
        public void StatisticsGivesPercentilesHonoursGainAndPauses()
        {
            // One level in each bin from 20.0 dB to 119.0 dB.
            double[] spread = Enumerable.Range(0, 100).Select(i => 2000.0 + 100 * i + 50).ToArray();
            StatisticsDetector detector = new StatisticsDetector(100);
            double[] ln = Percentiles(detector, spread);
            // With 100 evenly spread values, index 0 lands near the top value, index 1 near the
            // middle and index 2 near the bottom.
            Assert.InRange(ln[0], 11800, 12000);
            Assert.InRange(ln[1], 6900, 7100);
            Assert.InRange(ln[2], 2000, 2200);

            // Paused, nothing more is counted.
            detector.PC();
            Assert.Equal(ln, Percentiles(detector, Enumerable.Repeat(13000.0, 100).ToArray()));
            // A second PC resumes counting, so the 100 values at 130 dB now take the top
            // percentile; Reset then clears all counts before the 50 dB run.
            detector.PC();
            Assert.InRange(Percentiles(detector, Enumerable.Repeat(13000.0, 100).ToArray())[0], 12900, 13100);
            detector.Reset();
            Assert.InRange(Percentiles(detector, Enumerable.Repeat(5000.0, 100).ToArray())[1], 4900, 5100);
            detector.Free();

            // With 10 dB of gain, 135 dB counts at the top of the range, 140 dB, less the gain.
            StatisticsDetector gained = new StatisticsDetector(100);
            gained.SetSystemGain(10);
            Assert.InRange(Percentiles(gained, Enumerable.Repeat(13500.0, 100).ToArray())[1], 12900, 13000);
            gained.Free();
        }

        [Fact]
        public void FftHasTheLinesOfItsTypeAndPauses()
        {
            FFTClass fft = new FFTClass(9600);
            int[] lines = { 401, 801, 2001, 4001 };
            // Counting down leaves the FFT set to type 0, which Line100 relies on.
            for (int type = 3; type >= 0; type--)
            {
                fft.FftType(type);
                fft.Reset();
                double[] header = Read(fft.Output, 2 + lines[type]);
                // The first header value is the output's length, that is the lines plus two, and
                // after Reset every line is zero.
                Assert.Equal(lines[type] + 2, header[0]);
                Assert.All(header.Skip(2), line => Assert.Equal(0, line));
            }
            // Type 0: 1024 samples at 10240 Hz, 10 Hz a line.
            double Line100(double amplitude)
            {
                nint input = Native(new double[] { 1024 }.Concat(Sine(1000, 10240, amplitude, 1024)).ToArray());
                fft.Connect(input);
                fft.Compute();
                Marshal.FreeHGlobal(input);
                double[] output = Read(fft.Output, 2 + 401);
                return output[2 + 100] / (output[1] * output[1] / 2);
            }
            // The ratio follows amplitude²/2: 100 gives 5000, 10 gives 50. While paused, the
            // louder sine leaves the earlier 5000 unchanged.
            Assert.InRange(Line100(100), 4990, 5010);
            fft.PC();
            Assert.InRange(Line100(1000), 4990, 5010);
            fft.PC();
            fft.Reset();
            Assert.InRange(Line100(10), 49.9, 50.1);
            fft.Free();
        }

        [Fact]
        public void OverloadIsFullScaleAndZeroHasNoLevel()
        {
            OverloadDetector detector = new OverloadDetector(3);
            // A negative full-scale sample counts as overload, while 32766 does not.
            foreach ((double peak, double expected) in new[] { (-32767.0, 1.0), (32766.0, 0.0) })
            {
                nint input = Native(new[] { 0, peak, 100 });
                detector.Connect(input);
                detector.Compute();
                Assert.Equal(expected, Read(detector.Output, 1)[0]);
                Marshal.FreeHGlobal(input);
            }
            detector.Free();
            // Zero has no finite level, so the conversion gives int.MinValue.
            Assert.Equal(int.MinValue, DB10000.TodB10000(0));
        }
    }
}
