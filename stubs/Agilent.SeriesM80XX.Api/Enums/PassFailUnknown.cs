// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.PassFailUnknown (not served): verdict of
// a measurement.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public enum PassFailUnknown
    {
        Pass,
        Fail,
        Unknown
    }
}
