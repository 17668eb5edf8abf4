/*
 * Models one log record (severity, local timestamp, sender, message, details, an optional stack
 * trace and a settable log context) and converts it to and from one text line. Every constructor
 * goes through Init. Init stamps the time and stores a trimmed stack trace only for Critical and
 * Exception entries. When no sender object is given, Init takes the sender from the first stack
 * frame outside the logging code. ToString writes a fixed layout that FromString parses back, so
 * the two must change together.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Globalization;

namespace TelbeRen.ValiFrame.Log2
{
  public class VFLogEntry
  {
    #region Fields
    private VFLogSeverityTypeE m_Severity;
    private DateTime m_DateTime;
    /// <summary>
    /// Text fields start as empty strings, so parts that are never set are not null.
    /// </summary>
    private string m_Sender = "";
    private string m_Text = "";
    private string m_Details = "";
    private string m_Trace = "";
    private string m_LogContext = "";
    #endregion // Fields

    #region Properties
    public VFLogSeverityTypeE Severity
    {
      get { return m_Severity; }
    }

    public DateTime DateTime
    {
      get { return m_DateTime; }
    }

    public String Sender
    {
      get { return m_Sender; }
    }

    public String Text
    {
      get { return m_Text; }
    }

    public String Details
    {
      get { return m_Details;}
    }
    
    public string Trace
    {
      get {return m_Trace; }
    }

    /// <summary>
    /// The only value that can change after construction. ToString does not write it, so an entry
    /// built by FromString has an empty context.
    /// </summary>
    public string LogContext
    {
      get { return m_LogContext; }
      set { m_LogContext = value; }
    }
    #endregion // Properties

    #region Constructors and Init
    /// <summary>
    /// With no arguments the sender comes from the stack trace and the severity stays at the enum's
    /// zero value.
    /// </summary>
    public VFLogEntry()
    {
      Init(null, null, null, null);
    }

    public VFLogEntry(object sender, string text)
    {
      Init(sender, text, null, null);
    }

    public VFLogEntry(object sender, string text, string details)
    {
      Init(sender, text, details, null);
    }

    public VFLogEntry(object sender, string text, string details, VFLogSeverityTypeE severity)
    {
      Init(sender, text, details, severity);
    }

    public VFLogEntry(object sender, string text, string details, VFLogSeverityTypeE severity, string logContext)
    {
      Init(sender, text, details, severity);
      // A null context keeps the empty default.
      if (logContext != null)
      {
        m_LogContext = logContext;
      }
    }

    public VFLogEntry(object sender, string text, VFLogSeverityTypeE severity)
    {
      Init(sender, text, null, severity);
    }

    /// <summary>
    /// Null arguments keep the field defaults, except the sender, which falls back to the name
    /// taken from the stack.
    /// </summary>
    private void Init(object sender, string text, string details, VFLogSeverityTypeE? severity)
    {
      m_DateTime = DateTime.Now;
      // A stack trace is kept only for Critical and Exception, the two severities whose ToString
      // output includes it.
      if ((severity != null) && ((severity == VFLogSeverityTypeE.Critical) || (severity == VFLogSeverityTypeE.Exception)))
      {
        m_Trace = GetTrace();
      }
      else
      {
        m_Trace = "";
      }

      if (sender != null)
      {
        m_Sender = sender.ToString();
      }
      else
      {
        m_Sender = GetSenderFromStackTrace();
      }

      if (text != null)
      {
        m_Text = text;
      }

      if (details != null)
      {
        m_Details = details;
      }

      if (severity != null)
      {
        m_Severity = (VFLogSeverityTypeE)severity;
      }
    }

    private string GetSenderFromStackTrace()
    {
      string ret = "";
      try
      {
        // The trace is read under the invariant UI culture so its frames use the English "at " and
        // " in " words searched for below; the caller's culture is restored right after.
        CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        string stacktrace = Environment.StackTrace;
        Thread.CurrentThread.CurrentUICulture = currentUICulture;

        int indexStart = -1;
        int index = -1;
        string nameOfLog = this.GetType().ToString();
        bool foundNameOfLog = false;
        string[] split = stacktrace.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        // Zerlegung in einzelne Zeilen (at ...)
        do
        {
          // Frames are skipped until one names this type, then every further frame that names this
          // type or holds "Log(" is skipped too. The loop stops at the first frame outside the
          // entry and the logging methods.
          index++;
          if (foundNameOfLog == false) foundNameOfLog = split[index].Contains( nameOfLog);
        } while ((foundNameOfLog == false) ||
                 (split[index].Contains( nameOfLog) == true) ||
                 (split[index].Contains("Log(") == true));
        string part = split[index];
        // bis "in" laesst sich der Block extrahieren,
        // in der dynamischen Bibliothek steht kein "in".
        indexStart = part.IndexOf("at ", indexStart + 1) + 3;
        // Example: "at A.B.Run(Int32 x) in f.cs" gives "A.B.Run(Int32 x)". Without " in ", the
        // length is not positive and the rest of the line after "at " is taken.
        int indexEnd = part.IndexOf(" in ", indexStart);
        int length = indexEnd - indexStart;
        if (length>0)
        {
          ret = part.Substring(indexStart, indexEnd - indexStart);
        }
        else
        {
          ret = part.Substring(indexStart);
        }
      }
      catch (Exception)
      {
      }
      // Any exception while reading or scanning the frames leaves the sender empty.
      return ret;
    }

    /// <summary>
    /// Parses the layout produced by ToString. Everything before the first '&gt;' is the date in
    /// invariant "G" format. Two characters later come the severity up to ':' and the message up to
    /// ",Details:" or, without details, up to the last ", " before the sender, which ends at
    /// ", Trace:" or the line end, so the message may hold commas.
    /// </summary>
    public static VFLogEntry FromString(string text)
    {
      string[] split = new string[2];
      string dateString = text.Substring(0, text.IndexOf('>'));
      // Skips the date and the two characters "> " after it.
      split[1] = text.Substring(text.IndexOf(dateString) + dateString.Length + 2);
      int indexStartSplit = split[1].IndexOf(':');
      string severity = split[1].Substring(0, indexStartSplit).Trim();
      int indexEndSplit = split[1].IndexOf(",Details:");
      if (indexEndSplit == -1)
      {
        int indexSenderEnd = split[1].IndexOf(", Trace:");
        // Points at the last character of the sender, just before ", Trace:" or at the end of the
        // line.
        indexSenderEnd = (indexSenderEnd == -1 ? split[1].Length : indexSenderEnd) - 1;
        // A sender taken from the stack ends with its parameter list, which may hold ", ".
        if (split[1][indexSenderEnd] == ')')
          indexSenderEnd = split[1].LastIndexOf('(', indexSenderEnd);
        // Example "Warning: disk low, Job.Run(Int32 a, Int32 b)": stepping back to '(' passes over
        // the ", " inside the parameters, so the message is "disk low" and x lands on the space
        // before "Job".
        indexEndSplit = split[1].LastIndexOf(", ", indexSenderEnd);
      }
      string message = "";
      message = split[1].Substring(indexStartSplit + 1, indexEndSplit - indexStartSplit - 1).Trim();
      // The sender starts one character after the end of the message.
      int x = indexEndSplit + 1;
      indexStartSplit = split[1].IndexOf(",Details:");
      indexEndSplit = split[1].IndexOf(", Trace:");
      string sender = "";
      string details = "";
      string trace = "";
      // The branches depend on which of the ",Details:" and ", Trace:" markers are present. Each
      // marker chooses where the sender ends and where details or the trace begin. After details,
      // the sender follows the last ", " before the trace, so details may hold commas.
      if (indexStartSplit == -1 && indexEndSplit == -1)
        sender = split[1].Substring(x).Trim();
      else if (indexStartSplit == -1)
      {
        sender = split[1].Substring(x, indexEndSplit - x).Trim();
        // 8 is the length of ", Trace:".
        trace = split[1].Substring(indexEndSplit + 8).Trim();
      }
      else if (indexEndSplit == -1)
      {
        int indexSender = split[1].LastIndexOf(", ");
        sender = split[1].Substring(indexSender + 2).Trim();
        // 9 is the length of ",Details:"; the details run up to the last ", " in the line.
        details = split[1].Substring(indexStartSplit + 9, indexSender - indexStartSplit - 9).Trim();
      }
      else
      {
        int indexSender = split[1].LastIndexOf(", ", indexEndSplit - 1);
        sender = split[1].Substring(indexSender + 2, indexEndSplit - indexSender - 2).Trim();
        details = split[1].Substring(indexStartSplit + 9, indexSender - indexStartSplit - 9).Trim();
        // The same 8-character skip past ", Trace:".
        trace = split[1].Substring(indexEndSplit + 7 + 1).Trim();
      }
      // The parameterless constructor stamps the current time and a sender taken from the stack;
      // the lines below overwrite both.
      VFLogEntry newEntry = new VFLogEntry();
      // The invariant "G" format matches ToString, so a parsed time keeps only whole seconds.
      newEntry.m_DateTime = DateTime.ParseExact(dateString,
                                                "G",
                                                CultureInfo.InvariantCulture);
      // Parses the severity by name; an unknown name throws.
      newEntry.m_Severity = (VFLogSeverityTypeE)Enum.Parse(typeof(VFLogSeverityTypeE), severity);
      newEntry.m_Sender = sender.Trim();
      newEntry.m_Text = message.Trim();
      newEntry.m_Details = details.Trim();
      newEntry.m_Trace = trace.Trim();
      return newEntry;
    }
    #endregion 

    #region Methods
    public override string ToString()
    {
      // Only Critical and Exception lines add ", Trace:" and the stored trace, even when the trace
      // is empty. The message comes before the sender, and ",Details:" has no leading space; these
      // are the markers FromString looks for.
      if ((m_Severity == VFLogSeverityTypeE.Exception) || (m_Severity == VFLogSeverityTypeE.Critical))
      {
        if (m_Details != "")
          return string.Format("{0}> {1}: {3},Details: {4}, {2}, Trace: {5}", m_DateTime.ToString("G", CultureInfo.InvariantCulture), m_Severity, m_Sender, m_Text, m_Details, m_Trace);
        else
          return string.Format("{0}> {1}: {3}, {2}, Trace: {5}", m_DateTime.ToString("G", CultureInfo.InvariantCulture), m_Severity, m_Sender, m_Text, m_Details, m_Trace);
      }
      else
      {
        if (m_Details != "")
          return string.Format("{0}> {1}: {3},Details: {4}, {2}", m_DateTime.ToString("G", CultureInfo.InvariantCulture), m_Severity, m_Sender, m_Text, m_Details);
        else
          return string.Format("{0}> {1}: {3}, {2}", m_DateTime.ToString("G", CultureInfo.InvariantCulture), m_Severity, m_Sender, m_Text, m_Details);
      }
    }

    private string GetTrace()
    {
      string trace = Environment.StackTrace;

      // Cuts the trace after the line of the logging call so it starts at the caller's frame. If
      // neither marker is found, the whole trace is kept.
      int index = trace.IndexOf("at TelbeRen.ValiFrame.Base.VFObject.Log(");
      if (index < 0) 
        index = trace.IndexOf("TelbeRen.ValiFrame.Log2.VFLog2.Log(");
      if (index > 0)
        index = trace.IndexOf("\n", index);
      if (index > 0)
        trace = trace.Substring(index + 1);
      return trace;
    }
    #endregion // Methods
  }
}
