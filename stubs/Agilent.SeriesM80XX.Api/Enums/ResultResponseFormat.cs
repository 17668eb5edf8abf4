// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.ResultResponseFormat (not served): form
// of a results report.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public enum ResultResponseFormat
    {
        Xml,
        Raw
    }
}
