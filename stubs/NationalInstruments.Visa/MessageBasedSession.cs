// Stands in for NI-VISA .NET's MessageBasedSession (not served): a session on one TCP connection.
using System;
using System.Net.Sockets;

namespace NationalInstruments.Visa
{
    public class MessageBasedSession : IDisposable
    {
        private readonly TcpClient m_Client;

        internal MessageBasedSession(TcpClient client)
        {
            m_Client = client;
            RawIO = new MessageBasedRawIO(this, client.GetStream());
            TimeoutMilliseconds = 2000;
        }

        public MessageBasedRawIO RawIO { get; private set; }

        /// <summary>Reads end at the termination character ('\n') only while this is set.</summary>
        public bool TerminationCharacterEnabled { get; set; }

        public int TimeoutMilliseconds
        {
            get { return m_Client.ReceiveTimeout; }
            set
            {
                m_Client.ReceiveTimeout = value;
                m_Client.SendTimeout = value;
            }
        }

        public void Dispose()
        {
            m_Client.Close();
        }
    }
}
