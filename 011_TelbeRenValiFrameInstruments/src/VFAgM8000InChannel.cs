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
		/// The threshold value is formatted with the invariant culture,
		/// so the command text always uses a decimal point.
		/// </summary>
		public void SetInputVoltageTreshold(double threshold)
		{
			SendCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, ":INP:THR '{0}',{1}", Identifier, threshold));
		}

		public void SetInputTerminationVoltage(double voltage)
		{
			SendCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, ":INP:TVOL '{0}',{1}", Identifier, voltage));
		}
	}
}
