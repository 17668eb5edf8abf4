// Stands in for the logic analyser server contract: how the pattern generators run.
namespace TelbeRen.VFAg16900AServer
{
    public enum RunModeE
    {
        Continuous,
        SingleStep,
        Reset
    }
}
