using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    /// <summary>
    /// Simulator for testing android without a sound card.
    /// Inherirted from ISoundCard interface.
    /// </summary>
    public class Simulator : ISoundCard
    {
        private Random random;
        private int length;
        private double[] data;
        /// <summary>
        /// This single buffer of length doubles is reused on every Compute. Its contents are
        /// overwritten each block.
        /// </summary>
        public nint OutputDat;
        public nint Mashal { get; }
        /// <summary>
        /// Constructor function.
        /// </summary>
        public Simulator(int length)
        {
            this.length = length;
             OutputDat = Marshal.AllocHGlobal(length * sizeof(double));
            data = new double[length];
            random = new Random();
            count = 0;
        }
        /// <summary>
        /// Deallocate memory.
        /// </summary>
        public void Free()
        {
            Marshal.FreeHGlobal(OutputDat);
        }
        /// <summary>
        /// Simulator generates a real sine wave to the output
        /// </summary>
        private int count;
        public void Compute()
        {
            for (int jr = 0; jr < length; ++jr)
            {
                // The phase grows by a fixed step per sample. count is never reset, so consecutive
                // blocks join without a phase jump. Peak amplitude is 16384.
                data[jr] = 16384 * Math.Sin(0.1308996938995747 * count);
                ++count;
            }
            Marshal.Copy(data, 0, OutputDat, length);
        }
        /// <summary>
        /// Return a pointer to the signal data.
        /// </summary>
        public nint Output(int channel)
        {
            // Every channel number returns the same buffer.
            return OutputDat;
        }
        /// <summary>
        /// Set IP address to simulator. Not used but required to implement ISoundCard interface.
        /// </summary>
        public void SetIpAddress(string ipAddress)
        { }
        /// <summary>
        /// This always returns false.
        /// </summary>
        public bool SetDeviceId(int deviceId)
        {
            return false;
        }

        /// <summary>
        /// This releases nothing. Free must be called to release OutputDat.
        /// </summary>
        public void Dispose()
        { }
    }
}
