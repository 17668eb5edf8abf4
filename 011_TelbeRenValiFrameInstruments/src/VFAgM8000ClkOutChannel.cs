/*
 * Extends the jitter output channel with one setter that writes the chosen clock output divider's
 * enum name into an :OUTP:DIV command.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System.Diagnostics.Contracts;

	public class VFAgM8000ClkOutChannel : VFAgM8000JitterOutChannel
	{
		public VFAgM8000ClkOutChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
			: base(parent, identifier, isGroup)
		{
		}

		public void SetClkOutputDivider(M8000ClkOutputDividerE clkOutputDivider)
		{
			SendCommand(string.Format(":OUTP:DIV '{0}',{1}", Identifier, clkOutputDivider));
		}
	}
}
