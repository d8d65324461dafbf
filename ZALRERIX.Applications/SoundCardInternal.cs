/*
 * Captures mono 16-bit PCM through the platform AudioRecord at rate fs, using the VoiceRecognition
 * source. Recording starts in the constructor, and each Read fills one block of 2 bytes per sample
 * for SoundCardBase.Compute to decode.
 */
using Android.Media;
using System.Runtime.InteropServices;

namespace ZALRERIX.Applications
{
    public class SoundCardInternal : SoundCardBase
    {
        private AudioRecord audio;

        public SoundCardInternal(int fs, int length) : base(fs, length)
        {
            increment = 2;
            length16 = increment * length;
            buffer16 = new byte[length16];
            // The recorder's buffer is twice one block of bytes.
            audio = new AudioRecord(AudioSource.VoiceRecognition, fs, ChannelIn.Mono, Encoding.Pcm16bit, 2 * length16);
            audio.StartRecording();

            // discard the first blocks after starting the recording
            for (int k = 0; k < 6; k++)
            {
                audio.Read(buffer16, 0, length16);
            }
        }

        protected override void CopyBuffer()
        {
            Marshal.Copy(buffer, 0, Output, length);
        }

        protected override void Read()
        {
            audio.Read(buffer16, 0, length16);
        }

        public override void Dispose()
        {
            // Recording is stopped before the recorder is released, then the unmanaged Output
            // block is freed.
            audio.Stop();
            audio.Release();
            Free();
        }
    }
}
