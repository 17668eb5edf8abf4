using System;

using TelbeRen.ValiFrame.Attributes;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>Provides an interface towards the Keysight m8197a AWG.</summary>
    /// <remarks>
    /// Supported functions are:
    /// <list type="bullet">
    /// <item>
    /// <description>Setting clock parameters</description>
    /// </item>
    /// <item>
    /// <description>Setting trigger parameters</description>
    /// </item>
    /// <item>
    /// <description>Starting/Stopping of instrument</description>
    /// </item>
    /// <item>
    /// <description>Checking installed options</description>
    /// </item>
    /// <item>
    /// <description>Setting mode</description>
    /// </item>
    /// </list>
    /// </remarks>
    public class VFAgM8197A : VFVisaInstrument, IVFArb
    {
        /// <summary>Initializes a new instance of the <see cref="VFAgM8197A" /> class.</summary>
        public VFAgM8197A()
            : base()
        {
            Name = "Keysight M8197A AWG";
            m_company.Value = "Keysight Technologies";
            m_model.Value = "M8197A";
            m_instrumentType = InstrumentType.ArbitraryWaveGenerator;
            // New instances start offline; only Connect clears this flag.
            m_offline.Value = true;
        }


        /// <summary>Returns version of current plugin.</summary>
        /// <returns>Version of current plugin.</returns>
        public override VFVersion GetVersion()
        {
            // The build time of the assembly forms part of the reported version.
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }


        /// <summary>Connects to the instrument with the address VISAADDRESS.</summary>
        /// <param name="address">VISA address of instrument.</param>
        /// <param name="timeOut">Length of time to wait before timing out when communicating with the instrument.</param>
        /// <param name="queryIdentity">Specifies whether the system should query the instrument's identity</param>
        /// <param name="performReset">If true, instrument is reset.</param>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // An empty address skips the VISA connection but still clears the offline flag, so the
            // driver reports itself online without a session.
            if (address != "")
                base.Connect(address, timeOut, queryIdentity, performReset);

            // Offline is cleared after a non-empty address only if the base connect returned
            // without throwing.
            Offline = false;
        }


        public void ConnectOffline(Double sampleRate)
        {
            Offline = true;
        }

        /// <summary>Disconnect instrument from ValiFrame.</summary>
        public override void Disconnect()
        {
            // The order matters: output is aborted first, then configuration mode is entered, and
            // the linked instrument list is cleared while the session is still open, before the
            // base class closes the connection.
            Stop();
            SetConfigMode(true);
            DeleteAllSlaves();
            base.Disconnect();
        }


        /// <summary>Resets instrument to default settings.</summary>
        /// <returns>Always returns true</returns>
        [VFOperation(110, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Resets the instrument to default settings.")]
        public override bool Reset()
        {
            // This always returns true; a failed reset can only show up as an exception from the
            // base class.
            base.Reset();
            return true;
        }


        /// <summary>Stops AWG.</summary>
        [VFOperation(600, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Stops the instrument.")]
        public void Stop()
        {
            SendCommand(":ABOR");
        }

        /// <summary>Starts AWG.</summary>
        [VFOperation(610, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Starts the instrument.")]
        public void Start()
        {
            // Without a connection this returns silently, so calling Start offline or before
            // Connect sends nothing.
            if (!Connected)
                return;
            System.TimeSpan m_tsOldTimeout = m_Visa.GetTimeout();
            // The timeout is raised only around the init command, because starting output can take
            // more than fifty seconds and the usual timeout would end the wait first.
            m_Visa.SetTimeout(new TimeSpan(0, 0, 0, 60)); // Need >50sec timeout due to Init command
            SendCommand(":INIT:IMM");
            // The saved timeout is put back so that later commands keep the caller's timeout and
            // are not held to sixty seconds.
            m_Visa.SetTimeout(m_tsOldTimeout);
        }


        /// <summary>Provides the number of available channels.</summary>
        /// <returns>Number of available channels</returns>
        public int GetNumberOfChannels()
        {
            return 0;
        }


        /// <summary>Sets the clock source to internal or external.</summary>
        /// <param name="source">External clock source</param>
        public void SetReferenceClockSource(ClockSourceE source)
        {
            // Internal is not sent by its enum name, because the internal reference is selected
            // with the AXI keyword; every other source is sent by its enum name.
            if (source == ClockSourceE.INTernal)
            {
                SendCommand("SOUR:ROSC:SOUR AXI");
            }
            else
            {
                SendCommand("SOUR:ROSC:SOUR " + source);
            }
        }


        /// <summary>Sets slope of arming.</summary>
        /// <param name="threshold">Trigger threshold level.</param>
        /// <param name="slope">Trigger slope.</param>
        /// <param name="operation">Arming operation</param>
        [VFOperation(8200, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Sets slope of arming.")]
        public void SetTriggerParameters(double threshold, ArmSlopeE slope, ArmOperationE operation)
        {
            // Enum values are sent by name and the threshold is written in the invariant culture's
            // number format.
            SendCommand(":ARM:TRIG:LEV " + threshold.ToString(System.Globalization.CultureInfo.InvariantCulture));
            SendCommand(":ARM:TRIG:SLOP " + slope);
            SendCommand("ARM:TRIG:OPER " + operation);
        }


        /// <summary>Sets trigger mode.</summary>
        /// <param name="mode">Type of trigger.</param>
        [VFOperation(8210, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Sets trigger mode.")]
        public void SetTriggerMode(TriggerModeE mode)
        {
            // Continuous mode turns continuous output on and gating off; any mode other than
            // Continuous or Triggered turns continuous output off and gating on.
            if (mode == TriggerModeE.Continuous)
            {
                SendCommand("INIT:CONT 1");
                SendCommand(":INIT:GATE 0");
            }
            else if (mode == TriggerModeE.Triggered)
            {
                // Triggered mode is rejected and nothing is sent, so the instrument keeps its
                // previous continuous and gate settings.
                throw new NotSupportedException();
            }
            else
            {
                SendCommand("INIT:CONT 0");
                SendCommand(":INIT:GATE 1");
            }
        }


        /// <summary>Sets the trigger source for arming and start.</summary>
        /// <param name="source">Source to trigger on</param>
        [VFOperation(8220, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Sets the trigger source for arming and start.")]
        public void SetTriggerSource(TriggerSourceE source)
        {
            SendCommand(":ARM:TRIG:SOUR " + source);
        }


        /// <summary>Manually generates a trigger event for arming or start arbitrary waveform output.</summary>
        [VFOperation(8230, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Forces a trigger event.")]
        public void ForceTrigger()
        {
            SendCommand(":TRIG:ADV");
        }


        /// <summary>Sets arming mode.</summary>
        /// <param name="mode">Arming mode.</param>
        [VFOperation(8240, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Basic")]
        [VFDescription("Sets arming mode.")]
        public void SetStartMode(ArmSourceE mode)
        {
            // IMMediate makes continuous output start by itself; every other arming mode waits for an
            // arm event.
            if (mode == ArmSourceE.IMMediate)
                SendCommand(":INIT:CONT:ENAB SELF");
            else
                SendCommand(":INIT:CONT:ENAB ARM");
        }


        /// <summary>Provides a string with information on installed licenses.</summary>
        /// <returns>List of installed licenses</returns>
        public string GetOptions()
        {
            // Offline or before connecting, this returns an empty string instead of querying, so
            // callers cannot tell "no options" from "not connected".
            if (Connected)
            {
                return QueryString("*OPT?");
            }
            else
            {
                return "";
            }
        }


        /// <summary>Provides a string with information on license status of installed licenses.</summary>
        /// <returns>List of installed licenses</returns>
        public string GetLicenseInfo()
        {
            // As with GetOptions, an empty string is returned instead of querying when there is no
            // connection.
            if (Connected)
            {
                return QueryString(":SYST:LIC:EXT:LIST?");
            }
            else
            {
                return "";
            }
        }


        /// <summary>Sets frequency to FREQUENCY.</summary>
        /// <param name="frequency">Desired frequency</param>
        [VFOperation(400, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Settings")]
        [VFDescription("Sets Frequency.")]
        public void SetFrequency(double frequency)
        {
            // The value is sent as the sample clock frequency, written in the invariant culture's
            // default number format.
            SendCommand(":FREQ:RAST " + frequency.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }


        /// <summary>Queries current waveform frequency FREQUENCY.</summary>
        /// <returns>Current frequency</returns>
        public double GetFrequency()
        {
            // "Frequency" labels the value for the base query helper; the number comes from the
            // sample frequency query.
            return QueryDouble("Frequency", ":FREQ:RAST?");
        }


        /// <summary>Sets/adds visa addresses of all instruments in multi instrument mode in format "203.0.113.1, 192.168.1.2, ...".</summary>
        /// <param name="visaAddress">Visa instrument address</param>
        [VFOperation(8300, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Settings")]
        [VFDescription("Sets/adds visa addresses of all instruments in multi instrument mode. Format is \"203.0.113.1,192.168.1.2, ....\"")]
        public void SetSlave(string visaAddress)
        {
            // The address is sent inside double quotes with no escaping, so it must not contain a
            // quote itself.
            SendCommand(":INST:SLAV:ADD \"" + visaAddress + "\"");
        }


        /// <summary>Deletes visa address from list of all instruments in multi instrument mode.</summary>
        /// <param name="visaAddress">Visa instrument address</param>
        [VFOperation(8310, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Settings")]
        [VFDescription("Deletes visa address from list of all instruments in multi instrument mode.")]
        public void DeleteSlave(string visaAddress)
        {
            // As with adding, the address is sent inside quotes and must match an entry that was
            // added.
            SendCommand(":INST:SLAV:DEL \"" + visaAddress + "\"");
        }


        /// <summary>Deletes all slaves in the list of all slaves.</summary>
        [VFOperation(8320, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Settings")]
        [VFDescription("Deletes all slaves in the list of all slaves.")]
        public void DeleteAllSlaves()
        {
            // Disconnect also calls this, so every linked instrument is removed whenever this
            // driver disconnects.
            SendCommand(":INST:SLAV:DEL:ALL");
        }


        /// <summary>Returns  the slaves instrument List</summary>
        /// <returns> return string instrument visa Address</returns>
        [VFOperation(8330, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Settings")]
        [VFDescription("Returns sler instrument list.")]
        public string GetSlaves()
        {
            // The list is returned as the instrument sends it, with no parsing.
            return QueryString(":INST:SLAV:LIST?");
        }


        /// <summary>Allow user to enable or disable the configuration mode of arb. source in multi instrument mode.</summary>
        /// <param name="enable">Disables/enables instrument configuration mode.</param>
        [VFOperation(8340, AccessType = VFOperationAttribute.AccessTypes.Execute)]
        [VFCategory("Settings")]
        [VFDescription("Allow user to enable or disable the configuration mode of arb. source in multi instrument mode.")]
        public void SetConfigMode(bool enable)
        {
            // Disconnect passes true here, so the instrument is left in configuration mode after
            // disconnecting.
            if (enable)
                SendCommand(":INST:MMOD:CONF 1");
            else
                SendCommand(":INST:MMOD:CONF 0");
        }

        /// <summary>The module has no output channels (see GetNumberOfChannels).</summary>
        public IVFArbChannel GetChannel(int channel)
        {
            throw new NotSupportedException(Name + " has no output channels.");
        }


        /// <summary>Sets the reference clock source, see SetReferenceClockSource.</summary>
        /// <param name="clockSource">Clock source</param>
        public void SetClockSource(ClockSourceE clockSource)
        {
            SetReferenceClockSource(clockSource);
        }


        /// <summary>The module reports no output protection trip: it has no outputs.</summary>
        /// <returns>Always false</returns>
        public bool GetOutputProtectionState()
        {
            return false;
        }


        // The remaining members of IVFArb and IVFStimulus concern outputs, which the module does
        // not have: its slave AWGs have them.
        public void CombineChannels(bool combine) { throw NoOutputs(); }
        public void SetExternalFrequency(double frequency) { throw NoOutputs(); }
        public void SetFrequencyCouplingState(bool state) { throw NoOutputs(); }
        public AwgParameter GetAwgParameter() { throw NoOutputs(); }
        public void SetTriggerParameters(double threshold, ArmSlopeE slope, bool terminated) { throw NoOutputs(); }
        public void SetTriggerSource(ArmSourceE source) { throw NoOutputs(); }
        public double GetAmplitude() { throw NoOutputs(); }
        public void SetAmplitude(double amplitude) { throw NoOutputs(); }
        public double GetMaxAmplitude() { throw NoOutputs(); }
        public double GetMinAmplitude() { throw NoOutputs(); }
        public double GetMaxFrequency() { throw NoOutputs(); }
        public double GetMinFrequency() { throw NoOutputs(); }
        public double GetOffset() { throw NoOutputs(); }
        public void SetOffset(double offset) { throw NoOutputs(); }
        public double GetMaxOffset() { throw NoOutputs(); }
        public double GetMinOffset() { throw NoOutputs(); }
        public double GetTermination() { throw NoOutputs(); }
        public void SetTermination(double termination) { throw NoOutputs(); }
        public double GetMaxTermination() { throw NoOutputs(); }
        public double GetMinTermination() { throw NoOutputs(); }
        public void SetLevels(double amplitude, double offset) { throw NoOutputs(); }
        public void SetLevels(double amplitude, double offset, double termination) { throw NoOutputs(); }
        public void SetOutput(bool enable) { throw NoOutputs(); }

        private NotSupportedException NoOutputs()
        {
            return new NotSupportedException(Name + " has no outputs.");
        }
    }
}
