// Stands in for the host API's Agilent.SeriesM80XX.Api.Logging.ILogger (not served): the host's log.
using System;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.Logging
{
    public interface ILogger
    {
        void Debug(string message);

        void Debug(string format, params object[] args);

        void Info(string message);

        void Warning(string message);

        void Warning(string format, params object[] args);

        void Error(string message);

        void Error(IExecutionState state);

        void Exception(Exception exception, bool rethrow);
    }
}
