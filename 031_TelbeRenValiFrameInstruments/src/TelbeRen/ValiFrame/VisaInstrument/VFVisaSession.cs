using System;
using System.Text;

using NationalInstruments.Visa;

namespace TelbeRen.ValiFrame.VisaInstrument
{
    /// <summary>
    /// Message-based VISA session of one instrument: newline-terminated text, IEEE 488.2 definite
    /// length blocks and the I/O timeout.
    /// </summary>
    public class VFVisaSession
    {
        private static readonly Encoding m_Encoding = Encoding.GetEncoding(28591);

        private MessageBasedSession m_Session;

        /// <summary>
        /// Opens the VISA resource, e.g. "TCPIP0::127.0.0.1::5025::SOCKET".
        /// </summary>
        public VFVisaSession(string address)
        {
            m_Session = new ResourceManager().Open(address);
            m_Session.TerminationCharacterEnabled = true;
        }

        public TimeSpan GetTimeout()
        {
            return TimeSpan.FromMilliseconds(m_Session.TimeoutMilliseconds);
        }

        public void SetTimeout(TimeSpan timeout)
        {
            m_Session.TimeoutMilliseconds = (int)timeout.TotalMilliseconds;
        }

        public void Write(string command)
        {
            m_Session.RawIO.Write(command + "\n");
        }

        /// <summary>
        /// Sends command directly followed by data as a definite length block: #&lt;n&gt;&lt;length&gt;&lt;data&gt;.
        /// </summary>
        public void WriteBlock(string command, byte[] data)
        {
            string length = data.Length.ToString();
            byte[] header = m_Encoding.GetBytes(command + "#" + length.Length + length);
            byte[] message = new byte[header.Length + data.Length + 1];
            header.CopyTo(message, 0);
            data.CopyTo(message, header.Length);
            message[message.Length - 1] = (byte)'\n';
            m_Session.RawIO.Write(message);
        }

        /// <summary>
        /// Reads one reply line and returns it without its line end.
        /// </summary>
        public string ReadString()
        {
            StringBuilder reply = new StringBuilder();
            do
            {
                reply.Append(m_Session.RawIO.ReadString());
            }
            while (reply.Length == 0 || reply[reply.Length - 1] != '\n');
            return reply.ToString().TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Reads a reply that is one definite length block and returns its data.
        /// </summary>
        public byte[] ReadBlock()
        {
            byte[] head = Read(2, true);
            if (head[0] != '#' || head[1] < '1' || head[1] > '9')
            {
                string reply = m_Encoding.GetString(head);
                if (head[head.Length - 1] != '\n')
                {
                    reply += ReadString();
                }
                throw new FormatException("The reply \"" + reply.Trim() + "\" is no IEEE 488.2 block.");
            }
            int length = int.Parse(m_Encoding.GetString(Read(head[1] - '0', false)));
            byte[] data = Read(length, false);
            ReadString();
            return data;
        }

        public void Close()
        {
            m_Session.Dispose();
        }

        /// <summary>
        /// Reads count bytes; with stopAtLineEnd the read also ends after a '\n'.
        /// </summary>
        private byte[] Read(int count, bool stopAtLineEnd)
        {
            m_Session.TerminationCharacterEnabled = stopAtLineEnd;
            try
            {
                byte[] data = new byte[count];
                int read = 0;
                while (read < count && (read == 0 || !stopAtLineEnd || data[read - 1] != '\n'))
                {
                    byte[] part = m_Session.RawIO.Read(count - read);
                    part.CopyTo(data, read);
                    read += part.Length;
                }
                Array.Resize(ref data, read);
                return data;
            }
            finally
            {
                m_Session.TerminationCharacterEnabled = true;
            }
        }
    }
}
