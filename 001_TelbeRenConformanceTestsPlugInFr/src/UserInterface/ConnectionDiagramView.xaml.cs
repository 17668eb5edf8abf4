/*
 * WPF control, exported through MEF, that lets outside code reach the rich text box and image
 * named in its XAML through read-only properties.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;



namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
	/// <summary>
	/// Interaction logic for ConnectionDiagramView.xaml
	/// </summary>
	[Export]
	public partial class ConnectionDiagramView : UserControl
	{
		public ConnectionDiagramView()
		{
			// Loading the XAML here fills the fields that both properties return.
			this.InitializeComponent();			
		}

		public RichTextBox ConnDiagramText
		{
			get { return this.m_ConnDiagramText; }
		}

		public Image ConnDiagram
		{
			get { return this.m_ConnDiagram; }
		}

	}
}
