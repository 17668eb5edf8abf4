/*
 * Declares a callback that returns a drawing list for a sender, and a parameterless Action.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
	public delegate VFDrawingObjectList GetDrawingListEvent(object sender);
	public delegate void Action();
}
