namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Edge trigger: source and slope.
	/// </summary>
	public struct VFTriggerEdgeSetup
	{
		public DsoTriggerSourceE Source;
		public DsoTriggerSlopeE Slope;

		public VFTriggerEdgeSetup(DsoTriggerSourceE source, DsoTriggerSlopeE slope)
		{
			Source = source;
			Slope = slope;
		}
	}
}
