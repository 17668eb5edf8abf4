/*
 * Drives a serial relay board. Open opens the port at 19200 baud, 8 data bits, no parity and one
 * stop bit, then sends a Setup frame. SwitchRelais writes a whole relay byte, and SwitchIndicator
 * sets or clears one bit of the last written byte for a green, orange or red lamp. Every command
 * goes through Send as a four-byte frame of command, address, data and XOR checksum. Send keeps
 * m_relaisState as the last SetPort byte. Open must run first, because the port object is created
 * there.
 */
using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFSerialRelaisDriver : IVFSerialRelaisDriver
    {
        private VFRs232 m_serialPort;
        /// <summary>
        /// Mirror of the last byte sent with SetPort, assumed 0 at start. It is never read back
        /// from the board.
        /// </summary>
        private byte m_relaisState = 0x00;

        #region Pubblic Member Functions
        public bool Open(int serialPortNumber)
        {
            return Open(serialPortNumber, 1);
        }
        public bool Open(int serialPortNumber, int address)
        {
            // Stored before the port opens, so it is kept even if opening fails. Send converts it
            // with Convert.ToByte, which throws OverflowException outside 0–255. Inside Open that
            // exception is caught, logged and returned as false.
            m_address = address;

            try
            {
                m_serialPort = new VFRs232();
                m_serialPort.Open(serialPortNumber, 19200, 8, VFRs232.DataParity.NONE, VFRs232.DataStopBit.ONE, 1024);
                // Setup is not SetPort, so m_relaisState is left unchanged by this frame.
                Send(CommandType.Setup, 0x00);
                Thread.Sleep(100);
            }
            catch (Exception e)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, string.Format("Failed to open serial connection: '{0}'", e.Message));
                return false;
            }

            return true;
        }

        public bool SwitchRelais(byte relaisNumbers)
        {
            // Replaces all eight outputs at once, including the lamp bits 0x01, 0x02 and 0x04.
            Send(CommandType.SetPort, relaisNumbers);
            Thread.Sleep(100);
            return true;
        }

        public bool SwitchIndicator(SequencerStateIndicatorColorType indicatorColor, bool state)
        {
            switch (indicatorColor)
            {
                case SequencerStateIndicatorColorType.Green:
                    // If m_relaisState is 0x05 (green and red on), turning orange on sends 0x07,
                    // and turning red off sends 0x01. Other bits are kept.
                    if (state)
                    {
                        Send(CommandType.SetPort, (byte)(m_relaisState | 0x01));
                    }
                    else
                    {
                        Send(CommandType.SetPort, (byte)(m_relaisState & ~0x01));
                    }
                    break;
                case SequencerStateIndicatorColorType.Orange:
                    if (state)
                    {
                        Send(CommandType.SetPort, (byte)(m_relaisState | 0x02));
                    }
                    else
                    {
                        Send(CommandType.SetPort, (byte)(m_relaisState & ~0x02));
                    }
                    break;
                case SequencerStateIndicatorColorType.Red:
                    if (state)
                    {
                        Send(CommandType.SetPort, (byte)(m_relaisState | 0x04));
                    }
                    else
                    {
                        Send(CommandType.SetPort, (byte)(m_relaisState & ~0x04));
                    }
                    break;
                // 0x07 is 0x01|0x02|0x04. Turning all off writes 0x00, which also clears any relay
                // bits set earlier by SwitchRelais.
                case SequencerStateIndicatorColorType.AllColors:
                    if (state)
                    {
                        Send(CommandType.SetPort, (byte)(0x07));
                    }
                    else
                    {
                        Send(CommandType.SetPort, (byte)(0x00));
                    }
                    break;
            }

            return true;
        }

        #endregion

        #region Private Member Functions        

        private int m_address = 0x01;

        private enum CommandType : int
        {
            /// <summary>
            /// Each numeric value is sent as the first frame byte: NoOperation 0, Setup 1, GetPort
            /// 2, SetPort 3, GetOption 4, SetOption 5.
            /// </summary>
            NoOperation = 0,
            Setup,
            GetPort,
            SetPort,
            GetOption,
            SetOption
        };

        private bool Send(CommandType commandType, byte data)
        {
            byte[] buffer = new byte[4];
            buffer[0] = Convert.ToByte(commandType);
            buffer[1] = Convert.ToByte(m_address);
            buffer[2] = Convert.ToByte(data);
            // The checksum is the XOR of the other three bytes. For example, SetPort (3), address
            // 1 and data 0x05 give 3^1^5 = 0x07.
            buffer[3] = Convert.ToByte((byte)commandType ^ m_address ^ data);

            m_serialPort.Write(buffer);
            // Only SetPort updates the mirror, and it waits 100 ms only when the byte changes.
            // SwitchRelais still adds its own 100 ms after this.
            if (commandType == CommandType.SetPort)
            {
                if (m_relaisState != data)
                {
                    Thread.Sleep(100);
                }
                m_relaisState = data;
            }

            return true;
        }

        public bool Close()
        {
            m_serialPort.Close();
            return true;
        }
        #endregion
    }
}
