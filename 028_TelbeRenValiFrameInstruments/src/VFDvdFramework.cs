/*
 * Controls an automated test application running on an oscilloscope. Connect normalizes the VISA
 * address and opens the base connection under a lock shared with VFAgDso. Almost every other
 * member then hands off to a library-specific implementation chosen by RemoteLibCompanyName, which
 * defaults to the Agilent variant. The Keysight and Agilent implementations mirror each other:
 * they run one selected test at a time, check the returned results, keep the XML report and manage
 * switch-matrix calibration projects. Prompts from the scope arrive through OnUserMessageInternal,
 * and OnUserMessage answers known ones automatically or shows dialogs. Adapter classes wrap the
 * library's event arguments, results and probe options behind framework interfaces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelbeRen.ValiFrame.Base;
using System.Collections;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.UserInterface;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;


namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFDvdFramework : VFVisaInstrument
    {
        /// <summary>
        /// The library-specific implementation that every delegating member forwards to. It stays
        /// null until RemoteLibCompanyName is set or Connect falls back to the Agilent variant.
        /// Members that call it without a null check therefore need one of those two steps to have
        /// happened first.
        /// </summary>
        private IVFDvdFramework m_CompanyDvdFramework;
        /// <summary>
        /// Nesting depth of virtual runs, shared by both library implementations. Only the step
        /// from 0 to 1 starts a virtual run on the scope, and only the return to 0 ends it, so
        /// calls to StartVirtualRun and EndVirtualRun have to be balanced.
        /// </summary>
        private int m_VirtualRunEnableCounter;

        private VFMeasurementStatSummary m_StatSummary;
        /// <summary>
        /// Set by the implementations' RunTest for the length of a run and read by their Abort.
        /// Both sides hold a lock on the implementation object, so Abort stops the scope only while
        /// a test is actually running.
        /// </summary>
        private bool m_TestIsRunning;
        /// <summary>
        /// XML report of the most recent successful RunTest, taken from the custom results query.
        /// It is assigned only after the result checks pass, so a failed later run leaves the
        /// previous report in place.
        /// </summary>
        private string m_XmlResult;
        /// <summary>
        /// Keeps the most recent connection-setup dialog built by ShowValiFrameConnectionPrompt.
        /// </summary>
        private ConnectionSetupDialog m_ConnectionSetupDialog;
        /// <summary>
        /// Text of the last scope prompt that fell through every rule in OnUserMessage to the
        /// generic message box.
        /// </summary>
        private string m_CancelingMessage;
        /// <summary>
        /// Turned on when Connect receives an address prefixed with "NOCHECK". IsCorrectAppRunning
        /// then accepts whatever application name the scope reports.
        /// </summary>
        private bool m_NoNameCheck;
        /// <summary>
        /// Host part of the normalized VISA address, extracted in Connect. TryConnectDotNetRemoting
        /// uses it to look up the remote tester, so Connect has to run before that lookup.
        /// </summary>
        private string m_IPAddress;
        /// <summary>
        /// Version strings that CheckIfVersionIsTested compares with DriverRevision by exact text.
        /// A null list turns the check off, and the last entry is quoted in the warning as the
        /// latest tested version.
        /// </summary>
        private string[] m_TestedVersions;
        /// <summary>
        /// Set by ConnectToSwitch and cleared by DisconnectSwitch in the implementations, together
        /// with m_SwitchAddress. It records what was requested, including on offline instances.
        /// </summary>
        private bool m_ConnectedToSwitch;
        private AutoResetEvent m_UserClickedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Description passed to the latest RunTest. The physical-connection dialog shows it during
        /// a run, and RunTestRepeated passes it again on every repetition.
        /// </summary>
        private string m_AdditionalDescription = "";
        /// <summary>
        /// Value that the base GetApplicationName returns. Derived classes either assign it or
        /// override the method.
        /// </summary>
        protected string m_ApplicationName = "";
        /// <summary>
        /// When non-empty, IsCorrectAppRunning requires the remote application name to equal this
        /// text, ignoring case, instead of merely containing GetApplicationName.
        /// </summary>
        private string m_RemoteApplicationResponse = "";
        /// <summary>
        /// One settings object per scope channel, four in all, created and paired in
        /// InitializeInfiniiSimChannelSettings.
        /// </summary>
        private InfiniiSimChannelSettings[] m_InfiniiSimChannelSettings = new InfiniiSimChannelSettings[4];
        /// <summary>
        /// Empty while no switch matrix is connected; otherwise the VISA address that was passed to
        /// ConnectToSwitch.
        /// </summary>
        private string m_SwitchAddress = "";
        /// <summary>
        /// Base directory for saving and loading Tx switch calibration projects. If it is set to an
        /// empty value, both calibration methods throw InvalidOperationException before doing
        /// anything.
        /// </summary>
        private string m_TxSwitchCalPath = "C:\\TelbeRen\\ValiFrame\\Settings";

        /// <summary>
        /// Name that IsCorrectAppRunning expects the scope application to report. The scope model
        /// is passed in so that overrides can return a different application per model; the base
        /// version ignores it.
        /// </summary>
        protected virtual string GetApplicationName(string scopeModel)
        {
            return m_ApplicationName;
        }

        /// <summary>
        /// Name used to launch the application. It defaults to GetApplicationName, so only
        /// subclasses whose launch name differs from the reported name need to override it.
        /// </summary>
        protected virtual string GetApplicationStartName(string scopeModel)
        {
            return GetApplicationName(scopeModel);
        }

        /// <summary>
        /// Lets subclasses set the exact name the remote application must report. A non-empty value
        /// switches IsCorrectAppRunning from substring matching to whole-name matching.
        /// </summary>
        protected string RemoteApplicationResponse
        {
            get { return m_RemoteApplicationResponse; }
            set { m_RemoteApplicationResponse = value; }
        }

        /// <summary>
        /// Subclasses fill this with accepted scope application versions for
        /// CheckIfVersionIsTested; leaving it null turns that check off.
        /// </summary>
        protected string[] TestedVersions
        {
            get { return m_TestedVersions; }
            set { m_TestedVersions = value; }
        }

        /// <summary>
        /// Returns the live array rather than a copy, so changes made by callers are what
        /// SetupInfiniiSim and InfiniiSimSettings later use.
        /// </summary>
        public InfiniiSimChannelSettings[] InfiniiSimChannelSettings
        {
            get { return m_InfiniiSimChannelSettings; }
        }

        /// <summary>
        /// When a handler is attached, it receives every scope prompt that reaches the dispatch
        /// stage of OnUserMessage, and none of the built-in automatic answers run. The handler must
        /// therefore set Response itself.
        /// </summary>
        public event EventHandler<VFDvdMessageEventArgs> ScopeCompleteEventHandler;

        /// <summary>
        /// Raised only for prompts that no built-in rule in OnUserMessage answered and that need no
        /// data input. Without a handler, such prompts go to a message box.
        /// </summary>
        public event EventHandler<VFDvdMessageEventArgs> ScopeAdditionalEventHandler;

        /// <summary>
        /// Sets up the base VISA fields, registers this instance with the version registry and
        /// builds the four channel settings. No library implementation exists after construction;
        /// RemoteLibCompanyName or Connect provides one.
        /// </summary>
        public VFDvdFramework(bool offline, string name)
            : base(name)
        {
            m_instrumentType = InstrumentType.DvdFramework;
            ((VFParameter<bool>)m_offline).Value = offline;
            ((VFParameter<string>)m_model).Value = "DVD Framework";
            VFVersions.GetInstance().AddInstrumentVersion(this);
            // Query string used by the base instrument to read the error queue.
            ErrorQueryString = "SYST:ERR? STR";
            ((VFParameter<string>)m_company).Value = "Agilent Technologies";
            InitializeInfiniiSimChannelSettings();
        }

        /// <summary>
        /// Creates one settings object per channel index, then links each one to the channel two
        /// positions further on, modulo the count. With four channels this pairs 0 with 2 and 1
        /// with 3. Linking is a separate second pass because the partner object has to exist
        /// already.
        /// </summary>
        private void InitializeInfiniiSimChannelSettings()
        {
            int channelCount = m_InfiniiSimChannelSettings.Length;
            for (int i = 0; i < channelCount; i++)
            {
                m_InfiniiSimChannelSettings[i] = new InfiniiSimChannelSettings(this, i);
            }
            for (int i = 0; i < channelCount; i++)
            {
                m_InfiniiSimChannelSettings[i].SetLinkedChannel(m_InfiniiSimChannelSettings[(i + 2) % channelCount]);
            }
        }

        /// <summary>
        /// Reports driver version 1.1, stamped with the build time from GetBuildDateTime.
        /// </summary>
        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 1, GetBuildDateTime(), "");
        }

        /// <summary>
        /// True once the library implementation holds a remote tester handle. It reads
        /// m_CompanyDvdFramework directly, so an implementation must already have been chosen.
        /// </summary>
        public bool IsRemoteTesterAvailable
        {
            get { return m_CompanyDvdFramework.IsRemoteTesterAvailable; }
        }

        /// <summary>
        /// Chooses the remote library implementation and must be set before Connect. A connected
        /// instance rejects the change with NotSupportedException, and so does any value other than
        /// the two enum members. Each successful assignment creates a new implementation bound to
        /// this instance.
        /// </summary>
        public RemoteLibCompanyNameE RemoteLibCompanyName
        {
            set
            {
                if (Connected)
                {
                    throw new NotSupportedException("Changing remote library company name after connecting is not allowed.");
                }
                if (value == RemoteLibCompanyNameE.Keysight)
                {
                    m_CompanyDvdFramework = new VFKeysightDvdFramework(this);
                    return;
                }
                if (value == RemoteLibCompanyNameE.Agilent)
                {
                    m_CompanyDvdFramework = new VFAgilentDvdFramework(this);
                    return;
                }
                throw new NotSupportedException("Unknown remote library company name.");
            }
        }

        /// <summary>
        /// Launches the scope application by name. " Test" is appended unless the name already ends
        /// with "Test", "Test App" or "Test Application", so "Foo" becomes "Foo Test" while "Foo
        /// Test App" is kept. The fixed seven-second sleep holds the caller back while the
        /// application starts.
        /// </summary>
        private void StartApplication()
        {
            string appName = GetApplicationStartName(Model);
            if (!appName.EndsWith("Test") && !appName.EndsWith("Test App") && !appName.EndsWith("Test Application"))
            {
                appName += " Test";
            }
            SendCommand(":SYSTEM:LAUNCH \"" + appName + "\"");
            Thread.Sleep(7000);
        }

        /// <summary>
        /// Offline instances return at once without changing any state. Otherwise the address is
        /// normalized and the base VISA session is opened under the lock owned by VFAgDso, so
        /// connections that take that lock do not overlap. Only after that does the library
        /// implementation connect.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if (Offline)
            {
                return;
            }
            // A missing address fails before any field is changed.
            if (String.IsNullOrEmpty(address))
            {
                throw new VFInstrumentConnectionException("Cannot connect to transmitter application on scope because no address was set.");
            }
            // "NOCHECKmyscope" becomes "myscope" and turns off the application-name check. The
            // prefix test is case-sensitive, unlike the TCPIP test below.
            if (address.StartsWith("NOCHECK"))
            {
                address = address.Replace("NOCHECK", "");
                m_NoNameCheck = true;
            }
            // A bare host is wrapped into a VISA TCPIP resource string, so "myscope" becomes
            // "TCPIP0::myscope::inst0::INSTR". An address that already starts with TCPIP, in any
            // letter case, is kept unchanged.
            if (!address.ToUpper().StartsWith("TCPIP"))
            {
                address = "TCPIP0::" + address + "::inst0::INSTR";
            }
            Address = address;
            // Splitting on "::" with empty entries removed leaves the host at index 1; in the
            // example above that gives "myscope".
            m_IPAddress = Address.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[1];
            ((VFParameter<TimeSpan>)m_timeOut).Value = timeOut;
            // lockTaken records whether TryEnter succeeded, so the finally block releases the
            // monitor only when this thread owns it. Calling Monitor.Exit on a lock the thread
            // does not own would throw SynchronizationLockException.
            bool lockTaken = false;
            try
            {
                // Waits at most the connection timeout for the shared lock. If the lock is not
                // obtained, TimeoutException is thrown and the base connection is never attempted.
                lockTaken = Monitor.TryEnter(VFAgDso.m_ConnectLocker, timeOut);
                if (!lockTaken)
                {
                    throw new TimeoutException("Scope Application: Timeout while waiting for scope connection lock.");
                }
                base.Connect(Address, timeOut, queryIdentity, performReset);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(VFAgDso.m_ConnectLocker);
                }
            }
            // Falls back to the Agilent library when RemoteLibCompanyName was not set before
            // connecting.
            if (m_CompanyDvdFramework == null)
            {
                m_CompanyDvdFramework = new VFAgilentDvdFramework(this);
            }
            // If the library connect fails, the instrument is marked disconnected before the
            // exception is rethrown. This keeps Connected from staying true after the base VISA
            // session opened but the remote side failed.
            try
            {
                m_CompanyDvdFramework.Connect(address, timeOut, queryIdentity, performReset);
            }
            catch
            {
                m_Connected = false;
                throw;
            }
        }

        /// <summary>
        /// Registers the two callback TCP channels once per process. The block runs only while
        /// RemotingConfiguration.ApplicationName is empty and sets that name at the end, so later
        /// calls skip it. Errors are logged as Critical and not rethrown, and the caller goes on to
        /// the remote tester lookup regardless.
        /// </summary>
        private void ConfigureDotNetRemoting()
        {
            try
            {
                if (String.IsNullOrEmpty(RemotingConfiguration.ApplicationName))
                {
                    RegisterTcpChannel("ATECallbackTCP", 9946);
                    RegisterTcpChannel("AppCallbackTCP", 9945);
                    // With custom errors off, remote exceptions carry their full details instead
                    // of generic error text.
                    RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
                    RemotingConfiguration.ApplicationName = "ValiFrame";
                }
            }
            catch (Exception e)
            {
                Log(e);
                Log(VFLogSeverityTypeE.Critical, "Could not open connection to the automated test application running on the scope. Make sure you have started this application on the scope, by clicking Analyze > Automated Test App > [Your Application] " + e.Message);
            }
        }

        /// <summary>
        /// Any registered channel with the same name is unregistered first, because a second
        /// channel under a name already in use cannot be registered. The new channel uses binary
        /// formatters in both directions, listens on the given port and publishes this machine's
        /// name.
        /// </summary>
        private void RegisterTcpChannel(string channelName, int port)
        {
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
            {
                if (channel.ChannelName == channelName)
                {
                    ChannelServices.UnregisterChannel(channel);
                }
            }
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // The server-side formatter is limited to the Low type filter level of .NET remoting
            // deserialization.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
            BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
            Hashtable properties = new Hashtable();
            properties["name"] = channelName;
            properties["port"] = port;
            properties["machineName"] = Environment.MachineName;
            IChannel tcpChannel = new TcpChannel(properties, clientProvider, serverProvider);
            ChannelServices.RegisterChannel(tcpChannel, false);
        }

        /// <summary>
        /// Virtual runs are reference counted in the implementations. The sequence Start, Start,
        /// End, End sends the start commands once, on the first Start, and the end command once, on
        /// the last End.
        /// </summary>
        public void StartVirtualRun()
        {
            m_CompanyDvdFramework.StartVirtualRun();
        }

        public void EndVirtualRun()
        {
            m_CompanyDvdFramework.EndVirtualRun();
        }

        /// <summary>
        /// Virtual so subclasses can change how the remoting link is made. The default registers
        /// the callback channels and looks up the remote tester for m_IPAddress.
        /// </summary>
        protected virtual bool TryConnectDotNetRemoting()
        {
            return m_CompanyDvdFramework.TryConnectDotNetRemoting();
        }

        /// <summary>
        /// The base VISA session is closed first. The library side is torn down only when a remote
        /// tester exists, so calling this before Connect, or after a failed lookup, closes only the
        /// base session.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            if (m_CompanyDvdFramework != null && IsRemoteTesterAvailable)
            {
                m_CompanyDvdFramework.Disconnect();
            }
        }

        /// <summary>
        /// Does nothing when there is no implementation or no remote tester. Otherwise the
        /// implementation stops the scope, but only while RunTest has a test marked as running.
        /// </summary>
        public void Abort()
        {
            if (m_CompanyDvdFramework != null && IsRemoteTesterAvailable)
            {
                m_CompanyDvdFramework.Abort();
            }
        }

        /// <summary>
        /// Start, Stop and ClearAllResults forward without a null check, so an implementation must
        /// already exist. The implementation itself ignores them while no remote tester is present.
        /// </summary>
        public void Start()
        {
            m_CompanyDvdFramework.Start();
        }

        public void Stop()
        {
            m_CompanyDvdFramework.Stop();
        }

        public void ClearAllResults()
        {
            m_CompanyDvdFramework.ClearAllResults();
        }

        /// <summary>
        /// Returns false instead of failing when nothing is connected, so callers can poll it at
        /// any point.
        /// </summary>
        public bool Running
        {
            get { return m_CompanyDvdFramework != null && IsRemoteTesterAvailable && m_CompanyDvdFramework.Running(); }
        }

        /// <summary>
        /// The three SwitchMatrixGetPath members return framework types, so callers never touch
        /// either vendor library directly.
        /// </summary>
        public IVFSwitchMatrixNormalizationMode SwitchMatrixGetPathNormMode(string port1, string port2)
        {
            return m_CompanyDvdFramework.SwitchMatrixGetPathNormMode(port1, port2);
        }

        public IVFPrecisionProbeOptions SwitchMatrixGetPathPrecisionProbe(string port1, string port2)
        {
            return m_CompanyDvdFramework.SwitchMatrixGetPathPrecisionProbe(port1, port2);
        }

        public IVFInfiniiSimOptions SwitchMatrixGetPathInfiniiSim(string port1, string port2)
        {
            return m_CompanyDvdFramework.SwitchMatrixGetPathInfiniiSim(port1, port2);
        }

        /// <summary>
        /// Turns all three message-suppression flags of the remote tester on or off together; it
        /// has no effect without a remote tester.
        /// </summary>
        public void SuppressMessages(bool val)
        {
            m_CompanyDvdFramework.SuppressMessages(val);
        }

        /// <summary>
        /// Silently ignored when there is no remote tester. By contrast, GetConfig forwards
        /// unconditionally.
        /// </summary>
        public void SetConfig(string id, string val)
        {
            if (m_CompanyDvdFramework != null && IsRemoteTesterAvailable)
            {
                m_CompanyDvdFramework.SetConfig(id, val);
            }
        }

        /// <summary>
        /// Without a remote tester, the implementation returns the text "Not connected" instead of
        /// a configuration value.
        /// </summary>
        public string GetConfig(string id)
        {
            return m_CompanyDvdFramework.GetConfig(id);
        }

        /// <summary>
        /// Produces one line per configuration option in the form "Variable; value1, value2, "
        /// followed by CRLF. Returns an empty string when there is no remote tester.
        /// </summary>
        public string GetAllConfigs()
        {
            return m_CompanyDvdFramework.GetAllConfigs();
        }

        /// <summary>
        /// Returns "Unknown" when no implementation exists. With an implementation but no remote
        /// tester it returns that library's fixed fallback text, and otherwise the version reported
        /// by the scope application.
        /// </summary>
        public string GetFrameworkVersion()
        {
            if (m_CompanyDvdFramework != null)
            {
                return m_CompanyDvdFramework.GetFrameworkVersion();
            }
            return "Unknown";
        }

        public void SetDebugMode(bool val)
        {
            m_CompanyDvdFramework.SetDebugMode(val);
        }

        /// <summary>
        /// Applies the four channel settings in index order, 0 to 3.
        /// </summary>
        public void SetupInfiniiSim()
        {
            for (int i = 0; i < m_InfiniiSimChannelSettings.Length; i++)
            {
                m_InfiniiSimChannelSettings[i].Setup();
            }
        }

        /// <summary>
        /// Flattens the parameters of all four channels into one list, channel 0 first. The list is
        /// rebuilt on every read, so adding to it changes nothing.
        /// </summary>
        public IList<IVFParameter> InfiniiSimSettings
        {
            get
            {
                List<IVFParameter> settings = new List<IVFParameter>();
                for (int i = 0; i < 4; i++)
                {
                    settings.AddRange(m_InfiniiSimChannelSettings[i].GetAllSettings());
                }
                return settings;
            }
        }

        /// <summary>
        /// The implementation copies the framework options into its library's own option type
        /// before sending them for this scope channel.
        /// </summary>
        public void SetInfiniiSimSettings(int scopeChannel, VFInfiniiSimOptions settings)
        {
            m_CompanyDvdFramework.SetInfiniiSimSettings(scopeChannel, settings);
        }

        /// <summary>
        /// Runs the same test count times and adds each result to a new summary. The first failing
        /// run ends the loop and returns false, leaving the partly filled summary in result. A
        /// count of zero returns true with an empty summary. No expected IDs are passed, so each
        /// run's last result must carry the requested ID.
        /// </summary>
        public bool RunTestRepeated(int id, int count, out VFMeasurementStatSummary result)
        {
            result = new VFMeasurementStatSummary();
            for (int i = 0; i < count; i++)
            {
                IVFDvdMeasurementResult measResult;
                if (!RunTest(id, m_AdditionalDescription, out measResult, new int[0]))
                {
                    return false;
                }
                result.AddResult(id, measResult);
            }
            return true;
        }

        /// <summary>
        /// Opens a project file on the scope; ignored when there is no remote tester.
        /// </summary>
        public void LoadSetting(string filename)
        {
            m_CompanyDvdFramework.LoadSetting(filename);
        }

        /// <summary>
        /// Saves the current scope project under the given name; ignored when there is no remote
        /// tester.
        /// </summary>
        public void SaveSetting(string filename)
        {
            m_CompanyDvdFramework.SaveSetting(filename);
        }

        /// <summary>
        /// Starts a new project on the scope. The implementation reports true whether or not a
        /// remote tester was present.
        /// </summary>
        public override bool Reset()
        {
            return m_CompanyDvdFramework.Reset();
        }

        /// <summary>
        /// Like Reset, but keeps the InfiniiSim, PrecisionProbe and switch-matrix setup while
        /// discarding unsaved work and the acquisition setup. It also reports true without a remote
        /// tester.
        /// </summary>
        public bool ResetPreserveSwitch()
        {
            return m_CompanyDvdFramework.ResetPreserveSwitch();
        }

        /// <summary>
        /// Returns false with a null result when no implementation exists. Otherwise the
        /// implementation selects only this test, runs it and checks the results against id or
        /// expectedResultIds.
        /// </summary>
        public bool RunTest(int id, string additionalDescription, out IVFDvdMeasurementResult result, params int[] expectedResultIds)
        {
            if (m_CompanyDvdFramework != null)
            {
                return m_CompanyDvdFramework.RunTest(id, additionalDescription, out result, expectedResultIds);
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Writes the scope's configuration options and available tests as semicolon-separated
        /// lines to a local text file, overwriting any existing file.
        /// </summary>
        public void DumpTestIds(string filename)
        {
            m_CompanyDvdFramework.DumpTestIds(filename);
        }

        /// <summary>
        /// The implementation retries once after five seconds and returns null if both attempts
        /// fail.
        /// </summary>
        public FileStream GetRemoteFile(string filename)
        {
            return m_CompanyDvdFramework.GetRemoteFile(filename);
        }

        /// <summary>
        /// Reports "offline" when there is no remote tester, otherwise the version text of the
        /// scope application. CheckIfVersionIsTested compares against this value.
        /// </summary>
        public override string DriverRevision
        {
            get
            {
                if (m_CompanyDvdFramework != null && IsRemoteTesterAvailable)
                {
                    return m_CompanyDvdFramework.DriverRevision;
                }
                return "offline";
            }
        }

        /// <summary>
        /// Needs an implementation. Without a remote tester it returns an empty Version instead of
        /// the application version.
        /// </summary>
        public Version ScopeAppVersion
        {
            get { return m_CompanyDvdFramework.ScopeAppVersion; }
        }

        /// <summary>
        /// Mirrors GetFrameworkVersion, including its fallback texts.
        /// </summary>
        public override string InstrumentRevision
        {
            get { return GetFrameworkVersion(); }
        }

        /// <summary>
        /// Null until the first successful RunTest; after that, the XML of the latest successful
        /// run.
        /// </summary>
        public string GetResultXml()
        {
            return m_XmlResult;
        }

        /// <summary>
        /// Searches the tests the scope currently offers for this ID; needs a remote tester.
        /// </summary>
        public bool IsTestAvailable(int testID)
        {
            return m_CompanyDvdFramework.IsTestAvailable(testID);
        }

        /// <summary>
        /// Handles every prompt the scope application raises, received through the implementations'
        /// OnUserMessageInternal. The answer goes into args.Response, plus args.Data for input
        /// prompts, and the args wrappers write it through to the library's event object. Rules are
        /// tried in order and the first match wins, so reordering them changes which prompts are
        /// answered without the user.
        /// </summary>
        public virtual void OnUserMessage(object src, VFDvdMessageEventArgs args)
        {
            try
            {
                // Connection-status messages and the "If you continue" warning are processed on
                // the calling thread. Any other prompt arriving on a non-STA thread is run again
                // through VFApartmentStateControl.EnforceSTA and this call returns, because
                // WinForms dialogs need an STA thread. On that STA thread the apartment test
                // fails, so the repeated call does not hop again.
                if (!args.Message.Contains("Could not connect to device")
                    && !args.Message.Contains("Failed to connect to instrument")
                    && !args.Message.Contains("Successfully Connected to Device")
                    && !args.Message.Contains("reconnect to instruments")
                    && !args.Message.Contains("Warning: If you continue, the following actions will occur:")
                    && Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                {
                    VFApartmentStateControl.EnforceSTA(new ThreadStart(() => OnUserMessage(src, args)));
                    return;
                }
                VFCulture.UseInvariantCulture();
                // When ScopeCompleteEventHandler is attached, it takes over completely and none of
                // the rules below run.
                if (ScopeCompleteEventHandler != null)
                {
                    ScopeCompleteEventHandler(src, args);
                    return;
                }
                // Matches "All tests complete" or "all selected tests complete" anywhere in the
                // message, ignoring case, and acknowledges it with OK.
                if (Regex.IsMatch(args.Message, "all( selected)? tests complete", RegexOptions.IgnoreCase))
                {
                    args.Response = DialogResult.OK;
                    return;
                }
                // Connection-diagram prompts, identified by caption or message text, go to
                // ProcessScopeConnectionPrompt, which returns the answer to use.
                if (args.Caption.Contains("HDMI Connection Diagram Changes") || args.Message.Contains("A change in the physical connection"))
                {
                    args.Response = ProcessScopeConnectionPrompt(args);
                    return;
                }
                // The prompt asking whether to continue and delete existing results is answered
                // Yes without asking the user.
                if (args.Caption.Contains("Continue and Delete Results?"))
                {
                    args.Response = DialogResult.Yes;
                    return;
                }
                // Cancellation notices and the remote HDMI information box are both acknowledged
                // with OK.
                if (args.Message.Contains("Cancelling test"))
                {
                    args.Response = DialogResult.OK;
                    return;
                }
                if (args.Caption.Contains("[Remote]HDMI Test Information"))
                {
                    args.Response = DialogResult.OK;
                    return;
                }
                // This is the same warning text that skipped the STA hop above; it is answered OK
                // on whichever thread it arrived.
                if (args.Message.Contains("Warning: If you continue, the following actions will occur:"))
                {
                    args.Response = DialogResult.OK;
                    return;
                }
                // Input prompts open a data-entry dialog with the "[Remote]" tag removed from the
                // caption. Both the dialog result and the text the user typed go back to the
                // scope.
                if (args.DataRequired)
                {
                    VFScopeDataInputDialog dialog = new VFScopeDataInputDialog(args.Caption.Replace("[Remote]", ""), args.Message);
                    args.Response = dialog.ShowDialog();
                    args.Data = dialog.InputData;
                    return;
                }
                // Remaining prompts go to ScopeAdditionalEventHandler if one is attached.
                // Otherwise they are shown in a message box using the scope's own buttons, icon
                // and default button.
                if (ScopeAdditionalEventHandler != null)
                {
                    ScopeAdditionalEventHandler(src, args);
                    return;
                }
                m_CancelingMessage = args.Message;
                args.Response = VFMessageBox.Show(args.Message, args.Caption.Replace("[Remote]", ""), args.Buttons, args.Icon, args.DefaultButton);
            }
            catch (Exception e)
            {
                // Any exception is logged as Critical and swallowed, so the prompt keeps whatever
                // Response it had when the failure happened.
                Log(VFLogSeverityTypeE.Critical, "Exception occurred during VFDvdFramework.OnUserMessage(). Message: " + e.Message);
            }
        }

        /// <summary>
        /// A message containing "A change in the physical connection" opens the connection dialog
        /// with the current additional description and the prompt's URL, and the user's choice is
        /// returned. The SATA II setup caption is answered Retry without user input. Any other
        /// connection-diagram prompt shows the generic connection prompt and is answered OK.
        /// </summary>
        private DialogResult ProcessScopeConnectionPrompt(VFDvdMessageEventArgs args)
        {
            if (args.Message.Contains("A change in the physical connection"))
            {
                VFScopeConnectionDialog dialog = new VFScopeConnectionDialog();
                dialog.AdditionalText = m_AdditionalDescription;
                dialog.Url = args.Url;
                return dialog.ShowDialog();
            }
            if (args.Caption.Contains("SATA II Test: Change Physical Connection/Setup"))
            {
                return DialogResult.Retry;
            }
            ShowValiFrameConnectionPrompt();
            return DialogResult.OK;
        }

        /// <summary>
        /// Builds a generic connection setup and shows it through the dialog manager. Cancel logs a
        /// Critical entry and calls Abort, which stops the scope only if a test is running.
        /// </summary>
        protected void ShowValiFrameConnectionPrompt()
        {
            VFConnectionSetup setup = new VFConnectionSetup("Scope Test", "You can read the description how to connect the scope to the DUT here!", "NoImage.png");
            if (setup != null)
            {
                m_ConnectionSetupDialog = new ConnectionSetupDialog(setup, null);
                m_ConnectionSetupDialog.Text = "Connection Setup for " + Name;
                if (VFDialogManager.GetInstance().ShowDialog(m_ConnectionSetupDialog) == DialogResult.Cancel)
                {
                    Log(VFLogSeverityTypeE.Critical, "Procedure aborted by user.");
                    Abort();
                }
            }
        }

        /// <summary>
        /// Skipped when TestedVersions is null. Otherwise DriverRevision must equal one entry
        /// exactly, so "3.10" and "3.10.0" count as different versions. A mismatch produces both a
        /// warning box and a Warning log entry, each naming the last list entry as the latest
        /// tested version.
        /// </summary>
        protected virtual void CheckIfVersionIsTested()
        {
            bool isTested = false;
            if (TestedVersions == null)
            {
                return;
            }
            foreach (string version in TestedVersions)
            {
                if (DriverRevision == version)
                {
                    isTested = true;
                    break;
                }
            }
            if (!isTested)
            {
                VFMessageBox.Show("The version (" + DriverRevision + ") of " + Name + " running on the scope wasn't tested for compatibility with N5990A! You can run the application anyway, but you might experience problems! Last tested version is " + m_TestedVersions[m_TestedVersions.Length - 1],
                    "Scópe App Version Compatiblity Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Log(VFLogSeverityTypeE.Warning, "The version (" + DriverRevision + ") of " + Name + " running on the scope wasn't tested! You can run the application anyway, but you might experience problems! Last tested version is " + m_TestedVersions[m_TestedVersions.Length - 1]);
            }
        }

        /// <summary>
        /// Reflects the last ConnectToSwitch or DisconnectSwitch call, not a live query of the
        /// scope.
        /// </summary>
        public bool ConnectedToSwitch
        {
            get { return m_ConnectedToSwitch; }
        }

        public string SwitchAddress
        {
            get { return m_SwitchAddress; }
        }

        /// <summary>
        /// Requires the framework to be connected, otherwise InvalidOperationException is thrown.
        /// Offline instances only record the address.
        /// </summary>
        public void ConnectToSwitch(string address)
        {
            m_CompanyDvdFramework.ConnectToSwitch(address);
        }

        public void DisconnectSwitch()
        {
            m_CompanyDvdFramework.DisconnectSwitch();
        }

        /// <summary>
        /// Changing this affects the next calibration save or load; the default directory is set in
        /// the field initializer.
        /// </summary>
        public string TxSwitchCalPath
        {
            get { return m_TxSwitchCalPath; }
            set { m_TxSwitchCalPath = value; }
        }

        /// <summary>
        /// Prompts the user repeatedly until CheckSwitchSetup accepts the switch-matrix setup or
        /// the user cancels, then saves the scope project under TxSwitchCalPath.
        /// </summary>
        public bool RunTxSwitchConfigCal(string fileName, string instructionMessage, string[,] testPointsToDeEmbed)
        {
            return m_CompanyDvdFramework.RunTxSwitchConfigCal(fileName, instructionMessage, testPointsToDeEmbed);
        }

        /// <summary>
        /// Opens a saved calibration project and throws if it fails the de-embedding check.
        /// </summary>
        public void LoadTxSwitchConfig(string fileName, string[,] testPointsToDeEmbed)
        {
            m_CompanyDvdFramework.LoadTxSwitchConfig(fileName, testPointsToDeEmbed);
        }

        /// <summary>
        /// Selects which vendor remote library the RemoteLibCompanyName setter binds to.
        /// </summary>
        public enum RemoteLibCompanyNameE
        {
            Agilent,
            Keysight
        }

        public sealed partial class VFKeysightDvdFramework : IVFDvdFramework
        {
            /// <summary>
            /// Implementation over the Keysight remote library. Every member works through
            /// m_RemoteTester and writes shared state back into the owning VFDvdFramework. The
            /// counter is incremented before the attempt, so a failed first start still counts and
            /// its matching EndVirtualRun still balances it. Only when the counter reaches 1 are
            /// the enable and starting commands sent; any failure is logged as a Warning.
            /// </summary>
            public void StartVirtualRun()
            {
                m_DvdFramework.m_VirtualRunEnableCounter++;
                try
                {
                    if (m_DvdFramework.m_VirtualRunEnableCounter == 1)
                    {
                        m_RemoteTester.ExecuteArsl("VirtualRunEnabled True");
                        m_RemoteTester.ExecuteArsl("VirtualRunStarting");
                    }
                }
                catch (Exception)
                {
                    m_DvdFramework.Log(VFLogSeverityTypeE.Warning, "No Virtual Runs Available.");
                }
            }
            /// <summary>
            /// Decrements first and sends the end command only when the counter reaches 0. Every
            /// exception is swallowed, including one caused by a missing remote tester, so this
            /// method does not throw.
            /// </summary>
            public void EndVirtualRun()
            {
                m_DvdFramework.m_VirtualRunEnableCounter--;
                try
                {
                    if (m_DvdFramework.m_VirtualRunEnableCounter == 0)
                    {
                        m_RemoteTester.ExecuteArsl("VirtualRunEnded");
                    }
                }
                catch (Exception)
                { }
            }

            /// <summary>
            /// The remoting channels are set up before the tester lookup so that callbacks from the
            /// scope have somewhere to arrive. The host comes from m_IPAddress as extracted in
            /// Connect. Any exception from the lookup or from setting the prompt action returns
            /// false instead of propagating.
            /// </summary>
            public bool TryConnectDotNetRemoting()
            {
                m_DvdFramework.ConfigureDotNetRemoting();
                try
                {
                    m_RemoteTester = Keysight.DigitalTestApps.Framework.Remote.RemoteAteUtilities.GetRemoteAte(m_DvdFramework.m_IPAddress);
                    m_RemoteTester.ConnectionPromptAction = Keysight.DigitalTestApps.Framework.Remote.CustomPromptAction.PromptManually;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Online only: unhooks both message events from OnUserMessageInternal, stops
            /// redirecting messages to this client, then disposes and clears the sink. A second
            /// call therefore finds no sink and does nothing.
            /// </summary>
            public void Disconnect()
            {
                if (!m_DvdFramework.Offline && m_EventSink != null)
                {
                    m_EventSink.SimpleMessageEvent -= OnUserMessageInternal;
                    m_EventSink.DataInputMessageEvent -= OnUserMessageInternal;
                    m_EventSink.RedirectMessagesToClient = false;
                    m_EventSink.Dispose();
                    m_EventSink = null;
                }
            }

            /// <summary>
            /// Locks on this implementation object, the same lock RunTest holds while setting and
            /// clearing m_TestIsRunning, so the flag check and Stop see a consistent state.
            /// </summary>
            public void Abort()
            {
                lock (this)
                {
                    if (m_RemoteTester != null && m_DvdFramework.m_TestIsRunning)
                    {
                        m_RemoteTester.Stop();
                    }
                }
            }

            /// <summary>
            /// All three suppression flags always change together; nothing happens without a remote
            /// tester.
            /// </summary>
            public void SuppressMessages(bool val)
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.SuppressMessages = val;
                    m_RemoteTester.SuppressSimpleMessages = val;
                    m_RemoteTester.SuppressDataInputMessages = val;
                }
            }

            public void SetConfig(string id, string val)
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.SetConfig(id, val);
                }
            }

            /// <summary>
            /// Returns "Not connected" instead of a value when there is no remote tester.
            /// </summary>
            public string GetConfig(string id)
            {
                if (m_RemoteTester == null)
                {
                    return "Not connected";
                }
                return m_RemoteTester.GetConfig(id);
            }

            /// <summary>
            /// Reads the options through the generic GetAllOptions("ConfigsInfo") query, cast to
            /// ConfigInfo[]. Each config becomes "Variable; v1, v2, " plus CRLF; for example, a
            /// config X with values a and b gives "X; a, b, \r\n".
            /// </summary>
            public string GetAllConfigs()
            {
                if (m_RemoteTester == null)
                {
                    return "";
                }
                Keysight.DigitalTestApps.Framework.Remote.ConfigInfo[] infos = (Keysight.DigitalTestApps.Framework.Remote.ConfigInfo[])m_RemoteTester.GetAllOptions("ConfigsInfo");
                StringBuilder sb = new StringBuilder();
                foreach (Keysight.DigitalTestApps.Framework.Remote.ConfigInfo info in infos)
                {
                    sb.Append(info.Variable + "; ");
                    foreach (string val in info.Values)
                    {
                        sb.Append(val + ", ");
                    }
                    sb.Append("\r\n");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Falls back to the fixed text "3.10" when there is no remote tester.
            /// </summary>
            public string GetFrameworkVersion()
            {
                if (m_RemoteTester == null)
                {
                    return "3.10";
                }
                return m_RemoteTester.ApplicationVersion.ToString();
            }

            /// <summary>
            /// Failures to change debug mode are logged instead of thrown.
            /// </summary>
            public void SetDebugMode(bool val)
            {
                if (m_RemoteTester != null)
                {
                    try
                    {
                        m_RemoteTester.DebugMode = val;
                    }
                    catch (Exception e)
                    {
                        m_DvdFramework.Log(e);
                    }
                }
            }

            /// <summary>
            /// Needs a remote tester. CopyTo fills a new library option object from the framework
            /// settings before it is sent for the channel.
            /// </summary>
            public void SetInfiniiSimSettings(int scopeChannel, VFInfiniiSimOptions settings)
            {
                Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions keybOptions;
                settings.CopyTo(out keybOptions);
                m_RemoteTester.SetInfiniiSimSettings(scopeChannel, keybOptions);
            }

            /// <summary>
            /// Does nothing without a remote tester; otherwise opens the project file on the scope.
            /// </summary>
            public void LoadSetting(string filename)
            {
                if (m_RemoteTester == null)
                {
                    return;
                }
                m_RemoteTester.OpenProject(filename);
            }

            /// <summary>
            /// Does nothing without a remote tester; otherwise saves the project on the scope.
            /// </summary>
            public void SaveSetting(string filename)
            {
                if (m_RemoteTester == null)
                {
                    return;
                }
                m_RemoteTester.SaveProject(filename);
            }

            /// <summary>
            /// Always returns true, whether or not a new project was created.
            /// </summary>
            public bool Reset()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.NewProject(true);
                }
                return true;
            }

            /// <summary>
            /// Run and Stop are sent only when a remote tester exists; otherwise the calls are
            /// ignored.
            /// </summary>
            public void Start()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.Run();
                }
            }

            public void Stop()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.Stop();
                }
            }

            /// <summary>
            /// Ignored without a remote tester.
            /// </summary>
            public void ClearAllResults()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.ClearAllResults();
                }
            }

            /// <summary>
            /// False whenever no remote tester exists; otherwise the remote Running state.
            /// </summary>
            public bool Running()
            {
                return m_RemoteTester != null && m_RemoteTester.Running;
            }

            /// <summary>
            /// Maps the library's normalization modes onto the framework enum; any value outside
            /// the three known modes maps to None. Needs a remote tester.
            /// </summary>
            public IVFSwitchMatrixNormalizationMode SwitchMatrixGetPathNormMode(string port1, string port2)
            {
                Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode mode = m_RemoteTester.SwitchMatrixGetPathNormMode(port1, port2);
                switch (mode)
                {
                    case Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode.InfiniiSim:
                        return IVFSwitchMatrixNormalizationMode.InfiniiSim;
                    case Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode.None:
                        return IVFSwitchMatrixNormalizationMode.None;
                    case Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode.PrecisionProbe:
                        return IVFSwitchMatrixNormalizationMode.PrecisionProbe;
                    default:
                        return IVFSwitchMatrixNormalizationMode.None;
                }
            }

            /// <summary>
            /// Wraps the library object without copying it, so writes through the wrapper change
            /// that object.
            /// </summary>
            public IVFPrecisionProbeOptions SwitchMatrixGetPathPrecisionProbe(string port1, string port2)
            {
                Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions probeInfo = m_RemoteTester.SwitchMatrixGetPathPrecisionProbe(port1, port2);
                VFDvdKeysightPrecisionProbeOptions info = new VFDvdKeysightPrecisionProbeOptions(probeInfo);
                return info;
            }


            /// <summary>
            /// Same wrapping as for PrecisionProbe, but for the path's InfiniiSim options.
            /// </summary>
            public IVFInfiniiSimOptions SwitchMatrixGetPathInfiniiSim(string port1, string port2)
            {
                Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions infiniiSimInfo = m_RemoteTester.SwitchMatrixGetPathInfiniiSim(port1, port2);
                VFDvdKeysightInfiniiSimOptions info = new VFDvdKeysightInfiniiSimOptions(infiniiSimInfo);
                return info;
            }

            /// <summary>
            /// Creates a new project, discarding unsaved work and the acquisition setup but keeping
            /// the InfiniiSim, PrecisionProbe and switch-matrix configuration. Returns true whether
            /// or not a remote tester exists.
            /// </summary>
            public bool ResetPreserveSwitch()
            {
                if (m_RemoteTester != null)
                {
                    Keysight.DigitalTestApps.Framework.Remote.NewProjectOptions options = new Keysight.DigitalTestApps.Framework.Remote.NewProjectOptions();
                    options.DiscardUnsaved = true;
                    options.PreserveAcqSetup = false;
                    options.PreserveInfiniiSim = true;
                    options.PreservePrecisionProbe = true;
                    options.PreserveSwitchMatrix = true;

                    m_RemoteTester.NewProjectCustom(options);
                }
                return true;
            }

            /// <summary>
            /// Selects only the requested test, runs it, reads the extreme results and checks their
            /// test IDs. If the checks pass, it stores the XML report on the owner. Returns false
            /// with a null result when there is no tester, when results are empty, when an ID check
            /// fails, or on cancellation or remote errors.
            /// </summary>
            public bool RunTest(int id, string additionalDescription, out IVFDvdMeasurementResult result, params int[] expectedResultIds)
            {
                try
                {
                    if (m_RemoteTester != null)
                    {
                        // Marking the run under the same lock as Abort means Abort stops the scope
                        // only within this window.
                        lock (this)
                        {
                            m_DvdFramework.m_TestIsRunning = true;
                        }

                        // Exactly one test is selected, and the same selection is reused later as
                        // the TestIds filter for the XML query.
                        m_RemoteTester.SelectedTests = new int[1] { id };
                        // Stored before the run so that physical-connection prompts raised during
                        // the run can display it.
                        m_DvdFramework.m_AdditionalDescription = additionalDescription;
                        // Keysight only: store mode "Worst" is set before every run, whereas the
                        // Agilent variant leaves the store mode untouched.
                        m_RemoteTester.StoreMode = "Worst";
                        m_RemoteTester.Run();
                        // Missing results or an empty extreme-results array count as failure, with
                        // a null result.
                        Keysight.DigitalTestApps.Framework.Remote.ResultContainer results = m_RemoteTester.GetResults();
                        if (results == null || results.ExtremeResults == null || results.ExtremeResults.Length == 0)
                        {
                            result = null;
                            return false;
                        }
                        else
                        {
                            // With no expected IDs, the last extreme result must carry the
                            // requested ID. For example, running test 12 and getting a last result
                            // with TestId 13 logs an Internal message and fails.
                            if (expectedResultIds == null || expectedResultIds.Length == 0)
                            {
                                result = new VFDvdKeysightMeasurementResult(results.ExtremeResults[results.ExtremeResults.Length - 1]);

                                if (result.TestId != id)
                                {
                                    m_DvdFramework.Log(VFLogSeverityTypeE.Internal, "Ran test with id " + id + " but returned id is " + result.TestId);
                                    result = null;
                                    return false;
                                }
                            }
                            else
                            {
                                // With expected IDs, every extreme result must carry one of them.
                                // For expected {12, 13}, results 12 and 13 pass and the last one
                                // (13) is returned, while results 12 and 14 fail at 14. The inner
                                // loop keeps scanning after a match, which does not change the
                                // outcome.
                                foreach (var measResult in results.ExtremeResults)
                                {
                                    bool found = false;

                                    foreach (int id1 in expectedResultIds)
                                    {
                                        if (measResult.TestId == id1)
                                        {
                                            found = true;
                                        }
                                    }

                                    if (!found)
                                    {
                                        m_DvdFramework.Log(VFLogSeverityTypeE.Internal, "No worst-case result found");
                                        result = null;
                                        return false;
                                    }
                                }
                                result = new VFDvdKeysightMeasurementResult(results.ExtremeResults[results.ExtremeResults.Length - 1]);
                            }

                            // A second query for the selected tests, with XML included, provides
                            // m_XmlResult. It runs only after the ID checks have passed.
                            Keysight.DigitalTestApps.Framework.Remote.ResultOptions options = new Keysight.DigitalTestApps.Framework.Remote.ResultOptions();
                            options.IncludeXmlData = true;
                            options.TestIds = m_RemoteTester.SelectedTests;
                            results = m_RemoteTester.GetResultsCustom(options);
                            m_DvdFramework.m_XmlResult = results.XmlResults;
                        }
                    }
                    else
                    {
                        result = null;
                        return false;
                    }
                }
                catch (Keysight.DigitalTestApps.Framework.Remote.Exceptions.TestCancelledException e)
                {
                    // Cancellation and remote connection failures are logged as Critical and
                    // returned as false. Exceptions of any other type propagate to the caller.
                    m_DvdFramework.Log(VFLogSeverityTypeE.Critical, "Exception from Scope: " + e.Message);
                    result = null;
                    return false;
                }
                catch (Keysight.DigitalTestApps.Framework.Remote.Exceptions.RemoteException ex)
                {
                    m_DvdFramework.Log(VFLogSeverityTypeE.Critical, "Connection Exception from Scope: " + ex.Message);
                    result = null;
                    return false;
                }
                finally
                {
                    // The running flag is cleared under the lock on every exit path, including the
                    // early returns and propagating exceptions.
                    lock (this)
                    {
                        m_DvdFramework.m_TestIsRunning = false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Configs come from GetAllOptions("ConfigsInfo") and tests from
            /// GetCurrentOptions("TestsInfo"). A "Configs:" header is followed by
            /// "Variable;Label;firstValue;Description" lines, then a "TestIds:" header with
            /// "ID;Name;Description" lines. Only the first value of each config is written, so each
            /// config needs at least one value.
            /// </summary>
            public void DumpTestIds(string filename)
            {
                StreamWriter writer = File.CreateText(filename);
                Keysight.DigitalTestApps.Framework.Remote.ConfigInfo[] configs = (Keysight.DigitalTestApps.Framework.Remote.ConfigInfo[])m_RemoteTester.GetAllOptions("ConfigsInfo");
                writer.WriteLine("Configs:");
                int i;
                for (i = 0; i < configs.Length; i++)
                {
                    writer.WriteLine(configs[i].Variable + ";" + configs[i].Label + ";" + configs[i].Values[0] + ";" + configs[i].Description);
                }
                Keysight.DigitalTestApps.Framework.Remote.TestInfo[] testIds = (Keysight.DigitalTestApps.Framework.Remote.TestInfo[])m_RemoteTester.GetCurrentOptions("TestsInfo");
                writer.WriteLine("TestIds:");
                for (i = 0; i < testIds.Length; i++)
                {
                    writer.WriteLine(testIds[i].ID.ToString() + ";" + testIds[i].Name + ";" + testIds[i].Description);
                }
                writer.Close();
            }

            /// <summary>
            /// A failed first fetch is retried once after five seconds without any logging. Only
            /// the second failure is logged, through VFLog2, and then null is returned.
            /// </summary>
            public FileStream GetRemoteFile(string filename)
            {
                try
                {
                    return m_RemoteTester.GetRemoteFile(filename);
                }
                catch (Exception)
                {
                    try
                    {
                        Thread.Sleep(5000);
                        return m_RemoteTester.GetRemoteFile(filename);
                    }
                    catch (Exception e)
                    {
                        VFLog2.Instance.Log(e);
                    }
                }
                return null;
            }

            /// <summary>
            /// Reads the tester without a null check; the outer DriverRevision calls it only after
            /// IsRemoteTesterAvailable.
            /// </summary>
            public string DriverRevision
            {
                get { return m_RemoteTester.ApplicationVersion.ToString(); }
            }

            /// <summary>
            /// Returns an empty Version (0.0) when there is no remote tester.
            /// </summary>
            public Version ScopeAppVersion
            {
                get
                {
                    if (m_RemoteTester != null)
                    {
                        return m_RemoteTester.ApplicationVersion;
                    }
                    else
                    {
                        return new Version();
                    }
                }
            }

            /// <summary>
            /// Linear scan of the TestsInfo list the scope currently offers; needs a remote tester.
            /// </summary>
            public bool IsTestAvailable(int testID)
            {
                Keysight.DigitalTestApps.Framework.Remote.TestInfo[] availableTests = (Keysight.DigitalTestApps.Framework.Remote.TestInfo[])m_RemoteTester.GetCurrentOptions("TestsInfo");
                foreach (Keysight.DigitalTestApps.Framework.Remote.TestInfo test in availableTests)
                {
                    if (test.ID == testID)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Bridges library message events to the owner's dispatcher. The wrapper lets Response
            /// and Data set there write through to the library's event object.
            /// </summary>
            private void OnUserMessageInternal(object src, Keysight.DigitalTestApps.Framework.Remote.MessageEventArgs args)
            {
                m_DvdFramework.OnUserMessage(src, new VFKeysightDvdMessageEventArgs(args));
            }

            /// <summary>
            /// Handle to the remote test application. It is null until TryConnectDotNetRemoting
            /// succeeds, and most members treat null as not connected.
            /// </summary>
            private Keysight.DigitalTestApps.Framework.Remote.IRemoteAte m_RemoteTester;
            /// <summary>
            /// Event sink whose message events feed OnUserMessageInternal; Disconnect unhooks and
            /// disposes it.
            /// </summary>
            private Keysight.DigitalTestApps.Framework.Remote.Advanced.AteEventSink m_EventSink;
            /// <summary>
            /// The owning framework, whose private fields this nested class reads and writes
            /// directly.
            /// </summary>
            private VFDvdFramework m_DvdFramework;

            /// <summary>
            /// With a NOCHECK address, any application is accepted. With no configured response,
            /// the reported name must contain GetApplicationName(Model), ignoring case; "Foo Test
            /// App" passes for "foo test". With a configured response, the whole name must equal
            /// it, ignoring case.
            /// </summary>
            private bool IsCorrectAppRunning()
            {
                if (m_DvdFramework.m_NoNameCheck)
                {
                    return true;
                }
                string appName = m_RemoteTester.ApplicationName;
                if (m_DvdFramework.m_RemoteApplicationResponse == "")
                {
                    return appName.ToLower().Contains(m_DvdFramework.GetApplicationName(m_DvdFramework.Model).ToLower());
                }
                else
                {
                    return appName.ToLower().Equals(m_DvdFramework.RemoteApplicationResponse.ToLower());

                }
            }

            /// <summary>
            /// The owner's IsRemoteTesterAvailable, and through it several guards in the outer
            /// class, rest on this.
            /// </summary>
            public bool IsRemoteTesterAvailable
            {
                get { return m_RemoteTester != null; }
            }

            /// <summary>
            /// Throws InvalidOperationException unless the framework is connected. Online,
            /// ConvertVisaAddressToSicl converts the address, the matrix is switched on, its model
            /// is selected in auto mode, and it is connected with index 1. The framework state is
            /// updated both online and offline, so offline runs still report a connected switch.
            /// </summary>
            public void ConnectToSwitch(string address)
            {
                if (!m_DvdFramework.Connected)
                {
                    throw new InvalidOperationException("Cannot connect switch matrix while DVD framework is not connected");
                }

                if (!m_DvdFramework.Offline)
                {
                    string scpiAddress;
                    ConvertVisaAddressToSicl(address, out scpiAddress);
                    m_RemoteTester.SwitchMatrixOn = true;
                    m_RemoteTester.SwitchMatrixSelectModeAuto("TelbeRen BIT2100");
                    m_RemoteTester.SwitchMatrixConnectToInstrument(1, scpiAddress);
                }

                m_DvdFramework.m_ConnectedToSwitch = true;
                m_DvdFramework.m_SwitchAddress = address;
            }

            /// <summary>
            /// Mirrors ConnectToSwitch: the same connected requirement, the matrix is switched off
            /// only when online, and the stored state is cleared in either case.
            /// </summary>
            public void DisconnectSwitch()
            {
                if (!m_DvdFramework.Connected)
                {
                    throw new InvalidOperationException("Cannot disconnect switch matrix while DVD framework is not connected");
                }

                if (!m_DvdFramework.Offline)
                {
                    m_RemoteTester.SwitchMatrixOn = false;
                }

                m_DvdFramework.m_ConnectedToSwitch = false;
                m_DvdFramework.m_SwitchAddress = "";
            }

            /// <summary>
            /// An empty calibration directory throws InvalidOperationException before any other
            /// check. Offline returns true without prompting. Otherwise the user is prompted until
            /// CheckSwitchSetup passes or they decline, and the scope project is saved only after a
            /// passing check.
            /// </summary>
            public bool RunTxSwitchConfigCal(string fileName, string instructionMessage, string[,] testPointsToDeEmbed)
            {
                if (String.IsNullOrEmpty(m_DvdFramework.m_TxSwitchCalPath))
                {
                    throw new InvalidOperationException("No cal data directory defined");
                }

                if (m_DvdFramework.Offline)
                {
                    return true;
                }

                // Error text from the previous failed check; it is empty on the first pass.
                string errorMessage = "";
                while (true)
                {
                    string messageText = "";
                    // Any error from the previous pass comes first, then the instructions. Custom
                    // instruction text replaces the default wording entirely. The default mentions
                    // de-embedding only when at least one path row is given.
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        messageText = messageText + "ERROR: " + errorMessage + Environment.NewLine + Environment.NewLine;
                    }
                    if (!String.IsNullOrEmpty(instructionMessage))
                    {
                        messageText = messageText + instructionMessage;
                    }
                    else
                    {
                        messageText = messageText + "Please configure the switch matrix in the oscilloscope application";
                        if (testPointsToDeEmbed != null && testPointsToDeEmbed.GetLength(0) > 0)
                        {
                            messageText = messageText + ", with de-embedding on all available paths";
                        }
                        messageText = messageText + "; do not modify any other settings.";
                    }
                    messageText = messageText + Environment.NewLine + Environment.NewLine + "When you're done, click OK.";

                    DialogResult choice = VFMessageBox.Show(messageText, "Tx Switch Calibration",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    // Any answer other than OK, such as Cancel or closing the box, returns false
                    // without saving.
                    if (choice != DialogResult.OK)
                    {
                        return false;
                    }

                    bool switchingIsConfigured, deEmbeddingOk;
                    // The setup is checked again after every OK. testPointsToDeEmbed must be
                    // non-null here or CheckSwitchSetup throws ArgumentException. A failed check
                    // loops back and shows its error above the instructions.
                    CheckSwitchSetup(testPointsToDeEmbed, out switchingIsConfigured, out deEmbeddingOk, out errorMessage);
                    if (switchingIsConfigured && deEmbeddingOk)
                    {
                        break;
                    }
                }

                // store settings
                Keysight.DigitalTestApps.Framework.Remote.SaveProjectOptions opt = new Keysight.DigitalTestApps.Framework.Remote.SaveProjectOptions();
                // The project is saved under the calibration directory with fileName as its name,
                // replacing any existing project of that name.
                opt.BaseDirectory = m_DvdFramework.m_TxSwitchCalPath;
                opt.Name = fileName;
                opt.OverwriteExisting = true;
                m_RemoteTester.SaveProjectCustom(opt);

                // The logged path is TxSwitchCalPath\fileName\fileName.proj; for example, D:\Cal
                // with "tx1" gives D:\Cal\tx1\tx1.proj. LoadTxSwitchConfig builds the same path.
                string fullPath = Path.Combine(Path.Combine(m_DvdFramework.m_TxSwitchCalPath, fileName), fileName + ".proj");
                m_DvdFramework.Log(VFLogSeverityTypeE.Info, "Saved oscilloscope application project to \"" + fullPath + "\"");
                return true;
            }

            /// <summary>
            /// An empty calibration directory throws InvalidOperationException, and offline returns
            /// at once. Otherwise the project at TxSwitchCalPath\fileName\fileName.proj is opened,
            /// discarding unsaved changes and ignoring its saved test selection, and is then
            /// checked.
            /// </summary>
            public void LoadTxSwitchConfig(string fileName, string[,] testPointsToDeEmbed)
            {
                if (String.IsNullOrEmpty(m_DvdFramework.m_TxSwitchCalPath))
                {
                    throw new InvalidOperationException("No cal data directory defined");
                }

                if (m_DvdFramework.Offline)
                {
                    return;
                }

                string fullPath = Path.Combine(Path.Combine(m_DvdFramework.m_TxSwitchCalPath, fileName), fileName + ".proj");
                // Any failure while opening is rethrown as an Exception that names the full path
                // and carries the original as its inner exception.
                try
                {
                    m_DvdFramework.Log(VFLogSeverityTypeE.Internal, "Loading oscilloscope application project from \"" + fullPath + "\"");
                    Keysight.DigitalTestApps.Framework.Remote.OpenProjectOptions openOptions = new Keysight.DigitalTestApps.Framework.Remote.OpenProjectOptions();
                    openOptions.FullPath = fullPath;
                    openOptions.DiscardUnsaved = true;
                    openOptions.UseSavedTestSelection = false;
                    m_RemoteTester.OpenProjectCustom(openOptions);
                }
                catch (Exception e)
                {
                    throw new Exception("Could not load oscilloscope application project file \"" + fullPath + "\"", e);
                }

                bool switchingIsConfigured, deEmbeddingOk;
                string errorMessage;
                // A project that opens but fails the check throws, using CheckSwitchSetup's
                // description as the message.
                CheckSwitchSetup(testPointsToDeEmbed, out switchingIsConfigured, out deEmbeddingOk, out errorMessage);

                if (!switchingIsConfigured || !deEmbeddingOk)
                {
                    throw new Exception("Loaded oscilloscope application project is not valid: " + errorMessage);
                }
            }

            /// <summary>
            /// testPointsToDeEmbed must be non-null and, if it has rows, at least two columns for
            /// the from and to ports. new string[0, 0] passes with no paths checked, while new
            /// string[2, 1] throws ArgumentException.
            /// </summary>
            private void CheckSwitchSetup(string[,] testPointsToDeEmbed, out bool switchIsConfigured, out bool deEmbeddingOk, out string errorDescription)
            {
                if (testPointsToDeEmbed == null || (testPointsToDeEmbed.GetLength(0) > 0 && testPointsToDeEmbed.GetLength(1) < 2))
                {
                    throw new ArgumentException();
                }

                // Both flags start true. A switched-off matrix clears switchIsConfigured and skips
                // the path checks, leaving deEmbeddingOk true.
                switchIsConfigured = true;
                deEmbeddingOk = true;
                errorDescription = "";

                if (!m_RemoteTester.SwitchMatrixOn)
                {
                    errorDescription = "Switch is not enabled";
                    switchIsConfigured = false;
                }

                if (switchIsConfigured)
                {
                    // Each row names one path. The first path without working de-embedding ends
                    // the check, with a message naming it as "A to B".
                    for (int pathIndex = 0; pathIndex < testPointsToDeEmbed.GetLength(0); pathIndex++)
                    {
                        string path = testPointsToDeEmbed[pathIndex, 0] + " to " + testPointsToDeEmbed[pathIndex, 1];

                        // check path-specific de-embedding setup
                        Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode mode =
                            m_RemoteTester.SwitchMatrixGetPathNormMode(testPointsToDeEmbed[pathIndex, 0], testPointsToDeEmbed[pathIndex, 1]);
                        // An InfiniiSim path passes only if options are returned, the state is not
                        // Off and StateValid is true.
                        if (mode == Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode.InfiniiSim)
                        {
                            Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions infiniiSimInfo =
                                m_RemoteTester.SwitchMatrixGetPathInfiniiSim(testPointsToDeEmbed[pathIndex, 0], testPointsToDeEmbed[pathIndex, 1]);

                            if (infiniiSimInfo == null || (infiniiSimInfo.State == Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.Off) || !infiniiSimInfo.StateValid)
                            {
                                errorDescription = "Not all available switch paths are de-embedded (InfiniiSim on path " + path + " is turned off)";
                                deEmbeddingOk = false;
                                return;
                            }
                        }
                        else if (mode == Keysight.DigitalTestApps.Framework.Remote.SwitchMatrixNormalizationMode.PrecisionProbe)
                        {
                            // A PrecisionProbe or cable path passes only if options are returned
                            // and both On and OnValid are true.
                            Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions probeInfo =
                                m_RemoteTester.SwitchMatrixGetPathPrecisionProbe(testPointsToDeEmbed[pathIndex, 0], testPointsToDeEmbed[pathIndex, 1]);

                            if (probeInfo == null || (!probeInfo.On) || !probeInfo.OnValid)
                            {
                                errorDescription = "Not all available switch paths are de-embedded (PrecisionProbe/Cable on path " + path + " is turned off)";
                                deEmbeddingOk = false;
                                return;
                            }
                        }
                        else
                        {
                            // Any other mode, including None, fails the path.
                            errorDescription = "Not all available switch paths are de-embedded (no de-embedding on path " + path + ")";
                            deEmbeddingOk = false;
                            return;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Adapter that presents the Keysight message event args as VFDvdMessageEventArgs. Every
        /// property reads and writes the wrapped object, so answers set in OnUserMessage reach the
        /// library event.
        /// </summary>
        public class VFKeysightDvdMessageEventArgs : VFDvdMessageEventArgs
        {
            private Keysight.DigitalTestApps.Framework.Remote.MessageEventArgs m_EventArgs;

            /// <summary>
            /// Keeps a reference to the library's args rather than a copy, which is what makes
            /// write-through work.
            /// </summary>
            public VFKeysightDvdMessageEventArgs(Keysight.DigitalTestApps.Framework.Remote.MessageEventArgs eventArgs)
            {
                m_EventArgs = eventArgs;
            }

            public override string Message
            {
                get { return m_EventArgs.Message; }
                set { m_EventArgs.Message = value; }
            }

            /// <summary>
            /// The Response written here is the answer the scope application receives.
            /// </summary>
            public override DialogResult Response
            {
                get { return m_EventArgs.Response; }
                set { m_EventArgs.Response = value; }
            }

            public override string Caption
            {
                get { return m_EventArgs.Caption; }
                set { m_EventArgs.Caption = value; }
            }

            public override bool DataRequired
            {
                get { return m_EventArgs.DataRequired; }
                set { m_EventArgs.DataRequired = value; }
            }

            /// <summary>
            /// Carries the text typed into VFScopeDataInputDialog back to the scope for data-input
            /// prompts.
            /// </summary>
            public override string Data
            {
                get { return m_EventArgs.Data; }
                set { m_EventArgs.Data = value; }
            }

            public override MessageBoxButtons Buttons
            {
                get { return m_EventArgs.Buttons; }
                set { m_EventArgs.Buttons = value; }
            }

            public override MessageBoxDefaultButton DefaultButton
            {
                get { return m_EventArgs.DefaultButton; }
                set { m_EventArgs.DefaultButton = value; }
            }

            public override MessageBoxIcon Icon
            {
                get { return m_EventArgs.Icon; }
                set { m_EventArgs.Icon = value; }
            }

            /// <summary>
            /// URL that ProcessScopeConnectionPrompt passes to VFScopeConnectionDialog.
            /// </summary>
            public override string Url
            {
                get { return m_EventArgs.Url; }
                set { m_EventArgs.Url = value; }
            }
        }

        /// <summary>
        /// Read-only adapter over one Keysight measurement result; every scalar property reads
        /// straight from the wrapped object.
        /// </summary>
        public class VFDvdKeysightMeasurementResult : IVFDvdMeasurementResult
        {
            private Keysight.DigitalTestApps.Framework.Remote.MeasurementResult m_Result;

            public VFDvdKeysightMeasurementResult(Keysight.DigitalTestApps.Framework.Remote.MeasurementResult result)
            {
                m_Result = result;
            }

            #region IVFDvdMeasurementResult Members

            public string ActualText
            {
                get { return m_Result.ActualText; }
            }

            public double ActualValue
            {
                get { return m_Result.ActualValue; }
            }

            public string[] ImageFiles
            {
                get { return m_Result.ImageFiles; }
            }

            /// <summary>
            /// RunTest compares this ID with the requested or expected IDs to decide whether the
            /// run succeeded.
            /// </summary>
            public int TestId
            {
                get { return m_Result.TestId; }
            }

            public string ParameterName
            {
                get { return m_Result.ParameterName; }
            }

            public bool Passed
            {
                get { return m_Result.Passed; }
            }

            public string Units
            {
                get { return m_Result.Units; }
            }

            /// <summary>
            /// Builds a new wrapper array on every read. It returns null when there is no result or
            /// no extra data, and an empty array when the library array is empty.
            /// </summary>
            public IVFDvdExtraDataPoint[] ExtraData
            {
                get
                {
                    if (m_Result == null || m_Result.ExtraData == null)
                    {
                        return null;
                    }
                    IVFDvdExtraDataPoint[] extraData = new IVFDvdExtraDataPoint[m_Result.ExtraData.Length];
                    for (int i = 0; i < m_Result.ExtraData.Length; i++)
                    {
                        extraData[i] = new VFKeysightExtraDataPoint(m_Result.ExtraData[i]);
                    }
                    return extraData;
                }
            }

            #endregion

            /// <summary>
            /// Read-only view of one extra data point attached to a result.
            /// </summary>
            public class VFKeysightExtraDataPoint : IVFDvdExtraDataPoint
            {
                private Keysight.DigitalTestApps.Framework.Remote.ExtraDataPoint m_ExtraDataPoint;

                public VFKeysightExtraDataPoint(Keysight.DigitalTestApps.Framework.Remote.ExtraDataPoint extraDataPoint)
                {
                    m_ExtraDataPoint = extraDataPoint;
                }

                #region IVFDvdExtraDataPoint Members

                public string ActualText
                {
                    get { return m_ExtraDataPoint.ActualText; }
                }

                public double ActualValue
                {
                    get { return m_ExtraDataPoint.ActualValue; }
                }

                public string Name
                {
                    get { return m_ExtraDataPoint.Name; }
                }

                public string Units
                {
                    get { return m_ExtraDataPoint.Units; }
                }
                #endregion
            }
        }

        /// <summary>
        /// Adapter that lets framework code read and change Keysight PrecisionProbe options;
        /// setters write directly into the wrapped library object.
        /// </summary>
        public class VFDvdKeysightPrecisionProbeOptions : IVFPrecisionProbeOptions
        {
            private Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions m_PrecisionProbeOptions;

            public VFDvdKeysightPrecisionProbeOptions(Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions probeOptions)
            {
                m_PrecisionProbeOptions = probeOptions;
            }

            #region IVFPrecisionProbeOptions Members

            public double Bandwidth
            {
                get { return m_PrecisionProbeOptions.Bandwidth; }
                set { m_PrecisionProbeOptions.Bandwidth = value; }
            }

            /// <summary>
            /// The getter maps the three known methods one-to-one and maps any other library value
            /// to Automatic. The setter ignores framework values outside its three cases, leaving
            /// the option unchanged.
            /// </summary>
            public IVFBandwidthCorrectionMethod BandwidthCorrection
            {
                get
                {
                    switch (m_PrecisionProbeOptions.BandwidthCorrection)
                    {
                        case Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.Automatic:
                            return IVFBandwidthCorrectionMethod.Automatic;
                        case Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.LimitBoosting:
                            return IVFBandwidthCorrectionMethod.LimitBoosting;
                        case Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.SpecifyBandwidth:
                            return IVFBandwidthCorrectionMethod.SpecifyBandwidth;
                        default:
                            return IVFBandwidthCorrectionMethod.Automatic;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFBandwidthCorrectionMethod.Automatic:
                            m_PrecisionProbeOptions.BandwidthCorrection = Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.Automatic;
                            break;
                        case IVFBandwidthCorrectionMethod.LimitBoosting:
                            m_PrecisionProbeOptions.BandwidthCorrection = Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.LimitBoosting;
                            break;
                        case IVFBandwidthCorrectionMethod.SpecifyBandwidth:
                            m_PrecisionProbeOptions.BandwidthCorrection = Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.SpecifyBandwidth;
                            break;
                    }
                }
            }

            /// <summary>
            /// The Valid flags are read-only and come directly from the library object.
            /// </summary>
            public bool BandwidthCorrectionValid
            {
                get { return m_PrecisionProbeOptions.BandwidthCorrectionValid; }
            }

            public bool BandwidthValid
            {
                get { return m_PrecisionProbeOptions.BandwidthValid; }
            }

            public string Calibration
            {
                get
                {
                    return m_PrecisionProbeOptions.Calibration;
                }
                set
                {
                    m_PrecisionProbeOptions.Calibration = value;
                }
            }

            public string CalibrationNegative
            {
                get
                {
                    return m_PrecisionProbeOptions.CalibrationNegative;
                }
                set
                {
                    m_PrecisionProbeOptions.CalibrationNegative = value;
                }
            }

            public bool CalibrationNegativeValid
            {
                get { return m_PrecisionProbeOptions.CalibrationNegativeValid; }
            }

            public bool CalibrationValid
            {
                get { return m_PrecisionProbeOptions.CalibrationValid; }
            }

            public bool IncludeCableDelay
            {
                get
                {
                    return m_PrecisionProbeOptions.IncludeCableDelay;
                }
                set
                {
                    m_PrecisionProbeOptions.IncludeCableDelay = value;
                }
            }

            public bool IncludeCableDelayValid
            {
                get { return m_PrecisionProbeOptions.IncludeCableDelayValid; }
            }

            public double LimitBoost
            {
                get
                {
                    return m_PrecisionProbeOptions.LimitBoost;
                }
                set
                {
                    m_PrecisionProbeOptions.LimitBoost = value;
                }
            }

            public bool LimitBoostValid
            {
                get { return m_PrecisionProbeOptions.LimitBoostValid; }
            }

            /// <summary>
            /// Unknown library modes read as Cable, and framework values without a case are ignored
            /// on set.
            /// </summary>
            public IVFPrecisionProbeMode Mode
            {
                get
                {
                    switch (m_PrecisionProbeOptions.Mode)
                    {
                        case Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.PrecisionProbeMode.Cable:
                            return IVFPrecisionProbeMode.Cable;
                        case Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.PrecisionProbeMode.Probe:
                            return IVFPrecisionProbeMode.Probe;
                        default:
                            return IVFPrecisionProbeMode.Cable;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFPrecisionProbeMode.Cable:
                            m_PrecisionProbeOptions.Mode = Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.PrecisionProbeMode.Cable;
                            break;
                        case IVFPrecisionProbeMode.Probe:
                            m_PrecisionProbeOptions.Mode = Keysight.DigitalTestApps.Framework.Remote.PrecisionProbeOptions.PrecisionProbeMode.Probe;
                            break;
                    }
                }
            }

            public bool ModeValid
            {
                get { return m_PrecisionProbeOptions.ModeValid; }
            }

            /// <summary>
            /// CheckSwitchSetup requires this to be true, together with OnValid, for PrecisionProbe
            /// paths.
            /// </summary>
            public bool On
            {
                get
                {
                    return m_PrecisionProbeOptions.On;
                }
                set
                {
                    m_PrecisionProbeOptions.On = value;
                }
            }

            public bool OnValid
            {
                get { return m_PrecisionProbeOptions.OnValid; }
            }

            #endregion
        }

        /// <summary>
        /// Adapter for Keysight InfiniiSim options. Plain values pass straight through, and enums
        /// are mapped by explicit switches in both directions.
        /// </summary>
        internal class VFDvdKeysightInfiniiSimOptions : IVFInfiniiSimOptions
        {
            private Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions m_InfiniiSimOptions;

            public VFDvdKeysightInfiniiSimOptions(Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions infiniiSimOptions)
            {
                m_InfiniiSimOptions = infiniiSimOptions;
            }

            public double Bandwidth
            {
                get
                {
                    return m_InfiniiSimOptions.Bandwidth;
                }
                set
                {
                    m_InfiniiSimOptions.Bandwidth = value;
                }
            }

            public bool BandwidthLimitEnabled
            {
                get
                {
                    return m_InfiniiSimOptions.BandwidthLimitEnabled;
                }
                set
                {
                    m_InfiniiSimOptions.BandwidthLimitEnabled = value;
                }
            }

            public bool BandwidthLimitEnabledValid
            {
                get { return m_InfiniiSimOptions.BandwidthLimitEnabledValid; }
            }

            public bool BandwidthValid
            {
                get { return m_InfiniiSimOptions.BandwidthValid; }
            }

            /// <summary>
            /// Unknown library delays read as IncludeFilterDelay, and framework values without a
            /// case are ignored on set.
            /// </summary>
            public IVFInfiniiSimDelay Delay
            {
                get
                {
                    switch (m_InfiniiSimOptions.Delay)
                    {
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeFilterDelay:
                            return IVFInfiniiSimDelay.IncludeFilterDelay;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeTriggerCorrectedDelay:
                            return IVFInfiniiSimDelay.IncludeTriggerCorrectedDelay;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay.RemoveFilterDelay:
                            return IVFInfiniiSimDelay.RemoveFilterDelay;
                        default:
                            return IVFInfiniiSimDelay.IncludeFilterDelay;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFInfiniiSimDelay.IncludeFilterDelay:
                            m_InfiniiSimOptions.Delay = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeFilterDelay;
                            break;
                        case IVFInfiniiSimDelay.IncludeTriggerCorrectedDelay:
                            m_InfiniiSimOptions.Delay = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeTriggerCorrectedDelay;
                            break;
                        case IVFInfiniiSimDelay.RemoveFilterDelay:
                            m_InfiniiSimOptions.Delay = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay.RemoveFilterDelay;
                            break;
                    }
                }
            }

            public bool DelayValid
            {
                get { return m_InfiniiSimOptions.DelayValid; }
            }

            /// <summary>
            /// The six extraction modes map one-to-one; unknown library values read as CommonMode.
            /// </summary>
            public IVFInfiniiSimPortExtraction PortExtraction
            {
                get
                {
                    switch (m_InfiniiSimOptions.PortExtraction)
                    {
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.CommonMode:
                            return IVFInfiniiSimPortExtraction.CommonMode;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Differential:
                            return IVFInfiniiSimPortExtraction.Differential;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports12:
                            return IVFInfiniiSimPortExtraction.Ports12;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports14:
                            return IVFInfiniiSimPortExtraction.Ports14;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports32:
                            return IVFInfiniiSimPortExtraction.Ports32;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports34:
                            return IVFInfiniiSimPortExtraction.Ports34;
                        default:
                            return IVFInfiniiSimPortExtraction.CommonMode;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFInfiniiSimPortExtraction.CommonMode:
                            m_InfiniiSimOptions.PortExtraction = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.CommonMode;
                            break;
                        case IVFInfiniiSimPortExtraction.Differential:
                            m_InfiniiSimOptions.PortExtraction = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Differential;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports12:
                            m_InfiniiSimOptions.PortExtraction = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports12;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports14:
                            m_InfiniiSimOptions.PortExtraction = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports14;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports32:
                            m_InfiniiSimOptions.PortExtraction = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports32;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports34:
                            m_InfiniiSimOptions.PortExtraction = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports34;
                            break;
                    }
                }
            }

            public bool PortExtractionValid
            {
                get { return m_InfiniiSimOptions.PortExtractionValid; }
            }

            /// <summary>
            /// Passed through as an int with no range check at this level.
            /// </summary>
            public int ResponseCorrection
            {
                get
                {
                    return m_InfiniiSimOptions.ResponseCorrection;
                }
                set
                {
                    m_InfiniiSimOptions.ResponseCorrection = value;
                }
            }

            public bool ResponseCorrectionValid
            {
                get { return m_InfiniiSimOptions.ResponseCorrectionValid; }
            }

            public double Span
            {
                get
                {
                    return m_InfiniiSimOptions.Span;
                }
                set
                {
                    m_InfiniiSimOptions.Span = value;
                }
            }

            public bool SpanValid
            {
                get { return m_InfiniiSimOptions.SpanValid; }
            }

            /// <summary>
            /// Unknown library states read as FourPort, so an unrecognized state is never reported
            /// as Off. CheckSwitchSetup reads Off from the library object itself, not through this
            /// adapter.
            /// </summary>
            public IVFInfiniiSimState State
            {
                get
                {
                    switch (m_InfiniiSimOptions.State)
                    {
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.FourPort:
                            return IVFInfiniiSimState.FourPort;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.FourPortOneChannel:
                            return IVFInfiniiSimState.FourPortOneChannel;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.Off:
                            return IVFInfiniiSimState.Off;
                        case Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.TwoPort:
                            return IVFInfiniiSimState.TwoPort;
                        default:
                            return IVFInfiniiSimState.FourPort;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFInfiniiSimState.FourPort:
                            m_InfiniiSimOptions.State = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.FourPort;
                            break;
                        case IVFInfiniiSimState.FourPortOneChannel:
                            m_InfiniiSimOptions.State = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.FourPortOneChannel;
                            break;
                        case IVFInfiniiSimState.Off:
                            m_InfiniiSimOptions.State = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.Off;
                            break;
                        case IVFInfiniiSimState.TwoPort:
                            m_InfiniiSimOptions.State = Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState.TwoPort;
                            break;
                    }
                }
            }

            public bool StateValid
            {
                get { return m_InfiniiSimOptions.StateValid; }
            }

            public string TransferFunction
            {
                get
                {
                    return m_InfiniiSimOptions.TransferFunction;
                }
                set
                {
                    m_InfiniiSimOptions.TransferFunction = value;
                }
            }

            public bool TransferFunctionValid
            {
                get { return m_InfiniiSimOptions.TransferFunctionValid; }
            }
        }

        internal sealed partial class VFAgilentDvdFramework : IVFDvdFramework
        {
            /// <summary>
            /// Implementation over the Agilent remote library, mirroring the Keysight one. Both use
            /// the owner's virtual-run counter, test-running flag, XML report and switch fields, so
            /// replacing the implementation keeps those values. As in the Keysight variant, the
            /// counter rises before the attempt and the commands go out only when it reaches 1.
            /// </summary>
            public void StartVirtualRun()
            {
                m_DvdFramework.m_VirtualRunEnableCounter++;
                try
                {
                    if (m_DvdFramework.m_VirtualRunEnableCounter == 1)
                    {
                        m_RemoteTester.ExecuteArsl("VirtualRunEnabled True");
                        m_RemoteTester.ExecuteArsl("VirtualRunStarting");
                    }
                }
                catch (Exception)
                  {
                    m_DvdFramework.Log(VFLogSeverityTypeE.Warning, "No Virtual Runs Available.");
                }
            }
            /// <summary>
            /// Decrements first; only reaching 0 sends the end command, and all exceptions are
            /// swallowed.
            /// </summary>
            public void EndVirtualRun()
            {
                m_DvdFramework.m_VirtualRunEnableCounter--;
                try
                {
                    if (m_DvdFramework.m_VirtualRunEnableCounter == 0)
                    {
                        m_RemoteTester.ExecuteArsl("VirtualRunEnded");
                    }
                }
                catch (Exception)
                {}
            }

            /// <summary>
            /// Registers the callback channels, then asks the Agilent remote utilities for the
            /// tester at m_IPAddress. Any exception returns false.
            /// </summary>
            public bool TryConnectDotNetRemoting()
            {
                m_DvdFramework.ConfigureDotNetRemoting();
                try
                {
                    m_RemoteTester = Agilent.Infiniium.AppFW.Remote.RemoteAteUtilities.GetRemoteAte(m_DvdFramework.m_IPAddress);
                    m_RemoteTester.ConnectionPromptAction = Agilent.Infiniium.AppFW.Remote.CustomPromptAction.PromptManually;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Online only: unhooks both events, stops redirecting messages, then disposes and
            /// clears the sink so a repeated call does nothing.
            /// </summary>
            public void Disconnect()
            {
                if (!m_DvdFramework.Offline && m_EventSink != null)
                {
                    m_EventSink.SimpleMessageEvent -= OnUserMessageInternal;
                    m_EventSink.DataInputMessageEvent -= OnUserMessageInternal;
                    m_EventSink.RedirectMessagesToClient = false;
                    m_EventSink.Dispose();
                    m_EventSink = null;
                }
            }

            /// <summary>
            /// Uses the same lock as RunTest, so Stop is sent only while a test is marked as
            /// running.
            /// </summary>
            public void Abort()
            {
                lock (this)
                {
                    if (m_RemoteTester != null && m_DvdFramework.m_TestIsRunning)
                    {
                        m_RemoteTester.Stop();
                    }
                }
            }

            /// <summary>
            /// Sets all three suppression flags together when a remote tester exists.
            /// </summary>
            public void SuppressMessages(bool val)
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.SuppressMessages = val;
                    m_RemoteTester.SuppressSimpleMessages = val;
                    m_RemoteTester.SuppressDataInputMessages = val;
                }
            }

            /// <summary>
            /// Configuration writes are dropped silently when there is no remote tester.
            /// </summary>
            public void SetConfig(string id, string val)
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.SetConfig(id, val);
                }
            }

            public string GetConfig(string id)
            {
                if (m_RemoteTester == null)
                {
                    return "Not connected";
                }
                return m_RemoteTester.GetConfig(id);
            }

            /// <summary>
            /// Reads the ConfigsInfo property directly instead of the generic options query the
            /// Keysight variant uses; the output format is the same.
            /// </summary>
            public string GetAllConfigs()
            {
                if (m_RemoteTester == null)
                {
                    return "";
                }
                Agilent.Infiniium.AppFW.Remote.ConfigInfo[] infos = m_RemoteTester.ConfigsInfo;
                StringBuilder sb = new StringBuilder();
                foreach (Agilent.Infiniium.AppFW.Remote.ConfigInfo info in infos)
                {
                    sb.Append(info.Variable + "; ");
                    foreach (string val in info.Values)
                    {
                        sb.Append(val + ", ");
                    }
                    sb.Append("\r\n");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Falls back to the fixed text "3.0" when there is no remote tester.
            /// </summary>
            public string GetFrameworkVersion()
            {
                if (m_RemoteTester == null)
                {
                    return "3.0";
                }
                return m_RemoteTester.ApplicationVersion.ToString();
            }

            /// <summary>
            /// Errors from changing debug mode are logged rather than thrown.
            /// </summary>
            public void SetDebugMode(bool val)
            {
                if (m_RemoteTester != null)
                {
                    try
                    {
                        m_RemoteTester.DebugMode = val;
                    }
                    catch (Exception e)
                    {
                        m_DvdFramework.Log(e);
                    }
                }
            }

            /// <summary>
            /// Copies the framework settings into the Agilent option type through CopyTo before
            /// sending them; needs a remote tester.
            /// </summary>
            public void SetInfiniiSimSettings(int scopeChannel, VFInfiniiSimOptions settings)
            {
                Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions keybOptions;
                settings.CopyTo(out keybOptions);
                m_RemoteTester.SetInfiniiSimSettings(scopeChannel, keybOptions);
            }

            public void LoadSetting(string filename)
            {
                if (m_RemoteTester == null)
                {
                    return;
                }
                m_RemoteTester.OpenProject(filename);
            }

            public void SaveSetting(string filename)
            {
                if (m_RemoteTester == null)
                {
                    return;
                }
                m_RemoteTester.SaveProject(filename);
            }

            /// <summary>
            /// Returns true unconditionally, also when no new project could be requested.
            /// </summary>
            public bool Reset()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.NewProject(true);
                }
                return true;
            }

            public void Start()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.Run();
                }
            }

            public void Stop()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.Stop();
                }
            }

            public void ClearAllResults()
            {
                if (m_RemoteTester != null)
                {
                    m_RemoteTester.ClearAllResults();
                }
            }

            /// <summary>
            /// False without a remote tester; otherwise the remote Running state.
            /// </summary>
            public bool Running()
            {
                return m_RemoteTester != null && m_RemoteTester.Running;
            }

            /// <summary>
            /// The parameters are the two switch ports of one path. Unknown library modes map to
            /// None.
            /// </summary>
            public IVFSwitchMatrixNormalizationMode SwitchMatrixGetPathNormMode(string p, string p_2)
            {
                Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode mode = m_RemoteTester.SwitchMatrixGetPathNormMode(p, p_2);
                switch (mode)
                {
                    case Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode.InfiniiSim:
                        return IVFSwitchMatrixNormalizationMode.InfiniiSim;
                    case Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode.None:
                        return IVFSwitchMatrixNormalizationMode.None;
                    case Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode.PrecisionProbe:
                        return IVFSwitchMatrixNormalizationMode.PrecisionProbe;
                    default:
                        return IVFSwitchMatrixNormalizationMode.None;
                }
            }

            /// <summary>
            /// Wraps the returned Agilent options without copying, so setters on the wrapper change
            /// the library object.
            /// </summary>
            public IVFPrecisionProbeOptions SwitchMatrixGetPathPrecisionProbe(string p, string p_2)
            {
                Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions probeInfo = m_RemoteTester.SwitchMatrixGetPathPrecisionProbe(p, p_2);
                VFDvdAgilentPrecisionProbeOptions info = new VFDvdAgilentPrecisionProbeOptions(probeInfo);
                return info;
            }


            /// <summary>
            /// Wraps the path's Agilent InfiniiSim options the same way.
            /// </summary>
            public IVFInfiniiSimOptions SwitchMatrixGetPathInfiniiSim(string p, string p_2)
            {
                Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions infiniiSimInfo = m_RemoteTester.SwitchMatrixGetPathInfiniiSim(p, p_2);
                VFDvdAgilentInfiniiSimOptions info = new VFDvdAgilentInfiniiSimOptions(infiniiSimInfo);
                return info;
            }

            /// <summary>
            /// New project that discards unsaved work and the acquisition setup but keeps the
            /// InfiniiSim, PrecisionProbe and switch-matrix setup; returns true regardless.
            /// </summary>
            public bool ResetPreserveSwitch()
            {
                if (m_RemoteTester != null)
                {
                    Agilent.Infiniium.AppFW.Remote.NewProjectOptions options = new Agilent.Infiniium.AppFW.Remote.NewProjectOptions();
                    options.DiscardUnsaved = true;
                    options.PreserveAcqSetup = false;
                    options.PreserveInfiniiSim = true;
                    options.PreservePrecisionProbe = true;
                    options.PreserveSwitchMatrix = true;

                    m_RemoteTester.NewProjectCustom(options);
                }
                return true;
            }

            /// <summary>
            /// Same flow as the Keysight RunTest, but it reads WorstResults and does not set a
            /// store mode before running. Failures return false with a null result, and success
            /// stores the XML report on the owner.
            /// </summary>
            public bool RunTest(int id, string additionalDescription, out IVFDvdMeasurementResult result, params int[] expectedResultIds)
            {
                try
                {
                    if (m_RemoteTester != null)
                    {
                        // Setting the flag under this lock opens the window in which Abort may
                        // stop the scope.
                        lock (this)
                        {
                            m_DvdFramework.m_TestIsRunning = true;
                        }

                        // Only the requested test is selected; the selection also filters the
                        // later XML query.
                        m_RemoteTester.SelectedTests = new int[1] { id };
                        // Saved before running so that connection prompts during the run can show
                        // it.
                        m_DvdFramework.m_AdditionalDescription = additionalDescription;
                        m_RemoteTester.Run();
                        Agilent.Infiniium.AppFW.Remote.ResultContainer results = m_RemoteTester.GetResults();
                        // Missing results or an empty worst-results array count as failure.
                        if (results == null || results.WorstResults == null || results.WorstResults.Length == 0)
                        {
                            result = null;
                            return false;
                        }
                        else
                        {
                            // With no expected IDs, the last worst result must match id; otherwise
                            // an Internal message is logged and false returned.
                            if (expectedResultIds == null || expectedResultIds.Length == 0)
                            {
                                result = new VFDvdAgilentMeasurementResult(results.WorstResults[results.WorstResults.Length - 1]);

                                if (result.TestId != id)
                                {
                                    m_DvdFramework.Log(VFLogSeverityTypeE.Internal, "Ran test with id " + id + " but returned id is " + result.TestId);
                                    result = null;
                                    return false;
                                }
                            }
                            else
                            {
                                // Every worst result must carry one of the expected IDs. For
                                // expected {3, 4}, results 3 and 4 pass and the result for 4 is
                                // returned, while results 3 and 5 fail.
                                foreach (var measResult in results.WorstResults)
                                {
                                    bool found = false;

                                    foreach (int id1 in expectedResultIds)
                                    {
                                        if (measResult.TestId == id1)
                                        {
                                            found = true;
                                        }
                                    }

                                    if (!found)
                                    {
                                        m_DvdFramework.Log(VFLogSeverityTypeE.Internal, "No worst-case result found");
                                        result = null;
                                        return false;
                                    }
                                }
                                result = new VFDvdAgilentMeasurementResult(results.WorstResults[results.WorstResults.Length - 1]);
                            }

                            // The XML report is fetched only after the ID checks pass, and
                            // replaces m_XmlResult.
                            Agilent.Infiniium.AppFW.Remote.ResultOptions options = new Agilent.Infiniium.AppFW.Remote.ResultOptions();
                            options.IncludeXmlData = true;
                            options.TestIds = m_RemoteTester.SelectedTests;
                            results = m_RemoteTester.GetResultsCustom(options);
                            m_DvdFramework.m_XmlResult = results.XmlResults;
                        }
                    }
                    else
                    {
                        result = null;
                        return false;
                    }
                }
                catch (Agilent.Infiniium.AppFW.Remote.Exceptions.TestCancelledException e)
                {
                    // Cancellations and remote connection errors are logged as Critical and
                    // returned as false; other exceptions propagate.
                    m_DvdFramework.Log(VFLogSeverityTypeE.Critical, "Exception from Scope: " + e.Message);
                    result = null;
                    return false;
                }
                catch (Agilent.Infiniium.AppFW.Remote.Exceptions.RemoteException ex)
                {
                    m_DvdFramework.Log(VFLogSeverityTypeE.Critical, "Connection Exception from Scope: " + ex.Message);
                    result = null;
                    return false;
                }
                finally
                {
                    // The running flag is cleared on every exit path.
                    lock (this)
                    {
                        m_DvdFramework.m_TestIsRunning = false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Writes "Configs:" and "TestIds:" sections using the ConfigsInfo and AvailableTests
            /// properties. Each config line takes only the first of its values, and an existing
            /// file is overwritten.
            /// </summary>
            public void DumpTestIds(string filename)
            {
                StreamWriter writer = File.CreateText(filename);
                Agilent.Infiniium.AppFW.Remote.ConfigInfo[] configs = m_RemoteTester.ConfigsInfo;
                writer.WriteLine("Configs:");
                int i;
                for (i = 0; i < configs.Length; i++)
                {
                    writer.WriteLine(configs[i].Variable + ";" + configs[i].Label + ";" + configs[i].Values[0] + ";" + configs[i].Description);
                }
                Agilent.Infiniium.AppFW.Remote.TestInfo[] testIds = m_RemoteTester.AvailableTests;
                writer.WriteLine("TestIds:");
                for (i = 0; i < testIds.Length; i++)
                {
                    writer.WriteLine(testIds[i].ID.ToString() + ";" + testIds[i].Name + ";" + testIds[i].Description);
                }
                writer.Close();
            }

            /// <summary>
            /// Retries once after five seconds; only the second failure is logged, and null is
            /// returned.
            /// </summary>
            public FileStream GetRemoteFile(string filename)
            {
                try
                {
                    return m_RemoteTester.GetRemoteFile(filename);
                }
                catch (Exception)
                {
                    try
                    {
                        Thread.Sleep(5000);
                        return m_RemoteTester.GetRemoteFile(filename);
                    }
                    catch (Exception e)
                    {
                        VFLog2.Instance.Log(e);
                    }
                }
                return null;
            }

            /// <summary>
            /// Used by the outer DriverRevision only after it has confirmed that a remote tester
            /// exists.
            /// </summary>
            public string DriverRevision
            {
                get { return m_RemoteTester.ApplicationVersion.ToString(); }
            }

            /// <summary>
            /// Returns an empty Version when there is no remote tester.
            /// </summary>
            public Version ScopeAppVersion
            {
                get
                {
                    if (m_RemoteTester != null)
                    {
                        return m_RemoteTester.ApplicationVersion;
                    }
                    else
                    {
                        return new Version();
                    }
                }
            }

            /// <summary>
            /// Searches AvailableTests linearly for the ID; needs a remote tester.
            /// </summary>
            public bool IsTestAvailable(int testID)
            {
                Agilent.Infiniium.AppFW.Remote.TestInfo[] availableTests = m_RemoteTester.AvailableTests;
                foreach (Agilent.Infiniium.AppFW.Remote.TestInfo test in availableTests)
                {
                    if (test.ID == testID)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Wraps the Agilent args so that answers set in OnUserMessage write through to the
            /// library event.
            /// </summary>
            private void OnUserMessageInternal(object src, Agilent.Infiniium.AppFW.Remote.MessageEventArgs args)
            {
                m_DvdFramework.OnUserMessage(src, new VFAgilentDvdMessageEventArgs(args));
            }

            /// <summary>
            /// Null until TryConnectDotNetRemoting succeeds; most members treat null as not
            /// connected.
            /// </summary>
            private Agilent.Infiniium.AppFW.Remote.IRemoteAte m_RemoteTester;
            /// <summary>
            /// Sink whose message events feed OnUserMessageInternal; cleared by Disconnect.
            /// </summary>
            private Agilent.Infiniium.AppFW.Remote.Advanced.AteEventSink m_EventSink;
            /// <summary>
            /// Owner whose private fields this class reads and writes directly.
            /// </summary>
            private VFDvdFramework m_DvdFramework;

            /// <summary>
            /// Same name rules as the Keysight variant: NOCHECK accepts anything, otherwise a
            /// case-insensitive substring match on GetApplicationName(Model), or an exact
            /// case-insensitive match when a response text is configured.
            /// </summary>
            private bool IsCorrectAppRunning()
            {
                if (m_DvdFramework.m_NoNameCheck)
                {
                    return true;
                }
                string appName = m_RemoteTester.ApplicationName;
                if (m_DvdFramework.m_RemoteApplicationResponse == "")
                {
                    return appName.ToLower().Contains(m_DvdFramework.GetApplicationName(m_DvdFramework.Model).ToLower());
                }
                else
                {
                    return appName.ToLower().Equals(m_DvdFramework.RemoteApplicationResponse.ToLower());

                }
            }

            /// <summary>
            /// Several guards in the outer class depend on this being true.
            /// </summary>
            public bool IsRemoteTesterAvailable
            {
                get { return m_RemoteTester != null; }
            }

            /// <summary>
            /// Requires a connected framework. Online, the converted address is used to switch on
            /// and connect the matrix with index 1, and the recorded state is updated in both
            /// online and offline cases.
            /// </summary>
            public void ConnectToSwitch(string address)
            {
                if (!m_DvdFramework.Connected)
                {
                    throw new InvalidOperationException("Cannot connect switch matrix while DVD framework is not connected");
                }

                if (!m_DvdFramework.Offline)
                {
                    string scpiAddress;
                    ConvertVisaAddressToSicl(address, out scpiAddress);
                    m_RemoteTester.SwitchMatrixOn = true;
                    m_RemoteTester.SwitchMatrixSelectModeAuto("TelbeRen BIT2100");
                    m_RemoteTester.SwitchMatrixConnectToInstrument(1, scpiAddress);
                }

                m_DvdFramework.m_ConnectedToSwitch = true;
                m_DvdFramework.m_SwitchAddress = address;
            }

            /// <summary>
            /// Requires a connected framework; switches the matrix off when online and clears the
            /// recorded state in either case.
            /// </summary>
            public void DisconnectSwitch()
            {
                if (!m_DvdFramework.Connected)
                {
                    throw new InvalidOperationException("Cannot disconnect switch matrix while DVD framework is not connected");
                }

                if (!m_DvdFramework.Offline)
                {
                    m_RemoteTester.SwitchMatrixOn = false;
                }

                m_DvdFramework.m_ConnectedToSwitch = false;
                m_DvdFramework.m_SwitchAddress = "";
            }

            /// <summary>
            /// Checks for a calibration directory first, returns true offline, and otherwise
            /// prompts until the switch setup passes or the user cancels. Only a passing setup is
            /// saved.
            /// </summary>
            public bool RunTxSwitchConfigCal(string fileName, string instructionMessage, string[,] testPointsToDeEmbed)
            {
                if (String.IsNullOrEmpty(m_DvdFramework.m_TxSwitchCalPath))
                {
                    throw new InvalidOperationException("No cal data directory defined");
                }

                if (m_DvdFramework.Offline)
                {
                    return true;
                }

                // Empty on the first prompt; afterwards it holds the failure from the previous
                // check.
                string errorMessage = "";
                while (true)
                {
                    string messageText = "";
                    // Previous error first, then either the caller's instruction text or the
                    // default wording, which asks for de-embedding only when path rows are given.
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        messageText = messageText + "ERROR: " + errorMessage + Environment.NewLine + Environment.NewLine;
                    }
                    if (!String.IsNullOrEmpty(instructionMessage))
                    {
                        messageText = messageText + instructionMessage;
                    }
                    else
                    {
                        messageText = messageText + "Please configure the switch matrix in the oscilloscope application";
                        if (testPointsToDeEmbed!=null && testPointsToDeEmbed.GetLength(0) > 0)
                        {
                            messageText = messageText + ", with de-embedding on all available paths";
                        }
                        messageText = messageText + "; do not modify any other settings.";
                    }
                    messageText = messageText + Environment.NewLine + Environment.NewLine + "When you're done, click OK.";

                    DialogResult choice = VFMessageBox.Show(messageText, "Tx Switch Calibration", 
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    // Anything other than OK ends calibration with false and saves nothing.
                    if (choice != DialogResult.OK)
                    {
                        return false;
                    }

                    bool switchingIsConfigured, deEmbeddingOk;
                    // The check needs a non-null path array; a failure repeats the prompt with the
                    // error shown.
                    CheckSwitchSetup(testPointsToDeEmbed, out switchingIsConfigured, out deEmbeddingOk, out errorMessage);
                    if (switchingIsConfigured && deEmbeddingOk)
                    {
                        break;
                    }
                }

                // store settings
                Agilent.Infiniium.AppFW.Remote.SaveProjectOptions opt = new Agilent.Infiniium.AppFW.Remote.SaveProjectOptions();
                // Saves under the calibration directory with fileName as the project name,
                // overwriting any existing project.
                opt.BaseDirectory = m_DvdFramework.m_TxSwitchCalPath;
                opt.Name = fileName;
                opt.OverwriteExisting = true;
                m_RemoteTester.SaveProjectCustom(opt);

                // Same path layout as the Keysight variant: directory\fileName\fileName.proj.
                string fullPath = Path.Combine(Path.Combine(m_DvdFramework.m_TxSwitchCalPath, fileName), fileName + ".proj");
                m_DvdFramework.Log(VFLogSeverityTypeE.Info, "Saved oscilloscope application project to \"" + fullPath + "\"");
                return true;
            }

            /// <summary>
            /// Opens the project from directory\fileName\fileName.proj, discarding unsaved work and
            /// ignoring the saved test selection, then checks it; offline returns at once.
            /// </summary>
            public void LoadTxSwitchConfig(string fileName, string[,] testPointsToDeEmbed)
            {
                if (String.IsNullOrEmpty(m_DvdFramework.m_TxSwitchCalPath))
                {
                    throw new InvalidOperationException("No cal data directory defined");
                }

                if (m_DvdFramework.Offline)
                {
                    return;
                }

                string fullPath = Path.Combine(Path.Combine(m_DvdFramework.m_TxSwitchCalPath, fileName), fileName + ".proj");
                // Any failure while opening is wrapped in an Exception that carries the full path
                // and the original inner exception.
                try
                {
                    m_DvdFramework.Log(VFLogSeverityTypeE.Internal, "Loading oscilloscope application project from \"" + fullPath + "\"");
                    Agilent.Infiniium.AppFW.Remote.OpenProjectOptions openOptions = new Agilent.Infiniium.AppFW.Remote.OpenProjectOptions();
                    openOptions.FullPath = fullPath;
                    openOptions.DiscardUnsaved = true;
                    openOptions.UseSavedTestSelection = false;
                    m_RemoteTester.OpenProjectCustom(openOptions);
                }
                catch (Exception e)
                {
                    throw new Exception("Could not load oscilloscope application project file \"" + fullPath + "\"", e);
                }

                bool switchingIsConfigured, deEmbeddingOk;
                string errorMessage;
                // A project that loads but fails the switch or de-embedding check throws with the
                // description from the check.
                CheckSwitchSetup(testPointsToDeEmbed, out switchingIsConfigured, out deEmbeddingOk, out errorMessage);

                if (!switchingIsConfigured || !deEmbeddingOk)
                {
                    throw new Exception("Loaded oscilloscope application project is not valid: " + errorMessage);
                }
            }

            /// <summary>
            /// A null array, or rows with fewer than two columns, throw ArgumentException; zero
            /// rows check only whether the switch matrix is on.
            /// </summary>
            private void CheckSwitchSetup(string[,] testPointsToDeEmbed, out bool switchIsConfigured, out bool deEmbeddingOk, out string errorDescription)
            {
                if (testPointsToDeEmbed==null || (testPointsToDeEmbed.GetLength(0) > 0 && testPointsToDeEmbed.GetLength(1) < 2))
                {
                    throw new ArgumentException();
                }

                // Both flags start true; a disabled matrix clears only switchIsConfigured and
                // skips the per-path checks.
                switchIsConfigured = true;
                deEmbeddingOk = true;
                errorDescription = "";

                if (!m_RemoteTester.SwitchMatrixOn)
                {
                    errorDescription = "Switch is not enabled";
                    switchIsConfigured = false;
                }

                if (switchIsConfigured)
                {
                    // Checks paths in row order and stops at the first one that fails, naming it
                    // as "A to B".
                    for (int pathIndex=0; pathIndex<testPointsToDeEmbed.GetLength(0); pathIndex++)
                    {
                        string path = testPointsToDeEmbed[pathIndex, 0] + " to " + testPointsToDeEmbed[pathIndex, 1];

                        // check path-specific de-embedding setup
                        Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode mode = 
                            m_RemoteTester.SwitchMatrixGetPathNormMode(testPointsToDeEmbed[pathIndex, 0], testPointsToDeEmbed[pathIndex, 1]);
                        // InfiniiSim paths need options whose state is not Off and whose
                        // StateValid is true.
                        if (mode == Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode.InfiniiSim)
                        {
                            Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions infiniiSimInfo =
                                m_RemoteTester.SwitchMatrixGetPathInfiniiSim(testPointsToDeEmbed[pathIndex, 0], testPointsToDeEmbed[pathIndex, 1]);

                            if (infiniiSimInfo == null || (infiniiSimInfo.State == Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.Off) || !infiniiSimInfo.StateValid)
                            {
                                errorDescription = "Not all available switch paths are de-embedded (InfiniiSim on path " + path + " is turned off)";
                                deEmbeddingOk = false;
                                return;
                            }
                        }
                        else if (mode == Agilent.Infiniium.AppFW.Remote.SwitchMatrixNormalizationMode.PrecisionProbe)
                        {
                            // PrecisionProbe paths need options with both On and OnValid true.
                            Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions probeInfo =
                                m_RemoteTester.SwitchMatrixGetPathPrecisionProbe(testPointsToDeEmbed[pathIndex, 0], testPointsToDeEmbed[pathIndex, 1]);

                            if (probeInfo == null || (!probeInfo.On) || !probeInfo.OnValid)
                            {
                                errorDescription = "Not all available switch paths are de-embedded (PrecisionProbe/Cable on path " + path + " is turned off)";
                                deEmbeddingOk = false;
                                return;
                            }
                        }
                        else
                        {
                            // A path in any other mode, such as None, fails the de-embedding
                            // check.
                            errorDescription = "Not all available switch paths are de-embedded (no de-embedding on path " + path + ")";
                            deEmbeddingOk = false;
                            return;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Agilent counterpart of the Keysight args adapter; every property forwards reads and
        /// writes to the wrapped library args.
        /// </summary>
        public class VFAgilentDvdMessageEventArgs : VFDvdMessageEventArgs
        {
            private Agilent.Infiniium.AppFW.Remote.MessageEventArgs m_EventArgs;

            public VFAgilentDvdMessageEventArgs(Agilent.Infiniium.AppFW.Remote.MessageEventArgs eventArgs)
            {
                m_EventArgs = eventArgs;
            }

            public override string Message
            {
                get { return m_EventArgs.Message; }
                set { m_EventArgs.Message = value; }
            }

            /// <summary>
            /// The scope application receives whatever is written here.
            /// </summary>
            public override DialogResult Response
            {
                get { return m_EventArgs.Response; }
                set { m_EventArgs.Response = value; }
            }

            public override string Caption
            {
                get { return m_EventArgs.Caption; }
                set { m_EventArgs.Caption = value; }
            }

            public override bool DataRequired
            {
                get { return m_EventArgs.DataRequired; }
                set { m_EventArgs.DataRequired = value; }
            }

            /// <summary>
            /// Text entered in the data-input dialog travels back to the scope through this
            /// property.
            /// </summary>
            public override string Data
            {
                get { return m_EventArgs.Data; }
                set { m_EventArgs.Data = value; }
            }

            public override MessageBoxButtons Buttons
            {
                get { return m_EventArgs.Buttons; }
                set { m_EventArgs.Buttons = value; }
            }

            public override MessageBoxDefaultButton DefaultButton
            {
                get { return m_EventArgs.DefaultButton; }
                set { m_EventArgs.DefaultButton = value; }
            }

            public override MessageBoxIcon Icon
            {
                get { return m_EventArgs.Icon; }
                set { m_EventArgs.Icon = value; }
            }

            public override string Url
            {
                get { return m_EventArgs.Url; }
                set { m_EventArgs.Url = value; }
            }
        }

        /// <summary>
        /// Read-only adapter over one Agilent measurement result; scalar properties read straight
        /// from the wrapped object.
        /// </summary>
        public class VFDvdAgilentMeasurementResult : IVFDvdMeasurementResult
        {
            private Agilent.Infiniium.AppFW.Remote.MeasurementResult m_Result;

            public VFDvdAgilentMeasurementResult(Agilent.Infiniium.AppFW.Remote.MeasurementResult result)
            {
                m_Result = result;
            }

            #region IVFDvdMeasurementResult Members

            public string ActualText
            {
                get { return m_Result.ActualText; }
            }

            public double ActualValue
            {
                get { return m_Result.ActualValue; }
            }

            public string[] ImageFiles
            {
                get { return m_Result.ImageFiles; }
            }

            /// <summary>
            /// Compared by RunTest with the requested or expected IDs.
            /// </summary>
            public int TestId
            {
                get { return m_Result.TestId; }
            }

            public string ParameterName
            {
                get { return m_Result.ParameterName; }
            }

            public bool Passed
            {
                get { return m_Result.Passed; }
            }

            public string Units
            {
                get { return m_Result.Units; }
            }

            /// <summary>
            /// Builds fresh wrappers on each read; null when there is no result or no extra data.
            /// </summary>
            public IVFDvdExtraDataPoint[] ExtraData
            {
                get
                {
                    if (m_Result == null || m_Result.ExtraData == null)
                    {
                        return null;
                    }
                    IVFDvdExtraDataPoint[] extraData = new IVFDvdExtraDataPoint[m_Result.ExtraData.Length];
                    for (int i = 0; i < m_Result.ExtraData.Length; i++)
                    {
                        extraData[i] = new VFAgilentExtraDataPoint(m_Result.ExtraData[i]);
                    }
                    return extraData;
                }
            }

            #endregion

            /// <summary>
            /// Read-only view of one Agilent extra data point.
            /// </summary>
            public class VFAgilentExtraDataPoint : IVFDvdExtraDataPoint
            {
                private Agilent.Infiniium.AppFW.Remote.ExtraDataPoint m_ExtraDataPoint;

                public VFAgilentExtraDataPoint(Agilent.Infiniium.AppFW.Remote.ExtraDataPoint extraDataPoint)
                {
                    m_ExtraDataPoint = extraDataPoint;
                }

                #region IVFDvdExtraDataPoint Members

                public string ActualText
                {
                    get { return m_ExtraDataPoint.ActualText; }
                }

                public double ActualValue
                {
                    get { return m_ExtraDataPoint.ActualValue; }
                }

                public string Name
                {
                    get { return m_ExtraDataPoint.Name; }
                }

                public string Units
                {
                    get { return m_ExtraDataPoint.Units; }
                }
                #endregion
            }
        }

        /// <summary>
        /// Adapter that lets framework code read and change Agilent PrecisionProbe options; setters
        /// write into the wrapped object.
        /// </summary>
        public class VFDvdAgilentPrecisionProbeOptions : IVFPrecisionProbeOptions
        {
            private Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions m_PrecisionProbeOptions;

            public VFDvdAgilentPrecisionProbeOptions(Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions probeOptions)
            {
                m_PrecisionProbeOptions = probeOptions;
            }

            #region IVFPrecisionProbeOptions Members

            public double Bandwidth
            {
                get { return m_PrecisionProbeOptions.Bandwidth; }
                set { m_PrecisionProbeOptions.Bandwidth = value; }
            }

            /// <summary>
            /// Unknown library methods read as Automatic, and framework values without a case are
            /// ignored on set.
            /// </summary>
            public IVFBandwidthCorrectionMethod BandwidthCorrection
            {
                get
                {
                    switch (m_PrecisionProbeOptions.BandwidthCorrection)
                    {
                        case Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.Automatic:
                            return IVFBandwidthCorrectionMethod.Automatic;
                        case Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.LimitBoosting:
                            return IVFBandwidthCorrectionMethod.LimitBoosting;
                        case Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.SpecifyBandwidth:
                            return IVFBandwidthCorrectionMethod.SpecifyBandwidth;
                        default:
                            return IVFBandwidthCorrectionMethod.Automatic;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFBandwidthCorrectionMethod.Automatic:
                            m_PrecisionProbeOptions.BandwidthCorrection = Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.Automatic;
                            break;
                        case IVFBandwidthCorrectionMethod.LimitBoosting:
                            m_PrecisionProbeOptions.BandwidthCorrection = Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.LimitBoosting;
                            break;
                        case IVFBandwidthCorrectionMethod.SpecifyBandwidth:
                            m_PrecisionProbeOptions.BandwidthCorrection = Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.BandwidthCorrectionMethod.SpecifyBandwidth;
                            break;
                    }
                }
            }

            /// <summary>
            /// Validity flags come directly from the library and cannot be set.
            /// </summary>
            public bool BandwidthCorrectionValid
            {
                get { return m_PrecisionProbeOptions.BandwidthCorrectionValid; }
            }

            public bool BandwidthValid
            {
                get { return m_PrecisionProbeOptions.BandwidthValid; }
            }

            public string Calibration
            {
                get
                {
                    return m_PrecisionProbeOptions.Calibration;
                }
                set
                {
                    m_PrecisionProbeOptions.Calibration = value;
                }
            }

            public string CalibrationNegative
            {
                get
                {
                    return m_PrecisionProbeOptions.CalibrationNegative;
                }
                set
                {
                    m_PrecisionProbeOptions.CalibrationNegative = value;
                }
            }

            public bool CalibrationNegativeValid
            {
                get { return m_PrecisionProbeOptions.CalibrationNegativeValid; }
            }

            public bool CalibrationValid
            {
                get { return m_PrecisionProbeOptions.CalibrationValid; }
            }

            public bool IncludeCableDelay
            {
                get
                {
                    return m_PrecisionProbeOptions.IncludeCableDelay;
                }
                set
                {
                    m_PrecisionProbeOptions.IncludeCableDelay = value;
                }
            }

            public bool IncludeCableDelayValid
            {
                get { return m_PrecisionProbeOptions.IncludeCableDelayValid; }
            }

            public double LimitBoost
            {
                get
                {
                    return m_PrecisionProbeOptions.LimitBoost;
                }
                set
                {
                    m_PrecisionProbeOptions.LimitBoost = value;
                }
            }

            public bool LimitBoostValid
            {
                get { return m_PrecisionProbeOptions.LimitBoostValid; }
            }

            /// <summary>
            /// Unknown library modes read as Cable, and framework values without a case leave the
            /// mode unchanged.
            /// </summary>
            public IVFPrecisionProbeMode Mode
            {
                get
                {
                    switch (m_PrecisionProbeOptions.Mode)
                    {
                        case Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.PrecisionProbeMode.Cable:
                            return IVFPrecisionProbeMode.Cable;
                        case Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.PrecisionProbeMode.Probe:
                            return IVFPrecisionProbeMode.Probe;
                        default:
                            return IVFPrecisionProbeMode.Cable;
                    }
                }
                set 
                {
                    switch (value)
                    {
                        case IVFPrecisionProbeMode.Cable:
                            m_PrecisionProbeOptions.Mode = Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.PrecisionProbeMode.Cable;
                            break;
                        case IVFPrecisionProbeMode.Probe:
                            m_PrecisionProbeOptions.Mode = Agilent.Infiniium.AppFW.Remote.PrecisionProbeOptions.PrecisionProbeMode.Probe;
                            break;
                    }
                }
            }

            public bool ModeValid
            {
                get { return m_PrecisionProbeOptions.ModeValid; }
            }

            /// <summary>
            /// Read by CheckSwitchSetup on the library object, together with OnValid, to accept a
            /// PrecisionProbe path.
            /// </summary>
            public bool On
            {
                get
                {
                    return m_PrecisionProbeOptions.On;
                }
                set
                {
                    m_PrecisionProbeOptions.On = value;
                }
            }

            public bool OnValid
            {
                get { return m_PrecisionProbeOptions.OnValid; }
            }

            #endregion
        }

        /// <summary>
        /// Adapter for Agilent InfiniiSim options; values pass through and enums are mapped by
        /// explicit switches in both directions.
        /// </summary>
        public class VFDvdAgilentInfiniiSimOptions : IVFInfiniiSimOptions
        {
            private Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions m_InfiniiSimOptions;

            public VFDvdAgilentInfiniiSimOptions(Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions infiniiSimOptions)
            {
                m_InfiniiSimOptions = infiniiSimOptions;
            }

            public double Bandwidth
            {
                get
                {
                    return m_InfiniiSimOptions.Bandwidth;
                }
                set
                {
                    m_InfiniiSimOptions.Bandwidth = value;
                }
            }

            public bool BandwidthLimitEnabled
            {
                get
                {
                    return m_InfiniiSimOptions.BandwidthLimitEnabled;
                }
                set
                {
                    m_InfiniiSimOptions.BandwidthLimitEnabled = value;
                }
            }

            public bool BandwidthLimitEnabledValid
            {
                get { return m_InfiniiSimOptions.BandwidthLimitEnabledValid; }
            }

            public bool BandwidthValid
            {
                get { return m_InfiniiSimOptions.BandwidthValid; }
            }

            /// <summary>
            /// Unknown library delays read as IncludeFilterDelay, and framework values without a
            /// case are ignored on set.
            /// </summary>
            public IVFInfiniiSimDelay Delay
            {
                get
                {
                    switch (m_InfiniiSimOptions.Delay)
                    {
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeFilterDelay:
                            return IVFInfiniiSimDelay.IncludeFilterDelay;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeTriggerCorrectedDelay:
                            return IVFInfiniiSimDelay.IncludeTriggerCorrectedDelay;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay.RemoveFilterDelay:
                            return IVFInfiniiSimDelay.RemoveFilterDelay;
                        default:
                            return IVFInfiniiSimDelay.IncludeFilterDelay;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFInfiniiSimDelay.IncludeFilterDelay:
                            m_InfiniiSimOptions.Delay = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeFilterDelay;
                            break;
                        case IVFInfiniiSimDelay.IncludeTriggerCorrectedDelay:
                            m_InfiniiSimOptions.Delay = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay.IncludeTriggerCorrectedDelay;
                            break;
                        case IVFInfiniiSimDelay.RemoveFilterDelay:
                            m_InfiniiSimOptions.Delay = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay.RemoveFilterDelay;
                            break;
                    }
                }
            }

            public bool DelayValid
            {
                get { return m_InfiniiSimOptions.DelayValid; }
            }

            /// <summary>
            /// The six extraction modes map one-to-one; unknown library values read as CommonMode.
            /// </summary>
            public IVFInfiniiSimPortExtraction PortExtraction
            {
                get
                {
                    switch (m_InfiniiSimOptions.PortExtraction)
                    {
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.CommonMode:
                            return IVFInfiniiSimPortExtraction.CommonMode;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Differential:
                            return IVFInfiniiSimPortExtraction.Differential;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports12:
                            return IVFInfiniiSimPortExtraction.Ports12;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports14:
                            return IVFInfiniiSimPortExtraction.Ports14;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports32:
                            return IVFInfiniiSimPortExtraction.Ports32;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports34:
                            return IVFInfiniiSimPortExtraction.Ports34;
                        default:
                            return IVFInfiniiSimPortExtraction.CommonMode;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFInfiniiSimPortExtraction.CommonMode:
                            m_InfiniiSimOptions.PortExtraction = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.CommonMode;
                            break;
                        case IVFInfiniiSimPortExtraction.Differential:
                            m_InfiniiSimOptions.PortExtraction = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Differential;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports12:
                            m_InfiniiSimOptions.PortExtraction = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports12;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports14:
                            m_InfiniiSimOptions.PortExtraction = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports14;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports32:
                            m_InfiniiSimOptions.PortExtraction = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports32;
                            break;
                        case IVFInfiniiSimPortExtraction.Ports34:
                            m_InfiniiSimOptions.PortExtraction = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction.Ports34;
                            break;
                    }
                }
            }

            public bool PortExtractionValid
            {
                get { return m_InfiniiSimOptions.PortExtractionValid; }
            }

            /// <summary>
            /// Passed through as an int without checks at this level.
            /// </summary>
            public int ResponseCorrection
            {
                get
                {
                    return m_InfiniiSimOptions.ResponseCorrection;
                }
                set
                {
                    m_InfiniiSimOptions.ResponseCorrection = value;
                }
            }

            public bool ResponseCorrectionValid
            {
                get { return m_InfiniiSimOptions.ResponseCorrectionValid; }
            }

            public double Span
            {
                get
                {
                    return m_InfiniiSimOptions.Span;
                }
                set
                {
                    m_InfiniiSimOptions.Span = value;
                }
            }

            public bool SpanValid
            {
                get { return m_InfiniiSimOptions.SpanValid; }
            }

            /// <summary>
            /// Unknown library states read as FourPort, so only the library's Off value is reported
            /// as Off.
            /// </summary>
            public IVFInfiniiSimState State
            {
                get
                {
                    switch (m_InfiniiSimOptions.State)
                    {
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.FourPort:
                            return IVFInfiniiSimState.FourPort;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.FourPortOneChannel:
                            return IVFInfiniiSimState.FourPortOneChannel;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.Off:
                            return IVFInfiniiSimState.Off;
                        case Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.TwoPort:
                            return IVFInfiniiSimState.TwoPort;
                        default:
                            return IVFInfiniiSimState.FourPort;
                    }
                }
                set
                {
                    switch (value)
                    {
                        case IVFInfiniiSimState.FourPort:
                            m_InfiniiSimOptions.State = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.FourPort;
                            break;
                        case IVFInfiniiSimState.FourPortOneChannel:
                            m_InfiniiSimOptions.State = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.FourPortOneChannel;
                            break;
                        case IVFInfiniiSimState.Off:
                            m_InfiniiSimOptions.State = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.Off;
                            break;
                        case IVFInfiniiSimState.TwoPort:
                            m_InfiniiSimOptions.State = Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState.TwoPort;
                            break;
                    }
                }
            }

            public bool StateValid
            {
                get { return m_InfiniiSimOptions.StateValid; }
            }

            public string TransferFunction
            {
                get
                {
                    return m_InfiniiSimOptions.TransferFunction;
                }
                set
                {
                    m_InfiniiSimOptions.TransferFunction = value;
                }
            }

            public bool TransferFunctionValid
            {
                get { return m_InfiniiSimOptions.TransferFunctionValid; }
            }
        }
    }
}
