// Stands in for the host API's Agilent.SeriesM80XX.Api.StorageAdministration.SpecialGroups (not
// served): where a storage schema's files belong.
namespace Agilent.SeriesM80XX.Api.StorageAdministration
{
    public enum SpecialGroups
    {
        CurrentContainer,
        SystemResource
    }
}
