/*
 * Option sets for the M8190A driver; OutputRouteE names are inserted verbatim as command prefixes,
 * so their spelling must match the instrument's mnemonics.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public enum VFagM8190ATrailingEdgeAutoModeE { OFF, ON, ONCE }
    public enum VFAgM8190APatternModeE { Continous, GatedSegments, TriggeredSegments, TriggeredSequences }
    /// <summary>
    /// SetTriggerMode treats any value other than Continous and Triggered as gated.
    /// </summary>
    public enum VFAgM8190ATriggerModeE { Continous, Gated, Triggered }
    public enum VFAgM8190ATriggerTypeE { Block, Bit, Block2 }

    // AWG specific for offset and amplitude settings
    public enum OutputRouteE { DAC, DC, AC } /** AWG Output Route */

    public enum AdvancedArmSourceE { INTernal, EVENt, TRIGger }

    public enum VFAgM8190AFmCarrierShapeE { Sine, Square, Ramp, NegativeRamp, Triangle, Noise, Arbitrary }
}
