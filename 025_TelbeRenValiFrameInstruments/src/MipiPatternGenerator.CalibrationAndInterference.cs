/*
 * Keeps calibration tables for each channel and calibration type, and later applies them to the
 * hardware in one of two modes. In AWG mode (m_AwgMode), each channel's positive and negative
 * outputs are mapped to a generator number, which then receives levels, skews and interference
 * settings. In the other mode, the code writes cable delays and driver offsets to the clock, HS
 * data and LP data systems. SetCalibrationTable fills the m_* arrays that the Apply methods and
 * SetInterference read later, so tables must be set before they are applied.
 * SetInterferenceChannel stores the interference lane and then re-runs ApplySkewCalibration, so
 * the extra interference delay lands on that lane.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// Sets one or several calibration tables and send it to the instruments depending on the calibration type.
        /// </summary>
        /// <param name="channel">Channel the calibration table is assigned to. E.g., Data0n</param>
        /// <param name="type">Calibration type</param>
        /// <param name="tables">Table array</param>
        public void SetCalibrationTable(string channel, MipiCalibrationTypeE type, VFCalTable[] tables)
        {
            // The channel name becomes a table index with the clocks first and the data lanes
            // after them. "Clock" gives 0, "ClockN" gives N, "Data" gives 1, and "DataN" gives N +
            // max(1, ActiveBusses). For example, with two active busses "Clock1" gives 1 and
            // "Data0" gives 2. With one bus or none, "Data0" gives 1. Any other name keeps 0.
            int dataChNo = 0;
            if (channel.Equals("Clock"))
            {
                dataChNo = 0;
            }
            else if (channel.StartsWith("Clock") && !channel.Contains("Data"))
            {
                // The text after "Clock" must be a plain integer, otherwise int.Parse throws.
                // Exact "Clock" never reaches this line because the Equals test comes first.
                dataChNo = int.Parse(channel.Substring(5));
            }
            else if (channel == "Data")
            {
                dataChNo = 1;
            }
            else if (channel.StartsWith("Data"))
            {
                // Adding the bus count moves the data lanes past the clock slots. For example,
                // "Data2" with three active busses gives 2 + 3 = 5.
                dataChNo = int.Parse(channel.Substring(4)) + Math.Max(1, m_MipiBusLayout.ActiveBusses);
            }

            // Per-channel types store two tables, tables[0] and tables[1], in slots dataChNo*2 and
            // dataChNo*2+1, so the array must hold at least two entries. Global types store only
            // tables[0] in slot 0 and ignore the channel. Each cast throws if the table has a
            // different dimension class than the slot expects.
            switch (type)
            {
                case MipiCalibrationTypeE.DiffAmplHs:
                    // Worked example: for dataChNo 2, the two tables go to slots 4 and 5 of the HS
                    // differential-amplitude array.
                    m_DiffAmplCalibrationHsOutput[dataChNo * 2] = (VFCalTable1dim)tables[0];
                    m_DiffAmplCalibrationHsOutput[dataChNo * 2 + 1] = (VFCalTable1dim)tables[1];
                    break;
                case MipiCalibrationTypeE.LowLevelHs:
                    m_LowLevelCalibrationHsOutput[dataChNo * 2] = (VFCalTable1dim)tables[0];
                    m_LowLevelCalibrationHsOutput[dataChNo * 2 + 1] = (VFCalTable1dim)tables[1];
                    break;
                case MipiCalibrationTypeE.HighLevelLp:
                    m_HighLevelCalibrationLpOutput[dataChNo * 2] = (VFCalTable2dim)tables[0];
                    m_HighLevelCalibrationLpOutput[dataChNo * 2 + 1] = (VFCalTable2dim)tables[1];
                    break;
                case MipiCalibrationTypeE.LowLevelLp:
                    m_LowLevelCalibrationLpOutput[dataChNo * 2] = (VFCalTable2dim)tables[0];
                    m_LowLevelCalibrationLpOutput[dataChNo * 2 + 1] = (VFCalTable2dim)tables[1];
                    break;
                case MipiCalibrationTypeE.LowLevelLpInterference:
                    m_LpInterferenceCalibrationLow[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.HighLevelLpInterference:
                    m_LpInterferenceCalibrationHigh[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.EyeOpeningJitter:
                    m_EyeOpeningJitter[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.EyeOpeningVoltage:
                    m_EyeOpeningVoltage[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.VicmLp:
                    m_VicmCalibrationLpOutput[dataChNo * 2] = (VFCalTable1dim)tables[0];
                    m_VicmCalibrationLpOutput[dataChNo * 2 + 1] = (VFCalTable1dim)tables[1];
                    break;
                case MipiCalibrationTypeE.Jitter:
                    m_JitterCalibration[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.SJSingle:
                    m_SJCalibrationSingleLane[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.VariableIsi:
                    m_VariableISICalibration[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.VariableIsiFreqSweep:
                    m_VariableISIFreqSweepCalibration[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.VariableIsiSkew:
                    m_VariableISISkewCalibration[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.IsiTrace:
                    m_IsiTraceCalibration[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.IsiTraceSkew:
                    m_IsiTraceSkew[0] = (VFCalTable0dim)tables[0];
                    break;
                case MipiCalibrationTypeE.SJAll:
                    m_SJCalibrationAllLanes[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.IntrAPairSkew:
                    // Intra-pair skew takes one slot per channel index, not the doubled index used
                    // by the level tables.
                    m_IntraModuleSkew[dataChNo] = (VFCalTable0dim)tables[0];
                    break;
                case MipiCalibrationTypeE.OutputAmplifier:
                    // The output-amplifier table is stored per channel index.
                    // ApplyAwgAmplifierCalibration later reads this array by bus number.
                    m_OutAmplifierCalibration[dataChNo] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.IntErPairSkew:
                    // With a multi-bus layout, the inter-module skew goes to the slot given by the
                    // channel. ApplySkewCalibration's ParBERT path reads slots 0 and 1 in that
                    // case. Otherwise the table always goes to slot 0.
                    if (BusLayout != null && BusLayout.Length > 1)
                    {
                        m_InterModuleSkew[dataChNo] = (VFCalTable0dim)tables[0];
                    }
                    else
                    {
                        m_InterModuleSkew[0] = (VFCalTable0dim)tables[0];
                    }
                    break;
                case MipiCalibrationTypeE.SystemsSkew:
                    m_SystemSkews[0] = (VFCalTable0dim)tables[0];
                    break;
                case MipiCalibrationTypeE.Interference:
                    m_InterferenceCalibration[0] = (VFCalTable2dim)tables[0];
                    break;
                case MipiCalibrationTypeE.InterferenceSE:
                    m_InterferenceCalibrationSE[0] = (VFCalTable1dim)tables[0];
                    break;
                case MipiCalibrationTypeE.InterferenceSkew:
                    m_InterferenceSkew[0] = (VFCalTable0dim)tables[0];
                    break;
                case MipiCalibrationTypeE.ESpike:
                    m_eSpikeCalibration[0] = (VFCalTable2dim)tables[0];
                    break;
                // Calibration types not listed above are ignored without an error.
                default:
                    break;
            }
        }

        /// <summary>
        /// This function saves a calibration table in the ValiFrame calibration folder. The table
        /// can be either be transmitter or receiver specific, which in required to get it stored in the
        /// correct sub directory.
        /// </summary>
        /// <param name="table">Calibration table to be stored SingleX, SingleScurveResult or SingleEye specific.</param>
        /// <param name="folder">Sub folder to be used for saving</param>
        public void SaveCalibrationTable(VFCalTable table, string folder)
        {
            // The subdirectory is kept on the shared CalData object, so it stays in effect for
            // later saves through CalData until it is set again. For example, folder "Rx" gives
            // "DPhy\Rx" on Windows.
            if (string.IsNullOrEmpty(folder))
            {
                this.CalData.CalTablesSubDirectory = "DPhy";
            }
            else
            {
                this.CalData.CalTablesSubDirectory = Path.Combine("DPhy", folder);
            }
            // The table's own offline flag is passed on, so CalData chooses how to store it from
            // the table itself.
            this.CalData.SaveCalTable(table, table.IsOffline());
        }

        /// <summary>
        /// Gets the module and connector number for a given lane (Clock, Data0p,...)
        /// </summary>
        /// <param name="lane">Lane, for the ParBERT this would be the connector</param>
        /// <param name="moduleNumber">Module number</param>
        /// <param name="connectorNumber">Connector number</param>
        public void GetConnector(string lane, out int moduleNumber, out int connectorNumber)
        {
            // Each lane gets a line number that is then split into a module and a connector pair.
            // "Clock" and any unmatched name stay at 0, "Clock1" is 1, "Clock2" is 2, and "DataN"
            // is m_dataOffset + N + 1.
            int lineNumber = 0;
            if (lane.StartsWith("Data"))
            {
                // The text after "Data" must parse as an integer. A suffix such as "p" makes
                // int.Parse throw.
                lineNumber += m_dataOffset + int.Parse(lane.Substring(4))  + 1;
            }
            else if (lane.Equals("Clock1"))
            {
                lineNumber = 1;
            }
            else if (lane.Equals("Clock2"))
            {
                lineNumber = 2;
            }

            lineNumber = lineNumber + 1;
            moduleNumber = lineNumber / 2 + 2;
            connectorNumber = (lineNumber % 2) * 2 + 1;
        }

        /// <summary>
        /// Sets all AWG amplitudes and offsets according to the calibration for each channel so no further calibration is required
        /// </summary>
        /// <returns>True calibration was successful</returns>
        public bool ApplyAwgAmplifierCalibration()
        {
            // Only AWG mode is supported; in any other mode the method throws instead of returning
            // false.
            if (m_AwgMode)
            {
                bool result = true;
                // Channel 0 and channels 1 through m_Channels are processed, which is m_Channels +
                // 1 channels. Each one is handled twice: the positive output (true) first, then
                // the negative output (false).
                for (int i = 0; i <= m_Channels; i++)
                {
                    int generatoNo;
                    int busNumber; int busChannelNumber;
                    GetAwgGeneratorFromChannel(i, true, out busNumber, out busChannelNumber, out generatoNo);

                    // When the first AWG is an M8197A, the bus number is lowered by one before
                    // indexing, so a reported bus 1 reads calibration entry 0.
                    if (m_Awgs[0] is VFAgM8197A)
                    {
                        busNumber -= 1;
                    }

                    double amplitude; double offset;
                    // The tests short-circuit in order. A missing array, a bus or channel beyond
                    // the table, a failed Get, or a zero amplitude each fall back to the defaults.
                    if (m_OutAmplifierCalibration == null || m_OutAmplifierCalibration.Length <= busNumber || m_OutAmplifierCalibration[busNumber].Count <= busChannelNumber || 
                        m_OutAmplifierCalibration[busNumber].Get(busChannelNumber, out amplitude, out offset) == false || amplitude == 0)
                    {
                        // set defaults if not available or zero
                        amplitude = DefaultAwgAmplitude;
                        offset = DefaultAwgOffset;
                        // One missing entry marks the whole result false, but the loop goes on, so
                        // every output is still programmed. The method returns true only if every
                        // output found a usable entry.
                        result = false;
                    }
                    // SetAwgOutputLevels turns the flat generator number into an AWG and one of
                    // its channels.
                    SetAwgOutputLevels(generatoNo, amplitude, offset);

                    // The negative output gets the same M8197A bus shift as the positive output.
                    GetAwgGeneratorFromChannel(i, false, out busNumber, out busChannelNumber, out generatoNo);

                    if (m_Awgs[0] is VFAgM8197A)
                    {
                        busNumber -= 1;
                    }

                    // Same lookup and default fallback as for the positive output, now with the
                    // negative output's bus and channel.
                    if (m_OutAmplifierCalibration == null || m_OutAmplifierCalibration.Length <= busNumber || m_OutAmplifierCalibration[busNumber].Count <= busChannelNumber ||
                        m_OutAmplifierCalibration[busNumber].Get(busChannelNumber, out amplitude, out offset) == false || amplitude == 0)
                    {
                        // set defaults if not available or zero
                        amplitude = DefaultAwgAmplitude;
                        offset = DefaultAwgOffset;
                        result = false;
                    }

                    // The negative output is programmed separately, so the two outputs of a
                    // channel can carry different calibrated levels.
                    SetAwgOutputLevels(generatoNo, amplitude, offset);
                }
                return result;
            }
            else
            {
                throw new Exception("This method is not supported by the ParBERT");
            }
        }

        /// <summary>
        /// Sets all skews of the current system and module configuration according to the values stored during the skew analysis.
        /// </summary>
        /// <returns>True if skew calibration was successful for all channels, False if any table is missing</returns>
        public bool ApplySkewCalibration()
        {
            // In AWG mode, each output's delay is the inter-module skew of its bus from table 0.
            // Outputs on a bus channel above 0 also add their intra-module skew. For example, an
            // inter value of 12 plus an intra value of 3 gives 15. Bus channel 0 gets only the
            // inter-module part.
            if (m_AwgMode)
            {
                bool result = true;
                for (int i = 0; i <= m_Channels; i++)
                {
                    int generatorNo;
                    int busNumber; int busChannelNumber;
                    GetAwgGeneratorFromChannel(i, true, out busNumber, out busChannelNumber, out generatorNo);

                    if (m_Awgs[0] is VFAgM8197A)
                    {
                        busNumber -= 1;
                    }

                    double delay;
                    // The value -99 is treated like a missing entry: the delay becomes 0 and the
                    // result turns false.
                    if (m_InterModuleSkew == null || m_InterModuleSkew[0] == null || m_InterModuleSkew[0].Count <= busNumber || m_InterModuleSkew[0].Get(busNumber, out delay) == false || delay == -99)
                    {
                        delay = 0;
                        result = false;
                    }
                    if (busChannelNumber > 0)
                    {
                        double intraDelay;
                        // Here the intra-module table is indexed by bus number, with one value per
                        // bus channel. A missing or -99 entry leaves only the inter-module delay
                        // and marks the result false.
                        if (m_IntraModuleSkew != null && m_IntraModuleSkew[busNumber].Count > busChannelNumber && m_IntraModuleSkew[busNumber].Get(busChannelNumber, out intraDelay) == true && intraDelay != -99)
                        {
                            delay += intraDelay;
                        }
                        else
                        {
                            result = false;
                        }
                    }

                    // SetSkew receives the summed delay for this generator. The negative output
                    // below repeats the same calculation with its own bus and channel.
                    SetSkew(generatorNo, delay);

                    GetAwgGeneratorFromChannel(i, false, out busNumber, out busChannelNumber, out generatorNo);

                    if (m_Awgs[0] is VFAgM8197A)
                    {
                        busNumber -= 1;
                    }

                    if (m_InterModuleSkew == null || m_InterModuleSkew[0] == null || m_InterModuleSkew[0].Count <= busNumber || m_InterModuleSkew[0].Get(busNumber, out delay) == false || delay == -99)
                    {
                        delay = 0;
                        result = false;
                    }
                    if (busChannelNumber > 0)
                    {
                        double intraDelay;
                        if (m_IntraModuleSkew != null && m_IntraModuleSkew[busNumber].Count > busChannelNumber && m_IntraModuleSkew[busNumber].Get(busChannelNumber, out intraDelay) == true && intraDelay != -99)
                        {
                            delay += intraDelay;
                        }
                        else
                        {
                            result = false;
                        }
                    }

                    SetSkew(generatorNo, delay);
                }
                return result;
            }
            else
            {
                // The ParBERT path needs both skew tables. With a multi-bus layout it also needs
                // the second inter-module table, because it is read for the LP clock lanes. If any
                // is missing, it returns false before touching the hardware.
                if (m_IntraModuleSkew == null || m_InterModuleSkew == null || m_InterModuleSkew[0] == null || (BusLayout != null && BusLayout.Length > 1 && m_InterModuleSkew[1] == null))
                {
                    return false;
                }
                // The intra-module table must have one entry per data channel plus one per clock.
                // For example, 4 data channels with 2 busses need 6 entries, and a single bus
                // needs 5.
                int noOfChannels = m_Channels + 1;
                if (BusLayout != null && BusLayout.Length > 1)
                {
                    noOfChannels = m_Channels + BusLayout.Length;
                }
                if (m_IntraModuleSkew.Length != noOfChannels)
                {
                    return false;
                }
                // Each of the first m_Channels + 1 intra entries must hold exactly two values.
                // Value 0 is the HS skew for connector 2 and value 1 is the LP skew.
                for (int i = 0; i < m_Channels + 1; i++)
                {
                    if (m_IntraModuleSkew[i].Count != 2)
                    {
                        return false;
                    }
                }
                double delay;
                double delayClock = 0;
                double delayInterference = 0;
                double moduleSkew;
                // This module skew is only the base of the interference delay. moduleSkew is read
                // again per port further down. Single and LowDataRate configurations take
                // inter-module entry 1; the others take entry 2.
                if (Configuration == MipiParBERTConfigE.Single || Configuration == MipiParBERTConfigE.LowDataRate)
                {
                    if (m_InterModuleSkew[0].Count < 2 || m_InterModuleSkew[0].Get(1, out moduleSkew) == false)
                    {
                        moduleSkew = 0;
                    }
                }
                else
                {
                    if (m_InterModuleSkew[0].Count < 3 || m_InterModuleSkew[0].Get(2, out moduleSkew) == false)
                    {
                        moduleSkew = 0;
                    }
                }

                // An interference delay exists only when the interference-skew table holds exactly
                // one value and the inter-module table more than one. Otherwise interference lanes
                // get no extra delay.
                if (m_InterferenceSkew[0].Count == 1 && m_InterModuleSkew[0].Count > 1)
                {
                    m_InterferenceSkew[0].Get(0, out delayInterference);
                    delayInterference += moduleSkew;
                }

                int index = 0;
                // These names match HS port indices to lanes in the single-HS-system case, where
                // port 1 is the clock.
                string[] dataLines = new string[] { "Clock", "Data0", "Data1", "Data2", "Data3", "Data4", "Data5", "Data6", "Data7", "Data8", "Data9" };
                // With a multi-bus layout, the data and LP delays come from inter-module table 1
                // instead of table 0.
                int firstModule = 0;
                if (BusLayout != null && BusLayout.Length > 1)
                {
                    firstModule = 1;
                }

                // With a single HS system, port i + 1 carries the lane dataLines[i]. Tracing the
                // index: port 0 (Clock) reads inter entry 0. Port 1 (Data0) is forced to 0 as the
                // reference. Then the index grows by 2 per port, so Data1 reads entry 2 and Data2
                // reads entry 4.
                if (SingleHsSystem)
                {
                    if (m_HsDataSystem != null)
                    {
                        index = 0;
                        for (int i = 0; i < m_HsDataSystem.GetNumberOfDataPorts(); i++)
                        {
                            if (m_InterModuleSkew[0].Count == 0 || m_InterModuleSkew[0].Count <= index || i == 1 || m_InterModuleSkew[0].Get(index, out delayClock) == false)
                            {
                                delayClock = 0;
                            }
                            // The first intra-module value of port i goes only to connector 2, and
                            // only when no HF switch is present.
                            if (m_IntraModuleSkew.Length <= i || m_IntraModuleSkew[i].Get(0, out moduleSkew) == false)
                            {
                                moduleSkew = 0;
                            }
                            // The interference lane gets the interference delay on top of its
                            // clock-relative delay.
                            if (m_InterferenceChannel != null && m_InterferenceChannel == dataLines[i])
                            {
                                m_HsDataSystem.SetCableDelay(1 + i, 1, m_DefaultCableSkew + delayClock + delayInterference);
                                if (m_SwitchAvailable == false)
                                {
                                    m_HsDataSystem.SetCableDelay(1 + i, 2, m_DefaultCableSkew + moduleSkew + delayClock + delayInterference);
                                }
                            }
                            else
                            {
                                m_HsDataSystem.SetCableDelay(1 + i, 1, m_DefaultCableSkew + delayClock);
                                if (m_SwitchAvailable == false)
                                {
                                    m_HsDataSystem.SetCableDelay(1 + i, 2, m_DefaultCableSkew + moduleSkew + delayClock);
                                }
                            }
                            // The ISI-skew lane is written again here, with m_IsiSkew instead of
                            // the interference delay. If one lane is both, the ISI value is the
                            // one left in place.
                            if (m_IsiSkewChannel != null && m_IsiSkewChannel == dataLines[i])
                            {
                                m_HsDataSystem.SetCableDelay(1 + i, 1, m_DefaultCableSkew + delayClock + m_IsiSkew);
                                if (m_SwitchAvailable == false)
                                {
                                    m_HsDataSystem.SetCableDelay(1 + i, 2, m_DefaultCableSkew + moduleSkew + delayClock + m_IsiSkew);
                                }
                            }
                            // The index does not move after port 0, which is why Data0 and the
                            // clock both see index 0 and Data0 is then forced to 0.
                            if (i != 0) index = index + 2;
                        }
                    }
                }
                else
                {
                    // With a separate clock system, there is one clock port per bus. Port 1
                    // (Clock0) is the reference at 0. Port 2 reads inter entry 0 and port 3 reads
                    // entry 2.
                    if (m_ClockSystem != null)
                    {
                        noOfChannels = 1;
                        if (BusLayout != null && BusLayout.Length > 1)
                        {
                            noOfChannels = BusLayout.Length;
                        }
                        index = 0;
                        for (int i = 1; i <= noOfChannels; i++)
                        {
                            if (m_InterModuleSkew[0].Count == 0 || m_InterModuleSkew[0].Count <= index || i == 1 || m_InterModuleSkew[0].Get(index, out delayClock) == false)
                            {
                                delayClock = 0;
                            }
                            if (m_IntraModuleSkew[i].Get(0, out moduleSkew) == false)
                            {
                                moduleSkew = 0;
                            }
                            // This read follows and replaces the per-port read just above, so
                            // every clock port's connector-2 skew comes from value 0 of intra
                            // entry 0, or 0 if that fails.
                            if (m_IntraModuleSkew[0].Get(0, out moduleSkew) == false)
                            {
                                moduleSkew = 0;
                            }
                            // Clock port i is named "Clock" + (i - 1). SetInterferenceChannel
                            // turns a bare "Clock" into "Clock0", so it matches port 1.
                            if (m_InterferenceChannel != null && (m_InterferenceChannel == "Clock" || m_InterferenceChannel == "Clock" + (i - 1)))
                            {
                                m_ClockSystem.SetCableDelay(i, 1, m_DefaultCableSkew + delayClock + delayInterference);
                                if (m_SwitchAvailable == false)
                                {
                                    m_ClockSystem.SetCableDelay(i, 2, m_DefaultCableSkew + delayClock + moduleSkew + delayInterference);
                                }
                            }
                            else
                            {
                                m_ClockSystem.SetCableDelay(i, 1, m_DefaultCableSkew + delayClock);
                                if (m_SwitchAvailable == false)
                                {
                                    m_ClockSystem.SetCableDelay(i, 2, m_DefaultCableSkew + delayClock + moduleSkew);
                                }
                            }
                            // As on the data side, a clock port selected for ISI skew is
                            // overwritten with m_IsiSkew added. Any interference delay is dropped
                            // on that port.
                            if (m_IsiSkewChannel != null)
                            {
                                if (m_IsiSkewChannel == "Clock" || m_IsiSkewChannel == "Clock" + (i - 1))
                                {
                                    m_ClockSystem.SetCableDelay(i, 1, m_DefaultCableSkew + delayClock + m_IsiSkew);
                                    if (m_SwitchAvailable == false)
                                    {
                                        m_ClockSystem.SetCableDelay(i, 2, m_DefaultCableSkew + delayClock + moduleSkew + m_IsiSkew);
                                    }
                                }
                            }

                            if (i != 1) index = index + 2;
                        }
                    }

                    // Data port i is "Data" + (i - 1). Data0 on port 1 is the reference at 0.
                    // Because the index starts at 1 and only moves after port 1, port 2 reads
                    // entry 1 and port 3 reads entry 3 from the firstModule table.
                    index = 1;
                    if (m_HsDataSystem != null)
                    {
                        delay = 0;
                        // Set data channels only if no double-bus configuration
                        for (int i = 1; i <= m_Channels; i++)
                        {
                            if (m_InterModuleSkew[firstModule].Count == 0 || m_InterModuleSkew[firstModule].Count <= index || i == 1 || m_InterModuleSkew[firstModule].Get(index, out delay) == false)
                            {
                                delay = 0;
                            }
                            // Intra entry i holds this data lane's connector-2 skew in its first
                            // value.
                            if (m_IntraModuleSkew[i].Get(0, out moduleSkew) == false)
                            {
                                moduleSkew = 0;
                            }

                            // The interference delay is added only to the data lane named exactly
                            // "DataN", with no p/n suffix.
                            if (m_InterferenceChannel != null && m_InterferenceChannel == "Data" + (i - 1))
                            {
                                m_HsDataSystem.SetCableDelay(i, 1, m_DefaultCableSkew + delay + delayInterference);
                                if (m_SwitchAvailable == false)
                                {
                                    m_HsDataSystem.SetCableDelay(i, 2, m_DefaultCableSkew + moduleSkew + delay + delayInterference);
                                }
                            }
                            else
                            {
                                m_HsDataSystem.SetCableDelay(i, 1, m_DefaultCableSkew + delay);
                                if (m_SwitchAvailable == false)
                                {
                                    m_HsDataSystem.SetCableDelay(i, 2, m_DefaultCableSkew + moduleSkew + delay);
                                }
                            }
                            // The ISI lane is rewritten with m_IsiSkew, as on the HS side. The
                            // later write wins over the interference setting.
                            if (m_IsiSkewChannel != null && m_IsiSkewChannel == "Data" + (i - 1))
                            {
                                m_HsDataSystem.SetCableDelay(i, 1, m_DefaultCableSkew + delay + m_IsiSkew);
                                if (m_SwitchAvailable == false)
                                {
                                    m_HsDataSystem.SetCableDelay(i, 2, m_DefaultCableSkew + moduleSkew + delay + m_IsiSkew);
                                }
                            }

                            if (i != 1) index = index + 2;
                        }
                    }
                }

                // The LP index starts at 1 with a single HS system and at 0 otherwise. It grows by
                // 2 after every port except port 0.
                if (m_LpDataSystem != null)
                {
                    if (SingleHsSystem)
                    {
                        index = 1;
                    }
                    else
                    {
                        index = 0;
                    }

                    // With a switch, connectors 1 and 2 of module 2 first get the plain default
                    // skew. The clock lane written below maps to connectors 3 and 4 of that
                    // module.
                    if (m_SwitchAvailable)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 2, m_DefaultCableSkew);
                    }

                    for (int i = 0; i < m_LpDataSystem.GetNumberOfDataPorts(); i++)
                    {
                        double LpDelay = 0;

                        // Clock connector
                        if (i == 0)
                        {
                            // LP port 0 is the clock. Its delay is inter entry `index` of the
                            // firstModule table, with 0 if that entry is absent.
                            if (m_InterModuleSkew[firstModule].Count == 0 || m_InterModuleSkew[firstModule].Count <= index || m_InterModuleSkew[firstModule].Get(index, out delay) == false)
                            {
                                delay = 0;
                            }
                            LpDelay = delay;
                        }
                        // For 3 Bus LP only, 112 will be different anyway
                        else if (i < BusLayout.Length)
                        {
                            // Ports 1 up to BusLayout.Length - 1 are the further bus clocks. Each
                            // adds table 0's entry index + 1 to value 0 of table 1. With two
                            // busses and no single HS system, port 1 reads entry 1.
                            if (m_InterModuleSkew[0].Count == 0 || m_InterModuleSkew[0].Count <= index + 1 || m_InterModuleSkew[0].Get(index + 1, out delay) == false)
                            {
                                delay = 0;
                            }
                            LpDelay = delay;
                            if (m_InterModuleSkew[1].Count == 0 || m_InterModuleSkew[1].Get(0, out delay) == false)
                            {
                                delay = 0;
                            }
                            LpDelay += delay;
                        }
                        else
                        {
                            // Port BusLayout.Length is the first data lane and is forced to 0.
                            // Later ports read entry index - BusLayout.Length - 1. For example,
                            // with 2 busses, port 3 reads entry 1 and port 4 reads entry 3,
                            // matching the HS data entries.
                            if (m_InterModuleSkew[firstModule].Count == 0 || i == BusLayout.Length || m_InterModuleSkew[firstModule].Count <= index - BusLayout.Length - 1 || m_InterModuleSkew[firstModule].Get(index - BusLayout.Length - 1, out delay) == false)
                            {
                                delay = 0;
                            }
                            LpDelay = delay;
                        }

                        if (m_SwitchAvailable)
                        {
                            int moduleNo; int connectorNo;
                            // With a switch, the second intra value of port i is added only to the
                            // second connector of the pair.
                            if (m_IntraModuleSkew.Length <= i || m_IntraModuleSkew[i].Count < 2 || m_IntraModuleSkew[i].Get(1, out moduleSkew) == false)
                            {
                                moduleSkew = 0;
                            }

                            // The LP port is mapped to a lane name for GetConnector. Port 0 is the
                            // clock. Port 1 is Clock1 with several busses, otherwise Data0. Port 2
                            // is Clock2 with more than two busses, Data0 with exactly two,
                            // otherwise Data(2 - ActiveBusses). Higher ports are Data(i -
                            // ActiveBusses). For example, with 2 busses port 3 becomes Data1.
                            if (i == 0)
                            {
                                GetConnector("Clock", out moduleNo, out connectorNo);
                            }
                            else if (i == 1)
                            {
                                if(BusLayout.ActiveBusses > 1)
                                {
                                    GetConnector("Clock1", out moduleNo, out connectorNo);
                                }
                                else
                                {
                                    GetConnector("Data0", out moduleNo, out connectorNo);
                                }
                            }
                            else if (i == 2)
                            {
                                if (BusLayout.ActiveBusses > 2)
                                {
                                    GetConnector("Clock2", out moduleNo, out connectorNo);
                                }
                                else if (BusLayout.ActiveBusses == 2)
                                {
                                    GetConnector("Data" + (i - 2), out moduleNo, out connectorNo);
                                }
                                else
                                {
                                    GetConnector("Data" + (i - BusLayout.ActiveBusses), out moduleNo, out connectorNo);
                                }
                            }
                            else
                            {
                                GetConnector("Data" + (i - BusLayout.ActiveBusses), out moduleNo, out connectorNo);
                            }
                            // The interference match here uses "Clock" for port 0, "Clock" + i,
                            // and "Data" + (i - 1). This numbering is separate from the lane
                            // mapping used above to pick the connectors.
                            if (m_InterferenceChannel != null && ((m_InterferenceChannel == "Clock" && i == 0) || m_InterferenceChannel == "Clock" + (i) || m_InterferenceChannel == "Data" + (i - 1)))
                            {
                                m_LpDataSystem.SetCableDelayConnector(1, moduleNo, connectorNo, m_DefaultCableSkew + LpDelay + delayInterference);
                                m_LpDataSystem.SetCableDelayConnector(1, moduleNo, connectorNo + 1, m_DefaultCableSkew + LpDelay + moduleSkew + delayInterference);
                            }
                            else
                            {
                                m_LpDataSystem.SetCableDelayConnector(1, moduleNo, connectorNo, m_DefaultCableSkew + LpDelay);
                                m_LpDataSystem.SetCableDelayConnector(1, moduleNo, connectorNo + 1, m_DefaultCableSkew + LpDelay + moduleSkew);
                            }

                            // A matching ISI lane overwrites both connectors with m_IsiSkew added
                            // in place of the interference delay.
                            if (m_IsiSkewChannel != null)
                            {
                                if ((m_IsiSkewChannel == "Clock" && i == 0) || m_IsiSkewChannel == "Clock" + (i) || m_IsiSkewChannel == "Data" + (i - 1))
                                {
                                    m_LpDataSystem.SetCableDelayConnector(1, moduleNo, connectorNo, m_DefaultCableSkew + LpDelay + m_IsiSkew);
                                    m_LpDataSystem.SetCableDelayConnector(1, moduleNo, connectorNo + 1, m_DefaultCableSkew + LpDelay + moduleSkew + m_IsiSkew);
                                }
                            }

                            // This runs once per LP port. It only reloads the switch timing fields
                            // from m_HfSwitchTiming, so repeating it gives the same values.
                            ApplySwitchCalibration();
                        }
                        else
                        {
                            // Without a switch, LP port i uses module i + 2. Connectors 1 and 2
                            // get the lane delay. Connectors 3 and 4 get the same delay plus the
                            // lane's second intra value. For example, port 0 uses module 2.
                            m_LpDataSystem.SetCableDelayConnector(1, i + 2, 1, m_DefaultCableSkew + LpDelay);
                            m_LpDataSystem.SetCableDelayConnector(1, i + 2, 2, m_DefaultCableSkew + LpDelay);
                            if (m_IsiSkewChannel != null)
                            {
                                // The ISI match here only checks "Data" + (i - 1). Clock ports
                                // never get the ISI skew on this path, and interference adds
                                // nothing to LP delays without a switch.
                                if (m_IsiSkewChannel == "Data" + (i - 1))
                                {
                                    m_LpDataSystem.SetCableDelayConnector(1, i + 2, 1, m_DefaultCableSkew + LpDelay + m_IsiSkew);
                                    m_LpDataSystem.SetCableDelayConnector(1, i + 2, 2, m_DefaultCableSkew + LpDelay + m_IsiSkew);
                                }
                            }

                            if (m_IntraModuleSkew.Length <= i || m_IntraModuleSkew[i].Count < 2 || m_IntraModuleSkew[i].Get(1, out moduleSkew) == false)
                            {
                                moduleSkew = 0;
                            }
                            m_LpDataSystem.SetCableDelayConnector(1, i + 2, 3, m_DefaultCableSkew + moduleSkew + LpDelay);
                            m_LpDataSystem.SetCableDelayConnector(1, i + 2, 4, m_DefaultCableSkew + moduleSkew + LpDelay);
                            if (m_IsiSkewChannel != null)
                            {
                                if (m_IsiSkewChannel == "Data" + (i - 1))
                                {
                                    m_LpDataSystem.SetCableDelayConnector(1, i + 2, 3, m_DefaultCableSkew + moduleSkew + LpDelay + m_IsiSkew);
                                    m_LpDataSystem.SetCableDelayConnector(1, i + 2, 4, m_DefaultCableSkew + moduleSkew + LpDelay + m_IsiSkew);
                                }
                            }
                        }

                        if (i != 0) index = index + 2;
                    }
                }

                // Once the table-shape checks pass, the ParBERT path reports success even where
                // single entries were missing and replaced by 0.
                return true;
            }
        }

        /// <summary>
        /// Checks if an system skew calibration is availableand can be applied to the instrument.
        /// </summary>
        /// <returns>True en data available</returns>
        public bool IsSystemSkewAvailable()
        {
            // A usable system-skew table has 4 values with separate clock and data systems, or 2
            // with a single HS system. Any other count, or a missing table, means unavailable.
            if (m_SystemSkews == null || m_SystemSkews[0] == null)
            {
                return false;
            }
            if (SingleHsSystem == false)
            {
                if (m_SystemSkews[0].Count != (4))
                {
                    return false;
                }
            }
            else
            {
                if (m_SystemSkews[0].Count != (2))
                {
                    return false;
                }
            }

            double skewDelay;
            // The result of this read is not checked; availability depends only on the table
            // count.
            m_SystemSkews[0].Get(0, out skewDelay);
            return true;
        }

        /// <summary>
        /// Sets the intra-module skews of the current system and module configuration according to the values stored skew calibration with AWT M9503.
        /// </summary>
        /// <returns>True if skew calibration available</returns>
        public bool ApplySystemSkew()
        {
            // AWG mode is rejected with an exception, not a false return. False is returned only
            // when the system-skew table is missing or has the wrong size.
            if (m_AwgMode)
            {
                throw new Exception("Method only suitable for a ParBERT configuration. Use ApplyDelays() for the AWGs");
            }
            if (IsSystemSkewAvailable() == false)
            {
                return false;
            }
            double skewDelay;
            // Value 0 is the clock system offset, or the single HS system's offset. Value 1 is the
            // LP/HS timing adjustment. Value 2, read only with separate systems, is the data
            // system offset.
            m_SystemSkews[0].Get(0, out skewDelay); // Clock
            double lpHsAdjust;
            m_SystemSkews[0].Get(1, out lpHsAdjust);
            // Half a unit interval at the HS frequency. For example, a frequency of 1e9 gives
            // 5e-10.
            double hsDelayHalfUi = 0.5 / m_MipiTimings.HsFrequency;
            m_InstrumentParameter.LpHsTimingAdjustment = lpHsAdjust;

            if (SingleHsSystem == false)
            {
                // Negative skews are clamped to 0, because the driver offset is only set to a
                // value of zero or above.
                if (skewDelay >= 0)
                {
                    m_ClockSystem.DelayOffsetDriver = skewDelay;
                }
                else
                {
                    m_ClockSystem.DelayOffsetDriver = 0;
                }

                // The instrument parameters record the offset actually applied, after clamping,
                // not the raw table value.
                m_InstrumentParameter.HsClockSystemSkew = m_ClockSystem.DelayOffsetDriver;
                m_SystemSkews[0].Get(2, out skewDelay); // Data

                if (skewDelay >= 0)
                {
                    m_HsDataSystem.DelayOffsetDriver = skewDelay;
                }
                else
                {
                    m_HsDataSystem.DelayOffsetDriver = 0;
                }

                m_InstrumentParameter.HsDataSystemSkew = m_HsDataSystem.DelayOffsetDriver;

                // Clock ports get no extra delay. Data ports 1 through m_Channels are shifted by
                // half a UI, plus 0.4/1000000 (4e-7) in the LowDataRate configuration.
                for (int i = 1; i <= m_ClockSystem.GetNumberOfDataPorts(); i++)
                {
                    m_ClockSystem.SetDelay(i, 0, 0);
                }
                for (int i = 0; i < m_Channels; i++)
                {
                    if (Configuration == MipiParBERTConfigE.LowDataRate)
                    {
                        m_HsDataSystem.SetDelay(i + 1, 0, hsDelayHalfUi + 0.4 / 1000000);
                    }
                    else
                    {
                        m_HsDataSystem.SetDelay(i + 1, 0, hsDelayHalfUi);
                    }
                }
            }
            else
            {
                // With a single HS system, value 0 sets that system's offset. The clock parameter
                // mirrors the data parameter because both share one system.
                if (skewDelay >= 0)
                {
                    m_HsDataSystem.DelayOffsetDriver = skewDelay;
                }
                else
                {
                    m_HsDataSystem.DelayOffsetDriver = 0;
                }
                m_InstrumentParameter.HsDataSystemSkew = m_HsDataSystem.DelayOffsetDriver;
                m_InstrumentParameter.HsClockSystemSkew = m_InstrumentParameter.HsDataSystemSkew;
                // Port 1 carries the clock and stays at 0. Data ports 2 through m_Channels + 1 are
                // shifted by half a UI.
                m_HsDataSystem.SetDelay(1, 0, 0);
                for (int i = 1; i <= m_Channels; i++)
                {
                    m_HsDataSystem.SetDelay(i + 1, 0, hsDelayHalfUi);
                }
            }

            return true;
        }

        /// <summary>
        /// Applies the previously determined calibration values to the ParBERT OPS504 High-frequency switches.
        /// This has to be done whenever a new system or module configuration is set.
        /// </summary>
        public void ApplySwitchCalibration() 
        {
            // The values are taken only when there is exactly one table with six values; otherwise
            // the fields keep their previous contents. In order, they are: clock LP-to-HS delay,
            // clock HS-to-LP delay, data LP-to-HS delay, data HS-to-LP delay, attenuation, and
            // differential attenuation. This method itself only stores them in fields.
            if (m_HfSwitchTiming != null && m_HfSwitchTiming.Length == 1 && m_HfSwitchTiming[0].Count == 6)
            {
                double temp;
                m_HfSwitchTiming[0].Get(0, out temp);
                m_ClockSwitchDelayLpHs = temp;
                m_HfSwitchTiming[0].Get(1, out temp);
                m_ClockSwitchDelayHsLp = temp;
                m_HfSwitchTiming[0].Get(2, out temp);
                m_DataSwitchDelayLpHs = temp;
                m_HfSwitchTiming[0].Get(3, out temp);
                m_DataSwitchDelayHsLp = temp;
                m_HfSwitchTiming[0].Get(4, out temp);
                m_SwitchAttenuation = temp;
                m_HfSwitchTiming[0].Get(5, out temp);
                m_SwitchDiffAttenuation = temp;
            }
        }

        /// <summary>
        /// Configures the interference channel and corresponding generator
        /// </summary>
        /// <param name="channel">Interference virtual channel</param>
        /// <param name="interferenceGenerator">Generator to use</param>
        public void SetInterferenceChannel(string channel, IVFStimulus interferenceGenerator)
        {
            // A data name uses only the single digit at position 4, mapped through
            // BusLayout.GetChannelFromIndex, and any p/n suffix is appended again. For example,
            // "Data1p" becomes the bus-layout name for index 1 plus "p". A bare "Clock" becomes
            // "Clock0".
            m_InterferenceChannel = channel;
            if (channel.StartsWith("Data"))
            {
                m_InterferenceChannel = BusLayout.GetChannelFromIndex(int.Parse(channel.Substring(4, 1)), true);
                if (channel.EndsWith("p") || channel.EndsWith("n"))
                {
                    m_InterferenceChannel = m_InterferenceChannel + channel.Substring(5);
                }
            }
            else if (channel.StartsWith("Clock"))
            {
                if (channel == "Clock")
                {
                    m_InterferenceChannel = "Clock0";
                }
                if (channel.EndsWith("p") || channel.EndsWith("n"))
                {
                    m_InterferenceChannel = m_InterferenceChannel + channel.Substring(5);
                }
            }

            // A new generator starts at amplitude 0.03 with its output on. When null is passed,
            // the previous generator is set to amplitude 1 unless the configuration is Dual, and
            // its output is left as it was.
            if (interferenceGenerator != null)
            {
                interferenceGenerator.SetAmplitude(0.03);
                interferenceGenerator.SetOutput(true);
            }
            else
            {
                if (m_InterferenceGenerator != null)
                {
                    if (Configuration != MipiParBERTConfigE.Dual)
                    {
                        m_InterferenceGenerator.SetAmplitude(1);
                    }
                }
            }
            // The new generator replaces the old one only after the old one has been adjusted
            // above.
            m_InterferenceGenerator = interferenceGenerator;

            // Now also reset or set interference
            SetFrequency();
            // The interference channel must be stored before this call, because
            // ApplySkewCalibration reads m_InterferenceChannel to add the interference delay to
            // that lane.
            ApplySkewCalibration();
        }

        /// <summary>
        /// Sets the interference at the defined virtual channels.
        /// </summary>
        /// <param name="frequency">Frequency of the interference generator</param>
        /// <param name="amplitude">Peak-to-peak amplitude</param>
        public void SetInterference(string channel, double frequency, double amplitude, bool useCalibration)
        {
            // In AWG mode the request is passed to SetInterferenceAwg for both HS and LP. The code
            // then continues into the generator path below as well.
            if (m_AwgMode)
            {
                SetInterferenceAwg(channel, MipiInterferenceE.Both, amplitude, frequency);
            }
            bool singleEnded = false;
            bool positive = true;
            // A trailing "p" or "n" marks a single-ended request and is removed. "p" selects the
            // positive table. Beyond this suffix, the channel name does not choose an output in
            // this method.
            if (channel.EndsWith("n") || channel.EndsWith("p"))
            {
                singleEnded = true;
                positive = channel.EndsWith("p");
                channel = channel.Substring(0, channel.Length - 1);
            }

            int attOD = 4;
            if (m_InterferenceGenerator != null)
            {
                m_InterferenceGenerator.SetFrequency(frequency);
                // The amplitude is clamped to at least 1e-4 before the calibration lookup, so the
                // table is never asked for zero or a negative value.
                if (amplitude < 0.0001) amplitude = 0.0001;

                if (singleEnded)
                {
                    if (positive)
                    {
                        if (m_InterferenceCalibrationSE != null)
                        {
                            if (m_InterferenceCalibrationSE[0] != null)
                            {
                                if (useCalibration)
                                {
                                    // GetInitialX turns the wanted amplitude into the setting that
                                    // should produce it. Single-ended tables use index 0 for
                                    // positive and index 1 for negative. When useCalibration is
                                    // false, the requested amplitude is used as given.
                                    m_InterferenceCalibrationSE[0].GetInitialX(amplitude, out amplitude);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (m_InterferenceCalibrationSE != null)
                        {
                            if (m_InterferenceCalibrationSE[1] != null)
                            {
                                if (useCalibration)
                                {
                                    m_InterferenceCalibrationSE[1].GetInitialX(amplitude, out amplitude);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (m_InterferenceCalibration != null)
                    {
                        if (m_InterferenceCalibration[0] != null)
                        {
                            if (useCalibration)
                            {
                                // The differential table is two-dimensional, so the setting
                                // depends on both frequency and amplitude.
                                m_InterferenceCalibration[0].GetInitialX(frequency, amplitude, out amplitude);
                            }
                        }
                    }
                }

                // This second clamp covers a calibration result below the minimum.
                if (amplitude < 0.0001) amplitude = 0.0001; // minimum 100µV

                // The programmed amplitude is the target times 2 times attOD with a switch, or
                // times 4 times attOD without. For example, 0.01 gives 0.08 with a switch and 0.16
                // without.
                if (m_SwitchAvailable)
                {
                    m_InterferenceGenerator.SetAmplitude(amplitude * 2 * attOD);
                }
                else
                {
                    m_InterferenceGenerator.SetAmplitude(amplitude * 4 * attOD);
                }
            }
        }

        /// <summary>
        /// Sets the interference at the defined virtual channels.
        /// </summary>
        /// <param name="frequency">Frequency of the interference generator</param>
        /// <param name="amplitudeUI">Peak-to-peak amplitude in UI</param>
        public void SetInterferenceAwg(string channel, MipiInterferenceE signal, double amplitudeUI, double jFrequency)
        {
            bool singleEnded = false;
            bool positive = true;
            // As in SetInterference, a trailing p or n selects one single-ended output and is
            // removed before the range is chosen.
            if (channel.EndsWith("n") || channel.EndsWith("p"))
            {
                singleEnded = true;
                positive = channel.EndsWith("p");
                channel = channel.Substring(0, channel.Length - 1);
            }

            int generatoNo;
            int busNumber;
            int busChannelNumber;

            // The channel name chooses the range of channel indices. "Clock" is 0, "Data" is 1
            // through m_Channels, "DataN" is N + 1, and "All" is 0 through m_Channels. Any other
            // name, such as "Clock1", keeps the full range 0 through m_Channels.
            int start = 0;
            int end = m_Channels;
            if (channel == "Clock")
            {
                start = 0;
                end = 0;
            }
            else if (channel == "Data")
            {
                start = 1;
                end = m_Channels;
            }
            else if (channel.StartsWith("Data"))
            {
                start = int.Parse(channel.Substring(4)) + 1;
                end = start;
            }
            else if (channel == "All")
            {
                start = 0;
                end = m_Channels;
            }

            // first, reset interferences of all channels
            for (int i = 0; i < m_AwgChannelSettings.Count; i++)
            {
                // Every AWG channel setting is first reset to amplitude 0 at 100000000. Earlier
                // interference is therefore always cleared, even when a new channel is then
                // selected.
                m_AwgChannelSettings[i].SetHsInterference(0, 100000000);
                m_AwgChannelSettings[i].SetLpInterference(0, 100000000);
            }

            // An empty name or "None" stops after the reset, which leaves interference off
            // everywhere.
            if (channel == "" || channel == "None")
            {
                // return, as we are already done (all channels turned off)
                return;
            }

            for (int i = start; i <= end; i++)
            {
                // Single-ended requests change only the chosen polarity's generator. Differential
                // requests give the same amplitude and frequency to both generators of the
                // channel.
                if (singleEnded == true)
                {
                    GetAwgGeneratorFromChannel(i, positive, out busNumber, out busChannelNumber, out generatoNo);

                    // HS and LP interference are set separately, so signal selects HS, LP or both
                    // on each generator.
                    if (signal == MipiInterferenceE.HS || signal == MipiInterferenceE.Both)
                    {
                        m_AwgChannelSettings[generatoNo].SetHsInterference(amplitudeUI, jFrequency);
                    }
                    if (signal == MipiInterferenceE.LP || signal == MipiInterferenceE.Both)
                    {
                        m_AwgChannelSettings[generatoNo].SetLpInterference(amplitudeUI, jFrequency);
                    }
                }
                else
                {
                    GetAwgGeneratorFromChannel(i, true, out busNumber, out busChannelNumber, out generatoNo);
                    if (signal == MipiInterferenceE.HS || signal == MipiInterferenceE.Both)
                    {
                        m_AwgChannelSettings[generatoNo].SetHsInterference(amplitudeUI, jFrequency);
                    }
                    if (signal == MipiInterferenceE.LP || signal == MipiInterferenceE.Both)
                    {
                        m_AwgChannelSettings[generatoNo].SetLpInterference(amplitudeUI, jFrequency);
                    }
                    GetAwgGeneratorFromChannel(i, false, out busNumber, out busChannelNumber, out generatoNo);

                    if (signal == MipiInterferenceE.HS || signal == MipiInterferenceE.Both)
                    {
                        m_AwgChannelSettings[generatoNo].SetHsInterference(amplitudeUI, jFrequency);
                    }
                    if (signal == MipiInterferenceE.LP || signal == MipiInterferenceE.Both)
                    {
                        m_AwgChannelSettings[generatoNo].SetLpInterference(amplitudeUI, jFrequency);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the output amplitude and offset
        /// </summary>
        /// <param name="generatorNo">Generator number considering bus and channel of multi-bus devices</param>
        /// <param name="amplitude">Amplitude in Volt</param>
        /// <param name="offset">Offset in Volt</param>
        public void SetAwgOutputLevels(int generatorNo, double amplitude, double offset)
        {
            // The flat generator number is walked across the AWGs by adding up their channel
            // counts. For example, with two 4-channel AWGs, generator 5 lands on AWG 1, channel 1.
            int busIndex;
            int generatorIndex = -1;
            int generatorSum = 0;
            for (busIndex = 0; busIndex < m_Awgs.Length; busIndex++)
            {
                if (m_Awgs[busIndex].GetNumberOfChannels() + generatorSum > generatorNo)
                {
                    generatorIndex = generatorNo - generatorSum;
                    break;
                }
                else
                {
                    generatorSum += m_Awgs[busIndex].GetNumberOfChannels();
                }
            }
            // A generator number at or beyond the total channel count leaves the index at -1 and
            // throws.
            if (generatorIndex < 0)
            {
                throw new Exception("CheckAndSetAwgSkewDelay: Skew or delay index out of range.");
            }
            ((IVFStimulus)m_Awgs[busIndex].GetChannel(generatorIndex)).SetLevels(amplitude, offset);
        }
    }
}
