namespace ZALRERIX.Applications
{
    /// <summary>
    /// Class for a bank of squarers.
    /// </summary>
    public class SquarerBank
    {
        /// <summary>
        /// array of squarers.
        /// </summary>
        private Squarer[] squarers;
        /// <summary>
        /// Number of squarers.
        /// </summary>
        private int noSquarers;
        /// <summary>
        /// array of outputs.
        /// </summary>
        public nint[] Output;
        /// <summary>
        /// Constructor function.
        /// </summary>
        public SquarerBank(int outputLength, int noSquarers, int interval)
        {
            // All squarers get the same input and output lengths.
            this.noSquarers = noSquarers;
            squarers = new Squarer[noSquarers];
            Output = new nint[noSquarers];
            for (int jr = 0; jr < noSquarers; ++jr)
            {
                // The input length is interval times the output length. For example, interval 4
                // with outputLength 128 gives 512 input values per squarer.
                squarers[jr] = new Squarer(interval * outputLength, outputLength);
                // Copies of the squarers' unmanaged pointers. They are valid until Free.
                Output[jr] = squarers[jr].Output;
            }
        }
        /// <summary>
        /// Deallocate memory.
        /// </summary>
        public void Free()
        {
            for (int jr = 0; jr < noSquarers; ++jr)
                squarers[jr].Free();
        }
        /// <summary>
        /// Connect method.
        /// </summary>
        public void Connect(nint[] input)
        {
            // input needs at least noSquarers entries. Squarer jr reads input[jr].
            for (int jr = 0; jr < noSquarers; ++jr)
                squarers[jr].Connect(input[jr]);
        }
        /// <summary>
        /// Main compute method called from parent.
        /// </summary>
        public void Compute()
        {
            for (int jr = 0; jr < noSquarers; ++jr)
                squarers[jr].Compute();
        }
    }
}
