/*
 * Declares a covariant parameterless delegate that returns a result, and a delegate that returns a
 * Windows Forms TreeNode.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
	public delegate TResult VFFunc<out TResult>();
	public delegate TreeNode VfTreeNodeDelegate();
}
