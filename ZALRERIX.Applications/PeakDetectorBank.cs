/*
 * Runs one PeakDetector per channel, all sharing length, and gathers their Output pointers into
 * one array. The Output array is filled at construction, so its pointers stay fixed until Free
 * releases every detector's buffer.
 */
using System;

namespace ZALRERIX.Applications
{
    public class PeakDetectorBank
    {
        private PeakDetector[] peakDetectors;
        public IntPtr[] Output;
        private int noDetectors;

        public PeakDetectorBank(int length, int numberOfDetectors)
        {
            noDetectors = numberOfDetectors;
            peakDetectors = new PeakDetector[numberOfDetectors];
            Output = new IntPtr[numberOfDetectors];
            for (int i = 0; i < numberOfDetectors; i++)
            {
                peakDetectors[i] = new PeakDetector(length);
                // Copied once here; later Connect or Compute calls do not change it.
                Output[i] = peakDetectors[i].Output;
            }
        }
        public void Free()
        {
            for (int i = 0; i < noDetectors; i++)
            {
                peakDetectors[i].Free();
            }
        }

        /// <summary>
        /// input must hold at least numberOfDetectors pointers, and input[i] feeds detector i.
        /// </summary>
        public void Connect(IntPtr[] input)
        {
            for (int i = 0; i < noDetectors; i++)
            {
                peakDetectors[i].Connect(input[i]);
            }
        }
        public void Compute()
        {
            for (int i = 0; i < noDetectors; i++)
            {
                peakDetectors[i].Compute();
            }
        }
    }
}
