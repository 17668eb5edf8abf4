// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.LicenseReporting (not served): holds
// what a plug-in reports about one licence; it grants nothing.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public class LicenseReporting : ILicenseReporting
    {
        public LicenseReporting(string version, string option, string description, LicenseType type)
        {
            Version = version;
            Option = option;
            Description = description;
            Type = type;
        }

        public string Version { get; private set; }

        public string Option { get; private set; }

        public string Description { get; private set; }

        public LicenseType Type { get; private set; }
    }
}
