// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IHasPublicStateCore (not
// served): a model whose instrument state others may use.
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IHasPublicStateCore
    {
        IPublicStateCoreProvider PublicStateCore { get; }
    }
}
