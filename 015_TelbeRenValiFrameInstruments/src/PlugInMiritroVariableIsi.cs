using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Legacy ValiFrame driver for the Miritro Variable ISI Channel (CLE1000 model).
    /// </summary>
    public class VFMiritroVariableIsi : VFSerialPortInstrument
    {
        /// <summary>
        /// This is a fixed upper limit in seconds, 200 ps, that SetIsi itself does not check.
        /// </summary>
        public double MaxIsiSeconds
        {
            get
            {
                return 2e-10;
            }
        }
        /// <summary>
        /// PUBLIC: A Setting like '-113,"Undefined header"'
        /// </summary>
        protected string m_LastErrorString = "NO ERROR";
        /// <summary>
        /// PUBLIC: A Setting like '-113,"Undefined header"'
        /// </summary>
        protected string m_DefaultNoErrorString = "0,\"NO ERROR\"";

        /// <summary>
        /// PUBLIC: A Setting like 'ERR?'
        /// </summary>
        protected string m_ErrorQueryString = "SYST:ERR?";

        /// <summary>
        /// Default konstruktor of Driver
        /// </summary>
        public VFMiritroVariableIsi()
            : base("Miritro Variable ISI Channel", "Variable ISI Channel")
        {
            m_model.Value = "CLE1000";
            m_company.Value = "Miritro";
        }
        /// <summary>
        /// PUBLIC: The Query String to check for an Error Condition of the Instrument.
        /// In Miritro this is SYST:ERR?
        /// </summary>
        public string ErrorQueryString
        {
            get
            {
                return m_ErrorQueryString;
            }
            set
            {
                m_ErrorQueryString = value;
            }
        }
        /// <summary>
        /// PUBLIC: A Setting like '-113,"Undefined header".
        /// </summary>
        public string DefaultNoErrorString
        {
            get
            {
                return m_DefaultNoErrorString;
            }
            set
            {
                m_DefaultNoErrorString = value;
            }
        }
        /// <summary>
        /// PUBLIC: Connect to Instrument.
        /// If cont was successful Instrument is brought to a Remote State to disallow Front Panel Interaction
        /// while this Driver is used.
        /// </summary>
        /// <param name="address"></param>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // In offline mode no connection is made, so every command method later does nothing.
            if (Offline == false)
            {
                base.Connect(address, timeOut, queryIdentity, performReset);
                // The identity query runs before the remote command, so its values replace the
                // constructor defaults for company and model.
                if (queryIdentity == true)
                {
                    QueryInstrumentInfoFromIdn();
                }
                // The front panel is locked only after a successful base connect; an offline
                // driver sends nothing.
                SendCommand("SYST:REM");
            }
        }
        /// <summary>
        /// Disconnect from Serial Port ...
        /// This brings the Instrument back to Local Mode and Release Front Panel Controls again.
        /// </summary>
        public override void Disconnect()
        {
            // The local command is sent before the base disconnect because SendCommand does
            // nothing once Connected is false.
            if (Connected == true)
            {
                SendCommand("SYST:LOC");
                base.Disconnect();
            }
        }
        /// <summary>
        /// Sets the ISI to isiValue.
        /// </summary>
        /// <param name="isiValue"></param>
        public void SetIsi(double isiValue)
        {
            if (Connected == true)
            {
                // The invariant culture keeps a '.' decimal separator whatever the host locale is.
                // For example, 1.5e-10 is sent as "OUTPut:ISI 1.5E-10".
                SendCommand("OUTPut:ISI " + isiValue.ToString(CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Set The Output of the Instrument to state.
        /// </summary>
        /// <param name="state">True to Output on _ISI otherwise off</param>
        public void SetOutput(bool state)
        {
            if (Connected == true)
            {
                if (state == true)
                {
                    SendCommand("OUTP:ISI:STAT ON");
                }
                else
                {
                    SendCommand("OUTP:ISI:STAT OFF");
                }
            }
        }
        /// <summary>
        /// Fetch the Instrumnents Information from Identity.
        /// </summary>
        private void QueryInstrumentInfoFromIdn()
        {
            string idnQuery;
            string[] parsedArray;

            // Get The ID String.
            idnQuery = QueryString("*IDN?");

            parsedArray = idnQuery.Split(',');
            // The fields are taken only when the reply has exactly four comma-separated fields;
            // otherwise the constructor defaults are kept.
            if (parsedArray.Length == 4)
            {
                m_company.Value = parsedArray[0].Trim();
                m_model.Value = parsedArray[1].Trim();
                m_serialNumber.Value = parsedArray[2].Trim();
                m_instrumentRevision.Value = parsedArray[3].Trim();
            }
        }
        /// <summary>
        /// Writes a string to the device.
        /// </summary>
        /// <param name="command"></param>
        protected void WriteString(string command)
        {
            if (Connected.Equals(true))
            {
                // The port is opened before every write, so writes work even if the port was
                // closed after connecting.
                base.OpenPort();
                WriteLine(command);
            }
        }
        /// <summary>
        /// Send a Command to the Instrument and then check for an Error.
        /// </summary>
        /// <param name="command"></param>
        public void SendCommand(string command)
        {
            // Every command is followed by an error query, so each command costs at least one
            // extra serial round trip.
            WriteString(command);
            this.CheckForError();
        }
        /// <summary>
        /// Queries a Double if the instrument is connected.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="query"></param>
        public double QueryDouble(string parameter, string query)
        {
            double val = 0;
            if (Connected == true)
            {
                try
                {
                    // The parse runs inside the same lock as QueryString, so parse errors are also
                    // wrapped. For example, a reply of "1.5E-10" gives 1.5e-10.
                    lock (this)
                    {
                        val = Double.Parse(QueryString(query), CultureInfo.InvariantCulture);
                    }
                    return val;
                }
                catch (Exception ex)
                {
                    // Wrap the exception inside another.
                    throw new ApplicationException(Name + ": Could not query " + parameter + ".", ex);
                }
            }

            // Returns 0 when not connected, which cannot be told apart from a real zero reading.
            return val;
        }
        /// <summary>
        /// Used to query a string if the instrument is connected; the query is retried once
        /// if an error is reported.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public string QueryString(string query)
        {
            string tmp;
            if (Connected == true)
            {
                lock (this)
                {
                    WriteString(query);
                    tmp = ReadLine();
                    // A reported error causes one retry after 500 ms, with the query rewritten and
                    // the reply read again. The first reply is discarded.
                    try
                    {
                        CheckForError();
                    }
                    catch
                    {
                        Thread.Sleep(500);
                        WriteString(query);
                        tmp = ReadLine();
                        try
                        {
                            CheckForError();
                        }
                        catch (VFInstrumentException vfiex)
                        {
                            // A second failure is rethrown with the query text appended.
                            // Exceptions other than VFInstrumentException from the retry propagate
                            // unchanged.
                            throw new VFInstrumentException(vfiex.Message + " from query '" + query + "'", vfiex);
                        }
                    }
                }
            }
            else
            {
                // Returns an empty string when not connected, so callers parsing the reply must
                // handle "".
                return "";
            }
            return tmp;
        }
        /// <summary>
        /// Interrogate Instrument for an Ocurred Error.
        /// </summary>
        public override void CheckForError()
        {
            // The error queue is read first, and the first non-empty entry becomes the error
            // reported; any reply that contains DefaultNoErrorString as a substring counts as
            // success.
            UpdateLastErrorString();
            // The message text is matched, not an error number, so changing DefaultNoErrorString
            // changes what counts as success.
            if (!m_LastErrorString.Contains(DefaultNoErrorString))
            {
                // Special Handling of Instrument Command Not Supported Errors:
                List<InstrumentOptionAttribute> instrumentOptions = GetInstrumentOptionAttributes();
                // When the driver declares required options, an undefined-header error (-113) is
                // reported as those options being missing rather than as a plain unsupported
                // command.
                if (instrumentOptions.Count > 0)
                {
                    if (m_LastErrorString.Contains("-113"))
                    {
                        throw new VFInstrumentCommandNotSupportedException(Name + ": 'The option(s) " + ConvertOptionListToString(instrumentOptions) + " is missing.'");
                    }
                }
                if (m_LastErrorString.Contains("-113"))
                {
                    throw new VFInstrumentCommandNotSupportedException(Name + ": 'Instrument Command Not Supported (" + m_LastErrorString + ")'");
                }
                else
                {
                    throw new VFInstrumentException(Name + ": '" + m_LastErrorString + "'");
                }
                
            }
        }
        /// <summary>
        /// Read instrument error string according to ErrorQueryString.
        /// </summary>
        protected void UpdateLastErrorString()
        {
            string tmp = "";
            int iterations = 100;


            if (Connected == false)
            {
                return;
            }

            WriteString(m_ErrorQueryString);
            m_LastErrorString = ReadLine();

            if (!m_LastErrorString.Contains(DefaultNoErrorString))
            {

                // The queue is drained until the instrument answers with the no-error string. This
                // leaves later commands with an empty queue, while the first error read is kept
                // for reporting.
                do
                {
                    WriteString(m_ErrorQueryString);
                    tmp = ReadLine();
                    // An empty first reply is replaced by the next entry read, so the message is
                    // not blank.
                    if (m_LastErrorString == "")
                    {
                        m_LastErrorString = tmp;
                    }

                    --iterations;
                }
                while (!tmp.Contains(DefaultNoErrorString) && iterations > 0);

                // Only reached after 100 reads without a no-error reply, meaning the queue never
                // emptied. The exception carries the first error read, not the last.
                if (iterations == 0)
                {
                    throw new ApplicationException("It was expected to receive " + DefaultNoErrorString + " but the instrument " + Name + " was sending " + m_LastErrorString + ".");
                }
            }
        }
    }

    public class VFInstanceCreator : VFComponent
    {
        /// <summary>
        /// Create new Instance of VFMiritroVariableIsi instrument driver.
        /// </summary>
        public VFInstanceCreator()
        {
        }

        /// <summary>
        /// Create new instrument driver instance. Do not assign to a local variable. The user must
        /// remove any references to the instance and call Dispose for the instance to be
        /// garbage collected. When imported into the Database the added references will free the instance for later garbage collection.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            // The offline creator builds the same driver; offline behaviour depends only on the
            // Offline flag checked in Connect.
            instance = new VFMiritroVariableIsi();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
        /// <summary>
        /// Create new instrument driver instance that is unsusable except for displaying UI.
        /// Do not assign to a local variable. The user must remove any references to the instance
        /// and call Dispose for the instance to be garbage collected. When imported into the Database
        /// the added references will free the instance for later garbage collection.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            instance = new VFMiritroVariableIsi();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
    }
}
