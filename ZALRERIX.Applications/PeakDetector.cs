/*
 * Runs Detectors.Peak over length samples at Input, converts the result with DB10000, and writes
 * it as one double to the unmanaged Output it owns until Free.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class PeakDetector
    {
        public IntPtr Output;
        public IntPtr Input;
        private double[] peak;
        private double max;
        private int length;

        public PeakDetector(int length)
        {
            this.length = length;
            Output = Marshal.AllocHGlobal(1 * 8);
            peak = new double[1];
        }
        public void Free()
        {
            Marshal.FreeHGlobal(Output);
        }

        public void Connect(IntPtr input)
        {
            Input = input;
        }
        public void Compute()
        {
            max = Detectors.Peak(length, Input, 0);
            // Divided by 50 rather than LeqDetector's 100, so the same dB value comes out twice as
            // large.
            peak[0] = DB10000.TodB10000(max) / 50;
            Marshal.Copy(peak, 0, Output, 1);
        }
    }
}
