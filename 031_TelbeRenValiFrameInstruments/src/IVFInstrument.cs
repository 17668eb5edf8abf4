/*
 * Common instrument contract that the aux controller, BERT, counter and function generator
 * contracts extend. It covers connection, identity and revision properties, reset, clear,
 * self-test, and error checks. Settings can also be stored and loaded under a registry parent key
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFInstrument
  {
    Boolean Offline { get; set; }
    Boolean Connected { get; }
    String Options { get; }
    String Name { get; }
    String Description { get; set; }
    String Address { get; set; }
    TimeSpan TimeOut { get; set; }
    InstrumentType Type { get; }
    String Model { get; }
    String Company { get; }
    String DriverRevision { get; }
    String InstrumentRevision { get; }
    List<RevisionInfo> RequiredRevisions { get; }
    String SerialNumber { get; }
    String DllName { get; set; }

    /// <summary>
    /// Connect takes the address and timeout directly, plus flags for querying identity and
    /// performing a reset; Address and TimeOut also exist as settable properties.
    /// </summary>
    void Connect(String address, TimeSpan timeOut, Boolean queryIdentity, Boolean performReset);
    Boolean Reset();
    Boolean Clear();
    Boolean SelfTest();
    /// <summary>
    /// Returns a bool and reports a message through an out parameter.
    /// </summary>
    Boolean CheckInstrumentRevision(Boolean showLog, out String errorMsg);
    String[] GetRequiredInstrumentRevisions();
    String[] GetRequiredInstrumentRevisions(String model);
    Boolean Identify();
    void Disconnect();
    void ClearErrorQueue();
    void CheckForError();
    Boolean GetSettings(String registryParentKey);
    Boolean StoreSettings(String registryParentKey);
  }
}
