/*
 * Passes rows of pointers and an int state array to RtLeq_Add, pinning every buffer for the one
 * call.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class RtLeqBuffer
    {
        [DllImport(@"libRtLeq.so", EntryPoint = "RtLeq_Add")]
        public static extern unsafe void AddC(nint* input0, nint* input1, nint* output, int* state);
        public static unsafe void Add(nint[][] input, nint[] output, int[] state)
        {
            fixed (int* pState = state)
            {
                fixed (nint* pOutput = output)
                {
                    fixed (nint* pInput0 = input[0])
                    {
                        // state[5] selects the input count. Only when it equals 2 is input[1]
                        // pinned and passed; otherwise the second pointer is null and input may
                        // hold a single row. For example, state[5] = 1 calls AddC(pInput0, null,
                        // ...). state must have at least six elements.
                        if (state[5] == 2)
                        {
                            fixed (nint* pInput1 = input[1])
                            {
                                AddC(pInput0, pInput1, pOutput, pState);
                            }
                        }
                        else
                        {
                            AddC(pInput0, null, pOutput, pState);
                        }
                    }
                }
            }
        }

    }
}
