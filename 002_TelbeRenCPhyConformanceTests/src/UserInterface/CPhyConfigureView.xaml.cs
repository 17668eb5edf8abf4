/*
 * A WPF user control exported through MEF; its constructor only loads the XAML layout.
 */
#region Using directives
using System;
using System.Windows.Controls;
using System.ComponentModel.Composition;
#endregion

namespace TelbeRen.CPhyConformanceTests.UserInterface
{
    /// <summary>
    /// Interaction logic for CPhyConfigureView.xaml
    /// </summary>
    [Export]
    public partial class CPhyConfigureView : UserControl, IDisposable
    {
        public CPhyConfigureView()
        {
            InitializeComponent();
        }

        #region IDisposable Members
        /// <summary>
        /// Empty, because the control holds no resources of its own to release.
        /// </summary>
        public void Dispose() { }
        #endregion
    }
}
