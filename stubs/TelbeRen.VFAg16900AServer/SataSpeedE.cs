// Stands in for the logic analyser server contract: data rates of the N4219B SATA probe.
namespace TelbeRen.VFAg16900AServer
{
    public enum SataSpeedE
    {
        Gen1,
        Gen2,
        Gen3
    }
}
