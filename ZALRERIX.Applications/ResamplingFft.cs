/*
 * Binds libResamplingFft.so, whose calls take no state handle, so the settings made by Init and
 * FftType persist inside the library until Free. Init passes two coefficient sets, with their
 * lengths read from the arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class ResamplingFft
    {
        [DllImport(@"libResamplingFft.so", EntryPoint = "ResamplingFft_Init")]
        public static extern unsafe void InitC(int len_16_75, int len_128_375, double* coefficients_16_75, double* coefficients_128_375);

        public static unsafe void Init(double[] coef_16_75, double[] coef_128_375)
        {
            // Both arrays are pinned in nested blocks, so both pointers stay valid for the one
            // InitC call; the pins end when that call returns.
            fixed (double* pointer_16_75 = coef_16_75)
            {
                fixed (double* pointer_128_375 = coef_128_375)
                {
                    InitC(coef_16_75.Length, coef_128_375.Length, pointer_16_75, pointer_128_375);
                }
            }
        }

        [DllImport(@"libResamplingFft.so", EntryPoint = "ResamplingFft_FftType")]
        public static extern void FftType(int type);

        [DllImport(@"libResamplingFft.so", EntryPoint = "ResamplingFft_PC")]
        public static extern void PC();

        [DllImport(@"libResamplingFft.so", EntryPoint = "ResamplingFft_Resample")]
        public static extern int Resample(int length, nint inputPointer, nint outputPointer);

        [DllImport(@"libResamplingFft.so", EntryPoint = "ResamplingFft_Free")]
        public static extern void Free();
    }
}
