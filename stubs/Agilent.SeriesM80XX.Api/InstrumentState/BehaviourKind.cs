// Stands in for the kinds of state handlers of the host's instrument state (not served), named as
// the behaviour elements of a component template; the first three run in this order after a
// change.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal enum BehaviourKind
    {
        LimitHandler,
        EvalHandler,
        HardwareDriver,
        CommandAction
    }
}
