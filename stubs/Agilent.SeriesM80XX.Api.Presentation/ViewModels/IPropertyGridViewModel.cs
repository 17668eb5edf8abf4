// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.IPropertyGridViewModel
// (not served): the host's property grid over a state core's proxies.
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IPropertyGridViewModel
    {
        bool IsLocationsExpanded { get; set; }

        void SetPropertyProxyProvider(IPropertyProxyProvider propertyProxyProvider);

        void FilterPropertyGridByGroupName(string groupNameRegex);
    }
}
