using System.Windows.Controls;

namespace TelbeRen.DPhyEditor.DPhy.UserInterface
{
    /// <summary>
    /// Interaction logic for DPhyConnectionView.xaml
    /// </summary>
    public partial class DPhyConnectionView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DPhyConnectionView"/> class.
        /// </summary>
        public DPhyConnectionView()
        {
            // Builds the XAML-defined controls, so it must run before any of them are accessed.
            InitializeComponent();
        }
    }
}
