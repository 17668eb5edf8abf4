// Stands in for the C-PHY frame generator plug-in's Agilent.SeriesM80XX.Mipi.CPhy.PortCalibration (not served): calibration of the ports.
namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public enum PortCalibration
    {
        FourPort,
        SinglePort
    }
}
