namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Glitch term of a sequence trigger: pulses narrower than width with the given polarity.
    /// </summary>
    public class VFTriggerGlitchSetupClass : VFTriggerSetup
    {
        public VFTriggerGlitchSetupClass(int source, double level, DsoTriggerSlopeE polarity, double width)
            : base(source, level, polarity, width)
        {
        }
    }
}
