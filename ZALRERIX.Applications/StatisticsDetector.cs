using System.Runtime.InteropServices;
namespace ZALRERIX.Applications
{
    /// <summary>
    /// Distribution detector.
    /// </summary>
    public class StatisticsDetector
    {
        private int[] distribution;
        private double[] lnValues;
        private double[] lnPercentages;
        private int[] range;
        private nint state;
        private int length;
        /// <summary>
        /// Input data.
        /// </summary>
        public nint Input;
        /// <summary>
        /// Output data [1-percentile point, median, 99-percentile point]
        /// </summary>
        public nint Output;
        /// <summary>
        /// Constructor function.
        /// </summary>
        public StatisticsDetector(int length)
        {
            this.length = length;
            int iMin = 1000;
            int iMax = 14000;
            int binWidth = 100;
            // (14000 - 1000) / 100 gives 130 bins. The array gets three more entries beyond that.
            int distributionLength = (iMax - iMin) / binWidth;
            range = new int[4];
            // range holds [min, max, bin width, gain offset]. It is passed on every call, so
            // changes to it apply at the next Compute.
            range[0] = iMin; range[1] = iMax; range[2] = binWidth; range[3] = 0;
            // 24 bytes is three doubles, matching lnValues.
            Output = Marshal.AllocHGlobal(24);
            lnValues = new double[3];
            lnPercentages = new double[3];
            // The output order follows this array: the 1, 50 and 99 percent points.
            lnPercentages[0] = 0.01;
            lnPercentages[1] = 0.5;
            lnPercentages[2] = 0.99;
            distribution = new int[distributionLength + 3];
            Statistics.Reset(distribution, range);
            state = Statistics.Init();
        }
        /// <summary>
        /// Free memory.
        /// </summary>
        public void Free()
        {
            Marshal.FreeHGlobal(Output);
            Statistics.Free(state);
        }
        /// <summary>
        /// Conect method.
        /// </summary>
        public void Connect(nint input)
        {
            Input = input;
        }
        /// <summary>
        /// Main compute function called form parent.
        /// </summary>
        public void Compute()
        {
            Statistics.Distribution(length, Input, distribution, lnValues, lnPercentages, range, state);
            Marshal.Copy(lnValues, 0, Output, lnValues.Length);
        }
        /// <summary>
        /// Reset statistics.
        /// </summary>
        public void Reset()
        {
            // This clears the accumulated distribution, using the current range, including any
            // gain offset.
            Statistics.Reset(distribution, range);
        }
        /// <summary>
        /// Pauses or continues the statistics.
        /// </summary>
        public void PC()
        {
            Statistics.PC(state);
        }
        /// <summary>
        /// Set system gain.
        /// </summary>
        public void SetSystemGain(double gain)
        {
            // Truncated to an int. For example, gain 1.234 gives 123.
            range[3] = (int)(100.0 * gain);
        }
    }
}
