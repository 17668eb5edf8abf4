// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.PointMarkerShape (not
// served): shape of a chart line's point markers.
namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public enum PointMarkerShape
    {
        Cross,
        FullCircle,
        FullDiamond,
        FullStar,
        FullTriangle
    }
}
