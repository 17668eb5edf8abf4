// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.AxisType (not served):
// kind of a chart axis.
namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public enum AxisType
    {
        AmplitudeAxis
    }
}
