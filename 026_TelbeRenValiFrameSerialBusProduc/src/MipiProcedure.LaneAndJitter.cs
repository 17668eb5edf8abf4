using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public partial class MipiProcedure
    {
        // Calibrations set it: their name shows the calibration date and they keep all lanes.
        protected bool m_AppendDateToName = false;

        protected VFEnum<MipiChannelE> TestedChannel
        {
            get { return m_TestedChannel; }
        }

        protected MipiParBERTConfigE ParBertConfiguration
        {
            get { return m_ParBertConfiguration; }
        }

        /// <summary>
        /// Sets the editor up for one data lane when the product is configured for a single lane.
        /// </summary>
        protected void ReconfigureToSingleLane()
        {
            m_DPhyEditor.Disconnect();
            m_DPhyEditor.SetNumberOfChannels(1);
            m_DPhyEditor.Connect();
        }

        protected void SetClockJitter(double amplitude, double frequency)
        {
            SetJitter("Clock", amplitude, frequency);
        }

        protected void SetDataJitter(double amplitude, double frequency)
        {
            SetJitter(ChannelName.StartsWith("Clock") ? "Data0" : ChannelName, amplitude, frequency);
        }

        private void SetJitter(string channel, double amplitude, double frequency)
        {
            m_DPhyEditor.SetSJChannel(channel);
            m_DPhyEditor.SetSJ(amplitude, frequency);
            m_DPhyEditor.EnableSJ(amplitude != 0.0);
        }
    }
}
