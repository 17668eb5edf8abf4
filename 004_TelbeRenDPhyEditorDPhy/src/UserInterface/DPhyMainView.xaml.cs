using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows.Controls;
using Agilent.SeriesM80XX.Api.Presentation;

namespace TelbeRen.DPhyEditor.DPhy.UserInterface
{
    /// <summary>
    /// Main view of the D-PHY editor: the editor's fields and buttons over the connection view,
    /// bound to DPhyPluginViewModel.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Obfuscation(Feature = "renaming", Exclude = true)]
    [ViewExport("TelbeRen.DPhyEditor.DPhyMainView", ViewModelName = "TelbeRen.DPhyEditor.DPhyMainViewModel",
        IconResourceKey = "EyeModeAveragePowerIconBrush")]
    public partial class DPhyMainView : UserControl
    {
        public DPhyMainView()
        {
            InitializeComponent();
        }
    }
}
