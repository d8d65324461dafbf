/*
 * Runs the intensity computation in Fft on two buffers that Connect borrows, writing into an
 * unmanaged Output buffer this class owns. Call Connect before Compute, Reset to clear Output, and
 * IntensityFree once at the end.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Intensity
    {
        public IntPtr Output;
        public IntPtr Input1;
        public IntPtr Input2;

        public Intensity(int length)
        {
            // Integer halving, then truncation: length 1024 gives log2 512 = 9, while length 1000
            // gives log2 500 ≈ 8.97, which becomes 8.
            int nBits = (int)(Math.Log(length / 2, 2));
            int maxstep = 401;
            int n0 = 20;
            Fft.IntensityInit(nBits, maxstep, length, n0);
            Output = Marshal.AllocHGlobal(2 * maxstep * 8); // real and imag parts
            Fft.IntensityReset(Output);
        }

        public void IntensityFree()
        {
            Marshal.FreeHGlobal(Output);
        }

        public void Connect(IntPtr input1, IntPtr input2)
        {
            Input1 = input1;
            Input2 = input2;
        }

        public void Compute()
        {
            Fft.Intensity(Input1, Input2, Output);
        }
        public void Reset()
        {
            Fft.IntensityReset(Output);
        }
    }
}
