using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TelbeRen.ValiFrame;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// C-PHY Editor command interface
    /// </summary>
    public class CPhyEditor : VFVisaInstrument, IVFCPhyEditor, IDisposable
    {
        /// <summary>
        /// Connection to the BERT; it stays null until SetM8000, and while it is null every setter
        /// returns without sending anything.
        /// </summary>
        VFAgM8000 m_M8000;
        /// <summary>
        /// Instance name taken from the first entry of the plugin catalog. It is passed as the
        /// first argument of every command so that they all address the same generator.
        /// </summary>
        string m_CPhyFgHandle;
        /// <summary>
        /// While this is true, setters add their commands to m_TransactionContent instead of
        /// sending them. EndTransaction and Reset clear it.
        /// </summary>
        bool m_Transaction = false;
        /// <summary>
        /// Holds batched commands, each followed by ';'. It is created on the first
        /// StartTransaction and reused after that.
        /// </summary>
        StringBuilder m_TransactionContent = null;
        /// <summary>
        /// Set by Stop and cleared by Start, so a second Stop does not send STOP again.
        /// </summary>
        bool m_Stopped = false;

        /// <summary>
        /// C-PHY Editor class constructor. Create a class object
        /// </summary>
        public CPhyEditor()
            : base("CPhy PlugIn")
        {
            // Identity shown for this plugin. Both constructors set the same values.
            m_model.Value = "C-Phy Frame Generator";
            m_company.Value = "Keysight Technologies";
        }
        
        /// <summary>
        /// C-PHY Editor class constructor. Create a class object
        /// </summary>
        /// <param name="name">C-PHY Editor name.</param>
        public CPhyEditor(string name)
            : base(name)
        {
            m_model.Value = "C-Phy Frame Generator";
            m_company.Value = "Keysight Technologies";
        }

        /// <summary>
        /// Release plugin resource
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Assign M8000 Series BERT control instance
        /// </summary>
        /// <param name="instrument"></param>
        public void SetM8000(VFAgM8000 instrument)
        {
            // The instrument has to be stored before GetHandle, because GetHandle queries through
            // it.
            m_M8000 = instrument;
            m_CPhyFgHandle = GetHandle();
            // A catalog answer of an empty quoted string means no C-PHY instance exists yet, so
            // one is created and the catalog is queried again.
            if (m_CPhyFgHandle == "\"\"")
            {
                // Creates a new plugin instance on the BERT, which is then found by the catalog
                // query below.
                m_M8000.SendCommand(":PLUG:CPHY:NEW 'CTS C-PHY Editor'");
                // Gives the new instance one second to appear in the catalog before it is queried
                // again.
                System.Threading.Thread.Sleep(1000);
                m_CPhyFgHandle = GetHandle();
            }
            // The editor counts as connected whenever the handle is not an empty string.
            m_Connected = m_CPhyFgHandle != "";
        }

        /// <summary>
        /// Returns the first name in the comma-separated catalog answer. For example, "A,B" gives
        /// "A". An empty answer is returned as it is. Without an instrument it returns a fixed
        /// default name, so commands can still be built.
        /// </summary>
        string GetHandle()
        {
            if (m_M8000 != null)
            {
                // The catalog lists the existing C-PHY instances separated by commas.
                string answer = m_M8000.QueryString(":PLUG:CPHY:CAT?");
                // Split is only applied to a non-empty answer. An empty answer comes back as the
                // empty string, which leaves m_Connected false.
                if (answer.Length > 0)
                    return answer.Split(',')[0];
                else
                    return answer;
            }
            else
                return "C-Phy Frame Generator 1";
        }

        /// <summary>
        /// Wire name of a line in the command path: A, B and C are WIRE1, WIRE2 and WIRE3.
        /// </summary>
        static string Wire(CPhyLineE line)
        {
            return "WIRE" + (int)line;
        }

        /// <summary>
        /// Port mode word of the ISI commands: ALL for one file for all lines, SINGLE per line.
        /// </summary>
        static string PortMode(CPhyIsiPortModeE mode)
        {
            return mode == CPhyIsiPortModeE.SIXPort ? "ALL" : "SINGLE";
        }

        #region transaction
        /// <summary>
        /// Start serving commands in transaction mode. Commands are collected until the transaction ends.
        /// </summary>
        public void StartTransaction()
        {
            // Calling this again while a transaction is open keeps the commands collected so far,
            // because the builder is only created when it is null.
            m_Transaction = true;
            if (m_TransactionContent == null)
                m_TransactionContent = new StringBuilder();
        }
        /// <summary>
        /// End serving commands in transaction mode.
        /// Then send the collected commands to instrument.
        /// </summary>
        public void EndTransaction()
        {
            // With nothing collected, nothing is sent, but transaction mode is still switched off.
            if (m_TransactionContent != null && m_TransactionContent.Length > 0)
            {
                // Drops the ';' added after the last command, so "A;B;" is sent as "A;B".
                m_TransactionContent.Remove(m_TransactionContent.Length - 1, 1);
                // All collected commands go to the instrument as one combined message.
                m_M8000.SendCommand(m_TransactionContent.ToString());
                // Empties the builder so the next transaction starts clean while reusing the same
                // object.
                m_TransactionContent.Remove(0, m_TransactionContent.Length);
            }
            // Transaction mode is cleared even when nothing was sent.
            m_Transaction = false;
        }
        #endregion
        /// <summary>
        /// Reset C-PHY Editor. Pending transaction commands are discarded.
        /// </summary>
        public override bool Reset()
        {
            // Pending batched commands are thrown away, not sent, before the instrument is reset.
            if (m_Transaction)
            {
                m_Transaction = false;
                if (m_TransactionContent != null && m_TransactionContent.Length > 0)
                    m_TransactionContent.Remove(0, m_TransactionContent.Length);
            }

            // Without an instrument, only the local transaction state is reset, and the method
            // still reports success.
            if (m_M8000 == null)
                return true;
            // Resets only the instance named by the stored handle.
            m_M8000.SendCommand(":PLUG:CPHY:RES " + m_CPhyFgHandle);
            return true;
        }

        #region C-PHY Editor settable parameters
        /// This section describes the setting of C-PHY Editor's various properties.
        /// <summary>
        /// Sets the Symbol rate for the HS mode.
        /// </summary>
        /// <param name="symbolRate"></param>
        public void SetHsSymbolRate(double symbolRate)
        {
            // Each setter builds its command first and then either sends it at once or appends it
            // with a ';' separator while a transaction is open.
            string cmd = ":PLUG:CPHY:HSM:SYMR " + m_CPhyFgHandle + ", " + symbolRate.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            // Inside a transaction the command is only queued. It reaches the instrument when
            // EndTransaction runs.
            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the terminating resistor value that is used in the HS mode.
        /// </summary>
        /// <param name="resistorValue"></param>
        public void SetHsTerminationResistor(double resistorValue)
        {
            string cmd = ":PLUG:CPHY:HSM:TERM:RES " + m_CPhyFgHandle + ", " + resistorValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the terminating voltage value that is used in the HS mode.
        /// </summary>
        /// <param name="voltageValue"></param>
        public void SetHsTerminationVoltage(double voltageValue)
        {
            string cmd = ":PLUG:CPHY:HSM:TERM:VOLT " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the High level voltage value for the 3 wires that are used in the HS mode.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetHsHighLevel(CPhyLineE line, double voltageValue)
        {
            // ALL is expanded into three per-wire commands, because the instrument command takes
            // one wire name in its path.
            if (line == CPhyLineE.All)
            {
                // When a transaction is already open, the three commands join it and go out with
                // the caller's batch.
                if (m_Transaction)
                {
                    SetHsHighLevel(CPhyLineE.A, voltageValue);
                    SetHsHighLevel(CPhyLineE.B, voltageValue);
                    SetHsHighLevel(CPhyLineE.C, voltageValue);
                }
                else
                {
                    // Otherwise a short transaction of its own makes the three wire settings go
                    // out as a single message.
                    StartTransaction();
                    SetHsHighLevel(CPhyLineE.A, voltageValue);
                    SetHsHighLevel(CPhyLineE.B, voltageValue);
                    SetHsHighLevel(CPhyLineE.C, voltageValue);
                    EndTransaction();
                }
                return;
            }
            // The wire name becomes part of the command path. For example, line A gives
            // ":PLUG:CPHY:HSM:VOLT:WIRE1:HIGH".
            string cmd = ":PLUG:CPHY:HSM:VOLT:" + Wire(line) + ":HIGH " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Low level voltage value for the 3 wires that are used in the HS mode.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetHsLowLevel(CPhyLineE line, double voltageValue)
        {
            // Same ALL expansion as SetHsHighLevel: three wire commands, batched together.
            if (line == CPhyLineE.All)
            {
                if (m_Transaction)
                {
                    SetHsLowLevel(CPhyLineE.A, voltageValue);
                    SetHsLowLevel(CPhyLineE.B, voltageValue);
                    SetHsLowLevel(CPhyLineE.C, voltageValue);
                }
                else
                {
                    StartTransaction();
                    SetHsLowLevel(CPhyLineE.A, voltageValue);
                    SetHsLowLevel(CPhyLineE.B, voltageValue);
                    SetHsLowLevel(CPhyLineE.C, voltageValue);
                    EndTransaction();
                }
                return;
            }
            // The wire name goes into the path, and the handle and value follow as arguments.
            string cmd = ":PLUG:CPHY:HSM:VOLT:" + Wire(line) + ":LOW " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Middle level voltage value for the 3 wires that are used in the HS mode.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetHsMidLevel(CPhyLineE line, double voltageValue)
        {
            // Same ALL expansion as the other HS level setters.
            if (line == CPhyLineE.All)
            {
                if (m_Transaction)
                {
                    SetHsMidLevel(CPhyLineE.A, voltageValue);
                    SetHsMidLevel(CPhyLineE.B, voltageValue);
                    SetHsMidLevel(CPhyLineE.C, voltageValue);
                }
                else
                {
                    StartTransaction();
                    SetHsMidLevel(CPhyLineE.A, voltageValue);
                    SetHsMidLevel(CPhyLineE.B, voltageValue);
                    SetHsMidLevel(CPhyLineE.C, voltageValue);
                    EndTransaction();
                }
                return;
            }
            string cmd = ":PLUG:CPHY:HSM:VOLT:" + Wire(line) + ":MID " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the fall time value for the wire that is used in the HS mode.
        /// </summary>
        /// <param name="timeValue"></param>
        public void SetHsFallTime(double timeValue)
        {
            string cmd = ":PLUG:CPHY:IMP:HSFT " + m_CPhyFgHandle + ", " + timeValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the rise time value for the wire that is used in the HS mode. 
        /// Unit is in seconds.
        /// </summary>
        /// <param name="timeValue"></param>
        public void SetHsRiseTime(double timeValue)
        {
            string cmd = ":PLUG:CPHY:IMP:HSRT " + m_CPhyFgHandle + ", " + timeValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the root mean square value for the BUJ for the HS mode.
        /// Unit is in seconds.
        /// </summary>
        /// <param name="rmsValue"></param>
        public void SetBUJRms(double rmsValue)
        {
            string cmd = ":PLUG:CPHY:IMP:JIT:BUJ:RMS " + m_CPhyFgHandle + ", " + rmsValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the sinusoidal jitter for the HS mode.
        /// Unit is in seconds.
        /// Amplitude is in peak-to-peak.
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="frequency"></param>
        public void SetSJ(double amplitude, double frequency)
        {
            // Amplitude and frequency are joined with ';' so they are always sent or queued
            // together, amplitude first.
            string cmd = ":PLUG:CPHY:IMP:JIT:SIN:AMP " + m_CPhyFgHandle + ", " + amplitude.ToString(CultureInfo.InvariantCulture);
            cmd += ";:PLUG:CPHY:IMP:JIT:SIN:FREQ " + m_CPhyFgHandle + ", " + frequency.ToString(CultureInfo.InvariantCulture);

            if (m_M8000 == null)
                return;

            // Inside a transaction the pair is queued as one entry that already has an inner ';'.
            // The trailing ';' is still added.
            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the duty cycle distortion for the HS mode.
        /// Unit is in seconds.
        /// Amplitude is in peak-to-peak.
        /// </summary>
        /// <param name="amplitude"></param>
        public void SetHsDcd(double amplitude)
        {
            string cmd = ":PLUG:CPHY:IMP:HISP:DCD " + m_CPhyFgHandle + ", " + amplitude.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Length of the pulse with 1 unit in LP mode.
        /// Should not exceed 1UI.
        /// Unit is in seconds
        /// </summary>
        /// <param name="value"></param>
        public void SetLpPulseWidth(double value)
        {
            // The same width is set for pulses A, B and C together, as three commands joined with
            // ';'.
            string cmd = ":PLUG:CPHY:IMP:LOWP:PULS:A " + m_CPhyFgHandle + ", " + value.ToString(CultureInfo.InvariantCulture);
            cmd += ";:PLUG:CPHY:IMP:LOWP:PULS:B " + m_CPhyFgHandle + ", " + value.ToString(CultureInfo.InvariantCulture);
            cmd += ";:PLUG:CPHY:IMP:LOWP:PULS:C " + m_CPhyFgHandle + ", " + value.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Low power pulse width modulation state.
        /// </summary>
        /// <param name="value"></param>
        public void SetLpPulseWidthModulation(bool value)
        {
            // The state is sent as 1 or 0.
            string cmd = ":PLUG:CPHY:IMP:ENAB:PULS " + m_CPhyFgHandle + ", " + (value ? 1 : 0);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the LP mode data interference amplitude for the 3 wires.
        /// Unit is in volt.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="amplitudePK"></param>
        public void SetLPInterference(CPhyLineE line, double amplitudePK)
        {
            // Same ALL expansion and batching as the HS level setters.
            if (line == CPhyLineE.All)
            {
                if (m_Transaction)
                {
                    SetLPInterference(CPhyLineE.A, amplitudePK);
                    SetLPInterference(CPhyLineE.B, amplitudePK);
                    SetLPInterference(CPhyLineE.C, amplitudePK);
                }
                else
                {
                    StartTransaction();
                    SetLPInterference(CPhyLineE.A, amplitudePK);
                    SetLPInterference(CPhyLineE.B, amplitudePK);
                    SetLPInterference(CPhyLineE.C, amplitudePK);
                    EndTransaction();
                }
                return;
            }
            // No level suffix here: the wire name ends the path and the amplitude is the argument.
            string cmd = ":PLUG:CPHY:HYST:VOLT:" + Wire(line) + " " + m_CPhyFgHandle + ", " + amplitudePK.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the delay value for the 3 wires.
        /// Unit is in seconds.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="timeValue"></param>
        public void SetDelay(CPhyLineE line, double timeValue)
        {
            // Same ALL expansion; each wire gets the same skew value.
            if (line == CPhyLineE.All)
            {
                if (m_Transaction)
                {
                    SetDelay(CPhyLineE.A, timeValue);
                    SetDelay(CPhyLineE.B, timeValue);
                    SetDelay(CPhyLineE.C, timeValue);
                }
                else
                {
                    StartTransaction();
                    SetDelay(CPhyLineE.A, timeValue);
                    SetDelay(CPhyLineE.B, timeValue);
                    SetDelay(CPhyLineE.C, timeValue);
                    EndTransaction();
                }
                return;
            }
            // Delay is sent as a per-wire skew command.
            string cmd = ":PLUG:CPHY:IMP:SKEW:" + Wire(line) + " " + m_CPhyFgHandle + ", " + timeValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the symbol rate for the LP mode.
        /// </summary>
        /// <param name="symbolRate"></param>
        public void SetLpSymbolRate(double symbolRate)
        {
            string cmd = ":PLUG:CPHY:LPM:SYMR " + m_CPhyFgHandle + ", " + symbolRate.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Termination Resistor value for the LP mode.
        /// </summary>
        /// <param name="resistorValue"></param>
        public void SetLpTerminationResistor(double resistorValue)
        {
            string cmd = ":PLUG:CPHY:LPM:TERM:RES " + m_CPhyFgHandle + ", " + resistorValue.ToString(CultureInfo.InvariantCulture);

            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Termination Voltage value for the LP mode.
        /// </summary>
        /// <param name="voltageValue"></param>
        public void SetLpTerminationVoltage(double voltageValue)
        {
            string cmd = ":PLUG:CPHY:LPM:TERM:VOLT " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);

            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the high voltage value for the 3 wires. The unit is Volt and valid for the LP mode only.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetLpHighLevel(CPhyLineE line, double voltageValue)
        {
            // Same ALL expansion and batching as the HS level setters.
            if (line == CPhyLineE.All)
            {
                if (m_Transaction)
                {
                    SetLpHighLevel(CPhyLineE.A, voltageValue);
                    SetLpHighLevel(CPhyLineE.B, voltageValue);
                    SetLpHighLevel(CPhyLineE.C, voltageValue);
                }
                else
                {
                    StartTransaction();
                    SetLpHighLevel(CPhyLineE.A, voltageValue);
                    SetLpHighLevel(CPhyLineE.B, voltageValue);
                    SetLpHighLevel(CPhyLineE.C, voltageValue);
                    EndTransaction();
                }
                return;
            }
            string cmd = ":PLUG:CPHY:LPM:VOLT:" + Wire(line) + ":HIGH " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);

            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the low voltage value for the 3 wires. The unit is Volt and valid for the LP mode only.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetLpLowLevel(CPhyLineE line, double voltageValue)
        {
            // Same ALL expansion and batching as the HS level setters.
            if (line == CPhyLineE.All)
            {
                if (m_Transaction)
                {
                    SetLpLowLevel(CPhyLineE.A, voltageValue);
                    SetLpLowLevel(CPhyLineE.B, voltageValue);
                    SetLpLowLevel(CPhyLineE.C, voltageValue);
                }
                else
                {
                    StartTransaction();
                    SetLpLowLevel(CPhyLineE.A, voltageValue);
                    SetLpLowLevel(CPhyLineE.B, voltageValue);
                    SetLpLowLevel(CPhyLineE.C, voltageValue);
                    EndTransaction();
                }
                return;
            }
            string cmd = ":PLUG:CPHY:LPM:VOLT:" + Wire(line) + ":LOW " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Init pattern file path.
        /// </summary>
        /// <param name="relativePath"> The PEX path name can be relative to current working directory path, where current working directory path is the directory 
        /// containing the C-PHY Editor installation files.
        /// Path name should not include.pex file extension.</param>
        public void SetPatternInitFile(string relativePath)
        {

            // The path is sent inside double quotes as given, with no extension added.
            string cmd = ":PLUG:CPHY:PATT:INIT:PATH " + m_CPhyFgHandle + ", \"" + relativePath + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the loop pattern type.
        /// </summary>
        /// <param name="loopType"></param>
        public void SetPatternLoop(CPhyPatternLoopE loopType)
        {
            // The loop type is sent by its enum name.
            string cmd = ":PLUG:CPHY:PATT:LOOP:TYPE " + m_CPhyFgHandle + ", " + loopType;
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the PEX file path for the loop pattern type.
        /// </summary>
        /// <param name="relativePath"> The PEX path name can be relative to current working directory path, where current working directory path is the directory 
        /// containing the C-PHY Editor installation files.
        /// Path name should not include .pex file extension.</param>
        public void SetPatternLoopFile(string relativePath)
        {
            string cmd = ":PLUG:CPHY:PATT:LOOP:PATH " + m_CPhyFgHandle + ", \"" + relativePath + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the seed pattern to initialize the trits in the scrambler.
        /// </summary>
        /// <param name="seed"></param>
        public void SetPatternPRBSSeed(string seed)
        {
            // The seed is sent as a quoted string, exactly as passed in.
            string cmd = ":PLUG:CPHY:PATT:LOOP:SEED " + m_CPhyFgHandle + ", \"" + seed + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the value to auto state transition.
        /// </summary>
        /// <param name="auto"></param>
        public void SetProtocolAutoTransition(bool auto)
        {
            // The flag is sent as ON or OFF, unlike other booleans in this class, which are sent
            // as 1 or 0.
            string cmd = ":PLUG:CPHY:PROT:TRAN:AUTO " + m_CPhyFgHandle + ", ";
            if (auto)
                cmd += "ON";
            else
                cmd += "OFF";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the request duration for the HS mode.
        /// </summary>
        /// <param name="timeValue"></param>
        public void SetProtocolHsRequestDuration(double timeValue)
        {
            string cmd = ":PLUG:CPHY:PROT:REQ:DUR " + m_CPhyFgHandle + ", " + timeValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the prepare duration for the HS mode.
        /// </summary>
        /// <param name="timeValue"></param>
        public void SetProtocolHsPrepareDuration(double timeValue)
        {
            string cmd = ":PLUG:CPHY:PROT:PREP:DUR " + m_CPhyFgHandle + ", " + timeValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the begin pattern of the preamble for the HS mode.
        /// </summary>
        /// <param name="patternText"></param>
        public void SetProtocolHsPreambleBeginPattern(string patternText)
        {
            // Pattern text is wrapped in double quotes, and the caller's text is sent unchanged.
            string cmd = ":PLUG:CPHY:PROT:PREA:BEG:PATT " + m_CPhyFgHandle + ", \"" + patternText + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the path from where user wants to import the programmable part for preamble for the HS mode.
        /// </summary>
        /// <param name="relativePath"> The PEX path name can be relative to current working directory path, where current working directory path is the directory 
        /// containing the C-PHY Editor installation files.
        /// Path name should not include.pex file extension.</param>
        public void SetProtocolHsPreambleProgPattern(string relativePath)
        {
            string cmd = ":PLUG:CPHY:PROT:PREA:PROG:PATT " + m_CPhyFgHandle + ", \"" + relativePath + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the end pattern for the preamble for the HS mode.
        /// </summary>
        /// <param name="patternText"></param>
        public void SetProtocolHsPreambleEndPattern(string patternText)
        {
            string cmd = ":PLUG:CPHY:PROT:PREA:END:PATT " + m_CPhyFgHandle + ", \"" + patternText + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the sync pattern for the HS mode.
        /// </summary>
        /// <param name="patternText"></param>
        public void SetProtocolHsSyncPattern(string patternText)
        {
            string cmd = ":PLUG:CPHY:PROT:SYNC:PATT " + m_CPhyFgHandle + ", \"" + patternText + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the post pattern ending for the HS mode.
        /// </summary>
        /// <param name="patternText"></param>
        public void SetProtocolHsPostPattern(string patternText)
        {
            string cmd = ":PLUG:CPHY:PROT:POST:PATT " + m_CPhyFgHandle + ", \"" + patternText + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the exit duration for the HS mode.
        /// </summary>
        /// <param name="timeValue"></param>
        public void SetProtocolHsExitDuration(double timeValue)
        {
            string cmd = ":PLUG:CPHY:PROT:EXIT:DUR " + m_CPhyFgHandle + ", " + timeValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        /// <summary>
        /// Sets the value for the Sampling rate to which will be configured in 
        /// the connected AWG while sending the data.
        /// </summary>
        /// <param name="samplingValue"></param>
        public void SetAWGSampleRate(double samplingValue)
        {
            string cmd = ":PLUG:CPHY:LINK:SAMP " + m_CPhyFgHandle + ", " + samplingValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the value for the name of the paired AWG.
        /// </summary>
        /// <param name="model"></param>
        public void SetAWGModel(string model)
        {
            // The model name is sent without quotes, unlike the VISA addresses below.
            string cmd = ":PLUG:CPHY:LINK:AWGModule " + m_CPhyFgHandle + ", " + model;
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the value for the AWG 1 Visa address.
        /// </summary>
        /// <param name="visaAddress"></param>
        public void SetAWG1VisaAddress(string visaAddress)
        {
            // The address is sent quoted, exactly as passed in.
            string cmd = ":PLUG:CPHY:LINK:AWGA " + m_CPhyFgHandle + ", \"" + visaAddress + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the value for the AWG 2 Visa address.
        /// </summary>
        /// <param name="visaAddress"></param>
        public void SetAWG2VisaAddress(string visaAddress)
        {
            string cmd = ":PLUG:CPHY:LINK:AWGB " + m_CPhyFgHandle + ", \"" + visaAddress + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the value for the DSO Visa address.
        /// </summary>
        /// <param name="visaAddress"></param>
        public void SetDSOVisaAddress(string visaAddress)
        {
            string cmd = ":PLUG:CPHY:LINK:OSC " + m_CPhyFgHandle + ", \"" + visaAddress + "\"";
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        #endregion

        #region C-PHY Editor enquired properties
        /// This section describes the getting of C-PHY Editor's various properties.
        /// <summary>
        /// Indicates if the system is in running state or not.
        /// </summary>
        /// <returns></returns>
        public bool Running()
        {
            // When not connected, this reports false without querying the instrument.
            if (!Connected)
                return false;
            try
            {
                // Any failure of the query is reported as not running instead of being thrown.
                return m_M8000.QueryBool(
                    "Indicates system is running",
                    ":PLUG:CPHY:RUN:STAT? " + m_CPhyFgHandle);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Progress status of the currently generated frame.
        /// </summary>
        /// <returns></returns>
        public double SystemFrameGenerationProgress()
        {
            // When not connected, or when the query fails, progress is reported as 0.
            if (!Connected)
                return 0;
            try
            {
                return m_M8000.QueryDouble(
                    "Status of current frame generation",
                    ":PLUG:CPHY:RUN:PROG? " + m_CPhyFgHandle);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

        #region Control
        /// <summary>
        /// Start C-PHY Editor
        /// </summary>
        public void Start()
        {
            // Start is always sent immediately, even while a transaction is open.
            if (m_M8000 == null)
                return;
            m_M8000.SendCommand(":PLUG:CPHY:STAR " + m_CPhyFgHandle);
            // Clearing the flag lets the next Stop send STOP again.
            m_Stopped = false;
        }
        /// <summary>
        /// Stop C-PHY Editor
        /// </summary>
        public void Stop()
        {
            if (m_M8000 == null)
                return;
            // we don't want to stop in a loop
            if (m_Stopped)
                return;
            // Errors from STOP are ignored. The editor is marked stopped either way, so later Stop
            // calls send nothing until Start runs.
            try
            {
                m_M8000.SendCommand(":PLUG:CPHY:STOP " + m_CPhyFgHandle);
            }
            catch (Exception)
            {
            }
            m_Stopped = true;
        }
        #endregion

        #region C-PHY Editor High-level commands
        /// This section describes the C-PHY Editor high level commands in VF Toolbox.

        /// <summary>
        /// Sets the High level voltage value for the trigger.
        /// </summary>
        /// <param name="levelValue"></param>
        public void SetTriggerHighLevel(double levelValue)
        {
            // The trigger levels follow the same send-or-queue pattern as the signal setters.
            string cmd = ":PLUG:CPHY:TRIG:VOLT:HIGH " + m_CPhyFgHandle + ", " + levelValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Low level voltage value for the trigger.
        /// </summary>
        /// <param name="levelValue"></param>
        public void SetTriggerLowLevel(double levelValue)
        {
            string cmd = ":PLUG:CPHY:TRIG:VOLT:LOW " + m_CPhyFgHandle + ", " + levelValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Eyespike mode value for the lane.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="eSpikeMode"></param>
        public void SetESpikeMode(CPhyLineE line, CPhyESpikeModeE eSpikeMode)
        {
            // ALL uses the command without a wire suffix. A single wire appends its name to the
            // path.
            string cmd = ":PLUG:CPHY:ESP:MODE " + m_CPhyFgHandle + ", " + eSpikeMode;
            if (line != CPhyLineE.All)
                cmd = ":PLUG:CPHY:ESP:MODE:" + Wire(line) + " " + m_CPhyFgHandle + ", " + eSpikeMode;
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Eyespike area value for the lane.
        /// Unit is in VxS or C/m
        /// </summary>
        /// <param name="line"></param>
        /// <param name="eSpikeArea"></param>
        public void SetESpikeArea(CPhyLineE line, double eSpikeArea)
        {
            // Same choice between the ALL command and the per-wire command as in SetESpikeMode.
            string cmd = ":PLUG:CPHY:ESP:AREA " + m_CPhyFgHandle + ", " + eSpikeArea.ToString(CultureInfo.InvariantCulture);
            if (line != CPhyLineE.All)
                cmd = ":PLUG:CPHY:ESP:AREA:" + Wire(line) + " " + m_CPhyFgHandle + ", " + eSpikeArea.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Eyespike logical one input voltage for the line.
        /// Unit is in Volt.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetESpikeLogicalOneInputVoltage(CPhyLineE line, double voltageValue)
        {
            // Same choice between the ALL command and the per-wire command as in SetESpikeMode.
            string cmd = ":PLUG:CPHY:ESP:LHIG " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (line != CPhyLineE.All)
                cmd = ":PLUG:CPHY:ESP:LHIG:" + Wire(line) + " " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Eyespike logical zero input voltage for the line.
        /// Unit is in Volt.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="voltageValue"></param>
        public void SetESpikeLogicalZeroInputVoltage(CPhyLineE line, double voltageValue)
        {
            // Same choice between the ALL command and the per-wire command as in SetESpikeMode.
            string cmd = ":PLUG:CPHY:ESP:LLOW " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (line != CPhyLineE.All)
                cmd = ":PLUG:CPHY:ESP:LLOW:" + Wire(line) + " " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the offset voltage value for the output signal.
        /// Unit is in Volt.
        /// </summary>
        /// <param name="voltageValue"></param>
        public void SetOutOffset(double voltageValue)
        {
            string cmd = ":PLUG:CPHY:VOLT:OFFS " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the amplitude voltage value for the output signal.
        /// The unit is Volts.
        /// </summary>
        /// <param name="voltageValue"></param>
        public void SetOutAmplitude(double voltageValue)
        {
            string cmd = ":PLUG:CPHY:VOLT:AMP " + m_CPhyFgHandle + ", " + voltageValue.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the Termination Voltage value for the output signal.
        /// </summary>
        /// <param name="resistorValue"></param>
        public void SetOutTermination(CPhyTermVoltageE resistorValue)
        {
            // The termination is sent by its enum name.
            string cmd = ":PLUG:CPHY:VOLT:TERM " + m_CPhyFgHandle + ", " + resistorValue;
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Executes the skew calibration procedure on the AWG.
        /// </summary>
        /// <param name="mode"></param>
        public void CalibrateAWG(CPhyDeskewModeE mode)
        {
            if (m_M8000 == null)
                return;
            // Queued settings are flushed first, so they reach the instrument before calibration
            // starts. This call also ends transaction mode.
            if (m_Transaction)
                EndTransaction();
            // The port is selected before the calibration is executed, in one combined message
            // that is never batched.
            string cmd = ":PLUGin:CPHYplugin:LINK:CALibration:PORT " + m_CPhyFgHandle + ", " + mode;
            cmd += ";:PLUG:CPHY:LINK:CAL:EXEC " + m_CPhyFgHandle;
            m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the start mode of the AWGs.
        /// If the “Command” start option is selected, the trigger must be sent manually.
        /// </summary>
        /// <param name="mode"></param>
        public void SetAWGStartMode(CPhyStartModeE mode)
        {
            if (m_M8000 == null)
                return;
            // Flushes any open transaction before sending, and this ends transaction mode for
            // later calls.
            if (m_Transaction)
                EndTransaction();
            string cmd = ":PLUGin:CPHYplugin:LINK:STAM " + m_CPhyFgHandle + ", " + mode;
            m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sends the Start trigger to the start AWG1 and AWG2.
        /// This command sets AWG1 & 2 to “Command” as there start mode selection.
        /// </summary>
        public void SendAWGStartTrigger()
        {
            if (m_M8000 == null)
                return;
            // Pending settings are sent before the trigger, so the AWGs start with them applied.
            if (m_Transaction)
                EndTransaction();
            string cmd = ":PLUGin:CPHYplugin:LINK:TRIG:EXEC " + m_CPhyFgHandle;
            m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Selects the Start trigger mode.
        /// This setting is used by the interconnection with the AWGs.
        /// </summary>
        /// <param name="mode"></param>
        public void SetStartTriggerMode(CPhyStartTriggerE mode)
        {
            // This command is neither batched nor flushed. During a transaction it is sent at
            // once, ahead of the commands still queued.
            if (m_M8000 == null)
                return;
            string cmd = ":PLUGin:CPHYplugin:TRIG:STAR " + m_CPhyFgHandle + ", " + mode;
            m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Enables/Disables the ISI.
        /// </summary>
        /// <param name="enable"></param>
        public void SetISIState(bool enable)
        {
            // The flag is sent as 1 or 0.
            string cmd = ":PLUG:CPHY:ISI:ENAB " + m_CPhyFgHandle + ", " + Convert.ToInt32(enable);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the ISI scaling factor which scales the trace elements on the z-axis.
        /// </summary>
        /// <param name="value"></param>
        public void SetISIScale(double value)
        {
            string cmd = ":PLUG:CPHY:ISI:SCALE " + m_CPhyFgHandle + ", " + value.ToString(CultureInfo.InvariantCulture);
            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }

        /// <summary>
        /// Sets the ISI Tracefile.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="trace"></param>
        public void SetISI(CPhyLineE line, string trace)
        {
            string cmd;
            // ALL selects the all-ports ISI mode and a single trace path. A single wire selects
            // single-port mode and a per-wire path.
            if (line == CPhyLineE.All)
            {
                // The port mode is set before the path, in the same message, so the path is read
                // under the mode just chosen.
                cmd = ":PLUG:CPHY:ISI:NUMP " + m_CPhyFgHandle + ", " + PortMode(CPhyIsiPortModeE.SIXPort);
                cmd += ";:PLUG:CPHY:ISI:PATH " + m_CPhyFgHandle + ", \"" + trace + "\"";
            }
            else
            {
                cmd = ":PLUG:CPHY:ISI:NUMP " + m_CPhyFgHandle + ", " + PortMode(CPhyIsiPortModeE.TWOPort);
                // The wire name is appended to the PATH command, and the trace is quoted.
                cmd += ";:PLUG:CPHY:ISI:PATH:" + Wire(line) + " " + m_CPhyFgHandle + ", \"" + trace + "\"";
            }

            if (m_M8000 == null)
                return;

            if (m_Transaction)
                m_TransactionContent.Append(cmd + ";");
            else
                m_M8000.SendCommand(cmd);
        }
        #endregion
    }
}
