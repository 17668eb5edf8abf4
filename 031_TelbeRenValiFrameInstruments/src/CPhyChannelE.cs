namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Channels of a C-PHY test. The products cast channel numbers 1..n to this type, so Channel_0
    /// is 1; All stands for every channel.
    /// </summary>
    public enum CPhyChannelE
    {
        All = 0,
        Channel_0 = 1,
        Channel_1,
        Channel_2,
        Channel_3,
        Clock,
        Trio,
        Voltage,
        Automatic,
        NONE,
        Unknown
    }
}
