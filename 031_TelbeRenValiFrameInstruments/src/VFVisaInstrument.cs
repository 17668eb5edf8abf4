using System;
using System.Collections.Generic;
using System.Globalization;

using TelbeRen.ValiFrame.VisaInstrument;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Base of the SCPI instrument drivers: commands and queries over a VISA session. While not
    /// connected (offline) nothing is sent, and queries return "", 0, false or empty arrays.
    /// Every command is followed by a check of the instrument's error queue.
    /// </summary>
    public class VFVisaInstrument : VFBaseInstrument
    {
        #region Protected Data
        /// <summary>
        /// The VISA session; null while not connected.
        /// </summary>
        protected VFVisaSession m_Visa;

        private string m_ErrorQueryString = "SYST:ERR?";

        /// <summary>
        /// Keeps a command and its error query, or a query and its reply, together between threads.
        /// </summary>
        private object m_VisaLocker = new object();
        #endregion

        #region Constructor
        public VFVisaInstrument()
            : this("VISA Instrument")
        {
        }

        public VFVisaInstrument(string name)
            : base(name)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Query that reads one entry of the error queue; its reply starts with the error number,
        /// 0 meaning no error (e.g. 0,"No error").
        /// </summary>
        public string ErrorQueryString
        {
            get { return m_ErrorQueryString; }
            set { m_ErrorQueryString = value; }
        }

        /// <summary>
        /// Also sets the timeout of an open session.
        /// </summary>
        public override TimeSpan TimeOut
        {
            get { return base.TimeOut; }
            set
            {
                base.TimeOut = value;
                if (m_Visa != null)
                {
                    m_Visa.SetTimeout(value);
                }
            }
        }
        #endregion

        #region Connection
        /// <summary>
        /// Opens the session whatever Offline says; callers clear Offline themselves. With
        /// queryIdentity, *IDN? fills Company, Model, SerialNumber and InstrumentRevision; with
        /// performReset, *RST is sent.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.Connect(address, timeOut, queryIdentity, performReset);
            CloseSession();
            try
            {
                m_Visa = new VFVisaSession(Address);
                m_Visa.SetTimeout(TimeOut);
            }
            catch (Exception ex)
            {
                throw new VFInstrumentException(Name + ": Could not connect to \"" + Address + "\": " + ex.Message, ex);
            }
            m_Connected = true;

            if (queryIdentity)
            {
                string[] identity = QueryString("*IDN?").Split(',');
                if (identity.Length >= 4)
                {
                    m_company.Value = identity[0].Trim();
                    m_model.Value = identity[1].Trim();
                    m_serialNumber.Value = identity[2].Trim();
                    m_instrumentRevision.Value = identity[3].Trim();
                }
            }
            if (performReset)
            {
                SendCommand("*RST");
            }
        }

        public override void Disconnect()
        {
            CloseSession();
        }

        public override bool Reset()
        {
            SendCommand("*RST");
            return true;
        }

        private void CloseSession()
        {
            m_Connected = false;
            if (m_Visa != null)
            {
                m_Visa.Close();
                m_Visa = null;
            }
        }
        #endregion

        #region Commands
        public void SendCommand(string command)
        {
            if (!Connected)
                return;
            lock (m_VisaLocker)
            {
                SendCommandWithoutErrorQuery(command);
                CheckForError();
            }
        }

        public void SendCommandWithoutErrorQuery(string command)
        {
            if (!Connected)
                return;
            try
            {
                m_Visa.Write(command);
            }
            catch (Exception ex)
            {
                throw new VFInstrumentException(Name + ": Could not send \"" + command + "\".", ex);
            }
        }

        /// <summary>
        /// Sends command followed by the samples as a block, two bytes each, high byte first.
        /// </summary>
        public virtual void SendBlock(string command, short[] data)
        {
            byte[] bytes = new byte[data.Length * 2];
            for (int i = 0; i < data.Length; i++)
            {
                bytes[i * 2] = (byte)(data[i] >> 8);
                bytes[i * 2 + 1] = (byte)data[i];
            }
            SendBlock(command, bytes);
        }

        /// <summary>
        /// Sends command directly followed by the data as a block, e.g. ":TRAC1:DATA 1,0,#3100...".
        /// </summary>
        public void SendBlock(string command, byte[] data)
        {
            if (!Connected)
                return;
            lock (m_VisaLocker)
            {
                try
                {
                    m_Visa.WriteBlock(command, data);
                }
                catch (Exception ex)
                {
                    throw new VFInstrumentException(Name + ": Could not send block \"" + command + "\".", ex);
                }
                CheckForError();
            }
        }

        /// <summary>
        /// Makes a definite length block of the text, e.g. "0101" gives "#140101".
        /// </summary>
        public static string CreateIEEEBlock(string data)
        {
            return "#" + data.Length.ToString().Length + data.Length + data;
        }

        /// <summary>
        /// "TCPIP0::host::inst0::INSTR" gives "lan[host]:inst0", "GPIB0::7::INSTR" gives "gpib0,7";
        /// other addresses are returned as they are.
        /// </summary>
        public static void ConvertVisaAddressToSicl(string visa, out string sicl)
        {
            string[] parts = visa.Split(new string[] { "::" }, StringSplitOptions.None);
            if (parts.Length == 4 && parts[0].StartsWith("TCPIP") && parts[3] == "INSTR")
                sicl = "lan[" + parts[1] + "]:" + parts[2];
            else if (parts.Length == 3 && parts[0].StartsWith("GPIB"))
                sicl = parts[0].ToLower() + "," + parts[1];
            else
                sicl = visa;
        }
        #endregion

        #region Queries
        /// <summary>
        /// Returns the reply without its line end, or "" when not connected.
        /// </summary>
        public string QueryString(string query)
        {
            if (!Connected)
                return "";
            lock (m_VisaLocker)
            {
                try
                {
                    m_Visa.Write(query);
                    return m_Visa.ReadString();
                }
                catch (Exception ex)
                {
                    throw new VFInstrumentException(Name + ": Could not query \"" + query + "\".", ex);
                }
            }
        }

        public double QueryDouble(string label, string query)
        {
            if (!Connected)
                return 0;
            try
            {
                return double.Parse(QueryString(query), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new VFInstrumentException(Name + ": Could not query " + label + ".", ex);
            }
        }

        /// <summary>
        /// Accepts integer and floating point replies ("+5", "5.0E+00").
        /// </summary>
        public int QueryInt(string label, string query)
        {
            if (!Connected)
                return 0;
            try
            {
                return (int)double.Parse(QueryString(query), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new VFInstrumentException(Name + ": Could not query " + label + ".", ex);
            }
        }

        /// <summary>
        /// ON and OFF, or a number that is true when not 0.
        /// </summary>
        public bool QueryBool(string label, string query)
        {
            if (!Connected)
                return false;
            try
            {
                string reply = QueryString(query).Trim().ToUpperInvariant();
                if (reply == "ON" || reply == "OFF")
                    return reply == "ON";
                return double.Parse(reply, NumberStyles.Float, CultureInfo.InvariantCulture) != 0;
            }
            catch (Exception ex)
            {
                throw new VFInstrumentException(Name + ": Could not query " + label + ".", ex);
            }
        }

        public byte[] QueryUInt8Array(string label, string query)
        {
            if (!Connected)
                return new byte[0];
            lock (m_VisaLocker)
            {
                try
                {
                    m_Visa.Write(query);
                    return m_Visa.ReadBlock();
                }
                catch (Exception ex)
                {
                    throw new VFInstrumentException(Name + ": Could not query " + label + ".", ex);
                }
            }
        }

        public sbyte[] QueryInt8Array(string label, string query)
        {
            byte[] bytes = QueryUInt8Array(label, query);
            sbyte[] values = new sbyte[bytes.Length];
            Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
            return values;
        }

        /// <summary>
        /// Two bytes per value, high byte first.
        /// </summary>
        public short[] QueryInt16Array(string label, string query)
        {
            byte[] bytes = QueryUInt8Array(label, query);
            short[] values = new short[bytes.Length / 2];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (short)((bytes[i * 2] << 8) | bytes[i * 2 + 1]);
            }
            return values;
        }
        #endregion

        #region Error Queue
        /// <summary>
        /// Reads the error queue. On an error the rest of the queue is read away and the first error
        /// is thrown: -113 (undefined header) as VFInstrumentCommandNotSupportedException, naming
        /// the [InstrumentOption] of the calling driver method if it has one.
        /// </summary>
        public override void CheckForError()
        {
            if (!Connected)
                return;
            string error = QueryString(m_ErrorQueryString);
            int number = GetErrorNumber(error);
            if (number == 0)
                return;
            ClearErrorQueue();
            if (number == -113)
            {
                List<InstrumentOptionAttribute> instrumentOptions = GetInstrumentOptionAttributes();
                if (instrumentOptions.Count > 0)
                {
                    throw new VFInstrumentCommandNotSupportedException(Name + ": 'The option(s) " + ConvertOptionListToString(instrumentOptions) + " is missing.'");
                }
                throw new VFInstrumentCommandNotSupportedException(Name + ": 'Instrument Command Not Supported (" + error + ")'");
            }
            throw new VFInstrumentException(Name + ": '" + error + "'");
        }

        /// <summary>
        /// Reads the error queue until it is empty, at most 100 entries.
        /// </summary>
        public override void ClearErrorQueue()
        {
            for (int i = 0; i < 100 && Connected && GetErrorNumber(QueryString(m_ErrorQueryString)) != 0; i++)
            {
            }
        }

        /// <summary>
        /// Leading number of an error queue entry ("+0,\"No error\"" gives 0); 0 when there is none.
        /// </summary>
        private static int GetErrorNumber(string error)
        {
            int number;
            int.TryParse(error.Split(',')[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            return number;
        }
        #endregion
    }
}
