// Stand-in for Android's audio devices and recorder (Mono.Android: Android.Media). The inputs are
// a built-in microphone (id 1), a USB device (id 2) and a Bluetooth SCO headset (id 3).
// AudioRecord reads the microphone stand-in's input: the file named by AAUDIO_INPUT, raw
// little-endian float32 mono at the sample rate, read again from the start at its end (silence
// when unset), handed out as 16-bit little-endian PCM no faster than real time.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.Content;

namespace Android.Media
{
    public enum GetDevicesTargets { Inputs = 1 }

    public enum AudioDeviceType { BluetoothSco = 7, UsbDevice = 11, UsbAccessory = 12, BuiltinMic = 15, UsbHeadset = 22 }

    public enum AudioSource { VoiceRecognition = 6 }

    public enum ChannelIn { Mono = 16 }

    public enum Encoding { Pcm16bit = 2 }

    public class AudioDeviceInfo
    {
        public AudioDeviceInfo(int id, AudioDeviceType type, string productName, string address)
        {
            Id = id;
            Type = type;
            ProductNameFormatted = productName;
            Address = address;
        }

        public int Id { get; }
        public AudioDeviceType Type { get; }
        public string ProductNameFormatted { get; }
        public string Address { get; }
    }

    public class AudioManager
    {
        public static AudioManager FromContext(Context context)
        {
            return new AudioManager();
        }

        public AudioDeviceInfo[] GetDevices(GetDevicesTargets flags)
        {
            return new[]
            {
                new AudioDeviceInfo(1, AudioDeviceType.BuiltinMic, "Built-in microphone", "bottom"),
                new AudioDeviceInfo(2, AudioDeviceType.UsbDevice, "USB audio device", "card=1;device=0"),
                new AudioDeviceInfo(3, AudioDeviceType.BluetoothSco, "Bluetooth headset", "00:11:22:33:44:55"),
            };
        }
    }

    public class AudioRecord
    {
        private readonly int sampleRate;
        private readonly byte[] input;
        private int position;
        private long recorded;
        private readonly Stopwatch clock = new Stopwatch();

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            sampleRate = sampleRateInHz;
            string path = Environment.GetEnvironmentVariable("AAUDIO_INPUT");
            input = string.IsNullOrEmpty(path) ? new byte[0] : File.ReadAllBytes(path);
        }

        public void StartRecording()
        {
            clock.Restart();
        }

        /// <summary>Returns when the samples asked for have been recorded.</summary>
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            int n = sizeInBytes / 2;
            for (int k = 0; k < n; k++)
            {
                float sample = 0;
                if (input.Length >= 4)
                {
                    sample = BinaryPrimitives.ReadSingleLittleEndian(input.AsSpan(position));
                    position = (position + 4) % (input.Length / 4 * 4);
                }
                short pcm = (short)Math.Clamp(Math.Round(sample * 32768.0), short.MinValue, short.MaxValue);
                audioData[offsetInBytes + 2 * k] = (byte)pcm;
                audioData[offsetInBytes + 2 * k + 1] = (byte)(pcm >> 8);
            }
            recorded += n;
            int wait = (int)(recorded * 1000 / sampleRate - clock.ElapsedMilliseconds);
            if (wait > 0)
            {
                Thread.Sleep(wait);
            }
            return 2 * n;
        }

        public void Stop()
        {
            clock.Stop();
        }

        public void Release()
        {
        }
    }
}
