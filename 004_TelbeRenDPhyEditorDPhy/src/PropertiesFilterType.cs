/*
 * Declares eight property filter categories, numbered 0 to 7 in declaration order.
 */
namespace TelbeRen.DPhyEditor.DPhy
{
    public enum PropertiesFilterType
    {
        SignalLevels,
        Timings,
        Jitter,
        ISI,
        Interference,
        Disturbances,
        Skew,
        Delay
    }
}
