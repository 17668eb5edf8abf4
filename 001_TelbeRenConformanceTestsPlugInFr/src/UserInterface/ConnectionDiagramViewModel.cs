/*
 * Empty connection diagram view model, inheriting only property-change notification.
 */
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;

namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
    public class ConnectionDiagramViewModel : NotifyPropertyChanged
    {
    }
}
