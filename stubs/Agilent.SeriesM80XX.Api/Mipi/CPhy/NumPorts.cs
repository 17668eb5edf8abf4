// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.NumPorts (not served): ports of the generator in use.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum NumPorts
    {
        Single,
        OnePortOfMany
    }
}
