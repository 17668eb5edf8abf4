/*
 * Represents one numbered channel of a VISA instrument that has no I/O of its own. Every send and
 * query is handed unchanged to the parent instrument. Connected and Model read the parent's
 * values, and Offline reads and writes the parent's flag. The channel number is only stored and
 * exposed, and no method here adds it to a command, so callers must write it into the command text
 * themselves.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// One channel of a VISA instrument. It talks through the parent's session and shares the
    /// parent's connection state, offline flag and model.
    /// </summary>
    public class VFVisaInstrumentChannel : VFBaseInstrument
    {
        #region Protected Data
        protected VFVisaInstrument m_Parent;
        protected int m_Channel;
        #endregion

        #region Constructor
        /// <summary>
        /// parent must not be null, because parent.Name is read for the base constructor before any
        /// field is set.
        /// </summary>
        public VFVisaInstrumentChannel(VFVisaInstrument parent, int channel)
            : base(parent.Name)
        {
            m_Parent = parent;
            m_Channel = channel;
        }
        #endregion

        #region Public Properties
        public VFVisaInstrument Parent
        {
            get { return m_Parent; }
        }

        public int Channel
        {
            get { return m_Channel; }
        }

        public override bool Connected
        {
            get { return m_Parent.Connected; }
        }

        public override bool Offline
        {
            get { return m_Parent.Offline; }
            // Writing through to the parent also changes Offline for every other channel that
            // reads the same parent.
            set { m_Parent.Offline = value; }
        }

        public override string Model
        {
            get { return m_Parent.Model; }
        }
        #endregion

        #region Parent I/O
        /// <summary>
        /// Nothing is prefixed or checked here, so the command reaches the parent exactly as
        /// passed.
        /// </summary>
        public void SendCommand(string command)
        {
            m_Parent.SendCommand(command);
        }

        public void SendBlock(string command, short[] data)
        {
            m_Parent.SendBlock(command, data);
        }

        public void SendBlock(string command, byte[] data)
        {
            m_Parent.SendBlock(command, data);
        }

        public string QueryString(string query)
        {
            return m_Parent.QueryString(query);
        }

        public double QueryDouble(string label, string query)
        {
            return m_Parent.QueryDouble(label, query);
        }

        public int QueryInt(string label, string query)
        {
            return m_Parent.QueryInt(label, query);
        }

        public bool QueryBool(string label, string query)
        {
            return m_Parent.QueryBool(label, query);
        }

        public byte[] QueryUInt8Array(string label, string query)
        {
            return m_Parent.QueryUInt8Array(label, query);
        }
        #endregion
    }
}
