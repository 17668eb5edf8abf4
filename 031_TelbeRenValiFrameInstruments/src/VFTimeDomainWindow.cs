/*
 * Keeps the visible time span and level span of a time-domain display as four VFValue properties.
 * They are built from the caller's values and listed in start, end, min, max order.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Visible part of a time-domain display: a time span and a level span.
    /// </summary>
    public class VFTimeDomainWindow : VFPropertyOwner
    {
        private VFValue m_startTime;
        private VFValue m_endTime;
        private VFValue m_minLevel;
        private VFValue m_maxLevel;

        public VFTimeDomainWindow(string name, VFValue startTime, VFValue endTime, VFValue minLevel, VFValue maxLevel)
            : base(name)
        {
            // Each argument is copied and renamed, as in VFFrequencyDomainWindow.
            m_startTime = new VFValue(startTime);
            // Renaming fixes the label each property carries whatever the argument was called, so
            // windows built from differently named values list alike.
            m_startTime.Name = "Start Time";

            m_endTime = new VFValue(endTime);
            m_endTime.Name = "End Time";

            m_minLevel = new VFValue(minLevel);
            m_minLevel.Name = "Min Level";

            m_maxLevel = new VFValue(maxLevel);
            m_maxLevel.Name = "Max Level";

            Properties.Add(m_startTime);
            Properties.Add(m_endTime);
            Properties.Add(m_minLevel);
            Properties.Add(m_maxLevel);
        }

        /// <summary>
        /// Each getter returns the stored object itself, not a copy, so changing its Value changes
        /// this window.
        /// </summary>
        public VFValue StartTime
        {
            get { return m_startTime; }
        }

        public VFValue EndTime
        {
            get { return m_endTime; }
        }

        public VFValue MinLevel
        {
            get { return m_minLevel; }
        }

        public VFValue MaxLevel
        {
            get { return m_maxLevel; }
        }
    }
}
