// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.AxisScale (not served): scale of a chart
// axis, spelled as the callers spell it.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public enum AxisScale
    {
        Liner,
        Logarithmic
    }
}
