namespace ZALRERIX.Applications
{
    /// <summary>
    /// Class for a bank of RMS detectors.
    /// </summary>
    public class RMSDetectorBank
    {
        /// <summary>
        /// array of RMS detectors.
        /// </summary>
        private RMSDetector[] rmsDetectors;
        /// <summary>
        /// Number of RMS detectors.
        /// </summary>
        private int noDetectors;
        /// <summary>
        /// array of outputs.
        /// </summary>
        public nint[] Output;
        /// <summary>
        /// array of RMS outputs.
        /// </summary>
        public nint[] rmsOutput;
        /// <summary>
        /// Constructor function.
        /// </summary>
        public RMSDetectorBank(int noOutputs, int inputLength, int numberOfRmsDetectors)
        {
            // Every detector gets the same noOutputs and inputLength. Only the connected input
            // differs between them.
            noDetectors = numberOfRmsDetectors;
            rmsDetectors = new RMSDetector[numberOfRmsDetectors];
            Output = new nint[numberOfRmsDetectors];
            rmsOutput = new nint[numberOfRmsDetectors];
            for (int jr = 0; jr < numberOfRmsDetectors; ++jr)
            {
                rmsDetectors[jr] = new RMSDetector(noOutputs, inputLength);
                // These are copies of each detector's unmanaged pointers, taken once here. They
                // stay valid only until Free runs, and Compute writes into the same memory.
                Output[jr] = rmsDetectors[jr].Output;
                rmsOutput[jr] = rmsDetectors[jr].rmsOutput;
            }
        }
        /// <summary>
        /// Deallocate memory.
        /// </summary>
        public void Free()
        {
            // This frees every detector's buffers. After it, the pointers in Output and rmsOutput
            // must not be used.
            for (int jr = 0; jr < noDetectors; ++jr)
                rmsDetectors[jr].Free();
        }
        /// <summary>
        /// Connect method.
        /// </summary>
        public void Connect(nint[] input)
        {
            // input needs at least noDetectors entries. Detector jr reads input[jr].
            for (int jr = 0; jr < noDetectors; ++jr)
                rmsDetectors[jr].Connect(input[jr]);
        }
        /// <summary>
        /// Main compute method called from parent.
        /// </summary>
        public void Compute()
        {
            for (int jr = 0; jr < noDetectors; ++jr)
                rmsDetectors[jr].Compute();
        }
        /// <summary>
        /// Set averaging mode.
        /// </summary>
        public void SetAveraging(RMSDetector.Averaging averaging)
        {
            // The mode is applied to all detectors together, so the bank never mixes Fast and
            // Slow.
            for (int jr = 0; jr < noDetectors; ++jr)
                rmsDetectors[jr].SetAveraging(averaging);
        }
    }
}
