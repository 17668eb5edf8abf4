// Stands in for NI-VISA .NET's raw I/O of a message-based session (not served): unformatted
// writes and reads on the session's TCP connection. A read that times out throws IOException.
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace NationalInstruments.Visa
{
    public class MessageBasedRawIO
    {
        private readonly MessageBasedSession m_Session;
        private readonly Stream m_Stream;

        internal MessageBasedRawIO(MessageBasedSession session, Stream stream)
        {
            m_Session = session;
            m_Stream = new BufferedStream(stream);
        }

        public void Write(string data)
        {
            Write(Encoding.GetEncoding(28591).GetBytes(data));
        }

        public void Write(byte[] data)
        {
            m_Stream.Write(data, 0, data.Length);
            m_Stream.Flush();
        }

        /// <summary>Reads count bytes, or less when the termination character ends the read.</summary>
        public byte[] Read(long count)
        {
            MemoryStream data = new MemoryStream();
            while (data.Length < count)
            {
                int b;
                try
                {
                    b = m_Stream.ReadByte();
                }
                catch (IOException ex) when (ex.InnerException is SocketException
                    && (((SocketException)ex.InnerException).SocketErrorCode == SocketError.TimedOut
                        || ((SocketException)ex.InnerException).SocketErrorCode == SocketError.WouldBlock))
                {
                    throw new IOException("Timeout expired before the read completed.", ex);
                }
                if (b == -1)
                    throw new IOException("The connection was closed by the device.");
                data.WriteByte((byte)b);
                if (b == '\n' && m_Session.TerminationCharacterEnabled)
                    break;
            }
            return data.ToArray();
        }

        /// <summary>Reads up to the termination character (included) or 64 KiB.</summary>
        public string ReadString()
        {
            return Encoding.GetEncoding(28591).GetString(Read(65536));
        }
    }
}
