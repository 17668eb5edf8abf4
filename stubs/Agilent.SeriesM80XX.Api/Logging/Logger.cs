// Stands in for the host's logger behind Agilent.SeriesM80XX.Api.Logging.ILogger (not served): each
// entry goes to System.Diagnostics.Trace with its level and is kept in Entries.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.Logging
{
    public class Logger : ILogger
    {
        private readonly List<string> m_Entries = new List<string>();

        public IList<string> Entries
        {
            get { lock (m_Entries) return m_Entries.ToArray(); }
        }

        private void Write(string level, string message)
        {
            string entry = level + ": " + message;
            lock (m_Entries) m_Entries.Add(entry);
            Trace.WriteLine(entry);
        }

        public void Debug(string message) { Write("Debug", message); }

        public void Debug(string format, params object[] args) { Write("Debug", string.Format(CultureInfo.InvariantCulture, format, args)); }

        public void Info(string message) { Write("Info", message); }

        public void Warning(string message) { Write("Warning", message); }

        public void Warning(string format, params object[] args) { Write("Warning", string.Format(CultureInfo.InvariantCulture, format, args)); }

        public void Error(string message) { Write("Error", message); }

        public void Error(IExecutionState state)
        {
            if (state != null && !state.IsOk) Write("Error", state.ListAllMessages());
        }

        public void Exception(Exception exception, bool rethrow)
        {
            Write("Exception", exception.ToString());
            if (rethrow) throw exception;
        }
    }
}
