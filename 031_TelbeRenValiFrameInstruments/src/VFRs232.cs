/*
 * Opens a serial port from a port number, picking the device name by platform, and writes raw
 * bytes to it. Write and Close use the port that Open creates, so Open must come first.
 */
using System;
using System.IO.Ports;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// RS-232 port opened by number: COM&lt;n&gt; on Windows, /dev/ttyS&lt;n-1&gt; elsewhere.
    /// </summary>
    public class VFRs232
    {
        public enum DataParity
        {
            NONE = (int)Parity.None
        }

        public enum DataStopBit
        {
            ONE = (int)StopBits.One
        }

        private SerialPort m_port;

        public void Open(int port, int baudRate, int dataBits, DataParity parity, DataStopBit stopBits, int bufferSize)
        {
            // Port 1 becomes COM1 on Windows and /dev/ttyS0 on Unix, so callers number ports from
            // 1 on both platforms.
            string portName = (Environment.OSVersion.Platform == PlatformID.Unix) ? "/dev/ttyS" + (port - 1) : "COM" + port;
            m_port = new SerialPort(portName, baudRate, (Parity)parity, dataBits, (StopBits)stopBits);
            m_port.ReadBufferSize = bufferSize;
            m_port.WriteBufferSize = bufferSize;
            m_port.Open();
        }

        public void Write(byte[] data)
        {
            m_port.Write(data, 0, data.Length);
        }

        public void Close()
        {
            m_port.Close();
        }
    }
}
