/*
 * Declares the libFFT.so entry points in two groups: auto-spectrum calls (Init, FftType,
 * SetAveraging, AutoSpectrum, Reset, PC, Free) and intensity calls (IntensityInit, IntensityReset,
 * Intensity, IntensityFree). None of them takes a state handle, so the state of each group is held
 * inside the library. FFTClass calls Init first and Free last.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Fft
    {
        [DllImport(@"libFFT.so", EntryPoint = "Fft_Init")]
        public static extern void Init();
        [DllImport(@"libFFT.so", EntryPoint = "Fft_FftType")]
        public static extern void FftType(int type);
        [DllImport(@"libFFT.so", EntryPoint = "Fft_AutoSpectrum")]
        public static extern void AutoSpectrum(nint input, nint output);
        [DllImport(@"libFFT.so", EntryPoint = "Fft_Reset")]
        public static extern void Reset(nint output);
        [DllImport(@"libFFT.so", EntryPoint = "Fft_PC")]
        public static extern void PC();
        [DllImport(@"libFFT.so", EntryPoint = "Fft_Free")]
        public static extern void Free();
        [DllImport(@"libFFT.so", EntryPoint = "Fft_SetAveraging")]
        public static extern void SetAveraging(int nAvg);
        [DllImport(@"libFFT.so", EntryPoint = "Fft_IntensityInit")]
        public static extern void IntensityInit(int M, int span, int length, int numberOfAverages);
        [DllImport(@"libFFT.so", EntryPoint = "Fft_IntensityReset")]
        public static extern void IntensityReset(nint intensity);
        /// <summary>
        /// Intensity reads two input buffers and writes one result buffer, the same kind of buffer
        /// that IntensityReset takes.
        /// </summary>
        [DllImport(@"libFFT.so", EntryPoint = "Fft_Intensity")]
        public static extern void Intensity(nint Input1Pointer, nint input2Pointer, nint intensity);
        [DllImport(@"libFFT.so", EntryPoint = "Fft_IntensityFree")]
        public static extern void IntensityFree();
    }
}
