// Stands in for the host API's Agilent.SeriesM80XX.Api.Errors.IExecutionState (not served): the
// collected outcome of an operation; it is ok while no error was appended.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.Errors
{
    public interface IExecutionState
    {
        bool IsOk { get; }

        IEnumerable<ErrorEntry> ErrorMessages { get; }

        void Append(IExecutionState state);

        void Append(int severity, int code, string message);

        string ListAllMessages();
    }
}
