using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace TelbeRen.ValiFrame.Log2
{
  /// <summary>
  /// The central log. Entries are kept in memory (at most MaxEntries), written through a
  /// VFLogFileWriter once Filename is set, and handed to NewLogEntryInsert and, unless the log
  /// filter hides their severity, NewLogEntryInsertFiltered.
  /// </summary>
  public class VFLog2
  {
    #region Fields
    private static VFLog2 m_Instance = new VFLog2();
    private object m_Lock = new object();
    private List<VFLogEntry> m_Entries = new List<VFLogEntry>();
    private List<VFLogEntry> m_PendingEntries = new List<VFLogEntry>();
    private VFLogFileWriter m_Writer = null;
    private bool m_CreatingWriter = false;
    private string m_Filename = "";
    private string m_LogContext = "";
    private int m_MaxEntries = 10000;
    private Dictionary<VFLogSeverityTypeE, bool> m_LogFilter = new Dictionary<VFLogSeverityTypeE, bool>();
    private List<VFLogSeverityTypeE> m_NotFilterableSeverities =
      new List<VFLogSeverityTypeE>() { VFLogSeverityTypeE.Critical, VFLogSeverityTypeE.Exception };
    private string m_RegistryKey = @"SOFTWARE\TelbeRen\ValiFrame\Settings\LogFilter\";
    #endregion // Fields

    #region Events
    public event EventHandler<VFLogEntryEventArgs> NewLogEntryInsert;
    public event EventHandler<VFLogEntryEventArgs> NewLogEntryInsertFiltered;
    #endregion // Events

    #region Properties
    public static VFLog2 Instance
    {
      get { return m_Instance; }
    }

    /// <summary>
    /// Setting a name closes the current file and appends to the new one. The setter throws when
    /// the file cannot be opened; the log then writes no file.
    /// </summary>
    public string Filename
    {
      get { return m_Filename; }
      set
      {
        lock (m_Lock)
        {
          if (m_Writer != null)
          {
            m_Writer.Dispose();
            m_Writer = null;
          }
          m_Filename = value;
          // The writer logs a warning while it is constructed (file rights). Such entries wait
          // in m_PendingEntries instead of creating a second writer.
          m_CreatingWriter = true;
          try
          {
            m_Writer = new VFLogFileWriter(value, true);
          }
          finally
          {
            m_CreatingWriter = false;
          }
          foreach (VFLogEntry entry in m_PendingEntries)
          {
            m_Writer.WriterLine(entry.ToString());
          }
          m_PendingEntries.Clear();
        }
      }
    }

    /// <summary>
    /// True hides the severity. Every severity has an entry; the not filterable ones stay false.
    /// </summary>
    public Dictionary<VFLogSeverityTypeE, bool> LogFilter
    {
      get { return m_LogFilter; }
    }

    public List<VFLogSeverityTypeE> NotFilterableSeverities
    {
      get { return m_NotFilterableSeverities; }
    }

    public int MaxEntries
    {
      get { return m_MaxEntries; }
    }
    #endregion // Properties

    #region Constructors and Init
    private VFLog2()
    {
      RegistryKey key = Registry.CurrentUser.OpenSubKey(m_RegistryKey);
      foreach (VFLogSeverityTypeE severity in Enum.GetValues(typeof(VFLogSeverityTypeE)))
      {
        bool hidden = false;
        if ((key != null) && !m_NotFilterableSeverities.Contains(severity))
        {
          bool.TryParse((string)key.GetValue(severity.ToString(), "False"), out hidden);
        }
        m_LogFilter[severity] = hidden;
      }
    }
    #endregion // Constructors and Init

    #region Methods
    public void Log(Exception exception)
    {
      Insert(new VFLogEntry(null, exception.Message, exception.ToString(), VFLogSeverityTypeE.Exception, m_LogContext));
    }

    public void Log(string text)
    {
      Insert(new VFLogEntry(null, text, null, VFLogSeverityTypeE.Info, m_LogContext));
    }

    /// <summary>
    /// The format is used as plain text when no arguments are passed, so braces in it need no
    /// escaping then.
    /// </summary>
    public void Log(VFLogSeverityTypeE severity, string format, params object[] args)
    {
      string text = ((args != null) && (args.Length > 0)) ? string.Format(format, args) : format;
      Insert(new VFLogEntry(null, text, null, severity, m_LogContext));
    }

    public VFLogEntry[] GetAllLogEntries()
    {
      lock (m_Lock)
      {
        return m_Entries.ToArray();
      }
    }

    /// <summary>
    /// Entries logged from now on carry this context, until EndLogContext.
    /// </summary>
    public void SetLogContext(string logContext)
    {
      m_LogContext = logContext;
    }

    public void EndLogContext()
    {
      m_LogContext = "";
    }

    public void SaveLogFilterToRegistry()
    {
      RegistryKey key = Registry.CurrentUser.CreateSubKey(m_RegistryKey);
      foreach (KeyValuePair<VFLogSeverityTypeE, bool> filter in m_LogFilter)
      {
        if (!m_NotFilterableSeverities.Contains(filter.Key))
        {
          key.SetValue(filter.Key.ToString(), filter.Value.ToString());
        }
      }
      key.Close();
    }

    /// <summary>
    /// Stores and writes the entry, then raises the events outside the lock, so handlers that
    /// marshal to the UI thread cannot deadlock with a logging UI thread.
    /// </summary>
    private void Insert(VFLogEntry entry)
    {
      lock (m_Lock)
      {
        m_Entries.Add(entry);
        if (m_Entries.Count > m_MaxEntries)
        {
          m_Entries.RemoveAt(0);
        }
        if (m_CreatingWriter)
        {
          m_PendingEntries.Add(entry);
        }
        else if (m_Writer != null)
        {
          m_Writer.WriterLine(entry.ToString());
        }
      }
      EventHandler<VFLogEntryEventArgs> handler = NewLogEntryInsert;
      if (handler != null)
      {
        handler(this, new VFLogEntryEventArgs(entry));
      }
      handler = NewLogEntryInsertFiltered;
      if ((handler != null) && !m_LogFilter[entry.Severity])
      {
        handler(this, new VFLogEntryEventArgs(entry));
      }
    }
    #endregion // Methods
  }
}
