namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Edge term of a sequence trigger.
    /// </summary>
    public class VFTriggerEdgeSetupClass : VFTriggerSetup
    {
        public VFTriggerEdgeSetupClass(int source, double level, DsoTriggerSlopeE slope)
            : base(source, level, slope, 0.0)
        {
        }
    }
}
