/*
 * Builds, loads and hands out the calibration tables of the MIPI pattern generator. InitCalTables
 * derives output names from the module and generator layout and fills every table array with
 * default curves through the InitCalTable overloads. LoadCalibrationData calls it first, then
 * reads the tables from the calibration store through LoadCalTable, and for most tables restores
 * the default when a load reports failure. Tables that depend on the HS and LP frequencies are
 * read from a subfolder named after those rates, either as the last step of LoadCalibrationData or
 * later through the parameterless overload, which reuses the stored CalibrationTablePath.
 * GetCalibrationTable maps a "Clock" or "Data" channel name to a position in the per-output
 * arrays, which hold two entries per channel, and returns the matching tables.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// Initializes calibration tables
        /// </summary>
        public void InitCalTables()
        {
            // Number of modules in use; it sizes the per-module arrays (output amplifier and
            // intra-module skew) and is fixed at 2 in the two-dimensional configuration.
            Int32 intermodules;

            // prepare strings for the output channel names m<m>g<g> as passed to the PatternGen:
            String[] channels = new String[2 * (m_Channels + 1)];
            // The two-dimensional layout uses fixed names: the clock on generators 1 and 2 of
            // module 1 and the next channel on generators 1 and 2 of module 2.
            if (Configuration == MipiParBERTConfigE.MipiParBERTConfig2Dim)
            {
                intermodules = 2;
                // bus is forked
                channels[0] = "m1g1";
                channels[1] = "m1g2";
                // forked bus data is forked a second time
                channels[2] = "m2g1";
                channels[3] = "m2g2";
            }
            else
            {
                // Otherwise the clock sits on generators 1 and 2 of module 1, and data channels
                // follow, alternating between generators 3/4 of one module and generators 1/2 of
                // the next.
                channels[0] = "m" + 1 + "g" + 1;
                channels[1] = "m" + 1 + "g" + 2;
                Int32 py = 1;
                Int32 ppy = 1;
                // Keeping the clock separated starts the data one slot later, so data begins on
                // module 2 and module 1 carries only the clock.
                if (m_KeepClockSeparated)
                {
                    py++;
                    ppy++;
                }
                // Channel slots are rounded up to whole modules of two slots each: m_Channels=3
                // gives ceil((3+1)/2)=2 without separation and ceil((3+2)/2)=3 with it.
                intermodules = (int)Math.Ceiling((((Double)m_Channels + (Double)ppy) / 2.0d));
                Int32 pz;
                for (pz = 2; pz < 2 * (m_Channels + 1); pz += 2)
                {
                    // py counts half-module slots: an even slot maps to g1/g2 and an odd slot to
                    // g3/g4 of module py/2+1. Example without separation and m_Channels=2: py=1
                    // gives m1g3,m1g4 and py=2 gives m2g1,m2g2.
                    Int32 ppx = py / 2 + 1;
                    if (py % 2 == 0)
                    {
                        channels[pz] = "m" + ppx + "g" + 1;
                        channels[pz + 1] = "m" + ppx + "g" + 2;
                    }
                    else
                    {

                        channels[pz] = "m" + ppx + "g" + 3;
                        channels[pz + 1] = "m" + ppx + "g" + 4;
                    }
                    py++;
                }
            }
            Int32 n;
            // n is twice the channel count including the clock, so each per-output array below has
            // one entry per generator output.
            n = channels.Length;
            String pdx;
            m_DiffAmplCalibrationHsOutput = new VFCalTable1dim[n];
            m_LowLevelCalibrationHsOutput = new VFCalTable1dim[n];
            m_HighLevelCalibrationLpOutput = new VFCalTable2dim[n];
            m_LowLevelCalibrationLpOutput = new VFCalTable2dim[n];
            m_LpInterferenceCalibrationLow = new VFCalTable1dim[n];
            m_LpInterferenceCalibrationHigh = new VFCalTable1dim[n];
            // Per-module tables are sized by intermodules instead of n.
            m_OutAmplifierCalibration = new VFCalTable1dim[intermodules];
            m_EyeOpeningJitter = new VFCalTable1dim[n];
            m_EyeOpeningVoltage = new VFCalTable1dim[n];
            m_VicmCalibrationLpOutput = new VFCalTable1dim[n];

            // These tables are shared by all channels and each have a single slot.
            m_JitterCalibration = new VFCalTable1dim[1];
            m_IsiTraceCalibration = new VFCalTable1dim[1];
            m_SJCalibrationSingleLane = new VFCalTable1dim[1];
            m_SJCalibrationAllLanes = new VFCalTable1dim[1];
            m_VariableISICalibration = new VFCalTable1dim[1];
            m_VariableISISkewCalibration = new VFCalTable1dim[1];
            m_VariableISIFreqSweepCalibration = new VFCalTable1dim[1];
            m_IsiTraceSkew = new VFCalTable0dim[1];
            m_IntraModuleSkew = new VFCalTable0dim[intermodules];
            // Two inter-module skew slots exist when more than one bus is laid out. Only slot 0 is
            // filled below, and only in the four-dimensional configuration.
            if (BusLayout != null && BusLayout.Length > 1)
            {
                m_InterModuleSkew = new VFCalTable0dim[2];
            }
            else
            {
                m_InterModuleSkew = new VFCalTable0dim[1];
            }
            m_SystemSkews = new VFCalTable0dim[1];
            m_InterferenceSkew = new VFCalTable0dim[1];
            m_InterferenceCalibration = new VFCalTable2dim[1];
            m_InterferenceCalibrationSE = new VFCalTable1dim[1];
            m_eSpikeCalibration = new VFCalTable2dim[1];
            m_HfSwitchTiming = new VFCalTable0dim[1];

            // Suffix appended to most table names when a switch is available, which gives those
            // setups distinct table names. HfSwitchTiming never gets it.
            pdx = "";
            if (m_SwitchAvailable)
            {
                pdx = "Switch";
            }
            Int32 i;
            // Walks the outputs in pairs: indices i and i+1 are the two generator outputs of one
            // channel, and their names come from the matching entries in channels.
            for (i = 0; i < n; i += 2)
            {
                m_DiffAmplCalibrationHsOutput[i] = new VFCalTable1dim("DiffAmplitudeCalibrationHs" + channels[i] + pdx);
                InitCalTable(m_DiffAmplCalibrationHsOutput[i], MonotonyType.Decreasing);
                m_DiffAmplCalibrationHsOutput[i + 1] = new VFCalTable1dim("DiffAmplitudeCalibrationHs" + channels[i + 1] + pdx);
                InitCalTable(m_DiffAmplCalibrationHsOutput[i + 1], MonotonyType.Decreasing);

                // The low-level HS table is built by hand instead of through InitCalTable. Its
                // default points (100,0) and (0,0) are flat at zero instead of an identity curve,
                // and it gets no Offline parameter.
                m_LowLevelCalibrationHsOutput[i] = new VFCalTable1dim("LowLevelCalibrationHs" + channels[i] + pdx);
                m_LowLevelCalibrationHsOutput[i].Clear();
                m_LowLevelCalibrationHsOutput[i].MonotonyX = MonotonyType.Decreasing;
                m_LowLevelCalibrationHsOutput[i].Append(100, 0);
                m_LowLevelCalibrationHsOutput[i].Append(0, 0);
                m_LowLevelCalibrationHsOutput[i].CopyToInitialCalTable();
                m_LowLevelCalibrationHsOutput[i + 1] = new VFCalTable1dim("LowLevelCalibrationHs" + channels[i + 1] + pdx);
                m_LowLevelCalibrationHsOutput[i + 1].Clear();
                m_LowLevelCalibrationHsOutput[i + 1].MonotonyX = MonotonyType.Decreasing;
                m_LowLevelCalibrationHsOutput[i + 1].Append(100, 0);
                m_LowLevelCalibrationHsOutput[i + 1].Append(0, 0);
                m_LowLevelCalibrationHsOutput[i + 1].CopyToInitialCalTable();

                m_HighLevelCalibrationLpOutput[i] = new VFCalTable2dim("HighLevelCalibrationLp" + channels[i] + pdx);
                InitCalTable(m_HighLevelCalibrationLpOutput[i], false);
                m_HighLevelCalibrationLpOutput[i + 1] = new VFCalTable2dim("HighLevelCalibrationLp" + channels[i + 1] + pdx);
                InitCalTable(m_HighLevelCalibrationLpOutput[i + 1], false);
                m_LowLevelCalibrationLpOutput[i] = new VFCalTable2dim("LowLevelCalibrationLp" + channels[i] + pdx);
                InitCalTable(m_LowLevelCalibrationLpOutput[i], false);
                m_LowLevelCalibrationLpOutput[i + 1] = new VFCalTable2dim("LowLevelCalibrationLp" + channels[i + 1] + pdx);
                InitCalTable(m_LowLevelCalibrationLpOutput[i + 1], false);

                // The interference and eye-opening tables are created only at even indices and
                // their names contain no channel, so every even entry has the same name and the
                // odd entries stay null.
                m_LpInterferenceCalibrationLow[i] = new VFCalTable1dim("LpInterferenceCalibrationLow" + pdx);
                InitCalTable(m_LpInterferenceCalibrationLow[i], MonotonyType.Decreasing);
                m_LpInterferenceCalibrationHigh[i] = new VFCalTable1dim("LpInterferenceCalibrationHigh" + pdx);
                InitCalTable(m_LpInterferenceCalibrationHigh[i], MonotonyType.Decreasing);

                m_EyeOpeningJitter[i] = new VFCalTable1dim("EyeOpeningCalibrationJitter" + pdx);
                InitCalTable(m_EyeOpeningJitter[i], MonotonyType.Decreasing);
                m_EyeOpeningVoltage[i] = new VFCalTable1dim("EyeOpeningCalibrationVoltage" + pdx);
                InitCalTable(m_EyeOpeningVoltage[i], MonotonyType.Decreasing);

                m_VicmCalibrationLpOutput[i] = new VFCalTable1dim("VicmCalibrationLp" + channels[i] + pdx);
                InitCalTable(m_VicmCalibrationLpOutput[i], MonotonyType.Decreasing);
                m_VicmCalibrationLpOutput[i + 1] = new VFCalTable1dim("VicmCalibrationLp" + channels[i + 1] + pdx);
                InitCalTable(m_VicmCalibrationLpOutput[i + 1], MonotonyType.Decreasing);
            }
            // Module numbers in the table names are 1-based, so index 0 gives names ending in m1.
            for (i = 0; i < intermodules; i++)
            {
                m_IntraModuleSkew[i] = new VFCalTable0dim("IntraModuleSkewm" + (i + 1) + pdx);
                InitCalTable(m_IntraModuleSkew[i]);
                m_OutAmplifierCalibration[i] = new VFCalTable1dim("OutputAmplifierm" + (i + 1) + pdx);
                InitCalTable(m_OutAmplifierCalibration[i], MonotonyType.NotSpecified);
                // Replaces every point of the default curve with DefaultAwgAmplitude and
                // DefaultAwgOffset, so the output amplifier starts from these defaults and not
                // from the identity curve.
                for (Int32 o = 0; o < m_OutAmplifierCalibration[i].Count; o++)
                {
                    m_OutAmplifierCalibration[i].Set(o, DefaultAwgAmplitude, DefaultAwgOffset);
                }
            }
            // Inter-module skew is created only in the four-dimensional configuration. In every
            // other configuration the slots of m_InterModuleSkew stay null.
            if (Configuration == MipiParBERTConfigE.MipiParBERTConfig4Dim)
            {
                m_InterModuleSkew[0] = new VFCalTable0dim("InterModuleSkew" + pdx);
                InitCalTable(m_InterModuleSkew[0]);
            }

            // The SJ, ISI, interference, e-spike and switch-timing tables get their defaults here.
            // The frequency-dependent ones among them are replaced later by
            // LoadFrequencyDependentCalTables.
            m_SJCalibrationSingleLane[0] = new VFCalTable1dim("SJCalibrationSingle" + pdx);
            InitCalTable(m_SJCalibrationSingleLane[0], MonotonyType.Increasing);
            m_JitterCalibration[0] = new VFCalTable1dim("ISICalibration" + pdx);
            InitCalTable(m_JitterCalibration[0], MonotonyType.Increasing);
            m_SJCalibrationAllLanes[0] = new VFCalTable1dim("SJCalibrationAll" + pdx);
            InitCalTable(m_SJCalibrationAllLanes[0], MonotonyType.Increasing);
            m_VariableISICalibration[0] = new VFCalTable1dim("VariableISICalibration" + pdx);
            InitCalTable(m_VariableISICalibration[0], MonotonyType.Increasing);
            m_VariableISIFreqSweepCalibration[0] = new VFCalTable1dim("VariableISIFreqSweepCalibration" + pdx);
            InitCalTable(m_VariableISIFreqSweepCalibration[0], MonotonyType.NotSpecified);
            m_VariableISISkewCalibration[0] = new VFCalTable1dim("VariableISISkewCalibration" + pdx);
            InitCalTable(m_VariableISISkewCalibration[0], MonotonyType.Increasing);
            m_IsiTraceCalibration[0] = new VFCalTable1dim("ISITraceCalibration" + pdx);
            InitCalTable(m_IsiTraceCalibration[0], MonotonyType.Increasing);
            m_IsiTraceSkew[0] = new VFCalTable0dim("ISITraceSkewCalibration" + pdx);
            InitCalTable(m_IsiTraceSkew[0]);

            m_InterferenceCalibration[0] = new VFCalTable2dim("MipiInterference" + pdx);
            InitCalTable(m_InterferenceCalibration[0], true);
            m_InterferenceCalibrationSE[0] = new VFCalTable1dim("MipiInterferenceSE" + pdx);
            InitCalTable(m_InterferenceCalibrationSE[0], MonotonyType.Increasing);
            m_InterferenceSkew[0] = new VFCalTable0dim("MipiInterferenceSkew" + pdx);
            InitCalTable(m_InterferenceSkew[0]);
            m_eSpikeCalibration[0] = new VFCalTable2dim("MipiESpike" + pdx);
            InitCalTable(m_eSpikeCalibration[0], true);
            // The name of this table never carries the switch suffix, unlike the other names here.
            m_HfSwitchTiming[0] = new VFCalTable0dim("HfSwitchTiming");
            InitCalTable(m_HfSwitchTiming[0]);
        }

        /// <summary>
        /// Rebuilds all tables with defaults, then loads each one from path. If a load returns
        /// false, the table is reset to the default InitCalTables gave it. The frequency-dependent
        /// tables are loaded last.
        /// </summary>
        public void LoadCalibrationData(String path)
        {
            String[] channels;
            Int32 i, n;
            // Only the number of names matters below. With several active busses there is one
            // clock per bus, so 2 busses and 4 data lanes give 6 names and n=12.
            if (m_MipiBusLayout.ActiveBusses > 1)
            {
                channels = new String[m_Channels + m_MipiBusLayout.ActiveBusses];
                for (i = 0; i < m_MipiBusLayout.ActiveBusses; i++)
                {
                    channels[i] = "Clock" + i;
                }
                for (i = 0; i < m_Channels; i++)
                {
                    channels[i + m_MipiBusLayout.ActiveBusses] = "Data" + i;
                }
            }
            else
            {
                channels = new String[m_Channels + 1];
                channels[0] = "Clock";
                for (i = 0; i < m_Channels; i++)
                {
                    channels[i + 1] = "Data" + i;
                }
            }

            // Two outputs per name; the loop below stops at the arrays sized in InitCalTables.
            n = channels.Length * 2;

            // The path is stored first so that the parameterless LoadFrequencyDependentCalTables
            // can reuse it later.
            CalibrationTablePath = path;
            // Replaces every table object, so data loaded earlier is discarded before the new
            // load.
            InitCalTables();
            // The arrays hold 2*(m_Channels+1) entries. With 2 busses and 4 lanes, n=12 but the
            // arrays hold 10, so i takes the values 0, 2, 4, 6 and 8.
            for (i = 0; i < n && i < m_DiffAmplCalibrationHsOutput.Length; i += 2)
            {
                // The two outputs of the pair are handled one after the other. Each fallback uses
                // the same monotony as in InitCalTables.
                if (LoadCalTable(m_DiffAmplCalibrationHsOutput[i], path, true) == false)
                {
                    InitCalTable(m_DiffAmplCalibrationHsOutput[i], MonotonyType.Decreasing);
                }
                if (LoadCalTable(m_DiffAmplCalibrationHsOutput[i + 1], path, true) == false)
                {
                    InitCalTable(m_DiffAmplCalibrationHsOutput[i + 1], MonotonyType.Decreasing);
                }
                // The fallback rebuilds the same flat-at-zero curve that InitCalTables wrote, not
                // the identity curve that InitCalTable gives.
                if (LoadCalTable(m_LowLevelCalibrationHsOutput[i], path, true) == false)
                {
                    m_LowLevelCalibrationHsOutput[i].Clear();
                    m_LowLevelCalibrationHsOutput[i].MonotonyX = MonotonyType.Decreasing;
                    m_LowLevelCalibrationHsOutput[i].Append(100, 0);
                    m_LowLevelCalibrationHsOutput[i].Append(0, 0);
                    m_LowLevelCalibrationHsOutput[i].CopyToInitialCalTable();
                }
                if (LoadCalTable(m_LowLevelCalibrationHsOutput[i + 1], path, true) == false)
                {
                    m_LowLevelCalibrationHsOutput[i + 1].Clear();
                    m_LowLevelCalibrationHsOutput[i + 1].MonotonyX = MonotonyType.Decreasing;
                    m_LowLevelCalibrationHsOutput[i + 1].Append(100, 0);
                    m_LowLevelCalibrationHsOutput[i + 1].Append(0, 0);
                    m_LowLevelCalibrationHsOutput[i + 1].CopyToInitialCalTable();
                }
                if (LoadCalTable(m_HighLevelCalibrationLpOutput[i], path, true) == false)
                {
                    InitCalTable(m_HighLevelCalibrationLpOutput[i], false);
                }
                if (LoadCalTable(m_HighLevelCalibrationLpOutput[i + 1], path, true) == false)
                {
                    InitCalTable(m_HighLevelCalibrationLpOutput[i + 1], false);
                }
                if (LoadCalTable(m_LowLevelCalibrationLpOutput[i], path, true) == false)
                {
                    InitCalTable(m_LowLevelCalibrationLpOutput[i], false);
                }
                if (LoadCalTable(m_LowLevelCalibrationLpOutput[i + 1], path, true) == false)
                {
                    InitCalTable(m_LowLevelCalibrationLpOutput[i + 1], false);
                }
                // Only the even-index interference entries exist, so only those are loaded.
                if (LoadCalTable(m_LpInterferenceCalibrationLow[i], path, true) == false)
                {
                    InitCalTable(m_LpInterferenceCalibrationLow[i], MonotonyType.Decreasing);
                }
                if (LoadCalTable(m_LpInterferenceCalibrationHigh[i], path, true) == false)
                {
                    InitCalTable(m_LpInterferenceCalibrationHigh[i], MonotonyType.Decreasing);
                }
                // The eye-opening tables are not loaded here. They are read with the
                // frequency-dependent tables.
                if (LoadCalTable(m_VicmCalibrationLpOutput[i], path, true) == false)
                {
                    InitCalTable(m_VicmCalibrationLpOutput[i], MonotonyType.Decreasing);
                }
                if (LoadCalTable(m_VicmCalibrationLpOutput[i + 1], path, true) == false)
                {
                    InitCalTable(m_VicmCalibrationLpOutput[i + 1], MonotonyType.Decreasing);
                }
            }

            // m_IntraModuleSkew and m_OutAmplifierCalibration both have intermodules entries, so
            // one index serves both arrays.
            for (i = 0; i < m_IntraModuleSkew.Length; i++)
            {
                if (LoadCalTable(m_IntraModuleSkew[i], path, true) == false)
                {
                    InitCalTable(m_IntraModuleSkew[i]);
                }
                // The result of this load is not checked, and no default is applied again to the
                // output amplifier table.
                LoadCalTable(m_OutAmplifierCalibration[i], path, true);
            }
            // Uses the same condition as the creation in InitCalTables; in other configurations
            // slot 0 is null and is not touched.
            if (Configuration == MipiParBERTConfigE.MipiParBERTConfig4Dim)
            {
                if (LoadCalTable(m_InterModuleSkew[0], path, true) == false)
                {
                    InitCalTable(m_InterModuleSkew[0]);
                }
            }
            // The shared single-slot tables are each loaded once from the base path.
            if (LoadCalTable(m_InterferenceCalibration[0], path, true) == false)
            {
                InitCalTable(m_InterferenceCalibration[0], true);
            }
            if (LoadCalTable(m_InterferenceCalibrationSE[0], path, true) == false)
            {
                InitCalTable(m_InterferenceCalibrationSE[0], MonotonyType.Increasing);
            }
            if (LoadCalTable(m_InterferenceSkew[0], path, true) == false)
            {
                InitCalTable(m_InterferenceSkew[0]);
            }
            if (LoadCalTable(m_eSpikeCalibration[0], path, true) == false)
            {
                InitCalTable(m_eSpikeCalibration[0], true);
            }
            if (LoadCalTable(m_HfSwitchTiming[0], path, true) == false)
            {
                InitCalTable(m_HfSwitchTiming[0]);
            }

            if (LoadCalTable(m_VariableISISkewCalibration[0], path, true) == false)
            {
                InitCalTable(m_VariableISISkewCalibration[0], MonotonyType.Decreasing);
            }
            if (LoadCalTable(m_IsiTraceSkew[0], path, true) == false)
            {
                InitCalTable(m_IsiTraceSkew[0]);
            }
            if (LoadCalTable(m_VariableISICalibration[0], path, true) == false)
            {
                InitCalTable(m_VariableISICalibration[0], MonotonyType.Increasing);
            }
            if (LoadCalTable(m_VariableISIFreqSweepCalibration[0], path, true) == false)
            {
                InitCalTable(m_VariableISIFreqSweepCalibration[0], MonotonyType.NotSpecified);
            }

            // The frequency-dependent tables are read from a subfolder of path.
            LoadFrequencyDependentCalTables(path);
        }

        /// <summary>
        /// Loads the tables that vary with the HS and LP rates. Each table whose load fails gets
        /// its default curve again.
        /// </summary>
        public Boolean LoadFrequencyDependentCalTables(String path)
        {
            //load calibration data that depends on HS/LP frequency.
            //[0].Lane Delay ISI for Jitter. This is indexed with Hs-Frequency
            //[1].ISI Trace For EdgeSep Timing . This is indexed with Hs-Frequency
            Int32 bitRate = (int)(MipiTiming.HsFrequency / 1e6);

            // The subfolder name uses the rates truncated to whole MHz and kHz: HsFrequency 2.5e9
            // and LpFrequency 1e7 give "HS2500LP10000".
            String ds = "HS" + bitRate + "LP" + (int)(MipiTiming.LpFrequency / 1e3);

            // Every table below is loaded from this subfolder, not from the base path.
            path = Path.Combine(path, ds);

            if (LoadCalTable(m_JitterCalibration[0], path, true) == false)
            {
                InitCalTable(m_JitterCalibration[0], MonotonyType.Increasing);
            }
            if (LoadCalTable(m_IsiTraceCalibration[0], path, true) == false)
            {
                InitCalTable(m_IsiTraceCalibration[0], MonotonyType.Increasing);
            }

            // The SJ tables are loaded unless the configuration is one-dimensional and
            // m_MipiTimings.HsFrequency is below 2.27e9. When the loads are skipped, both tables
            // keep their current contents.
            if (Configuration != MipiParBERTConfigE.MipiParBERTConfig1Dim || !(m_MipiTimings.HsFrequency < 2.27e9))
            {
                if (LoadCalTable(m_SJCalibrationSingleLane[0], path, true) == false)
                {
                    InitCalTable(m_SJCalibrationSingleLane[0], MonotonyType.Increasing);
                }
                if (LoadCalTable(m_SJCalibrationAllLanes[0], path, true) == false)
                {
                    InitCalTable(m_SJCalibrationAllLanes[0], MonotonyType.Increasing);
                }
            }
            // Only entry 0 of each eye-opening array is loaded. The other even entries keep the
            // defaults from InitCalTables.
            if (LoadCalTable(m_EyeOpeningJitter[0], path, true) == false)
            {
                InitCalTable(m_EyeOpeningJitter[0], MonotonyType.Decreasing);
            }
            if (LoadCalTable(m_EyeOpeningVoltage[0], path, true) == false)
            {
                InitCalTable(m_EyeOpeningVoltage[0], MonotonyType.Decreasing);
            }
            // Returns true whatever the individual loads returned.
            return true;
        }

        /// <summary>
        /// Reloads only the frequency-dependent tables from the path that LoadCalibrationData
        /// stored. The other tables stay as they are.
        /// </summary>
        public Boolean LoadFrequencyDependentCalTables()
        {
            return LoadFrequencyDependentCalTables(CalibrationTablePath);
        }

        public Boolean LoadCalTable(VFCalTable vFCalTable, String path, Boolean offline)
        {
            // A path under CalData.CalTablesRootPath is passed on as a relative path that starts
            // at its last "DPhy": <root>\...\DPhy\HS2500LP10000 becomes DPhy\HS2500LP10000. Other
            // paths are passed through unchanged. path must not be null, because StartsWith is
            // called on it.
            if (path.StartsWith(CalData.CalTablesRootPath))
            {
                Int32 ix;
                ix = path.LastIndexOf("DPhy");
                if (ix > 0)
                {
                    return CalData.LoadCalTable(vFCalTable, path.Substring(ix), offline);
                }
                // Reached when "DPhy" is missing or at index 0. Only "DPhy" is passed then, and
                // any frequency subfolder in path is dropped.
                return CalData.LoadCalTable(vFCalTable, "DPhy", offline);
            }
            return CalData.LoadCalTable(vFCalTable, path, offline);
        }

        /// <summary>
        /// Gives a 2-D table a two-column default and marks it Offline. All arrays of InitCalTables
        /// use the decreasing form except the interference and e-spike tables.
        /// </summary>
        public void InitCalTable(VFCalTable2dim calTable, Boolean increasingMonotony)
        {
            calTable.Clear();
            if (increasingMonotony)
            {
                // The increasing form has columns at 0 and 1e10 with values 0 then 1. The
                // decreasing form stores the mirror image: columns 1e10 then 0 with values 1 then
                // 0.
                calTable.MonotonyX = MonotonyType.Increasing;
                calTable.MonotonyY = MonotonyType.Increasing;
                calTable.AppendFirstColumn(0, new ArrayList(new double[] { 0, 1 }), new ArrayList(new double[] { 0, 1 }));
                calTable.AppendFurtherColumn(1e10, new ArrayList(new double[] { 0, 1 }));
            }
            else
            {
                calTable.MonotonyX = MonotonyType.Decreasing;
                calTable.MonotonyY = MonotonyType.Decreasing;
                calTable.AppendFirstColumn(1e10, new ArrayList(new double[] { 1, 0 }), new ArrayList(new double[] { 1, 0 }));
                calTable.AppendFurtherColumn(0, new ArrayList(new double[] { 1, 0 }));
            }
            // Adds the Offline=True parameter and then saves the result as the table's initial
            // state with CopyToInitialCalTable.
            calTable.AddParameter("Offline", "True");
            calTable.CopyToInitialCalTable();
        }

        /// <summary>
        /// Gives a 1-D table an identity default through (0,0) and (100,100). A decreasing table
        /// stores the same points in reverse order. Any other monotony stores them in increasing
        /// order but marks both axes NotSpecified.
        /// </summary>
        public void InitCalTable(VFCalTable1dim calTable, MonotonyType monotony)
        {
            calTable.Clear();
            if (monotony == MonotonyType.Increasing)
            {
                calTable.MonotonyX = MonotonyType.Increasing;
                calTable.MonotonyY = MonotonyType.Increasing;
                calTable.Append(0, 0);
                calTable.Append(100, 100);
            }
            else if (monotony == MonotonyType.Decreasing)
            {
                calTable.MonotonyX = MonotonyType.Decreasing;
                calTable.MonotonyY = MonotonyType.Decreasing;
                calTable.Append(100, 100);
                calTable.Append(0, 0);

            }
            else
            {
                calTable.MonotonyX = MonotonyType.NotSpecified;
                calTable.MonotonyY = MonotonyType.NotSpecified;
                calTable.Append(0, 0);
                calTable.Append(100, 100);
            }
            calTable.AddParameter("Offline", "True");
            calTable.CopyToInitialCalTable();
        }

        /// <summary>
        /// A zero-dimensional table gets no points and no CopyToInitialCalTable call, only the
        /// Offline parameter.
        /// </summary>
        public void InitCalTable(VFCalTable0dim calTable)
        {
            calTable.Clear();
            calTable.AddParameter("Offline", "True");
        }

        /// <summary>
        /// Per-channel types return a new array (two slots, or one for zero-dimensional types)
        /// holding references to the stored tables. A slot stays null when the index is out of
        /// range. Shared types return the stored array itself, so changing its entries changes this
        /// object's tables.
        /// </summary>
        public VFCalTable[] GetCalibrationTable(String channel, MipiCalibrationTypeE type)
        {
            VFCalTable2dim[] two;
            VFCalTable1dim[] one;
            VFCalTable0dim[] zero;
            Int32 i;
            two = new VFCalTable2dim[2];
            one = new VFCalTable1dim[2];
            zero = new VFCalTable0dim[1];
            i = 0;
            // Channel index: "Clock" gives 0, "Clock<k>" gives k, "Data" gives 1, and "Data<k>"
            // gives k plus the clock count (at least 1). With 2 active busses, "Clock1" gives 1
            // and "Data0" gives 2, which follows the clocks-first order of LoadCalibrationData.
            // Any other name keeps 0, and a non-numeric suffix makes int.Parse throw.
            if (channel.Equals("Clock"))
            {
                i = 0;
            }
            else if (channel.StartsWith("Clock") && (channel.Contains("Data") == false))
            {
                i = int.Parse(channel.Substring(5));
            }
            else if (channel == "Data")
            {
                i = 1;
            }
            else if (channel.StartsWith("Data"))
            {
                i = int.Parse(channel.Substring(4)) + Math.Max(1, m_MipiBusLayout.ActiveBusses);
            }
            switch (type)
            {
                case MipiCalibrationTypeE.DiffAmplHs:
                    // Channel i owns outputs 2i and 2i+1. With one bus, "Data2" gives i=3 and
                    // entries 6 and 7.
                    if ((m_DiffAmplCalibrationHsOutput != null) && (m_DiffAmplCalibrationHsOutput.Length > i * 2 + 1))
                    {
                        one[0] = m_DiffAmplCalibrationHsOutput[i * 2];
                        one[1] = m_DiffAmplCalibrationHsOutput[i * 2 + 1];
                    }
                    return one;
                case MipiCalibrationTypeE.LowLevelHs:
                    if ((m_LowLevelCalibrationHsOutput != null) && (m_LowLevelCalibrationHsOutput.Length > i * 2 + 1))
                    {
                        one[0] = m_LowLevelCalibrationHsOutput[i * 2];
                        one[1] = m_LowLevelCalibrationHsOutput[i * 2 + 1];
                    }
                    return one;
                case MipiCalibrationTypeE.HighLevelLp:
                    if ((m_HighLevelCalibrationLpOutput != null) && (m_HighLevelCalibrationLpOutput.Length > i * 2 + 1))
                    {
                        two[0] = m_HighLevelCalibrationLpOutput[i * 2];
                        two[1] = m_HighLevelCalibrationLpOutput[i * 2 + 1];
                    }
                    return two;
                case MipiCalibrationTypeE.LowLevelLp:
                    if ((m_LowLevelCalibrationLpOutput != null) && (m_LowLevelCalibrationLpOutput.Length > i * 2 + 1))
                    {
                        two[0] = m_LowLevelCalibrationLpOutput[i * 2];
                        two[1] = m_LowLevelCalibrationLpOutput[i * 2 + 1];
                    }
                    return two;
                case MipiCalibrationTypeE.VicmLp:
                    if ((m_VicmCalibrationLpOutput != null) && (m_VicmCalibrationLpOutput.Length > i * 2 + 1))
                    {
                        one[0] = m_VicmCalibrationLpOutput[i * 2];
                        one[1] = m_VicmCalibrationLpOutput[i * 2 + 1];
                    }
                    return one;
                case MipiCalibrationTypeE.OutputAmplifier:
                    // The per-module arrays are indexed by i directly, not by 2i, so the channel
                    // index is used as a module index here.
                    if ((m_OutAmplifierCalibration != null) && (m_OutAmplifierCalibration.Length > i))
                    {
                        one[0] = m_OutAmplifierCalibration[i];
                    }
                    return one;
                case MipiCalibrationTypeE.IntrAPairSkew:
                    if ((m_IntraModuleSkew != null) && (m_IntraModuleSkew.Length > i))
                    {
                        zero[0] = m_IntraModuleSkew[i];
                    }
                    return zero;
                case MipiCalibrationTypeE.Jitter:
                    // Only slot 0 is set here; slot 1 of the returned array stays null.
                    if (m_JitterCalibration != null)
                    {
                        one[0] = m_JitterCalibration[0];
                    }
                    return one;
                case MipiCalibrationTypeE.IsiTrace:
                    // The shared single-slot tables are returned as the stored arrays.
                    return m_IsiTraceCalibration;
                case MipiCalibrationTypeE.SJSingle:
                    return m_SJCalibrationSingleLane;
                case MipiCalibrationTypeE.VariableIsi:
                    return m_VariableISICalibration;
                case MipiCalibrationTypeE.VariableIsiFreqSweep:
                    return m_VariableISIFreqSweepCalibration;
                case MipiCalibrationTypeE.VariableIsiSkew:
                    return m_VariableISISkewCalibration;
                case MipiCalibrationTypeE.IsiTraceSkew:
                    return m_IsiTraceSkew;
                case MipiCalibrationTypeE.SJAll:
                    return m_SJCalibrationAllLanes;
                case MipiCalibrationTypeE.IntErPairSkew:
                    // With several buses, the channel index selects the slot, and an index past
                    // the array yields null. Otherwise slot 0 is returned for every channel.
                    if (BusLayout != null && BusLayout.Length > 1)
                    {
                        zero[0] = i < m_InterModuleSkew.Length ? m_InterModuleSkew[i] : null;
                    }
                    else
                    {
                        zero[0] = m_InterModuleSkew[0];
                    }
                    return zero;
                case MipiCalibrationTypeE.SystemsSkew:
                    zero[0] = m_SystemSkews[0];
                    return zero;
                case MipiCalibrationTypeE.Interference:
                    return m_InterferenceCalibration;
                case MipiCalibrationTypeE.InterferenceSE:
                    return m_InterferenceCalibrationSE;
                case MipiCalibrationTypeE.InterferenceSkew:
                    zero[0] = m_InterferenceSkew[0];
                    return zero;
                case MipiCalibrationTypeE.ESpike:
                    return m_eSpikeCalibration;
                // These arrays have entries only at even indices, and the odd entries are null.
                case MipiCalibrationTypeE.LowLevelLpInterference:
                    return m_LpInterferenceCalibrationLow;
                case MipiCalibrationTypeE.HighLevelLpInterference:
                    return m_LpInterferenceCalibrationHigh;
                case MipiCalibrationTypeE.EyeOpeningJitter:
                    return m_EyeOpeningJitter;
                case MipiCalibrationTypeE.EyeOpeningVoltage:
                    return m_EyeOpeningVoltage;
                default:
                    // Any type not listed above throws, with the type and the channel name in the
                    // message.
                    throw new Exception("Unknown Table " + type + " of " + channel);
            }
        }
    }
}
