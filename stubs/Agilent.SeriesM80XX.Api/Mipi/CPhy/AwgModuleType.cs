// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.AwgModuleType (not served): AWG module the generator drives.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum AwgModuleType
    {
        M8190A,
        M8195
    }
}
