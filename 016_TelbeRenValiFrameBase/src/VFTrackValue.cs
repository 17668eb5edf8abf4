/*
 * Maps a VFValue between its min and max limits onto integer trackbar positions starting at 0.
 * Each step is Resolution, either in value units or in decades of log10. TrackBarValue and
 * GetMaxTrack turn the value and the upper limit into positions, GetValueFromTrack turns a
 * position back into a value, and SetValueFromTrack writes that value into the wrapped VFValue.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// track values with two different trackbars: lin and log scaled
    /// </summary>
    public class VFTrackValue : VFObject
    {
        /// <summary>
        /// Min, Max and Val read and write this value's limits and value directly.
        /// </summary>
        private VFValue m_Value;
        public double Min
        {
            get { return m_Value.MinLimit; }
            set { m_Value.MinLimit = value; }
        }
        public double Max
        {
            get { return m_Value.MaxLimit; }
            set { m_Value.MaxLimit = value; }
        }

        public double Val
        {
            get { return m_Value.Value; }
            set { m_Value.Value = value; }
        }

        /// <summary>
        /// Step per trackbar position: value units on the linear scale, powers of ten on the log
        /// scale.
        /// </summary>
        public double Resolution;
        public bool LogScale;

        public VFTrackValue(VFValue v)
        {
            m_Value    = new VFValue(v);
            Resolution = 0.1;
            LogScale   = false;
        }

        public VFTrackValue()
        {
            m_Value = new VFValue(0, UnitType.NoUnit);
            Resolution = 0.1;
            LogScale = false;
        }


        public VFTrackValue(VFValue v, double min, double max, double resolution)
        {
            m_Value = new VFValue("Value", v.Value, min, max, v.Unit);
            Resolution = resolution;
            LogScale = false;
        }

        /// <summary>
        /// get value for track bar
        /// </summary>
        public int TrackBarValue
        {
            get
            {
                // Example: limits 1 and 1000, Resolution 0.1 and value 100 give (2 - 0) / 0.1 =
                // 20. A zero limit or zero Resolution returns a fixed position instead of taking
                // log10 of 0 or dividing by 0.
                if (LogScale)
                {
                    if (m_Value.MinLimit == 0)
                        return 1;
                    else if (m_Value.MaxLimit == 0)
                        return 0;
                    else if (Resolution == 0)
                        return 0;
                    else
                        return (int)Math.Round((Math.Log10(m_Value.Value) - Math.Log10(m_Value.MinLimit)) / Resolution);
                }
                else
                {
                    // Linear example: limits 0 and 10, Resolution 0.1 and value 2.5 give position
                    // 25.
                    if (m_Value.MaxLimit == m_Value.MinLimit)
                        return 0;
                    else if (Resolution == 0)
                        return 1;
                    else
                        return (int)Math.Round((m_Value.Value - m_Value.MinLimit) / Resolution);
                }
            }
        }

        /// <summary>
        /// get max track bar value
        /// </summary>
        public int GetMaxTrack()
        {
            if (LogScale)
                return (int)Math.Round((Math.Log10(m_Value.MaxLimit) - Math.Log10(m_Value.MinLimit)) / Resolution);
            else
                return (int)Math.Round((m_Value.MaxLimit - m_Value.MinLimit) / Resolution);
        }

        /// <summary>
        /// get min track bar value
        /// </summary>
        public int GetMinTrack()
        {
            return 0;
        }

        //get value from track bar
        public double GetValueFromTrack(int trackValue)
        {
            // The top position returns MaxLimit exactly because GetMaxTrack rounds: limits 1 and
            // 500 at 0.1 give 27, yet 10^2.7 is about 501.
            if (LogScale)
                if (trackValue == GetMaxTrack())
                    return (m_Value.MaxLimit);
                else
                    return Math.Pow(10, trackValue * Resolution) * m_Value.MinLimit;
            else
                return trackValue * Resolution + m_Value.MinLimit;
        }

        //set variable value from track bar value
        public void SetValueFromTrack(int trackValue)
        {
            m_Value.Value = GetValueFromTrack(trackValue);
        }

        public override string ToString()
        {
            return m_Value.ToFormattedNumberString();
        }
    }
}
