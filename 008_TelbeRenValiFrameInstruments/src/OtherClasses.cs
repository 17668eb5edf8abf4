namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Channel addition modes; OFF disables addition.
    /// </summary>
    public enum ChannelAddModeE
    {
        OFF,
        D2,
        D4,
        A2
    }

    /// <summary>
    /// Segment resolution is chosen automatically or set manually.
    /// </summary>
    public enum SegmentResolutionModeE
    {
        AUTomatic,
        MANual
    }

    public enum TriggerOutModeE
    {
        /// <summary> Clock signal is sent to trigger out port </summary>
        Clock,
        /// <summary> Trigger pulses for starting sequences are output at the trigger out port </summary>
        Sequencer
    }

    public enum ConnectorE
    {
        Normal,
        Complement,
        Both
    }

    /// <summary>
    /// Output termination: 50 ohm center-tapped or 100 ohm differential.
    /// </summary>
    public enum TerminationE
    {
        CenterTapped50,
        Differential100
    }
}
