// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.ESpikeMode (not served): e-spike mode.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum ESpikeMode
    {
        Off,
        Full,
        NoDischarge,
        NoPrecharge
    }
}
