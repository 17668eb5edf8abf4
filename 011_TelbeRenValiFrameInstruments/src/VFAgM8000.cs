using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.VisaInstrument;
using System.Threading;
using System.IO;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8000
        : VFVisaInstrument,
        TelbeRen.ValiFrame.Instruments.IVFStimulus
    {
        private bool m_SimulationMode = false;

        /// <summary>
        /// Stays at the enum default until SetSymbolPreset is called. That method rewrites
        /// sequences only when the new preset differs from this stored value.
        /// </summary>
        private JBertSymbolFramePresetE m_SymbolPreset;
        private ILinkTrainingConfiguration m_LinkTrainingConfig;
        private M8000SequenceControl m_SequenceControl;

        /// <summary>
        /// Applies to every WaitForRunning call made without an explicit time-out, including the
        /// calls from SetSequence and Preset.
        /// </summary>
        private TimeSpan m_RunningStateTimeOut = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Time-out for the stimulus generator reaching running state after input signal change. This is only used when polling with the wait-for-running method.
        /// </summary>
        public TimeSpan RunningStateTimeOut { get { return m_RunningStateTimeOut; } set { m_RunningStateTimeOut = value; } }

        /// <summary>
        /// Indicates when the signal generator is simulating instead of connecting to a real instrument.
        /// </summary>
        public bool SimulationMode => m_SimulationMode;

        private M8000GranularityE m_Granularity = M8000GranularityE._80;
        /// <summary>
        /// The M8000 systems clock granularity. 
        /// </summary>
        public M8000GranularityE Granularity { get { return m_Granularity; } set { m_Granularity = value; } }

        /// <summary>
        /// The current J-BERT symbol width (i.e. number of bits per symbol).
        /// </summary>
        public int SymbolWidth
        {
            get
            {
                // Maps the granularity setting to the symbol width in bits. The default label is
                // stacked on the _64 case, so any value not listed yields a width of 1.
                switch(m_Granularity)
                {
                    default:
                    case M8000GranularityE._64: return 1;
                    case M8000GranularityE._66: return 66;
                    case M8000GranularityE._80: return 10;
                    case M8000GranularityE._130: return 130;
                    case M8000GranularityE._132: return 132;
                }
            }
        }

        /// <summary>
        /// Returns the currently defined symbol preset type.
        /// </summary>
        public JBertSymbolFramePresetE SymbolPreset { get { return m_SymbolPreset; } }

        /// <summary>
        /// The configuration used for the remote K28.5 mask controlled linktraining feature of the J-BERT M8020A. 
        /// </summary>
        public ILinkTrainingConfiguration LinkTrainingConfig { get { return m_LinkTrainingConfig; } set { m_LinkTrainingConfig = value; } }

        /// <summary>
        /// The calculated sequences for the system-level insertion-loss, residual jitter, or no-system-level distortion. 
        /// </summary>
        public M8000SequenceControl SequenceControl { get { return m_SequenceControl; } set { m_SequenceControl = value; } }

        private readonly string m_DataOutSequenceName = "VFDataOutSequence";
        /// <summary>
        /// Returns the VFDataOutSequence name used by the stimulus.
        /// </summary>
        public string DataOutSequenceName { get { return m_DataOutSequenceName; } }

        private readonly string m_DataInSequenceName = "VFDataInSequence";
        /// <summary>
        /// Returns the VFDataInSequence name used by the stimulus.
        /// </summary>
        public string DataInSequenceName { get { return m_DataInSequenceName; } }

        /// <summary>
        /// Holds every known channel, both hardware channels and groups created by
        /// DefineChannelGroup. It is rebuilt by CreateChannelLists on connect and by
        /// CreateOfflineChannelLists in the constructor.
        /// </summary>
        private List<VFAgM8000Channel> m_Channels = new List<VFAgM8000Channel>();

        /// <summary>
        /// Taken from the first System channel of module 1 in the offline list. It is not refreshed
        /// on connect, so BreakSequence always targets "M1.System".
        /// </summary>
        private string m_SystemIdentifier;
        /// <summary>
        /// Taken from the offline ClkGen channel of module 1, so it is "M1.ClkGen". All frequency
        /// commands target this clock generator.
        /// </summary>
        private string m_ClkGenIdentifier;

        /// <summary>
        /// Returns the type of a VFAgM8000Channel the channel parameter represent.
        /// </summary>
        /// <param name="channel">The enum representation of a VFAgM8000Channel.</param>
        /// <returns>The type of the VFAgM8000Channel.</returns>
        private Type GetChannelType(M8000ChannelTypeE channel)
        {
            // Several channel kinds share a concrete class. SysOut and CtrlOut both map to
            // VFAgM8000OutChannel, and SysIn and CtrlIn both map to VFAgM8000InChannel. Because of
            // this, a lookup by type alone cannot tell them apart, so the identifier has to
            // separate them.
            switch(channel)
            {
                case M8000ChannelTypeE.DataOut: return typeof(VFAgM8000DataOutChannel);
                case M8000ChannelTypeE.SysOut: return typeof(VFAgM8000OutChannel);
                case M8000ChannelTypeE.CtrlOut: return typeof(VFAgM8000OutChannel);
                case M8000ChannelTypeE.ClkOut: return typeof(VFAgM8000ClkOutChannel);
                case M8000ChannelTypeE.TrigOut: return typeof(VFAgM8000TrigOutChannel);
                case M8000ChannelTypeE.DataIn: return typeof(VFAgM8000DataInChannel);
                case M8000ChannelTypeE.CtrlIn: return typeof(VFAgM8000InChannel);
                case M8000ChannelTypeE.SysIn: return typeof(VFAgM8000InChannel);
                case M8000ChannelTypeE.ClkGen: return typeof(VFAgM8000ClkGenChannel);
                case M8000ChannelTypeE.System: return typeof(VFAgM8000SystemChannel);
                case M8000ChannelTypeE.Simulation: return typeof(VFAgM8000SimulationChannel);
            }
            // An enum value that is not listed falls back to the base class. GetChannel then
            // matches only channels that are exactly of the base type, such as groups defined with
            // the base type.
            return typeof(VFAgM8000Channel);
        }

        /// <summary>
        /// Defines the VFAgM8000Channels lists. Is called by the Connect() method.
        /// </summary>
        private void CreateChannelLists()
        {
            // Get all identifiers.
            string channelResponse = QueryString(":SYST:INF:IDEN?");
            // This response is not used when building the list, so user-defined groups on the
            // instrument are not added to m_Channels.
            string groupResponse = QueryString(":SYST:INF:GRO:USER?");

            // Clears all lists.
            m_Channels.Clear();

            // Format the response so that we end up with a list of available channels.
            string temp = channelResponse.TrimStart('(');
            // The identifier response is a parenthesised, comma-separated list, for example
            // "(M1.DataOut1,M1.System)". After the parentheses are trimmed it becomes two
            // identifiers. Any identifiers that carry surrounding quotes keep them.
            string parsedString = temp.TrimEnd(')');
            List<string> identifiers = new List<string>(parsedString.Split(','));
            // Sorting makes the channel order deterministic, for example M1 before M2 and DataOut1
            // before DataOut2. The per-channel loops in Connect and SetAmplitude visit channels in
            // this order.
            identifiers.Sort();

            // Creates the appropriate instances and adds them to the right lists.
            foreach(string identifier in identifiers)
            {
                // Check if is the VFAgM8000DataOutChannel.
                if (identifier.Contains("DataOut"))
                {
                    // The order of the checks matters because Contains matches substrings. An
                    // identifier that matches none of the tests is skipped and gets no channel
                    // object.
                    m_Channels.Add(new VFAgM8000DataOutChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000OutChannel.
                else if (identifier.Contains("CtrlOut") || identifier.Contains("SysOut"))
                {
                    m_Channels.Add(new VFAgM8000OutChannel(this, identifier, false));
               }
                // Check if is the VFAgM8000ClkOutChannel.
                else if (identifier.Contains("ClkOut"))
                {
                    m_Channels.Add(new VFAgM8000ClkOutChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000TrigOutChannel.
                else if (identifier.Contains("TrigOut"))
                {
                    m_Channels.Add(new VFAgM8000TrigOutChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000ClkGenChannel.
                else if (identifier.Contains("ClkGen"))
                {
                    m_Channels.Add(new VFAgM8000ClkGenChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000SystemChannel.
                else if (identifier.Contains("System"))
                {
                    m_Channels.Add(new VFAgM8000SystemChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000InChannel.
                else if (identifier.Contains("CtrlIn") || identifier.Contains("SysIn"))
                {
                    m_Channels.Add(new VFAgM8000InChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000DataInChannel.
                else if (identifier.Contains("DataIn"))
                {
                    m_Channels.Add(new VFAgM8000DataInChannel(this, identifier, false));
                }
                // Check if is the VFAgM8000SimulationChannel.
                else if (identifier.Contains("Simulation"))
                {
                    m_Channels.Add(new VFAgM8000SimulationChannel(this, identifier, false));
                }
            }
        }

        /// <summary>
        /// Creates a list of default channels for Offline mode.
        /// </summary>
        private void CreateOfflineChannelLists()
        {
            m_Channels.Clear();
            // This is a fixed two-module layout used while no instrument is connected, so lookups
            // such as GetChannel(System, 1) in the constructor succeed. Connect replaces it with
            // the instrument's real list.
            m_Channels.Add(new VFAgM8000DataOutChannel(this, "M1.DataOut1", false));
            m_Channels.Add(new VFAgM8000DataOutChannel(this, "M1.DataOut2", false));
            m_Channels.Add(new VFAgM8000OutChannel(this, "M1.CtrlOutA", false));
            m_Channels.Add(new VFAgM8000OutChannel(this, "M1.SysOutA", false));
            m_Channels.Add(new VFAgM8000OutChannel(this, "M1.SysOutB", false));
            m_Channels.Add(new VFAgM8000ClkOutChannel(this, "M1.ClkOut", false));
            m_Channels.Add(new VFAgM8000TrigOutChannel(this, "M1.TrigOut", false));
            m_Channels.Add(new VFAgM8000ClkGenChannel(this, "M1.ClkGen", false));
            m_Channels.Add(new VFAgM8000SystemChannel(this, "M1.System", false));
            m_Channels.Add(new VFAgM8000InChannel(this, "M1.CtrlInA", false));
            m_Channels.Add(new VFAgM8000InChannel(this, "M1.CtrlInB", false));
            m_Channels.Add(new VFAgM8000InChannel(this, "M1.SysInA", false));
            m_Channels.Add(new VFAgM8000InChannel(this, "M1.SysInB", false));
            m_Channels.Add(new VFAgM8000DataInChannel(this, "M1.DataIn1", false));
            m_Channels.Add(new VFAgM8000DataInChannel(this, "M1.DataIn2", false));
            m_Channels.Add(new VFAgM8000SimulationChannel(this, "M1.Simulation1", false));
            m_Channels.Add(new VFAgM8000SimulationChannel(this, "M1.Simulation2", false));

            // Module 2 carries only data outputs and a system channel in the offline layout.
            m_Channels.Add(new VFAgM8000DataOutChannel(this, "M2.DataOut1", false));
            m_Channels.Add(new VFAgM8000DataOutChannel(this, "M2.DataOut2", false));
            m_Channels.Add(new VFAgM8000SystemChannel(this, "M2.System", false));
        }

        public VFAgM8000()
            : base("Keysight M8020A J-BERT")
        {
            (m_company as VFParameter<string>).Value = "Keysight Technologies";
            (m_model as VFParameter<string>).Value = "M8020A J-BERT";
            CreateOfflineChannelLists();
            // The "as" cast yields null if the offline list ever lacks M1.System, and reading
            // Identifier would then throw. These two entries must stay in
            // CreateOfflineChannelLists.
            m_SystemIdentifier = (GetChannel(M8000ChannelTypeE.System, 1, 0) as VFAgM8000SystemChannel).Identifier;
            m_ClkGenIdentifier = (GetChannel(M8000ChannelTypeE.ClkGen, 1, 0) as VFAgM8000ClkGenChannel).Identifier;
        }

        /// <summary>
        /// Connects and resets to M8000 system using the provided address and time-out and automatically creates a list of all M8000 Channels.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="timeOut">The time out.</param>
        /// <param name="queryIdentity">if set to <c>true</c> [query identity].</param>
        /// <param name="performReset">if set to <c>true</c> [perform reset].</param>
        /// <exception cref="System.ApplicationException">Could not connect to M8000 system.</exception>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            try
            { 
                // The base connect has to run first. Company, Options and all the queries below
                // need the open session.
                base.Connect(address, timeOut, queryIdentity, performReset);
                // Only the display name is adjusted to the vendor string the instrument reports;
                // the model logic is the same for both.
                if(Company.Contains("Agilent"))
                {
                    Name = "Agilent M8020A J-BERT";
                }
                else if(Company.Contains("Keysight"))
                {
                    Name = "Keysight M8020A J-BERT";
                }

                // Cached once per connect. IsOptionInstalled reads only this copy and never
                // queries again.
                m_Options = QueryString("*OPT?");

                CreateChannelLists();
                // A Simulation channel with index 1 resolves to "M1.Simulation1". The instrument
                // reports this channel only when it runs without hardware, which switches the
                // driver into simulation mode. The flag is never cleared on a later connect.
                if(GetChannel(M8000ChannelTypeE.Simulation,1,1) != null)
                {
                    m_SimulationMode = true;
                }
                
                // Each channel connects only after the list is rebuilt, so every channel object
                // refers to an identifier that the instrument reported.
                foreach(var channel in m_Channels)
                {
                    channel.Connect();
                }
            }
            catch(Exception e)
            {
                // Any failure during connecting, listing or per-channel setup is wrapped, so
                // callers see a single exception type with the cause in InnerException.
                throw new System.ApplicationException("Could not connect to M8000 system.", e);
            }
        }

        /// <summary>
        /// Disconnects from the M8000 system.
        /// </summary>
        public override void Disconnect()
        {
            // Channels are disconnected before the base session closes, because they may still
            // need the connection to release their state.
            foreach (var channel in m_Channels)
            {
                channel.Disconnect();
            }
            base.Disconnect();
        }

        /// <summary>
        /// Checks if a M8000 option is installed.
        /// </summary>
        /// <param name="option">The M8000 option.</param>
        /// <returns>True if the option is installed, false if it is not.</returns>
        public bool IsOptionInstalled(M8000OptionE option)
        {
            String optionResponse = m_Options;
            // A demo option, simulation mode or offline use reports every option as present, so
            // feature checks never block in those modes. When neither connected nor offline,
            // m_Options may still be null and Contains would throw.
            if(optionResponse.Contains("DEM") || SimulationMode || Offline)
            {
                return true;
            }

            switch(option)
            {
                // Each feature is accepted under either option code, for example the 16G code also
                // satisfies the 8G generator check. The non-short-circuit | and & operators
                // evaluate every Contains, which gives the same result here.
                case M8000OptionE.Generator8G: return optionResponse.Contains("G08") | optionResponse.Contains("G16");
                case M8000OptionE.Generator16G: return optionResponse.Contains("G16") | optionResponse.Contains("U16");
                case M8000OptionE.Analyzer8G: return optionResponse.Contains("C08") | optionResponse.Contains("C16") | optionResponse.Contains("UED");
                // The 16G analyzer is satisfied by C16 alone, or by UED together with a 16G
                // generator option.
                case M8000OptionE.Analyzer16G: return optionResponse.Contains("C16") | (optionResponse.Contains("UED") & (optionResponse.Contains("G16") | optionResponse.Contains("U16")));
                case M8000OptionE.SecondGeneratorChannel: return optionResponse.Contains("0G2") | optionResponse.Contains("UG2");
                case M8000OptionE.SecondAnalyzerChannel: return optionResponse.Contains("0A2") | optionResponse.Contains("UA2");
                case M8000OptionE.JitterSources: return optionResponse.Contains("0G3") | optionResponse.Contains("UG3");
                case M8000OptionE.MultiTapDeEmphasis: return optionResponse.Contains("0G4") | optionResponse.Contains("UG4");
                case M8000OptionE.AdjustableIsi: return optionResponse.Contains("0G5") | optionResponse.Contains("UG5");
                case M8000OptionE.ClockMultiplier: return optionResponse.Contains("0G6") | optionResponse.Contains("UG6");
                case M8000OptionE.InterferenceSources: return optionResponse.Contains("0G7") | optionResponse.Contains("UG7");
                case M8000OptionE.IntactiveLinktraingPCIe: return optionResponse.Contains("0S1") | optionResponse.Contains("US1");
                case M8000OptionE.SerFer: return optionResponse.Contains("0S2") | optionResponse.Contains("US2");
                case M8000OptionE.AnalyzerEqualization: return optionResponse.Contains("0A3") | optionResponse.Contains("UA3");
            }
            // An option enum value that is not listed counts as not installed.
            return false;
        }

        /// <summary>
        /// Returns the names of host licences whose date is today or later and whose text says
        /// installed but not "not installed". It returns an empty array when disconnected or when
        /// the licence query fails.
        /// </summary>
        public string[] GetHostLicenses()
        {
            List<string> validLicenses = new List<string>();
            if(!Connected)
            {
                return validLicenses.ToArray();
            }

            string hostList;
            try
            {
                hostList = QueryString(":SYST:INF:LIC:HOST:LIST?");
            }
            catch(Exception)
            {
                // Licenses are not installed
                return validLicenses.ToArray();
            }
            
            // Each licence entry in the response begins with "(", so splitting on it gives one
            // chunk per licence. The leading chunk before the first "(" normally has no date and
            // is skipped.
            string[] licenseList = hostList.Split('(');

            // Two date styles are accepted: day.month.year with dots, parsed as German, and
            // slash-separated, parsed with the invariant culture (month/day/year). For example
            // "3.4.2030" is 3 April, while "3/4/2030" is 4 March.
            string validDate1RegexPattern = "\\d{1,2}\\.\\d{1,2}\\.\\d{4}";
            string validDate2RegexPattern = "\\d{1,2}\\/\\d{1,2}\\/\\d{4}";
            foreach (string licenses in licenseList)
            {
                Match collectionDate1 = Regex.Match(licenses, validDate1RegexPattern);
                if (collectionDate1.Length > 0)
                {
                    DateTime firstCollection;
                    // If TryParse fails, firstCollection stays DateTime.MinValue, which is earlier
                    // than now, so the licence is skipped.
                    DateTime.TryParse(collectionDate1.Value, CultureInfo.CreateSpecificCulture("de-DE"), DateTimeStyles.None, out firstCollection);
                    // A licence with a date equal to or after the current moment counts as valid.
                    // Because the parsed date has no time part, a licence dated today is already
                    // in the past after midnight.
                    if (DateTime.Compare(firstCollection, DateTime.Now) >= 0)
                    {
                        string[] sep = { "\"" };
                        string[] split = licenses.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                        string lowHit = licenses.ToLower();
                        // The text "not installed" also contains "installed", so it has to be
                        // excluded first.
                        if (!lowHit.Contains("not installed") && lowHit.Contains("installed"))
                        {
                            // Splitting on quotes with empty entries removed makes the first piece
                            // the text before the first quote. With a chunk such as "\"NAME\",..."
                            // that first piece is the quoted name.
                            validLicenses.Add(split[0]);
                        }
                    }
                }
                else
                {
                    Match collectionDate2 = Regex.Match(licenses, validDate2RegexPattern);
                    if (collectionDate2.Length > 0) 
                    {
                        DateTime secondCollection;
                        // The invariant culture reads slash dates as month/day/year. A value like
                        // "13/1/2030" fails to parse and is skipped as expired.
                        DateTime.TryParse(collectionDate2.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out secondCollection);
                        if (DateTime.Compare(secondCollection, DateTime.Now) >= 0)
                        {
                            string[] sep = { "\"" };
                            string[] split = licenses.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                            string lowHit = licenses.ToLower();
                            if (!lowHit.Contains("not installed") && lowHit.Contains("installed"))
                            {
                                validLicenses.Add(split[0]);
                            }
                        }
                    }
                }
            }
            return validLicenses.ToArray();
        }



        /// <summary>
        /// Defines a new channel group containing the given channels.
        /// </summary>
        /// <typeparam name="ChannelType">Type of channels in the group</typeparam>
        /// <param name="groupName">Name of channel group</param>
        /// <param name="channels">The channels, the group should contain</param>
        /// <returns>Returns the VFAgM8000Channel of the defined group.</returns>
        public ChannelType DefineChannelGroup<ChannelType>(String groupName, List<ChannelType> channels) where ChannelType : VFAgM8000Channel
        {
            // Creates the local group object of the requested class, adds it to m_Channels with
            // IsGroup set, and then defines the group on the instrument. Only output-side channel
            // classes, and the base class, are supported.
            VFAgM8000Channel channel;
            Type type = typeof(ChannelType);
            if (type == typeof(VFAgM8000Channel))
            {
                channel = new VFAgM8000Channel(this, groupName, true);
            }
            else if (type == typeof(VFAgM8000OutChannel))
            {
                channel = new VFAgM8000OutChannel(this, groupName, true);
            }
            else if (type == typeof(VFAgM8000JitterOutChannel))
            {
                channel = new VFAgM8000JitterOutChannel(this, groupName, true);
            }
            else if (type == typeof(VFAgM8000DataOutChannel))
            {
                channel = new VFAgM8000DataOutChannel(this, groupName, true);
            }
            else if (type == typeof(VFAgM8000ClkOutChannel))
            {
                channel = new VFAgM8000ClkOutChannel(this, groupName, true);
            }
            else if (type == typeof(VFAgM8000TrigOutChannel))
            {
                channel = new VFAgM8000TrigOutChannel(this, groupName, true);
            }
            else
            {
                // Input, clock-generator, system and simulation types cannot form groups. The
                // exception is thrown before anything is added or sent.
                throw new Exception("Unsupported channel group type '" + type + "'.");
            }
            // The group is registered locally before the instrument command. If SendCommand
            // throws, m_Channels still holds a group the instrument does not know.
            m_Channels.Add(channel);


            // Inner string syntax has to be like this (example):
            // ":SYSTem:INSTrument:GROup:DEFine 'G1', 'M1.DataOut1', 'M1.DataOut2', 'M1.DataOut3', 'M1.DataOut4'"
            StringBuilder sb = new StringBuilder("'" + groupName + "'");
            foreach (ChannelType channelInGroup in channels)
            {
                // Null entries are skipped. If every entry is null or the list is empty, the group
                // is defined by name alone.
                if (channelInGroup != null)
                {
                    sb.Append(", '" + channelInGroup.Identifier + "'");
                }
            }
            // Create the group.
            SendCommand(":SYSTem:INSTrument:GROup:DEFine " + sb.ToString());

            // The double cast is needed because C# does not allow a direct cast from the base
            // class to a generic type parameter. The runtime type was chosen above to match
            // ChannelType exactly.
            return (ChannelType)(object)channel;
        }

        /// <summary>
        /// Deletes a defined channel group.
        /// </summary>
        /// <param name="groupName">The identifier of the group (i.e. 'G1').</param>
        public void DeleteGroup(String groupName)
        {
            // Returns right after removing, so the enumerator is never advanced after the list
            // changed. Continuing the loop would throw InvalidOperationException.
            foreach (VFAgM8000Channel channel in m_Channels)
            {
                // Only groups are matched. A hardware channel with the same identifier is never
                // removed. The name is compared with Identifier exactly, without the quotes shown
                // in the doc example.
                if (channel.IsGroup && groupName == channel.Identifier)
                {
                    // The identifier is sent in quotes, like the DEFine command, which quotes
                    // the group name.
                    SendCommand(":SYSTem:INSTrument:GROup:DELete '" + channel.Identifier + "'");
                    m_Channels.Remove(channel);
                    return;
                }
            }
            // Thrown when no group of that name exists, and nothing is sent to the instrument.
            throw new System.Exception("There is no group named '" + groupName + "' defined in the M8000 system.");
        }

        /// <summary>
        /// Returns the specified VFAgM8000Channel/VFAgM8000OutChannel/VFAgM8000DataOutChannel/VFAgM8000InChannel/VFAgM8000ClkOutChannel
        /// /VFAgM8000SystemChannel/VFAgM8000TrigOutChannel.
        /// </summary>
        /// <param name="moduleNumber">The selected moduleNumber.</param>
        /// <param name="index">The selected index.</param>
        /// <param name="channelType">The selected channelType.</param>
        /// <returns>The desired VFAgM8000Channel/VFAgM8000OutChannel/VFAgM8000DataOutChannel/VFAgM8000InChannel
        /// /VFAgM8000ClkOutChannel/VFAgM8000SystemChannel/VFAgM8000TrigOutChannel, or null if not found.</returns>
        public VFAgM8000Channel GetChannel(M8000ChannelTypeE channelType, int moduleNumber, int index = 0)
        { 
            // Builds an identifier of the form M<module>.<type><suffix>. Sys/Ctrl ports use letter
            // suffixes and the other types use numbers, for example (DataOut,1,2) gives
            // "M1.DataOut2" and (SysOut,1,1) gives "M1.SysOutA".
            String channelNumber, asciiString;
            
            // Some Output Ports have a special name scheme
            if (channelType == M8000ChannelTypeE.SysIn || channelType == M8000ChannelTypeE.SysOut || channelType == M8000ChannelTypeE.CtrlIn || channelType == M8000ChannelTypeE.CtrlOut)
            {
                // The -1 is because the ASCII CHar Values 65-90 are the Letters A-Z
                index = Convert.ToInt32('A') - 1 + index;
                // For lettered ports, index is overwritten with the character code, so index 1
                // becomes 65 ('A'). The check below therefore never sees 0 for these types, and
                // index 0 gives '@' rather than an unsuffixed name.
                asciiString = Convert.ToChar(index).ToString();
            }
            else
            {
                asciiString = index.ToString();
            }

            // Index 0 means a channel with no numeric suffix, such as "M1.System" or "M1.ClkGen".
            if (index == 0)
            {
                channelNumber = "M" + moduleNumber.ToString() + "." + channelType.ToString();
            }
            else
            {
                channelNumber = "M" + moduleNumber.ToString() + "." + channelType.ToString() + asciiString;
            }
            return GetChannel(channelType, channelNumber);
        }

        /// <summary>
        /// Returns the VFAgMChannel of the specified channelType and identifier.
        /// </summary>
        /// <param name="channelType">The selected channelType.</param>
        /// <param name="identifier">The selected identifier.</param>
        /// <returns>The VFAgMChannel of the correct identity.</returns>
        public VFAgM8000Channel GetChannel(M8000ChannelTypeE channelType, string identifier)
        { 
            foreach (var channel in m_Channels)
            {     
                // The exact runtime type must match, not a subclass, and the identifier must match
                // by ordinal string equality. A group shares its class with real channels, so here
                // only its name tells it apart.
                if (channel.GetType() == GetChannelType(channelType) && channel.Identifier == identifier)
                {
                    return channel;  
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the number of channels of the given type, not counting groups.
        /// </summary>
        /// <param name="channelType">The type of the VFAgM8000Channel.</param>
        /// <returns>The number of VFAgM8000Channels of the selected type.</returns>
        public int GetNumberOfChannels(M8000ChannelTypeE channelType)
        {
            int numberOfChannels = 0;
            foreach(VFAgM8000Channel channel in m_Channels)
            { 
                // Group objects are excluded, so the count reflects only physical channels of that
                // class. SysOut and CtrlOut are counted together because they share a class.
                if (channel.GetType() == GetChannelType(channelType) && channel.IsGroup == false)
                {
                    numberOfChannels++;
                }
            }
            return numberOfChannels;
        }

        /// <summary>
        /// Returns all channels of the given type, not counting groups.
        /// </summary>
        /// <param name="channelType">The type of the VFAgM8000Channel.</param>
        /// <returns>The VFAgM8000Channels of the selected type.</returns>
        public IList<VFAgM8000Channel> GetAllChannels(M8000ChannelTypeE channelType)
        {
            IList<VFAgM8000Channel> channels = new List<VFAgM8000Channel>();
            foreach (VFAgM8000Channel channel in m_Channels)
            {
                if (channel.GetType() == GetChannelType(channelType) && channel.IsGroup == false)
                {
                    channels.Add(channel);
                }
            }
            return channels;
        }



        /**
         * This API method refers to the following command header:
         * - DATA:SEL
         * Version: <A.10.00>
         * Source File: /model/settings/data/SELect.js
         */
        /// <summary>
        /// Sets the generator pattern using a PRBS polynomial
        /// </summary>
        /// <param name="prbsType"> PRBS sequence type</param>
        public void SelectPrbs(M8000PrbsTypeE prbsType)
        {
            SendCommand(String.Format(":DATA:SEL {0}", prbsType));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEL
         * Version: <A.10.00>
         * Source File: /model/settings/data/SELect.js
         */
        /// <summary>
        /// Sets the generator pattern using a named PRBS stored in the pattern list.
        /// Local settings given for muted, masked or squelched symbols will apply.
        /// </summary>
        /// <param name="patternName">Name of the pattern to be selected, including EVM, CJPAT and CJTPAT user data</param>
        public void SelectPattern(String patternName)
        {
            SendCommand(String.Format(":DATA:SEL PATTern {0}", patternName));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:PATT:USE
         * Version: <A.10.00>
         * Source File: /model/settings/data/pattern/use/Use.js     
         */
        /// <summary>
        /// Adds a pattern or PRB to the pattern list if not already existing.
        /// The pattern data are not initialized and must be programmed in a separate step. 
        /// This step adjusts the symbol coding for existing patterns or generator protocol independent PRBS (where the
        /// last two parameters then do not matter), but will not affect the true PRBS currently defined.
        /// </summary>
        /// <param name="patternName">Name of the pattern to be created, acceptable as protocol independent PRBS name</param>
        /// <param name="numberSymbols">length of the pattern in symbols</param>
        /// <param name="symbolCoding">type of the symbols in the pattern, ignored for PRBS</param>
        /// <param name="maskUsed">defines whether the mask can be used to disable symbols in this pattern, ignored for PRBS</param>
        /// <param name="squelchUsed">defines whether the pattern could contain squelch symbols, ignored for PRBS</param>
        public void CreatePatternEntry(String patternName, long numberSymbols, PatternEncodingE symbolCoding = PatternEncodingE.NORMal, bool maskUsed = true, bool squelchUsed = true)
        {
            // Booleans are sent as ON/OFF and the coding is sent as its upper-cased enum name, for
            // example NORMAL.
            SendCommand(String.Format(":DATA:PATT:USE '{0}',{1},{2},{3},{4}", patternName, numberSymbols, symbolCoding.ToString().ToUpper(), maskUsed?"ON":"OFF", squelchUsed?"ON":"OFF"));
        }

        /**
         * This API method refers to the following command headers:
         * - DATA:PATT:USE
         * - DATA:PATT:PACK
         * - DATA:PATT:IDAT
         * Version: <A.10.32>
         * Source Files:
         *    /model/settings/data/pattern/use/Use.js
         *    /model/settings/data/pattern/pack/PACK.js
         *    /model/settings/data/pattern/Idat.js
         */
        /// <summary>
        /// Create pattern based on a string of characters in the M8000 system.
        /// CAUTION: This function assumes the pattern is for unframed data only.
        /// </summary>
        /// <param name="patternName">The name to be given to the pattern.</param>
        /// <param name="format">The format of the pattern.</param>
        /// <param name="symbolCoding">The coding of the pattern.</param>
        /// <param name="numberOfSybols">The length of the pattern in symbols.</param>
        /// <param name="maskUsed">Indicates whether or not this pattern can be mask modified.</param>
        /// <param name="squelchUsed">Indicates whether or not this pattern can have squelched symbols.</param>
        public void SetPattern(String patternName, String patternString, PatternFormatE format, PatternEncodingE symbolCoding, long numberOfSybols, bool maskUsed = true, bool squelchUsed = true)
        {
            // The packing has to be set before the data is sent, because IDAT reads the block with
            // this packing: 1 bit per character for binary, 4 bits per character for hex. A format
            // that is not listed falls back to binary.
            switch (format)
            {
                default:
                case PatternFormatE.BINary:
                    SendCommand(":DATA:PATT:PACK 1"); 
                    break;
                case PatternFormatE.HEXadecimal:
                    SendCommand(":DATA:PATT:PACK 4"); 
                    break;
            }

            CreatePatternEntry(patternName, numberOfSybols, symbolCoding, maskUsed, squelchUsed);
            // White space is stripped before the block is built and before the length is counted,
            // so callers may group digits with spaces.
            patternString = System.Text.RegularExpressions.Regex.Replace(patternString, @"\s", ""); // Removes all white space.
            string patternIeeeBlock = VFVisaInstrument.CreateIEEEBlock(patternString);

            // The length sent in bits is one per character, or four per hex digit. For example,
            // "A5 F" becomes "A5F", which is 12 bits. The numberOfSybols argument only sizes the
            // pattern entry and is not used for this length.
            long numberOfSymbols = patternString.Length;
            if (format == PatternFormatE.HEXadecimal)
            {
                numberOfSymbols = patternString.Length * 4;
            }
            // Writes starting at offset 0, so the data overwrites the pattern from its beginning.
            SendCommand(String.Format(":DATA:PATT:IDAT '{0}',{1},{2},{3}", patternName, 0, numberOfSymbols, patternIeeeBlock));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:PATT:DEL
         * Version: <A.09.70>
         * Source File: /model/settings/data/pattern/Del.js
         */
        /// <summary>
        /// Deletes the pattern with the specified name.
        /// </summary>
        /// <param name="patternName">The name of the pattern to be deleted.</param>
        public void DeletePattern(String patternName)
        { 
            SendCommand(String.Format(":DATA:PATT:DEL '{0}'", patternName));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:PATT:BLEN
         * Version: <A.09.70>
         * Source File: /model/settings/data/pattern/BLENgth.js
         */
        /// <summary>
        /// Gets a pattern's length in bits.
        /// </summary>
        /// <param name="patternName">The name of the pattern.</param>
        /// <returns>Returns the length of the pattern.</returns>
        public virtual int GetPatternLength(String patternName)
        {
            // Returns 0 when disconnected, so offline callers see an empty pattern instead of an
            // exception.
            if(!Connected)
            {
                return 0;
            }
            return QueryInt("GetPatternLength", String.Format(":DATA:PATT:BLEN? '{0}'", patternName));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:NEW
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/New.js
         */
        /// <summary>
        /// Creates a sequence, unless a sequence of that name already exists.
        /// </summary>
        /// <param name="sequenceName">The name of the created sequence.</param>
        public void CreateSequenceEntry(string sequenceName)
        {
            string sequenceNames = QueryString(":DATA:SEQ:NAM?");
            foreach (string name in sequenceNames.Split(','))
            {
                // Compares the unquoted, trimmed name exactly, so "VFDataOutSequence2" does not
                // count as a match for "VFDataOutSequence".
                if (name.Trim().Trim('"') == sequenceName)
                {
                    return;
                }
            }
            SendCommand(String.Format(":DATA:SEQ:NEW '{0}'", sequenceName));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:NAM
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/NAMes.js
         */
        /// <summary>
        /// Returns a list of all sequence names.
        /// </summary>
        /// <returns>Returns an array of all sequence's names available.</returns>
        public string[] GetAllSequenceNames()
        {
            // When disconnected, the single placeholder name is returned. SetSymbolPreset skips
            // this name explicitly.
            string sequenceList = "OfflineSequence";
            if (Connected) 
            {
                // The quotes are stripped so the names compare equal to plain strings. The names
                // are split on commas without trimming, so any spaces after the commas are kept.
                sequenceList = QueryString(":DATA:SEQ:NAM?").Replace("\"", "");
            }
            return sequenceList.Split(',');
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:DEL
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/Del.js    
         */
        /// <summary>
        /// Deletes the specified sequence.
        /// </summary>
        /// <param name="sequenceName">The name of the sequence to be deleted.</param>
        public bool DeleteSequence(string sequenceName)
        {
            var names = GetAllSequenceNames();
            foreach (var name in names)
            {
                // Requires an exact match against the unquoted names. It returns false, and sends
                // nothing, when the sequence does not exist.
                if (name == sequenceName)
                {
                    SendCommand(String.Format(":DATA:SEQ:DEL '{0}'", sequenceName));
                    return true;
                }
            }
            return false;
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:DALL
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/Dall.js       
         */
        /// <summary>
        /// Deletes all sequences.
        /// </summary>
        public void DeleteAllSequences()
        {
            SendCommand(":DATA:SEQ:DALL");
        }

        /**
         * This API method refers to the following command headers:
         * - DATA:SEQ:BIND
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/Bind.js
         * - DATA:SEQ:VAL
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/Value.js
         */
        /// <summary>
        /// Sets the sequence using overloaded IEnummerable<VFAgM8000Channel> channels.
        /// </summary>
        /// <param name="sequenceName">The name of the sequence.</param>
        /// <param name="sequence">The sequence.</param>
        /// <param name="channels">The channels to attach to.</param>
        public void SetSequence(string sequenceName, string sequence, IEnumerable<VFAgM8000Channel> channels)
        {
            string binders = "";
            // Builds the comma-separated identifier list used for binding. An empty collection
            // produces an empty bind list.
            foreach (VFAgM8000Channel channel in channels)
            {
                if (binders.Length > 0)
                {
                    binders += ",";
                }
                binders += channel.Identifier;
            }
            SetSequence(sequenceName, sequence, binders);
        }

        /// <summary>
        /// Sets the sequence using overloaded string[] identifiers.
        /// </summary>
        /// <param name="sequenceName">The name of the sequence.</param>
        /// <param name="sequence">The sequence.</param>
        /// <param name="identifiers">The channels to attach to.</param>
        public void SetSequence(string sequenceName, string sequence, string[] identifiers)
        {
            string binders = String.Join(",", identifiers);
            SetSequence(sequenceName, sequence, binders);
        }

        /// <summary>
        /// Sets the sequence using overloaded string identifierList.
        /// </summary>
        /// <param name="sequenceName">The name of the sequence.</param>
        /// <param name="sequence">The sequence.</param>
        /// <param name="identifierList">The identifiers in a comma separated string.</param>
        private void SetSequence(string sequenceName, string sequence, string identifierList)
        {
            // The entry must exist before BIND and VAL, because those commands refer to the
            // sequence by name.
            CreateSequenceEntry(sequenceName);

            string cmd = ":DATA:SEQ:BIND '" + sequenceName + "', '" + identifierList + "'";
            // Line breaks are removed so that the block length matches the single-line content the
            // instrument parses.
            sequence = sequence.Replace("\n", "").Replace("\r", "");
            string block = VFVisaInstrument.CreateIEEEBlock(sequence);

            // BIND and VAL are sent as one command string, so the sequence is never left bound
            // without its content.
            SendCommand(cmd + ";:DATA:SEQ:VAL '" + sequenceName + "'," + block);
            // The short pause gives the instrument time to leave the running state before the wait
            // loop starts. Without it, the first poll could still report the old running state.
            Thread.Sleep(1);
            // The result is ignored. If running is not reached within the time-out, this method
            // still returns normally.
            WaitForRunning(m_RunningStateTimeOut);
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:VAL
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/Value.js
         */
         /// <summary>
         /// Gets the sequence with the given sequence name.
         /// </summary>
         /// <param name="sequenceName">The name of the sequence.</param>
         /// <returns>Returns the sequence string.</returns>
        public string GetSequence(string sequenceName)
        {
            // Returns an empty string offline. SetSymbolPreset never reaches this path offline,
            // because of the placeholder name.
            if(!Connected)
            {
                return "";
            }
            return QueryString(String.Format(":DATA:SEQ:VAL? '{0}'", sequenceName));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:REST
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/REStart.js
         */
        /// <summary>
        /// Restarts the sequence.
        /// This function assumes you have the m_DataOutSequenceName as the sequenceName.
        /// </summary>
        public void RestartSequence()
        {
            RestartSequence(m_DataOutSequenceName, true);
        }

        /**
         * This API method refers to the following command headers:
         * - DATA:SEQ:REST
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/REStart.js
         * - DATA:SEQ:REST:IDEN
         * Version: <A.10.00>
         * Source File: /model/settings/data/sequence/restart/REStart/Identity.js
         */
        /// <summary>
        /// Restarts the sequence, either by its sequence name or by an identifier.
        /// </summary>
        /// <param name="sequence">The name of the sequence, or the identifier.</param>
        /// <param name="isSequenceName">True if sequence is a sequence name, false if it is an identifier.</param>
        public void RestartSequence(string sequence, bool isSequenceName = true)
        {
            if (isSequenceName)
            {
                SendCommand(String.Format(":DATA:SEQ:REST '{0}'", sequence));
            }
            else
            {
                SendCommand(String.Format(":DATA:SEQ:REST:IDEN '{0}'", sequence));
            }
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:BLOCk  
         * Version: <A.09.70>
         * Source File: /model/settings/data/sequence/BLOCk.js
         */
        /// <summary>
        /// Gets the current sequence location (block).
        /// </summary>
        /// <param name="sequenceName">Name of the sequence, used as stop criterion and for calculation progress.</param>
        /// <returns>Returns the the current sequence location, or -1 if not connected.</returns>
        public int GetCurrentSequenceBlock(string sequenceName)
        {
            if (!Connected)
            {
                return -1;
            }
            // Returns -1 when disconnected, so callers can tell the offline case apart from a real
            // block number.
            return QueryInt("GetCurrentSequenceBlock", String.Format(":DATA:SEQ:BLOCk? '{0}'", sequenceName));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:BRE
         * Version: <A.10.00>
         * Source File: /model/settings/data/sequence/BREak/Jump.js
         */
        /// <summary>
        /// Stops a sequence once its sequence contents reach a BNE command that identifies
        /// the current location as the next block.
        /// </summary>
        public void BreakSequence()
        {
            // Always aimed at the M1 system channel taken in the constructor.
            SendCommand(String.Format(":DATA:SEQ:BRE '{0}'", m_SystemIdentifier));
        }

        /**
         * This API method refers to the following command header:
         * - DATA:SEQ:BIND
         * Version: <A.10.00>
         * Source File: /model/settings/data/sequence/BINd.js
         */
        /// <summary>
        /// Returns an array with the "locations (channels)" to which the sequence is attached to.
        /// </summary>
        /// <param name="sequenceName">The name of the sequence.</param>
        /// <returns>Returns an array with the "locations (channels)" to which the sequence is attached to.</returns>
        public string[] GetSequenceBindLocations(string sequenceName)
        {
            // The location names are returned unquoted, so they can be passed straight back to
            // SetSequence as identifiers.
            string[] locations = QueryString(":DATA:SEQ:BIND? '" + sequenceName + "'").Split(',');
            for (int i = 0; i < locations.Length; i++)
            {
                locations[i] = locations[i].Replace("\"", "");
            }
            return locations;
        }



        /// <summary>
        /// Sets the M8000 generator pattern preset (symbol framing) and updates the coding
        /// configuration of all existing sequences.
        /// </summary>
        /// <param name="preset">The selected preset.</param>
        public void SetSymbolPreset(JBertSymbolFramePresetE preset)
        {
            // Setting the same preset again does nothing, and no sequence is rewritten.
            if(m_SymbolPreset != preset)
            {
                // The new preset is stored before the rewrite. If a rewrite below throws, the
                // field already shows the new preset while some sequences keep the old coding.
                m_SymbolPreset = preset;

                M8000SequenceGenerator sequenceGenerator = new M8000SequenceGenerator();
                sequenceGenerator.CodingConfiguration = m_SymbolPreset; // JBertSymbolFramePresetE

                // Each sequence is read, recoded, deleted and recreated with the same bind
                // locations. Recreating a sequence also waits for running state, so each one can
                // take up to RunningStateTimeOut.
                var sequenceNames = GetAllSequenceNames();
                foreach (var sequenceName in sequenceNames)
                {
                    // Skips empty names, which a trailing comma or an empty list produces, and
                    // skips the offline placeholder.
                    if (sequenceName.Length > 0 && sequenceName != "OfflineSequence")
                    {
                        var sequence = GetSequence(sequenceName);
                        var sequenceLocations = GetSequenceBindLocations(sequenceName);
                        sequence = sequenceGenerator.UpdateSequenceCodingConfiguration(sequence);
                        DeleteSequence(sequenceName);
                        SetSequence(sequenceName, sequence, sequenceLocations);
                    }
                }
            }
        }

        /**
         * This API method refers to the following command header:
         * - SOURce:FREQuency
         * Version: <A.09.70>
         * Source File: /model/settings/source/frequency/Frequency.js
         */
        /// <summary>
        /// Set the M8000 generator output frequency.
        /// </summary>
        /// <param name="frequency">The frequency to be set.</param>
        public void SetFrequency(double frequency)
        {
            // The frequency is formatted with the current culture. On a culture that uses a
            // decimal comma, a fractional value would split into two SCPI arguments.
            SendCommand(String.Format(":SOUR:FREQ '{0}',{1}", m_ClkGenIdentifier, frequency));
        }

        /**
         * This API method refers to the following command header:
         * - OUTPut:DEEMphasis:SELect:PRESet
         * Version: <A.09.70>
         * Source File: /model/settings/output/deemphasis/select/preset/PRESet.js
         */
        /// <summary>
        /// Set the DE-emphasis of signal.
        /// </summary>
        /// <param name="preset"></param>
        public void SetGeneratorPreset(int preset, String identifier = "M1.DataOut1")
        {
            // The preset number is applied to the given output, which defaults to the first data
            // output of module 1.
            SendCommand(String.Format(":OUTPut:DEEMphasis:SELect:PRESet '{0}', {1}", identifier, preset));
        }

        /// <summary>
        /// Get the M8000 generator output frequency.
        /// </summary>
        /// <returns>The frequency.</returns>
        public double GetFrequency()
        {
            if(!Connected)
            {
                return 0;
            }
            return QueryDouble("Get System Data Rate", String.Format(":SOUR:FREQ? '{0}'", m_ClkGenIdentifier));
        }

        public string GetLinkTrainingLog()
        {
            return QueryString(":SYST:INST:LTR?");
        }

        /// <summary>
        /// Returns the current maximum output frequency.
        /// </summary>
        /// <returns>The current maximum frequency.</returns>
        public double GetMaxFrequency()
        {
            if (!Connected)
            {
                return 0;
            }
            return QueryDouble("Get Max System Data Rate", String.Format(":SOUR:FREQ? '{0}',Max", m_ClkGenIdentifier));
        }

        /// <summary>
        /// Returns the current minimum output frequency.
        /// </summary>
        /// <returns>The current minimum frequency.</returns>
        public double GetMinFrequency()
        {
            if (!Connected)
            {
                return 0;
            }
            return QueryDouble("Get Min System Data Rate", String.Format(":SOUR:FREQ? '{0}',Min", m_ClkGenIdentifier));
        }

        /// <summary>
        /// Sets the output amplitude levels.
        /// </summary>
        /// <param name="amplitude">The output amplitude. Must be between VFAgM8000OutChannel.GetMinAmplitude() AND VFAgM8000OutChannel.GetMaxAmplitude().</param>
        public void SetAmplitude(double amplitude)
        {
            foreach(var channel in m_Channels)
            {
                // Only channels whose type is VFAgM8000OutChannel or a subclass receive the value,
                // and groups of those types are included. Each call is a separate command, in list
                // order.
                if(channel is VFAgM8000OutChannel)
                {
                    (channel as VFAgM8000OutChannel).SetAmplitude(amplitude);
                }
            }
        }

        /// <summary>
        /// Checks the maximum amplitude for outputs.
        /// </summary>
        /// <returns> Returns the maximum amplitude if all outputs has the same value otherwise it returns double.NaN</returns>
        public double GetMaxAmplitude()
        {
            if(!Connected)
            {
                return 0;
            }
            List<double> maxAmplitudes = new List<double>();

            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    maxAmplitudes.Add((channel as VFAgM8000OutChannel).GetMaxAmplitude());
                }
            }
            // The common value is returned only when every output reports exactly the same double.
            // Any difference, or having no outputs at all, gives NaN. Offline, the result is 0.
            if (maxAmplitudes.Count != 0 && maxAmplitudes.TrueForAll((double value) =>
            {
                return value == maxAmplitudes[0];
            }))
            {
                return maxAmplitudes[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Checks the minimum amplitude for outputs.
        /// </summary>
        /// <returns>Returns the minimum amplitude if all outputs has the same value otherwise it returns double.NaN</returns>
        public double GetMinAmplitude()
        {
            if (!Connected)
            {
                return 0;
            }
            List<double> minAmplitudes = new List<double>();

            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    minAmplitudes.Add((channel as VFAgM8000OutChannel).GetMinAmplitude());
                }
            }
            if (minAmplitudes.Count != 0 && minAmplitudes.TrueForAll((double value) =>
            {
                return value == minAmplitudes[0];
            }))
            {
                return minAmplitudes[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Checks the amplitude for outputs.
        /// </summary>
        /// <returns>Returns the amplitude if all outputs has the same value otherwise it returns double.NaN</returns>
        public double GetAmplitude()
        {
            if (!Connected)
            {
                return 0;
            }
            List<double> amplitudes = new List<double>();

            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    amplitudes.Add((channel as VFAgM8000OutChannel).GetAmplitude());
                }
            }
            if (amplitudes.Count != 0 && amplitudes.TrueForAll((double value) =>
            {
                return value == amplitudes[0];
            }))
            {
                return amplitudes[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Set the offsets for output channels.
        /// </summary>
        /// <param name="offset">The desired offset. Must be between VFAgM8000OutChannel.GetMinOffset() AND VFAgM8000OutChannel.GetMaxOffset().</param>
        public void SetOffset(double offset)
        {
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    (channel as VFAgM8000OutChannel).SetOffset(offset);
                }
            }
        }

        /// <summary>
        /// Returns the current offset for output channels.
        /// </summary>
        /// <returns>Returns the offset if all outputs has the same value otherwise it returns double.NaN</returns>
        public double GetOffset()
        {
            if (!Connected)
            {
                return 0;
            }

            List<double> offsets = new List<double>();
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    offsets.Add((channel as VFAgM8000OutChannel).GetOffset());
                }
            }
            if (offsets.Count != 0 && offsets.TrueForAll((double value) => { return value == offsets[0]; }))
            {
                return offsets[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Returns the maximum offset for output channels.
        /// </summary>
        /// <returns>Returns the maximum offset if all outputs has the same value otherwise it returns double.NaN</returns>
        public double GetMaxOffset()
        {
            if (!Connected)
            {
                return 0;
            }

            List<double> maxOffsets = new List<double>();
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    maxOffsets.Add((channel as VFAgM8000OutChannel).GetMaxOffset());
                }
            }
            if (maxOffsets.Count != 0 && maxOffsets.TrueForAll((double value) => { return value == maxOffsets[0]; }))
            {
                return maxOffsets[0];
            }
            return double.NaN;

        }

        /// <summary>
        /// Returns the minimum offset for output channels.
        /// </summary>
        /// <returns>Returns the minimum offset if all outputs has the same value otherwise it returns double.NaN</returns>
        public double GetMinOffset()
        {
            if (!Connected)
            {
                return 0;
            }

            List<double> minOffsets = new List<double>();
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    minOffsets.Add((channel as VFAgM8000OutChannel).GetMinOffset());
                }
            }
            if (minOffsets.Count != 0 && minOffsets.TrueForAll((double value) => { return value == minOffsets[0]; }))
            {
                return minOffsets[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Sets the required levels for amplitude and offset.
        /// </summary>
        /// <param name="amplitude">The desired amplitude.</param>
        /// <param name="offset">The desired offset.</param>
        public void SetLevels(double amplitude, double offset)
        {
            // The offset is set before the amplitude. Keeping this order means the amplitude is
            // checked against limits that already include the new offset.
            SetOffset(offset);
            SetAmplitude(amplitude);
        }

        /// <summary>
        /// Sets the output state for all output channels.
        /// </summary>
        /// <param name="enable">True if you want the channel turned on, otherwise false.</param>
        public void SetOutput(bool enable)
        {
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    (channel as VFAgM8000OutChannel).SetOutput(enable);
                }
            }
        }

        /// <summary>
        /// Return the actual termination level of the instrument if it is valid for all VFAgM8000OutChannels.
        /// </summary>
        /// <returns></returns>
        public double GetTermination()
        {
            if (!Connected)
            {
                // Returns 0 offline, NaN when outputs differ, and otherwise the common termination
                // voltage.
                return 0; ;
            }

            List<double> terminations = new List<double>();
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    terminations.Add((channel as VFAgM8000OutChannel).GetTerminationVoltage());
                }
            }
            if (terminations.Count != 0 && terminations.TrueForAll((double value) => { return value == terminations[0]; }))
            {
                return terminations[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Return the maximum termination level of the instrument if it is valid for all VFAgM8000OutChannels.
        /// </summary>
        /// <returns></returns>
        public double GetMaxTermination()
        {
            if (!Connected)
            {
                return 0;
            }

            List<double> maxTerminations = new List<double>();
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    maxTerminations.Add((channel as VFAgM8000OutChannel).GetMaxTerminationVoltage());
                }
            }
            if (maxTerminations.Count != 0 && maxTerminations.TrueForAll((double value) => { return value == maxTerminations[0]; }))
            {
                return maxTerminations[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Return the minimum termination level of the instrument if it is valid for all VFAgM8000OutChannels.
        /// </summary>
        /// <returns></returns>
        public double GetMinTermination()
        {
            if (!Connected)
            {
                return 0;
            }

            List<double> minTerminations = new List<double>();
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    minTerminations.Add((channel as VFAgM8000OutChannel).GetMinTerminationVoltage());
                }
            }
            if (minTerminations.Count != 0 && minTerminations.TrueForAll((double value) => { return value == minTerminations[0]; }))
            {
                return minTerminations[0];
            }
            return double.NaN;
        }

        /// <summary>
        /// Queries the minimum termination level of all VFAgM8000OutChannels in the instrument.
        /// </summary>
        /// <param name="dcTermAmplitude">The termination level (amplitude).</param>
        public void SetTermination(double dcTermAmplitude)
        {
            if (!Connected)
            {
                return;
            }

            // Each output's minimum termination is only read and the result is discarded. The
            // dcTermAmplitude argument is not sent to any channel.
            foreach (var channel in m_Channels)
            {
                if (channel is VFAgM8000OutChannel)
                {
                    (channel as VFAgM8000OutChannel).GetMinTerminationVoltage();
                }
            }
        }

        /// <summary>
        /// Sets the required levels for amplitude, offset and termination.
        /// </summary>
        /// <param name="amplitude">The desired amplitude.</param>
        /// <param name="offset">The desired offset.</param>
        /// <param name="termination">The desired termination.</param>
        public void SetLevels(double amplitude, double offset, double termination)
        {
            // The amplitude and offset are applied before the termination step.
            SetLevels(amplitude, offset);
            SetTermination(termination);
        }



        /// <summary>
        /// Check if any operation is pending in the M8000 system.
        /// </summary>
        /// <returns>1 if no operation pending, 0 if operation pending.</returns>
        public int NoOperationPending()
        {
            if (!Connected)
            {
                return 1;
            }

            // The *OPC? query blocks until pending operations finish, and then returns 1. If it
            // takes longer than the session time-out, the query throws.
            return QueryInt("OPC? Command", "*OPC?");
        }

        /// <summary>
        /// Sets the system to be in a pre-configured state as quickly as possible.
        /// </summary>
        public virtual void Preset()
        {
            // Reset is followed by a long completion wait, because a reset can take far longer
            // than the normal session time-out.
            Reset();
            WaitForOperationComplete(60000);

            // Errors produced by the reset are cleared before sequences are deleted, so that later
            // error checks see only errors from the new configuration.
            ClearErrorQueue();
            WaitForRunning(m_RunningStateTimeOut);

            // Deleting all sequences interrupts the generator, so running state is waited for
            // again before the final error clear.
            DeleteAllSequences();
            WaitForRunning(m_RunningStateTimeOut);

            ClearErrorQueue();
        }

        /// <summary>
        /// Query if operation complete, but use the specified time out while doing so, and restore the original time out when reutrning.
        /// Returns true if the operation complete status could be established before timing out.
        /// </summary>
        /// <param name="timeoutInMilliseconds">The timeout in milliseconds.</param>
        /// <returns>True if status could be established.</returns>
        public virtual bool WaitForOperationComplete(int timeoutInMilliseconds)
        {
            return WaitForOperationComplete(TimeSpan.FromMilliseconds(timeoutInMilliseconds));
        }

        /// <summary>
        /// Query if operation complete, but use a specific time out while doing so, and restore the original time out when reutrning.
        /// Returns true if the operation complete status could be established before timing out.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns>True if status could be established.</returns>
        public virtual bool WaitForOperationComplete(TimeSpan timeout)
        {
            if (!Connected)
            {
                return true;
            }

            // The session time-out is widened only for this query and always restored in finally,
            // even when the query throws.
            TimeSpan originalTimeOut = TimeOut;
            TimeOut = timeout;
            try
            {
                NoOperationPending();
            }
            catch (Exception)
            {
                // A time-out or any other query failure is reported as false and not rethrown.
                return false;
            }
            finally
            {
                TimeOut = originalTimeOut;
            }
            return true;
        }

        /// <summary>
        /// Tries to determine when the instrument has reached the same output levels that is has been
        /// set to, by using the instruments reported winBERT hardware state bits.
        /// </summary>
        public virtual bool WaitForRunning()
        {
            return WaitForRunning(RunningStateTimeOut);
        }

        /// <summary>
        /// Tries to determine when the instrument has reached running state, polling until
        /// the given time-out has elapsed.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public virtual bool WaitForRunning(TimeSpan timeout)
        {
            if (!Connected)
            {
                return true;
            }

            // The loop always sleeps before the first poll, so even an instrument that is already
            // running takes at least 100 ms. The last poll can happen just after the time-out has
            // passed.
            DateTime start = DateTime.Now;
            do
            {
                Thread.Sleep(100);
                if(IsGeneratorRunning())
                {
                    return true;
                }
            }
            while (DateTime.Now - start < timeout);
            return false;
        }

        /// <summary>
        /// Returns the result of the questionable status register condition query in the M8000.
        /// </summary>
        /// <returns>The result of the questionable status register condition query (0..65535), or -1 if not connected.</returns>
        public int GetQuestionableStatusRegisterCondition()
        {
            if (!Connected)
            {
                return -1;
            }

            // Returns -1 offline, outside the 0..65535 register range, so callers can tell the
            // offline case apart.
            return QueryInt("Questionable Status Register", "STATus:QUEStionable:CONDition?");
        }

        /// <summary>
        /// Returns the result of the operation status register condition query in the M8000.
        /// </summary>
        /// <returns>The result of the operation status register condition query (0..65535), or -1 if not connected.</returns>
        public int GetOperationStatusRegister()
        {
            if (!Connected)
            {
                return -1;
            }

            return QueryInt("Get Operation Status Register", "STATus:OPERation:CONDition?");
        }

        /// <summary>
        /// Indicates whether or not the output levels are currently in the same state as it has been set to, i.e. it has reached running state.
        /// </summary>
        /// <returns>True if the generator is currently running.</returns>
        public bool IsGeneratorRunning()
        {
            if (!Connected)
            {
                return false;
            }

            // Check if the input has clock or if the input is running.
            bool running = !QueryBool("Indicates system is running", ":STAT:INST:CLOS? 'M1.DataOut1'") && QueryBool("Indicates system is running", ":STAT:INST:RUN? 'M1.DataOut1'");
            return running;
        }

        /// <summary>
        /// Returns true if the analyzer is running and giving output.
        /// </summary>
        /// <returns>If analyzer is running and giving output, true otherwise false</returns>
        public bool IsAnalyzerRunning()
        {
            if (!Connected)
            {
                return false;
            }

            // Check if the input has clock.
            bool notConnected = QueryBool("M1.DataIn1 clock loss", ":STAT:INST:CLOS? 'M1.DataIn1'");
            // Check if the input is running.
            bool running = QueryBool("M1.DataIn1 running", ":STAT:INST:RUN? 'M1.DataIn1'");
            // If input has clock, and indicator is removed and input is running,
            // the analyzer is giving reliable result
            if (notConnected)
            {
                return (false);
            }
            else
            {
                return (running);
            }
        }

        /// <summary>
        /// Requires 50 consecutive running readings about 20 ms apart, roughly one second plus
        /// query time. The first reading that is not running returns false at once.
        /// </summary>
        public bool IsAnalyzerRunningStable()
        {
            if (!Connected)
            {
                return false;
            }

            for (int i = 0; i < 50; i++)
            {
                if (!IsAnalyzerRunning())
                {
                    return (false);
                }

                Thread.Sleep(20);
            }

            return (true);
        }



        /// <summary>
        /// Creates error ratio measurement.
        /// </summary>
        /// <param name="measurementName">Name of measurement to be used for further operations.</param>
        public void CreateErrorRatioMeasurement(string measurementName)
        {
            // The name given here is the key for start, stop, reset and delete. The instrument
            // decides what happens when a name is reused.
            SendCommand(String.Format(":PLUG:ERAT:NEW '{0}'", measurementName));
        }

        /// <summary>
        /// Deletes error ratio measurement.
        /// </summary>
        /// <param name="measurementName">Name of measurement to be deleted.</param>
        public void DeleteErrorRatioMeasurement(string measurementName)
        {
            SendCommand(String.Format(":PLUG:ERAT:DEL '{0}'", measurementName));
        }

        /// <summary>
        /// Starts error ratio measurement.
        /// </summary>
        /// <param name="measurementName">Name of measurement to be started.</param>
        public void StartErrorRatioMeasurement(string measurementName)
        {
            SendCommand(String.Format(":PLUG:ERAT:STAR '{0}'", measurementName));
        }

        /// <summary>
        /// Stops error ratio measurement.
        /// </summary>
        /// <param name="measurementName">Name of measurement to be stopped.</param>
        public void StopErrorRatioMeasurement(string measurementName)
        {
            SendCommand(String.Format(":PLUG:ERAT:STOP '{0}'", measurementName));
        }

        /// <summary>
        /// Resets error ratio measurement.
        /// </summary>
        /// <param name="measurementName">Name of measurement to be reset.</param>
        public void ResetErrorRatioMeasurement(string measurementName)
        {
            SendCommand(String.Format(":PLUG:ERAT:RES '{0}'", measurementName));
        }



        /// <summary>
        /// Creates a new pattern capture measurement with the specified name
        /// </summary>
        /// <param name="identifier">name of the measurement to be created</param>
        public void CreatePatternCaptureMeasurement(string identifier)
        {
            SendCommand(String.Format(":PLUGin:CCAPture:NEW '{0}'", identifier));
        }

        /// <summary>
        /// Lists all pattern capture measurements in the PatternCapture module
        /// </summary>
        /// <returns>comma-separated list of pattern capture measurements</returns>
        public string ListAllPatternCaptureMeasurements()
        {
            return QueryString(":PLUGin:CCAPture:CATalog?");
        }

        /// <summary>
        /// Deletes all of the pattern capture measurements
        /// </summary>
        public void DeleteAllPatternCaptureMeasurements()
        {
            SendCommand(":PLUGin:CCAPture:DELete");
        }

        /// <summary>
        /// Deletes the pattern capture measurement with the specified name
        /// </summary>
        /// <param name="identifier">name of the measurement to be deleted</param>
        public void DeletePatternCaptureMeasurement(string identifier)
        {
            SendCommand(String.Format(":PLUGin:CCAPture:DELete '{0}'", identifier));
        }

        /// <summary>
        /// Starts the pattern capture measurement with the specified name
        /// </summary>
        /// <param name="identifier">name of the measurement to be started</param>
        public void StartPatternCaptureMeasurement(string identifier)
        {
            SendCommand(String.Format(":PLUGin:CCAPture:STARt '{0}'", identifier));
        }

        /// <summary>
        /// Stops the pattern capture measurement with the specified name
        /// </summary>
        /// <param name="identifier">name of the measurement to be stopped</param>
        public void StopPatternCaptureMeasurement(string identifier)
        {
            SendCommand(String.Format(":PLUGin:CCAPture:STOP '{0}'", identifier));
        }

        /// <summary>
        /// Reset the measurement status as well as some measurement data for the specified measurement
        /// </summary>
        /// <param name="identifier">name of the measurement to be reset</param>
        public void ResetPatternCaptureMeasurement(string identifier)
        {
            SendCommand(String.Format(":PLUGin:CCAPture:RESet '{0}'", identifier));
        }

        /// <summary>
        /// Set the location identifier of the pattern testcapturer
        /// For FULL measurement the locations are the channels specified in the measurment setup
        /// For LEAN measurement they are the channels that are displayed in the User Interface
        /// </summary>
        /// <param name="identifier">name of the measurement for which we set the locations</param>
        /// <param name="locationId">the id of the location(s) to be set</param>
        public void SetPatternCaptureLocation(string identifier, string locationId)
        {
            SendCommand(String.Format(":PLUGin:CCAPture:ACQuisition:ALOCation '{0}','{1}'", identifier, locationId));
        }

        /// <summary>
        /// Choose the trigger for capturing the pattern
        /// </summary>
        /// <param name="identifier">name of the measurement for which we set the trigger</param>
        /// <param name="trigger">the trigger to be set</param>
        public void SetPatternCaptureTrigger(string identifier, PatternCaptureTrigger trigger)
        {
            string triggerStr = "";

            switch (trigger)
            {
                case PatternCaptureTrigger.Immediately:
                    triggerStr = "IMM";
                    break;
                case PatternCaptureTrigger.Error:
                    triggerStr = "ERR";
                    break;
                case PatternCaptureTrigger.CtrlInA:
                    triggerStr = "CINA";
                    break;
                case PatternCaptureTrigger.CtrlInB:
                    triggerStr = "CINB";
                    break;
            }
            // An enum value that is not listed leaves triggerStr empty, so a command with a
            // trailing comma and no source is sent.
            SendCommand(String.Format(":PLUGin:CCAPture:ACQuisition:SOURce '{0}',{1}", identifier, triggerStr));
        }

        /// <summary>
        /// Set the slopeto be taken into account by capture engine when capturing the pattern
        /// </summary>
        /// <param name="identifier">name of the measurement</param>
        /// <param name="slope">the slope to be set</param>
        public void SetPatternCaptureSlope(String identifier, PatternCaptureSlope slope)
        {
            // The slope is sent as its enum name.
            SendCommand(String.Format(":PLUGin:CCAPture:ACQuisition:SLOPe '{0}',{1}", identifier, slope.ToString()));
        }

        /// <summary>
        /// Sets holdoff time prior to monitoring an event. The value is the holdoff time as measured in bits
        /// </summary>
        /// <param name="identifier">name of the measurement</param>
        /// <param name="nBits">The holdoff time (in bits)</param>
        public void SetPatternCaptureHoldOff(String identifier, ulong nBits)
        {
            // Values above this limit are rejected before anything is sent. The exception message
            // has no space before "out".
            if (nBits > 2147473648)
            {
                throw new ArgumentException("Value " + nBits + "out of range");
            }
            SendCommand(String.Format(":PLUGin:CCAPture:ACQuisition:HOLDoff '{0}',{1}", identifier, nBits));
        }

        /// <summary>
        /// Sets the capture engine's acquisition depth for the denominator of BER calculation.
        /// The value is the depth time as measured in bits
        /// </summary>
        /// <param name="identifier">name of the measurement</param>
        /// <param name="nBits">the depth time (in bits)</param>
        public void SetPatternCaptureDepth(String identifier, ulong nBits)
        {
            // Uses the same upper limit as the hold-off setting.
            if (nBits > 2147473648)
            {
                throw new ArgumentException("Value " + nBits + "out of range");
            }
            SendCommand(String.Format(":PLUGin:CCAPture:ACQuisition:DEPTh '{0}',{1}", identifier, nBits));
        }

        /// <summary>
        /// Queries the current status message of the measurement
        /// </summary>
        /// <param name="identifier">the patternCapture measurement identifier</param>
        public string GetPatternCaptureMeasurementMessage(string identifier)
        {

            // Offline, the measurement always appears finished, so wait loops in callers end
            // immediately.
            if (Offline)
            {
                return ("Finished");
            }

            return QueryString(String.Format(":PLUGin:CCAPture:RUN:MESSage? '{0}'", identifier));

        }

        /// <summary>
        /// Returns the pattern capture measurement status.
        /// </summary>
        /// <param name="identifier">The IDentifier specifies the measurement.</param>
        /// <param name="location">The location of the error hit in the capt pattern.</param>
        public PatternCaptureStatus GetPatternCaptureMeasurementStatus(string identifier, string location)
        {

            // Offline, the status is reported as Stopped, even though
            // GetPatternCaptureMeasurementMessage reports "Finished" offline.
            if (Offline)
            {
                return (PatternCaptureStatus.Stopped);
            }

            string status = ParsePatternCaptureResponse(QueryString(String.Format(":PLUGin:CCAPture:FETCh:RUN:STATus? '{0}','{1}'", identifier, location)));

            PatternCaptureStatus result;
            // Compares the short status tokens exactly. Any other token, including a full word or
            // a lower-case form, maps to Stopped.
            if (status == "STAR")
            {
                result = PatternCaptureStatus.Starting;
            }
            else if (status == "ARM")
            {
                result = PatternCaptureStatus.Armed;
            }
            else if (status == "TRIG")
            {
                result = PatternCaptureStatus.Triggered;
            }
            else if (status == "UPL")
            {
                result = PatternCaptureStatus.Uploading;
            }
            else if (status == "FIN")
            {
                result = PatternCaptureStatus.Finished;
            }
            else
            {
                result = PatternCaptureStatus.Stopped;
            }
            return result;
        }

        /// <summary>
        /// Queries the error position of the first error in the captured pattern
        /// </summary>
        /// <param name="identifier">the patternCapture measurement identifier</param>
        /// <param name="location">the channel number: 1 or 2</param>
        public int GetPatternCaptureMeasurementFirstError(string identifier, string location)
        {
            // Offline, every numeric query returns 0, so no error appears to have been captured.
            if (Offline)
            {
                return (0);
            }

            return ParsePatternCaptureNumericResponse(QueryString(String.Format(":PLUGin:CCAPture:FETCh:PATTern:ERRor:SYMBol:FIRSt? '{0}','{1}'", identifier, location)));
        }

        /// <summary>
        /// Queries the error position of the last error in the captured pattern
        /// </summary>
        /// <param name="identifier">the patternCapture measurement identifier</param>
        /// <param name="location">the channel number: 1 or 2</param>
        public int GetPatternCaptureMeasurementLastError(string identifier, string location)
        {
            if (Offline)
            {
                return (0);
            }
            return ParsePatternCaptureNumericResponse(QueryString(String.Format(":PLUGin:CCAPture:FETCh:PATTern:ERRor:SYMBol:LAST? '{0}','{1}'", identifier, location)));
        }

        /// <summary>
        /// Queries the number of errors in the captured pattern
        /// </summary>
        /// <param name="identifier">the patternCapture measurement identifier</param>
        /// <param name="location">the channel number: 1 or 2</param>
        public int GetPatternCaptureMeasurementErrorCount(string identifier, string location)
        {
            if (Offline)
            {
                return (0);
            }
            return ParsePatternCaptureNumericResponse(QueryString(String.Format(":PLUGin:CCAPture:FETCh:ERRor:COUNt? '{0}','{1}'", identifier, location)));
        }

        /// <summary>
        /// Saves the captured pattern to specified file
        /// </summary>
        /// <param name="identifier">the patternCapture measurement identifier</param>
        /// <param name="location">the channel number: 1 or 2</param>
        /// <param name="patternPath">the path of the pattern file</param>
        /// <param name="overwrite">the flag for overwrite file</param>
        public void SavePatternCaptureData(string identifier, string location, string patternPath, bool overwrite)
        {
            string str = String.Format(":PLUGin:CCAPture:SAVE '{0}','{1}','{2}'", identifier, location, patternPath);

            // Without the trailing ",1" argument, the instrument's default overwrite behaviour
            // applies.
            if (overwrite)
            {
                str += ",1";
            }

            SendCommand(str);
        }

        /// <summary>
        /// Parses the Pattern Capture response
        /// </summary>
        /// <param name="response">the response of the instrument to be parsed</param>
        private string ParsePatternCaptureResponse(string response)
        {
            try
            {
                // Takes the text between the first comma and the first closing parenthesis. For
                // example, "(1,FIN)" gives "FIN". A response with no comma or no closing
                // parenthesis gives a negative length, so Substring throws. That failure is
                // rethrown with the raw response in the message.
                int length = response.IndexOf(')') - response.IndexOf(',') - 1;
                return response.Substring(response.IndexOf(',') + 1, length);
            }
            catch
            {
                throw new Exception(String.Format("Could not parse Pattern Capture response <{0}>", response));
            }
        }

        /// <summary>
        /// Parses the Pattern Capture response. Converts the response to an int.
        /// </summary>
        /// <param name="response">the response of the instrument to be parsed</param>
        private int ParsePatternCaptureNumericResponse(string response)
        {
            string data = ParsePatternCaptureResponse(response);
            int result = 0;
            // A field that is not numeric gives -1 instead of throwing. For example, "(1,)" gives
            // an empty string, which yields -1.
            if (!Int32.TryParse(data, out result))
            {
                result = -1;
            }
            return result;
        }
    }
}
