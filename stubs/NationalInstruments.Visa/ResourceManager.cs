// Stands in for NI-VISA .NET's ResourceManager (not served): opens TCPIP[n]::<host>::<port>::SOCKET
// resources as plain TCP connections. Other resource kinds (INSTR over VXI-11 or HiSLIP, USB, GPIB,
// serial) need a vendor VISA library and report that they are not available here.
using System;
using System.Net.Sockets;

namespace NationalInstruments.Visa
{
    public class ResourceManager
    {
        public MessageBasedSession Open(string resourceName)
        {
            string[] parts = resourceName.Split(new string[] { "::" }, StringSplitOptions.None);
            int port;
            if (parts.Length != 4 || !parts[0].ToUpperInvariant().StartsWith("TCPIP")
                || !parts[3].Equals("SOCKET", StringComparison.OrdinalIgnoreCase) || !int.TryParse(parts[2], out port))
            {
                throw new NotSupportedException("VISA resource \"" + resourceName + "\" is not available here: only TCPIP::<host>::<port>::SOCKET resources can be opened.");
            }
            return new MessageBasedSession(new TcpClient(parts[1], port));
        }
    }
}
