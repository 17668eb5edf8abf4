/*
 * Sets up MIPI pattern generation on one of two hardware paths: a ParBERT built from clock,
 * HS-data and LP-data systems, or a set of AWG modules. InitParBertSetting loads setting files
 * chosen by frequency and configuration, builds ports and connector wiring for buses and lanes,
 * loads a placeholder pattern and calibration, and saves the result under the name "MIPI".
 * LoadDefaultSetting reloads that saved "MIPI" setting, so it depends on InitParBertSetting having
 * run first. InitAwgSetting configures the AWG modules, their clocks, triggers and master/slave
 * links, then applies calibration and delays. GenerateLpClockString builds a key from the LP clock
 * parameters.
 */
using System;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;


namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// Initiallizes the Parbert Factory settings
        /// </summary>
        /// <param name="numberOfChannels">number of channels and lanes to use</param>
        /// <param name="timing">Set of Mipi timing parameters</param>
        public void InitParBertSetting(MipiBusLayout numberOfChannels, MipiTimings timing)
        {
            // Lane wiring starts at module 2, and terminal numbers come from i + firstChannel - 1,
            // so lane 0 maps to terminal 1.
            const int firstChannel = 2;

            // The layout is stored in a field because the switch branches and the LP wiring below
            // read m_MipiBusLayout rather than the parameter.
            m_MipiBusLayout = numberOfChannels;

            // Only lanes of active buses are counted. For example, Active [true, false] with
            // NumberOfLanes [4, 2] gives numberOfLanes = 4.
            int numberOfLanes = 0;
            for (int i = 0; i < numberOfChannels.Length; i++)
            {
                if (numberOfChannels.Active[i])
                    numberOfLanes += numberOfChannels.NumberOfLanes[i];
            }
            // TotalLength sets the size of the placeholder pattern and bounds the LP lane loops
            // below.
            int numberOfChannelsLength = numberOfChannels.TotalLength;


            // Output is stopped before any setting file is loaded or any port is rebuilt.
            Stop();

            // The suffix picks the setting file. It is "7G" by default and "3G" for D035yt.
            // AbacusParBERT loads the 3G HS-data file while the clock and LP files keep the shared
            // suffix.
            String frequency = "7G";
            if (Configuration == MipiParBERTConfigE.D035yt)
                frequency = "3G";
            String frequencyData = frequency;
            if (Configuration == MipiParBERTConfigE.AbacusParBERT)
            {
                frequencyData = "3G";
                // On AbacusParBERT, m_dataOffset is set to one less than the bus count.
                m_dataOffset = numberOfChannels.Length - 1;
            }


            // The clock file is loaded only when the clock system has a different address from the
            // HS-data system. When the two share an address, only the HS-data file is loaded.
            if (m_ClockSystem.Address != m_HsDataSystem.Address)
                m_ClockSystem.LoadSettingFromFile(VFDirectories.GetDirectory("Root") + "\\Settings\\MipiHsClock" + frequency + ".set");

            m_HsDataSystem.LoadSettingFromFile(VFDirectories.GetDirectory("Root") + "\\Settings\\MipiHsData" + frequencyData + ".set");

            m_LpDataSystem.LoadSettingFromFile(VFDirectories.GetDirectory("Root") + "\\Settings\\MipiLpData" + frequency + ".set");
            int connectorNumber;
            // m_SwitchAvailable selects between two wiring schemes. With the switch, each HS port
            // uses one connector. Without it, each HS port uses two connectors.
            if (m_SwitchAvailable)
            {
                if (Configuration == MipiParBERTConfigE.J721E)
                {
                    // J721E with switch: each lane gets one port on connector "010"+(i+2)+"001"
                    // and a 32 ns delay. Lane 0, for example, uses "0102001" on terminal 1.
                    for (int i = 0; i < numberOfLanes; i++)
                    {
                        m_HsDataSystem.CreatePort(2, true);
                        m_HsDataSystem.ConnectModuleConnectorToDataTerminal("010" + (i + firstChannel) + "001", i + firstChannel - 1, 1);
                        m_HsDataSystem.SetDelay(i + 1, 0, 32 * 1e-9);
                    }

                    // Connectors after the last lane get fixed amplitude and offset values. The
                    // loop stops at the first call that throws, so the connector list length is
                    // only an upper bound.
                    for (int j = numberOfLanes; j < m_HsDataSystem.GetConnectorList().Length; j++)
                    {
                        try
                        {
                            m_HsDataSystem.SetVoltageAmplitudeAndOffsetConnector(1, j + firstChannel, 1, 0, 0);
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (Configuration == MipiParBERTConfigE.AbacusParBERT)
                    {
                        // AbacusParBERT drives the HS-data system from an external direct clock.
                        m_HsDataSystem.SetClockSource(BertClockSourceE.ExternalDirect);
                    }
                    if (Configuration == MipiParBERTConfigE.AbacusParBERT && m_MipiBusLayout.ActiveBusses > 0)
                    {
                        // Port 1 of the clock system is deleted, and one clock port is created for
                        // each active bus. offset starts at 1 and grows for every inactive bus, so
                        // the terminal numbers stay consecutive. With Active [true, false, true],
                        // bus 0 goes to terminal 1 ("0102001") and bus 2 goes to terminal 2
                        // ("0104001").
                        m_ClockSystem.DeletePort(1);
                        int offset = 1;
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                m_ClockSystem.CreatePort(2, true);
                                m_ClockSystem.ConnectModuleConnectorToDataTerminal("010" + (i + 2) + "001", i + firstChannel - offset, 1);
                                m_ClockSystem.SetDelay(i + firstChannel - offset, 0, 32 * 1e-9);
                            }
                            else
                            {
                                offset++;
                            }
                        }

                        // Clock connectors from index ActiveBusses onward get the same fixed
                        // amplitude and offset values, with the loop stopping at the first
                        // exception.
                        for (int j = m_MipiBusLayout.ActiveBusses; j < m_ClockSystem.GetConnectorList().Length; j++)
                        {
                            try
                            {
                                m_ClockSystem.SetVoltageAmplitudeAndOffsetConnector(1, j + firstChannel, 1, 0, 0);
                            }
                            catch
                            {
                                break;
                            }
                        }
                    }
                    // When clock and HS data share one instrument, the lane count is raised by the
                    // number of active buses, so the loop below also creates ports for them.
                    if (m_HsDataSystem.Address == m_ClockSystem.Address)
                        numberOfLanes += m_MipiBusLayout.ActiveBusses;

                    int activeOffset = 0;

                    for (int i = 0; i < numberOfLanes; i++)
                    {
                        // With a single bus every index gets a port. Otherwise LaneIsActive
                        // decides, and each skipped lane raises activeOffset so that port
                        // terminals stay consecutive.
                        if (m_MipiBusLayout.Length == 1 || m_MipiBusLayout.LaneIsActive(i))
                        {
                            m_HsDataSystem.CreatePort(2, true);
                            // Two lanes share a module: even indices use slot "001" and odd
                            // indices use "002" on module i/2 + 2. For example, i = 3 gives
                            // "0103002". AbacusParBERT uses a 432 ns delay instead of 32 ns.
                            string slot = i % 2 == 0 ? "001" : "002";
                            m_HsDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((i / 2) + firstChannel) + slot, i + firstChannel - 1 - activeOffset, 1);
                            if (Configuration == MipiParBERTConfigE.AbacusParBERT)
                                m_HsDataSystem.SetDelay(i + 1 - activeOffset, 0, 432 * 1e-9);
                            else
                                m_HsDataSystem.SetDelay(i + 1 - activeOffset, 0, 32 * 1e-9);
                        }
                        else
                            activeOffset++;
                    }
                    // The lane count is lowered by one after the loop. Later code in this method
                    // does not read numberOfLanes again.
                    if (m_HsDataSystem.Address == m_ClockSystem.Address)
                        numberOfLanes--;
                }
            }
            else
            {
                if (Configuration == MipiParBERTConfigE.J721E)
                {
                    // J721E without switch: the clock goes to connector "0103001" at terminal 1,
                    // position 2. Each lane then uses two adjacent connectors, 2i+2 and 2i+3. The
                    // "010"/"01" prefix keeps module numbers at two digits, so lane 4 uses
                    // "0110001" and "0111001".
                    m_ClockSystem.ConnectModuleConnectorToDataTerminal("0103001", 1, 2);
                    m_ClockSystem.SetDelay(1, 0, 32 * 1e-9);
                    for (int i = 0; i < numberOfLanes; i++)
                    {
                        int channel = 2 * i + firstChannel;
                        m_HsDataSystem.CreatePort(2, true);

                        m_HsDataSystem.ConnectModuleConnectorToDataTerminal((channel < 10 ? "010" : "01") + channel + "001", i + firstChannel - 1, 1);
                        m_HsDataSystem.ConnectModuleConnectorToDataTerminal((channel < 10 ? "010" : "01") + (channel + 1) + "001", i + firstChannel - 1, 2);
                        m_HsDataSystem.SetDelay(i + 1, 0, 32 * 1e-9);
                    }

                    // For each unused connector index j, both j+1 and j+2 are set, and the loop
                    // stops at the first exception.
                    for (int j = numberOfLanes; j < m_HsDataSystem.GetConnectorList().Length; j++)
                    {
                        try
                        {
                            m_HsDataSystem.SetVoltageAmplitudeAndOffsetConnector(1, j + 1, 1, 0, 0);
                            m_HsDataSystem.SetVoltageAmplitudeAndOffsetConnector(1, j + firstChannel, 1, 0, 0);
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // When clock and HS data share an address, one extra port is created. Each
                    // port i uses slots "001" and "002" of module i + 2 at positions 1 and 2. The
                    // count is lowered again after the loop.
                    if (m_HsDataSystem.Address == m_ClockSystem.Address)
                        numberOfLanes++;

                    for (int i = 0; i < numberOfLanes; i++)
                    {
                        m_HsDataSystem.CreatePort(2, true);
                        connectorNumber = i + firstChannel;
                        m_HsDataSystem.ConnectModuleConnectorToDataTerminal((connectorNumber < 10 ? "010" : "01") + connectorNumber + "001", i + firstChannel - 1, 1);
                        m_HsDataSystem.ConnectModuleConnectorToDataTerminal((connectorNumber < 10 ? "010" : "01") + connectorNumber + "002", i + firstChannel - 1, 2);
                        m_HsDataSystem.SetDelay(i + 1, 0, 32 * 1e-9);
                    }
                    if (m_HsDataSystem.Address == m_ClockSystem.Address)
                        numberOfLanes--;
                }
            }

            // Trigger input thresholds are set to 0 on both the clock and HS-data systems.
            m_ClockSystem.SetTriggerInputThreshold(0);
            m_HsDataSystem.SetTriggerInputThreshold(0);

            // Sequencer trigger output is set on the clock and HS-data systems only for J721E and
            // AbacusParBERT. The LP system below always gets it.
            if (Configuration == MipiParBERTConfigE.J721E || Configuration == MipiParBERTConfigE.AbacusParBERT)
            {
                m_ClockSystem.SetTriggerMode(TriggerOutModeE.Sequencer);
                m_HsDataSystem.SetTriggerMode(TriggerOutModeE.Sequencer);
            }
            m_LpDataSystem.SetTriggerVoltage(1.0, -1);
            m_LpDataSystem.SetTriggerMode(TriggerOutModeE.Sequencer);

            // Terminals 1 and 2 of the LP system are set non-inverted before the port layout is
            // rebuilt.
            m_LpDataSystem.SetOutputPolarity(1, false);
            m_LpDataSystem.SetOutputPolarity(2, false);
            if (m_SwitchAvailable)
            {
                // The LP system runs on an external clock except on D035yt.
                if (Configuration != MipiParBERTConfigE.D035yt)
                    m_LpDataSystem.SetClockSource(BertClockSourceE.External);

                // Port 1 of the LP system is deleted twice before the LP ports are rebuilt below.
                m_LpDataSystem.DeletePort(1);
                m_LpDataSystem.DeletePort(1);
                // The adder is switched off for connectors 2 and 4 on modules 2, 3 and 4, which
                // are the modules used by the LP wiring below.
                m_LpDataSystem.SetChannelAddMode(2, 2, ChannelAddModeE.OFF); // Adder off
                m_LpDataSystem.SetChannelAddMode(2, 4, ChannelAddModeE.OFF); // Adder off
                m_LpDataSystem.SetChannelAddMode(3, 2, ChannelAddModeE.OFF); // Adder off
                m_LpDataSystem.SetChannelAddMode(3, 4, ChannelAddModeE.OFF); // Adder off
                m_LpDataSystem.SetChannelAddMode(4, 2, ChannelAddModeE.OFF); // Adder off
                m_LpDataSystem.SetChannelAddMode(4, 4, ChannelAddModeE.OFF); // Adder off



                // connectorNumber runs across both loops, buses first and then lanes, and it
                // advances for inactive entries too. Each position uses a connector pair. Even
                // values map to module n/2+2, connectors 3 and 4. Odd values map to module n/2+3,
                // connectors 1 and 2. So 0 gives "0102003"/"0102004", 1 gives "0103001"/"0103002",
                // and 2 gives "0103003"/"0103004". nn counts the LP ports created.
                connectorNumber = 0;
                int activeOffset = 0;
                int nn = 0;
                for (int i = 0; i < m_MipiBusLayout.Length; i++)
                {

                    // Each active bus gets a four-position port at terminal i + 1 - activeOffset,
                    // with its connector pair at positions 2 and 4.
                    if (m_MipiBusLayout.Active[i])
                    {
                        m_LpDataSystem.CreatePort(4, true);
                        nn++;
                        if (connectorNumber % 2 == 0) // evn
                        {
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 2) + "003", i + 1 - activeOffset, 2);
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 2) + "004", i + 1 - activeOffset, 4);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 2, 3, ConnectorE.Both, true);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 2, 4, ConnectorE.Both, true);
                        }
                        else
                        {
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 3) + "001", i + 1 - activeOffset, 2);
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 3) + "002", i + 1 - activeOffset, 4);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 3, 1, ConnectorE.Both, true);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 3, 2, ConnectorE.Both, true);
                        }

                        m_LpDataSystem.SetOutputPolarity(i + 1 - activeOffset, false);
                    }
                    else
                    {
                        activeOffset++;
                    }
                    connectorNumber++;
                }

                // n_l is the port number of the first lane port, taken before the lane loop
                // increments nn. With two active buses, the bus ports are 1 and 2 and n_l is 3.
                int n_l = nn + 1;
                // Lane ports continue the port numbering through nn, so their terminal numbers
                // come after the bus ports.
                for (int i = 0; i < numberOfChannelsLength; i++)
                {
                    if (m_MipiBusLayout.LaneIsActive(i))
                    {
                        m_LpDataSystem.CreatePort(4, true);
                        nn++;
                        if (connectorNumber % 2 == 0) // evn
                        {
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 2) + "003", nn, 2);
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 2) + "004", nn, 4);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 2, 3, ConnectorE.Both, true);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 2, 4, ConnectorE.Both, true);
                        }
                        else // odd
                        {
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 3) + "001", nn, 2);
                            m_LpDataSystem.ConnectModuleConnectorToDataTerminal("010" + ((connectorNumber / 2) + 3) + "002", nn, 4);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 3, 1, ConnectorE.Both, true);
                            m_LpDataSystem.SetOutputStateConnector(1, (connectorNumber / 2) + 3, 2, ConnectorE.Both, true);
                        }

                        m_LpDataSystem.SetOutputPolarity(nn, false);
                    }
                    else
                    {
                        activeOffset++;
                    }
                    connectorNumber++;
                }


                // Module 2 connector 1 is added at position 1 of the first bus port, and module 2
                // connector 2 at position 1 of the first lane port (n_l). Both get the same
                // amplitude, offset and polarity.
                m_LpDataSystem.ConnectModuleConnectorToDataTerminal("0102001", 1, 1);
                m_LpDataSystem.SetOutputStateConnector(1, 2, 1, ConnectorE.Both, true);
                m_LpDataSystem.SetVoltageAmplitudeAndOffset(1, 1, 1, 0);
                m_LpDataSystem.SetOutputPolarity(1, false);

                m_LpDataSystem.ConnectModuleConnectorToDataTerminal("0102002", n_l, 1);
                m_LpDataSystem.SetOutputStateConnector(1, 2, 2, ConnectorE.Both, true);
                m_LpDataSystem.SetVoltageAmplitudeAndOffset(n_l, 1, 1, 0);
                m_LpDataSystem.SetOutputPolarity(n_l, false);
            }
            else
            {
                // Without a switch, the loop starts at 1, so it creates TotalLength - 1
                // two-position ports. Port i uses module i + 3, connectors 2 and 4 with adder A2,
                // on terminal i + 2. For example, i = 1 gives "0104002" and "0104004" on terminal
                // 3.
                if (Configuration != MipiParBERTConfigE.D035yt)
                    m_LpDataSystem.SetClockSource(BertClockSourceE.External);
                for (int i = 1; i < numberOfChannelsLength; i++)
                {
                    m_LpDataSystem.CreatePort(2, true);

                    connectorNumber = i + 3;
                    m_LpDataSystem.SetChannelAddMode(connectorNumber, 2, ChannelAddModeE.A2);
                    m_LpDataSystem.SetChannelAddMode(connectorNumber, 4, ChannelAddModeE.A2);
                    m_LpDataSystem.ConnectModuleConnectorToDataTerminal((connectorNumber < 10 ? "010" : "01") + connectorNumber + "002", i + 2, 1);
                    m_LpDataSystem.ConnectModuleConnectorToDataTerminal((connectorNumber < 10 ? "010" : "01") + connectorNumber + "004", i + 2, 2);
                    m_LpDataSystem.SetOutputStateConnector(1, connectorNumber, 2, ConnectorE.Both, true);
                    m_LpDataSystem.SetOutputStateConnector(1, connectorNumber, 4, ConnectorE.Both, true);
                    m_LpDataSystem.SetOutputPolarity(i + 2, false);
                }
            }

            // The placeholder pattern has one entry per channel, TotalLength in all.
            byte[][] dummyValues = new byte[numberOfChannelsLength][];

            // will be left active in all channels
            byte[] clockE1 = new byte[4];
            for (int i = 0; i < clockE1.Length; i++)
                clockE1[i] = 0xFF;

            // Every entry refers to the same 4-byte array, and LpData and HsData receive the same
            // outer array.
            for (int i = 0; i < dummyValues.GetLength(0); i++)
            {
                dummyValues[i] = clockE1;
            }

            LpData = dummyValues;
            HsData = dummyValues;

            // Pattern parameters are computed from the timing after the placeholder data is
            // loaded.
            CalculatePatternParameter(timing, false);

            // Calibration is loaded only for a non-empty path, with the frequency-dependent tables
            // loaded after the base table.
            if (CalibrationTablePath != "")
            {
                LoadCalibrationData(CalibrationTablePath);
                LoadFrequencyDependentCalTables();
            }
            // Delay jitter is enabled unless the configuration is J721E with an HS frequency in
            // m_MipiTimings below 2.27 GHz.
            if (Configuration != MipiParBERTConfigE.J721E || !(m_MipiTimings.HsFrequency < 2.27E9))
                EnableDelayJitter(true);

            // Each system saves its state as "MIPI". This is the setting that LoadDefaultSetting
            // reloads.
            m_ClockSystem.SaveSetting("MIPI");
            m_HsDataSystem.SaveSetting("MIPI");
            m_LpDataSystem.SaveSetting("MIPI");

            // The stored LP frequency is marked "invalid", the same value LoadDefaultSetting
            // writes after reloading.
            m_LpFrequencyStored = "invalid";
            // The HS-data system switches to its internal clock only when neither external signal
            // generator is present.
            if (m_DataSignalGenerator == null && m_ClockSignalGenerator == null)
                m_HsDataSystem.SetClockSource(BertClockSourceE.Internal);

            // Each generator present is reset and configured only for J721E and AbacusParBERT. It
            // gets zero sinusoidal jitter at 1e6 and its output turned on. The clock generator's
            // amplitude is 2 on J721E and 1 otherwise.
            if (m_DataSignalGenerator != null)
            {
                if (Configuration == MipiParBERTConfigE.J721E || Configuration == MipiParBERTConfigE.AbacusParBERT)
                {
                    m_DataSignalGenerator.Reset();
                    m_DataSignalGenerator.SetAmplitude(1);
                    m_DataSignalGenerator.SetSJitter(0, 1e6);
                    m_DataSignalGenerator.SetOutput(true);
                }
            }
            if (m_ClockSignalGenerator != null)
            {
                if (Configuration == MipiParBERTConfigE.J721E || Configuration == MipiParBERTConfigE.AbacusParBERT)
                {
                    m_ClockSignalGenerator.Reset();
                    if (Configuration == MipiParBERTConfigE.J721E)
                        m_ClockSignalGenerator.SetAmplitude(2);
                    else
                        m_ClockSignalGenerator.SetAmplitude(1);
                    m_ClockSignalGenerator.SetSJitter(0, 1e6);
                    m_ClockSignalGenerator.SetOutput(true);
                }
            }
            // Timing is applied first, then skew calibration, both after the wiring, calibration
            // loading and generator setup above.
            SetParBertTiming();
            ApplySkewCalibration();
            // MACR start mode is set on HS data for D035yt, and on both HS data and clock for
            // J721E and AbacusParBERT.
            if (Configuration == MipiParBERTConfigE.D035yt)
            {
                m_HsDataSystem.StartMode = BertStartModeE.MACR;
            }
            else
            {
                if (Configuration == MipiParBERTConfigE.J721E || Configuration == MipiParBERTConfigE.AbacusParBERT)
                {
                    m_HsDataSystem.StartMode = BertStartModeE.MACR;
                    m_ClockSystem.StartMode = BertStartModeE.MACR;
                }
            }
        }

        /// <summary>
        /// Initiallizes the Awg Factory settings
        /// </summary>
        /// <param name="timing">Set of Mipi timing parameters</param>
        public void InitAwgSetting(MipiTimings timing)
        {
            // Throws when no AWG driver array exists.
            if (m_Awgs == null)
                throw new System.Exception("AWG Drivers not avialable. Init not possible.");

            // The timing is stored directly in the field here.
            m_MipiTimings = timing;

            int Awg1stIdx = 0;

            // An M8197A at index 0 acts as master. It is configured separately, its slave list is
            // cleared, and Awg1stIdx = 1 leaves it out of the per-module loop. Slaves are added
            // back at the end.
            if (m_Awgs[0] is VFAgM8197A)
            {
                Awg1stIdx = 1;  // Exclude the M8197A master module from the others
                ((VFAgM8197A)m_Awgs[0]).Stop();
                ((VFAgM8197A)m_Awgs[0]).SetConfigMode(true);
                ((VFAgM8197A)m_Awgs[0]).SetTriggerParameters(0, ArmSlopeE.POSitive, ArmOperationE.SYNChronous);
                ((VFAgM8197A)m_Awgs[0]).SetStartMode(ArmSourceE.IMMediate);
                ((VFAgM8197A)m_Awgs[0]).SetTriggerMode(TriggerModeE.Triggered);
                ((VFAgM8197A)m_Awgs[0]).DeleteAllSlaves();
            }

            // Deembedding of M8195A channels is turned on when module 0 is an M8197A or an M8195A.
            if (m_Awgs[0] is VFAgM8197A || m_Awgs[0] is VFAgM8195A)
            {
                m_DeembedM8195Achannels = true;
            }

            // The loop stops at the first null entry, so modules after a gap are not configured
            // here.
            for (int i = Awg1stIdx; i < m_Awgs.Length; i++)
            {
                if (m_Awgs[i] == null)
                    break;

                m_Awgs[i].Stop();
                m_Awgs[i].SetOutput(false);
                m_Awgs[i].SetTriggerParameters(0, ArmSlopeE.POSitive, true);
                if(m_Awgs[i] is VFAgM8190A)
                    ((VFAgM8190A)m_Awgs[i]).SetAdvancedTriggerSource(AdvancedArmSourceE.TRIGger);
                // Without an M8197A master, module 0 runs on its internal clock and every other
                // module runs on an external clock.
                if(!(m_Awgs[0] is VFAgM8197A))
                {
                    if (i == 0)                   // For MIPI setting M1970A is the master
                        m_Awgs[i].SetClockSource(ClockSourceE.INTernal);
                    else
                        m_Awgs[i].SetClockSource(ClockSourceE.EXTernal);
                }
                // M8195A modules are set to four-channel mode, with the sample memory source and
                // extended delay range enabled.
                if (m_Awgs[i] is VFAgM8195A)
                {
                    ((VFAgM8195A)m_Awgs[i]).SetChannelMode(VFAgM8195AChannelModeE.FOUR);
                    ((VFAgM8195A)m_Awgs[i]).SetSampleMemorySource(true);
                    ((VFAgM8195A)m_Awgs[i]).SetExtendedDelayRange(true);
                }

                // M8190A channels get a 16-bit DAC, DAC output route and normal output. M8195A
                // channels are switched on.
                for (int j = 0; j < m_Awgs[i].GetNumberOfChannels(); j++)
                {
                    if (m_Awgs[i] is VFAgM8190A)
                    {
                        VFAgM8190AChannel channel = (VFAgM8190AChannel)m_Awgs[i].GetChannel(j);
                        channel.SetDacResolution(DacResolutionE._16Bit);
                        channel.SetOutputRoute(OutputRouteE.DAC);
                        channel.SetOutputNormal(true);
                    }
                    else if (m_Awgs[i] is VFAgM8195A)
                    {
                        VFAgM8195AChannel channel = (VFAgM8195AChannel)m_Awgs[i].GetChannel(j);
                        channel.SetOutput(true);
                    }
                }
            }

            // The loop iterates over the channel count of module 0 and acts only when module 0 is
            // an M8190A. It sets immediate start and the marker levels.
            for (int i = Awg1stIdx; i < m_Awgs[0].GetNumberOfChannels(); i++)
            {
                if (m_Awgs[0] is VFAgM8190A)
                {
                    VFAgM8190AChannel channel = (VFAgM8190AChannel)m_Awgs[0].GetChannel(i);
                    channel.SetStartMode(ArmSourceE.IMMediate);
                    channel.SetSyncMarkerLevels(1, 0);
                    channel.SetSampleMarkerLevels(0.5, 0);
                }
            }

            // M8190A modules from index 1 onward take their trigger from BusLocal, and all their
            // channels are put in triggered mode.
            for (int i = 1; i < m_Awgs.Length; i++)
            {
                if (m_Awgs[i] is VFAgM8190A)
                {
                    m_Awgs[i].SetTriggerSource(ArmSourceE.BusLocal);
                    for (int j = 0; j < m_Awgs[i].GetNumberOfChannels(); j++)
                    {
                        VFAgM8190AChannel channel = (VFAgM8190AChannel)m_Awgs[i].GetChannel(j);
                        channel.SetTriggerMode(VFAgM8190ATriggerModeE.Triggered);
                    }
                }
            }

            // Each later module with a set address other than "Unknown" is registered as a slave
            // of the M8197A master.
            if (m_Awgs[0] is VFAgM8197A)
            {
                VFAgM8197A master = (VFAgM8197A)m_Awgs[0];
                for (int i = 1; i < m_Awgs.Length; i++)
                {
                    if (m_Awgs[i] != null && m_Awgs[i].Address != "" && m_Awgs[i].Address != "Unknown")
                        master.SetSlave(m_Awgs[i].Address);
                }
            }

            // Amplifier calibration, then skew calibration, then all delays are applied as the
            // last steps of the AWG setup.
            ApplyAwgAmplifierCalibration();
            ApplySkewCalibration();
            SetAllAwgDelays();
        }

        /// <summary>
        /// Turns on the Factory settings
        /// </summary>
        public void LoadDefaultSetting()
        {
            // Output is stopped first. In AWG mode nothing is reloaded.
            Stop();
            if (!m_AwgMode)
            {
                // The "MIPI" settings saved by InitParBertSetting are reloaded on all three
                // systems.
                m_ClockSystem.LoadSetting("MIPI");
                m_HsDataSystem.LoadSetting("MIPI");
                m_LpDataSystem.LoadSetting("MIPI");

                // The stored LP frequency is marked invalid again, and the LP00 segment is set
                // afterwards.
                m_LpFrequencyStored = "invalid";
                SetLP00Segment();
            }
        }

        /// <summary>
        /// String prefix to identify the clock channel
        /// </summary>
        /// <returns> string </returns>
        private string GenerateLpClockString()
        {
            // The key joins frequency, divider and multiplier with trailing underscores. For
            // example, 100, 2 and 1 give "100_2_1_".
            return m_InstrumentParameter.LpFrequency.ToString() + "_" + m_InstrumentParameter.LpDivider + "_" + m_InstrumentParameter.LpMultiplier + "_";
        }
    }
}
