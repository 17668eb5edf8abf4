// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.AxisUnit (not served):
// unit shown on a chart axis.
namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public enum AxisUnit
    {
        Undefined,
        Hz,
        Ghz,
        Percent
    }
}
