// Stand-in for the Java side of Mono.Android (Java.Lang, Java.Interop, Java.Net, Java.IO).
// Socket, DataInputStream and DataOutputStream are small replacements over .NET's TCP client and
// streams; Read returns -1 at the end of the stream, as Java's does.
using System;
using System.IO;
using System.Net.Sockets;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface ICharSequence
    {
    }
}

namespace Java.Interop
{
    /// <summary>Names a method for android:onClick in a layout.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Java.Net
{
    public class Socket
    {
        private readonly TcpClient client;

        public Socket(string host, int port)
        {
            client = new TcpClient(host, port);
        }

        public Stream InputStream
        {
            get { return client.GetStream(); }
        }

        public Stream OutputStream
        {
            get { return client.GetStream(); }
        }

        public void Close()
        {
            client.Close();
        }
    }
}

namespace Java.IO
{
    public class DataInputStream
    {
        private readonly Stream stream;

        public DataInputStream(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>Blocks until at least one byte arrives; -1 at the end of the stream.</summary>
        public int Read(byte[] b, int off, int len)
        {
            int count = stream.Read(b, off, len);
            return count == 0 && len > 0 ? -1 : count;
        }

        public void Close()
        {
            stream.Close();
        }
    }

    public class DataOutputStream
    {
        private readonly Stream stream;

        public DataOutputStream(Stream stream)
        {
            this.stream = stream;
        }

        public void WriteByte(int v)
        {
            stream.WriteByte((byte)v);
        }

        public void Close()
        {
            stream.Close();
        }
    }
}
