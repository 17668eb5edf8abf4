// Stands in for the logic analyser server contract: the four counters of a state/timing module.
namespace TelbeRen.VFAg16900AServer
{
    public enum CounterE
    {
        Counter1 = 1,
        Counter2,
        Counter3,
        Counter4
    }
}
