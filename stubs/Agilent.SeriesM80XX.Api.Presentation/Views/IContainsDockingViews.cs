// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IContainsDockingViews (not
// served): a view that lays out docked views in the shell.
namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IContainsDockingViews
    {
        void ConfigureLayout(InitialDockingLayoutArgs args);

        void Compose(IDockingViewsHost dockingViewsHost);
    }
}
