// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.ILicenseReporting (not served): one
// licence a plug-in reports to the host.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public interface ILicenseReporting
    {
        string Version { get; }

        string Option { get; }

        string Description { get; }

        LicenseType Type { get; }
    }
}
