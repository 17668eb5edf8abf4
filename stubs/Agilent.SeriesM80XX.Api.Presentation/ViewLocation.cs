// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewLocation (not served): where
// the shell shows a view.
namespace Agilent.SeriesM80XX.Api.Presentation
{
    public enum ViewLocation
    {
        Tool,
        Design,
        DockedRight,
        ModalDialog
    }
}
