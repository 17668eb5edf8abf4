// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.StartupMode (not served): when the AWG sequence starts.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum StartupMode
    {
        OnStart,
        TriggerSequenceStart
    }
}
