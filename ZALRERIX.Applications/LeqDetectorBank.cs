/*
 * Runs one LeqDetector per channel, all sharing nSquare, and gathers their Output pointers into
 * one array. The Output array is filled at construction, so its pointers stay fixed until Free
 * releases every detector's buffer.
 */
using System;

namespace ZALRERIX.Applications
{
    public class LeqDetectorBank
    {
        private LeqDetector[] leqDetectors;
        public IntPtr[] Output;
        private int noDetectors;

        public LeqDetectorBank(int nSquare, int numberOfLeqDetectors)
        {
            noDetectors = numberOfLeqDetectors;
            leqDetectors = new LeqDetector[numberOfLeqDetectors];
            Output = new IntPtr[numberOfLeqDetectors];
            for (int i = 0; i < numberOfLeqDetectors; i++)
            {
                leqDetectors[i] = new LeqDetector(nSquare);
                // Copied once here; later Connect or Compute calls do not change it.
                Output[i] = leqDetectors[i].Output;
            }
        }
        public void Free()
        {
            for (int i = 0; i < noDetectors; i++)
            {
                leqDetectors[i].Free();
            }
        }

        /// <summary>
        /// input must hold at least numberOfLeqDetectors pointers, and input[i] feeds detector i.
        /// </summary>
        public void Connect(IntPtr[] input)
        {
            for (int i = 0; i < noDetectors; i++)
            {
                leqDetectors[i].Connect(input[i]);
            }
        }
        public void Compute()
        {
            for (int i = 0; i < noDetectors; i++)
            {
                leqDetectors[i].Compute();
            }
        }
    }
}
