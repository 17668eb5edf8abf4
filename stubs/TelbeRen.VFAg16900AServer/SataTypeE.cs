// Stands in for the logic analyser server contract: device types of the N4219B SATA probe.
namespace TelbeRen.VFAg16900AServer
{
    public enum SataTypeE
    {
        Host,
        Device
    }
}
