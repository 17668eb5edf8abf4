// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IResultsReporting (not
// served): a model that reports its results and verdict.
using System.Text;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IResultsReporting
    {
        IExecutionState ResultsReport(StringBuilder results, ResultResponseFormat format);

        PassFailUnknown ResultPassFail();
    }
}
