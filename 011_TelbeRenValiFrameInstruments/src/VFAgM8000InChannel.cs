namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Input channel: receiver threshold and termination voltage, sent without a connection check.
	/// </summary>
	public class VFAgM8000InChannel : VFAgM8000Channel
	{
		public VFAgM8000InChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
			: base(parent, identifier, isGroup)
		{
		}

		/// <summary>
		/// The threshold value is formatted with the current culture like every other number here,
		/// so a culture with a decimal comma changes the command text.
		/// </summary>
		public void SetInputVoltageTreshold(double threshold)
		{
			SendCommand(string.Format(":INP:THR '{0}',{1}", Identifier, threshold));
		}

		public void SetInputTerminationVoltage(double voltage)
		{
			SendCommand(string.Format(":INP:TVOL '{0}',{1}", Identifier, voltage));
		}
	}
}
