using System;
using System.Runtime.InteropServices;
using Android.Util;
using Java.IO;
using Java.Net;

namespace ZALRERIX.Applications
{
    public class SoundCardExternal : SoundCardBase
    {
        private string ipAddress;
        private Socket socket;
        private DataInputStream reader;

        public SoundCardExternal(int fs, int length) : base(fs, length)
        {
            increment = 4;
            length16 = increment * length;
            buffer16 = new byte[length16];
        }

        protected override void CopyBuffer()
        {
            Marshal.Copy(buffer, 0, Output, length);
        }

        /// <summary>
        /// Blocks until a whole block of length16 bytes has arrived. End of stream, or a block
        /// still short after 100 extra partial reads, throws so the caller can stop.
        /// </summary>
        protected override void Read()
        {
            int attempts = 0;
            int received = reader.Read(buffer16, 0, length16);
            if (received < 0)
            {
                throw new Exception("No data from Launchpad");
            }

            while (received < length16 && attempts < 100)
            {
                int count = reader.Read(buffer16, received, length16 - received);
                if (count < 0)
                {
                    throw new Exception("No data from Launchpad");
                }
                received += count;
                attempts++;
            }

            if (received < length16)
            {
                throw new Exception("No data from Launchpad");
            }
        }

        /// <summary>
        /// Sending byte 48 and then draining the stream until it ends lets the far end finish
        /// before the socket closes. Errors are only logged and close the socket, so Output is
        /// always freed.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                DataOutputStream writer = new DataOutputStream(socket.OutputStream);
                writer.WriteByte(48);
                int count = reader.Read(buffer16, 0, length16);
                while (count > 0)
                {
                    count = reader.Read(buffer16, 0, length16);
                }
                writer.Close();
                reader.Close();
                socket.Close();
            }
            catch (Exception e)
            {
                Log.Verbose("spectrum", e.Message);
                socket?.Close();
            }
            Free();
        }

        /// <summary>
        /// Connects on port 7913; a failure is only logged, leaving reader null so the first Read
        /// throws.
        /// </summary>
        public override void SetIpAddress(string ipAddress)
        {
            this.ipAddress = ipAddress;
            try
            {
                socket = new Socket(ipAddress, 7913);
                reader = new DataInputStream(socket.InputStream);
            }
            catch (Exception e)
            {
                Log.Verbose("spectrum", e.Message);
            }
        }
    }
}
