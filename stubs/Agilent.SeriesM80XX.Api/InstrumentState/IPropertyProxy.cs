// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IPropertyProxy (not served):
// proxy of one property, named location.group.functionalblock.name.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IPropertyProxy : IProxy
    {
        string FullName { get; }
    }
}
