/*
 * Declares the contract for an auxiliary-channel controller on top of the common instrument
 * contract. It adds lane-indexed lock, error-counter and equalization queries, pattern and link
 * settings, and raw reads and writes addressed by an unsigned 32-bit address.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFAuxController : IVFInstrument
    {
        bool GetFrequencyLockState(int lane);
        bool GetSymbolLockState(int lane);
        int ReadErrorCounter(int lane);
        void EnableErrorCounter(int lane);
        void ResetErrorCounter(int lane);
        Boolean ReadErrorCounterState();
        void InitAuxController();

        /// <summary>
        /// Overload of the parameterless ReadErrorCounterState that takes one extra bool; both
        /// overloads return a bool.
        /// </summary>
        bool ReadErrorCounterState(bool showDialog);
        bool IsOffline();

        void SetTrainingPattern(DPAuxTrainingPatternE pattern, bool scramblingDiabled);
        void SetLinkQualityPattern(DPAuxLinkQualityPatternE pattern, bool scramblingDiabled);
        void SetLinkQualityPattern12(DPAuxLinkQualityPattern12E pattern, int lane);
        bool GetEqualizationState(int lane);
        DPAuxSinkCapability ReadReceiverCapabilityField();
        void WriteLinkConfiguration(DPAuxDataRateE highestsupportedDatarate, int laneCount, Boolean eDp);
        void WriteTrainingLaneSet(int laneCount, int voltageLevel, int PreEmphasisLevel);
        void DpcdWrite(UInt32 address, byte[] buffer);
        /// <summary>
        /// DpcdRead and EdidRead share one shape: an unsigned 32-bit start address and a length go
        /// in, and a byte array comes out. DpcdWrite takes its data as a buffer rather than as a
        /// length.
        /// </summary>
        byte[] DpcdRead(UInt32 address, UInt32 length);
        byte[] EdidRead(UInt32 address, UInt32 length);
        void SetPhySinkTestState(bool state, int lane);
        void SetDownSpreadControlState(bool SscEnabled);
        byte[] ReadLaneAdjustRequest(int laneCount);
        void SetDpPwrState(bool state);
        void SetDpPwr(UInt16 something);
        UInt16 GetDpPwr();
        TimeSpan ReadLinkTrainingWaitTime();
    }
}
