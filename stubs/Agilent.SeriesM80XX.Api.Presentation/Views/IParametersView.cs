// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IParametersView (not served):
// the host's property grid view.
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;

namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IParametersView
    {
        IPropertyGridViewModel ViewModel { get; set; }
    }
}
