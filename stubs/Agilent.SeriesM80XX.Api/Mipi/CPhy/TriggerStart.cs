// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.TriggerStart (not served): what starts the frames.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum TriggerStart
    {
        UponStartCommand,
        UponDutCommand
    }
}
