// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.LicenseType (not served): kind of a
// reported licence.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public enum LicenseType
    {
        Transportable,
        Floating,
        Trial30Day
    }
}
