// Stands in for Agilent TM Framework's Hp81200 wrapper of the ParBERT 81250 VXIplug&play driver (a
// Windows driver talking to the ParBERT firmware server; not served). The firmware server and its
// systems live in this process: AddSystem sets up what the hardware reports (type, serial, modules
// and connectors). The wrapper keeps the settings it is given and answers from them: every setter
// stores its value and the matching ...Q returns it; ports, terminals, segments, the sequence and
// saved settings are kept per system; SystemStart/SystemStop set the run state, the PLL is locked,
// the analyser has counted nothing. A call the firmware rejects (unknown port, terminal, connector,
// setting or segment) queues an error for ErrorQuery and throws VxipnpException(-1074000633).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers
{
    /// <summary>
    /// Every group and clockGroup argument is ignored in this stub, whereas the driver passes them
    /// on to the firmware. All ports share one list per system, and connectors are addressed only
    /// by module and connector.
    /// </summary>
    public class Hp81200
    {
        /// <summary>Instrument error detected: the firmware's error queue tells which.</summary>
        public const int InstrumentErrorStatus = -1074000633;
        /// <summary>VI_ERROR_RSRC_NFOUND: no such firmware server or system.</summary>
        public const int ResourceNotFoundStatus = -1073807343;

        private class Node
        {
            public Dictionary<string, object> Values = new Dictionary<string, object>();
            public List<Node> Children = new List<Node>();

            public Node Clone()
            {
                Node clone = new Node { Values = new Dictionary<string, object>(Values) };
                clone.Children.AddRange(Children.Select(child => child.Clone()));
                return clone;
            }
        }

        private class ParBert
        {
            public string Type, Serial, Revision;
            public string[][] Connectors;
            public Node Setting = new Node();
            public string SettingName = "UNTITLED";
            public Dictionary<string, Node> Saved = new Dictionary<string, Node>();
            public Queue<KeyValuePair<int, string>> Errors = new Queue<KeyValuePair<int, string>>();
            public string State = "FINISHED";
            public List<string> OpenSegments = new List<string>();
        }

        private static readonly Dictionary<string, ParBert> s_Systems = new Dictionary<string, ParBert>();

        private string m_Server;
        private ParBert m_System;

        /// <summary>
        /// Sets up a ParBERT system on a firmware server. connectors[module - 1][connector - 1] is the
        /// short connector info, e.g. "E4861A, 13500 GENERATOR, ..."; module 1 is the clock module.
        /// </summary>
        public static void AddSystem(string server, string port, string system, string type, string serial, string revision, string[][] connectors)
        {
            lock (s_Systems)
                s_Systems[server + ":" + port + "/" + system] = new ParBert { Type = type, Serial = serial, Revision = revision, Connectors = connectors };
        }

        /// <summary>
        /// The resource, idQuery and reset arguments are ignored here, so nothing is opened,
        /// identified or reset. A VXIplug&amp;play init opens the resource, queries the
        /// instrument's identity when idQuery is true and resets it when reset is true.
        /// </summary>
        public Hp81200(string resource, bool idQuery, bool reset)
        {
        }

        #region Session
        public void Connect(string server, string port)
        {
            lock (s_Systems)
                if (!s_Systems.Keys.Any(key => key.StartsWith(server + ":" + port + "/")))
                    throw new VxipnpException(ResourceNotFoundStatus, "No ParBERT firmware server at " + server + ":" + port + ".");
            m_Server = server + ":" + port;
        }

        public void SystemSelect(string system, string application)
        {
            lock (s_Systems)
                if (m_Server == null || !s_Systems.TryGetValue(m_Server + "/" + system, out m_System))
                    throw new VxipnpException(ResourceNotFoundStatus, "No ParBERT system " + system + ".");
        }

        public void Close()
        {
            // Close only drops the reference to the selected system and releases no session; a
            // VXIplug&play close ends the driver's I/O session.
            m_System = null;
        }

        public void Reset()
        {
            m_System.Setting = new Node();
            m_System.SettingName = "UNTITLED";
        }

        /// <summary>Raw SCPI: the arguments are kept under the header.</summary>
        public void Call1(string scpi)
        {
            // The command is neither sent nor interpreted. It is only stored, so it changes no
            // other kept setting, whereas the driver passes it to the instrument.
            string[] parts = scpi.Split(new char[] { ' ' }, 2);
            Set(m_System.Setting, "Call1 " + parts[0], parts.Length > 1 ? parts[1] : "");
        }

        public void RevisionQuery(ref string driverRevision, ref string instrumentRevision)
        {
            driverRevision = typeof(Hp81200).Assembly.GetName().Version.ToString();
            instrumentRevision = m_System.Revision;
        }

        public void ErrorQuery(ref int errorNumber, ref string errorMessage)
        {
            // An empty queue gives 0 with an empty message here, whereas a SCPI instrument answers
            // 0,"No error".
            KeyValuePair<int, string> error = m_System.Errors.Count > 0 ? m_System.Errors.Dequeue() : new KeyValuePair<int, string>(0, "");
            errorNumber = error.Key;
            errorMessage = error.Value;
        }

        public void ErrorMessage(int status, ref string message)
        {
            // Only these two status codes are translated in this stub; a VXIplug&play
            // error_message also translates the other VISA and driver codes.
            if (status == InstrumentErrorStatus)
                message = "Instrument error detected";
            else if (status == ResourceNotFoundStatus)
                message = "Insufficient location information or resource not present in the system";
            else
                message = "Unknown status code " + status;
        }

        public void BeginTransaction()
        {
        }

        public void EndTransaction()
        {
        }
        #endregion

        #region System
        public void SystemInfoQ(string kind, int size, StringBuilder info)
        {
            Fill(info, kind == "SHOR" ? m_System.Type : m_System.Serial);
        }

        public void NrOfModulesQ(int clockGroup, ref int modules)
        {
            modules = m_System.Connectors.Length;
        }

        public void NrOfConnectorsQ(int clockGroup, int module, ref int connectors)
        {
            connectors = module <= m_System.Connectors.Length ? m_System.Connectors[module - 1].Length : 0;
        }

        public void ConnectorInfoQ(int clockGroup, int module, int connector, string kind, int size, StringBuilder info)
        {
            CheckConnector(module, connector);
            Fill(info, m_System.Connectors[module - 1][connector - 1]);
        }

        /// <summary>
        /// Only the reported run state changes: no pattern is generated or analysed, whereas a
        /// started ParBERT generates and analyses its sequence.
        /// </summary>
        public void SystemStart() { m_System.State = "RUNNING"; }
        public void SystemStop() { m_System.State = "FINISHED"; }
        public void SystemExpandedStateQ(StringBuilder state) { Fill(state, m_System.State); }
        public void SystemPllStateQ(StringBuilder state) { Fill(state, "LOCK"); }
        public void SystemTriggerInputSource(string source) { Set(m_System.Setting, "TriggerInputSource", source); }
        public void SystemTriggerInputSourceQ(StringBuilder source) { Fill(source, Get(m_System.Setting, "TriggerInputSource", "")); }
        public void SystemTriggerInputThreshold(double threshold) { Set(m_System.Setting, "TriggerInputThreshold", threshold); }
        public void SystemTriggerOutLevel(int output, double high, double low, double termVoltage, double termResistor) { Set(m_System.Setting, "TriggerOutLevel" + output, new double[] { high, low, termVoltage, termResistor }); }
        public void SystemTriggerOutDelay(int output, double delay) { Set(m_System.Setting, "TriggerOutDelay" + output, delay); }
        public void SystemTriggerOutSource(int output, string source) { Set(m_System.Setting, "TriggerOutSource" + output, source); }
        public void SystemTriggerOutSourceQ(int output, StringBuilder source) { Fill(source, Get(m_System.Setting, "TriggerOutSource" + output, "")); }
        public void SystemTriggerOutMux(int output, double mux) { Set(m_System.Setting, "TriggerOutMux" + output, mux); }
        public void SystemTriggerOutMuxQ(int output, ref double mux) { mux = Get(m_System.Setting, "TriggerOutMux" + output, 0.0); }
        public void SystemFrequency(double frequency) { Set(m_System.Setting, "Frequency", frequency); }
        public void SystemFrequencyQ(ref double frequency) { frequency = Get(m_System.Setting, "Frequency", 0.0); }
        public void SystemClkSource(string source) { Set(m_System.Setting, "ClkSource", source); }
        public void SystemClkSourceQ(StringBuilder source) { Fill(source, Get(m_System.Setting, "ClkSource", "")); }
        public void SystemExternClkMultiplier(double multiplier) { Set(m_System.Setting, "ExternClkMultiplier", multiplier); }
        public void SystemExternClkDivider(double divider) { Set(m_System.Setting, "ExternClkDivider", divider); }
        /// <summary>No clock is fed to the external clock input here.</summary>
        public void SystemExternClkDetectQ(ref double frequency) { frequency = 0; }
        public void SystemSwitch(string state) { Set(m_System.Setting, "Switch", state); }
        public void SystemMux(double mux) { Set(m_System.Setting, "Mux", mux); }
        public void SystemMuxQ(ref double mux) { mux = Get(m_System.Setting, "Mux", 0.0); }
        public void SegmResolutionMode(string mode) { Set(m_System.Setting, "SegmResolutionMode", mode); }
        public void SegmResolutionModeQ(StringBuilder mode) { Fill(mode, Get(m_System.Setting, "SegmResolutionMode", "")); }
        #endregion

        #region Ports
        /// <summary>Adds port number count + 1 of the kind INPUT_PORT or OUTPUT_PORT.</summary>
        public void PortCreation(string group, string kind, int terminals, string name)
        {
            Node port = new Node();
            port.Values["Type"] = kind;
            port.Values["Name"] = name;
            for (int i = 0; i < terminals; i++)
                port.Children.Add(NewTerminal(name + i));
            m_System.Setting.Children.Add(port);
        }

        public void PortDelete(string group, int port) { m_System.Setting.Children.Remove(Port(port)); }
        public void PortTypeQ(string group, int port, StringBuilder type) { Fill(type, Get(Port(port), "Type", "")); }
        public void NrOfPortsQ(string group, ref int ports) { ports = m_System.Setting.Children.Count; }
        public void NrOfTerminalsQ(string group, int port, ref int terminals) { terminals = Port(port).Children.Count; }
        public void PortInputState(int port, string state) { Set(Port(port), "InputState", state); }
        public void PortInputTermConfig(int port, string config) { Set(Port(port), "InputTermConfig", config); }
        public void PortOutputState(string group, int port, string state) { Set(Port(port), "OutputState", state); }
        public void PortOutputCompState(string group, int port, string state) { Set(Port(port), "OutputCompState", state); }
        public void PortOutputPolarity(string group, int port, string polarity) { Set(Port(port), "OutputPolarity", polarity); }
        public void PortOutputTermConfig(string group, int port, string config) { Set(Port(port), "OutputTermConfig", config); }
        public void PortSignalFormat(int port, string format) { Set(Port(port), "SignalFormat", format); }
        public void PortAmplOffsLevel(string group, int port, double amplitude, double offset, double termVoltage, double termResistor) { Set(Port(port), "Levels", new double[] { amplitude, offset, termVoltage, termResistor }); }
        public void PortHighLowLevel(string group, int port, double high, double low, double termVoltage, double termResistor) { Set(Port(port), "HighLowLevels", new double[] { high, low, termVoltage, termResistor }); }
        public void PortChaAddLowLevel(string group, int port, double low) { Set(Port(port), "ChaAddLowLevel", low); }
        public void PortLeadTraEdges(string group, int port, double leading, double trailing) { Set(Port(port), "Edges", new double[] { leading, trailing }); }
        public void PortChaAddLeadTraEdges(string group, int port, double leading, double trailing) { Set(Port(port), "ChaAddEdges", new double[] { leading, trailing }); }
        /// <summary>The sampling point of an analyser port is its delay.</summary>
        public void PortSamplEdgeCycles(int port, double cycles, double offset) { Set(Port(port), "Delay", Delay(cycles, offset)); }
        public void PortDelayCycles(string group, int port, double cycles, double offset) { Set(Port(port), "Delay", Delay(cycles, offset)); }
        public void PortDelayQ(string group, int port, ref double delay) { delay = Get(Port(port), "Delay", 0.0); }
        public void PortInputSweepDelay(int port, double delay) { Set(Port(port), "InputSweepDelay", delay); }
        public void PortDelCtrlState(string group, int port, string state) { Set(Port(port), "DelCtrlState", state); }
        public void PortDelCtrlStateQ(string group, int port, StringBuilder state) { Fill(state, Get(Port(port), "DelCtrlState", "")); }
        public void PortDelCtrlSensitivityQ(string group, int port, ref double sensitivity) { sensitivity = Get(Port(port), "DelCtrlSensitivity", 0.0); }
        public void PortDelCtrlDeviationQ(string group, int port, ref double deviation) { deviation = Get(Port(port), "DelCtrlDeviation", 0.0); }
        #endregion

        #region Terminals
        public void TerminalCreation(string group, int port, string name, int terminal)
        {
            Node parent = Port(port);
            if (terminal < 1 || terminal > parent.Children.Count + 1)
                InstrumentError("-222,\"Data out of range; terminal " + terminal + "\"");
            parent.Children.Insert(terminal - 1, NewTerminal(name));
        }

        /// <summary>connectors is "(@ggmmccc)": clock group, module and connector, e.g. "(@0102001)".</summary>
        public void TerminalConnect(string group, int port, int terminal, string connectors)
        {
            Match match = Regex.Match(connectors, @"^\(@\d\d(\d\d)(\d\d\d)\)$");
            if (!match.Success)
                InstrumentError("-222,\"Data out of range; connector " + connectors + "\"");
            Node node = Terminal(port, terminal);
            CheckConnector(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
            Set(node, "Connection", connectors);
        }

        public void TerminalConnectNameQ(string group, int port, int terminal, StringBuilder connectors) { Fill(connectors, Get(Terminal(port, terminal), "Connection", "(@)")); }
        public void TerminalDisconnect(string group, int port, int terminal) { Set(Terminal(port, terminal), "Connection", "(@)"); }
        public void TerminalDisconnectAll(string group, int port) { Port(port).Children.ForEach(terminal => Set(terminal, "Connection", "(@)")); }
        public void TerminalDelete(string group, int port, int terminal) { Port(port).Children.Remove(Terminal(port, terminal)); }
        public void TerminalNameListQ(string group, int port, int size, StringBuilder names) { Fill(names, string.Join(",", Port(port).Children.Select(terminal => terminal.Values["Name"]))); }
        public void TerminalInputState(int port, int terminal, string state) { Set(Terminal(port, terminal), "InputState", state); }
        public void TerminalInputTermConfig(int port, int terminal, string config) { Set(Terminal(port, terminal), "InputTermConfig", config); }
        public void TerminalOutputState(string group, int port, int terminal, string state) { Set(Terminal(port, terminal), "OutputState", state); }
        public void TerminalOutputCompState(string group, int port, int terminal, string state) { Set(Terminal(port, terminal), "OutputCompState", state); }
        public void TerminalOutputPolarity(string group, int port, int terminal, string polarity) { Set(Terminal(port, terminal), "OutputPolarity", polarity); }
        public void TerminalOutputTermConfig(string group, int port, int terminal, string config) { Set(Terminal(port, terminal), "OutputTermConfig", config); }
        public void TerminalSignalFormat(int port, int terminal, string format) { Set(Terminal(port, terminal), "SignalFormat", format); }
        public void TerminalAmplOffsLevel(string group, int port, int terminal, double amplitude, double offset, double termVoltage, double termResistor) { Set(Terminal(port, terminal), "Levels", new double[] { amplitude, offset, termVoltage, termResistor }); }
        public void TerminalHighLowLevel(string group, int port, int terminal, double high, double low, double termVoltage, double termResistor) { Set(Terminal(port, terminal), "HighLowLevels", new double[] { high, low, termVoltage, termResistor }); }
        public void TerminalChaAddLowLevel(string group, int port, int terminal, double low) { Set(Terminal(port, terminal), "ChaAddLowLevel", low); }
        public void TerminalLeadTraEdges(string group, int port, int terminal, double leading, double trailing) { Set(Terminal(port, terminal), "Edges", new double[] { leading, trailing }); }
        public void TerminalChaAddLeadTraEdges(string group, int port, int terminal, double leading, double trailing) { Set(Terminal(port, terminal), "ChaAddEdges", new double[] { leading, trailing }); }
        public void TerminalDelayCycles(string group, int port, int terminal, double cycles, double offset) { Set(Terminal(port, terminal), "Delay", Delay(cycles, offset)); }
        public void TerminalDelayQ(string group, int port, int terminal, ref double delay) { delay = Get(Terminal(port, terminal), "Delay", 0.0); }
        public void TerminalCableDelay(string group, int port, int terminal, double delay) { Set(Terminal(port, terminal), "CableDelay", delay); }
        public void TerminalCableDelayQ(string group, int port, int terminal, ref double delay) { delay = Get(Terminal(port, terminal), "CableDelay", 0.0); }
        public void TerminalDelCtrlState(string group, int port, int terminal, string state) { Set(Terminal(port, terminal), "DelCtrlState", state); }
        public void TerminalDelCtrlSensitivityQ(string group, int port, int terminal, ref double sensitivity) { sensitivity = Get(Terminal(port, terminal), "DelCtrlSensitivity", 0.0); }
        public void TerminalDelCtrlDeviationQ(string group, int port, int terminal, ref double deviation) { deviation = Get(Terminal(port, terminal), "DelCtrlDeviation", 0.0); }
        #endregion

        #region Connectors
        public void ConnectorOutputState(int clockGroup, int module, int connector, string state) { SetConnector(module, connector, "OutputState", state); }
        public void ConnectorOutputCompState(int clockGroup, int module, int connector, string state) { SetConnector(module, connector, "OutputCompState", state); }
        public void ConnectorOutputPolarity(int clockGroup, int module, int connector, string polarity) { SetConnector(module, connector, "OutputPolarity", polarity); }
        public void ConnectorChannelAddMode(int clockGroup, int module, int connector, string mode) { SetConnector(module, connector, "ChannelAddMode", mode); }
        public void ConnectorAmplOffsLevel(int clockGroup, int module, int connector, double amplitude, double offset, double termVoltage, double termResistor) { SetConnector(module, connector, "Levels", new double[] { amplitude, offset, termVoltage, termResistor }); }
        public void ConnectorCableDelay(int clockGroup, int module, int connector, double delay) { SetConnector(module, connector, "CableDelay", delay); }

        public void ConnectorCableDelayQ(int clockGroup, int module, int connector, ref double delay)
        {
            CheckConnector(module, connector);
            delay = Get(m_System.Setting, "Connector" + module + "." + connector + " CableDelay", 0.0);
        }
        #endregion

        #region Settings, segments and sequence
        public void SettingSave(string name)
        {
            m_System.Saved[name] = m_System.Setting.Clone();
            m_System.SettingName = name;
        }

        public void SettingLoad(string name)
        {
            Node saved;
            if (!m_System.Saved.TryGetValue(name, out saved))
                InstrumentError("-256,\"File name not found; setting " + name + "\"");
            m_System.Setting = saved.Clone();
            m_System.SettingName = name;
        }

        /// <summary>The setting language is not interpreted here: the imported text is kept.</summary>
        public void SettingImportFromBuffer(string setting)
        {
            Set(m_System.Setting, "Imported", setting);
            m_System.SettingName = "UNTITLED";
        }

        public void SettingImportFromFile(string fileName)
        {
            if (!File.Exists(fileName))
                InstrumentError("-256,\"File name not found; " + fileName + "\"");
            SettingImportFromBuffer(File.ReadAllText(fileName));
        }

        public void SettingCurrentNameQ(StringBuilder name) { Fill(name, m_System.SettingName); }

        /// <summary>Keeps the segment under its ":name:".</summary>
        public void SegmentLoadFromBuffer(string segment, string replace, string setting)
        {
            Match name = Regex.Match(segment, @":name:\s*(\S+)");
            if (!name.Success)
                InstrumentError("-102,\"Syntax error; segment without :name:\"");
            Set(m_System.Setting, "Segment " + name.Groups[1].Value, segment);
        }

        public void SegmentLoadFromFile(string fileName, string replace, string setting)
        {
            if (!File.Exists(fileName))
                InstrumentError("-256,\"File name not found; " + fileName + "\"");
            SegmentLoadFromBuffer(File.ReadAllText(fileName), replace, setting);
        }

        public void SegmentSaveToBuffer(string setting, string segment, int size, StringBuilder text) { Fill(text, Segment(segment)); }

        public void SegmentOpenQ(string segment, ref int handle)
        {
            Segment(segment);
            m_System.OpenSegments.Add(segment);
            handle = m_System.OpenSegments.Count;
        }

        /// <summary>Copies an open segment, e.g. to "LocalSegments/Capture", kept as "Capture".</summary>
        public void SegmentSave(int handle, string name)
        {
            Set(m_System.Setting, "Segment " + name.Substring(name.LastIndexOf('/') + 1), Segment(OpenSegment(handle)));
        }

        /// <summary>The number of vectors of a memory segment.</summary>
        public void SegmentPatternLengthQ(int handle, ref int length)
        {
            length = Vectors(Segment(OpenSegment(handle))).Length;
        }

        /// <summary>The first vector where the pattern starts, or -1.</summary>
        public void SegmentPatternFindFirstQ(int handle, string pattern, string mode, string logic, ref int rawPosition, ref int segmentIndex)
        {
            // The mode and logic arguments are ignored in this stub, whereas the driver passes
            // them on with the search. The pattern is matched as an exact ordinal substring of the
            // concatenated vectors.
            string[] vectors = Vectors(Segment(OpenSegment(handle)));
            string data = string.Concat(vectors);
            int position = data.IndexOf(pattern, StringComparison.Ordinal);
            rawPosition = position;
            segmentIndex = position < 0 || vectors.Length == 0 ? -1 : position / vectors[0].Length;
        }

        public void Sequence(string sequence) { Set(m_System.Setting, "Sequence", sequence); }
        public void SequenceQ(int size, StringBuilder sequence) { Fill(sequence, Get(m_System.Setting, "Sequence", "")); }
        public void SequenceControl(int control) { Set(m_System.Setting, "SequenceControl", control); }
        public void SequenceControlQ(ref int control) { control = Get(m_System.Setting, "SequenceControl", 0); }
        public void SequenceEvents(string events) { Set(m_System.Setting, "SequenceEvents", events); }
        public void SequenceEventsQ(int size, StringBuilder events) { Fill(events, Get(m_System.Setting, "SequenceEvents", "")); }
        #endregion

        #region Analyser
        public void AnalyzerCaptureMode() { Set(m_System.Setting, "AnalyzerMode", "CAPT"); }
        public void AnalyzerErrorCountMode(string mode) { Set(m_System.Setting, "AnalyzerMode", mode); }
        public void AnalyzerErrorCountReset(int port, int terminal) { Terminal(port, terminal); }

        /// <summary>No signal reaches the analyser here: nothing received, no errors.</summary>
        public void AnalyzerErrorCntPortResultsQ(int port, ref double receivedBits, ref double errorBits)
        {
            Port(port);
            receivedBits = 0;
            errorBits = 0;
        }

        public void AnalyzerErrorCountResultsQ(int port, int terminal, ref double receivedBits, ref double errorBits)
        {
            Terminal(port, terminal);
            receivedBits = 0;
            errorBits = 0;
        }
        #endregion

        #region State
        private static Node NewTerminal(string name)
        {
            Node terminal = new Node();
            terminal.Values["Name"] = name;
            return terminal;
        }

        private Node Port(int port)
        {
            if (port < 1 || port > m_System.Setting.Children.Count)
                InstrumentError("-222,\"Data out of range; port " + port + "\"");
            return m_System.Setting.Children[port - 1];
        }

        private Node Terminal(int port, int terminal)
        {
            Node parent = Port(port);
            if (terminal < 1 || terminal > parent.Children.Count)
                InstrumentError("-222,\"Data out of range; terminal " + terminal + "\"");
            return parent.Children[terminal - 1];
        }

        private void CheckConnector(int module, int connector)
        {
            if (module < 1 || module > m_System.Connectors.Length || connector < 1 || connector > m_System.Connectors[module - 1].Length)
                InstrumentError("-222,\"Data out of range; module " + module + " connector " + connector + "\"");
        }

        private void SetConnector(int module, int connector, string key, object value)
        {
            CheckConnector(module, connector);
            Set(m_System.Setting, "Connector" + module + "." + connector + " " + key, value);
        }

        private string Segment(string name)
        {
            string segment = Get(m_System.Setting, "Segment " + name, (string)null);
            if (segment == null)
                InstrumentError("-224,\"Illegal parameter value; segment " + name + "\"");
            return segment;
        }

        private string OpenSegment(int handle)
        {
            if (handle < 1 || handle > m_System.OpenSegments.Count)
                InstrumentError("-222,\"Data out of range; segment handle " + handle + "\"");
            return m_System.OpenSegments[handle - 1];
        }

        private static string[] Vectors(string segment)
        {
            Match vectors = Regex.Match(segment, @":vectors:\s*\{([^}]*)\}");
            return vectors.Groups[1].Value.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>cycles clock periods plus offset seconds.</summary>
        private double Delay(double cycles, double offset)
        {
            return cycles == 0 ? offset : cycles / Get(m_System.Setting, "Frequency", 0.0) + offset;
        }

        private void InstrumentError(string error)
        {
            string[] parts = error.Split(new char[] { ',' }, 2);
            m_System.Errors.Enqueue(new KeyValuePair<int, string>(int.Parse(parts[0]), parts[1]));
            throw new VxipnpException(InstrumentErrorStatus, "Instrument error detected");
        }

        private static void Set(Node node, string key, object value)
        {
            node.Values[key] = value;
        }

        private static T Get<T>(Node node, string key, T absent)
        {
            object value;
            return node.Values.TryGetValue(key, out value) ? (T)value : absent;
        }

        private static void Fill(StringBuilder text, string value)
        {
            text.Length = 0;
            text.Append(value);
        }
        #endregion
    }
}
