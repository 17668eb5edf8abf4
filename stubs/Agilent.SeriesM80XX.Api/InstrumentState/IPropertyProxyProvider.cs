// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IPropertyProxyProvider (not
// served): finds property proxies by a regular expression on their full names.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IPropertyProxyProvider
    {
        IList<IPropertyProxy> GetPropertyProxiesByFullName(string fullNameRegex);
    }
}
