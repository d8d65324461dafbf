/*
 * Binds libIirfilter.so: Init returns a state handle for a given section count, Filter runs length
 * samples from input to output using that handle, and Free releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Iirfilter
    {
        [DllImport(@"libIirfilter.so", EntryPoint = "IirFilter_Init")]
        public static extern nint Init(int nBiQuads);
        [DllImport(@"libIirfilter.so", EntryPoint = "IirFilter_Free")]
        public static extern void Free(nint state);

        [DllImport(@"libIirfilter.so", EntryPoint = "IirFilter_Filter")]
        public static extern unsafe void FilterC(int length, nint input, nint output, int nBiQuads, double* pBiQuads, nint state, int id);
        public static unsafe void Filter(int length, nint input, nint output, int nBiQuads, double[] biQuads, nint state, int id)
        {
            // The coefficient array is pinned only for this call; nBiQuads is passed separately
            // and is not checked against biQuads.Length.
            fixed (double* biQuadsPointer = biQuads)
            {
                FilterC(length, input, output, nBiQuads, biQuadsPointer, state, id);
            }
        }


    }
}
