/*
 * Drives a D-PHY frame generator plugin on an M8000 mainframe by building SCPI command strings,
 * each addressed to one plugin instance by the handle that SetM8000 finds or creates, so SetM8000
 * must run before anything is sent. Setters either send their command at once or, between
 * StartTransaction and EndTransaction, append it with a trailing semicolon to a shared buffer that
 * EndTransaction sends as one chained string. Apply, deskew, calibration-table and block-modify
 * calls close any open transaction first and send directly. Several of them then poll run status,
 * progress and run message until the plugin reports it is done. Two private lookups turn lane
 * names and calibration-table types into plugin mnemonics.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System;
using System.Text;
using System.Threading;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Holds one plugin handle and one transaction state as instance fields, so one object serves
    /// one plugin instance. Connection state (Connected, m_Connected) and Log come from
    /// VFVisaInstrument. Every command in this class goes through the M8000 object.
    /// </summary>
    public class DPhyEditor : VFVisaInstrument, IVFDPhyEditor
    {
        /// <summary>
        /// Mainframe that every command and query goes through; null until SetM8000 runs. Only some
        /// methods check it for null before sending, so the others assume SetM8000 has already been
        /// called.
        /// </summary>
        private VFAgM8000 m_M8000;
        /// <summary>
        /// Plugin instance name read from the mainframe's plugin catalog and placed after the
        /// header of every command. Before SetM8000 it is null, which string concatenation turns
        /// into nothing.
        /// </summary>
        private string m_DPhyFgHandle;

        /// <summary>
        /// True between StartTransaction and EndTransaction or Reset; while it is set, setters
        /// queue their commands instead of sending them.
        /// </summary>
        private bool m_Transaction = false;
        /// <summary>
        /// Kept only for GetInstruments. The array reference passed to SetInstruments is stored as
        /// it is, not copied.
        /// </summary>
        private string[] m_AwgAddresses;
        private string m_DsoAddress;
        /// <summary>
        /// Names the instance after the plugin. Both constructors set the same model and company
        /// strings.
        /// </summary>
        public DPhyEditor() : base("DPhy PlugIn")
        {
            m_model.Value = "D-Phy Frame Generator";
            m_company.Value = "TelbeRen";
        }

        /// <summary>
        /// Same as the default constructor, but the caller chooses the instance name.
        /// </summary>
        public DPhyEditor(string name) : base(name)
        {
            m_model.Value = "D-Phy Frame Generator";
            m_company.Value = "TelbeRen";
        }

        /// <summary>
        /// The M8000 belongs to the station, so there is nothing to release here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Attaches the mainframe and binds this object to a D-PHY plugin instance. The first
        /// catalog entry is reused if one exists; otherwise a new instance is created and the
        /// catalog is read again.
        /// </summary>
        public void SetM8000(VFAgM8000 instrument)
        {
            m_M8000 = instrument;

            m_DPhyFgHandle = GetHandle();
            // A reply of two double-quote characters is an empty quoted list, meaning no plugin
            // instance exists yet.
            if (m_DPhyFgHandle == "\"\"")
            {
                m_M8000.SendCommand(":PLUG:DPHY:NEW 'CTS D-PHY Editor'");
                // Waits one second so the new instance shows up in the catalog before it is
                // queried again.
                Thread.Sleep(1000);
                m_DPhyFgHandle = GetHandle();
            }
            // Only an empty handle string leaves Connected false; any other handle text counts as
            // connected.
            m_Connected = m_DPhyFgHandle != "";
        }

        /// <summary>
        /// Returns the first comma-separated catalog entry, so a reply of A,B gives A. An empty
        /// reply is returned unchanged. Without a mainframe, a fixed instance name is returned and
        /// nothing is queried.
        /// </summary>
        private string GetHandle()
        {
            if (m_M8000 != null)
            {
                string retval = m_M8000.QueryString(":PLUG:DPHY:CAT?");
                if (retval.Length > 0)
                {
                    return retval.Split(',')[0];
                }
                return retval;
            }
            else
            {
              return "D-Phy Editor 1";
            }

        }

        /// <summary>
        /// Commands queued during a transaction, each followed by a semicolon. Created once and
        /// reused across transactions; EndTransaction and Reset empty it.
        /// </summary>
        private StringBuilder m_TransactionContent;



        /// <summary>
        /// Opens a batch: until EndTransaction, setters that check m_Transaction append to the
        /// buffer instead of sending. Calling it twice keeps the same buffer and what is already
        /// queued. SetTimings, SetSkew, Apply, ApplyDelays, DeskewAWG, the calibration-table calls
        /// and the block-modify calls end the transaction themselves. After that, later setters
        /// send at once until StartTransaction is called again.
        /// </summary>
        public void StartTransaction()
        {
            m_Transaction = true;
            if (m_TransactionContent == null)
            {
                m_TransactionContent = new StringBuilder();
            }
        }

        /// <summary>
        /// Sends everything queued as one string and clears the flag. When the buffer is missing or
        /// empty nothing is sent, but the flag is still cleared.
        /// </summary>
        public void EndTransaction()
        {
            if ((m_TransactionContent != null) && (m_TransactionContent.Length > 0))
            {
                // Removes the semicolon after the last command so the chain ends on a command; a
                // buffer holding A;B; goes out as A;B.
                m_TransactionContent.Remove(m_TransactionContent.Length - 1, 1);
                m_M8000.SendCommand(m_TransactionContent.ToString());
                // Empties the buffer so the next transaction starts clean; the StringBuilder
                // object itself is kept.
                m_TransactionContent.Remove(0, m_TransactionContent.Length);
            }
            m_Transaction = false;
        }

        /// <summary>
        /// Returns Stopped when there is no connection or when the query throws. Callers therefore
        /// cannot tell a failed query from an idle system.
        /// </summary>
        public DPhyRunStateE State
        {
            get
            {
                if (!Connected)
                {
                    return DPhyRunStateE.Stopped;
                }
                try
                {
                    // The plugin's integer run status is cast to DPhyRunStateE with no range
                    // check, so a value outside the enum gives an unnamed enum value.
                    return (DPhyRunStateE)m_M8000.QueryInt("Indicates system is running",
                                                   ":PLUG:DPHY:RUN:STAT? " + m_DPhyFgHandle);
                }
                catch (Exception)
                {
                    return DPhyRunStateE.Stopped;
                }

            }
        }

        /// <summary>
        /// Returns the progress of the current generation as the plugin reports it; the polling
        /// loops below treat exactly 1 as done. No connection and a failing query both give 0,
        /// which keeps those loops waiting on the run status instead.
        /// </summary>
        public double SystemFrameGenerationProgress()
        {
            if (!Connected)
            {
                return 0;
            }
            try
            {
                return m_M8000.QueryDouble("Status of current frame generation",
                                           ":PLUG:DPHY:RUN:PROG? " + m_DPhyFgHandle);
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// Sends or queues the link offline flag as 1 or 0, and does nothing without a mainframe.
        /// Most setters below use the same queue-or-send pattern, some without the mainframe check.
        /// </summary>
        public void SetAWGOfflineMode(bool awgOfflineMode)
        {
            string cmd = ":PLUGin:DPHYplugin:LINK:OFFLine " + m_DPhyFgHandle + ", " +
                        (awgOfflineMode ? "1" : "0");
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }
        public void SetNumberOfChannels(int channelCount)
        {
            // The lane count is sent as a LAN mnemonic, so 4 becomes LAN4. The number is not
            // range-checked here.
            string cmd = ":PLUG:DPHY:LINK:NLANes " + m_DPhyFgHandle + ", " + "LAN" + channelCount;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetAWGModel(string model)
        {
            // The model string is sent unquoted, exactly as given.
            string cmd = ":PLUG:DPHY:LINK:AWG:MOD " + m_DPhyFgHandle + ", " + model;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }
        public void SetClockOnSeparateModule(bool separated)
        {
            // Sends 1 when the clock comes from a separate AWG module, otherwise 0.
            string cmd = ":PLUG:DPHY:LINK:AWG:CLKS " + m_DPhyFgHandle + ", " + 
                                  (separated ?  "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);

            }
        }

        /// <summary>
        /// Remembers the addresses, then links the plugin to up to three AWG modules, an optional
        /// clock/sync module and the oscilloscope in one chained command. Index 0 is read with no
        /// length check, so the array must hold at least one element. Slots B and C are used only
        /// when they exist and are non-empty.
        /// </summary>
        public void SetInstruments(string[] awgAddresses, string awgSyncModuleAddress, string dsoAddress)
        {
            m_AwgAddresses = awgAddresses;
            m_DsoAddress = dsoAddress;
            string cmd = "";
            // An empty address skips its slot, so {"X", "", "Y"} links X as AWGA and Y as AWGC and
            // sends no AWGB command.
            if (awgAddresses[0] != "")
            {
                cmd = cmd + ":PLUG:DPHY:LINK:AWGA " + m_DPhyFgHandle + ", \"" + awgAddresses[0] + "\";";
            }
            if ((awgAddresses.Length > 1) && (awgAddresses[1] != ""))
            {
                cmd = cmd + ":PLUG:DPHY:LINK:AWGB " + m_DPhyFgHandle + ", \"" + awgAddresses[1] + "\";";
            }
            if ((awgAddresses.Length > 2) && (awgAddresses[2] != ""))
            {
                cmd = cmd + ":PLUG:DPHY:LINK:AWGC " + m_DPhyFgHandle + ", \"" + awgAddresses[2] + "\";";
            }
            if (awgSyncModuleAddress != "")
            {
                cmd = cmd + ":PLUG:DPHY:LINK:CLKS " + m_DPhyFgHandle + ", \"" + awgSyncModuleAddress + "\";";
            }
            // The oscilloscope address is always sent, even when empty. It ends the chain without
            // a semicolon, so the chain has the same shape as a single command when queued.
            cmd = cmd + ":PLUG:DPHY:LINK:OSC:ADDR " + m_DPhyFgHandle + ", \"" + dsoAddress + "\"";
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Returns the addresses last given to SetInstruments, or null before the first call.
        /// </summary>
        public void GetInstruments(out string[] awgAddresses, out string dsoAddress)
        {
            awgAddresses = m_AwgAddresses;
            dsoAddress = m_DsoAddress;
        }

        /// <summary>
        /// The D-PHY editor derives the AWG sample rate from the data rates itself and has no
        /// setting for it, so nothing is sent.
        /// </summary>
        public void SetAWGSampleRate(double samplingValue)
        {
        }

        public void SetDSOOffline(bool scopeOffline)
        {
            // Sends the oscilloscope offline flag as 1 or 0.
            string cmd = ":PLUG:DPHY:LINK:OSC:OFF " + m_DPhyFgHandle + ", " +
                                  (scopeOffline ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetSyncWord(string syncWord)
        {
            // The sync word is wrapped in single quotes as a string argument.
            string cmd = ":PLUGin:DPHYplugin:PATTern:SYNCWord " + m_DPhyFgHandle + ", '" + syncWord + "'";
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void LSBFirst(bool lsbFirst)
        {
            // Sets the bit order of the pattern data; 1 means LSB first.
            string cmd = ":PLUGin:DPHYplugin:PATTern:LSBFirst " + m_DPhyFgHandle + ", " +
                         (lsbFirst ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Maps the mode enum to the plugin's pattern-mode mnemonic and always sends the STMode
        /// diagnostic flag with it. The flag is 1 only for dphBurstSyncStartStreaming and 0 for
        /// every other mode.
        /// </summary>
        public void SetPatternMode(MipiModeE mode)
        {
            string cmd;
            bool forceStMode = false;
            if (mode == MipiModeE.dphBurst)
            {
                cmd = "BURS";
            }
            else if (mode == MipiModeE.dphPureClock)
            {
                cmd = "PUR";
            }
            else if (mode == MipiModeE.dphBurstContinuous)
            {
                cmd = "BCHC";
            }
            else if (mode == MipiModeE.dphFrame)
            {
                cmd = "FRAM";
            }
            else if (mode == MipiModeE.dphFrameContinuous)
            {
                cmd = "FCHC";
            }
            else if (mode == MipiModeE.dphBurstSyncStartStreaming)
            {
                // Burst-synchronised streaming is plain burst mode with the STMode flag forced on.
                cmd = "BURS";
                forceStMode = true;
            }
            else
            {
                // Any other mode falls back to frame mode with triggered start on.
                // SetTriggeredStart runs first, so its command is queued or sent before the mode
                // command.
                cmd = "FRAM";
                SetTriggeredStart(true);
            }
            cmd = ":PLUGin:DPHYplugin:PATTern:MODe " + m_DPhyFgHandle + ", " + cmd;
            // Convert.ToInt16 turns the bool into 0 or 1.
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:PATTern:STMode " + m_DPhyFgHandle + ", " + Convert.ToInt16(forceStMode);

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetBurstHsData(string hsdata)
        {
            // HS data is passed inline as a quoted string; SetBurstHsDataFile sends a file name
            // instead.
            string cmd = ":PLUGin:DPHYplugin:PATTern:HSData " + m_DPhyFgHandle + ", '" + hsdata + "'";
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetBurstLpData(string lpdata)
        {
            // LP data passed inline as a quoted string; SetBurstLpDataFile is the file-name
            // variant.
            string cmd = ":PLUGin:DPHYplugin:PATTern:LPData " + m_DPhyFgHandle + ", '" + lpdata + "'";
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetBurstHsDataFile(string hsdata)
        {
            // Same command path as SetBurstHsData with FIL added; the quoted argument names a
            // file.
            string cmd = ":PLUGin:DPHYplugin:PATTern:HSData:FIL " + m_DPhyFgHandle + ", '" + hsdata + "'";
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetBurstLpDataFile(string lpdata)
        {
            string cmd = ":PLUGin:DPHYplugin:PATTern:LPData:FIL " + m_DPhyFgHandle + ", '" + lpdata + "'";
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetSequence(string sequence)
        {
            // Loads a sequence by file name, passed in single quotes.
            string cmd = ":PLUGin:DPHYplugin:PATTern:SEQuence:FILename " + m_DPhyFgHandle + ", '" + sequence + "'";
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetLPFraming(bool lpFraming)
        {
            string cmd = ":PLUGin:DPHYplugin:PATTern:LPFRaming " + m_DPhyFgHandle + ", " +
                         (lpFraming ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetTriggeredStart(bool trigStart)
        {
            // Switches triggered start on or off; SetPatternMode also calls this for its fallback
            // mode.
            string cmd = ":PLUGin:DPHYplugin:PATTern:TRIGstart " + m_DPhyFgHandle + ", " +
                         (trigStart ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void BlockTriggeredStart(SequenceStartBlockE sequenceStartBlock)
        {
            // The enum member name is sent as the argument, so renaming a SequenceStartBlockE
            // member changes the command.
            string cmd = ":PLUGin:DPHYplugin:PATTern:TRIGstart:PATTern " + m_DPhyFgHandle + ", " + sequenceStartBlock;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetHsDataRate(double hsDataRate)
        {
            // The data rate is appended as the double's default string; no unit conversion happens
            // here.
            string cmd = ":PLUGin:DPHYplugin:HSMode:DATarate " + m_DPhyFgHandle + ", " + hsDataRate;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetHsTransitionTime(double timeValue)
        {
            // Transition time for HS mode; the LP methods below use the LPMode path in the same
            // way.
            string cmd = ":PLUGin:DPHYplugin:HSMode:TTCValue " + m_DPhyFgHandle + ", " + timeValue;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetLpDataRate(double lpDataRate)
        {
            string cmd = ":PLUGin:DPHYplugin:LPMode:DATarate " + m_DPhyFgHandle + ", " + lpDataRate;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetLpTransitionTime(double timeValue)
        {
            string cmd = ":PLUGin:DPHYplugin:LPMode:TTCValue " + m_DPhyFgHandle + ", " + timeValue;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Writes a full MipiTimings set. Any open transaction is closed first, which sends what
        /// was queued. The rate and mode calls and the final duration chain are therefore all sent
        /// at once rather than queued, and the transaction stays closed afterwards.
        /// </summary>
        public void SetTimings(MipiTimings timings)
        {
            if (m_Transaction)
            {
                EndTransaction();
            }
            // Rates and pattern mode go out before the protocol durations, each as its own
            // command.
            SetHsDataRate(timings.HsFrequency);
            SetLpDataRate(timings.LpFrequency);
            SetPatternMode(timings.Mode);
            //Set all timings

            string cmd = ":PLUGin:DPHYplugin:PROTocol:CMISs:DURation " + m_DPhyFgHandle + 
                         ", " + timings.T_ClkMiss;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:CPOSt:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_ClockPost;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:CPRLength:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_ClockPre;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:CPREpare:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_ClockPrepare;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:CTRail:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_ClockTrail;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:CZERo:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_ClockZero;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:EXIT:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_HsExit;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:INIT:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_Init;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:ISKew:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_InitialSkewCal;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:PERSkew:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_PeriodicSkewCal;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:PREPare:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_HsPrepare;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:WAKeup:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_Wakeup;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:TRAIl:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_HsTrail;
            cmd = cmd + ";:PLUGin:DPHYplugin:PROTocol:ZERo:DURation " + m_DPhyFgHandle + 
                        ", " + timings.T_HsZero;
            // All fourteen durations go in one chained command, sent directly because the
            // transaction was closed above.
            m_M8000.SendCommand(cmd);

        }

        public void SetSignalLane(string signalLane)
        {
            // Lane names are mapped by SelectedChannel, so an unknown name selects all data lanes.
            signalLane = SelectedChannel(signalLane);
            string cmd = ":PLUGin:DPHYplugin:LEVELs:LANe " + m_DPhyFgHandle + ", " + signalLane;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetSignalType(MipiSignalType signalType)
        {
            // The enum member name is the argument, for example dphSTDifferential.
            string cmd = ":PLUGin:DPHYplugin:LEVELs:SIGNal " + m_DPhyFgHandle + ", " + signalType;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Sets four output levels for one lane. The level commands carry no lane, so the lane, the
        /// signal type and the calibration flag are sent or queued first, in that order, and the
        /// values follow.
        /// </summary>
        public void SetLevels(string channel, MipiLevels ml, bool useCalibration)
        {
            SetSignalLane(channel);
            // The signal type is fixed to differential here, whatever the channel.
            SetSignalType(MipiSignalType.dphSTDifferential);

            //Set values
            EnableCalibratedLevels(useCalibration);

            // V_OHp and V_OLp set the LP high and low levels, V_ODp the HS amplitude and V_CMTXp
            // the HS offset.
            string cmd = ":PLUGin:DPHYplugin:LEVELs:LPMode:HIGH " + m_DPhyFgHandle + ", " + ml.V_OHp;
            cmd = cmd + ";:PLUGin:DPHYplugin:LEVELs:LPMode:LOW " + m_DPhyFgHandle + ", " + ml.V_OLp;
            cmd = cmd + ";:PLUGin:DPHYplugin:LEVELs:HSMode:AMPLitude " + m_DPhyFgHandle + ", " + ml.V_ODp;
            cmd = cmd + ";:PLUGin:DPHYplugin:LEVELs:HSMode:OFFSet " + m_DPhyFgHandle + ", " + ml.V_CMTXp;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void EnableCalibratedLevels(bool enable)
        {
            string cmd = ":PLUGin:DPHYplugin:LEVELs:CALibrated " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void EnableSJ(bool enable)
        {
            // Switches the SJitter block on or off as 1 or 0.
            string cmd = ":PLUGin:DPHYplugin:SJitter:ENABled " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetSJChannel(string channel)
        {
            // The lane is mapped through SelectedChannel like the other lane setters.
            channel = SelectedChannel(channel);
            string cmd = ":PLUGin:DPHYplugin:SJitter:LANe " + m_DPhyFgHandle + ", " + channel;

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetSJ(double amplitude, double frequency)
        {
            // Amplitude and frequency go out together as one chained command.
            string cmd = ":PLUGin:DPHYplugin:SJitter:AMPlitude " + m_DPhyFgHandle + ", " + amplitude;
            cmd = cmd + ";:PLUGin:DPHYplugin:SJitter:FREQuency " + m_DPhyFgHandle + ", " + frequency;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void EnableCalibratedSJ(bool enable)
        {
            // Turns calibrated SJitter values on or off.
            string cmd = ":PLUGin:DPHYplugin:SJitter:CALibrated " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void EnableRJ(bool enable)
        {
            // RJitter counterpart of EnableSJ; the RJitter methods below mirror the SJitter ones.
            string cmd = ":PLUGin:DPHYplugin:RJitter:ENABled " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetRJChannel(string channel)
        {
            channel = SelectedChannel(channel);
            string cmd = ":PLUGin:DPHYplugin:RJitter:LANe " + m_DPhyFgHandle + ", " + channel;

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetRJRms(double rmsValue)
        {
            // The RMS value is written to the STDDev setting.
            string cmd = ":PLUGin:DPHYplugin:RJitter:STDDev " + m_DPhyFgHandle + ", " + rmsValue;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void EnableCalibratedRJ(bool enable)
        {
            string cmd = ":PLUGin:DPHYplugin:RJitter:CALibrated " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetIsiState(bool enable)
        {
            // Enable flag of the ISI block; SetIsi names the file for its SPFile setting.
            string cmd = ":PLUGin:DPHYplugin:ISI:ENABled " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetIsi(string file)
        {
            // The file name is passed in single quotes.
            string cmd = ":PLUGin:DPHYplugin:ISI:SPFile " + m_DPhyFgHandle + ", '" + file + "'";

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetIsiScale(double isiScale)
        {
            // Scaling and attenuation of the ISI block, sent as plain numbers.
            string cmd = ":PLUGin:DPHYplugin:ISI:TSCaling " + m_DPhyFgHandle + ", " + isiScale;

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetIsiAttn(double attenuation)
        {
            string cmd = ":PLUGin:DPHYplugin:ISI:ATTenuation " + m_DPhyFgHandle + ", " + attenuation;

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Packs generator, amplitude and offset into one quoted argument separated by semicolons,
        /// so (2, 1, 0) gives '2;1;0'. Those semicolons sit inside the quotes, so they belong to
        /// the argument and do not separate commands.
        /// </summary>
        public void SetAmplifierValues(int generatorNumber, double amplitude, double offset)
        {
            string cmd = ":PLUGin:DPHYplugin:DIAGnostic:AMPlifier:SETTings " + m_DPhyFgHandle + ", '" + generatorNumber
                         + ";" + amplitude+ ";" + offset + "'";

            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }


         /// <summary>
         /// Writes the ESpike mode, as its enum member name, then the area and the high and low
         /// thresholds in one chain. Nothing happens without a mainframe.
         /// </summary>
         public void SetESpikeArea(string line, DPhyESpikeModeE eSpikeMode, double eSpikeArea, 
                                   double highThreshold, double lowThreshold)
        {
            string cmd = ":PLUG:DPHY:ESP:MODe " + m_DPhyFgHandle + ", " + eSpikeMode;
            cmd = cmd + ";:PLUG:DPHY:ESP:AREa " + m_DPhyFgHandle + ", " + eSpikeArea;
            cmd = cmd + ";:PLUG:DPHY:ESP:LHIG " + m_DPhyFgHandle + ", " + highThreshold;
            cmd = cmd + ";:PLUG:DPHY:ESP:LLOW " + m_DPhyFgHandle + ", " + lowThreshold;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }

        }


        public void SetLpPulseWidth(double value)
        {
            // LP pulse width, sent or queued only when a mainframe is attached.
            string cmd = ":PLUG:DPHY:LPP " + m_DPhyFgHandle + ", " + value;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Sends the lane, the init pattern, the exit pattern and last the enable flag in one
        /// chain. The lane is mapped through SelectedChannel and the patterns are quoted.
        /// </summary>
        public void SetHsDisturbance(bool enabled, string lane, string initPattern, string exitPattern)
        {
            lane = SelectedChannel(lane);
            string cmd = ":PLUG:DPHY:DIST:LANe " + m_DPhyFgHandle + ", " + lane;
            cmd = cmd + ";:PLUG:DPHY:DIST:IPAT " + m_DPhyFgHandle + ", '" + initPattern + "'";
            cmd = cmd + ";:PLUG:DPHY:DIST:EPAT " + m_DPhyFgHandle + ", '" + exitPattern + "'";
            cmd = cmd + ";:PLUG:DPHY:DIST:ENAB " + m_DPhyFgHandle + ", " + (enabled ? 1: 0) ;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }


        public void EnableSignalInterference(bool enable)
        {
            // Enable flag of the interference block.
            string cmd = ":PLUGin:DPHYplugin:INT:ENABled " + m_DPhyFgHandle + ", " + (enable ? "1" : "0");
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public void SetCMInterferenceChannel(string channel)
        {
            // Lane for the interference settings, mapped through SelectedChannel.
            channel = SelectedChannel(channel);
            string cmd = ":PLUGin:DPHYplugin:INT:LANe " + m_DPhyFgHandle + ", " + channel;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Selects the lane first, then sends amplitude, frequency, pair and mode as one chain.
        /// Pair and mode go out as enum member names.
        /// </summary>
        public void SetSignalInterference(string lane, MipiSignalType pair, DPhyModeE mode, double amplitudePK, double frequency, bool useCalibration)
        {
            SetCMInterferenceChannel(lane);

            string cmd = ":PLUGin:DPHYplugin:INT:AMPLitude " + m_DPhyFgHandle + ", " + amplitudePK;
            cmd = cmd + ";:PLUGin:DPHYplugin:INT:FREQuency " + m_DPhyFgHandle + ", " + frequency;
            cmd = cmd + ";:PLUGin:DPHYplugin:INT:PAIR " + m_DPhyFgHandle + ", " + pair;
            cmd = cmd + ";:PLUGin:DPHYplugin:INT:MODe " + m_DPhyFgHandle + ", " + mode;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Writes the skew of one AWG channel. Module 1 to 3 picks AWGA to AWGC and generator 1 to
        /// 4 picks CH1 to CH4, so module 2, generator 3 goes to SKEW:AWGB:CH3. Any other number
        /// logs a critical message and sends nothing.
        /// </summary>
        public void SetSkew(int module, int generator, double skew)
        {
            string cmd = "";
            if (module == 1)
            {
                if (generator == 1)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGA:CH1 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 2)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGA:CH2 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 3)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGA:CH3 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 4)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGA:CH4 " + m_DPhyFgHandle + "," + skew;
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical,
                        "The generator number is not correct. Skew not set.");
                }
            }
            else if (module == 2)
            {
                if (generator == 1)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGB:CH1 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 2)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGB:CH2 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 3)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGB:CH3 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 4)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGB:CH4 " + m_DPhyFgHandle + "," + skew;
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical,
                        "The generator number is not correct. Skew not set.");
                }

            }
            else if (module == 3)
            {
                if (generator == 1)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGC:CH1 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 2)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGC:CH2 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 3)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGC:CH3 " + m_DPhyFgHandle + "," + skew;
                }
                else if (generator == 4)
                {
                    cmd = ":PLUGin:DPHYplugin:SKEW:AWGC:CH4 " + m_DPhyFgHandle + "," + skew;
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical,
                        "The generator number is not correct. Skew not set.");
                }
            }
            else
            {
                Log(VFLogSeverityTypeE.Critical,
                    "The module number is not correct. Skew not set.");
            }
            // Closes any open transaction, which sends what was queued, before this command; the
            // skew command itself is always sent directly.
            if (m_Transaction)
            {
                EndTransaction();
            }
            // An empty command means the module or generator number was rejected above.
            if (cmd != "")
            {
                m_M8000.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Writes a delay in UI for one line. The name must match Clock, Data1, Data2 or Data3
        /// exactly, case included.
        /// </summary>
        public void SetDelayUI(string line, double valueUI)
        {
            string command = "";
            switch (line)
            {
                case "Clock":
                    command = ":PLUGin:DPHYplugin:DELAy:CLKDataskew " + m_DPhyFgHandle + "," + valueUI;
                    break;
                case "Data1":
                    command = ":PLUGin:DPHYplugin:DELAy:DAT1 " + m_DPhyFgHandle + "," + valueUI;
                    break;
                case "Data2":
                    command = ":PLUGin:DPHYplugin:DELAy:DAT2 " + m_DPhyFgHandle + "," + valueUI;
                    break;
                case "Data3":
                    command = ":PLUGin:DPHYplugin:DELAy:DAT3 " + m_DPhyFgHandle + "," + valueUI;
                    break;
            }
            // Inside a transaction the command is queued without the validity check below.
            if (m_Transaction)
            {
                m_TransactionContent.Append(command + ";");
            }
            else
            {
                // Outside a transaction an unknown line name is logged instead of sent.
                if (command != "")
                {
                    m_M8000.SendCommand(command);
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical,
                        "The line " + line + " is not valid. Delay not set.");
                }
            }
        }

        /// <summary>
        /// Sends or queues the link connect command and returns the Connected state already held,
        /// not a reply from the plugin. It returns false only when no mainframe is attached.
        /// </summary>
        public bool Connect()
        {
            string cmd = ":PLUG:DPHY:LINK:CONN " + m_DPhyFgHandle;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
            else
            {
                return false;
            }
            return Connected;
        }

        public override void Disconnect()
        {
            // Sends or queues the link disconnect command; the Connected state is not changed
            // here.
            string cmd = ":PLUG:DPHY:LINK:DISC " + m_DPhyFgHandle;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Closes any open transaction, sends the apply command and, when connected, polls until
        /// the plugin finishes. Returns false only when the run status turns idle with a message
        /// other than Finished.
        /// </summary>
        public bool Apply()
        {
            string cmd = ":PLUG:DPHY:APPL " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);

            // Without a connection there is nothing to poll, so a fixed half-second wait is used
            // and success is reported.
            if (!Connected)
            {
                Thread.Sleep(500);
                return true;
            }
            else
            {
                // If the first reads already show idle or progress 1, the loop is skipped and true
                // is returned.
                int runState = GetRunStatus();
                double progress = SystemFrameGenerationProgress();
                // Polls every 300 ms. The loop ends only when the status reads idle or progress
                // reads exactly 1. When idle, the message decides: status 0 with Finished returns
                // true, and status 0 with any other text returns false. Progress reaching 1 while
                // still busy leaves the loop and returns true.
                while ((progress != 1) && (runState != 0))
                {
                    Thread.Sleep(300);
                    progress = SystemFrameGenerationProgress();
                    runState = GetRunStatus();
                    string message = GetRunMessage();
                    if ((runState == 0) && (message != "Finished"))
                    {
                        return false;
                    }
                    else if ((runState == 0) && (message == "Finished"))
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as Apply for the delay-apply command, with a one-second wait when not
        /// connected.
        /// </summary>
        public bool ApplyDelays()
        {
            string cmd = ":PLUG:DPHY:APPL:DEL " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);

            if (!Connected)
            {
                Thread.Sleep(1000);
                return true;
            }
            else
            {
                int runState = GetRunStatus();
                double progress = SystemFrameGenerationProgress();
                while ((progress != 1) && (runState != 0))
                {
                    Thread.Sleep(300);
                    progress = SystemFrameGenerationProgress();
                    runState = GetRunStatus();
                    string message = GetRunMessage();
                    if ((runState == 0) && (message != "Finished"))
                    {
                        return false;
                    }
                    else if ((runState == 0) && (message == "Finished"))
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the run status as text. Only an exact 1 counts as busy; every other reply returns
        /// 0.
        /// </summary>
        private int GetRunStatus()
        {
            string retval = m_M8000.QueryString(":PLUGin:DPHYplugin:RUN:STAT? " + m_DPhyFgHandle);
            if (retval == "1")
            {
                return 1; // True: busy
            }
            return 0;
        }

        /// <summary>
        /// Returns the run message with all leading and trailing double quotes trimmed, so a quoted
        /// Finished reply becomes Finished and can be compared with plain text.
        /// </summary>
        private string GetRunMessage()
        {
            string retval = m_M8000.QueryString(":PLUGin:DPHYplugin:RUN:MESS? " + m_DPhyFgHandle);
            if (retval.StartsWith("\""))
            {
                retval = retval.TrimStart('"');
            }
            if (retval.EndsWith("\""))
            {
                retval = retval.TrimEnd('"');
            }
            return retval;
        }

        public void Start()
        {
            // Start, Stop and Abort each send or queue one command and do nothing without a
            // mainframe.
            string cmd = ":PLUGin:DPHYplugin:STARt " + m_DPhyFgHandle;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }

        public void Stop()
        {
            string cmd = ":PLUGin:DPHYplugin:STOP " + m_DPhyFgHandle;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }

        public void Abort()
        {
            string cmd = ":PLUGin:DPHYplugin:ABORt " + m_DPhyFgHandle;
            if (m_M8000 != null)
            {
                if (m_Transaction)
                {
                    m_TransactionContent.Append(cmd + ";");
                }
                else
                {
                    m_M8000.SendCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Drops any queued commands without sending them and ends the transaction. Then it resets
        /// the plugin instance if a mainframe is attached. It always returns true.
        /// </summary>
        public override bool Reset()
        {
            if (m_Transaction)
            {
                m_Transaction = false;
                if ((m_TransactionContent != null) && (m_TransactionContent.Length > 0))
                {
                    m_TransactionContent.Remove(0, m_TransactionContent.Length);
                }
            }
            if (m_M8000 != null)
            {
                m_M8000.SendCommand(":PLUG:DPHY:RES " + m_DPhyFgHandle);
            }
            return true;
        }

        public void ResetParameters()
        {
            // Resets the plugin parameters. Unlike Reset, it honours an open transaction and
            // leaves it open.
            string cmd = ":PLUGin:DPHYplugin:PARameters:RESet " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }

        public bool DeskewAWG()
        {
            // Runs the plugin calibrate command and waits for it the same way as Apply, with a
            // one-second wait when not connected.
            string cmd = ":PLUGin:DPHYplugin:CALibrate " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);
            if (!Connected)
            {
                Thread.Sleep(1000);
                return true;
            }
            else
            {
                int runState = GetRunStatus();
                double progress = SystemFrameGenerationProgress();
                while ((progress != 1) && (runState != 0))
                {
                    Thread.Sleep(300);
                    progress = SystemFrameGenerationProgress();
                    runState = GetRunStatus();
                    string message = GetRunMessage();
                    if ((runState == 0) && (message != "Finished"))
                    {
                        return false;
                    }
                    else if ((runState == 0) && (message == "Finished"))
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        public void SendAWGTrigger()
        {
            // Sends a trigger command to the plugin, or queues it inside a transaction.
            string cmd = ":PLUGin:DPHYplugin:TRIGger " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                m_TransactionContent.Append(cmd + ";");
            }
            else
            {
                m_M8000.SendCommand(cmd);
            }
        }


        /// <summary>
        /// Maps a lane name, compared without regard to case, to a MipiSignalLanes member name:
        /// all, clock, alldata and data0 to data3. Anything else, such as Data4 or an empty string,
        /// maps to all data lanes. A null name throws on ToLower.
        /// </summary>
        private string SelectedChannel(string channel)
        {
            if (channel.ToLower() == "all")
            {
                return MipiSignalLanes.dphLaneAll.ToString() ;
            }
            if (channel.ToLower() == "clock")
            {
                return MipiSignalLanes.dphLaneClock.ToString() ;
            }
            if (channel.ToLower() == "alldata")
            {
                return MipiSignalLanes.dphLaneAllData.ToString();
            }
            if (channel.ToLower() == "data0")
            {
                return MipiSignalLanes.dphLaneData0.ToString();
            }
            if (channel.ToLower() == "data1")
            {
                return MipiSignalLanes.dphLaneData1.ToString();
            }
            if (channel.ToLower() == "data2")
            {
                return MipiSignalLanes.dphLaneData2.ToString();
            }
            if (channel.ToLower() == "data3")
            {
                return MipiSignalLanes.dphLaneData3.ToString();
            }
            return MipiSignalLanes.dphLaneAllData.ToString();
        }

        /// <summary>
        /// Maps a calibration-table type name to the mnemonic the plugin expects. Names must match
        /// exactly, case included; an unknown name returns null.
        /// </summary>
        private string SelectedCalTable(string type)
        {
            if (type == "DiffAmplHs")
            {
                return "DAHS";
            }
            if (type == "LowLevelHs")
            {
                return "LLHS";
            }
            if (type == "HighLevelLp")
            {
                return "HLLP";
            }
            if (type == "LowLevelLp")
            {
                return "LLLP";
            }
            if (type == "VicmLp")
            {
                return "VLP";
            }
            if (type == "IntrAPairSkew")
            {
                return "IAPS";
            }
            if (type == "IntErPairSkew")
            {
                return "IEPS";
            }
            if (type == "SystemsSkew")
            {
                return "SSK";
            }
            if (type == "Jitter")
            {
                return "JITT";
            }
            if (type == "IsiTrace")
            {
                return "ITR";
            }
            if (type == "SJSingle")
            {
                return "SJS";
            }
            if (type == "SJAll")
            {
                return "SJAL";
            }
            if (type == "VariableIsi")
            {
                return "VISI";
            }
            if (type == "VariableIsiSkew")
            {
                return "VISK";
            }
            if (type == "VariableIsiFreqSweep")
            {
                return "VIFS";
            }
            if (type == "IsiTraceSkew")
            {
                return "ITSK";
            }
            if (type == "Interference")
            {
                return "INT";
            }
            if (type == "InterferenceSkew")
            {
                return "ISK";
            }
            if (type == "ESpike")
            {
                return "ESP";
            }
            if (type == "LowLevelLpInterference")
            {
                return "LLL";
            }
            if (type == "HighLevelLpInterference")
            {
                return "HLL";
            }
            if (type == "EyeOpeningJitter")
            {
                return "EOJ";
            }
            if (type == "EyeOpeningVoltage")
            {
                return "EOV";
            }
            if (type == "OutputAmplifier")
            {
                return "OAMP";
            }
            if (type == "InterferenceSE")
            {
                return "ISE";
            }
            return null;
        }

        /// <summary>
        /// Asks the plugin for the calibration tables of one channel and type and parses them. Any
        /// open transaction is closed first; then the selection and GET commands are sent, and the
        /// content is read with a separate query.
        /// </summary>
        public VFCalTable[] GetCalibrationTable(string channel, string type)
        {
            string selType = SelectedCalTable(type);
            if (selType == null)
            {
                // An unknown type is logged and the method carries on.
                Log(VFLogSeverityTypeE.Critical, "Invalid Calibration type");
            }

            string cmd = ":PLUGin:DPHYplugin:DIAGnostic:CALTable:CHAnnel " + m_DPhyFgHandle + ", '" + channel + "'";
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:TYpe " + m_DPhyFgHandle + ", " + selType;
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:GET " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);

            cmd = ":PLUGin:DPHYplugin:DIAGnostic:CALTable:CONTent? " + m_DPhyFgHandle;
            string retval = m_M8000.QueryString(cmd);
            // Trimming the outer quotes leaves the first and last table strings starting and
            // ending with their own content.
            if (retval.StartsWith("\""))
            {
                retval = retval.TrimStart('"');
            }
            if (retval.EndsWith("\""))
            {
                retval = retval.TrimEnd('"');
            }
            // Tables are separated by $ in the reply, the same character SetCalibrationTable joins
            // with. Split always returns at least one element, so an empty reply gives one empty
            // table string.
            string[] calTables = retval.Split('$');
            VFCalTable[] calTab = new VFCalTable[calTables.Length];
            VFCalTable2dim[] calTab2Dim = new VFCalTable2dim[2];
            VFCalTable1dim[] calTab1Dim = new VFCalTable1dim[2];
            VFCalTable0dim[] calTab0Dim = new VFCalTable0dim[1];


            // After the loop this holds the dimension of the last parsed table; the conversion
            // below uses only that value.
            CalTableBasicType calTableBasicType = CalTableBasicType.CalTable0dim;
            for (int i = 0; i < calTables.Length; i++)
            {
                // An empty piece is logged but still parsed.
                if (calTables[i] == "")
                {
                    Log(VFLogSeverityTypeE.Critical, "The calibration table " + type + " is empty.");
                }
                CalTableType calTableType;
                // The type string decides the dimension, which picks the concrete class created
                // below. NotDefined falls back to a zero-dimensional table.
                VFCalTable.GetTypeFromCalTableString(calTables[i], out calTableType, out calTableBasicType);

                switch (calTableBasicType)
                {
                    case CalTableBasicType.CalTable0dim:
                        // Each table is created with a placeholder name and then filled from its
                        // text by FromString.
                        calTab[i] = new VFCalTable0dim("TempName");
                        break;
                    case CalTableBasicType.CalTable1dim:
                        // Monotony is set to None on every axis before parsing.
                        calTab[i] = new VFCalTable1dim("TempName");
                        ((VFCalTable1dim)(calTab[i])).MonotonyX = MonotonyType.None;
                        ((VFCalTable1dim)(calTab[i])).MonotonyY = MonotonyType.None;
                        break;
                    case CalTableBasicType.CalTable2dim:
                        calTab[i] = new VFCalTable2dim("TempName");
                        ((VFCalTable2dim)(calTab[i])).MonotonyX = MonotonyType.None;
                        ((VFCalTable2dim)(calTab[i])).MonotonyY = MonotonyType.None;
                        ((VFCalTable2dim)(calTab[i])).MonotonyZAlongXAxis = MonotonyType.None;
                        ((VFCalTable2dim)(calTab[i])).MonotonyZAlongYAxis = MonotonyType.None;
                        break;
                    case CalTableBasicType.NotDefined:
                        calTab[i] = new VFCalTable0dim("TempName");
                        break;
                }
                calTab[i].FromString(calTables[i]);
            }
            // The conversion uses the dimension of the last parsed table for every element; a table
            // of another dimension leaves its slot null. One- and two-dimensional results keep at
            // most the first two tables, and a zero-dimensional result keeps at most one. For
            // example, three 1-dim tables return an array holding tables 0 and 1, and the third is
            // dropped.
            for (int i = 0; i < calTab.Length; i++)
            {
                switch (calTableBasicType)
                {
                    case CalTableBasicType.CalTable0dim:
                        if (i < 1)
                        {
                            calTab0Dim[i] = calTab[i] as VFCalTable0dim;
                        }
                        if (i == calTab.Length - 1)
                        {
                            // The typed array is returned as VFCalTable[] through array
                            // covariance, so storing a table of another class into the result
                            // throws ArrayTypeMismatchException.
                            return calTab0Dim;
                        }
                        break;
                    case CalTableBasicType.CalTable1dim:
                        if (i < 2)
                        {
                            calTab1Dim[i] = calTab[i] as VFCalTable1dim;
                        }
                        if (i == calTab.Length - 1)
                        {
                            return calTab1Dim;
                        }
                        break;
                    case CalTableBasicType.CalTable2dim:
                        if (i < 2)
                        {
                            calTab2Dim[i] = calTab[i] as VFCalTable2dim;
                        }
                        if (i == calTab.Length - 1)
                        {
                            return calTab2Dim;
                        }
                        break;
                    default:
                        if (i < 1)
                        {
                            calTab0Dim[i] = calTab[i] as VFCalTable0dim;
                        }
                        if (i == calTab.Length - 1)
                        {
                            return calTab0Dim;
                        }
                        break;
                }
            }
            return calTab;
        }

        /// <summary>
        /// Writes calibration tables back. Their text forms are joined with $, the separator
        /// GetCalibrationTable splits on, and sent with the channel and mapped type, then SET. Any
        /// open transaction is closed first.
        /// </summary>
        public void SetCalibrationTable(string channel, string type, VFCalTable[] calTables)
        {
            string cmdPayload = "";
            type = SelectedCalTable(type);

            // Joining stops at the first null entry. A two-slot array from GetCalibrationTable
            // whose second slot is null therefore sends only the first table.
            for (int i = 0; (i < calTables.Length) && (calTables[i] != null); i++)
            {
                // The separator goes only between tables, so a single table gives no $.
                if (cmdPayload != string.Empty)
                {
                    cmdPayload += '$';
                }
                cmdPayload += calTables[i].ToString();
            }
            string cmd = ":PLUGin:DPHYplugin:DIAGnostic:CALTable:CHAnnel " + m_DPhyFgHandle + ", '" + channel + "'";
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:TYpe " + m_DPhyFgHandle + ", " + type;
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:CONTent " + m_DPhyFgHandle + ", \"" +
                cmdPayload + "\"";
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:SET " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sends one table's text, the save path (empty by default) and the save command as one
        /// chain, after closing any open transaction.
        /// </summary>
        public void SaveCalibrationTable(VFCalTable table, bool offline, string calPath="")
        {
            string cmd = ":PLUGin:DPHYplugin:DIAGnostic:CALTable:SCONTent " + m_DPhyFgHandle +
                                         ", \"" + table.ToString() + "\"";
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:PATH " + m_DPhyFgHandle + ", '" + calPath + "'";

            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:CALTable:SAVE " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Changes the length of a sequence block. The name and length travel in one quoted
        /// argument as name;length, so (Blk, 64) gives 'Blk;64', and the execute command follows.
        /// Waits like Apply, with a half-second wait when not connected.
        /// </summary>
        public bool ModifySequenceBlockLength(string blockName, int blockLength)
        {
            string cmd = ":PLUGin:DPHYplugin:DIAGnostic:MODIfy:BLLength " + m_DPhyFgHandle + ", '" +
                                     blockName + ";" + blockLength + "'";
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:BLLength:EXECute " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);
            if (!Connected)
            {
                Thread.Sleep(500);
                return true;
            }
            else
            {
                int runState = GetRunStatus();
                double progress = SystemFrameGenerationProgress();
                while ((progress != 1) && (runState != 0))
                {
                    Thread.Sleep(300);
                    progress = SystemFrameGenerationProgress();
                    runState = GetRunStatus();
                    string message = GetRunMessage();
                    if ((runState == 0) && (message != "Finished"))
                    {
                        return false;
                    }
                    else if ((runState == 0) && (message == "Finished"))
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as ModifySequenceBlockLength, with lane;block;payload as the argument. The
        /// lane string goes out as given, without SelectedChannel mapping.
        /// </summary>
        public bool ModifyBlockPayload(string lane, string blockName, string blockPayLoad)
        {
            string cmd = ":PLUGin:DPHYplugin:DIAGnostic:MODIfy:BLPayload " + m_DPhyFgHandle + ", '" +
                         lane + ";" + blockName + ";" + blockPayLoad + "'";
            cmd = cmd + ";:PLUGin:DPHYplugin:DIAGnostic:BLPayload:EXECute " + m_DPhyFgHandle;
            if (m_Transaction)
            {
                EndTransaction();
            }
            m_M8000.SendCommand(cmd);
            if (!Connected)
            {
                Thread.Sleep(500);
                return true;
            }
            else
            {
                int runState = GetRunStatus();
                double progress = SystemFrameGenerationProgress();
                while ((progress != 1) && (runState != 0))
                {
                    Thread.Sleep(300);
                    progress = SystemFrameGenerationProgress();
                    runState = GetRunStatus();
                    string message = GetRunMessage();
                    if ((runState == 0) && (message != "Finished"))
                    {
                        return false;
                    }
                    else if ((runState == 0) && (message == "Finished"))
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        public void SaveSetting(string settingName)
        {
        }
    }
}
