/*
 * Holds the settings and results of NRZ eye-pattern measurements. For each of crossing point, eye
 * width, eye height and duty cycle distortion, a VFBoolean flag says whether to measure it and a
 * VFMeasurementResult holds its value and unit. The constructor registers the four results through
 * the inherited Add and the four flags in Properties. Result setters never replace the stored
 * object: they log a warning on a unit mismatch, then call CopyTo on the incoming value with the
 * existing instance as target.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFNRZEyePatternParameters : VFWaveFormParameters
    {
        #region Crossing Point
        /// <summary>
        /// Defaults to false, so no crossing point measurement is requested until a caller sets
        /// MeasCrossingPoint.
        /// </summary>
        private VFBoolean m_measCrossingPoint = new VFBoolean("Measure Crossing Point", false);
        public bool MeasCrossingPoint
        {
            get { return m_measCrossingPoint.Value; }
            set { m_measCrossingPoint.Value = value; }
        }

        /// <summary>
        /// Starts with both numeric arguments at 0.0 and unit Percentage, the unit the setter below
        /// checks incoming values against.
        /// </summary>
        private VFMeasurementResult m_crossingPoint = new VFMeasurementResult("Crossing Point", 0.0d, 0.0d, UnitType.Percentage);
        public VFMeasurementResult CrossingPoint
        {
            get { return m_crossingPoint; }
            set
            {
                // A mismatched unit is only logged as a warning, not rejected, so the copy below
                // still runs.
                if (value.Unit != UnitType.Percentage)
                    Log(Log2.VFLogSeverityTypeE.Warning, "Unit of crossing point must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                // The field is never reassigned, so the object returned earlier by the getter and
                // the one registered through Add stay the same instance.
                value.CopyTo(m_crossingPoint);
            }
        }
        #endregion

        #region Eye Width
        private VFBoolean m_measEyeWidth = new VFBoolean("Measure Eye Width", false);
        public bool MeasEyeWidth
        {
            get { return m_measEyeWidth.Value; }
            set { m_measEyeWidth.Value = value; }
        }

        /// <summary>
        /// Created with unit Time, the same unit the setter checks for.
        /// </summary>
        private VFMeasurementResult m_eyeWidth = new VFMeasurementResult("Eye Width", 0.0d, 0.0d, UnitType.Time);
        public VFMeasurementResult EyeWidth
        {
            get { return m_eyeWidth; }
            set
            {
                if (value.Unit != UnitType.Time)
                    Log(Log2.VFLogSeverityTypeE.Warning, "Unit of eye width must be \"Time\" and not \"{0}\"", value.Unit.ToString());
                value.CopyTo(m_eyeWidth);
            }
        }
        #endregion

        #region Eye Height
        private VFBoolean m_measEyeHeight = new VFBoolean("Measure Eye Height", false);
        public bool MeasEyeHeight
        {
            get { return m_measEyeHeight.Value; }
            set { m_measEyeHeight.Value = value; }
        }

        private VFMeasurementResult m_eyeHeight = new VFMeasurementResult("Eye Height", 0.0d, 0.0d, UnitType.Voltage);
        public VFMeasurementResult EyeHeight
        {
            get { return m_eyeHeight; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                    Log(Log2.VFLogSeverityTypeE.Warning, "Unit of eye height must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                value.CopyTo(m_eyeHeight);
            }
        }
        #endregion

        #region Duty Cycle Distortion
        private VFBoolean m_measDutyCycleDistortion = new VFBoolean("Measure Duty Cycle Distortion", false);
        public bool MeasDutyCycleDistortion
        {
            get { return m_measDutyCycleDistortion.Value; }
            set { m_measDutyCycleDistortion.Value = value; }
        }
        private VFMeasurementResult m_dutyCycleDistortion = new VFMeasurementResult("Duty Cycle Distortion", 0.0d, 0.0d, UnitType.Percentage);
        public VFMeasurementResult DutyCycleDistortion
        {
            get { return m_dutyCycleDistortion; }
            set
            {
                if (value.Unit != UnitType.Percentage)
                    Log(Log2.VFLogSeverityTypeE.Warning, "Unit of duty cycle distortion must be \"Percentage\" and not \"{0}\"", value.Unit.ToString());
                value.CopyTo(m_dutyCycleDistortion);
            }
        }
        #endregion

        /// <summary>
        /// Results are registered through Add and flags through Properties, both in the order
        /// crossing point, eye width, eye height, duty cycle distortion. A derived constructor such
        /// as the RZ one runs after this and appends its own entries after these.
        /// </summary>
        public VFNRZEyePatternParameters(string name)
            : base(name)
        {
            // Add receives the result objects themselves, so later CopyTo calls in the setters
            // change what was registered here.
            Add(m_crossingPoint);
            Add(m_eyeWidth);
            Add(m_eyeHeight);
            Add(m_dutyCycleDistortion);

            Properties.Add(m_measCrossingPoint);
            Properties.Add(m_measEyeWidth);
            Properties.Add(m_measEyeHeight);
            Properties.Add(m_measDutyCycleDistortion);
        }
    }
}
