// Stands in for the host API's Agilent.SeriesM80XX.Api.Errors.ErrorEntry (not served): one error of
// an execution state, with its severity, code and text.
namespace Agilent.SeriesM80XX.Api.Errors
{
    public class ErrorEntry
    {
        public ErrorEntry(int severity, int uniqueId, string message)
        {
            Severity = severity;
            UniqueId = uniqueId;
            Message = message;
        }

        public int Severity { get; private set; }

        public int UniqueId { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            return Severity + ", " + UniqueId + ": " + Message;
        }
    }
}
