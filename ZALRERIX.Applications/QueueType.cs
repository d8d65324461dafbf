/*
 * Holds one set of results as public fields: spectra as jagged short arrays, slow/fast and
 * statistics arrays, single Leq and peak values, an overload flag and the autospectrum. It has no
 * logic of its own.
 */
namespace ZALRERIX.Applications
{
	public class QueueType : IQueueType
	{
		//SpectrumWithStatistics
		
		public short[][] rmsSpectrum1;	// Z-weigthed
		public short[]   leqSpectrum1;

		public short[][] rmsSpectrum3;	// Z-weighted
		public short[]   leqSpectrum3;
		
		// SlowFast1
		public short[]   rmsZS;	// Z-weigthed
		public short[]   rmsZF;
		public short[]   rmsAS;	// A-weigthed
		public short[]   rmsAF;
		
		// SlowFast2
		public short[]   statisticsZ;	// Z-weighted
		public short[]   statisticsA;	// A-weighted
		
		public short leqZ;
		public short leqA;
		
		public short peak;
		
		public bool overload;
		
		// AutospectrumResult
		public  short[]   autospectrum;

		
		public QueueType() {}
	}
}
