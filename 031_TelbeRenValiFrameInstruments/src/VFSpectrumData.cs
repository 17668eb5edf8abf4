using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Container for data points for spectrum plots
    /// </summary>
    public class VFSpectrumData : VFObjectList
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public VFSpectrumData(string name)
            : base(name)
        {
            // Registering the members in the list lets the list operations cover all of them. The
            // field initializers have already run before this constructor body, so none of them is
            // null.
            Add(m_expectedSignal);
            Add(m_startFrequency);
            Add(m_deltaFrequency);
            Add(m_minPower);
            Add(m_maxPower);
            Add(m_data);
        }

        #region Data headers

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFSignal m_expectedSignal = new VFSignal("Expected Signal");
        /// <summary>
        /// The signal expected to be plotted
        /// </summary>
        public VFSignal ExpectedSignal
        {
            get
            {
                return m_expectedSignal;
            }
            set
            {
                // The signal's contents are copied and its name is reset, so the header name stays
                // fixed whatever object is assigned.
                value.CopyTo(m_expectedSignal);
                m_expectedSignal.Name = "Expected Signal";
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_startFrequency = new VFValue("Start Frequency", 0, UnitType.Frequency);
        /// <summary>
        /// Start frequency in Hz
        /// </summary>
        public VFValue StartFrequency
        {
            get
            {
                return m_startFrequency;
            }
            set
            {
                // Only the value is copied. The unit stays Hertz, and the caller's object is not
                // kept.
                m_startFrequency.Value = value.Value;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_deltaFrequency = new VFValue("Delta Frequency", 1, UnitType.Frequency);
        /// <summary>
        /// Delta frequency in Hz
        /// </summary>
        public VFValue DeltaFrequency
        {
            get
            {
                return m_deltaFrequency;
            }
            set
            {
                m_deltaFrequency.Value = value.Value;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minPower = new VFValue("Min Power", -200, UnitType.Power);
        /// <summary>
        /// Minimum power in V^2 or dB
        /// </summary>
        public VFValue MinPower
        {
            get
            {
                return m_minPower;
            }
            set
            {
                // The unit is copied along with the value, because power can be in V^2 or dB.
                m_minPower.Value = value.Value;
                m_minPower.Unit = value.Unit;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxPower = new VFValue("Max Power", 100, UnitType.Power);
        /// <summary>
        /// Maximum power in V^2 or dB
        /// </summary>
        public VFValue MaxPower
        {
            get
            {
                return m_maxPower;
            }
            set
            {
                m_maxPower.Value = value.Value;
                m_maxPower.Unit = value.Unit;
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Internal variable
        /// </summary>
        private VFNumberArray1D m_data = new VFNumberArray1D("Data");
        /// <summary>
        /// List of power points with the power at
        /// Start Frequency as the first item and the 
        /// power at Start Frequency + Delta as the second etc.
        /// </summary>
        public VFNumberArray1D Data
        {
            get
            {
                return m_data;
            }
        }

        #endregion

        /// <summary>
        /// Add a power point to the tail of the list 
        /// </summary>
        /// <param name="point">The power point with power unit V^2 or dB</param>
        /// <returns></returns>
        public bool AddTail(VFValue point)
        {
            // Check the unit
            if (!CheckUnit(point.Unit)) return false;
            // Points go into Data without their unit. The unit is only checked against
            // ExpectedSignal.AveragePower.Unit.
            Data.Add(point.Value);
            return true;
        }

        /// <summary>
        /// Add a power point to the head of the list
        /// </summary>
        /// <param name="point">The power point with power unit V^2 or dB</param>
        /// <returns></returns>
        public bool AddHead(VFValue point)
        {
            // Check the unit
            if (!CheckUnit(point.Unit)) return false;
            // Adding a point at the head moves the start one step lower, so each later point keeps
            // its frequency. For example, start 100 Hz with delta 10 Hz becomes 90 Hz.
            Data.Insert(0, point.Value);
            StartFrequency.Value = StartFrequency.Value - DeltaFrequency.Value;
            return true;
        }

        /// <summary>
        /// Remove the last power point in the list
        /// </summary>
        /// <returns></returns>
        public bool RemoveTail()
        {
            // No check is made for an empty list, so calling this on empty Data relies on what
            // RemoveAt does with index -1.
            Data.RemoveAt(Data.Count - 1);
            return true;
        }

        /// <summary>
        /// Remove the first power point in the list
        /// </summary>
        /// <returns></returns>
        public bool RemoveHead()
        {
            Data.RemoveAt(0);
            // The new first point lies one delta higher, so the start moves up to keep the
            // frequencies correct.
            StartFrequency.Value = StartFrequency.Value + DeltaFrequency.Value;
            return true;
        }

        /// <summary>
        /// Checks the unit and adds warnings if different from 
        /// the expected ones
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        private bool CheckUnit(UnitType unit)
        {
            // A point is rejected and logged unless its unit matches the expected signal's average
            // power unit exactly.
            if (unit != ExpectedSignal.AveragePower.Unit)
            {
                Log(VFLogSeverityTypeE.Critical, "Unit mismatch: Found {0} but expected ({1})", VFValue.UnitText(unit), VFValue.UnitText(ExpectedSignal.AveragePower.Unit));
                return false;
            }
            return true;
        }

    }

}
