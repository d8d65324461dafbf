/*
 * Binds libResampling.so: Init builds a state handle from the down and up factors and the
 * coefficients, Resample uses that handle for each block, and Free releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Resampling
    {
        [DllImport(@"libResampling.so", EntryPoint = "Resampling_Init")]
        public static extern unsafe nint InitC(int downFactor, int upFactor, int coefLength, double* coefPointer);
        public static unsafe nint Init(int down, int up, double[] coef)
        {
            fixed (double* coefPointer = coef)
            {
                // coef.Length is read from the array itself, so the count always matches the
                // array; a null coef throws NullReferenceException here.
                return InitC(down, up, coef.Length, coefPointer); 
            }
        }
        [DllImport(@"libResampling.so", EntryPoint = "Resampling_Free")]
        public static extern void Free(nint state);
        [DllImport(@"libResampling.so", EntryPoint = "Resampling_Resample")]
        public static extern void Resample(int length, nint input, nint output, nint state);
    }
}
