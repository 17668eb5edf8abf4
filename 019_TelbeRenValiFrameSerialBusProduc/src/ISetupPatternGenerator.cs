/*
 * Defines what a pattern generator must provide for C-PHY setup: setting a sequence with timings,
 * setting per-channel levels, giving defaults, adjusting alignment and reporting its setup
 * procedure.
 */
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public interface ISetupPatternGenerator
    {
        bool SetSequenceAndTimings(string sequence, CPhyTimings mt);
        int GetNumberOfChannels();
        void SetLevels(string channel, CPhyLevels levels);
        CPhyLevels GetDefaultLevels();
        CPhyTimings GetTiming();
        bool AdjustAlignment(double alignment);
        SetupProcedureE GetSetupProcedureType();
    }

    /// <summary>
    /// GetSetupProcedureType returns one of these three procedure kinds.
    /// </summary>
    public enum SetupProcedureE
    {
        Full,
        Repeated,
        StartStop
    }
}
