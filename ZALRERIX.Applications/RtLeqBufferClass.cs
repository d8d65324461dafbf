using System.Runtime.InteropServices;
namespace ZALRERIX.Applications
{
    /// <summary>
    /// Groups sound levels in frequency groups.
    /// It also downsample sound levels from say 512 Hz to 100 Hz.
    /// </summary>
    public class RtLeqBufferClass
    {
        /// <summary>
        /// Output [Sum of group 0 squared sound pressure levels, Sum of group 1 squared sound pressure levels]
        /// </summary>
        public nint[] Output;
        /// <summary>
        /// Running group sums of squared sound pressure levels [nGroups]
        /// </summary>
        private nint[][] Input;
        /// <summary>
        /// int state scalars.
        /// </summary>
        public int[] state;
        /// <summary>
        /// Number of frequency bands in each group.
        /// </summary>
        private int widthG0;
        private int widthG1;
        private int width;
        /// <summary>
        /// Output gets widthG0 + widthG1 buffers, one per band. The state array below passes the
        /// sizes on to RtLeqBuffer.Add.
        /// </summary>
        public RtLeqBufferClass(int length, int nGroups, int widthG0, int widthG1, int bufferLength)
        {
            this.widthG0 = widthG0;
            this.widthG1 = widthG1;
            width = widthG0 + widthG1;
            Input = new nint[nGroups][];
            Output = new nint[width];
            for (int jr = 0; jr < width; ++jr)
                Output[jr] = Marshal.AllocHGlobal(bufferLength * 2 * sizeof(int)); // 8 bytes for two element group sums;
            state = new int[6];
            /// <summary>
            /// int state[0] = widthG0; Number of frequency bands in group 0.
            /// int state[1] = widthG1; Number of frequency bands in group 1.
            /// int state[2] = i0; running counter.
            /// int state[3] = length; Total number of frequency groups. In this case nPerOctave*nOctaves.
            /// int state[4] = bufferLength; Number or output bands the input is reduced to.
            /// int state[5] = nGroups; the number of third octaves on which the input is devided.
            /// </summary>
            state[0] = widthG0;
            state[1] = widthG1;
            // The running counter starts at 0, and the same state array is passed on every
            // Compute.
            state[2] = 0; state[3] = length;
            state[4] = bufferLength;
            state[5] = nGroups;
        }
        /// <summary>
        /// Connect method.
        /// </summary>
        /// <param name="input">Input signal.</param>
        /// <param name="index">Input channel.</param>
        public void Connect(nint[] input, int index)
        {
            // index must be below nGroups. Every group must be connected before Compute, or a null
            // entry is passed on.
            Input[index] = input;
        }
        /// <summary>
        /// Main compute function.
        /// </summary>
        public void Compute()
        {
            RtLeqBuffer.Add(Input, Output, state);
        }
        /// <summary>
        /// Memory deallocation.
        /// </summary>
        public void Free()
        {
            // This frees the buffers allocated in the constructor. After it, the Output pointers
            // must not be used.
            for (int jr = 0; jr < width; ++jr)
                Marshal.FreeHGlobal(Output[jr]);
        }
    }
}
