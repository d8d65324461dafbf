/*
 * Computes auto-spectra of a connected input through the static Fft bindings and writes them into
 * an Output buffer that this class owns. The constructor initialises the library, allocates Output
 * and resets it. Free releases Output before shutting the library down.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class FFTClass
    {
        public nint Input, Output;

        public FFTClass(int length)
        {
            // The Fft calls take no state handle, so every instance shares the same native
            // settings, such as FftType and averaging.
            Fft.Init();
            Output = Marshal.AllocHGlobal(32024);
            Fft.Reset(Output);
        }

        public void Free()
        {
            Marshal.FreeHGlobal(Output);
            Fft.Free();
        }

        public void Connect(nint input)
        {
            Input = input;
        }

        public void Compute()
        {
            Fft.AutoSpectrum(Input, Output);
        }

        public void Reset()
        {
            Fft.Reset(Output);
        }

        public void PC()
        {
            Fft.PC();
        }

        public void FftType(int type)
        {
            Fft.FftType(type);
        }

        public void SetAveraging(int numberOfAverages)
        {
            Fft.SetAveraging(numberOfAverages);
        }
    }
}
