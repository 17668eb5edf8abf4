// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IToolView (not served): a
// docked tool view.
namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IToolView : IDockingView
    {
    }
}
