using System;
using System.Runtime.InteropServices;
using ZALRERIX.Applications;

namespace ZALRERIX.Sound
{
    /// <summary>
    /// Resamples the 48 kHz signal for the FFT: by 16/75 to 10240 Hz or by 128/375 to 16384 Hz,
    /// as ResamplingFft.FftType selects. Output holds the count of new samples, then the samples.
    /// </summary>
    public class ResamplingFftClass
    {
        public nint Input, Output;
        private int length;

        public ResamplingFftClass(int length)
        {
            this.length = length;
            // Both lowpass tables at the upsampled rate pass 0..4000 Hz, stop before the output
            // rate less 4000 Hz and have the up factor as passband gain.
            ResamplingFft.Init(Resampling2000.LowpassFilter(4000.0, 6240.0, 48000.0 * 16, 16.0),
                               Resampling2000.LowpassFilter(4000.0, 12384.0, 48000.0 * 128, 128.0));
            Output = Marshal.AllocHGlobal((length * 128 / 375 + 2) * sizeof(double));
        }

        public void Free()
        {
            ResamplingFft.Free();
            Marshal.FreeHGlobal(Output);
        }

        public void Connect(nint input)
        {
            Input = input;
        }

        public void Compute()
        {
            int count = ResamplingFft.Resample(length, Input, Output + sizeof(double));
            Marshal.Copy(new double[] { count }, 0, Output, 1);
        }

        public void PC()
        {
            ResamplingFft.PC();
        }
    }
}
