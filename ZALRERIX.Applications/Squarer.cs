using System.Runtime.InteropServices;
namespace ZALRERIX.Applications
{
    /// <summary>
    /// Squarer.
    /// </summary>
    public class Squarer
    {
        /// <summary>
        /// input to squarer.
        /// </summary>
        public nint Input;
        /// <summary>
        /// Output from squarer.
        /// </summary>
        public nint Output;
        /// <summary>
        /// Input and output buffer lengths
        /// </summary>
        private int inputLength;
        private int outputLength;

        /// <summary>
        /// Constructor class.
        /// </summary>
        public Squarer(int inputLength, int outputLength)
        {
            this.inputLength = inputLength;
            this.outputLength = outputLength;
            // The buffer holds twice outputLength doubles. Free must be called to release it.
            Output = Marshal.AllocHGlobal(outputLength * 2 * sizeof(double));
        }
        /// <summary>
        /// Deallocate memory.
        /// </summary>
        public void Free()
        {
            Marshal.FreeHGlobal(Output);
        }
        /// <summary>
        /// Connect method.
        /// </summary>
        public void Connect(nint input)
        {
            Input = input;
        }
        /// <summary>
        /// Main compute method called from parent.
        /// </summary>
        public void Compute()
        {
            // Connect must be called before the first Compute; otherwise Input is still the
            // default zero pointer.
            Detectors.Square(inputLength, Input, outputLength, Output);
        }
    }
}
