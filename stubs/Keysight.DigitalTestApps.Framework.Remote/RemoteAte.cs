// Stands in for the scope compliance application behind its remote API (not served): the object
// the application serves over .NET Remoting on 127.0.0.1:9950 (tests create it in-process). It
// keeps state and answers from it, with no scripted results:
// - it offers the tests given by AddTest; having no signal to measure, a test measures one
//   configuration variable: its value is what SetConfig gave that variable (never set: NaN),
//   passed when it lies within the test's limits;
// - Run measures the selected tests it offers; each test keeps its worst result (with StoreMode
//   other than "Worst" its last one), the test run last comes last; each result has an image
//   (report_files/Test<id>_<n>.png in the disk folder) and a ComplianceReporter XML record holding
//   the configuration in effect; results go with ClearAllResults or a new project;
// - prompts (ShowMessage, and "All selected tests complete." after a run outside a virtual run)
//   go to the client's AteEventSink while it redirects them and they are not suppressed; else
//   they take their default button;
// - projects are files in the disk folder (the scope path C:\a\b.proj is <disk>/a/b.proj);
// - the switch matrix has no paths set up; no options or licences are reported.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Linq;
#if AGILENT
using Agilent.Infiniium.AppFW.Remote.Advanced;
using Agilent.Infiniium.AppFW.Remote.Exceptions;
#else
using Keysight.DigitalTestApps.Framework.Remote.Advanced;
using Keysight.DigitalTestApps.Framework.Remote.Exceptions;
#endif

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    public class RemoteAte : MarshalByRefObject, IRemoteAte, IDisposable
    {
        private class TestDefinition
        {
            public TestInfo Info;
            public string Parameter;
            public string Units;
            public double Min;
            public double Max;
        }

        [Serializable]
        private class StoredResult
        {
            public MeasurementResult Result;
            public double Margin;
            public string Xml;
        }

        /// <summary>What a project holds.</summary>
        [Serializable]
        private class Project
        {
            public Dictionary<string, string> Configs = new Dictionary<string, string>();
            public int[] SelectedTests = new int[0];
            public Dictionary<int, InfiniiSimOptions> InfiniiSim = new Dictionary<int, InfiniiSimOptions>();
            public bool SwitchMatrixOn;
            public List<StoredResult> Results = new List<StoredResult>();
        }

        private readonly string m_Name;
        private readonly Version m_Version;
        private readonly string m_Disk;
        private readonly TcpChannel m_Channel;
        private readonly List<TestDefinition> m_Tests = new List<TestDefinition>();
        private readonly object m_RunLocker = new object();
        private Project m_Project = new Project();
        private AteEventSink m_Sink;
        private string m_StoreMode = "Worst";
        private volatile bool m_Stop;
        private bool m_VirtualRunEnabled;
        private bool m_VirtualRun;
        private int m_ImageCount;
        private string m_SwitchModel;
        private string m_SwitchAddress;

        /// <summary>Starts serving on 127.0.0.1; disk: the folder that stands for the scope's disk.</summary>
        public RemoteAte(string applicationName, Version applicationVersion, string disk)
        {
            m_Name = applicationName;
            m_Version = applicationVersion;
            m_Disk = Path.GetFullPath(disk);
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            Hashtable properties = new Hashtable();
            properties["name"] = "RemoteAte";
            properties["port"] = RemoteAteUtilities.Port;
            properties["bindTo"] = "127.0.0.1";
            m_Channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
            ChannelServices.RegisterChannel(m_Channel, false);
            RemotingServices.Marshal(this, RemoteAteUtilities.ObjectUri);
        }

        /// <summary>Offers a test that measures the configuration variable parameter against [min, max].</summary>
        public void AddTest(int id, string name, string description, string parameter, string units, double min, double max)
        {
            m_Tests.Add(new TestDefinition { Info = new TestInfo { ID = id, Name = name, Description = description }, Parameter = parameter, Units = units, Min = min, Max = max });
        }

        /// <summary>Shows a prompt as the application's user interface would; returns it answered.</summary>
        public MessageEventArgs ShowMessage(MessageEventArgs args)
        {
            AteEventSink sink = m_Sink;
            if (sink != null && !SuppressMessages && !(args.DataRequired ? SuppressDataInputMessages : SuppressSimpleMessages))
            {
                try
                {
                    return sink.Deliver(args);
                }
                catch (Exception)
                {
                    // client gone: answered as if suppressed
                }
            }
            DialogResult[][] buttons = { new[] { DialogResult.OK }, new[] { DialogResult.OK, DialogResult.Cancel },
                new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }, new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                new[] { DialogResult.Yes, DialogResult.No }, new[] { DialogResult.Retry, DialogResult.Cancel } };
            DialogResult[] choice = buttons[(int)args.Buttons];
            args.Response = choice[Math.Min((int)args.DefaultButton / 256, choice.Length - 1)];
            return args;
        }

        /// <summary>Called by AteEventSink.RedirectMessagesToClient.</summary>
        public void SetMessageSink(AteEventSink sink)
        {
            m_Sink = sink;
        }

        public void Dispose()
        {
            RemotingServices.Disconnect(this);
            m_Channel.StopListening(null);
            ChannelServices.UnregisterChannel(m_Channel);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        #region IRemoteAte
        public string ApplicationName
        {
            get { return m_Name; }
        }

        public Version ApplicationVersion
        {
            get { return m_Version; }
        }

        public CustomPromptAction ConnectionPromptAction { get; set; }

        public bool DebugMode { get; set; }

        public bool SuppressMessages { get; set; }

        public bool SuppressSimpleMessages { get; set; }

        public bool SuppressDataInputMessages { get; set; }

        public int[] SelectedTests
        {
            get { return m_Project.SelectedTests; }
            set { m_Project.SelectedTests = value ?? new int[0]; }
        }

        public bool Running { get; private set; }

        public bool SwitchMatrixOn
        {
            get { return m_Project.SwitchMatrixOn; }
            set { m_Project.SwitchMatrixOn = value; }
        }

#if AGILENT
        public TestInfo[] AvailableTests
        {
            get { return m_Tests.Select(t => t.Info).ToArray(); }
        }

        public ConfigInfo[] ConfigsInfo
        {
            get { return GetConfigsInfo(); }
        }
#else
        public string StoreMode
        {
            get { return m_StoreMode; }
            set { m_StoreMode = value; }
        }

        public object GetAllOptions(string name)
        {
            return GetCurrentOptions(name);
        }

        public object GetCurrentOptions(string name)
        {
            if (name == "ConfigsInfo")
                return GetConfigsInfo();
            if (name == "TestsInfo")
                return m_Tests.Select(t => t.Info).ToArray();
            throw new ArgumentException("Unknown option list \"" + name + "\".");
        }
#endif

        /// <summary>The virtual run commands: a virtual run spans several runs and ends with one completion prompt.</summary>
        public void ExecuteArsl(string command)
        {
            string[] words = command.Split(' ');
            if (words[0] == "VirtualRunEnabled" && words.Length == 2)
            {
                m_VirtualRunEnabled = bool.Parse(words[1]);
            }
            else if (words[0] == "VirtualRunStarting" && m_VirtualRunEnabled)
            {
                m_VirtualRun = true;
            }
            else if (words[0] == "VirtualRunEnded" && m_VirtualRun)
            {
                m_VirtualRun = false;
                ShowCompletion();
            }
            else
            {
                throw new InvalidOperationException("ARSL command \"" + command + "\" is not available.");
            }
        }

        public void SetConfig(string variable, string value)
        {
            m_Project.Configs[variable] = value;
        }

        /// <summary>"" for a variable never set.</summary>
        public string GetConfig(string variable)
        {
            string value;
            return m_Project.Configs.TryGetValue(variable, out value) ? value : "";
        }

        public void ClearAllResults()
        {
            m_Project.Results.Clear();
        }

        public void SetInfiniiSimSettings(int channel, InfiniiSimOptions options)
        {
            if (channel < 1 || channel > 4)
                throw new ArgumentOutOfRangeException("channel", channel, "The scope has channels 1 to 4.");
            m_Project.InfiniiSim[channel] = options;
        }

        public void NewProject(bool discardUnsaved)
        {
            NewProjectCustom(new NewProjectOptions { DiscardUnsaved = discardUnsaved });
        }

        /// <summary>The stand-in has no acquisition or PrecisionProbe setup to preserve.</summary>
        public void NewProjectCustom(NewProjectOptions options)
        {
            Project project = new Project();
            if (options.PreserveInfiniiSim)
                project.InfiniiSim = m_Project.InfiniiSim;
            if (options.PreserveSwitchMatrix)
                project.SwitchMatrixOn = m_Project.SwitchMatrixOn;
            m_Project = project;
        }

        public void OpenProject(string fullPath)
        {
            OpenProjectCustom(new OpenProjectOptions { FullPath = fullPath, UseSavedTestSelection = true });
        }

        public void OpenProjectCustom(OpenProjectOptions options)
        {
            Project project;
            using (FileStream file = File.OpenRead(DiskPath(options.FullPath)))
            {
                project = (Project)new BinaryFormatter().Deserialize(file);
            }
            if (!options.UseSavedTestSelection)
                project.SelectedTests = m_Project.SelectedTests;
            m_Project = project;
        }

        public void SaveProject(string fullPath)
        {
            Save(DiskPath(fullPath));
        }

        public void SaveProjectCustom(SaveProjectOptions options)
        {
            string path = DiskPath(options.BaseDirectory + "\\" + options.Name + "\\" + options.Name + ".proj");
            if (File.Exists(path) && !options.OverwriteExisting)
                throw new IOException("The project " + path + " exists.");
            Save(path);
        }

        public void Run()
        {
            lock (m_RunLocker)
            {
                m_Stop = false;
                Running = true;
                try
                {
                    foreach (int id in m_Project.SelectedTests)
                    {
                        if (m_Stop)
                            throw new TestCancelledException("The run was stopped.");
                        TestDefinition test = m_Tests.Find(t => t.Info.ID == id);
                        if (test != null)
                            Measure(test);
                    }
                }
                finally
                {
                    Running = false;
                }
                if (!m_VirtualRun)
                    ShowCompletion();
            }
        }

        public void Stop()
        {
            m_Stop = true;
        }

        public ResultContainer GetResults()
        {
            return GetResultsCustom(new ResultOptions());
        }

        public ResultContainer GetResultsCustom(ResultOptions options)
        {
            List<StoredResult> results = m_Project.Results.FindAll(r => options.TestIds == null || options.TestIds.Contains(r.Result.TestId));
            ResultContainer container = new ResultContainer();
#if AGILENT
            container.WorstResults = results.Select(r => r.Result).ToArray();
#else
            container.ExtremeResults = results.Select(r => r.Result).ToArray();
#endif
            if (options.IncludeXmlData)
                container.XmlResults = new XElement("ComplianceReporter", new XElement("TestResults", results.Select(r => XElement.Parse(r.Xml)))).ToString();
            return container;
        }

        /// <summary>Only the images of the results held.</summary>
        public FileStream GetRemoteFile(string fullPath)
        {
            if (!m_Project.Results.Exists(r => r.Result.ImageFiles.Contains(fullPath)) || !File.Exists(fullPath))
                throw new FileNotFoundException("No file " + fullPath + " on the scope.", fullPath);
            return new FileStream(fullPath, FileMode.Open, FileAccess.Read);
        }

        public SwitchMatrixNormalizationMode SwitchMatrixGetPathNormMode(string port1, string port2)
        {
            return SwitchMatrixNormalizationMode.None;
        }

        /// <summary>null: no such path.</summary>
        public PrecisionProbeOptions SwitchMatrixGetPathPrecisionProbe(string port1, string port2)
        {
            return null;
        }

        /// <summary>null: no such path.</summary>
        public InfiniiSimOptions SwitchMatrixGetPathInfiniiSim(string port1, string port2)
        {
            return null;
        }

        public void SwitchMatrixSelectModeAuto(string model)
        {
            if (!SwitchMatrixOn)
                throw new InvalidOperationException("The switch matrix is off.");
            m_SwitchModel = model;
        }

        public void SwitchMatrixConnectToInstrument(int slot, string address)
        {
            if (m_SwitchModel == null)
                throw new InvalidOperationException("No switch matrix model selected.");
            m_SwitchAddress = address;
        }
        #endregion

        private ConfigInfo[] GetConfigsInfo()
        {
            return m_Project.Configs.Select(c => new ConfigInfo { Variable = c.Key, Label = c.Key, Values = new[] { c.Value }, Description = "" }).ToArray();
        }

        private void ShowCompletion()
        {
            ShowMessage(new MessageEventArgs { Caption = "[Remote]" + m_Name, Message = "All selected tests complete.", Buttons = MessageBoxButtons.OK, Icon = MessageBoxIcon.Information });
        }

        private void Measure(TestDefinition test)
        {
            double value;
            if (!double.TryParse(GetConfig(test.Parameter), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                value = double.NaN;
            double margin = Math.Min(value - test.Min, test.Max - value);
            string text = value.ToString("R", CultureInfo.InvariantCulture) + " " + test.Units;
            string image = Path.Combine(m_Disk, "report_files", "Test" + test.Info.ID + "_" + ++m_ImageCount + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            using (Bitmap bitmap = new Bitmap(400, 60))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Black);
                graphics.DrawString(test.Info.Name + ": " + text, SystemFonts.DefaultFont, margin >= 0 ? Brushes.LightGreen : Brushes.Red, 4, 20);
                bitmap.Save(image, ImageFormat.Png);
            }
            StoredResult result = new StoredResult { Margin = margin };
            result.Result = new MeasurementResult
            {
                TestId = test.Info.ID, ParameterName = test.Info.Name, ActualValue = value, ActualText = text, Units = test.Units, Passed = margin >= 0,
                ImageFiles = new[] { image }, ExtraData = new[] { new ExtraDataPoint { Name = "Margin", ActualValue = margin, ActualText = margin.ToString("R", CultureInfo.InvariantCulture) + " " + test.Units, Units = test.Units } }
            };
            string limits = test.Min.ToString("R", CultureInfo.InvariantCulture) + " " + test.Units + " <= VALUE <= " + test.Max.ToString("R", CultureInfo.InvariantCulture) + " " + test.Units;
            result.Xml = new XElement("Result",
                new XElement("TestID", test.Info.ID),
                new XElement("TestDescription", new XElement("TestDescriptor", limits), new XElement("TestReference", test.Info.Description), new XElement("ShortTestDescriptor", "VALUE = " + text)),
                new XElement("TrialSummary", new XElement("SummaryActualDescriptor", test.Info.Name), new XElement("SummaryActualValue", text),
                    new XElement("Pass", result.Result.Passed), new XElement("Margin", margin.ToString("R", CultureInfo.InvariantCulture))),
                new XElement("ReportedTestTrials", new XElement("TrialResults", new XElement("Reference", new XElement("TrialNum", 0),
                    new XElement("ReportedTestTrialItems", m_Project.Configs.Select(c => new XElement("Item", new XElement("ActualDescriptor", c.Key), new XElement("ActualValue", c.Value)))),
                    new XElement("ReportedTestTrialComplianceItems", new XElement("Item", new XElement("ActualDescriptor", test.Parameter),
                        new XElement("DoubleActualValue", value.ToString("R", CultureInfo.InvariantCulture)), new XElement("Units", test.Units),
                        new XElement("ImageFile", image), new XElement("ImageCaption", test.Info.Name))))))).ToString();

            int index = m_Project.Results.FindIndex(r => r.Result.TestId == test.Info.ID);
            if (index >= 0)
            {
                StoredResult old = m_Project.Results[index];
                m_Project.Results.RemoveAt(index);
                // an equal or worse result replaces the held one
                if (m_StoreMode == "Worst" && Rank(old) < Rank(result))
                    result = old;
            }
            m_Project.Results.Add(result);
        }

        /// <summary>The margin to the nearer limit; a missing value (NaN) is worst.</summary>
        private static double Rank(StoredResult result)
        {
            return double.IsNaN(result.Margin) ? double.NegativeInfinity : result.Margin;
        }

        private void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
            {
                new BinaryFormatter().Serialize(file, m_Project);
            }
        }

        private string DiskPath(string scopePath)
        {
            string path = scopePath.Replace('\\', '/');
            if (path.Length > 1 && path[1] == ':')
                path = path.Substring(2);
            return Path.Combine(m_Disk, path.TrimStart('/'));
        }
    }
}
