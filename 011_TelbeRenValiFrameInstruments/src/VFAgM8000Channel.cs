/*
 * Represents one channel or channel group of an M8000 instrument, addressed by an identifier
 * string that is quoted into each command sent through the inherited QueryInt, QueryBool and
 * SendCommand helpers. Each query first checks Connected and, when disconnected, returns a fixed
 * default without contacting the instrument: false for status flags and 1 for the sequence block
 * number. Connect and Disconnect do nothing here, and Connect is virtual so a subclass can
 * override it.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8000Channel : VFVisaInstrumentChannel
    {
        private string m_Identifier;
        private bool m_IsGroup;

        /// <summary>
        /// The identifier is stored as given and placed between single quotes in every command;
        /// isGroup is only exposed through IsGroup and is not used by any command here.
        /// </summary>
        public VFAgM8000Channel(VFAgM8000 parent, string identifier, bool isGroup = false) :
            base(parent, -1)
        {
            m_Identifier = identifier;
            m_IsGroup = isGroup;
        }

        public virtual void Connect()
        {
        }

        public override void Disconnect()
        {
        }

        public VFAgM8000 Parent
        {
            // Casts the base-class parent back to VFAgM8000; the cast throws InvalidCastException
            // if m_Parent holds another type.
            get { return ((VFAgM8000) m_Parent); }
        }

        public string Identifier
        {
            get { return m_Identifier; }
        }

        public bool IsGroup
        {
            get { return m_IsGroup; } 
        }

        public int GetCurrentSequenceBlockNumber()
        {
            // A disconnected channel reports block 1, so callers cannot tell it apart from a
            // channel that is really at block 1.
            if (!Connected)
            {
                return 1;
            }
            // For example, an identifier of M1.DataOut1 produces the query :DATA:SEQ:BLOC:IDEN?
            // 'M1.DataOut1'.
            return QueryInt("Current Sequence Block Number", string.Format(":DATA:SEQ:BLOC:IDEN? '{0}'", Identifier));
        }

        public void RestartSequence()
        {
            // Unlike the queries in this class, this method has no Connected guard.
            SendCommand(string.Format(":DATA:SEQ:REST:IDEN '{0}'", Identifier));
        }

        public bool IsClockLoss()
        {
            // A disconnected channel reports no clock loss, and the status queries below use the
            // same default of false.
            if (!Connected)
            {
                return false;
            }
            return QueryBool("Clock Loss Indicator", string.Format(":STAT:INST:CLOS? '{0}'", Identifier));
        }

        public bool IsDataLoss()
        {
            if (!Connected)
            {
                return false;
            }
            return QueryBool("Data Loss Indicator", string.Format(":STAT:INST:DLOS? '{0}'", Identifier));
        }

        public bool IsSyncLoss()
        {
            if (!Connected)
            {
                return false;
            }
            QueryBool("Sync Loss Indicator", string.Format(":STAT:INST:SLOS? '{0}'", Identifier));
            return QueryBool("Sync Loss Indicator", string.Format(":STAT:INST:SLOS? '{0}'", Identifier));
        }

        public bool IsSymbolAlignmentLoss()
        {
            if (!Connected)
            {
                return false;
            }
            return QueryBool("Symbol Alignment Loss Indicator", string.Format(":STAT:INST:SAL? '{0}'", Identifier));
        }

        public bool IsError()
        {
            if (!Connected)
            {
                return false;
            }
            return QueryBool("Error Indicator", string.Format(":STAT:INST:ERR? '{0}'", Identifier));
        }

        public bool IsOverload()
        {
            if (!Connected)
            {
                return false;
            }
            return QueryBool("Indicates and Overload Condition", string.Format(":STAT:INST:OVER? '{0}'", Identifier));
        }

        public bool IsCDRUnlocked()
        {
            if (!Connected)
            {
                return false;
            }
            // The result answers the unlock query, so true means the clock data recovery is not
            // locked.
            return QueryBool("CDR Lock State", string.Format(":STAT:INST:CDR:UNLOC? '{0}'", Identifier));
        }

        public bool IsInputRunning()
        {
            if (!Connected)
            {
                return false;
            }
            // Here true is the running state, yet a disconnected channel still reports false, the
            // same as a stopped input.
            return QueryBool("Indicates input running", string.Format(":STAT:INST:RUN? '{0}'", Identifier));
        }
    }
}
