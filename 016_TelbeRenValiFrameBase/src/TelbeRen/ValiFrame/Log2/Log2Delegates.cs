/*
 * Declares delegates that take either a Windows Forms ListViewItem or a single string.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Log2
{
	#region Delegates
	public delegate void ListViewItemDelegate(ListViewItem item);
	public delegate void StringDelegate(string text);
	#endregion Delegates
}
