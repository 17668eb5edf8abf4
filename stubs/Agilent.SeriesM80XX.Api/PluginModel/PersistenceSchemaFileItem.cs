// Stands in for the host API's Agilent.SeriesM80XX.Api.PluginModel.PersistenceSchemaFileItem (not
// served): a file kind of a storage schema (schema name, text, groups, folder and extension).
using Agilent.SeriesM80XX.Api.StorageAdministration;

namespace Agilent.SeriesM80XX.Api.PluginModel
{
    public class PersistenceSchemaFileItem
    {
        public PersistenceSchemaFileItem(string schema, string name, string description, SpecialGroups saveGroup, SpecialGroups loadGroup, string folder, string extension)
        {
            SchemaName = schema;
            Name = name;
            Description = description;
            SaveGroup = saveGroup;
            LoadGroup = loadGroup;
            Folder = folder;
            Extension = extension;
        }

        public string SchemaName { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public SpecialGroups SaveGroup { get; private set; }

        public SpecialGroups LoadGroup { get; private set; }

        public string Folder { get; private set; }

        public string Extension { get; private set; }
    }
}
