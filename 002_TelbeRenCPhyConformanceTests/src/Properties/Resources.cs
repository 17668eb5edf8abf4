namespace TelbeRen.CPhyConformanceTests.Properties {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   Strongly typed access to the string resources of Resources.resx (embedded as
    ///   TelbeRen.CPhyConformanceTests.Properties.Resources.resources).
    /// </summary>
    internal class Resources {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("TelbeRen.CPhyConformanceTests.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   The ValiFrame settings file (.vset) of the C-Phy station that SaveAndLoadSettings fills in.
        /// </summary>
        internal static string CPhySettingsTemplate {
            get {
                return ResourceManager.GetString("CPhySettingsTemplate", resourceCulture);
            }
        }
    }
}
