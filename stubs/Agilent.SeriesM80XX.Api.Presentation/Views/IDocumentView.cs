// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IDocumentView (not served):
// a docked document view.
namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IDocumentView : IDockingView
    {
    }
}
