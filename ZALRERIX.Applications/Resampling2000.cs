using System;
using System.Runtime.InteropServices;
using ZALRERIX.Applications;

namespace ZALRERIX.Sound
{
    /// <summary>
    /// Decimates the 48 kHz signal by 24 to 2000 Hz for the 25 Hz - 315 Hz filter banks. The
    /// lowpass passes up to 355 Hz and stops by 1650 Hz, so what aliases lands above the banks.
    /// </summary>
    public class Resampling2000
    {
        public nint Input, Output;
        private int length;
        private nint state;

        public Resampling2000(int length)
        {
            this.length = length;
            state = Resampling.Init(24, 1, LowpassFilter(355.0, 1650.0, 48000.0, 1.0));
            Output = Marshal.AllocHGlobal(length / 24 * sizeof(double));
        }

        /// <summary>
        /// Windowed-sinc (Blackman) lowpass at the rate fs that passes 0..fPass and stops from
        /// fStop on, with passband gain gain. The odd tap count follows the transition width.
        /// </summary>
        public static double[] LowpassFilter(double fPass, double fStop, double fs, double gain)
        {
            int taps = (int)Math.Ceiling(5.5 * fs / (fStop - fPass)) | 1;
            double fc = (fPass + fStop) / 2 / fs;
            int middle = taps / 2;
            double[] coef = new double[taps];
            for (int n = 0; n < taps; n++)
            {
                double t = n - middle;
                double sinc = t == 0 ? 2 * fc : Math.Sin(2 * Math.PI * fc * t) / (Math.PI * t);
                double window = 0.42 - 0.5 * Math.Cos(2 * Math.PI * n / (taps - 1)) + 0.08 * Math.Cos(4 * Math.PI * n / (taps - 1));
                coef[n] = gain * sinc * window;
            }
            return coef;
        }

        public void Free()
        {
            Resampling.Free(state);
            Marshal.FreeHGlobal(Output);
        }

        public void Connect(nint input)
        {
            Input = input;
        }

        public void Compute()
        {
            Resampling.Resample(length, Input, Output, state);
        }
    }
}
