// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IHardwareDriver (not served):
// handler of a hardware driver, which runs after the eval handlers when a property it attached to
// changes.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IHardwareDriver : IGroupHandler, IHandlerIdentity
    {
        object GetModuleAbstractionLayer(string physicalLocation);
    }
}
