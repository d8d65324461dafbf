/*
 * Runs Machine through MachineTests.Measure on two sound cards: the internal recorder reading the
 * raw file named by AAUDIO_INPUT, and the external device reading from a loopback TCP peer.
 * SineBytes builds the float signal for both, and LauncherTests uses it too.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using static ZALRERIX.Applications.Tests.MachineTests;

namespace ZALRERIX.Applications.Tests
{
    /// <summary>
    /// Machine on the sound cards other than the simulator and the microphone.
    /// </summary>
    public class SoundCardTests
    {
        /// <summary>
        /// count float32 samples of a 1 kHz sine at 48 kHz, little-endian.
        /// </summary>
        internal static byte[] SineBytes(double amplitude, int count) =>
            Enumerable.Range(0, count).SelectMany(n => BitConverter.GetBytes((float)(amplitude * Math.Sin(2 * Math.PI * 1000 * n / 48000)))).ToArray();

        [Fact]
        public void InternalRecorderDecodesSixteenBitSamples()
        {
            string folder = Directory.CreateTempSubdirectory("internal").FullName;
            string input = Path.Combine(folder, "1khz.raw");
            // Amplitude 8192 in 16-bit units: 6 dB below the simulator's 81.28 dB.
            File.WriteAllBytes(input, SineBytes(0.25, 48000));
            // The variable is process-wide, so it is cleared in finally together with the folder.
            Environment.SetEnvironmentVariable("AAUDIO_INPUT", input);
            try
            {
                QueueType result = Measure(new SoundCardInternal(48000, 9600), 8);
                // Half the amplitude is 6.02 dB lower, so 8128 - 602 = 7526 in hundredths of a dB.
                AssertNear(7526, result.rmsZF[0]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AAUDIO_INPUT", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExternalDeviceStreamsOverTcpUntilTold()
        {
            // The device listens on a fixed loopback port, and the sound card reaches it through
            // SetIpAddress.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 7913);
            listener.Start();
            byte[] block = SineBytes(0.5, 9600);
            // Stays -1 until the app sends a byte.
            int received = -1;
            Thread device = new Thread(() =>
            {
                using TcpClient client = listener.AcceptTcpClient();
                NetworkStream stream = client.GetStream();
                // Only the first byte from the app is read, and streaming stops once it arrives or
                // after 500 blocks, which is 100 s of audio.
                Thread reader = new Thread(() => received = stream.ReadByte());
                reader.Start();
                // The phase runs on: 9600 samples are 200 whole periods.
                for (int i = 0; i < 500 && reader.IsAlive; i++)
                    stream.Write(block, 0, block.Length);
                reader.Join(10000);
                // Shutting down the send side signals end of stream before the client is disposed.
                client.Client.Shutdown(SocketShutdown.Send);
            });
            device.Start();
            try
            {
                SoundCardExternal soundCard = new SoundCardExternal(48000, 9600);
                soundCard.SetIpAddress("127.0.0.1");
                QueueType result = Measure(soundCard, 20);
                Assert.True(device.Join(10000));
                // The test expects that first byte to be 48.
                Assert.Equal(48, received);
                AssertNear(8128, result.rmsZF[0]);
                AssertNear(8128, result.leqZ);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
