/*
 * Connects the D-PHY frame generator to its instruments, using settings held in the handler's
 * property tree. The constructor looks up every property handle once. Go then reads the link
 * settings into a MipiSystemConnectionInfo, either connects the real system or builds placeholder
 * arb objects in offline mode, and hands instruments, channels, calibration data and timings to
 * the frame generator. Finally it writes the resulting skews back as properties. Every read
 * follows the same pattern: queries are added to one get-property command, the command is posted
 * with PostCommandAndWait, and only then are the values read back from that same command.
 */
namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
  using System;
  using System.Linq;
  using System.Text;

  using Agilent.SeriesM80XX.Api.Errors;
  using Agilent.SeriesM80XX.Api.InstrumentState;

  using TelbeRen.ValiFrame.Instruments;

  using System.IO;
  using System.Windows;

  using System.Reflection;
  using System.Globalization;
  using System.Threading;
  using TelbeRen.DPhyEditor.Properties;
  using System.Xml.Linq;

  [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
  internal class DPhyIscConnectInstrumentsCommand : CustomCommandBase, IOverlappedCommand, IDisposable
  {
    /// <summary>
    /// Layer obtained for the handler's Location; it supplies the plugin model, the connection
    /// system and the frame generator that Go drives. The cast uses as, so a layer of another type
    /// yields null here.
    /// </summary>
    private DPhyModuleAbstractionLayer m_Mal;
    private ICommandActionHandler m_Handler;
    /// <summary>
    /// Built up field by field in ConfigureTheSystem and then read by ConnectToInstruments for
    /// Connect, SetInstruments, SetChannels and the saved connection file.
    /// </summary>
    private MipiSystemConnectionInfo m_DPhyConnectionInfo;

    /// <summary>
    /// Writes through the Status setter and the final Complete check in Go both take this lock, so
    /// a Cancel cannot land between that check and its write.
    /// </summary>
    private object m_StatusLocker = new object();
    private OverlappedCommandState m_Status;
    public OverlappedCommandState Status
    {
      get
      {
        return m_Status;
      }
        
      set
      {
        lock (m_StatusLocker)
        {
          m_Status = value;
        }
      }
    }

    /// <summary>
    /// Target of SaveConnectionInfo, under the common application data folder; it is written only
    /// after a real, non-offline connect.
    /// </summary>
    private string m_ConnectionInfoFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelbeRen", "D-PHY Editor", "connection.info");
    private Mutex m_Lock = new Mutex();

    private bool m_Disposed;

    /// <summary>
    /// Property handles resolved once by the constructor. They are used only as keys: they are
    /// passed to PropertiesHelper to add a query and later to read that query's result, or to set a
    /// value.
    /// </summary>
    private XElement m_XOfflineMode;
    private XElement m_XNumberOfLanes;
    private XElement m_XAwgModel;
    private XElement m_XClockSeparated;
    private XElement m_XAwgHostIpAddress;
    private XElement m_XAwgClockSyncHiSlip;
    private XElement m_XAwgOneHiSlip;
    private XElement m_XAwgTwoHiSlip;
    private XElement m_XAwgThreeHiSlip = null;
    private XElement m_XOscilloscopeOfflineMode = null;
    private XElement m_XOscilloscopeVisaAddress = null;
    private XElement m_XConnected = null;
    private XElement m_XPatternMode = null;
    private XElement m_XHsDataRate = null;
    private XElement m_XLpDataRate = null;
    private XElement m_XClockPrepareLength = null;
    private XElement m_XClockZeroLength = null;
    private XElement m_XClockPreLength = null;
    private XElement m_XClockPostLength = null;
    private XElement m_XClockTrailLength = null;
    private XElement m_XClockMissLength = null;
    private XElement m_XZeroLength = null;
    private XElement m_XPrepareLength = null;
    private XElement m_XTrailLength = null;
    private XElement m_XExitLength = null;
    private XElement m_XWakeupLength = null;
    private XElement m_XInitLength = null;
    private XElement m_XInitSkewCalLength = null;
    private XElement m_XPeriodicSkewCalLength = null;
    private XElement m_XAwgMod1Channel1 = null;
    private XElement m_XAwgMod1Channel2 = null;
    private XElement m_XAwgMod1Channel3 = null;
    private XElement m_XAwgMod1Channel4 = null;
    private XElement m_XAwgMod2Channel1 = null;
    private XElement m_XAwgMod2Channel2 = null;
    private XElement m_XAwgMod2Channel3 = null;
    private XElement m_XAwgMod2Channel4 = null;
    private XElement m_XAwgMod3Channel1 = null;
    private XElement m_XAwgMod3Channel2 = null;
    private XElement m_XAwgMod3Channel3 = null;
    private XElement m_XAwgMod3Channel4 = null;

    /// <summary>
    /// All handle lookups happen here, before any Go call, so each later step only posts queries
    /// and never resolves a property path again.
    /// </summary>
    public DPhyIscConnectInstrumentsCommand(ICommandActionHandler containingHandler)
    {
      if (null == containingHandler)
      {
        throw new ArgumentNullException("containingHandler");
      }

      m_Handler = containingHandler;
      // If the handler returns no layer, or one of another type, m_Mal stays null and the first
      // access to it is in Go.
      m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
      m_DPhyConnectionInfo = new MipiSystemConnectionInfo();

      this.GetStateCoreLinkProperties();
      this.GetStateCoreDataPatternProperties();
      this.GetStateCoreDataRateAndTtcProperties();
      this.GetStateCoreProtocolTimingsProperties();
      this.GetStateCoreSkews();
    }

    /// <summary>
    /// Link and instrument settings are looked up under the handler's own Location, in the groups
    /// AWG Setup, Oscilloscope Setup and System.
    /// </summary>
    private void GetStateCoreLinkProperties()
    {
      m_XOfflineMode = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "OfflineMode");
      m_XNumberOfLanes = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "Lanes");
      
      m_XAwgModel = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgModel");
      m_XClockSeparated = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "ClockSeparated");
      m_XAwgHostIpAddress = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgIPAddress");
      m_XAwgClockSyncHiSlip = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgClockSyncHiSlip");
      m_XAwgOneHiSlip = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgOneHiSlip");
      m_XAwgTwoHiSlip = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgTwoHiSlip");
      m_XAwgThreeHiSlip = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgThreeHiSlip");
      m_XOscilloscopeOfflineMode = m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeOfflineMode");
      m_XOscilloscopeVisaAddress = m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeVisaAddress");
      m_XConnected = m_Handler.GetProperty(m_Handler.Location, "System", "Connected");
    }

    /// <summary>
    /// Unlike the link properties, pattern, rate, timing and skew properties use fixed DPHY1 paths
    /// rather than m_Handler.Location.
    /// </summary>
    private void GetStateCoreDataPatternProperties()
    {
      var data = "DPHY1.Data";
      m_XPatternMode = m_Handler.GetProperty(data, @"Pattern", "PatternMode");
    }

    private void GetStateCoreDataRateAndTtcProperties()
    {
      var link = "DPHY1.Link";
      m_XHsDataRate = m_Handler.GetProperty(link, @"High Speed Mode", "DataRate");
      m_XLpDataRate = m_Handler.GetProperty(link, @"Low Power Mode", "DataRate");
    }

    /// <summary>
    /// Fourteen timing handles, all in the Protocol Timings group. GetTimings reads all of them in
    /// one batch and copies each into a MipiTimings field.
    /// </summary>
    private void GetStateCoreProtocolTimingsProperties()
    {
      var link = "DPHY1.Link";
      m_XClockPrepareLength = m_Handler.GetProperty(link, @"Protocol Timings", "ClockPrepareLength");
      m_XClockZeroLength = m_Handler.GetProperty(link, @"Protocol Timings", "ClockZeroLength");
      m_XClockPreLength = m_Handler.GetProperty(link, @"Protocol Timings", "ClockPreLength");
      m_XClockPostLength = m_Handler.GetProperty(link, @"Protocol Timings", "ClockPostLength");
      m_XClockTrailLength = m_Handler.GetProperty(link, @"Protocol Timings", "ClockTrailLength");
      m_XClockMissLength = m_Handler.GetProperty(link, @"Protocol Timings", "ClockMissLength");
      m_XPrepareLength = m_Handler.GetProperty(link, @"Protocol Timings", "PrepareLength");
      m_XZeroLength = m_Handler.GetProperty(link, @"Protocol Timings", "ZeroLength");
      m_XTrailLength = m_Handler.GetProperty(link, @"Protocol Timings", "TrailLength");
      m_XExitLength = m_Handler.GetProperty(link, @"Protocol Timings", "ExitLength");
      m_XWakeupLength = m_Handler.GetProperty(link, @"Protocol Timings", "WakeupLength");
      m_XInitLength = m_Handler.GetProperty(link, @"Protocol Timings", "InitLength");
      m_XInitSkewCalLength = m_Handler.GetProperty(link, @"Protocol Timings", "InitialSkewCalLength");
      m_XPeriodicSkewCalLength = m_Handler.GetProperty(link, @"Protocol Timings", "PeriodicSkewCalLength");
    }

    /// <summary>
    /// Twelve skew handles: three modules with four channels each. UpdateM8190ASkews writes four of
    /// them and UpdateM8195ASkews writes four, eight or twelve, depending on lanes and clock
    /// separation.
    /// </summary>
    private void GetStateCoreSkews()
    {
      var link = "DPHY1.Lane";
      var group = "Skew";

      m_XAwgMod1Channel1 = m_Handler.GetProperty(link, group, "AwgMod1Channel1");
      m_XAwgMod1Channel2 = m_Handler.GetProperty(link, group, "AwgMod1Channel2");
      m_XAwgMod1Channel3 = m_Handler.GetProperty(link, group, "AwgMod1Channel3");
      m_XAwgMod1Channel4 = m_Handler.GetProperty(link, group, "AwgMod1Channel4");
      m_XAwgMod2Channel1 = m_Handler.GetProperty(link, group, "AwgMod2Channel1");
      m_XAwgMod2Channel2 = m_Handler.GetProperty(link, group, "AwgMod2Channel2");
      m_XAwgMod2Channel3 = m_Handler.GetProperty(link, group, "AwgMod2Channel3");
      m_XAwgMod2Channel4 = m_Handler.GetProperty(link, group, "AwgMod2Channel4");
      m_XAwgMod3Channel1 = m_Handler.GetProperty(link, group, "AwgMod3Channel1");
      m_XAwgMod3Channel2 = m_Handler.GetProperty(link, group, "AwgMod3Channel2");
      m_XAwgMod3Channel3 = m_Handler.GetProperty(link, group, "AwgMod3Channel3");
      m_XAwgMod3Channel4 = m_Handler.GetProperty(link, group, "AwgMod3Channel4");
    }

    /// <summary>
    /// Runs the whole connect sequence. If the plugin already reports a connection, nothing is
    /// reconnected: the warning is only written to the log, and the returned state stays Ok. Status
    /// ends as Completed, including after a failure, or as Cancelled after a Cancel call; Go never
    /// checks for cancellation.
    /// </summary>
    public override IExecutionState Go()
    {
      // Only retVal is returned. errors collects the already-connected case, which is logged below
      // and never merged into the result.
      var retVal = ExecutionState.Ok();
      var errors = new ExecutionState();

      // Sets the invariant culture on the calling thread for the rest of the connect, so
      // culture-sensitive number formatting and parsing there do not follow the user's locale; the
      // culture is not restored when Go returns.
      System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      Status = OverlappedCommandState.Running;
      if (m_Mal.PluginModel.IsConnected)
      {
        var builder = new StringBuilder();
        builder.AppendLine(Resources.AlreadyConnectedWarningMessage);
        errors.Append(-241, 58080, builder.ToString());
      }
      else
      {
        // The order matters: GetSkews reads skews from the frame generator that
        // ConnectToInstruments has just configured, and the Connected property is written only
        // after both have succeeded.
        try
        {
          // Notify the GUI that a connection attempt has started
          ExecutionStartedGUINotification();

          // Connect and set status and strings according to the connection status
          ConnectToInstruments();

          // Get the current skews from the plugin
          GetSkews();

          // Notify the GUI that the execution has ended
          retVal.Append(ExecutionEndedGUINotification());
        }
        catch (Exception ex)
        {
          var builder = new StringBuilder();
          builder.AppendLine(Resources.ConnectInstrumentsCommandExceptionMessage);
          builder.AppendLine(ex.Message);
          retVal.Append(-233, 58034, builder.ToString());

          // Notify the GUI that the execution failed
          ExecutionFailedGUINotification();
        }
      }

      // Only the already-connected branch appends to errors, so this logging runs only when Go
      // skipped the connect.
      if (!errors.IsOk)
      {
        foreach (ErrorEntry e in errors.ErrorMessages)
        {
          m_Handler.Logger.Warning("{0} : {1}", e.UniqueId, e.Message);
        }
      }

      // Test and set happen under the same lock as the Status setter, so a Cancel made during Go
      // is not overwritten with Complete.
      lock (m_StatusLocker)
      {
        if (m_Status != OverlappedCommandState.Cancelled)
          m_Status = OverlappedCommandState.Complete;
      }
      return retVal;
    }

    private void ExecutionStartedGUINotification()
    {
      m_Mal.PluginModel.IsConnecting = true;
    }

    /// <summary>
    /// Clears the connecting flag, hides the connection view and marks the model connected before
    /// persisting Connected = true. The result of that property write is returned, so Go reports a
    /// failed write in its own result.
    /// </summary>
    private IExecutionState ExecutionEndedGUINotification()
    {
      var retVal = ExecutionState.Ok();

      m_Mal.PluginModel.IsConnecting = false;
      m_Mal.PluginModel.ShowConnectionView = false;
      m_Mal.PluginModel.IsConnected = true;

      ICommandSetProperty cmd = (ICommandSetProperty)m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
      PropertiesHelper.AddQuerySetPropertyValue(cmd, m_XConnected, true);
      retVal.Append(m_Handler.PostCommandAndWait(cmd));

      return retVal;
    }

    /// <summary>
    /// Clears both flags but leaves ShowConnectionView as it was, so after a failed attempt the
    /// connection view stays in its current state.
    /// </summary>
    private void ExecutionFailedGUINotification()
    {
      m_Mal.PluginModel.IsConnecting = false;
      m_Mal.PluginModel.IsConnected  = false;
    }

    /// <summary>
    /// Reads the link settings in one batch, lets ConfigureTheSystem fill the connection info, and
    /// then follows one of two paths, chosen by OfflineMode. The path ends with channels,
    /// calibration data and AWG timings applied to the frame generator in either case.
    /// </summary>
    private void ConnectToInstruments()
    {
      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XNumberOfLanes);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgModel);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XOfflineMode);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XOscilloscopeOfflineMode);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockSeparated);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgHostIpAddress);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgOneHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgTwoHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgThreeHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XOscilloscopeVisaAddress);
      m_Handler.PostCommandAndWait(cmd);

      // ConfigureTheSystem posts its own query batch; of this batch, only the OfflineMode and
      // Lanes results are used below.
      this.ConfigureTheSystem();

      bool offlineMode = PropertiesHelper.GetQuerySetValue(cmd, m_XOfflineMode);
      if (offlineMode)
      {
        // Offline path: no instrument is contacted. Placeholder arb objects are built from the
        // model and lane count, and the bus layout is made locally as a single active bus whose
        // lane count is the Lanes value cast to int.
        var modules = this.FillOfflineModeModules();
        // The clock-separation flag comes from ConfigureTheSystem, and the DSO passed is whatever
        // the system object currently holds.
        m_Mal.DPhyFrameGenerator.SetInstruments(modules, m_DPhyConnectionInfo.KeepClockSepatarted, m_Mal.DPhySystem.DSO);

        var busLayout = new MipiBusLayout();
        busLayout.Active = new bool[1];
        busLayout.Active[0] = true;
        busLayout.NumberOfLanes = new int[1];
        busLayout.NumberOfLanes[0] = (int)PropertiesHelper.GetQuerySetValue(cmd, m_XNumberOfLanes);

        m_Mal.DPhyFrameGenerator.BusLayout = busLayout;
      }
      else
      {
        // Online path: the system connects with the filled info, the frame generator takes the bus
        // layout and AWGs the system reports, and only this path writes the connection file.
        m_Mal.DPhySystem.Connect(m_DPhyConnectionInfo);

        m_Mal.DPhyFrameGenerator.BusLayout = m_Mal.DPhySystem.BusLayout;
        m_Mal.DPhyFrameGenerator.SetInstruments(m_Mal.DPhySystem.Awg, m_DPhyConnectionInfo.KeepClockSepatarted, m_Mal.DPhySystem.DSO);
        m_Mal.DPhySystem.SaveConnectionInfo(m_ConnectionInfoFile);
      }

      // Channels holds the lane count set in ConfigureTheSystem and is applied on both paths.
      m_Mal.DPhyFrameGenerator.SetChannels(m_DPhyConnectionInfo.Channels);

      // The same relative path is stored as the calibration table path and used for loading, so
      // the two always agree.
      string path = "DPhy";
      m_Mal.DPhyFrameGenerator.CalibrationTablePath = path;
      m_Mal.DPhyFrameGenerator.LoadCalibrationData(path);

      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      // GetTimings posts two more query batches, one for rates and timings and one for the pattern
      // mode, before the result is passed to InitAwgSetting.
      m_Mal.DPhyFrameGenerator.InitAwgSetting(this.GetTimings());
    }

    /// <summary>
    /// Fills m_DPhyConnectionInfo from one fresh property batch. It sets the model configuration,
    /// lane count, IP address, clock separation, the HiSlip addresses in slot order, and the
    /// oscilloscope settings.
    /// </summary>
    private void ConfigureTheSystem()
    {
      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XNumberOfLanes);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgModel);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XOscilloscopeOfflineMode);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockSeparated);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgHostIpAddress);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgClockSyncHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgOneHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgTwoHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgThreeHiSlip);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XOscilloscopeVisaAddress);
      m_Handler.PostCommandAndWait(cmd);

      // Always configures AWG mode with a single bus; MultiBus is fixed to false.
      m_DPhyConnectionInfo.AwgMode = true;
      var awgModelType = (AwgModelType)PropertiesHelper.GetQuerySetValue(cmd, m_XAwgModel);
      m_DPhyConnectionInfo.ParBERTConfig = PropertiesHelper.ConvertAwgEnums(awgModelType);
      // Channels is the Lanes value cast to int, and BusLayout is its decimal text; for example,
      // Channels 4 gives BusLayout "4".
      m_DPhyConnectionInfo.Channels = (int)PropertiesHelper.GetQuerySetValue(cmd, m_XNumberOfLanes);
      m_DPhyConnectionInfo.BusLayout = m_DPhyConnectionInfo.Channels.ToString();
      m_DPhyConnectionInfo.MultiBus = false;
      m_DPhyConnectionInfo.AwgIpAddress = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgHostIpAddress);
      m_DPhyConnectionInfo.KeepClockSepatarted = PropertiesHelper.GetQuerySetValue(cmd, m_XClockSeparated);
      // Four slots that start empty; a slot the branches below do not fill stays an empty string.
      m_DPhyConnectionInfo.AwgHiSlip = new string[] { "", "", "", "" };
      // For AwgModelType.M8190, only the first two slots are filled, from AwgOneHiSlip and
      // AwgTwoHiSlip. Lane count and clock separation do not change this.
      if (awgModelType == AwgModelType.M8190)
      {
         m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
         m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgTwoHiSlip);
      }
      else if (m_DPhyConnectionInfo.KeepClockSepatarted)
      {
         switch (m_DPhyConnectionInfo.Channels)
         {
            case 1:
            case 2:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgClockSyncHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[2] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgTwoHiSlip);
               break;
            case 3:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgClockSyncHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[2] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgTwoHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[3] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgThreeHiSlip);
               break;
            case 4:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgClockSyncHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[2] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgTwoHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[3] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgThreeHiSlip);
               break;
         }
      }
      else
      {
         // With a shared clock, one lane uses a single slot from AwgOneHiSlip and no clock-sync
         // address. From two lanes up, slot 0 is the clock-sync address and each extra lane adds
         // the next module's address; for example, 3 lanes gives {ClockSync, One, Two, ""}.
         switch (m_DPhyConnectionInfo.Channels)
         {
            case 1:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               break;
            case 2:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgClockSyncHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               break;
            case 3:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgClockSyncHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[2] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgTwoHiSlip);
               break;
            case 4:
               m_DPhyConnectionInfo.AwgHiSlip[0] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgClockSyncHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[1] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgOneHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[2] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgTwoHiSlip);
               m_DPhyConnectionInfo.AwgHiSlip[3] = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgThreeHiSlip);
               break;
         }
      }

      // The oscilloscope is taken into account only for AwgModelType.M8190, where availability is
      // the inverse of OscilloscopeOfflineMode. For other models DsoAvailable is false and Dso is
      // left unchanged.
      if (awgModelType == AwgModelType.M8190)
      {
        m_DPhyConnectionInfo.DsoAvailable = !PropertiesHelper.GetQuerySetValue(cmd, m_XOscilloscopeOfflineMode);
        m_DPhyConnectionInfo.Dso = PropertiesHelper.GetQuerySetValue(cmd, m_XOscilloscopeVisaAddress);
      }
      else
      {
        m_DPhyConnectionInfo.DsoAvailable = false;
      }
    }

    private int GetRequiredNumberOfAwgs()
    {
      int retVal = 0;

      if (m_DPhyConnectionInfo.KeepClockSepatarted)
      {
         switch (m_DPhyConnectionInfo.Channels)
         {
            case 1:
               retVal = 3;
               break;
            case 2:
               retVal = 3;
               break;
            case 3:
               retVal = 4;
               break;
            case 4:
               retVal = 4;
               break;
         }
      }
      else
      {
         switch (m_DPhyConnectionInfo.Channels)
         {
            case 1:
               retVal = 1;
               break;
            case 2:
               retVal = 3;
               break;
            case 3:
               retVal = 3;
               break;
            case 4:
               retVal = 4;
               break;
         }
      }

      return retVal;
   }

    /// <summary>
    /// Creates placeholder arb objects for offline mode, sized by model, lane count and clock
    /// separation. It returns null for a model that is neither AwgModelType.M8195 nor
    /// AwgModelType.M8190, and that null is passed straight to SetInstruments.
    /// </summary>
    private IVFArb[] FillOfflineModeModules()
    {
      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgModel);
      m_Handler.PostCommandAndWait(cmd);

      IVFArb[] retVal = null;

      AwgModelType awg = PropertiesHelper.GetQuerySetValue(cmd, m_XAwgModel);
      if (awg == AwgModelType.M8195)
      {
        // AwgModelType.M8195 counts: separated clock gives 2 objects for 1 or 2 lanes and 3 for 3
        // or 4; shared clock gives 1, 2, 2 and 3 for 1 to 4 lanes. A lane count outside 1 to 4
        // leaves numAwg at 0 and gives an empty array.
        int numAwg = 0;
        if (m_DPhyConnectionInfo.KeepClockSepatarted)
         {
            switch (m_DPhyConnectionInfo.Channels)
            {
               case 1:
                  numAwg = 2;
                  break;
               case 2:
                  numAwg = 2;
                  break;
               case 3:
                  numAwg = 3;
                  break;
               case 4:
                  numAwg = 3;
                  break;
            }
         }
         else
         {
            switch (m_DPhyConnectionInfo.Channels)
            {
               case 1:
                  numAwg = 1;
                  break;
               case 2:
                  numAwg = 2;
                  break;
               case 3:
                  numAwg = 2;
                  break;
               case 4:
                  numAwg = 3;
                  break;
            }
         }

        retVal = new IVFArb[numAwg];
        for (int i = 0; i < retVal.Length; i++)
        {
          retVal[i] = new VFAgM8195A();
        }
      }
      else if (awg == AwgModelType.M8190)
      {
        // One object per lane plus one; for example, 2 lanes gives 3 AwgModelType.M8190 objects.
        retVal = new IVFArb[m_DPhyConnectionInfo.Channels + 1];

        for (int i = 0; i < retVal.Length; i++)
        {
          retVal[i] = new VFAgM8190A();
        }
      }

      return retVal;
    }

    /// <summary>
    /// Reads both data rates and all protocol timings in one batch and copies each into the
    /// matching MipiTimings field. The pattern mode is fetched separately by
    /// ConvertPluginPatternMode.
    /// </summary>
    private MipiTimings GetTimings()
    {
      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XLpDataRate);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XLpDataRate);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XHsDataRate);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XPrepareLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XZeroLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XTrailLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XExitLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockPrepareLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockZeroLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockPreLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockPostLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockTrailLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockMissLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XWakeupLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XInitLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XInitSkewCalLength);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XPeriodicSkewCalLength);
      m_Handler.PostCommandAndWait(cmd);

      var retVal = new MipiTimings();

      retVal.Mode = ConvertPluginPatternMode();
      retVal.LpFrequency = PropertiesHelper.GetQuerySetValue(cmd, m_XLpDataRate);
      retVal.HsFrequency = PropertiesHelper.GetQuerySetValue(cmd, m_XHsDataRate);
      retVal.T_HsPrepare = PropertiesHelper.GetQuerySetValue(cmd, m_XPrepareLength);
      retVal.T_HsZero = PropertiesHelper.GetQuerySetValue(cmd, m_XZeroLength);
      retVal.T_HsTrail = PropertiesHelper.GetQuerySetValue(cmd, m_XTrailLength);
      retVal.T_HsExit = PropertiesHelper.GetQuerySetValue(cmd, m_XExitLength);
      retVal.T_ClockPrepare = PropertiesHelper.GetQuerySetValue(cmd, m_XClockPrepareLength);
      retVal.T_ClockZero = PropertiesHelper.GetQuerySetValue(cmd, m_XClockZeroLength);
      retVal.T_ClockPre = PropertiesHelper.GetQuerySetValue(cmd, m_XClockPreLength);
      retVal.T_ClockPost = PropertiesHelper.GetQuerySetValue(cmd, m_XClockPostLength);
      retVal.T_ClockTrail = PropertiesHelper.GetQuerySetValue(cmd, m_XClockTrailLength);
      retVal.T_ClkMiss = PropertiesHelper.GetQuerySetValue(cmd, m_XClockMissLength);
      retVal.T_Wakeup = PropertiesHelper.GetQuerySetValue(cmd, m_XWakeupLength);
      retVal.T_Init = PropertiesHelper.GetQuerySetValue(cmd, m_XInitLength);
      retVal.T_InitialSkewCal = PropertiesHelper.GetQuerySetValue(cmd, m_XInitSkewCalLength);
      retVal.T_PeriodicSkewCal = PropertiesHelper.GetQuerySetValue(cmd, m_XPeriodicSkewCalLength);

      return retVal;
    }

    /// <summary>
    /// Maps the property's PatternModeType to the frame generator's MipiModeE with its own query.
    /// Any value outside the five listed cases falls back to Burst, the same value retVal starts
    /// with.
    /// </summary>
    private MipiModeE ConvertPluginPatternMode()
    {
      var retVal = MipiModeE.Burst;

      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XPatternMode);
      m_Handler.PostCommandAndWait(cmd);

      PatternModeType mode = PropertiesHelper.GetQuerySetValue(cmd, m_XPatternMode);
      switch (mode)
      {
        case PatternModeType.PUREhs:
          retVal = MipiModeE.Continuous;
          break;
        case PatternModeType.FCHCLock:
          retVal = MipiModeE.FreeRun;
          break;
        case PatternModeType.Frames:
          retVal = MipiModeE.Frames;
          break;
        case PatternModeType.BCHClock:
          retVal = MipiModeE.BurstClock;
          break;
        case PatternModeType.Burst:
          retVal = MipiModeE.Burst;
          break;
        default:
          retVal = MipiModeE.Burst;
          break;
      }

      return retVal;
    }

    /// <summary>
    /// Re-reads the AWG model and chooses the skew writer for it; for any other model no skew
    /// property is written.
    /// </summary>
    private void GetSkews()
    {
      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XAwgModel);
      m_Handler.PostCommandAndWait(cmd);

      AwgModelType awg = (AwgModelType)PropertiesHelper.GetQuerySetValue(cmd, m_XAwgModel);
      switch (awg)
      {
        case AwgModelType.M8190:
          this.UpdateM8190ASkews();
          break;
        case AwgModelType.M8195:
          this.UpdateM8195ASkews();
          break;
      }
    }

    /// <summary>
    /// Needs at least four skew values. Entries 0 and 1 go to module 1 and entries 2 and 3 to
    /// module 2, channels 1 and 2 only. A shorter array throws, and Go turns that into a failure.
    /// </summary>
    private void UpdateM8190ASkews()
    {
      double[] skews = m_Mal.DPhyFrameGenerator.GetAwgSkews();

      var propertySetter = (ICommandSetProperty)m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod1Channel1, skews[0]);
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod1Channel2, skews[1]);
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod2Channel1, skews[2]);
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod2Channel2, skews[3]);
      m_Handler.PostCommandAndWait(propertySetter);
    }

    /// <summary>
    /// Writes skews in blocks of four per module, using index 4·(module−1) + (channel−1). Module 1
    /// is always written. Module 2 is added with a separated clock or more than one lane, and
    /// module 3 with a separated clock at LANE3 or at LANE4. For example, separated clock at LANE3
    /// writes all twelve and needs twelve entries.
    /// </summary>
    private void UpdateM8195ASkews()
    {
      var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XNumberOfLanes);
      PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XClockSeparated);
      m_Handler.PostCommandAndWait(cmd);

      NumberOfLanesType lanes = PropertiesHelper.GetQuerySetValue(cmd, m_XNumberOfLanes);
      bool clockSeparted = PropertiesHelper.GetQuerySetValue(cmd, m_XClockSeparated);

      double[] skews = m_Mal.DPhyFrameGenerator.GetAwgSkews();

      var propertySetter = (ICommandSetProperty)m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod1Channel1, skews[0]);
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod1Channel2, skews[1]);
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod1Channel3, skews[2]);
      PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod1Channel4, skews[3]);
      if (clockSeparted || (int)lanes > 1)
      {
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod2Channel1, skews[4]);
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod2Channel2, skews[5]);
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod2Channel3, skews[6]);
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod2Channel4, skews[7]);
      }

      if ((clockSeparted && lanes == NumberOfLanesType.LANE3) || lanes == NumberOfLanesType.LANE4)
      {
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod3Channel1, skews[8]);
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod3Channel2, skews[9]);
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod3Channel3, skews[10]);
        PropertiesHelper.AddQuerySetPropertyValue(propertySetter, m_XAwgMod3Channel4, skews[11]);
      }

      // All selected skews are written by one set-property command, posted once.
      m_Handler.PostCommandAndWait(propertySetter);

    }

    /// <summary>
    /// Only marks the command as cancelled. A Go call already in progress keeps running and leaves
    /// Cancelled in place at the end.
    /// </summary>
    public void Cancel()
    {
      // Goes through the Status setter, so the write takes m_StatusLocker and cannot interleave
      // with Go's final check.
      Status = OverlappedCommandState.Cancelled;
    }

    public void Dispose()
    {
        // Only the first call sets the flag and suppresses finalization; later calls do nothing,
        // and no other resource is released here.
        lock (this)
        {
            if (!m_Disposed)
            {
                m_Disposed = true;
                GC.SuppressFinalize(this);
            }
        }
    }
  }
}
