/*
 * Defines the two view modes, configuration and selected test.
 */
using TelbeRen.ConformanceTestsPlugInFramework.TestModel;
using TelbeRen.ConformanceTestsPlugInFramework.UserInterface;
using System.Windows.Forms;
using static System.Resources.ResXFileRef;

namespace TelbeRen.ConformanceTestsPlugInFramework.MainModel
{
    public enum ViewMode
    {
        /// <summary>
        /// Explicit numbers keep integer casts stable if members are reordered.
        /// </summary>
        Configuration=0,
        SelectedTest=1,
    }
}
