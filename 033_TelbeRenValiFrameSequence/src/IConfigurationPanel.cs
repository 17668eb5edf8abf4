/*
 * A Windows Forms user control base whose UpdatePanel hook does nothing unless overridden.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Sequence
{
	public class IConfigurationPanel : UserControl
    {
		public IConfigurationPanel()
		{
		}

        public virtual void UpdatePanel()
        {
        }
	}
}
