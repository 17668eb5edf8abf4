using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Agilent U7238C/U7238D MIPI D-PHY test application class
    /// </summary>
    public class VFAgU7238A : VFDvdFramework
    {
        /// <summary>
        /// VFAgU7238A constructor
        /// </summary>
        /// <param name="offline">Run in offline mode</param>
        public VFAgU7238A(bool offline)
            : base(offline,
                   "MIPI D PHY U7238C/U7238D")
        {
            // The model string names both test application variants, matching the product name
            // passed to the base constructor.
            m_model.Value = "U7238C/U7238D";
            m_company.Value = "Agilent Technologies";
            m_ApplicationName = "MIPI D-PHY";
            // Records the application version this driver was tested against.
            TestedVersions = new[] { "3.10.0.0" };
        }
        /// <summary>
        /// Get Default Application name
        /// </summary>
        /// <param name="scopeModel">Model</param>
        /// <returns></returns>
        protected override string GetApplicationName(string scopeModel)
        {
            // Determine which DSO series we are working with
            // infinium = "MIPI D-PHY"
            // other series = "MIPI D-PHY Test"
            string appName;
            // Every series GetDsoSeries recognises is an Infinium series and uses the short name;
            // an unrecognised model falls through to the longer name.
            if (VFAgDso.GetDsoSeries(scopeModel) != VFDsoSeriesE.unknown)
            {
                appName = "MIPI D-PHY";
            }
            else
            {
                appName = "MIPI D-PHY Test";
            }

            // The chosen name is stored as well as returned, so later uses of m_ApplicationName
            // follow the detected scope family, not the constructor default.
            m_ApplicationName = appName;
            return m_ApplicationName;
        }
        /// <summary>
        /// Get Application name
        /// </summary>
        /// <param name="scopeModel">Model</param>
        /// <returns></returns>
        protected override string GetApplicationStartName(string scopeModel)
        {
            // Determine which DSO series we are working with
            // infinium = "MIPI D-PHY"
            // other series = "U7238C/U7238D MIPI D-PHY Test App"
            if (VFAgDso.GetDsoSeries(scopeModel) != VFDsoSeriesE.unknown)
            {
                // The start name differs from the default name only off Infinium, where the full
                // product title is used.
                return "MIPI D-PHY";
            }

            return "U7238C/U7238D MIPI D-PHY Test App";
        }
        /// <summary>
        /// Return the driver version
        /// </summary>
        /// <returns>version structure</returns>
        public override VFVersion GetVersion()
        {
            var dt = GetBuildDateTime();
            // Major and minor are fixed at 1.0; only the build date changes between builds.
            return new VFVersion(1, 0, dt, "");
        }
    }
}
