// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IDockingViewsHost (not
// served): the shell's docked views by name.
namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IDockingViewsHost
    {
        bool TryGetToolView(string name, out IToolView toolView);

        bool TryGetDocumentView(string name, out IDocumentView documentView);

        IToolView GetToolView(string name);

        IDocumentView GetDocumentView(string name);

        IDockingView GetDockingView(string name);
    }
}
