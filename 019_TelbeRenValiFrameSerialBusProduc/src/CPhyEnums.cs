/*
 * Plain enumerations with no explicit values, so each member's underlying value is its position
 * counting from zero.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public enum ConnectionTypeE
    {
        Single_Ended,
        Differential
    }

    public enum ClockTypeE
    {
        Frames,
        Continuous,
    }

    public enum TriggerCheckE
    {
        Disable,
        Enable
    }

    public enum MipiTestModeE
    {
        HS,
        LP,
        ULP,
        Behavioral
    }

    public enum VFCPhyBerReaderE
    {
        Offline_BER_Reader,
        Custom_BER_Reader
    }

    public enum VFScopeChannelE
    {
        /// <summary>
        /// Channel_1 has underlying value 0 and Channel_4 has 3, so an integer cast is one below
        /// the channel number.
        /// </summary>
        Channel_1,
        Channel_2,
        Channel_3,
        Channel_4
    }

    public enum SwitchMatrixProbingMethodE
    {
        SMA,
        Diff_Probe
    }
}
