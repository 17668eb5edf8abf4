using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Base class for sweepers and syntezed generators.
    /// A sweeper has the ability to generator a pulse template
    /// which has a certain rise time and amplitude.
    /// </summary>
    public class VFSweeper : VFBaseInstrument, IVFClockSource, IVFFrequencyLimits, IVFPowerLimits
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VFSweeper()
            : base("Sweeper")
        {
            // Every sweeper starts in offline mode, so it can be used without hardware attached.
            m_instrumentType = InstrumentType.Sweeper;
            m_offline.Value = true;
        }

        /// <summary>
        /// Gets the instrument/plugin version
        /// </summary>
        /// <returns></returns>
        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_frequency = new VFValue("Frequency", 1, UnitType.Frequency);
        /// <summary>
        /// Set the center frequency of the sweeper in Hertz.
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public virtual bool SetFrequency(VFValue frequency)
        {
            // Values are rejected unless given in Hertz. Zero or negative values are also
            // rejected, which keeps 1/f finite and positive.
            if (frequency.Unit != m_frequency.Unit) return false;
            if (frequency.Value <= 0) return false;
            m_frequency.Value = frequency.Value;
            // Period is kept as the reciprocal, so the two stay consistent. For example, 1 MHz
            // gives 1 µs.
            m_period.Value = 1 / frequency.Value;
            return true;
        }

        /// <summary>
        /// Set center frequency
        /// </summary>
        public virtual VFValue Frequency
        {
            get
            {
                return m_frequency;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_period = new VFValue("Period", 1, UnitType.Time);
        /// <summary>
        /// Set the period of the oscillator in seconds.
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public virtual bool SetPeriod(VFValue period)
        {
            if (period.Unit != m_period.Unit) return false;
            if (period.Value <= 0) return false;
            m_period.Value = period.Value;
            // Frequency is updated as well, so Frequency and Period always describe the same
            // setting.
            m_frequency.Value = 1 / period.Value;
            return true;
        }

        /// <summary>
        /// Set period
        /// </summary>
        public virtual VFValue Period
        {
            get
            {
                return m_period;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_power = new VFValue("Power", 0, UnitType.Power);
        /// <summary>
        /// Sets the output power
        /// </summary>
        /// <param name="power"></param>
        /// <returns></returns>
        public virtual bool SetPower(VFValue power)
        {
            // Only the unit is checked; the value is not compared with MinPower or MaxPower.
            if (power.Unit != m_power.Unit) return false;
            m_power.Value = power.Value;
            return true;
        }

        /// <summary>
        /// Returns power
        /// </summary>
        public virtual VFValue Power
        {
            get
            {
                return m_power;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFBoolean m_powerOn = new VFBoolean("Power On", false);
        /// <summary>
        /// Check if power output is on. Is true when Start() has been executed and false when Stop() is executed.
        /// </summary>
        public virtual bool PowerOn
        {
            get
            {
                return m_powerOn.Value;
            }
        }

        /// <summary>
        /// Starts the output of the generator.
        /// </summary>
        /// <returns></returns>
        public virtual bool Start()
        {
            // The base class only records the state that PowerOn reports.
            m_powerOn.Value = true;
            return true;
        }

        /// <summary>
        /// Stop to output of the generator
        /// </summary>
        /// <returns></returns>
        public virtual bool Stop()
        {
            m_powerOn.Value = false;
            return true;
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minFrequency = new VFValue("Min Frequency", 0, UnitType.Frequency);
        /// <summary>
        /// Return the minimum frequency possible on the instrument
        /// </summary>
        public virtual VFValue MinFrequency
        {
            get
            {
                return m_minFrequency;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxFrequency = new VFValue("Max Frequency", 50000000000.0, UnitType.Frequency);
        /// <summary>
        /// Return the maximum frequency possible on the instrument
        /// </summary>
        public virtual VFValue MaxFrequency
        {
            get
            {
                return m_maxFrequency;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minPeriod = new VFValue("Min Period", 0, UnitType.Time);
        /// <summary>
        /// Return the minimum period possible on the instrument
        /// </summary>
        public virtual VFValue MinPeriod
        {
            get
            {
                // The 0.01 Hz floor keeps the result finite. The value is recomputed on each read
                // from the possibly overridden MaxFrequency.
                m_minPeriod.Value = 1 / Math.Max(MaxFrequency.Value, 0.01);
                return m_minPeriod;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxPeriod = new VFValue("Max Period", 1, UnitType.Time);
        /// <summary>
        /// Return the maximum period possible on the instrument
        /// </summary>
        public virtual VFValue MaxPeriod
        {
            get
            {
                // With MinFrequency at its default of 0, the floor gives a MaxPeriod of 100 s.
                m_maxPeriod.Value = 1 / Math.Max(MinFrequency.Value, 0.01);
                return m_maxPeriod;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minPower = new VFValue("Min Power", 0, UnitType.Power);
        /// <summary>
        /// Return the minimum power possible on the instrument
        /// </summary>
        public virtual VFValue MinPower
        {
            get
            {
                return m_minPower;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxPower = new VFValue("Max Power", 1, UnitType.Power);
        /// <summary>
        /// Return the maximum power possible on the instrument
        /// </summary>
        public virtual VFValue MaxPower
        {
            get
            {
                return m_maxPower;
            }
        }
    }

}
