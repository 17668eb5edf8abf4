namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Nests two VFTriggerSetup values, which are copied along with the struct.
	/// </summary>
	public struct VFTriggerAdvancedSequenceSetup {
		public VFTriggerSetup triggerA;
		public VFTriggerSetup triggerB;
	}
}
