/*
 * A WPF user control exported through MEF that only loads its XAML layout; its Dispose is empty,
 * so disposing the view releases nothing.
 */
#region Using directives
using System;
using System.Windows.Controls;
using System.ComponentModel.Composition;
#endregion

namespace TelbeRen.DPhyConformanceTests.UserInterface
{
    /// <summary>
    /// Interaction logic for DPhyConfigureView.xaml
    /// </summary>
    [Export]
    public partial class DPhyConfigureView : UserControl, IDisposable
    {
        public DPhyConfigureView()
        {
            InitializeComponent();
        }

        #region IDisposable Members
        public void Dispose() { }
        #endregion
    }
}
