#region Usings

using System.IO;
using System.Management;
using TelbeRen.ValiFrame.Log2;
using DataFormats = System.Windows.Forms.DataFormats;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Path = System.IO.Path;
#endregion

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Required direction of a value sequence; None places no constraint.
	/// </summary>
	public enum MonotonyType
	{
		None  = 0,
		Increasing = 1,
		Decreasing = 2,
		/// <summary>
		/// No direction was specified, so none is checked.
		/// </summary>
		NotSpecified = 3,
    }

    /// <summary>
    /// The numbers are not ordered by access level: Editable is 4 while ReadOnlyVisibleInReport is
    /// 5, so never compare values with &lt; or &gt;.
    /// </summary>
    public enum VFVisibilityE
    {
        NotVisible = 0,
        ReadOnly = 1,
        EditableInExpertMode = 2,
        EditableInExpertModeButNotVisibleInReport = 3,
        Editable = 4,
        ReadOnlyVisibleInReport = 5,
        /// <summary>
        /// Hidden like NotVisible, but always reset to default and always copied into result tables.
        /// </summary>
        Internal = 6,
    }

    /// <summary>
    /// PartiallyChecked is only meaningful with TriState check boxes.
    /// </summary>
    public enum TreeNodeCheckBoxStateType
    {
        UnChecked = 0,
        Checked = 1,
        PartiallyChecked = 2,
    }

    /// <summary>
    /// How a tree node's check box behaves: fixed state, two states, or three.
    /// </summary>
    public enum TreeNodeCheckBoxType
    {
        AlwaysChecked = 0,
        NeverChecked = 1,
        BiState = 2,
        TriState = 3,
    }
}
