// Stands in for the host API's Agilent.SeriesM80XX.Api.Utilities.StorageSchema (not served): the name
// and version under which a plug-in model stores its state.
namespace Agilent.SeriesM80XX.Api.Utilities
{
    public class StorageSchema
    {
        public StorageSchema(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }

        public string Version { get; private set; }
    }
}
