using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// .NET Remoting access to objects that a ValiFrame host on another PC publishes under their
    /// type name, e.g. tcp://server:10312/VFSerialPortRemoteServer.
    /// </summary>
    public static class VFRemoting
    {
        private static TcpChannel m_Channel;
        private static readonly object m_ChannelLock = new object();

        /// <summary>
        /// True for a host name or IP address; false for a local port name (COM5, /dev/ttyUSB0),
        /// "", "autodetect" and "port@server".
        /// </summary>
        public static bool IsValidServerAddress(string address)
        {
            if (String.IsNullOrEmpty(address) || address.Contains("@") || address.Equals("autodetect")
                || Regex.IsMatch(address, "^COM[0-9]+$", RegexOptions.IgnoreCase))
            {
                return false;
            }
            return Uri.CheckHostName(address) != UriHostNameType.Unknown;
        }

        /// <summary>
        /// The local channel is registered on localPort by the first call only.
        /// </summary>
        public static T GetRemoteObject<T>(string server, int serverPort, int localPort)
        {
            lock (m_ChannelLock)
            {
                if (m_Channel == null)
                {
                    m_Channel = new TcpChannel(localPort);
                    ChannelServices.RegisterChannel(m_Channel, false);
                }
            }
            return (T)Activator.GetObject(typeof(T), "tcp://" + server + ":" + serverPort + "/" + typeof(T).Name);
        }
    }
}
