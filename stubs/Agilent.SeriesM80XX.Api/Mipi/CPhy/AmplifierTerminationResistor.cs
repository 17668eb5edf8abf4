// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.AmplifierTerminationResistor (not served): termination of the amplifier outputs.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum AmplifierTerminationResistor
    {
        Ohms50,
        TermVoltage
    }
}
