// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior
// (not served): a command action that can be cancelled while it runs.
using System;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IAbortableCommandActionBehavior
    {
        Type CancelType { get; }

        IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace);

        IExecutionState Go();

        void Cancel();
    }
}
