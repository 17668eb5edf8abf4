/*
 * Drives an instrument through a serial port, either by opening a local port itself or by
 * forwarding every call to a VFSerialPortRemoteServer object on another PC through VFRemoting.
 * Connect picks the path from the address: a server address, "port@server", or a local port name,
 * with autodetection for an empty address or "autodetect". Once connected, OpenPort, ReadLine and
 * WriteLine go to m_RemoteServer when it is set, and otherwise to m_SerialPort. The remote server
 * creates its own local VFSerialPortInstrument and calls the same methods on it. Connect must come
 * before the other calls.
 */
using System;
using System.IO.Ports;
using System.Management;

using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /* Virtual serial port instrument.
     * 
     * SerialPortDisplayName: the start of the name as seen in Device Manager.
     * Address: a port name such as com5, "" or "autodetect" to find the port by its display name,
     * a server address to use the port of a remote PC, or "port@server".
     */
    public class VFSerialPortInstrument : VFBaseInstrument
    {
        // Serial port settings.
        private const int m_BaudRate = 19200;
        private const int m_DataBits = 8;
        private const StopBits m_StopBits = StopBits.One;
        private const Parity m_Parity = Parity.None;
        private const Handshake m_Handshake = Handshake.None;
        private const int m_ReadBufferSize = 256;
        
        public override bool Connected
        {
            // The local case only checks that a SerialPort object exists, not that it is open.
            // That lets OpenPort reopen a port that has been closed.
            get { return (m_RemoteServer != null && m_RemoteServer.Connected) || m_SerialPort != null; }
        }

        // Ports used for the connection to the remote server.
        private int m_ServerPort = 10312;
        /// <summary>
        /// Both ports are passed to VFRemoting.GetRemoteObject together with the server address in
        /// each remote branch of Connect.
        /// </summary>
        private int m_LocalPort = 10313;

        /// <summary>
        /// The lock is static, so every instance shares it. Autodetecting, creating and closing
        /// local ports therefore never overlap across instruments.
        /// </summary>
        private static readonly object m_SerialPortLock = new object();

        private string m_SerialPortDisplayName;
        private SerialPort m_SerialPort;
        private VFSerialPortRemoteServer m_RemoteServer;

        public VFSerialPortInstrument(string name, string serialPortDisplayName) : base(name)
        {
            m_SerialPortDisplayName = serialPortDisplayName;
            m_SerialPort = null;
        }

        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // An offline instrument returns without connecting and without an error. The remote
            // server sets Offline to false before it connects.
            if (Offline)
                return;
            if (Connected)
                throw new InvalidOperationException("Cannot connect while being already connected");

            // The base class is called with the raw address before this method decides which
            // connection path to take.
            base.Connect(address, timeOut, queryIdentity, performReset);

            if (VFRemoting.IsValidServerAddress(address))
            {
                // The remote PC is always asked to autodetect its port by the display name.
                m_RemoteServer = VFRemoting.GetRemoteObject<VFSerialPortRemoteServer>(address, m_ServerPort, m_LocalPort);
                m_RemoteServer.Connect(Name, m_SerialPortDisplayName, "autodetect", timeOut, queryIdentity, performReset);
            }
            else 
            {
                if (address.Contains("@")) 
                {
                    // For example, "com5@labpc" gives "com5" as the port on the remote PC and
                    // "labpc" as the server. Any text after a second '@' is ignored.
                    String tcpip = address.Split('@')[0];
                    String server = address.Split('@')[1];
                    m_RemoteServer = VFRemoting.GetRemoteObject<VFSerialPortRemoteServer>(server, m_ServerPort, m_LocalPort);
                    m_RemoteServer.Connect(Name, m_SerialPortDisplayName, tcpip, timeOut, queryIdentity, performReset);
                } 
                else
                {
                    lock (m_SerialPortLock)
                    {
                        // The check is case-sensitive, so only an empty string or the exact text
                        // "autodetect" triggers the search. Any other text is used as the port
                        // name.
                        if (address.Equals("autodetect") || address == "")
                            address = AutodetectPort();
                        try
                        {
                            Address = address;
                            m_SerialPort = new SerialPort();
                            m_SerialPort.PortName = Address;
                            m_SerialPort.BaudRate = m_BaudRate;
                            m_SerialPort.DataBits = m_DataBits;
                            m_SerialPort.StopBits = m_StopBits;
                            m_SerialPort.Parity = m_Parity;
                            m_SerialPort.Handshake = m_Handshake;
                            // The timeouts are converted to whole milliseconds by truncation.
                            m_SerialPort.WriteTimeout = (int)TimeOut.TotalMilliseconds;
                            m_SerialPort.ReadTimeout = (int)TimeOut.TotalMilliseconds;
                            m_SerialPort.ReadBufferSize = m_ReadBufferSize;
                            m_SerialPort.Open();                   
                        }
                        catch
                        {
                            // Clearing both values keeps Connected false, so a later Connect is
                            // not refused. The original exception is rethrown unchanged.
                            Address = null;
                            m_SerialPort = null;
                            throw;
                        }
                    }
                }
            }
        }

        public override void Disconnect()
        {
            // Disconnecting an instrument that is not connected does nothing.
            if (!Connected)
                return;
            base.Disconnect();
            
            // Connect sets either the remote server or the local port, so this test picks the path
            // that was used.
            if (m_RemoteServer != null)
            {
                m_RemoteServer.Disconnect();
                m_RemoteServer = null;
            }
            else
            {
                lock (m_SerialPortLock)
                {
                    m_SerialPort.Close();
                    m_SerialPort = null;
                }
            }
        }


        /* Try to find the port whose display name starts with the serial port display name,
         * else throws a user friendly error about checking the connection and driver install.
         */
        private string AutodetectPort()
        {
            try
            {
                // Returns the first port, in the order GetPortNames gives them, whose trimmed
                // display name starts with the configured name, ignoring case. For example, "USB
                // Serial" matches "USB Serial Device (COM5)".
                string[] allPorts = SerialPort.GetPortNames();
                foreach (string name in allPorts)
                {
                    string displayName = GetPortDisplayName(name);

                    if (displayName.Trim().ToLower().StartsWith(m_SerialPortDisplayName.ToLower()))
                    {
                        return name;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during the scan is replaced by this message, with the original
                // message inserted in the text.
                throw new Exception("Could not autodetect virtual serial port, please make sure the " + Name + " is connected and the correct driver is installed ("+e.Message+") If you connected the " + Name + " to a different instrument, make sure that you are using the right IP address.");
            }

            // This is reached when the scan worked but no port name matched.
            throw new Exception("Could not autodetect virtual serial port, please make sure the " + Name + " is connected and the correct driver is installed. If you connected the " + Name + " to a different instrument, make sure that you are using the right IP address.");

        }

        //get display port name per portname e.g. given COM5 gets "Silicon Labs CP210x USB to UART Bridge (COM5)"
        private string GetPortDisplayName(string portName)
        {
            try
            {
                // The query runs again for every port name, so autodetection runs one WMI query
                // per port. Only Plug and Play devices reporting no configuration error are
                // considered.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("\\root\\CIMV2",
                    "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // A device matches when its Caption contains the port name in parentheses,
                    // such as "(COM5)".
                    if (queryObj["Caption"].ToString().Contains("(" + portName + ")"))
                    {
                        return queryObj["Caption"].ToString();
                    }
                }
            }
            catch { }
            // On any error or no match, the bare port name is returned. It then passes the prefix
            // test in AutodetectPort only if the configured name is a prefix of that port name.
            return portName;
        }

        // Flushes the port buffers, opening or re-opening the port if needed.
        public void OpenPort()
        {
            if (!Connected)
                throw new InvalidOperationException("Cannot open port (not connected)");

            // The remote PC does the whole flush or reopen sequence itself.
            if (m_RemoteServer != null)
            {
                m_RemoteServer.OpenPort();
                return;
            }

            Log(VFLogSeverityTypeE.Internal, "Flushing serial port buffers");

            // Just flush buffers if open.
            if (m_SerialPort.IsOpen)
            {
                // The output buffer is discarded before the input buffer, followed by a 100 ms
                // pause.
                m_SerialPort.DiscardOutBuffer();
                m_SerialPort.DiscardInBuffer();
                System.Threading.Thread.Sleep(100);
                return;
            }

            // At this point, serial port is not open. Just try to open and flush it.
            try
            {
                // The port object exists but is closed, so one plain open is tried before the
                // slower retry loop.
                m_SerialPort.Open();
                m_SerialPort.DiscardOutBuffer();
                m_SerialPort.DiscardInBuffer();
                System.Threading.Thread.Sleep(100);
                return;
            }
            catch (Exception e)
            {
                Log(VFLogSeverityTypeE.Internal, "Failed to open serial port, will now try to close and re-open it (" + e.Message + ")");
            }

            // At this point we couldn't open the serial port. Retry
            // at least a timeout and try to close and open it.
            DateTime t1 = DateTime.UtcNow;
            // Each round closes the old port, ignoring any error, waits one second, and then opens
            // and flushes a new port. With a 3 s timeout, about three rounds run before "Cannot
            // open port" is thrown. The time check comes after each attempt, so at least one retry
            // always happens.
            while (true)
            {
                try
                {
                    m_SerialPort.Close();
                }
                catch (Exception e)
                {
                    Log(VFLogSeverityTypeE.Internal, "Failed to close port, ignoring (" + e.Message + ")");
                }
                System.Threading.Thread.Sleep(1000);

                try
                {
                    // The new port replaces m_SerialPort, so Connected stays true even while a
                    // retry is failing.
                    m_SerialPort = new SerialPort(Address, m_BaudRate, m_Parity, m_DataBits, m_StopBits);

                    m_SerialPort.Open();
                    m_SerialPort.DiscardOutBuffer();
                    m_SerialPort.DiscardInBuffer();
                    return;
                }
                catch (Exception e)
                {
                    Log(VFLogSeverityTypeE.Internal, "Failed to open port, will now try to close and re-open it (" + e.Message + ")");
                }

                // If timeout was exceeded, abort and throw.
                DateTime t2 = DateTime.UtcNow;
                TimeSpan diff = t2.Subtract(t1);
                // m_timeOut is read through Value and truncated to whole milliseconds before the
                // comparison.
                if (diff.TotalMilliseconds > (int)m_timeOut.Value.TotalMilliseconds)
                {
                    throw new Exception("Cannot open port");
                }
            }
        }

        //reads until a line terminator was received, then returns the text read
        public string ReadLine()
        {
            if (m_RemoteServer != null)
                return m_RemoteServer.ReadLine();
            // ReadExisting is polled without any pause, and its text is appended until a "\n"
            // arrives. The returned string keeps the terminator and any text received after it.
            // For example, "OK" followed by "\r\n" returns "OK\r\n".
            String retStr = "";
            DateTime start = DateTime.UtcNow;
            do 
            {
                retStr += m_SerialPort.ReadExisting();
                // The timeout is checked only while no "\n" has been seen. When it is exceeded,
                // the text already read is dropped with the exception.
                if (!retStr.Contains("\n") && DateTime.UtcNow.Subtract(start) > TimeOut)
                    throw new TimeoutException("No line terminator received from " + Name);
            } while (!retStr.Contains("\n"));
            Log(VFLogSeverityTypeE.Internal, "Read from " + Name + ": " + retStr);
            return retStr;
        }

        public void WriteLine(string line)
        {
            if (m_RemoteServer != null)
            {
                m_RemoteServer.WriteLine(line);
            }
            else 
            {
                Log(VFLogSeverityTypeE.Internal, "Writing to " + Name + ": " + line);
                // SerialPort.WriteLine appends the port's NewLine string to the text.
                m_SerialPort.WriteLine(line);
            }

        }
    }

    /* Remote server that allows the instrument to be used from a PC that does not have the instrument connected.
     * The methods of VFSerialPortRemoteServer call the methods of a local VFSerialPortInstrument
     * on the PC the instrument is connected to. */
    public class VFSerialPortRemoteServer : MarshalByRefObject
    {
        /// <summary>
        /// The instrument is created by Connect, and every other member calls into it, so Connect
        /// must be called first.
        /// </summary>
        private VFSerialPortInstrument m_SerialPortInstrument;
        public VFSerialPortRemoteServer() : base() {
        }
        public bool Connected { get { return m_SerialPortInstrument.Connected; } }

        public void Connect(String name, string serialPortDisplayName, string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // Each Connect builds a new instrument and replaces any earlier one.
            m_SerialPortInstrument = new VFSerialPortInstrument(name, serialPortDisplayName);
            // Offline is forced to false so that the instrument's Connect does not return early.
            m_SerialPortInstrument.Offline = false;
            m_SerialPortInstrument.Connect(address, timeOut, queryIdentity, performReset);
        }

        public void Disconnect()
        {
            m_SerialPortInstrument.Disconnect();
        }

        public void OpenPort()
        {
            m_SerialPortInstrument.OpenPort();
        }

        public string ReadLine()
        {
            return m_SerialPortInstrument.ReadLine();
        }

        public void WriteLine(string command)
        {
            m_SerialPortInstrument.WriteLine(command);
        }

        /// <summary>
        /// Returning null gives the remoting object an infinite lease, so it stays alive while
        /// clients still hold references to it.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }
    }
}
