/*
 * Sends log text to the console, to an appended log file, or to the Windows event log, depending
 * on a single process-wide mode held in static fields. Each message is prefixed by
 * GetPreLineString with its type and the current short time. WriteLine and the untyped overloads
 * all funnel into Write(string, VFMessageTypeE). SetOutputMode and SetLogFileName change the
 * shared state for every later call.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace TelbeRen.ValiFrame.VFDatabaseApplicationServer
{
    /// <summary>
    /// Writes log messages to the console, a log file or the event log.
    /// </summary>
    public static class VFLogWriter
    {
        /// <summary>
        /// Until SetOutputMode is called, everything goes to the event log.
        /// </summary>
        static VFLogWriterModeE m_OutputMode = VFLogWriterModeE.EventLogOutput;
        /// <summary>
        /// A relative name resolves against the process's current directory.
        /// </summary>
        static string m_Filename = "ApplicationServerLog.txt";
        
        public static void WriteLine(string text, VFMessageTypeE type)
        {
            if(type == VFMessageTypeE.Error){
                VFLogWriter.Write(text + Environment.NewLine, type);
            }
            else
                VFLogWriter.Write(text + Environment.NewLine, type);
        }

        /// <summary>
        /// Messages with no type are logged as Error, so in event-log mode they become Error
        /// entries.
        /// </summary>
        public static void WriteLine(string text)
        {
            WriteLine(text, VFMessageTypeE.Error);
        }

        public static void Write(string text)
        {
            Write(text, VFMessageTypeE.Error);
        }
        public static void Write(string text, VFMessageTypeE type)
        {

            // Ausgabe in Konsole
            if ((m_OutputMode == VFLogWriterModeE.ConsoleOutput) ||
                (m_OutputMode == VFLogWriterModeE.ConsoleAndLogFileOutput))
            {
                Console.Write(VFLogWriter.GetPreLineString(type) + text);
            }

            // Ausgabe in File
            if ((m_OutputMode == VFLogWriterModeE.LogFileOutput) ||
                (m_OutputMode == VFLogWriterModeE.ConsoleAndLogFileOutput))
            {
                // The file is opened in append mode and closed again on each call. FileShare.Read
                // lets other readers open it while a line is being written.
                FileStream fs = new FileStream(m_Filename, FileMode.Append, FileAccess.Write, FileShare.Read);
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(VFLogWriter.GetPreLineString(type) + text);

                sw.Close();
                fs.Close();
            }

            // Only EventLogOutput reaches the event log; ConsoleAndLogFileOutput never writes
            // here.
            if(m_OutputMode == VFLogWriterModeE.EventLogOutput)
            {
                // On first use, the source is registered under the "ValiFrame" log if it does not
                // exist yet.
                if (!EventLog.SourceExists("DatabaseApplicationServer"))
                {
                    System.Diagnostics.EventLog.CreateEventSource(
                        "DatabaseApplicationServer", "ValiFrame");
                }

                EventLog MyEvent = new EventLog();
                // set event source and entry type
                MyEvent.Source = "DatabaseApplicationServer";
                // Only Error maps to an Error entry; every other message type is written as
                // Information.
                if (type == VFMessageTypeE.Error)
                {
                    MyEvent.WriteEntry(VFLogWriter.GetPreLineString(type) + text,
                        EventLogEntryType.Error);
                }
                else
                {
                    MyEvent.WriteEntry(VFLogWriter.GetPreLineString(type) + text,
                        EventLogEntryType.Information);
                }                
            }
        }

        /// <summary>
        /// A write-only static property. The current mode cannot be read back.
        /// </summary>
        public static VFLogWriterModeE SetOutputMode
        {
            set
            {
                VFLogWriter.m_OutputMode = value;
            }
        }

        public static void SetLogFileName(string filename)
        {
            VFLogWriter.m_Filename = filename;
        }

        static String GetPreLineString(VFMessageTypeE type)
        {
            // Produces a prefix such as "Error: <short time> > ", where the short-time format
            // follows the current culture.
            return type.ToString() + ": " + DateTime.Now.ToShortTimeString() + " > ";

        }
    }

    public enum VFLogWriterModeE
    {
        ConsoleOutput
        ,LogFileOutput
        ,ConsoleAndLogFileOutput
        ,EventLogOutput
    }

    public enum VFMessageTypeE
    {
        Information,
        Error
    }

}
