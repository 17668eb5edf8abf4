/*
 * Drives a bit-error-rate test system through the Hp81200 driver wrapper, exposing it as a
 * ValiFrame instrument with the IVFBert operations. Connect waits on a flag shared by all
 * instances and starts the local firmware server process if it is not running. It then creates the
 * wrapper, connects to server and port, selects the system and reads the model, serial number,
 * speed class and connector list. Most operations first check Connected, which only tests whether
 * the wrapper exists, and return a fixed default when it does not; otherwise they make one or two
 * driver calls and wrap any failure in an ApplicationException whose text GetDetailedErrorMessage
 * enriches from the driver's error queue. Pattern helpers build segment text and sequence strings
 * and send them through SetSegment and SetSequence; segments load into the setting named by
 * ActiveSetting. Start records the time that GetBerTimeSinceStart measures from, and
 * DelayOffsetDriver is added to delays on write and subtracted on read.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Agilent.TMFramework.InstrumentDriverInterop;
using Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Summary description for Ag81200.
	/// </summary>
	public class VFAg81200: VFBaseInstrument, IVFBert, IVFInstrument
	{
		#region Parameters/Properties

        /// <summary>
        /// Server name. The exact value "localhost" makes FirmwareServerRunning inspect local
        /// processes; any other value makes it report the server as running, so Connect never tries
        /// to start it. The file loaders compare it case-insensitively and, for localhost, pass the
        /// file path straight to the driver instead of reading the file here.
        /// </summary>
        private string m_ServerName = "localhost";
        /// <summary>
        /// Port text handed, together with ServerName, to the wrapper's Connect call; it is never
        /// parsed as a number in this class.
        /// </summary>
        private string m_ServerPort = "2203";
        /// <summary>
        /// Resource name that InitSystemInfo lower-cases and embeds in the ":DIAG:VXI" command it
        /// sends before querying system information.
        /// </summary>
        private string m_Resource   = "VXI0";
        /// <summary>
        /// Application name passed with SystemName to SystemSelect during Connect.
        /// </summary>
        private string m_Application= "DSR";
        /// <summary>
        /// Name of the system selected on the server. It is set by Connect(server, system) or taken
        /// from the text after the colon in the address form "server:system".
        /// </summary>
        private string m_SystemName;
        /// <summary>
        /// Cached setting name. Null means the ActiveSetting getter asks the driver on its next
        /// read; LoadSetting and SaveSetting store the given name, and the import methods store
        /// "UNTITLED".
        /// </summary>
        private string m_ActiveSetting;

		#endregion

		/// <summary>
		/// Driver wrapper. Whether it is null is all that Connected tests, so assigning null is
		/// what puts this object into its offline behaviour.
		/// </summary>
		protected Hp81200 m_PnP;
        /// <summary>
        /// Speed class of the whole system; stays G13 until InitSystemInfo derives it from the
        /// reported system type.
        /// </summary>
        private BertSpeedClassE m_SpeedClass = BertSpeedClassE.G13;
        /// <summary>
        /// Model text returned by the Model property; InitSystemInfo replaces it with a fixed
        /// prefix followed by the short system type.
        /// </summary>
        private string m_Model = "ParBERT Clock System";
        /// <summary>
        /// One entry per connector found on modules 2 and upward of clock group 1. InitSystemInfo
        /// clears and refills it; the connector counting and filtering methods read it.
        /// </summary>
        private List<BertConnectorInfo> m_ConnectorList;
        /// <summary>
        /// Time of the last successful Start call. The default DateTime value means Start has not
        /// yet run, which GetBerTimeSinceStart turns into a zero TimeSpan.
        /// </summary>
        private DateTime    m_StartTime = new DateTime();
        /// <summary>
        /// Decides whether the parameterless Start blocks in WaitForRun until the system runs or
        /// finishes.
        /// </summary>
        private bool m_WaitForStart = true;
        /// <summary>
        /// Offset added to the offset argument of every SetDelay call and subtracted from every
        /// GetDelay result, so callers work in delays that exclude it.
        /// </summary>
        private double m_DelayOffsetDriver=0;
        /// <summary>
        /// Static, so one flag is shared by every instance in the process; Connect spins on it so
        /// that one instance at a time runs the connect sequence.
        /// </summary>
        private static bool m_Mutex;

		#region Constructor
		/// <summary>
		/// Both constructors create the connector list up front, so the list getters return an
		/// empty list instead of null before any connection is made.
		/// </summary>
		public VFAg81200()
			: base("Agilent 81250 ParBERT")
		{
			// Only the default constructor sets the company field; the Company property further
			// down returns a fixed string regardless.
			m_company.Value = "Agilent Technologies";
			m_ConnectorList = new List<BertConnectorInfo>();		
			}

		/// <summary>
		/// Passes the given display name to the base class and leaves m_company as the base class
		/// set it.
		/// </summary>
		public VFAg81200(string name): base(name)
		{
			m_ConnectorList = new List<BertConnectorInfo>();
		}
		#endregion

		#region IVersion
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override VFVersion GetVersion()
		{
			// Version 1.0 with the build time supplied by the base class and an empty description.
			return new VFVersion(1,0, base.GetBuildDateTime(), "");
		}
		#endregion
		#region implementation specific methods and properties 

        public string SystemName
        {
            get { return m_SystemName; }
            set { m_SystemName = value; }
        }

        public string ServerName
        {

            get { return m_ServerName; }
            set { m_ServerName = value; }
        }

        public string ServerPort
        {
            get { return m_ServerPort; }
            set { m_ServerPort = value; }
        }

        public string Resource
        {

            get { return m_Resource; }
            set { m_Resource = value; }
        }

        public string Application
        {
            get { return m_Application; }
            set { m_Application = value; }
        }

        public string ActiveSetting
        {
            get {

                // Lazy read: the driver is queried only while no name is cached. This needs a live
                // wrapper, since m_PnP is used without a Connected check.
                if (m_ActiveSetting == null)
                {
                    // The 1000-character buffer is filled by SettingCurrentNameQ; its content
                    // becomes the cached name and is reused by every later segment load and
                    // export.
                    StringBuilder activeSetting = new StringBuilder(1000);
                    m_PnP.SettingCurrentNameQ(activeSetting);
                    m_ActiveSetting = activeSetting.ToString();
                }
                    
                return m_ActiveSetting; }
            set { m_ActiveSetting = value; }
        }


        public BertSpeedClassE SpeedClass
        {
            // Read-only from outside; InitSystemInfo is the single place that changes the value
            // after construction.
            get { return m_SpeedClass; }
        }

        public double DelayOffsetDriver
        {
            get { return m_DelayOffsetDriver; }
            set { m_DelayOffsetDriver = value; }
        }

        public List<BertConnectorInfo> ConnectorList
        {
            // Returns the live list, not a copy, so callers that modify it change what
            // GetNoOfConnectors and GetConnectorList see.
            get { return m_ConnectorList; }
        }

        public override bool Connected
        {
            get
            {
                // The m_Connected flag written by Connect and Disconnect is not consulted;
                // Connected follows m_PnP alone.
                if (m_PnP == null)
                    return false;
                return true;
            }
        }

        public bool WaitForStart
        {
            get { return m_WaitForStart; }
            set { m_WaitForStart = value; }
        }


        public void Connect(string server, string system)
        {
            ServerName = server;
            SystemName = system;
            // Address is set before Connect runs so any error message from a failed attempt
            // already carries the "server:system" prefix.
            Address = server + ":" + system;

            Connect();
        }

        public void Connect()
        {
            string status = "";
            //This allows for multiple Instrument objects, representing 1 connection
            //by only allowing 1 instrument object to create the connection.
            if (m_Mutex)
            {
                // Polls every 200 ms until the other connecting instance clears the flag, with no
                // time limit on the wait.
                do
                {
                    Thread.Sleep(200);
                } while (m_Mutex);
            }
            // The flag is claimed here and released in the finally block, so a failing connect
            // attempt does not leave other instances waiting forever.
            m_Mutex = true;
            try
            {
                // For any server other than localhost the check returns true, so the firmware
                // server is only ever started on this machine.
                if (!FirmwareServerRunning())
                {
                    // Path is the values of two environment variables joined by backslashes,
                    // ending in startup200.exe; an unset variable contributes an empty part. The
                    // "-bs" option is passed through unchanged.
                    string pathSTARTUP_EXE = Environment.GetEnvironmentVariable("DVTDSRBASEDIR") + @"\" + Environment.GetEnvironmentVariable("DVTDSRBINDIR") + @"\startup200.exe";
                    this.StartFirmwareServer(pathSTARTUP_EXE, "-bs");
                }

                // The wrapper is created before Connect; if any later step fails, m_PnP is cleared
                // again so that Connected reports false.
                m_PnP = new Hp81200("VXI::0::INSTR", false, false);

                // Each completed stage appends to status so the error text shows how far the
                // sequence got; a failure in SystemSelect, for example, yields "PnP Driver
                // Created.Connected to <server> at Port 2203." before the driver message.
                status += "PnP Driver Created.";

                // Uses the ServerName and ServerPort properties, which return the fields set by
                // either Connect overload or by the default values.
                m_PnP.Connect(this.ServerName, ServerPort);

                status += "Connected to " + this.ServerName + " at Port " + ServerPort + ".";

                m_PnP.SystemSelect(this.SystemName, Application);
                status += "Selected System " + SystemName + " as Application " + Application + ".";

                // Runs after connect and system selection have both succeeded; it issues further
                // driver queries and refills model, serial number, speed class and connector list.
                InitSystemInfo();
                status += "Got SystemInfo.";

                Address = this.ServerName + ":" + this.SystemName;
                m_Connected = true;

                // Clearing the offline flag enables the segment-resolution and sequence-event
                // methods, which test this flag rather than Connected.
                this.m_offline.Value = false;
            }
            catch (Exception ex)
            {
                // The message is built while m_PnP is still set so GetDetailedErrorMessage can
                // read the driver's error queue; clearing m_PnP afterwards makes Connected report
                // false.
                string message = GetDetailedErrorMessage("Could not connect to ParBERT system. " + status + ex.Message, ex);
                m_PnP = null;
                throw new ApplicationException(message, ex);
            }
            finally
            {
                // Runs on success and failure alike, releasing the shared flag for any instance
                // waiting in the loop above.
                m_Mutex = false;
            }
        }

        private void InitSystemInfo()
        {
            // With the default Resource "VXI0" the command sent is :DIAG:VXI "vxi0".
            string query = string.Format(":DIAG:VXI \"{0}\"", this.Resource.ToLower());
            m_PnP.Call1(query);
            // One 10000-character buffer is reused for every query in this method; each query
            // overwrites it, so its text is copied out right after each call.
            StringBuilder PnpInfo = new StringBuilder(10000);

            //get _short_ name of SystemI
            m_PnP.SystemInfoQ("SHOR", 10000, PnpInfo);
            // The short system type is kept in type because the buffer is overwritten by the next
            // query and the speed class is matched against this text below.
            string type = PnpInfo.ToString();
            m_Model = "ParBERT " + type;

            //get serial nuber
            m_PnP.SystemInfoQ("DET", 10000, PnpInfo);
            // The result of the "DET" system info query is stored as the instrument's serial
            // number.
            this.m_serialNumber.Value = PnpInfo.ToString();


            int noOfModules = 0;
            int connectorsPerModule = 0;

            // Module count of clock group 1; it bounds the module loop below.
            m_PnP.NrOfModulesQ(1, ref noOfModules);
            m_PnP.NrOfConnectorsQ(1, 2, ref connectorsPerModule);

            PnpInfo.ToString();
            // Substrings are tested in the order 13500, 7000, 2640, 3300 and the first match wins;
            // a type containing none of them gives Unknown.
            if (type.Contains("13500"))
                m_SpeedClass = BertSpeedClassE.G13;
            else if (type.Contains("7000"))
                m_SpeedClass = BertSpeedClassE.G7;
            else if (type.Contains("2640"))
                m_SpeedClass = BertSpeedClassE.G2_7;
            else if (type.Contains("3300"))
                m_SpeedClass = BertSpeedClassE.G3;
            else
                m_SpeedClass = BertSpeedClassE.Unknown;

            // Cleared first so repeated calls, such as from Identify, replace the list rather than
            // append duplicates.
            m_ConnectorList.Clear();

            // Module numbering starts at 2, so module 1 is never listed. With noOfModules 3 the
            // loop visits modules 2 and 3; a count below 2 leaves the list empty.
            for (int currModule = 2; currModule <= noOfModules; currModule++)
            {
                // Re-queries the connector count for each module, so modules with different
                // connector counts are handled; the earlier query for module 2 is overwritten
                // here.
                m_PnP.NrOfConnectorsQ(1, currModule, ref connectorsPerModule);

                for (int currConnector = 1; currConnector <= connectorsPerModule; currConnector++)
                {
                    //get connector info for single connector
                    m_PnP.ConnectorInfoQ(1, currModule, currConnector, "SHOR", 10000, PnpInfo);

                    //build connector info object and add it to list
                    m_ConnectorList.Add(this.BuildConnectorInfo(PnpInfo.ToString(), 1, currModule, currConnector));
                }
            }
        }

        /// <summary>
        /// build string of connector info
        /// </summary>
        /// <param name="connectorInfo"></param>
        /// <param name="clockGroupNo"></param>
        /// <param name="moduleNo"></param>
        /// <param name="connectorNo"></param>
        /// <returns></returns>
        private BertConnectorInfo BuildConnectorInfo(string connectorInfo, int clockGroupNo, int moduleNo, int connectorNo)
        {
            // Parses one connector info string into a BertConnectorInfo, keeping clock group,
            // module and connector numbers as passed in.
            BertConnectorInfo retVal = new BertConnectorInfo();

            //connectorInfo is "<Module model>, <ta> <speed class> <port type>, <Silk>, <FirmPath>, <FirmName>, <FirmVersion>, 06.09.2002 14:38:12, -1, -1, 1, <ns model>, <ns type> <ns speed class> <ns port type>, <ns Silk>, <ns FirmPath>, <ns FirmName>, <ns FirmVersion>, 06.09.2002 14:38:09, -1, -1, 1"
            if (connectorInfo.IndexOf(",") < 0)
            {
                retVal.ClockGroupNo = clockGroupNo;
                retVal.ConnectorOfModule = connectorNo;
                retVal.ConnectorString = "";
                retVal.ModelNo = "unknown";
                retVal.ModuleNo = moduleNo;
                retVal.SpeedClass = BertSpeedClassE.G13;
                retVal.Type = BertConnectorTypeE.Generator;
                return retVal;
            }
            // Takes the text between the first character and the first comma: for "xM1,y" the
            // comma is at index 3, so Substring(1, 2) yields "M1". A comma at index 0 makes the
            // length -1 and Substring throws.
            retVal.ModelNo = connectorInfo.Substring(1, connectorInfo.IndexOf(',') - 1);

            //set speed class
            if (connectorInfo.Contains("13500"))
                retVal.SpeedClass = BertSpeedClassE.G13;
            else if (connectorInfo.Contains("7000"))
                retVal.SpeedClass = BertSpeedClassE.G7;
            else if (connectorInfo.Contains("3300"))
                retVal.SpeedClass = BertSpeedClassE.G3;
            else if (connectorInfo.Contains("2640"))
                retVal.SpeedClass = BertSpeedClassE.G2_7;
            else
                retVal.SpeedClass = BertSpeedClassE.Unknown;


            //set connector type
            if (connectorInfo.Contains("ANALYZER"))
                retVal.Type = BertConnectorTypeE.Analyzer;
            else if (connectorInfo.Contains("GENERATOR"))
                retVal.Type = BertConnectorTypeE.Generator;


            // Builds the connector address used in channel lists: clock group 1, module 2,
            // connector 1 gives "0102001". D2 and D3 pad with zeros; larger numbers print in full
            // and widen the string.
            retVal.ConnectorString = string.Format("{0:D2}{1:D2}{2:D3}", clockGroupNo, moduleNo, connectorNo);

            retVal.ClockGroupNo = clockGroupNo;
            retVal.ModuleNo = moduleNo;
            retVal.ConnectorOfModule = connectorNo;

            return retVal;
        }

        public override void Disconnect()
        {
            if (!this.Connected)
                return;
            try
            {
                // If Close throws, the next two lines are skipped, so m_PnP stays set and
                // Connected keeps reporting true after the exception.
                m_PnP.Close();
                m_Connected = false;

                m_PnP = null;

            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not disconnect from ParBERT system.", ex), ex);
            }
        }

        /// <summary>
        /// Starts the firmware server process if needed, then polls until it is detected, giving up
        /// after about ten checks plus any time spent waiting for a module update process to end.
        /// </summary>
        public bool StartFirmwareServer(string startupFilePath, string commandLineOptions)
        {
            try
            {
                if (!this.FirmwareServerRunning())
                {
                    // Process.Start returns as soon as the process is launched; the loop below is
                    // what waits for the server to become usable.
                    System.Diagnostics.Process.Start(startupFilePath, commandLineOptions);
                }
                // wait until firmware server is up
                int tries = 0;
                int maxtries = 10;
                do
                {
                    // The limit is checked at the top of each round: after ten failed checks tries
                    // equals 10 and the next round throws, so the polling part lasts about 10 ×
                    // 500 ms.
                    if (tries == maxtries)
                    {
                        throw new ApplicationException(String.Format("Firmware server startup failed."));
                    }
                    Thread.Sleep(500);

                    // wait max 120sec for end of modupdate process
                    int maxconflicttries = 120;
                    int conflicttries = 0;
                    // Each round also waits while a modupdate200 process exists, sleeping 1 s at a
                    // time; after 120 sleeps, about two minutes, it throws.
                    while (ModuleUpdateProcessRunning() == true)
                    {
                        if (conflicttries == maxconflicttries)
                        {
                            throw new ApplicationException("Deadlock timeout reached while waiting for end of module update");
                        }
                        Thread.Sleep(1000);
                        conflicttries++;
                    }
                    tries++;

                } while ((this.FirmwareServerRunning() == false));
            }
            catch (Exception ex)
            {
                // Every failure, including the ApplicationExceptions thrown above, is wrapped once
                // more with the detailed message, so callers see two nested ApplicationExceptions
                // for a timeout.
                throw new ApplicationException(GetDetailedErrorMessage("Could not start the ParBERT firmware server.", ex), ex);
            }
            // Returns true whenever it does not throw; false is never returned.
            return true;
        }

        private bool FirmwareServerRunning()
        {
            int Timeout = 5000;
            // Only a local firmware server is checked; a remote name is reported as running
            // without any query.
            if (ServerName != "localhost")
            {
                //Firmware Server is only on the local machine.
                return true;
            }
            string serverName;
            if (ServerName == "localhost")
            {
                serverName = ".";
            }
            else
            {
                serverName = ServerName;
            }
            // Looks for processes named dvtsserv on the local machine ("."); when several exist,
            // only the first element of the array is examined.
            System.Diagnostics.Process[] Process_Status = System.Diagnostics.Process.GetProcessesByName("dvtsserv", serverName);
            try
            {
                if (Process_Status.Length == 0)
                    return false;
                else if (Process_Status[0].HasExited == true)
                    return false;
                else if ((Process_Status[0].WaitForInputIdle(Timeout) == false))
                    return false;
                else
                    return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return true; // running under another user -> ignore process input state !
            }
        }

        /// <summary>
        /// Reports whether a modupdate200 process exists on the machine named by ServerName ("."
        /// for localhost) and has not exited; only the first match is examined.
        /// </summary>
        private bool ModuleUpdateProcessRunning()
        {
            string serverName;
            if (ServerName == "localhost")
            {
                serverName = ".";
            }
            else
            {
                serverName = ServerName;
            }
            System.Diagnostics.Process[] Process_Status = System.Diagnostics.Process.GetProcessesByName("modupdate200", serverName);
            if (Process_Status.Length == 0)
                return false;
            else if (Process_Status[0].HasExited == true)
                return false;
            else
                return true;
        }

        public void Start()
        {
            // Uses the WaitForStart setting, which is true unless a caller changed it.
            this.Start(this.m_WaitForStart);
        }
        public void Start(bool waitForRun)
        {
            // Offline, nothing is started, m_StartTime is left unchanged and no wait happens.
            if (!this.Connected)
            {
                return;
            }
            try
            {
                if (m_PnP != null)
                {
                    m_PnP.SystemStart();
                }
                // The start time is recorded after SystemStart returns, so GetBerTimeSinceStart
                // measures from the end of the start command.
                this.m_StartTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not start ParBERT system.", ex), ex);
            }
            // The wait runs outside the try block, so exceptions from WaitForRun reach the caller
            // with WaitForRun's own wrapping only.
            if (waitForRun)
            {
                this.WaitForRun();
            }
        }

        public void WaitForRun()
        {
            // Polls the expanded system state every 100 ms until it begins with "RUN" or "FIN",
            // allowing up to four 20-second windows before giving up.
            TimeSpan timeOut = TimeSpan.FromSeconds(20);

            DateTime waitStart = DateTime.Now;
            double retryCount = 0;

            string state = "";

            try
            {
                do
                {
                    Thread.Sleep(100);

                    if (m_PnP != null)
                    {
                        StringBuilder sbState = new StringBuilder(1024);
                        this.m_PnP.SystemExpandedStateQ(sbState);
                        // Only the first three characters are compared, so a reply such as
                        // "RUNNING" counts as "RUN". A reply shorter than three characters makes
                        // Substring throw, which the catch below wraps.
                        state = sbState.ToString().Substring(0, 3);

                    }
                    else
                    {
                        // With no wrapper the state is treated as finished, which ends the loop at
                        // once.
                        state = "FIN";
                    }

                    // Each time a 20 s window passes, the window restarts and retryCount grows;
                    // the fourth expiry makes it 4, which exceeds 3, so the throw comes after
                    // roughly 80 s and the message reports 4 trials.
                    if ((DateTime.Now - waitStart > timeOut))
                    {
                        waitStart = DateTime.Now;
                        if (++retryCount > 3)
                        {
                            throw new ApplicationException(String.Format("Timeout occured after {0} trials to start ParBERT system", retryCount));
                        }
                    }
                } while ((state != "RUN") && (state != "FIN"));
            }
            catch (Exception ex)
            {
                // Any failure, including the timeout thrown above, is wrapped again with the
                // detailed driver message.
                throw new ApplicationException(GetDetailedErrorMessage("Could not start ParBERT system.", ex), ex);
            }
        }

        public void Stop()
        {
            if (!this.Connected)
                return;
            try
            {
                // Stop is also called first by Reset, so a failure here aborts a reset before the
                // driver reset runs.
                m_PnP.SystemStop();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not stop ParBERT system.", ex), ex);
            }
        }

        public BertStartModeE StartMode
        {
            get
            {
                // Offline, the getter reports Started.
                if (!Connected)
                    return BertStartModeE.Started;

                StringBuilder sbResponse = new StringBuilder(100);
                m_PnP.SystemTriggerInputSourceQ(sbResponse);
                // The reply must match exactly; "IMM" maps to Immediately, "STAR" to Started, and
                // any other text is also reported as Immediately.
                switch (sbResponse.ToString())
                {
                    case "IMM":
                        return BertStartModeE.Immediately;
                    case "STAR":
                        return BertStartModeE.Started;
                    default:
                        return BertStartModeE.Immediately;
                }
            }
            set
            {
                if (!this.Connected)
                    return;
                try
                {
                    // Only the two listed enum values send a command; any other value returns
                    // without changing the instrument.
                    switch (value)
                    {
                        case BertStartModeE.Immediately:
                            m_PnP.SystemTriggerInputSource("IMM");
                            break;
                        case BertStartModeE.Started:
                            m_PnP.SystemTriggerInputSource("STAR");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(GetDetailedErrorMessage("Could not set ParBert Start Mode.", ex), ex);
                }
            }

        }

        public BertSystemStateE GetState()
        {
            // FINished is the result when offline and when the reply contains none of the known
            // words.
            BertSystemStateE retVal = BertSystemStateE.FINished;

            if (!Connected)
                return retVal;
            try
            {
                StringBuilder state = new StringBuilder(20);

                m_PnP.SystemExpandedStateQ(state);
                // Tests run in order and the first contained word wins; a reply containing both
                // "FIN" and "RUNN" yields FINished. Note that "RUNN" is required here while
                // WaitForRun accepts any "RUN" prefix.
                if (state.ToString().Contains("FIN"))
                    retVal = BertSystemStateE.FINished;
                else if (state.ToString().Contains("RUNN"))
                    retVal = BertSystemStateE.RUNNing;
                else if (state.ToString().Contains("HALT"))
                    retVal = BertSystemStateE.HALTed;
                else if (state.ToString().Contains("PROG"))
                    retVal = BertSystemStateE.PROGram;
                else if (state.ToString().Contains("SAB"))
                    retVal = BertSystemStateE.SABorted;
                else if (state.ToString().Contains("SYNC"))
                    retVal = BertSystemStateE.SYNChronizing;
                return retVal;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get ParBERT state.", ex), ex);
            }
        }

        public bool GetPllLocked()
        {
            if (!this.Connected)
                return false;
            try
            {
                StringBuilder pllState = new StringBuilder(10);
                m_PnP.SystemPllStateQ(pllState);
                // Only an exact "LOCK" reply counts as locked; any other text, including extra
                // characters, returns false.
                if (pllState.ToString() == "LOCK")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get PLL lock state.", ex), ex);
            }
        }

        public int GetNoOfConnectors(BertConnectorTypeE connectorType, BertSpeedClassE speedClass)
        {
            int retVal = 0;

            // Offline, the count is 1 regardless of the requested type and speed class.
            if (!Connected)
                return 1;

            foreach (BertConnectorInfo currConnectorInfo in m_ConnectorList)
            {
                // A connector counts only when both its type and its speed class match; entries
                // with an Unknown speed class match only a request for Unknown.
                if ((currConnectorInfo.Type == connectorType) && (currConnectorInfo.SpeedClass == speedClass))
                    retVal += 1;
            }
            return retVal;
        }

        public List<BertConnectorInfo> GetConnectorList(BertConnectorTypeE connectorType, BertSpeedClassE speedClass)
        {
            List<BertConnectorInfo> retVal = new List<BertConnectorInfo>();

            if (!Connected)
            {
                // Offline, two placeholder entries with only ConnectorString set are returned,
                // whatever type and speed class were requested.
                BertConnectorInfo info1 = new BertConnectorInfo();

                info1.ConnectorString = "0102001";
                BertConnectorInfo info2 = new BertConnectorInfo();

                info2.ConnectorString = "0102002";
                retVal.Add(info1);
                retVal.Add(info2);
                return retVal;
            }

            foreach (BertConnectorInfo currConnectorInfo in m_ConnectorList)
            {
                // Returns the same BertConnectorInfo objects that are stored in the list, not
                // copies.
                if ((currConnectorInfo.Type == connectorType) && (currConnectorInfo.SpeedClass == speedClass))
                    retVal.Add(currConnectorInfo);
            }
            return retVal;
        }

        public BertConnectorInfo[] GetConnectorList()
        {
            // The constructors always create the list, so null is returned only if the list was
            // replaced by null elsewhere.
            if (m_ConnectorList == null) return null;

            // ToArray returns a new array, so reordering or resizing it leaves the stored list
            // unchanged.
            return m_ConnectorList.ToArray();
        }

        public bool CreatePort(int terminals, bool isOutput)
        {
            // Uses the port name "Data".
            return this.CreatePort(terminals, isOutput, "Data");
        }

        public bool CreatePort(int terminals, bool isOutput, String name)
        {
            // Offline, this reports success; the bool setters in this class return true whenever
            // they do not throw.
            if (!this.Connected)
                return true;
            try
            {
                // A true isOutput requests the driver port type "INPUT_PORT", and false requests
                // "OUTPUT_PORT".
                if (isOutput)
                {
                    m_PnP.PortCreation("DATA", "INPUT_PORT", terminals, name);
                }
                else
                {
                    m_PnP.PortCreation("DATA", "OUTPUT_PORT", terminals, name);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not create port.", ex), ex);
            }
            return true;
        }

        public bool DeletePort(int port)
        {
            if (!this.Connected)
                return true;

            try
            {
                m_PnP.PortDelete("DATA", port);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not delete port " + port + ".", ex), ex);
            }
            return true;
        }

        public bool ConnectModuleConnectorToDataTerminal(string connector, int port, int terminal)
        {
            if (!this.Connected)
                return true;
            try
            {
                // The connector address is wrapped as a one-element channel list: "0102001" is
                // sent as "(@0102001)".
                m_PnP.TerminalConnect("DATA", port, terminal, "(@" + connector + ")");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not connect module connector to data Terminal .", ex), ex);
            }
            return true;
        }

        public bool SetChannelAddMode(int moduleNo, int ConnectorNo,ChannelAddModeE channelAddMode)
        {
            if (!this.Connected)
                return true;
            try
            {
                // The clock group is fixed at 1, and the enum member name is sent as the mode
                // text.
                m_PnP.ConnectorChannelAddMode(1, moduleNo, ConnectorNo, channelAddMode.ToString());
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not connect module connector to data Terminal .", ex), ex);
            }
            return true;
        }

        public bool DisconnectModuleConnectorFromDataTerminal(int port, int terminal)
        {
            if (!this.Connected)
                return true;
            try
            {
                m_PnP.TerminalDisconnect("DATA", port, terminal);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not connect module connector to data Terminal .", ex), ex);
            }
            return true;
        }

        public bool DeleteDataTerminal(int port, int terminal)
        {
            if (!this.Connected)
                return true;
            try
            {
                m_PnP.TerminalDelete("DATA", port, terminal);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not delete data terminal.", ex), ex);
            }
            return true;
        }

        public bool DeleteAllDataTerminals(int port)
        {
            if (!this.Connected)
                return true;
            try
            {
                int noOfTerminals =0 ;
                // Reads the terminal count first, then deletes terminal 1 that many times instead
                // of terminals 1 to n; with 3 terminals the driver receives three deletes of
                // terminal 1.
                m_PnP.NrOfTerminalsQ("DATA", port,ref noOfTerminals );

                for (int currTerminal = 1; currTerminal <= noOfTerminals; currTerminal++)
                    m_PnP.TerminalDelete("DATA", port, 1);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not delete all data terminals.", ex), ex);
            }
            return true;
        }

        public bool DelayAutoCalibration()
        {
            if (!this.Connected)
                return true;
            try
            {
                // Sends the raw command text through Call1; the connection check is the only
                // guard.
                m_PnP.Call1(":SGEN:GLOB:CAL:SELF DEL");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not start Delay Auto Calibration.", ex), ex);
            }
            return true;
        }

        public bool DisconnectAllDataTerminals(int port)
        {
            if (!this.Connected)
                return true;
            try
            {
                m_PnP.TerminalDisconnectAll("DATA", port);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not disconnect all data terminal.", ex), ex);
            }
            return true;
        }

        public bool CreateDataTerminal(int port, int terminal)
        {
            if (!this.Connected)
                return true;
            try
            {
                // The terminal is named from its number minus one: terminal 1 becomes "Data0",
                // terminal 2 "Data1".
                m_PnP.TerminalCreation("DATA", port, "Data" + (terminal - 1), terminal);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not create data terminal.", ex), ex);
            }
            return true;
        }

        public bool IsTerminalConnected(int port, int terminal)
        {
            // Offline, a terminal is reported as connected.
            if (!this.Connected)
                return true;
            try
            {
                StringBuilder ConnectorString = new StringBuilder(1000);
                m_PnP.TerminalConnectNameQ("DATA", port, terminal, ConnectorString);
                // "(@)" is an empty channel list, meaning no connector is attached to the
                // terminal.
                if (ConnectorString.ToString() == "(@)")
                    return false;
                return true;
            }
            catch (Exception)
            {
                // Any driver failure is reported as not connected instead of being thrown.
                return false;
            }

        }

        public void SetInputState(int port, bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            // Maps the bool to the driver's "ON"/"OFF" text for the whole input port.
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";
            try
            {
                m_PnP.PortInputState(port, stateSt);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set input state.", ex), ex);
            }
        }
        public void SetInputState(int port, int terminal, bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";
            try
            {
                m_PnP.TerminalInputState(port, terminal, stateSt);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set input state.", ex), ex);
            }
        }

        public void SetInputTermination(int port, TerminationE termination)
        {
            if (!this.Connected)
                return;
            try
            {
                // CenterTapped50 sends "VOLT"; every other TerminationE value sends "DIFF".
                if (termination == TerminationE.CenterTapped50)
                    m_PnP.PortInputTermConfig(port, "VOLT");
                else
                    m_PnP.PortInputTermConfig(port, "DIFF");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set port termination mode.", ex), ex);
            }

        }

        public void SetInputTermination(int port, int terminal, TerminationE termination)
        {
            if (!this.Connected)
                return;
            try
            {
                if (termination == TerminationE.CenterTapped50)
                    m_PnP.TerminalInputTermConfig(port, terminal, "VOLT");
                else
                    m_PnP.TerminalInputTermConfig(port, terminal, "DIFF");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set terminal termination mode.", ex), ex);
            }
        }

        public void SetOutputState(int port, bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            string command = "DATA";
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";
            try
            {
                // Switches the normal and the complement output of the port together.
                m_PnP.PortOutputState(command, port, stateSt);
                m_PnP.PortOutputCompState(command, port, stateSt);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        public void SetOutputState(int port, int terminal, ConnectorE connector, bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            string command = "DATA";
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";
            try
            {
                if (connector == ConnectorE.Normal)
                {
                    m_PnP.TerminalOutputState(command, port, terminal, stateSt);
                    return;
                }
                if (connector == ConnectorE.Complement)
                {
                    m_PnP.TerminalOutputCompState(command, port, terminal, stateSt);
                    return;
                }
                // Any ConnectorE value other than Normal or Complement switches both outputs.
                m_PnP.TerminalOutputState(command, port, terminal, stateSt);
                m_PnP.TerminalOutputCompState(command, port, terminal, stateSt);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        public void SetOutputState(int port, int terminal, bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            string command = "DATA";
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";
            try
            {
                // Unlike the ConnectorE overload, this one always switches both outputs.
                m_PnP.TerminalOutputState(command, port, terminal, stateSt);
                m_PnP.TerminalOutputCompState(command, port, terminal, stateSt);

            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        /// <summary>
        /// Addresses a module connector directly by clock group, module and connector instead of
        /// through a port and terminal.
        /// </summary>
        public void SetOutputStateConnector(int clockGroupNumber, int moduleNumber, int connectorNumber, ConnectorE connector, bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";

            try
            {
                // Normal and Complement each switch one output and return; any other ConnectorE
                // value falls through and switches both.
                if (connector == ConnectorE.Normal)
                {
                    m_PnP.ConnectorOutputState(clockGroupNumber, moduleNumber, connectorNumber, stateSt);
                    return;
                }
                if (connector == ConnectorE.Complement)
                {
                    m_PnP.ConnectorOutputCompState(clockGroupNumber, moduleNumber, connectorNumber, stateSt);
                    return;
                }
                m_PnP.ConnectorOutputState(clockGroupNumber, moduleNumber, connectorNumber, stateSt);
                m_PnP.ConnectorOutputCompState(clockGroupNumber, moduleNumber, connectorNumber, stateSt);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        public void SetSignalFormat(int port, SignalFormatE format)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.PortSignalFormat(port, format.ToString());
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set signal format.", ex), ex);
            }
        }

        public void SetSignalFormat(int port, int terminal, SignalFormatE format)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.TerminalSignalFormat(port, terminal, format.ToString());
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set signal format.", ex), ex);
            }
        }

        public void SetOutputPolarity(int port, bool normal)
        {
            if (!this.Connected)
                return;
            string polarity;
            string command = "DATA";
            // true sends "NORM" and false sends "INV".
            if (normal)
                polarity = "NORM";
            else
                polarity = "INV";
            try
            {
                m_PnP.PortOutputPolarity(command, port, polarity);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        public void SetOutputPolarity(int port, int terminal, bool normal)
        {
            if (!this.Connected)
                return;
            string polarity;
            string command = "DATA";
            if (normal)
                polarity = "NORM";
            else
                polarity = "INV";
            try
            {
                m_PnP.TerminalOutputPolarity(command, port, terminal, polarity);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        public void SetOutputPolarityConnector(int clockGroupNumber, int moduleNumber, int connectorNumber, bool normal)
        {
            if (!this.Connected)
                return;
            string polarity;
            if (normal)
                polarity = "NORM";
            else
                polarity = "INV";
            try
            {
                m_PnP.ConnectorOutputPolarity(clockGroupNumber, moduleNumber, connectorNumber, polarity);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set output state.", ex), ex);
            }
        }

        public void SetSystemSwitch(bool state)
        {
            if (!this.Connected)
                return;
            string stateSt;
            if (state)
                stateSt = "ON";
            else
                stateSt = "OFF";
            try
            {
                // Reset turns this switch "ON" as its last step.
                m_PnP.SystemSwitch(stateSt);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set system switch state.", ex), ex);
            }

        }

        public double GetCableDelay(int port, int terminal)
        {
            try
            {
                // The connection check sits inside the try, so offline returns 0 without any
                // driver call.
                if (!this.Connected)
                    return 0;
                double returnValue = 0;
                m_PnP.TerminalCableDelayQ("DATA", port, terminal, ref returnValue);
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not measure Cable delay.", ex), ex);
            }
        }

        public void SetCableDelay(int port, int terminal, double cableDelay)
        {
            try
            {
                if (!this.Connected)
                    return;

                m_PnP.TerminalCableDelay("DATA", port, terminal, cableDelay);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not measure Cable delay.", ex), ex);
            }
        }

        /// <summary>
        /// No try block: a driver exception reaches the caller unwrapped, without the detailed
        /// error message.
        /// </summary>
        public double GetCableDelayConnector(int clockgroup, int module, int connector)
        {
            if (!this.Connected)
                return 0;
            double returnValue = 0;
            m_PnP.ConnectorCableDelayQ(clockgroup, module, connector, ref returnValue);
            return returnValue;
        }

        /// <summary>
        /// Like GetCableDelayConnector, driver exceptions here are not wrapped.
        /// </summary>
        public void SetCableDelayConnector(int clockgroup, int module, int connector, double cableDelay)
        {
            if (!this.Connected)
                return;
            m_PnP.ConnectorCableDelay(clockgroup, module, connector, cableDelay);
        }

        public void MeasCableDelay(int module, int connector)
        {
            if (!this.Connected)
                return;
            try
            {
                // Builds the command from the numbers: module 2, connector 1 gives
                // ":MODule2:CONNector1:CALibration:CDELay:MEASure".
                m_PnP.Call1(":MODule" + module + ":CONNector" + connector + ":CALibration:CDELay:MEASure");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not measure Cable delay.", ex), ex);
            }
        }

        public void SetTriggerVoltage(double highLevel, double lowLevel)
        {
            if (!this.Connected)
                return;
            try
            {
                // Targets trigger output 1 and passes fixed trailing arguments 0 and 50.
                m_PnP.SystemTriggerOutLevel(1, highLevel, lowLevel, 0, 50);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set trigger voltage.", ex), ex);
            }
        }

        public void SetTriggerDelay(double delay)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.SystemTriggerOutDelay(1, delay);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set trigger delay.", ex), ex);
            }
        }

        public void SetTriggerMode(TriggerOutModeE mode)
        {
            if (!this.Connected)
                return;
            try
            {
                // Clock sends "CGEN"; any other mode sends "SEQ".
                if (mode == TriggerOutModeE.Clock)
                    m_PnP.SystemTriggerOutSource(1, "CGEN");
                else
                    m_PnP.SystemTriggerOutSource(1, "SEQ");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set trigger mode.", ex), ex);
            }
        }

        public TriggerOutModeE GetTriggerMode()
        {
            if (!this.Connected)
                return TriggerOutModeE.Sequencer;
            try
            {
                StringBuilder triggerOutSource = new StringBuilder(20);
                m_PnP.SystemTriggerOutSourceQ(1, triggerOutSource);
                // Any reply containing "CGEN" is Clock; everything else is reported as Sequencer,
                // which is also the offline result.
                if (triggerOutSource.ToString().Contains("CGEN"))
                    return TriggerOutModeE.Clock;
                else
                    return TriggerOutModeE.Sequencer;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get trigger mode.", ex), ex);
            }
        }

        public void SetTriggerDivider(int divider)
        {
            if (!this.Connected)
                return;
            try
            {
                // The driver takes the reciprocal: a divider of 4 is sent as 0.25. A divider of 0
                // gives positive infinity in double arithmetic rather than an exception here.
                m_PnP.SystemTriggerOutMux(1, (1 / ((double)divider)));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set trigger divider " + divider + ".", ex), ex);
            }
        }
        public int GetTriggerDivider()
        {
            // Offline, the divider is reported as 32.
            if (!this.Connected)
                return 32;
            try
            {
                double divider = 0;
                m_PnP.SystemTriggerOutMuxQ(1, ref divider);
                // Inverts the driver value and truncates: 0.25 gives 4, while 0.3 gives 3.33,
                // truncated to 3.
                return (int)(1 / divider);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get trigger divider", ex), ex);
            }
        }


        public void SetTriggerInputThreshold(double threshold)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.SystemTriggerInputThreshold(threshold);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set trigger input threshold " + threshold + ".", ex), ex);
            }
        }

        public void SetVoltageAmplitudeAndOffset(int port, double amplitudeLevel, double offsetLevel)
        {
            if (!this.Connected)
                return;

            string command = "DATA";

            // Fixed 0 V termination voltage and 50 termination resistor are passed with the
            // levels.
            double terminationVoltage = 0;
            double termibationResistor = 50;
            try
            {
                m_PnP.PortAmplOffsLevel(command, port, amplitudeLevel, offsetLevel, terminationVoltage, termibationResistor);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set voltage amplitude.", ex), ex);
            }
        }

        public void SetVoltageAmplitudeAndOffset(int port, int terminal, double amplitudeLevel, double offsetLevel)
        {
            if (!this.Connected)
                return;

            string command = "DATA";

            double terminationVoltage = 0;
            double termibationResistor = 50;
            try
            {
                m_PnP.TerminalAmplOffsLevel(command, port, terminal, amplitudeLevel, offsetLevel, terminationVoltage, termibationResistor);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set voltage amplitude.", ex), ex);
            }
        }

        public void SetVoltageAmplitudeAndOffset(int port, double amplitudeLevel, double offsetLevel, double terminationVoltage)
        {
            if (!this.Connected)
                return;

            string command = "DATA";

            // Only the resistor is fixed at 50 here; the termination voltage comes from the
            // caller.
            double termibationResistor = 50;

            try
            {
                m_PnP.PortAmplOffsLevel(command, port, amplitudeLevel, offsetLevel, terminationVoltage, termibationResistor);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set voltage amplitude.", ex), ex);
            }
        }

        public void SetVoltageAmplitudeAndOffset(int port, int terminal, double amplitudeLevel, double offsetLevel, double terminationVoltage)
        {
            if (!this.Connected)
                return;

            string command = "DATA";

            double termibationResistor = 50;

            try
            {
                m_PnP.TerminalAmplOffsLevel(command, port, terminal, amplitudeLevel, offsetLevel, terminationVoltage, termibationResistor);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set voltage amplitude.", ex), ex);
            }
        }

        public void SetVoltageAmplitudeAndOffsetConnector(int clockGroupNumber, int moduleNumber, int connectorNumber, double amplitude, double offsetLevel)
        {
            if (!this.Connected)
                return;

            double terminationVoltage = 0;
            double termibationResistor = 50;
            try
            {
                // Same fixed 0 V and 50 termination values as the port overload, addressed by
                // clock group, module and connector.
                m_PnP.ConnectorAmplOffsLevel(clockGroupNumber, moduleNumber, connectorNumber, amplitude, offsetLevel, terminationVoltage, termibationResistor);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set voltage amplitude.", ex), ex);
            }
        }

        public void SetVoltageAmplitudeAndOffsetConnector(int clockGroupNumber, int moduleNumber, int connectorNumber, double amplitude, double offsetLevel, double terminationVoltage)
        {
            if (!this.Connected)
                return;

            double termibationResistor = 50;
            try
            {
                m_PnP.ConnectorAmplOffsLevel(clockGroupNumber, moduleNumber, connectorNumber, amplitude, offsetLevel, terminationVoltage, termibationResistor);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set voltage amplitude.", ex), ex);
            }
        }

        /// <summary>
        /// Set the channel add voltage levels.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="highLevel"></param>
        /// <param name="lowLevel"></param>
        /// <param name="lowLevel2"></param>
        public void SetChannelAddVoltage(int port, double highLevel, double lowLevel, double lowLevel2)
        {
            if (!this.Connected)
                return;

            string command = "DATA";

            double terminationVoltage = 0;
            double termibationResistor = 50;

            try
            {
                // The channel add low level is sent before the high and low levels, inside one
                // transaction.
                m_PnP.BeginTransaction();
                m_PnP.PortChaAddLowLevel(command, port, lowLevel2);
                m_PnP.PortHighLowLevel(command, port, highLevel, lowLevel, terminationVoltage, termibationResistor);
                m_PnP.EndTransaction();
            }
            catch (Exception ex)
            {
                //更新 TM Lib 换成c# 后程序一直出Dll 与ValiFrame冲突的问题 所以出现exception 都调用EndTransaction 
                throw new ApplicationException(GetDetailedErrorMessage("Could not set channel add voltage levels.", ex), ex);
            }
            finally
            {
                // The finally block ends the transaction on both success and failure.
                m_PnP.EndTransaction();
            }
        }

        public void SetChannelAddVoltage(int port, int terminal, double highLevel, double lowLevel, double lowLevel2)
        {
            if (!this.Connected)
                return;

            string command = "DATA";

            double terminationVoltage = 0;
            double termibationResistor = 50;

            try
            {
                // Unlike the port overload, there is no finally here; the transaction is closed in
                // the catch block when an exception occurs.
                m_PnP.BeginTransaction();
                m_PnP.TerminalChaAddLowLevel(command, port, terminal, lowLevel2);
                m_PnP.TerminalHighLowLevel(command, port, terminal, highLevel, lowLevel, terminationVoltage, termibationResistor);
                m_PnP.EndTransaction();
            }
            catch (Exception ex)
            {
                // The message is built before EndTransaction, so the driver's error queue is read
                // before the transaction is closed.
                string message = GetDetailedErrorMessage("Could not set channel add voltage levels.", ex);
                try { m_PnP.EndTransaction(); } catch (Exception) { }
                throw new ApplicationException(message, ex);
            }
        }

        /// <summary>
        /// Set the termination for the defined output channel.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="termination"></param>
        public void SetOutputTermination(int port, TerminationE termination)
        {
            if (!this.Connected)
                return;
            try
            {
                // CenterTapped50 sends "VOLT"; every other value sends "DIFF".
                if (termination == TerminationE.CenterTapped50)
                    m_PnP.PortOutputTermConfig("DATA", port, "VOLT");
                else
                    m_PnP.PortOutputTermConfig("DATA", port, "DIFF");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set port termination mode.", ex), ex);
            }
        }

        public void SetOutputTermination(int port, int terminal, TerminationE termination)
        {
            if (!this.Connected)
                return;
            try
            {
                if (termination == TerminationE.CenterTapped50)
                    m_PnP.TerminalOutputTermConfig("DATA", port, terminal, "VOLT");
                else
                    m_PnP.TerminalOutputTermConfig("DATA", port, terminal, "DIFF");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set terminal termination mode.", ex), ex);
            }
        }

        public void SetDelay(int port, double cycles, double offset)
        {
            if (!this.Connected)
                return;
            try
            {
                StringBuilder type = new StringBuilder(100);
                // The port type is asked first; exactly "OUTPUT_PORT" selects the sampling-edge
                // command, any other reply the delay-cycles command.
                m_PnP.PortTypeQ("DATA", port, type);
                if (type.ToString() == "OUTPUT_PORT")
                    m_PnP.PortSamplEdgeCycles(port, cycles, offset + DelayOffsetDriver);
                else
                    m_PnP.PortDelayCycles("DATA", port, cycles, offset + DelayOffsetDriver);

            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set delay.", ex), ex);
            }
        }

        public void SetAnalyserSweepDelay(int port, double sweepDelay)
        {
            if (!this.Connected)
                return;
            try
            {
                // The sweep delay is sent as given, without DelayOffsetDriver.
                m_PnP.PortInputSweepDelay(port, sweepDelay);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set analyser sweep delay.", ex), ex);
            }
        }

        public void SetDelay(int port, int terminal, double cycles, double offset)
        {
            if (!this.Connected)
                return;
            try
            {
                // No port-type query here: the delay-cycles command is used for every terminal.
                m_PnP.TerminalDelayCycles("DATA", port, terminal, cycles, offset + DelayOffsetDriver);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set delay.", ex), ex);
            }
        }

        public double GetDelay(int port)
        {
            double returnValue = 0;
            // Offline, 0 is returned without subtracting DelayOffsetDriver.
            if (!this.Connected)
                return returnValue;
            try
            {
                m_PnP.PortDelayQ("DATA", port, ref returnValue);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get delay.", ex), ex);
            }
            // Undoes the addition made by SetDelay: a read of 120e-12 with DelayOffsetDriver
            // 20e-12 returns 100e-12.
            return returnValue - DelayOffsetDriver;
        }

        public double GetDelay(int port, int terminal)
        {
            double returnValue = 0;
            if (!this.Connected)
                return returnValue;
            try
            {
                m_PnP.TerminalDelayQ("DATA", port, terminal, ref returnValue);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get delay.", ex), ex);
            }
            return returnValue - DelayOffsetDriver;
        }

        public void SetRiseTime(int port, double riseTime)
        {
            if (!this.Connected)
                return;
            try
            {
                // The same value is sent for the leading and the trailing edge.
                m_PnP.PortLeadTraEdges("DATA", port, riseTime, riseTime);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set Rise Time.", ex), ex);
            }
        }
        public void SetRiseTime(int port, int terminal, double riseTime)
        {
            if (!this.Connected)
                return;
            try
            {
                //跟SetRiseTime(int port, double riseTime)一样
                m_PnP.TerminalLeadTraEdges("DATA", port, terminal, riseTime, riseTime);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set Rise Time.", ex), ex);
            }
        }

        public void SetChannelAddRiseTime(int port, double riseTime)
        {
            if (!this.Connected)
                return;
            try
            {
                // Checking is turned off so that the channel add edge and the normal edge can be
                // set one after the other without the first failing against the old value of the
                // second; if either call throws, checking is turned back on in the catch block.
                m_PnP.Call1(":syst:chec off");
                m_PnP.PortChaAddLeadTraEdges("DATA", port, riseTime, riseTime);
                m_PnP.PortLeadTraEdges("DATA", port, riseTime, riseTime);
                m_PnP.Call1(":syst:chec on");
            }
            catch (Exception ex)
            {
                // The message is built before the re-enable command, so the driver's error queue
                // is read first; a failure to re-enable is swallowed so the original error is the
                // one thrown.
                string message = GetDetailedErrorMessage("Could not set Rise Time.", ex);
                try { m_PnP.Call1(":syst:chec on"); } catch (Exception) { }
                throw new ApplicationException(message, ex);
            }
        }

        public void SetChannelAddRiseTime(int port, int terminal, double riseTime)
        {
            if (!this.Connected)
                return;
            try
            {
                // Sets only the channel add edges of one terminal, without toggling checking or
                // setting the normal edges.
                m_PnP.TerminalChaAddLeadTraEdges("DATA", port, terminal, riseTime, riseTime);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set Rise Time.", ex), ex);
            }
        }

        public void SetFrequency(double frequency)
        {
            if (!this.Connected)
                return;

            try
            {
                m_PnP.SystemFrequency(frequency);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set frequency.", ex), ex);
            }

        }

        public double GetFrequency()
        {
            // Offline, the frequency is reported as 0.
            if (!this.Connected)
                return 0;
            try
            {
                double frequency = 0;
                m_PnP.SystemFrequencyQ(ref frequency);
                return frequency;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get frequency.", ex), ex);
            }
        }

        public void SetClockSource(BertClockSourceE clockSource)
        {
            if (!this.Connected)
                return;
            try
            {
                // Each enum value maps to one source keyword; a value not listed sends nothing and
                // raises no error.
                switch (clockSource)
                {
                    case BertClockSourceE.Internal:
                        m_PnP.SystemClkSource("INT10");
                        break;
                    case BertClockSourceE.VxiInternal:
                        m_PnP.SystemClkSource("VXI10");
                        break;
                    case BertClockSourceE.External1MHz:
                        m_PnP.SystemClkSource("EXT1");
                        break;
                    case BertClockSourceE.External2MHz:
                        m_PnP.SystemClkSource("EXT2");
                        break;
                    case BertClockSourceE.External5MHz:
                        m_PnP.SystemClkSource("EXT5");
                        break;
                    case BertClockSourceE.External10MHz:
                        m_PnP.SystemClkSource("EXT10");
                        break;
                    case BertClockSourceE.External:
                        m_PnP.SystemClkSource("EXT");
                        break;
                    case BertClockSourceE.ExternalDirect:
                        m_PnP.SystemClkSource("EXTD");
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set clock source.", ex), ex);
            }

        }

        public BertClockSourceE GetClockSource()
        {
            if (!this.Connected)
                return BertClockSourceE.Internal;

            StringBuilder sbResponse = new StringBuilder(100);
            try
            {
                m_PnP.SystemClkSourceQ(sbResponse);

                // Several keywords fold into one value: "INT10" and "VXI10" both read as Internal,
                // and the listed EXT variants read as External.
                switch (sbResponse.ToString())
                {
                    case "INT10":
                    case "VXI10":
                        return BertClockSourceE.Internal;
                    case "EXT":
                    case "EXT1":
                    case "EXT5":
                    case "EXT10":
                        return BertClockSourceE.External;
                    case "EXTD":
                        return BertClockSourceE.ExternalDirect;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not read clock source.", ex), ex);
            }
            // Any reply not listed above, and the offline case, yields Internal.
            return BertClockSourceE.Internal;
        }

        public void SetExternalClockMultiplier(double multiplier)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.SystemExternClkMultiplier(multiplier);
            }
            catch (Exception e)
            {
                // An address ending in "_OFF" makes a failure here silent: the method returns as
                // if it had succeeded.
                if (this.Address.EndsWith("_OFF"))
                {
                    return;
                }
                throw new ApplicationException(GetDetailedErrorMessage("Could not set ParBERT external clock multiplier.", e), e);
            }
        }

        public void SetExternalClockDivider(double divider)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.SystemExternClkDivider(divider);
            }
            catch (Exception e)
            {
                // Same "_OFF" rule as the multiplier setter, read from the address field directly.
                if (!this.m_address.Value.EndsWith("_OFF"))
                    throw new ApplicationException(GetDetailedErrorMessage("Could not set ParBERT external clock divider.", e), e);
                GetDetailedErrorMessage("Could not set ParBERT external clock divider.", e);
            }
        }

        public double MeasureExternalClock()
        {
            if (!this.Connected)
            {
                return 0;
            }
            double detect = 0;
            try
            {
                // Offline, 0 is returned without measuring.
                m_PnP.SystemExternClkDetectQ(ref detect);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not measure ParBERT external clock frequecny.", ex), ex);
            }
            return detect;
        }
        public void LoadSetting(string setting)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.SettingLoad(setting);
                // The cached name is updated only after the driver call succeeds, so a failed load
                // leaves the previous name in place.
                this.ActiveSetting = setting;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not load ParBERT setting " + setting + ".", ex), ex);
            }
        }

        public void SaveSetting(string setting)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.SettingSave(setting);
                // After saving, later segment loads and exports target the setting just saved.
                this.ActiveSetting = setting;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not save ParBERT setting " + setting + ".", ex), ex);
            }
        }

        // import setting from file, file content is defined by TM Framework header files
        public void LoadSettingFromFile(string fileName)
        {
            if (!this.Connected)
                return;
            try
            {
                // For localhost the driver reads the file itself; for any other server the file is
                // read here and sent as a buffer. Both paths reset the instrument immediately
                // before importing.
                if (m_ServerName.ToLower() == "localhost")
                {
                    m_PnP.Reset();
                    m_PnP.SettingImportFromFile(fileName);
                }
                else
                {
                    string strLine = "";
                    string SettingString = "(";
                    // The StreamReader is closed only on the normal path; the catch wraps a read
                    // failure without closing it.
                    StreamReader sr = File.OpenText(fileName);
                    try
                    {
                        while ((strLine = sr.ReadLine()) != null)
                        {
                            // get line
                            while (strLine.EndsWith(";") == true)
                            {
                                // A line ending in ";" pulls in following lines: those starting
                                // with ":" are appended, others are dropped, and this continues
                                // until the joined line no longer ends in ";" or the file ends.
                                String strLine2 = sr.ReadLine();
                                if (strLine2 == null)
                                    break;
                                if (strLine2.StartsWith(":") == true)
                                    strLine += strLine2;
                            }

                            // check command is a proper command
                            if (strLine.StartsWith(":") == true)
                            {
                                // Lines starting with ":" are kept except ":CONF:CSET:PROF:EXPR"
                                // ones; double quotes become single quotes so the line fits inside
                                // its own quoted entry.
                                if ((strLine.StartsWith(":CONF:CSET:PROF:EXPR")) == false)
                                    SettingString = SettingString + "(\"" + strLine.Replace('"', '\'') + "\")" + ",";

                            }
                        }
                        sr.Close();
                        // Drops the trailing comma and closes the list: lines :A 1 and :B "x" give
                        // ((":A 1"),(":B 'x'")).
                        SettingString = SettingString.Substring(0, SettingString.Length - 1);
                        SettingString = SettingString + ")";
                    }
                    catch (Exception ex)
                    {
                        // problem reading file
                        throw new ApplicationException("Could not read file " + fileName + ".", ex);
                    }
                    m_PnP.Reset();
                    m_PnP.SettingImportFromBuffer(SettingString);
                }
                // An imported setting has no stored name, so the cache is set to "UNTITLED" and
                // later segment loads target that name.
                this.ActiveSetting = "UNTITLED";
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not load ParBERT setting from " + fileName + ".", ex), ex);
            }
        }

        public void SetSetting(string setting)
        {
            if (!this.Connected)
                return;
            try
            {
                // The buffer is imported as given, without the reset that LoadSettingFromFile
                // performs first.
                m_PnP.SettingImportFromBuffer(setting);
                this.ActiveSetting = "UNTITLED";
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set new setting.", ex), ex);
            }
        }

        public void SetSequence(string sequence)
        {
            if (!this.Connected)
                return;
            try
            {
                m_PnP.Sequence(sequence);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set new sequence data.", ex), ex);
            }
        }

        public string GetSequence()
        {
            if (!this.Connected)
                return "";

            try
            {
                // The 100000-character capacity is also passed as the size limit, so a longer
                // sequence cannot be returned in full.
                StringBuilder sequence = new StringBuilder(100000);
                m_PnP.SequenceQ(sequence.Capacity, sequence);
                return sequence.ToString();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get sequence data.", ex), ex);
            }
        }

        // import vector pattern from file, file content is defined by TM Framework header files
        public void LoadSegmentFromFile(string fileName)
        {
            if (!this.Connected)
                return;
            try
            {
                // Locally, the driver loads the file by path with "ON" and the current setting
                // name; remotely, the whole file is wrapped in parentheses and passed to
                // SetSegment.
                if (m_ServerName.ToLower() == "localhost")
                    m_PnP.SegmentLoadFromFile(fileName, "ON", this.ActiveSetting);
                else
                {
                    string vectorString = "";
                    StreamReader sr = File.OpenText(fileName);
                    try
                    {
                        vectorString = "(" + sr.ReadToEnd() + ")";
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        // problem reading file
                        throw new ApplicationException("Could not read file " + fileName + ".", ex);
                    }
                    // SetSegment compacts whitespace and loads into the setting named by
                    // ActiveSetting.
                    SetSegment(vectorString);						// load vector pattern to ParBERT
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not load new segment data from " + fileName + ".", ex), ex);
            }
        }

        public string SetData(string blockName, int vectors, string data)
        {
            TextWriter writer;
            string setString = "";

            // generate setting
            // open the streamwriter
            writer = new StringWriter(new StringBuilder(data.Length + 1000));

            writer.Write("(");
            try
            {
                writer.WriteLine(":vectorVariablesDefinitions:");
                writer.WriteLine("{");
                writer.WriteLine("  :paraPatternVar:");
                writer.WriteLine("  {");
                writer.WriteLine("    :name: " + blockName);
                writer.WriteLine("    :statePar: {  {A \"01\"}  }");
                writer.WriteLine("    :stateSet: A");
                writer.WriteLine("    :vectorWidth: " + vectors.ToString());
                writer.WriteLine("    :vectors:");
                writer.WriteLine("    {");

                string lineString;

                // Splits data into rows of vectors characters: "01100110" with vectors 4 gives
                // rows "0110" and "0110". The data length must be a multiple of vectors, or the
                // last Substring throws and the exception propagates.
                for (int i = 0; i < data.Length; i += vectors)
                {
                    lineString = "     " + data.Substring(i, vectors);
                    writer.WriteLine(lineString);
                }
                writer.WriteLine("    }");
                writer.WriteLine("    :parameters:");
                writer.WriteLine("    {");
                writer.WriteLine("      { _Type (MEMORY) }");
                writer.WriteLine("    }");
                writer.WriteLine("  }");
                writer.WriteLine("}");

                writer.Write(")");
                setString = writer.ToString();

                writer.Close();
                // SetSegment returns without loading when offline, but the built text is still
                // returned to the caller.
                SetSegment(setString);
            }
            catch (OutOfMemoryException)
            {
                // Only OutOfMemoryException is caught; then setString is still empty and "" is
                // returned.
                writer.Close();
            }
            return setString;
        }

        public void SetSegment(string segment)
        {
            if (!this.Connected)
                return;
            try
            {
                // remove unused strings from header file
                segment = segment.Replace("  ", "");
                segment = segment.Replace("\r\n", " ");

                m_PnP.SegmentLoadFromBuffer(segment, "ON", this.ActiveSetting);
            }
            catch (Exception ex)
            {
                // Integer division: the extra prefix is added only when the compacted text has at
                // least 33 × 1048576 characters.
                if (segment.Length / 1024 / 1024 > 32)
                {
                    throw new ApplicationException(
                        "Could not load segment into ParBERT due to known bug in the ParBERT Plug&Play Driver! " +
                         GetDetailedErrorMessage("Could not set new segment data.", ex), ex);
                }
                throw new ApplicationException(GetDetailedErrorMessage("Could not set new segment data.", ex), ex);
            }
        }

        public string GetSegment(string segment)
        {
            if (!this.Connected)
                return "";
            try
            {
                // Allocates a 100,000,000-character buffer on each call and passes its capacity as
                // the size limit.
                StringBuilder stringBuilder = new StringBuilder(100000000);
                m_PnP.SegmentSaveToBuffer(this.ActiveSetting, segment, stringBuilder.Capacity, stringBuilder);
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not export segment data.", ex), ex);
            }
        }

        public string GetCapturedSegment(int port)
        {
            if (!this.Connected)
                return "";
            try
            {
                int segmentHandle = 0;
                // Opens the capture segment of the given port, saves it as
                // "LocalSegments/Capture", then exports "Capture" from the active setting through
                // GetSegment.
                m_PnP.SegmentOpenQ("Analyzer/Capture." + port, ref segmentHandle);
                m_PnP.SegmentSave(segmentHandle, "LocalSegments/Capture");
                return this.GetSegment("Capture");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Cannot get captured data.", ex), ex);
            }
        }

        public void SetPrbs(int polynom)
        {
            if (!this.Connected)
                return;

            // download PRBS into clock group 1
            string segment = "(:vectorVariablesDefinitions:\n{\n  :paraPatternVar:\n  {\n    :name: PRBS\n    :parameters:\n    {\n      { _Type (PRBS) }\n      { _Rotating () }\n      { _PRxSType (PURE) }\n      { _Polynom (\"2^" + polynom.ToString() + "-1\") }\n      { _Logic (NORMAL) }\n    }\n  }\n}\n)";

            // The segment is loaded before the sequence that refers to it by the name PRBS.
            SetSegment(segment);

            // Counted after the offline check, so a live port count from the driver decides the
            // number of sequence entries.
            int noOfPorts = GetNumberOfDataPorts();

            // build sequence
            string sequence = "(3.0,\"\",(LOOP5,1,INF,\"00\",(BLOCK,0,1024,0,\"00\",()";

            // One "PRBS" entry per data port; with 2 ports the sequence ends in
            // (),"PRBS",0,0,"PRBS",0,0))) inside a 1024-vector block looped infinitely.
            for (int currPort = 0; currPort < noOfPorts; currPort++)
                sequence = sequence + ",\"PRBS\",0,0";
            sequence = sequence + ")))";

            SetSequence(sequence);
        }

        public int GetSegmentPatternLength(string segment)
        {
            if (!this.Connected)
                return 0;

            try
            {
                int segmentHandle = 0;
                int patternLength = 0;

                // Opens the named segment to get a handle, then asks the pattern length of that
                // handle.
                m_PnP.SegmentOpenQ(segment, ref segmentHandle);
                m_PnP.SegmentPatternLengthQ(segmentHandle, ref patternLength);

                return patternLength;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not query Segment Pattern Length.", ex), ex);
            }
        }

        public int GetNumberOfDataPorts()
        {
            // Offline, the port count is reported as 4.
            if (!this.Connected)
                return 4;
            int noOfPorts = -1;
            m_PnP.NrOfPortsQ("DATA", ref noOfPorts);
            return noOfPorts;
        }

        public int SetClockPattern(int numberOfOnes, int vectorWidth, string blockName)
        {
            TextWriter writer = new StringWriter();

            // get number bits from setting needed to create consecutive ones
            int numberOfBits = VFMath.kgV(512, numberOfOnes * 2);
            try
            {
                writer.WriteLine(":vectorVariablesDefinitions:");
                writer.WriteLine("{");
                writer.WriteLine("  :paraPatternVar:");
                writer.WriteLine("  {");
                writer.WriteLine("    :name: " + blockName);
                writer.WriteLine("    :statePar: {  {A \"01\"}  }");
                writer.WriteLine("    :stateSet: A");
                writer.WriteLine("    :vectorWidth: " + vectorWidth);
                writer.WriteLine("    :vectors:");
                writer.WriteLine("    {");

                // write bit pattern with consecutive 1's
                string lineString = "";
                int lineCount = 0;
                bool isOneLine = true;
                // Rows alternate in runs of numberOfOnes: all-ones rows first, then all-zero rows.
                // With numberOfOnes 2 and vectorWidth 3 the rows are 111, 111, 000, 000, 111, and
                // so on.
                for (int i = 0; i < numberOfBits; i++)
                {
                    if (lineCount == 0)
                    {
                        lineString = "";

                        if (isOneLine)
                        {
                            for (int j = 0; j < vectorWidth; j++)
                            {
                                lineString = lineString + "1";
                            }
                        }
                        else
                        {
                            for (int j = 0; j < vectorWidth; j++)
                            {
                                lineString = lineString + "0";
                            }
                        }
                        isOneLine = !isOneLine;
                        lineCount = numberOfOnes;
                    }
                    string outputLine = "     " + lineString;
                    writer.WriteLine(outputLine);
                    lineCount--;
                }
                writer.WriteLine("    }");
                writer.WriteLine("    :parameters:");
                writer.WriteLine("    {");
                writer.WriteLine("      { _Type (MEMORY) }");
                writer.WriteLine("    }");
                writer.WriteLine("  }");
                writer.WriteLine("}");

                string setString = writer.ToString();

                writer.Close();
                SetSegment("(" + setString + ")");
            }
            catch (OutOfMemoryException)
            {
                writer.Close();
            }

            // build clock pattern sequence
            int noOfPorts = 1;
            // Offline, noOfPorts stays 1, but SetSequence then returns without sending anything.
            if (this.Connected)
                m_PnP.NrOfPortsQ("DATA", ref noOfPorts);
            string sequence = "(3.0,\"\",(LOOP5,1,INF,\"00\",(BLOCK,0,";

            sequence += numberOfBits;

            sequence += ",0,\"00\",()";
            for (int i = 0; i < noOfPorts; i++)
            {
                sequence = sequence + ",\"" + blockName + "\",0,0";
            }
            sequence = sequence + ")))";

            this.SetSequence(sequence);

            // Returns the row count even when segment building failed with OutOfMemoryException.
            return numberOfBits;
        }

        public void SetStepPattern(int numberOfBits, int preZeros, int vectorWidth, int[] portList, string blockName)
        {
            string patternOn = "";
            string patternOff = "";
            for (int i = 0; i < vectorWidth; i++)
            {
                patternOn += "1";
                patternOff += "0";
            }
            // The peak end index is an eighth of numberOfBits, by integer division: 64 bits give
            // 8.
            SetStepPattern(numberOfBits, preZeros, numberOfBits / 8, patternOn, patternOff, portList, blockName);
        }

        public void SetStepPattern(int numberOfBits, int preZeros, int peakWidth, string patternOn, string patternOff, int[] portList, string blockName)
        {
            TextWriter writer;

            int vectorWidth = patternOn.Length;

            // On and off patterns must have the same width, since both are written as rows of one
            // segment.
            if (patternOff.Length != vectorWidth)
                throw new Exception("On and Off Pattern needs to have the same length.");

            // generate setting
            // open the streamwriter
            writer = new StringWriter();

            // get number bits from setting needed to create consecutive ones
            int newNumberOfBits = VFMath.kgV(512, numberOfBits);

            // build all zero vector
            string zeroPattern = "";
            for (int i = 0; i < vectorWidth; i++)
            {
                zeroPattern = zeroPattern + "0";
            }
            string lineString;
            try
            {
                writer.WriteLine(":vectorVariablesDefinitions:");
                writer.WriteLine("{");
                writer.WriteLine("  :paraPatternVar:");
                writer.WriteLine("  {");
                writer.WriteLine("    :name: " + blockName);
                writer.WriteLine("    :statePar: {  {A \"01\"}  }");
                writer.WriteLine("    :stateSet: A");
                writer.WriteLine("    :vectorWidth: " + vectorWidth);
                writer.WriteLine("    :vectors:");
                writer.WriteLine("    {");

                // write vectors
                int i;
                // peakWidth is an end index, not a count: with preZeros 2 and peakWidth 8, rows 0
                // and 1 are off and rows 2 to 7 are on.
                for (i = 0; i < preZeros; i++)
                {
                    lineString = "     " + patternOff;
                    writer.WriteLine(lineString);
                }
                for (; i < peakWidth; i++)
                {
                    lineString = "     " + patternOn;
                    writer.WriteLine(lineString);
                }

                // A negative preZeros wraps the step: with preZeros -2 and peakWidth 8, rows 0 to
                // 7 are on, the off rows run to newNumberOfBits - 3, and the last two rows are on
                // again.
                if (preZeros < 0)
                {
                    for (; i < newNumberOfBits + preZeros; i++)
                    {
                        lineString = "     " + patternOff;
                        writer.WriteLine(lineString);
                    }

                    for (; i < newNumberOfBits; i++)
                    {
                        lineString = "     " + patternOn;
                        writer.WriteLine(lineString);
                    }
                }
                else
                {
                    for (; i < newNumberOfBits; i++)
                    {
                        lineString = "     " + patternOff;
                        writer.WriteLine(lineString);
                    }
                }
                writer.WriteLine("    }");
                writer.WriteLine("    :parameters:");
                writer.WriteLine("    {");
                writer.WriteLine("      { _Type (MEMORY) }");
                writer.WriteLine("    }");
                writer.WriteLine("  }");
                writer.WriteLine("}");

                string setString = writer.ToString();

                writer.Close();
                SetSegment("(" + setString + ")");

                // A second segment named OffBlock is loaded only when the off pattern is not all
                // zeros; the sequence then uses it for ports outside portList.
                if (patternOff != zeroPattern)
                {
                    // write the new setting
                    // write "off" pattern
                    // open the streamwriter
                    writer = new StringWriter();

                    writer.WriteLine(":vectorVariablesDefinitions:");
                    writer.WriteLine("{");
                    writer.WriteLine("  :paraPatternVar:");
                    writer.WriteLine("  {");
                    writer.WriteLine("    :name: OffBlock");
                    writer.WriteLine("    :statePar: {  {A \"01\"}  }");
                    writer.WriteLine("    :stateSet: A");
                    writer.WriteLine("    :vectorWidth: " + vectorWidth);
                    writer.WriteLine("    :vectors:");
                    writer.WriteLine("    {");

                    // write vectors
                    for (i = 0; i < newNumberOfBits; i++)
                    {
                        lineString = "     " + patternOff;
                        writer.WriteLine(lineString);
                    }
                    writer.WriteLine("    }");
                    writer.WriteLine("    :parameters:");
                    writer.WriteLine("    {");
                    writer.WriteLine("      { _Type (MEMORY) }");
                    writer.WriteLine("    }");
                    writer.WriteLine("  }");
                    writer.WriteLine("}");

                    setString = writer.ToString();

                    writer.Close();
                    SetSegment("(" + setString + ")");
                }
            }
            catch (OutOfMemoryException)
            {
                writer.Close();
            }

            int noOfPorts = 1;
            if (this.Connected)
                m_PnP.NrOfPortsQ("DATA", ref noOfPorts);

            string sequence = "(3.0,\"\",(LOOP5,1,INF,\"00\",(BLOCK,0,";

            sequence += newNumberOfBits;

            sequence += ",0,\"00\",()";


            int currentPortNo = 0;
            for (int currentPort = 0; currentPort < noOfPorts; currentPort++)
            {
                //if port differs from "off" Data, use newly downloaded segment
                if (portList != null)
                {
                    // portList holds 1-based port numbers matched with one cursor, so it must be
                    // ascending. With {1, 3} and 4 ports, ports 1 and 3 get the step block and
                    // ports 2 and 4 get the off entry.
                    if (((portList.Length > currentPortNo) && (portList[currentPortNo] - 1 == currentPort)))
                    {
                        //currentPortNo Data does not equals "off" Data
                        sequence = sequence + ",\"" + blockName + "\",0,0";
                        currentPortNo++;
                    }
                    else
                    {
                        //currentPortNo Data equals "off" Data
                        if ((patternOff == zeroPattern))
                        {
                            // downloaded "off" pattern equals initial data, use PAUSE to save memory
                            sequence = sequence + ", PAUSE0,0,0";
                        }
                        else
                        {
                            // use off pattern
                            sequence = sequence + ",\"OffBlock\",0,0";
                        }
                    }
                }
                else
                {
                    //no port number argument was submitted, so download the new segment to all ports
                    sequence = sequence + ",\"" + blockName + "\",0,0";
                }
            }
            sequence = sequence + ")))";

            this.SetSequence(sequence);
        }

        /// <summary>
        /// Sets the state (active/inactive) of the delay control input on the given port
        /// </summary>
        /// <param name="port">Number of the port </param>
        /// <param name="active">On or off</param>
        public void SetDelayControlInputState(int port, bool active)
        {
            if (!this.Connected)
                return;

            try
            {
                // The bool maps to "ON" or "OFF" for the port's delay control input.
                m_PnP.PortDelCtrlState("DATA", port, active ? "ON" : "OFF");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set delay control input state.", ex), ex);
            }
        }

        /// <summary>
        /// Get the state (active/inactive) of the delay control input of the specified port
        /// </summary>
        /// <param name="port"></param>
        public bool GetDelayControlInputState(int port)
        {
            if (!this.Connected)
                return true;

            try
            {

                StringBuilder state = new StringBuilder(10);
                m_PnP.PortDelCtrlStateQ("DATA", port, state);
                // Only an exact "ON" reply counts as active.
                if (state.ToString() == "ON")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not read delay control input state.", ex), ex);
            }
        }

        public void SetDelayControlInputState(int port, int terminal, bool active)
        {
            if (!this.Connected)
                return;

            try
            {
                m_PnP.TerminalDelCtrlState("DATA", port, terminal, active ? "ON" : "OFF");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set delay control input state.", ex), ex);
            }
        }

        /// <summary>
        /// Query the Delay Control Sensitivity (ps/V) for the specified channel
        /// </summary>
        /// <param name="port"></param>
        public double GetDelayControlInputSensitivity(int port)
        {
            if (!this.Connected)
                return 500e-12;
            try
            {
                double sensitivity = 0;
                m_PnP.PortDelCtrlSensitivityQ("DATA", port, ref sensitivity);
                return sensitivity;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not query delay control input sensitivity.", ex), ex);
            }
        }

        /// <summary>
        ///  Query the Delay Control Sensitivity (ps/V) for the specified terminal
        /// </summary>
        /// <param name="port"></param>
        /// <param name="terminal"></param>
        public double GetDelayControlInputSensitivity(int port, int terminal)
        {
            if (!this.Connected)
                return 500e-12;
            try
            {
                double sensitivity = 0;
                m_PnP.TerminalDelCtrlSensitivityQ("DATA", port, terminal, ref sensitivity);
                return sensitivity;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not query delay control input sensitivity.", ex), ex);
            }
        }

        /// <summary>
        /// "Query the Delay Control Deviation (ps) for the specified channel"
        /// </summary>
        /// <param name="port"></param>
        public double GetDelayControlInputDeviation(int port)
        {
            if (!this.Connected)
                return 500e-12;

            try
            {
                double deviation = 0;
                m_PnP.PortDelCtrlDeviationQ("DATA", port, ref deviation);
                return deviation;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not query delay control input deviation.", ex), ex);
            }
        }

        /// <summary>
        /// Query the Delay Control Deviation (ps) for the specified terminal
        /// </summary>
        public double GetDelayControlInputDeviation(int port, int terminal)
        {
            if (!this.Connected)
                return 0;

            try
            {
                double deviation = 0;
                m_PnP.TerminalDelCtrlDeviationQ("DATA", port, terminal, ref deviation);
                return deviation;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not query delay control input sensitivity.", ex), ex);
            }
        }

        public double MeasureAccumulatedBer(int port)
        {
            double receivedBits = 0;
            double ErrorBits = 0;
            if (this.Connected)
            {
                try
                {
                    // The driver fills both counters for the whole port in one call.
                    m_PnP.AnalyzerErrorCntPortResultsQ(port, ref receivedBits, ref ErrorBits);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(GetDetailedErrorMessage("Could not query bit error rate.", ex), ex);
                }
            }
            else
            {
                // Offline, one billion received bits with no errors are assumed, so the rate is 0.
                receivedBits = 1e9;
                ErrorBits = 0;
            }
            // With no received bits the rate is positive infinity instead of a division result;
            // otherwise 5 errors in 1e9 bits give 5e-9.
            if (receivedBits == 0)
                return double.PositiveInfinity;
            return ErrorBits / receivedBits;
        }

        public double MeasureAccumulatedBer(int port, int terminalNumber)
        {
            double receivedBits = 0;
            double ErrorBits = 0;
            if (this.Connected)
            {
                try
                {
                    m_PnP.AnalyzerErrorCountResultsQ(port, terminalNumber, ref receivedBits, ref ErrorBits);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(GetDetailedErrorMessage("Could not query bit error rate.", ex), ex);
                }
            }
            else
            {
                receivedBits = 1e9;
                ErrorBits = 0;
            }
            if (receivedBits == 0)
                return double.PositiveInfinity;
            return ErrorBits / receivedBits;
        }

        public void GetErrorCounters(int port, out double receivedBits, out double errorBit)
        {
            receivedBits = 0;
            errorBit = 0;
            if (this.Connected)
            {
                try
                {
                    m_PnP.AnalyzerErrorCntPortResultsQ(port, ref receivedBits, ref errorBit);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(GetDetailedErrorMessage("Could not query bit error rate.", ex), ex);
                }
            }
            else
            {
                // Offline, the counters report 1e9 received bits and no errors.
                receivedBits = 1e9;
                errorBit = 0;
            }
        }

        public void GetErrorCounters(int port, int terminalNumber, out double receivedBits, out double errorBit)
        {
            receivedBits = 0;
            errorBit = 0;

            if (this.Connected)
            {
                try
                {
                    m_PnP.AnalyzerErrorCountResultsQ(port, terminalNumber, ref receivedBits, ref errorBit);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(GetDetailedErrorMessage("Could not query bit error rate.", ex), ex);
                }
            }
            else
            {
                receivedBits = 1e9;
                errorBit = 0;
            }
        }

        public void ResetErrorCounter(int port)
        {
            if (!this.Connected)
                return;

            try
            {
                StringBuilder terminalNameList = new StringBuilder(1000);
                m_PnP.TerminalNameListQ("DATA", port, 1000, terminalNameList);
                // The terminal count is the number of comma-separated names: "a,b,c" resets
                // terminals 1 to 3. An empty reply still splits into one element, so terminal 1 is
                // reset.
                int noOfTerminals = terminalNameList.ToString().Split(',').Length;

                for (int currentTerminal = 1; currentTerminal <= noOfTerminals; currentTerminal++)
                {
                    m_PnP.AnalyzerErrorCountReset(port, currentTerminal);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not reset error counter.", ex), ex);
            }
        }

        public void ResetErrorCounter(int port, int terminal)
        {
            if (!this.Connected)
                return;

            try
            {
                m_PnP.AnalyzerErrorCountReset(port, terminal);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not reset error counter.", ex), ex);
            }
        }

        public bool FindInCapturedPattern(string searchPattern)
        {
            if (!this.Connected)
                return true;

            try
            {
                int segmentHandle = 0;
                int segmentIndex = 0;
                int rawPosition = 0;

                // Always searches the capture of port 1.
                m_PnP.SegmentOpenQ("Analyzer/Capture.1", ref segmentHandle);
                m_PnP.SegmentPatternFindFirstQ(segmentHandle, searchPattern, "TRAC", "NORM", ref rawPosition, ref segmentIndex);

                // A match is reported when either the raw position or the segment index is zero or
                // more.
                if ((rawPosition >= 0) || (segmentIndex >= 0))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not search patternin acquired data.", ex), ex);
            }
        }

        public void SetCaptureMode()
        {
            if (!this.Connected)
                return;

            try
            {
                m_PnP.AnalyzerCaptureMode();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could capture data.", ex), ex);
            }
        }

        public void SetErrorCountMode()
        {
            if (!this.Connected)
                return;

            try
            {
                // Sends the fixed error count mode "FAIL".
                m_PnP.AnalyzerErrorCountMode("FAIL");
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could set Ber Count Mode.", ex), ex);
            }
        }

        public void SequenceControl(int controlEvent)
        {
            if (!this.Connected)
                return;

            try
            {
                // Passes the event number to the driver unchanged; ChangeCmdMode makes the same
                // call but tests the offline flag instead of Connected.
                m_PnP.SequenceControl(controlEvent);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not send control event.", ex), ex);
            }
        }

        public int GetSequenceControl()
        {
            if (!this.Connected)
                return 0;

            try
            {
                int control = 0;
                m_PnP.SequenceControlQ(ref control);
                return control;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not send control event.", ex), ex);
            }
        }

        public void BeginTransaction()
        {
            if (!this.Connected)
                return;

            try
            {
                // Public wrappers around the driver's transaction calls; callers must pair
                // BeginTransaction with EndTransaction themselves.
                m_PnP.BeginTransaction();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not begin transaction.", ex), ex);
            }
        }

        public void EndTransaction()
        {
            if (!this.Connected)
                return;

            try
            {
                m_PnP.EndTransaction();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not end transaction.", ex), ex);
            }
        }


        #endregion

        #region Internal methods
        private string GetDetailedErrorMessage(string message, Exception exception)
        {
            // Builds the error text for every wrapped exception in this class: the address prefix,
            // the caller's message, then whatever the driver can report about the failure.
            StringBuilder sbMessage = new StringBuilder();
            int ErrorNumber = 0;
            string ErrorMessage = "";

            sbMessage.Append(this.Address + "> ");
            sbMessage.AppendLine(message);

            // Without a wrapper, only the prefix and the caller's message are returned.
            if (m_PnP != null)
            {
                try
                {

                    int checkcount = 20;

                    VxipnpException vxiDriverException = exception as VxipnpException;


                    if (vxiDriverException != null)  // vxi driver error ?
                    {
                        // For these two status codes, the driver's error queue is read entry by
                        // entry; for any other status code, one message is looked up for the code
                        // itself.
                        if ((vxiDriverException.StatusCode == -1074000633) ||
                            (vxiDriverException.StatusCode == -1074000619))
                        {
                            do
                            {


                                // check message queue until no error is listed
                                m_PnP.ErrorQuery(ref ErrorNumber, ref ErrorMessage);
                                sbMessage.Append("PnP driver error message: ");
                                sbMessage.AppendLine(ErrorMessage);

                                checkcount--;
                                // Each entry is appended before the zero check, so the final empty
                                // entry is also listed. The count of 20 caps the loop when the
                                // queue never reports 0.
                                if (ErrorNumber == 0) // take until error is empty
                                    break;
                            }
                            while (checkcount > 0); // security 

                        }
                        else
                        {
                            // get error string for this error
                            ErrorMessage = "";
                            m_PnP.ErrorMessage(vxiDriverException.StatusCode, ref ErrorMessage);
                            // The looked-up text is appended after a semicolon on the current
                            // line.
                            sbMessage.Append(";" + ErrorMessage);
                        }
                    }
                    else
                    {
                        // not vxi error !
                        sbMessage.AppendLine(" not an VXI error.");
                    }
                }
                catch (Exception ex)
                {
                    // A failure while gathering driver messages is appended instead of thrown, so
                    // the caller still wraps its own original exception.
                    sbMessage.AppendLine("Could not retrieve all error messages from ParBERT firmware server." + "\n" +
                                         "Reason: " + ex.ToString());
                }
            }
            return sbMessage.ToString();
        }


        #endregion


        #region IVXIinstrument, IVTIInstrument
        public override InstrumentType Type
        {
            get { return InstrumentType.IOPlatform; }
        }

        public override string Model
        {
            get { return m_Model; }
        }

        public override string Company
        {
            get { return "Agilent Technologies"; }
        }

        public override string DriverRevision
        {
            get
            {
                // RevisionQuery fills two strings: DriverRevision returns the first,
                // InstrumentRevision the second. Offline they return "Offline" and "Not
                // Connected".
                String driverRev = "Not Connected";
                String version = "Offline";
                if (this.Connected)
                    this.m_PnP.RevisionQuery(ref version, ref driverRev);
                return version;
            }
        }

        public override string InstrumentRevision
        {
            get
            {
                String driverRev = "Not Connected";
                String version = "Offline";
                if (this.Connected)
                    this.m_PnP.RevisionQuery(ref version, ref driverRev);
                return driverRev;
            }
        }

        #region IVXIInstrument implementation

        #region IVTIInstrument implementation
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // The address field is set before validation, so a malformed address is still stored
            // when the exception below is thrown.
            m_address.Value = address;

            string[] split = address.Split(':');
            // Exactly one colon is required: "host1:sys1" sets server host1 and system sys1, while
            // "host1" or "a:b:c" throws.
            if (split.Length != 2)
                throw new Exception("Wrong connection string format. Needs \"<server name>:<system name>\"");

            m_ServerName = split[0];
            m_SystemName = split[1];

            // When the base class reports offline, only the address parts are stored and no
            // connection is attempted.
            if (!this.Offline)
                this.Connect();
        }

        /// <summary>
        /// reset ParBERT to some defined default state
        /// </summary>
        public override bool Reset()
        {
            if (!this.Connected)
                return true;
            try
            {
                // Order: stop the run, reset through the driver, switch segment resolution to
                // automatic, then turn the system switch on.
                this.Stop();						// stop instruments

                m_PnP.Reset();						// TM-Framework reset fuction

                m_PnP.SegmResolutionMode("AUT");	// set segment resolution mode to automatic

                m_PnP.SystemSwitch("ON");			// enable outputs to send data

            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not reset ParBERT system.", ex), ex);
            }
            return true;
        }

        /// <summary>
        /// Cllear instrument
        /// </summary>
        public override bool Clear()
        {
            // Reports success without any driver call.
            return true;
        }

        /// <summary>
        /// check for errors
        /// </summary>
        /// <returns></returns>
        public override bool SelfTest()
        {
            // Throws on every call.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// identify instrument
        /// </summary>
        public override bool Identify()
        {
            // Re-reads system information through m_PnP without a Connected check, so it needs a
            // successful Connect first.
            this.InitSystemInfo();
            return true;
        }

        #endregion

        #endregion

        #endregion

        #region 延迟性能区分改造 2019/07/01
        /// <summary>
        /// Set Analyzer Segment Resolution
        /// </summary>
        /// <param name="resolution"></param>
        /// <remarks>Error checking when trying to set this value to illegal combinations is handled
        /// on the ParBERT by the command 'SEGMent:AMODe:RESolution'
        /// </remarks>
        public void SetSegmentResolution(int resolution)
        {
            // This region tests the offline flag, not Connected, so it relies on Connect having
            // cleared that flag.
            if (m_offline.Value)
                return;

            // Manual mode is set first; the resolution value is then sent with SystemMux.
            this.SetSegmentResolutionMode(SegmentResolutionModeE.MANual);
            try
            {
                m_PnP.SystemMux(resolution);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set Segment Resolution.", ex), ex);
            }
        }

        /// <summary>
        /// Get Analyzer Segment Resolution
        /// </summary>
        public int GetSegmentResolution()
        {
            if (m_offline.Value)
                return 32;
            try
            {
                // Initialised to 32, the same value returned when offline.
                Double retVal = 32;
                m_PnP.SystemMuxQ(ref retVal);
                // Convert.ToInt32 rounds to the nearest integer, ties to even: 31.6 becomes 32.
                return System.Convert.ToInt32(retVal);

            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get Segment Resolution.", ex), ex);
            }
        }

        /// <summary>
        /// Set Analyzer segment resolution mode
        /// </summary>
        public void SetSegmentResolutionMode(SegmentResolutionModeE type)
        {
            if (m_offline.Value)
                return;
            try
            {
                m_PnP.SegmResolutionMode(type.ToString());
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not set Segment Resolution mode to " + type, ex), ex);
            }
        }

        /// <summary>
        /// Get analyzer segment resolution mode
        /// </summary>
        public SegmentResolutionModeE GetSegmentResolutionMode()
        {
            if (m_offline.Value)
                return SegmentResolutionModeE.AUTomatic;
            try
            {
                StringBuilder mode = new StringBuilder(20);
                m_PnP.SegmResolutionModeQ(mode);

                // Any reply containing "MAN" is Manual; all others are reported as Automatic.
                if (mode.ToString().Contains("MAN"))
                {
                    return SegmentResolutionModeE.MANual;
                }
                else
                {
                    return SegmentResolutionModeE.AUTomatic;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Could not get Segment Resolution mode", ex), ex);
            }
        }

        public void ChangeCmdMode(int i)
        {
            if (m_offline.Value)
                return;

            try
            {
                m_PnP.SequenceControl(i);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Cannot change cmd mode.", ex), ex);
            }
        }

        public void SetSequenceEvents(string eventString)
        {
            if (m_offline.Value)
                return;

            try
            {
                m_PnP.SequenceEvents(eventString);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Cannot set sequence events.", ex), ex);
            }
        }

        public string GetSequenceEvents()
        {
            if (m_offline.Value)
                return "";

            try
            {
                StringBuilder retValue = new StringBuilder(10000);
                // The 10000-character buffer size is also passed as the limit for the returned
                // events text.
                m_PnP.SequenceEventsQ(10000, retValue);
                return retValue.ToString();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GetDetailedErrorMessage("Cannot get sequence events.", ex), ex);
            }
        }

        /// <summary>
        /// 获取仪器开始的时间距离当前时间的Timespan
        /// </summary>
        public TimeSpan GetBerTimeSinceStart(int port, int terminal)
        {
            if (m_offline.Value)
                return new TimeSpan();

            try
            {
                // Compared with the default DateTime: before any Start it returns zero; afterwards
                // it returns the time elapsed since the last Start, the same for every port and
                // terminal.
                if (m_StartTime != new DateTime())
                    return (DateTime.Now - m_StartTime);
                else
                    return new TimeSpan();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Cannot get BER Timespan.", ex);
            }
        }
        #endregion
    }
}
