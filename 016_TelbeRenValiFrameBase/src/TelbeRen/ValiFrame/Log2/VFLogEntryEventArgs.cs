/*
 * Carries one VFLogEntry to the handlers of log-entry events.
 */
using System;

namespace TelbeRen.ValiFrame.Log2
{
  public class VFLogEntryEventArgs : EventArgs
  {
    public VFLogEntry LogEntry;

    public VFLogEntryEventArgs(VFLogEntry entry)
    {
      this.LogEntry = entry;
    }
  }
}
