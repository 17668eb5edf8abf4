/*
 * Holds the InfiniiSim settings of one channel as framework parameters. It keeps their visibility
 * in step with the chosen state, mirrors changes to a paired channel in 4-port mode, and sends the
 * values to the remote tester. Every parameter's ValueChanged event runs ValueChanged, which first
 * copies values to the linked channel and then recomputes visibility, so SetLinkedChannel must be
 * called before any value changes. GetAllSettings hands the parameters out, and Setup builds a
 * VFInfiniiSimOptions from them and passes it to the framework with a 1-based channel number.
 */
using TelbeRen.ValiFrame.Base;
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    public class InfiniiSimChannelSettings
    {

        private VFDvdFramework m_DvdFramework;
        /// <summary>
        /// Zero-based channel index; parameter names, the category and the number passed to the
        /// framework all add 1 to it.
        /// </summary>
        private int m_ChannelNumber;

        /// <summary>
        /// Partner channel set by SetLinkedChannel. It must be set before any parameter changes,
        /// otherwise UpdateLinkedChannelValues throws.
        /// </summary>
        private InfiniiSimChannelSettings m_LinkedChannel;
        /// <summary>
        /// True only while the partner channel is writing into this object, so that this object's
        /// own change handlers do not write back and recurse.
        /// </summary>
        private bool m_SlaveMode;
        /// <summary>
        /// Left at the enum's default value; it is applied to parameters that do not fit the
        /// current state, while m_OnVisibility goes to those that do.
        /// </summary>
        private VFVisibilityE m_OffVisibility;
        private VFVisibilityE m_OnVisibility = VFVisibilityE.Editable;

        private VFEnum<StateE> m_State;
        private VFEnum<PortExtractionE> m_PortExtraction;
        private VFBoolean m_BandwidthLimitEnabled;
        private VFValue m_BandwidthLimit;
        private VFValue m_MaxTimeSpan;
        private VFString m_TransferFunctionFilePath;
        private VFEnum<IVFInfiniiSimDelay> m_Delay;
        private VFInteger m_ResponseCorrectionPercentage;

        public enum StateE : int
        {
            Off = 0,
            _2_Port,
            _4_Port,
            _4_Port_1_Channel,
        }
        public enum PortExtractionE : int
        {
            Common_Mode = 0,
            Differential,
            Ports_1_2,
            Ports_1_4,
            Ports_3_2,
            Ports_3_4,
        }

        public VFEnum<StateE> State { get { return m_State; } }
        public VFEnum<PortExtractionE> PortExtraction { get { return m_PortExtraction; } }
        public VFBoolean BandwidthLimitEnabled { get { return m_BandwidthLimitEnabled; } }
        public VFValue BandwidthLimit { get { return m_BandwidthLimit; } }
        public VFValue MaxTimeSpan { get { return m_MaxTimeSpan; } }
        public VFString TransferFunctionFilePath { get { return m_TransferFunctionFilePath; } }
        public VFEnum<IVFInfiniiSimDelay> Delay { get { return m_Delay; } }
        public VFInteger ResponseCorrectionPercentage { get { return m_ResponseCorrectionPercentage; } }

        public InfiniiSimChannelSettings(VFDvdFramework dvdFramework, int channelNumber)
        {
            m_DvdFramework = dvdFramework;
            m_ChannelNumber = channelNumber;
            // Channel index 0 shows as "InfiniiSim Channel 1", and all eight parameters share this
            // category.
            string instrumentCategory = "InfiniiSim Channel " + (channelNumber + 1);
            m_State = new VFEnum<StateE>("InfiniiSim Channel " + (channelNumber + 1) + " State", StateE.Off);
            m_State.Category = instrumentCategory;
            // State always uses m_OnVisibility and UpdateVisibility never changes it, so the
            // channel can always be switched on again.
            m_State.Visibility = m_OnVisibility;
            m_State.ValueChanged += ValueChanged;
            m_PortExtraction = new VFEnum<PortExtractionE>("InfiniiSim Channel " + (channelNumber + 1) + " Port Extraction", PortExtractionE.Differential);
            m_PortExtraction.Category = instrumentCategory;
            // The other parameters start with m_OffVisibility to match the default Off state,
            // because UpdateVisibility only runs after a value changes.
            m_PortExtraction.Visibility = m_OffVisibility;
            m_PortExtraction.ValueChanged += ValueChanged;
            List<PortExtractionE> portExtractionValues = new List<PortExtractionE>() { PortExtractionE.Common_Mode, PortExtractionE.Differential };
            // Channels 0 and 1 offer Ports_1_2 and Ports_3_2, higher channels offer Ports_3_4 and
            // Ports_1_4; both groups also offer Common_Mode and Differential.
            if (channelNumber<2)
            {
                portExtractionValues.Add(PortExtractionE.Ports_1_2);
                portExtractionValues.Add(PortExtractionE.Ports_3_2);
            }
            else
            {
                portExtractionValues.Add(PortExtractionE.Ports_3_4);
                portExtractionValues.Add(PortExtractionE.Ports_1_4);
            }
            m_PortExtraction.SetVisibleEnumValues(portExtractionValues);
            m_BandwidthLimitEnabled = new VFBoolean("InfiniiSim Channel " + (channelNumber + 1) + " Bandwidth Limit Enabled", false);
            m_BandwidthLimitEnabled.Category = instrumentCategory;
            m_BandwidthLimitEnabled.Visibility = m_OffVisibility;
            m_BandwidthLimitEnabled.ValueChanged += ValueChanged;
            m_BandwidthLimit = new VFValue("InfiniiSim Channel " + (channelNumber + 1) + " Bandwidth Limit", 12e9, 36.623e6, 26.25e9, UnitType.Frequency);
            m_BandwidthLimit.Category = instrumentCategory;
            m_BandwidthLimit.Visibility = m_OffVisibility;
            m_BandwidthLimit.ValueChanged += ValueChanged;
            m_MaxTimeSpan = new VFValue("InfiniiSim Channel " + (channelNumber + 1) + " Max Time Span", 10e-9, 600e-12, 409.575e-9, UnitType.Time);
            m_MaxTimeSpan.Category = instrumentCategory;
            m_MaxTimeSpan.Visibility = m_OffVisibility;
            m_MaxTimeSpan.ValueChanged += ValueChanged;
            m_TransferFunctionFilePath = new VFString("InfiniiSim Channel " + (channelNumber + 1) + " Transfer Function File Path", @"C:\Filters\DoNothing.tf2");
            m_TransferFunctionFilePath.Category = instrumentCategory;
            m_TransferFunctionFilePath.Visibility = m_OffVisibility;
            m_TransferFunctionFilePath.ValueChanged += ValueChanged;
            m_Delay = new VFEnum<IVFInfiniiSimDelay>("InfiniiSim Channel " + (channelNumber + 1) + " Delay", IVFInfiniiSimDelay.IncludeFilterDelay);
            m_Delay.Category = instrumentCategory;
            m_Delay.Visibility = m_OffVisibility;
            m_Delay.ValueChanged += ValueChanged;
            m_ResponseCorrectionPercentage = new VFInteger("InfiniiSim Channel " + (channelNumber + 1) + " Response Correction Percentage", 100, 0, 100);
            m_ResponseCorrectionPercentage.Category = instrumentCategory;
            m_ResponseCorrectionPercentage.Visibility = m_OffVisibility;
            m_ResponseCorrectionPercentage.ValueChanged += ValueChanged;
        }

        public void SetLinkedChannel(InfiniiSimChannelSettings linkedChannel)
        {
            m_LinkedChannel = linkedChannel;
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            UpdateLinkedChannelValues();
            UpdateVisibility();
        }

        /// <summary>
        /// Pushes this channel's state, and in 4-port mode all values but PortExtraction, into the
        /// partner, so that a pair of channels in 4-port mode stays identical.
        /// </summary>
        private void UpdateLinkedChannelValues()
        {
            // Values written by the partner arrive here; returning stops them from being written
            // back, which would recurse between the two channels.
            if (m_SlaveMode)
            {
                return;
            }

            if (m_LinkedChannel == null)
            {
                throw new System.ApplicationException("Inconsistent internal state: No linked channel found for InfiniiSimChannelSettings object.");
            }

            // Mirroring runs only when either side is _4_Port. Example: with both at _2_Port this
            // returns. Switching channel 1 to _4_Port passes and sets the partner to _4_Port.
            // Switching channel 1 back to Off still passes, because the partner is _4_Port, so the
            // partner goes Off too.
            if (State.Value!=StateE._4_Port && m_LinkedChannel.State.Value!=StateE._4_Port)
            {
                return;
            }

            // Slave mode is set before the writes because each write can raise the partner's
            // ValueChanged. The partner then still updates its own visibility but skips mirroring.
            m_LinkedChannel.m_SlaveMode = true;
            m_LinkedChannel.State.Value = State.Value;
            // The remaining values are copied only while this channel is _4_Port, so leaving
            // 4-port mode copies just the state.
            if (State.Value==StateE._4_Port)
            {
                m_LinkedChannel.BandwidthLimitEnabled.Value = BandwidthLimitEnabled.Value;
                m_LinkedChannel.BandwidthLimit.Value = BandwidthLimit.Value;
                m_LinkedChannel.MaxTimeSpan.Value = MaxTimeSpan.Value;
                m_LinkedChannel.TransferFunctionFilePath.Value = TransferFunctionFilePath.Value;
                m_LinkedChannel.Delay.Value = Delay.Value;
                m_LinkedChannel.ResponseCorrectionPercentage.Value = ResponseCorrectionPercentage.Value;
            }
            m_LinkedChannel.m_SlaveMode = false;
        }

        private void UpdateVisibility()
        {
            // Off hides every parameter except State.
            if (m_State.Value == StateE.Off)
            {
                m_PortExtraction.Visibility = m_OffVisibility;
                m_BandwidthLimitEnabled.Visibility = m_OffVisibility;
                m_BandwidthLimit.Visibility = m_OffVisibility;
                m_MaxTimeSpan.Visibility = m_OffVisibility;
                m_TransferFunctionFilePath.Visibility = m_OffVisibility;
                m_Delay.Visibility = m_OffVisibility;
                m_ResponseCorrectionPercentage.Visibility = m_OffVisibility;
                return;
            }
            // Port extraction applies only when one channel uses all four ports.
            if (m_State.Value == StateE._4_Port_1_Channel)
            {
                m_PortExtraction.Visibility = m_OnVisibility;
            }
            else
            {
                m_PortExtraction.Visibility = m_OffVisibility;
            }
            m_BandwidthLimitEnabled.Visibility = m_OnVisibility;
            // The limit value is shown only while its enable flag is true.
            if (m_BandwidthLimitEnabled.Value)
            { 
                m_BandwidthLimit.Visibility = m_OnVisibility;
            }
            else
            {
                m_BandwidthLimit.Visibility = m_OffVisibility;
            }
            m_MaxTimeSpan.Visibility = m_OnVisibility;
            m_TransferFunctionFilePath.Visibility = m_OnVisibility;
            m_Delay.Visibility = m_OnVisibility;
            m_ResponseCorrectionPercentage.Visibility = m_OnVisibility;
        }

        public IEnumerable<IVFParameter> GetAllSettings()
        {
            // A new list is built on each call, with the eight parameters always in this order.
            return new List<IVFParameter> { State, PortExtraction, BandwidthLimitEnabled, BandwidthLimit, MaxTimeSpan, TransferFunctionFilePath, Delay, ResponseCorrectionPercentage };
        }

        public void Setup()
        {
            // Without a framework or an available remote tester, this returns silently and sends
            // nothing.
            if (m_DvdFramework==null || !m_DvdFramework.IsRemoteTesterAvailable)
            {
                return;
            }

            VFInfiniiSimOptions iso = new VFInfiniiSimOptions();
            // This is a numeric cast. StateE and InfiniiSimState list the same four states in the
            // same order, so _4_Port_1_Channel (3) becomes FourPortOneChannel.
            iso.State = (VFInfiniiSimOptions.InfiniiSimState)State.Value;
            if (State.Value==StateE._4_Port_1_Channel)
            {
                // The cast relies on PortExtractionE matching InfiniiSimPortExtraction member for
                // member, so Ports_1_4 (3) maps to Ports14. In other states PortExtraction keeps
                // its default, CommonMode.
                iso.PortExtraction = (VFInfiniiSimOptions.InfiniiSimPortExtraction)PortExtraction.Value;
            }
            iso.BandwidthLimitEnabled = BandwidthLimitEnabled.Value;
            if (BandwidthLimitEnabled.Value)
            {
                // When the limit is disabled, Bandwidth stays at its default of 0.
                iso.Bandwidth = BandwidthLimit.Value;
            }
            iso.Span = MaxTimeSpan.Value;
            iso.TransferFunction = TransferFunctionFilePath.Value;
            iso.Delay = Delay.Value;
            iso.ResponseCorrection = ResponseCorrectionPercentage.Value;
            // The framework takes 1-based channel numbers, so channel index 0 is sent as 1.
            m_DvdFramework.SetInfiniiSimSettings(m_ChannelNumber+1, iso);
        }
    }
}
