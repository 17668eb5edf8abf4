// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.PatternType (not served): kind of pattern played.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum PatternType
    {
        None,
        DirectSequence,
        BistSequence,
        CallUserPattern
    }
}
