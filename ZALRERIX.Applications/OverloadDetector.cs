/*
 * Computes one overload value per buffer and stores it in an 8-byte native slot. Connect sets the
 * buffer that Compute reads; Output is allocated by the constructor and freed only by Free.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class OverloadDetector
    {
        public IntPtr Output;
        public IntPtr Input;
        private double[] overload;
        private int length;

        public OverloadDetector(int length)
        {
            this.length = length;
            // Eight bytes hold exactly the single double that Compute copies from the one-element
            // array.
            Output = Marshal.AllocHGlobal(1 * 8);
            overload = new double[1];
        }
        public void Free()
        {
            Marshal.FreeHGlobal(Output);
        }

        public void Connect(IntPtr input)
        {
            Input = input;
        }
        /// <summary>
        /// The raw overload value is forwarded unscaled.
        /// </summary>
        public void Compute()
        {
            overload[0] = Detectors.Overload(length, Input);
            Marshal.Copy(overload, 0, Output, 1);
        }
    }
}
