/*
 * Audio source backed by a native AAudio wrapper library. SetDeviceId creates and starts a native
 * stream for the chosen device at rate fs, and each Read has the library fill buffer16 with 4
 * bytes per sample, which SoundCardBase.Compute decodes as floats.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class SoundCardAAudio : SoundCardBase
    {
        private IntPtr instance;
        private int deviceId;
        private int fs;

        [DllImport("libAAudioWrapper.so", EntryPoint = "Init")]
        public static extern IntPtr Init(int deviceId, int fs, int recordLength);

        [DllImport("libAAudioWrapper.so", EntryPoint = "Start")]
        public static extern int Start(IntPtr instance);

        [DllImport("libAAudioWrapper.so", EntryPoint = "Record")]
        public static extern unsafe int Record(void* buffer, IntPtr instance);

        [DllImport("libAAudioWrapper.so", EntryPoint = "Free")]
        public static extern int Free(IntPtr instance);

        public SoundCardAAudio(int fs, int length) : base(fs, length)
        {
            this.fs = fs;
            // Four bytes per sample, so Compute reads each sample as a 32-bit float.
            increment = 4;
            length16 = increment * length;
            buffer16 = new byte[length16];
        }

        protected override void CopyBuffer()
        {
            Marshal.Copy(buffer, 0, Output, length);
        }

        protected override unsafe void Read()
        {
            // fixed pins buffer16, so the native Record call can write into it without the array
            // moving.
            fixed (byte* data = buffer16)
            {
                Record(data, instance);
            }
        }

        public override void Dispose()
        {
            // The native instance is released first, then the unmanaged Output block through the
            // base Free.
            Free(instance);
            this.Free();
        }

        public override bool SetDeviceId(int deviceId)
        {
            this.deviceId = deviceId;
            instance = Init(deviceId, fs, length);
            // A zero handle means native setup failed; no stream is started and the caller gets
            // false.
            if (instance == IntPtr.Zero)
            {
                return false;
            }
            Start(instance);
            return true;
        }
    }
}
