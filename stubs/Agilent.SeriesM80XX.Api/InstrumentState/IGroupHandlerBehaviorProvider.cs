// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IGroupHandlerBehaviorProvider<T>
// (not served): a behaviour the state core creates from the component definition, initializes with
// its handler and runs with Go.
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IGroupHandlerBehaviorProvider<T> : IBehaviorProvider<T>
    {
        IExecutionState Initialize(T containingHandler, XElement definingElement, XNamespace xmlNamespace);

        IExecutionState Go();
    }
}
