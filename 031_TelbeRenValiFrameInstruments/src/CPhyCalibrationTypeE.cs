/*
 * Level and spike tables come in A, B and C variants; skew, jitter, DCD, Trtf and ISI have one
 * table each.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Calibration tables of the C-PHY frame generator.
    /// </summary>
    public enum CPhyCalibrationTypeE
    {
        /// <summary>
        /// Values are implicit, so HSLevelA is 0 and ESpikeC is 16.
        /// </summary>
        HSLevelA,
        HSLevelB,
        HSLevelC,
        LPHighLevelA,
        LPHighLevelB,
        LPHighLevelC,
        LPLowLevelA,
        LPLowLevelB,
        LPLowLevelC,
        IntraPairSkew,
        SJitter,
        DCD,
        Trtf,
        ISI,
        ESpikeA,
        ESpikeB,
        ESpikeC
    }
}
