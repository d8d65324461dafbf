/*
 * Exposes libDetectors.so detectors that work on blocks of doubles passed as unmanaged pointers.
 * Init returns a native state handle that Rms takes and Free releases. Overload, Peak, Square and
 * Leq take no state argument.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Detectors
    {
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Init")]
        public static extern nint Init();
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Free")]
        public static extern void Free(nint state);
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Overload")]
        public static extern int Overload(int length, nint input);
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Peak")]
        public static extern double Peak(int length, nint input, double max);
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Square")]
        public static extern void Square(int length, nint input, int nSquare, nint output);
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Leq")]
        public static extern double Leq(int length, nint input);
        [DllImport(@"libDetectors.so", EntryPoint = "Detectors_Rms")]
        public static extern unsafe void RmsC(int length, nint input, nint rmsOutput, double* dose, double* doseMax, int* pMaxPos, double* pBiQuads, int noOutputs, nint state);
        public static unsafe void Rms(int length, nint input, nint rmsOutput, double[] dose, double[] doseMax, int[] maxPos, double[] biQuads, int noOutputs, nint state)
        {
            // The four arrays are pinned in nested fixed blocks, so all their pointers stay valid
            // together for the single native call; a null or empty array is passed as a null
            // pointer.
            fixed(double* dosePointer = dose)
            {
                fixed (double* doseMaxPointer = doseMax)
                {
                    fixed (int* pMaxPos = maxPos)
                    { 
                        fixed( double* pBiQuads = biQuads) 
                        {
                            // Only pointers reach the native side, with no array lengths, so the
                            // sizes of dose, doseMax, maxPos and biQuads must be agreed with it in
                            // advance.
                            RmsC(length, input, rmsOutput, dosePointer, doseMaxPointer, pMaxPos, pBiQuads, noOutputs, state);
                        }
                    }
                }
            }

        }
    }
}
