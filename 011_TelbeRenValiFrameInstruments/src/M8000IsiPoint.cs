/*
 * Holds one immutable ISI point, a frequency in Hz and an insertion loss in dB; the constructor is
 * internal, so instances come from this assembly's channel classes and factory.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class M8000IsiPoint
    {
        private double m_Frequency;
        private double m_InsertionLoss;

        public double Frequency { get { return m_Frequency; } }
        public double InsertionLoss { get { return m_InsertionLoss; } }

        internal M8000IsiPoint(double frequency, double insertionLoss)
        {
            m_Frequency = frequency;
            m_InsertionLoss = insertionLoss;
        }

        #region Object overrides

        /// <summary>
        /// Compares both fields with exact double equality; GetHashCode XORs the same two fields,
        /// so equal points hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;

            var otherPoint = obj as M8000IsiPoint;

            if (otherPoint != null)
            {
                if (Frequency == otherPoint.Frequency && InsertionLoss == otherPoint.InsertionLoss)
                {
                    result = true;
                }
            }

            return result;
        }

        public override int GetHashCode()
        {
            return m_Frequency.GetHashCode() ^ m_InsertionLoss.GetHashCode();
        }

        public override string ToString()
        {
            // Shows the frequency in GHz, formatted with the current culture, unlike the channel's
            // invariant ToString.
            return String.Format("{0} GHz: {1} dB", m_Frequency / 1e9, m_InsertionLoss);
        }

        #endregion
    }
}
