/*
 * Binds libStatistics.so: Init returns a state handle that Distribution and PC use and Free
 * releases. Distribution pins the caller's distribution, lnValues, lnPercentages and range arrays
 * for one native call, and Reset pins distribution and range. The arrays stay owned by the caller
 * and keep their contents between calls, while each pin lasts only for its own call.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class Statistics
    {
        [DllImport(@"libStatistics.so", EntryPoint = "Statistics_Init")]
        public static extern nint Init();
        [DllImport(@"libStatistics.so", EntryPoint = "Statistics_Free")]
        public static extern void Free(nint state);
        [DllImport(@"libStatistics.so", EntryPoint = "Statistics_Distribution")]
        public static extern unsafe void DistributionC(int length, nint input, int* distribution, double* lnValues, double* lnPercentages, int* range, nint state);
        public static unsafe void Distribution(int length, nint input, int[] distribution, double[] lnValues, double[] lnPercentages, int[] range, nint state)
        {
            // Four nested fixed blocks keep all pointers valid at once; null or empty arrays
            // arrive as null pointers.
            fixed (int* distributionPointer = distribution)
            {
                fixed (double* lnValuesPointer = lnValues)
                {
                    fixed (double* lnPercentagesPointer = lnPercentages)
                    {
                        fixed (int* rangePointer = range)
                        {
                            DistributionC(length, input, distributionPointer, lnValuesPointer, lnPercentagesPointer, rangePointer, state);
                        }
                    }
                }
            }
        }
        [DllImport(@"libStatistics.so", EntryPoint = "Statistics_Reset")]
        public static extern unsafe void ResetC(int* distribution, int* range);
        /// <summary>
        /// Reset takes no state handle, only the two arrays it shares with Distribution.
        /// </summary>
        public static unsafe void Reset(int[] distribution, int[] range)
        {
            fixed (int* distributionPointer = distribution)
            {
                fixed (int* rangePointer = range)
                {
                    ResetC(distributionPointer, rangePointer);
                }
            }
        }
        [DllImport(@"libStatistics.so", EntryPoint = "Statistics_PC")]
        public static extern void PC(nint state);
    }
}
