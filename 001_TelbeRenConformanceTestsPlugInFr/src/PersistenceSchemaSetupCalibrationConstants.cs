/*
 * Declares the persistence schema "cts.setup" for setup calibration constant files. The files are
 * stored under a "SetupCalibration" subfolder of the given root, with the extension "setupcal".
 */
using Agilent.SeriesM80XX.Api.StorageAdministration;
using System.IO;
using Agilent.SeriesM80XX.Api.PluginModel;
namespace TelbeRen.ConformanceTestsPlugInFramework
{
    /// <summary>
    /// The constructor passes the fixed schema, names, special groups, folder and extension to the
    /// base; only the root path varies.
    /// </summary>
    public class PersistenceSchemaSetupCalibrationConstants : PersistenceSchemaFileItem
    {

        #region Schema

        /// <summary>
        /// Gets the schema name
        /// </summary>
        public static string Schema
        {
            get { return "cts.setup"; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the PersistenceSchemaSetupCalibrationConstants class.
        /// </summary>
        public PersistenceSchemaSetupCalibrationConstants(string root)
            : base(PersistenceSchemaSetupCalibrationConstants.Schema, "Setup Calibration Constants", "Setup Calibration Constants for CTS tests.", SpecialGroups.CurrentContainer, SpecialGroups.SystemResource, Path.Combine(root, "SetupCalibration"), "setupcal")
        {
        }
    }
}
