using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using System.Runtime.Serialization;

namespace TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel
{
    [DataContract]
    public class ConfigurationSetting : System.ICloneable
    {
        #region variables
        /// <summary>
        /// Plugin environment
        /// </summary>
        public IPluginEnvironment PluginEnvironment { get; set; }

        #endregion

        /// <summary>
        /// Clone method.
        /// Clone the current class
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is shallow, so the clone and the original share the same PluginEnvironment
            // instance.
            return this.MemberwiseClone();
        }
    }
}
