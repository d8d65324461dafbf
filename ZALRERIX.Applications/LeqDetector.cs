/*
 * Runs Detectors.Leq on the borrowed Input buffer and stores the result as one double in an
 * unmanaged Output buffer. The constructor allocates Output and Free releases it. Output keeps its
 * address for the object's lifetime, so readers can hold it, and Connect must come before Compute.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class LeqDetector
    {
        public IntPtr Output;
        public IntPtr Input;
        private double[] leq;
        private int nSquare;

        public LeqDetector(int nSquare)
        {
            this.nSquare = nSquare;
            Output = Marshal.AllocHGlobal(1 * 8);
            leq = new double[1];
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
            // The detector result is converted to ten-thousandths of a dB and divided by 100 to
            // give hundredths.
            leq[0] = DB10000.TodB10000(Detectors.Leq(nSquare, Input)) / 100;
            Marshal.Copy(leq, 0, Output, 1);
         }
    }
}
