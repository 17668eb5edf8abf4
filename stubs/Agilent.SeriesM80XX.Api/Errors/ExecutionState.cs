// Stands in for the host API's Agilent.SeriesM80XX.Api.Errors.ExecutionState (not served): collects
// appended errors; any appended entry makes the state not ok.
using System.Collections.Generic;
using System.Linq;

namespace Agilent.SeriesM80XX.Api.Errors
{
    public class ExecutionState : IExecutionState
    {
        private readonly List<ErrorEntry> m_Entries = new List<ErrorEntry>();

        public ExecutionState()
        {
        }

        public ExecutionState(int severity, int code, string message)
        {
            Append(severity, code, message);
        }

        public static IExecutionState Ok()
        {
            return new ExecutionState();
        }

        public bool IsOk
        {
            get { lock (m_Entries) return m_Entries.Count == 0; }
        }

        public IEnumerable<ErrorEntry> ErrorMessages
        {
            get { lock (m_Entries) return m_Entries.ToList(); }
        }

        public void Append(IExecutionState state)
        {
            if (state == null || ReferenceEquals(state, this)) return;
            List<ErrorEntry> entries = state.ErrorMessages.ToList();
            lock (m_Entries) m_Entries.AddRange(entries);
        }

        public void Append(int severity, int code, string message)
        {
            lock (m_Entries) m_Entries.Add(new ErrorEntry(severity, code, message));
        }

        public string ListAllMessages()
        {
            return string.Join(System.Environment.NewLine, ErrorMessages.Select(e => e.ToString()).ToArray());
        }

        public override string ToString()
        {
            return IsOk ? "Ok" : ListAllMessages();
        }
    }
}
