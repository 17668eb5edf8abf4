/*
 * Extends the NRZ eye-pattern parameters with two RZ quantities, contrast ratio and opening
 * factor, each with a measure flag and a result in Ratio units. Their setters follow the base
 * pattern of logging a unit mismatch and then copying into the existing object. The base
 * constructor registers its four entries first, and this constructor then appends its two.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFRZEyePatternParameters : VFNRZEyePatternParameters
    {
        #region Contrast Ratio
        private VFBoolean m_measContrastRatio = new VFBoolean("Measure Contrast Ratio", false);
        public bool MeasContrastRatio
        {
            get { return m_measContrastRatio.Value; }
            set { m_measContrastRatio.Value = value; }
        }

        /// <summary>
        /// Unlike the base class results, which start with 0.0 as first argument, this one starts
        /// with 10.0.
        /// </summary>
        private VFMeasurementResult m_contrastRatio = new VFMeasurementResult("Contrast Ratio", 10.0d, 0.0d, UnitType.Ratio);
        public VFMeasurementResult ContrastRatio
        {
            get { return m_contrastRatio; }
            set
            {
                if (value.Unit != UnitType.Ratio)
                    Log(Log2.VFLogSeverityTypeE.Warning, "Unit of contrast ratio must be \"Ratio\" and not \"{0}\"", value.Unit.ToString());
                value.CopyTo(m_contrastRatio);
            }
        }
        #endregion

        #region Opening Factor
        private VFBoolean m_measOpeningFactor = new VFBoolean("Measure Opening Factor", false);
        public bool MeasOpeningFactor
        {
            get { return m_measOpeningFactor.Value; }
            set { m_measOpeningFactor.Value = value; }
        }

        /// <summary>
        /// First argument is 0.1 here, and the second is 0.0, as in the other results.
        /// </summary>
        private VFMeasurementResult m_openingFactor = new VFMeasurementResult("Opening Factor", 0.1d, 0.0d, UnitType.Ratio);
        public VFMeasurementResult OpeningFactor
        {
            get { return m_openingFactor; }
            set
            {
                if (value.Unit != UnitType.Ratio)
                    Log(Log2.VFLogSeverityTypeE.Warning, "Unit of opening factor  must be \"Ratio\" and not \"{0}\"", value.Unit.ToString());
                value.CopyTo(m_openingFactor);
            }
        }
        #endregion

        /// <summary>
        /// Runs after the base constructor, so contrast ratio and opening factor come after the
        /// four NRZ results and flags in both collections.
        /// </summary>
        public VFRZEyePatternParameters(string name)
            : base(name)
        {
            Add(m_contrastRatio);
            Add(m_openingFactor);

            Properties.Add(m_measContrastRatio);
            Properties.Add(m_measOpeningFactor);
        }
    }
}
