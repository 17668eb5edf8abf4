/*
 * WPF control defined wholly by its XAML markup; the code only loads that markup.
 */
using System.Windows.Controls;

namespace TelbeRen.DPhyConformanceTests.UserInterface
{
    /// <summary>
    /// Interaction logic for ReceiverConfigurationView.xaml
    /// </summary>
    public partial class ReceiverConfigurationView : UserControl
    {
        public ReceiverConfigurationView()
        {
            // Builds the markup's elements, so without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
