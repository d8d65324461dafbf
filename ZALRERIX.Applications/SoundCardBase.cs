/*
 * Shared capture pipeline for the sound cards: a subclass Read fills buffer16 with raw bytes,
 * Compute decodes them into doubles in buffer, and CopyBuffer copies those into the unmanaged
 * Output block. Output is sized for length doubles and is handed out for any channel through
 * ISoundCard. The base constructor leaves increment, length16 and buffer16 unset, so each subclass
 * constructor must set them, with length16 equal to increment times length.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public abstract class SoundCardBase : ISoundCard
    {
        public IntPtr Output;
        protected byte[] buffer16;
        protected double[] buffer;
        protected int length;
        protected int length16;
        protected int increment;

        protected abstract void CopyBuffer();
        protected abstract void Read();
        public abstract void Dispose();

        public SoundCardBase(int fs, int length)
        {
            // Unmanaged memory that the garbage collector does not reclaim; Free releases it.
            Output = Marshal.AllocHGlobal(length * sizeof(double));
            buffer = new double[length];
            this.length = length;
        }

        public unsafe void Compute()
        {
            Read();
            int sampleIndex = 0;
            int byteIndex = 0;
            while (byteIndex < length16)
            {
                // increment 2 means 16-bit integer samples; any other value is decoded as 4-byte
                // floats.
                if (increment == 2)
                {
                    // Two little-endian bytes at each step are a 16-bit PCM sample.
                    buffer[sampleIndex] = (short)(buffer16[byteIndex + 1] << 8 | buffer16[byteIndex]);
                }
                else
                {
                    // e.g. bytes 00 00 00 3F give bits 0x3F000000, which is 0.5f and becomes
                    // 16384, so float samples land on the same scale as 16-bit ones.
                    int bits = buffer16[byteIndex + 3] << 24 | buffer16[byteIndex + 2] << 16 | buffer16[byteIndex + 1] << 8 | buffer16[byteIndex];
                    float sample = *(float*)(&bits);
                    buffer[sampleIndex] = sample * 32768f;
                }
                sampleIndex++;
                byteIndex += increment;
            }
            CopyBuffer();
        }

        public void Free()
        {
            Marshal.FreeHGlobal(Output);
        }

        /// <summary>
        /// The base reports false, for sources that cannot be selected by device id.
        /// </summary>
        public virtual bool SetDeviceId(int deviceId)
        {
            return false;
        }

        public virtual void SetIpAddress(string ipAddress)
        {
        }

        /// <summary>
        /// The channel argument is ignored; every channel gets the same block.
        /// </summary>
        IntPtr ISoundCard.Output(int channel)
        {
            return Output;
        }
    }
}
