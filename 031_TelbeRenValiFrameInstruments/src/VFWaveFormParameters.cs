/*
 * Holds the settings and results for a set of waveform measurements. Each measured quantity has a
 * boolean flag that says whether to measure it, and one or two measurement results that carry a
 * value and a unit. The constructor registers every result through the owner's Add and every flag
 * through Properties.Add, so those objects stay the owner's contents for its lifetime. Result
 * setters never swap the stored object: they check the incoming unit, log a critical message on a
 * mismatch, and then copy the incoming result into the registered instance. The rms noise setters
 * check against the amplitude's current unit, so Amplitude should be assigned before RmsNoise or
 * RmsNoise2.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using TelbeRen.ValiFrame.Base;
    using TelbeRen.ValiFrame.Log2;

    /// <summary>
    /// Holds sixteen flags and twenty-three results. Seven quantities (overshoot, preshoot,
    /// ringing, rms jitter, peak-peak jitter, rms noise and droop) have a second result but share
    /// the one flag of the first.
    /// </summary>
    public class VFWaveFormParameters : VFPropertyOwner
    {
        /// <summary>
        /// Every flag starts false, so a new instance requests no measurement until a caller sets
        /// the matching Meas property.
        /// </summary>
        private VFBoolean m_measPeriod = new VFBoolean("Measure Period", false);
        /// <summary>
        /// The unit given here is the unit the Period setter expects from every later assignment,
        /// since the setter checks for Time.
        /// </summary>
        private VFMeasurementResult m_period = new VFMeasurementResult("Period", 1.0, 0, UnitType.Time);
        private VFBoolean m_measWidth = new VFBoolean("Measure Width", false);
        private VFMeasurementResult m_width = new VFMeasurementResult("Width", 0.5, 0, UnitType.Time);
        private VFBoolean m_measAmplitude = new VFBoolean("Measure Amplitude", false);
        private VFMeasurementResult m_amplitude = new VFMeasurementResult("Amplitude", 1.0, 0, UnitType.Voltage);
        private VFBoolean m_measOffset = new VFBoolean("Measure Offset", false);
        private VFMeasurementResult m_offset = new VFMeasurementResult("Offset", 0.0, 0, UnitType.Voltage);
        private VFBoolean m_measAveragePower = new VFBoolean("Measure Average Power", false);
        /// <summary>
        /// Starts in Power, one of the two units the AveragePower setter accepts, so the initial
        /// state matches its own check.
        /// </summary>
        private VFMeasurementResult m_averagePower = new VFMeasurementResult("Average Power", 1.0, 0, UnitType.Power);
        private VFBoolean m_measExtinctionRatio = new VFBoolean("Measure Extinction Ratio", false);
        private VFMeasurementResult m_extinctionRatio = new VFMeasurementResult("Extinction Ratio", 10.0, 0, UnitType.Ratio);
        private VFBoolean m_measSignalToNoiseRatio = new VFBoolean("Measure Signal To Noise Ratio", false);
        private VFMeasurementResult m_signalToNoiseRatio = new VFMeasurementResult("Signal To Noise Ratio", 10.0, 0, UnitType.Ratio);
        private VFBoolean  m_measRisingTransitionTime = new VFBoolean ("Measure Rising Transition Time", false);
        private VFMeasurementResult  m_risingTransitionTime = new VFMeasurementResult ("Rising Transition Time", 0.0, 0, UnitType.Time);
        private VFBoolean  m_measFallingTransitionTime = new VFBoolean ("Measure Falling Transition Time", false);
        private VFMeasurementResult  m_fallingTransitionTime = new VFMeasurementResult ("Falling Transition Time", 0.0, 0, UnitType.Time);
        private VFBoolean m_measOverShoot = new VFBoolean("Measure Overshoot", false);
        private VFMeasurementResult m_overShoot = new VFMeasurementResult("Overshoot", 0.0, 0, UnitType.Percentage);
        /// <summary>
        /// There is no flag for this second result. MeasOverShoot is the only overshoot flag, and
        /// it is shared with m_overShoot.
        /// </summary>
        private VFMeasurementResult m_overShoot2 = new VFMeasurementResult("Overshoot 2", 0.0, 0, UnitType.Percentage);
        private VFBoolean m_measPreShoot = new VFBoolean("Measure Preshoot", false);
        private VFMeasurementResult m_preShoot = new VFMeasurementResult("Preshoot", 0.0, 0, UnitType.Percentage);
        private VFMeasurementResult m_preShoot2 = new VFMeasurementResult("Preshoot 2", 0.0, 0, UnitType.Percentage);
        private VFBoolean  m_measRinging = new VFBoolean ("Measure Ringing", false);
        private VFMeasurementResult  m_ringing = new VFMeasurementResult ("Ringing", 0.0, 0, UnitType.Percentage);
        private VFMeasurementResult  m_ringing2 = new VFMeasurementResult ("Ringing 2", 0.0, 0, UnitType.Percentage);
        private VFBoolean m_measRmsJitter = new VFBoolean("Measure RMS Jitter", false);
        private VFMeasurementResult m_rmsJitter = new VFMeasurementResult("RMS Jitter", 0.0, 0, UnitType.Time);
        private VFMeasurementResult m_rmsJitter2 = new VFMeasurementResult("RMS Jitter 2", 0.0, 0, UnitType.Time);
        private VFBoolean m_measPeakPeakJitter = new VFBoolean("Measure Peak Peak Jitter", false);
        private VFMeasurementResult m_peakPeakJitter = new VFMeasurementResult("Peak Peak Jitter", 0.0, 0, UnitType.Time);
        private VFMeasurementResult m_peakPeakJitter2 = new VFMeasurementResult("Peak Peak Jitter 2", 0.0, 0, UnitType.Time);
        private VFBoolean  m_measRmsNoise = new VFBoolean ("Measure RMS Noise", false);
        /// <summary>
        /// Starts in Voltage, the same unit m_amplitude starts in. A voltage noise value therefore
        /// passes the RmsNoise check until Amplitude is given a different unit.
        /// </summary>
        private VFMeasurementResult  m_rmsNoise = new VFMeasurementResult ("RMS Noise", 0.0, 0, UnitType.Voltage);
        private VFMeasurementResult  m_rmsNoise2 = new VFMeasurementResult ("RMS Noise 2", 0.0, 0, UnitType.Voltage);
        private VFBoolean  m_measDroop = new VFBoolean ("Measure Droop", false);
        private VFMeasurementResult  m_droop = new VFMeasurementResult ("Droop", 0.0, 0, UnitType.Percentage);
        private VFMeasurementResult  m_droop2 = new VFMeasurementResult ("Droop 2", 0.0, 0, UnitType.Percentage);

        /// <summary>
        /// Field initializers run before this body, so every Add call below receives an already
        /// constructed, non-null object. The name is passed straight to the base owner.
        /// </summary>
        public VFWaveFormParameters(string name)
            : base(name)
        {
            // Results are registered through the owner's Add, while flags go through
            // Properties.Add further down. Adding a new measurement needs a field plus a call in
            // the matching group, or the object never becomes part of the owner.
            Add(m_period);
            Add(m_width);
            Add(m_amplitude);
            Add(m_offset);
            Add(m_averagePower);
            Add(m_extinctionRatio);
            Add(m_signalToNoiseRatio);
            Add(m_risingTransitionTime);
            Add(m_fallingTransitionTime);
            Add(m_overShoot);
            Add(m_overShoot2);
            Add(m_preShoot);
            Add(m_preShoot2);
            Add(m_ringing);
            Add(m_ringing2);
            Add(m_rmsJitter);
            Add(m_rmsJitter2);
            Add(m_peakPeakJitter);
            Add(m_peakPeakJitter2);
            Add(m_rmsNoise);
            Add(m_rmsNoise2);
            Add(m_droop);
            Add(m_droop2);
            // Only the sixteen flags are added here. The second results such as m_overShoot2 have
            // no flag of their own to register.
            Properties.Add(m_measPeriod);
            Properties.Add(m_measWidth);
            Properties.Add(m_measAmplitude);
            Properties.Add(m_measOffset);
            Properties.Add(m_measAveragePower);
            Properties.Add(m_measExtinctionRatio);
            Properties.Add(m_measSignalToNoiseRatio);
            Properties.Add(m_measRisingTransitionTime);
            Properties.Add(m_measFallingTransitionTime);
            Properties.Add(m_measOverShoot);
            Properties.Add(m_measPreShoot);
            Properties.Add(m_measRinging);
            Properties.Add(m_measRmsJitter);
            Properties.Add(m_measPeakPeakJitter);
            Properties.Add(m_measRmsNoise);
            Properties.Add(m_measDroop);
        }

        /// <summary>
        /// Reads and writes go through to the VFBoolean's Value, so this property and the flag
        /// object held in Properties never disagree. Every Meas property below follows the same
        /// pass-through pattern.
        /// </summary>
        public bool MeasPeriod
        {
            get { return m_measPeriod.Value; }
            set { m_measPeriod.Value = value; }
        }

        /// <summary>
        /// The getter returns the registered instance itself, so a caller that changes it changes
        /// what the owner holds. The setter never replaces the reference.
        /// </summary>
        public VFMeasurementResult Period
        {
            get { return m_period; }
            set
            {
                // A wrong unit only produces a critical log entry; nothing is thrown and the copy
                // below still runs. For example, assigning a result whose unit is Voltage logs
                // "Unit of period must be "Time" and not "Voltage"", and m_period then holds that
                // Voltage result's contents.
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of period must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                // Copies into the existing object instead of assigning the field, so the object
                // added in the constructor stays the one the owner holds after any number of sets.
                value.CopyTo(m_period);
            }
        }

        public bool MeasWidth
        {
            get { return m_measWidth.Value; }
            set { m_measWidth.Value = value; }
        }

        public VFMeasurementResult Width
        {
            get { return m_width; }
            set
            {
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of width must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                // As with Period, a mismatched unit is logged and the incoming result is still
                // copied into m_width.
                value.CopyTo(m_width);
            }
        }

        public bool MeasAmplitude
        {
            get { return m_measAmplitude.Value; }
            set { m_measAmplitude.Value = value; }
        }

        public VFMeasurementResult Amplitude
        {
            get { return m_amplitude; }
            set
            {
                // Amplitude accepts three units: Voltage, Power and LogPower. The unit copied in
                // here becomes the unit that RmsNoise and RmsNoise2 are later compared against.
                if ((value.Unit != UnitType.Voltage)
                    && (value.Unit != UnitType.Power)
                    && (value.Unit != UnitType.LogPower))
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of amplitude must be \"Voltage\", \"Power\", or \"LogPower\" and not \"{0}\"", value.Unit.ToString());
                }
                // After this copy, m_amplitude.Unit is what the RmsNoise setters read through the
                // Amplitude getter, so changing amplitude's unit changes what noise values are
                // accepted from then on.
                value.CopyTo(m_amplitude);
            }
        }

        public bool MeasOffset
        {
            get { return m_measOffset.Value; }
            set { m_measOffset.Value = value; }
        }

        public VFMeasurementResult Offset
        {
            get { return m_offset; }
            set
            {
                // Offset accepts the same three units as Amplitude but is checked on its own.
                // Nothing here ties offset's unit to amplitude's, so the two may differ without
                // any log entry.
                if ((value.Unit != UnitType.Voltage)
                    && (value.Unit != UnitType.Power)
                    && (value.Unit != UnitType.LogPower))
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of offset must be \"Voltage\", \"Power\", or \"LogPower\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_offset);
            }
        }

        public bool MeasAveragePower
        {
            get { return m_measAveragePower.Value; }
            set { m_measAveragePower.Value = value; }
        }

        public VFMeasurementResult AveragePower
        {
            get { return m_averagePower; }
            set
            {
                // Narrower than Amplitude: only Power or LogPower pass, so a Voltage result that
                // Amplitude would take is logged as critical here.
                if ((value.Unit != UnitType.Power)
                    && (value.Unit != UnitType.LogPower))
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of average power must be \"Power\" or \"LogPower\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_averagePower);
            }
        }

        public bool MeasExtinctionRatio
        {
            get { return m_measExtinctionRatio.Value; }
            set { m_measExtinctionRatio.Value = value; }
        }

        public VFMeasurementResult ExtinctionRatio
        {
            get { return m_extinctionRatio; }
            set
            {
                // Extinction ratio must be Ratio. Any other unit is logged and still copied.
                if (value.Unit != UnitType.Ratio)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of extinction ratio must be \"Ratio\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_extinctionRatio);
            }
        }

        public bool MeasSignalToNoiseRatio
        {
            get { return m_measSignalToNoiseRatio.Value; }
            set { m_measSignalToNoiseRatio.Value = value; }
        }
        
        public VFMeasurementResult SignalToNoiseRatio
        {
            get { return m_signalToNoiseRatio; }
            set
            {
                // Same Ratio rule as ExtinctionRatio, with its own message text so the log names
                // signal-to-noise ratio.
                if (value.Unit != UnitType.Ratio)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of signal-to-noise ratio must be \"Ratio\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_signalToNoiseRatio);
            }
        }


        public bool  MeasRisingTransitionTime
        {
            get { return m_measRisingTransitionTime.Value; }
            set { m_measRisingTransitionTime.Value = value; }
        }

        public VFMeasurementResult  RisingTransitionTime
        {
            get { return m_risingTransitionTime; }
            set
            {
                // Rising and falling transition times both require Time, like Period and Width,
                // and each has its own flag.
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of rising transition time must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_risingTransitionTime);
            }
        }


        public bool  MeasFallingTransitionTime
        {
            get { return m_measFallingTransitionTime.Value; }
            set { m_measFallingTransitionTime.Value = value; }
        }

        public VFMeasurementResult  FallingTransitionTime
        {
            get { return m_fallingTransitionTime; }
            set
            {
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of falling transition time must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_fallingTransitionTime);
            }
        }


        public bool MeasOverShoot
        {
            get { return m_measOverShoot.Value; }
            set { m_measOverShoot.Value = value; }
        }

        /// <summary>
        /// Overshoot and OverShoot2 log the same message text on a mismatch, so a log entry alone
        /// does not tell which of the two was assigned.
        /// </summary>
        public VFMeasurementResult OverShoot
        {
            get { return m_overShoot; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of overshoot must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_overShoot);
            }
        }

        /// <summary>
        /// Second overshoot result. It is registered and checked like the first, but it has no flag
        /// and is controlled only by MeasOverShoot.
        /// </summary>
        public VFMeasurementResult OverShoot2
        {
            get { return m_overShoot2; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of overshoot must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_overShoot2);
            }
        }

        public bool MeasPreShoot
        {
            get { return m_measPreShoot.Value; }
            set { m_measPreShoot.Value = value; }
        }

        public VFMeasurementResult PreShoot
        {
            get { return m_preShoot; }
            set
            {
                // Percentage is required for preshoot. PreShoot2 repeats the rule with identical
                // message text.
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of preshoot must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_preShoot);
            }
        }

        public VFMeasurementResult PreShoot2
        {
            get { return m_preShoot2; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of preshoot must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_preShoot2);
            }
        }


        public bool  MeasRinging
        {
            get { return m_measRinging.Value; }
            set { m_measRinging.Value = value; }
        }

        public VFMeasurementResult  Ringing
        {
            get { return m_ringing; }
            set
            {
                // Ringing and Ringing2 both require Percentage and share MeasRinging as their only
                // flag.
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of ringing must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_ringing);
            }
        }

        public VFMeasurementResult  Ringing2
        {
            get { return m_ringing2; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of ringing must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_ringing2);
            }
        }


        public bool MeasRmsJitter
        {
            get { return m_measRmsJitter.Value; }
            set { m_measRmsJitter.Value = value; }
        }

        public VFMeasurementResult RmsJitter
        {
            get { return m_rmsJitter; }
            set
            {
                // RMS jitter must be Time. RmsJitter2 applies the same rule and logs the same
                // wording.
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of rms jitter must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_rmsJitter);
            }
        }

        public VFMeasurementResult RmsJitter2
        {
            get { return m_rmsJitter2; }
            set
            {
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of rms jitter must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_rmsJitter2);
            }
        }

        public bool MeasPeakPeakJitter
        {
            get { return m_measPeakPeakJitter.Value; }
            set { m_measPeakPeakJitter.Value = value; }
        }

        public VFMeasurementResult PeakPeakJitter
        {
            get { return m_peakPeakJitter; }
            set
            {
                // Peak-peak jitter and its second result both require Time and share
                // MeasPeakPeakJitter.
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of peak-peak jitter must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_peakPeakJitter);
            }
        }

        public VFMeasurementResult PeakPeakJitter2
        {
            get { return m_peakPeakJitter2; }
            set
            {
                if (value.Unit != UnitType.Time)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of peak-peak jitter must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_peakPeakJitter2);
            }
        }

        public bool  MeasRmsNoise
        {
            get { return m_measRmsNoise.Value; }
            set { m_measRmsNoise.Value = value; }
        }

        /// <summary>
        /// The getter returns the live result. Unlike the other results, its accepted unit is not
        /// fixed but follows Amplitude.
        /// </summary>
        public VFMeasurementResult  RmsNoise
        {
            get { return m_rmsNoise; }
            set
            {
                // Compared with the unit the amplitude result holds at this moment, read through
                // the Amplitude getter. Example: after Amplitude is assigned a Power result,
                // assigning a Voltage result here logs "Unit of rms noise must be "Power" and not
                // "Voltage"", and the copy still runs. Changing Amplitude later does not recheck
                // noise values that are already stored.
                if (value.Unit != Amplitude.Unit)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of rms noise must be \"{0}\" and not \"{1}\"", Amplitude.Unit.ToString(), value.Unit.ToString());
                }
                value.CopyTo(m_rmsNoise);
            }
        }


        /// <summary>
        /// Follows the same amplitude-relative unit rule as RmsNoise, so both noise results are
        /// expected to share amplitude's unit.
        /// </summary>
        public VFMeasurementResult RmsNoise2
        {
            get { return m_rmsNoise2; }
            set
            {
                // Reads Amplitude.Unit again rather than m_rmsNoise's unit. If Amplitude changes
                // between the two noise assignments, the two results are checked against different
                // units.
                if (value.Unit != Amplitude.Unit)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of rms noise must be \"{0}\" and not \"{1}\"", Amplitude.Unit.ToString(), value.Unit.ToString());
                }
                value.CopyTo(m_rmsNoise2);
            }
        }

        /// <summary>
        /// This flag is the only droop flag; Droop2 has none of its own.
        /// </summary>
        public bool MeasDroop
        {
            get { return m_measDroop.Value; }
            set { m_measDroop.Value = value; }
        }

        public VFMeasurementResult Droop
        {
            get { return m_droop; }
            set
            {
                // Droop is a Percentage quantity, like overshoot, preshoot and ringing.
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of droop must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_droop);
            }
        }

        /// <summary>
        /// Last of the paired results. It follows the same check-log-copy pattern with a Percentage
        /// requirement and the same message text as Droop.
        /// </summary>
        public VFMeasurementResult Droop2
        {
            get { return m_droop2; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                {
                    Log(VFLogSeverityTypeE.Critical, "Unit of droop must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                }
                value.CopyTo(m_droop2);
            }
        }
    }
}
