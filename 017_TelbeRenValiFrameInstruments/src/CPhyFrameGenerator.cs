/*
 * Drives a C-PHY frame generator through an editor plug-in that controls one or two AWGs and a
 * scope. SetInstruments must run first because it creates the editor and picks the M8190A or
 * M8195A configuration. Nearly every other method assumes the editor exists. Requested HS and LP
 * levels and impairment amounts (TRTF, jitter, DCD, ISI, e-spike) can be corrected through
 * calibration tables, and those tables must be built by InitCalTables or LoadCalibrationData
 * before any call with useCalibration set. A DataSequence is turned into init and loop pattern
 * files in the user's Documents folder and handed to the editor, and Start then waits until
 * pattern calculation finishes.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Helper class for running C-PHY implementer tests
    /// </summary>
    public class CPhyFrameGenerator : IDisposable
    {
        /// <summary>
        /// CPhyPlugIn
        /// </summary>
        IVFCPhyEditor m_PlugIn;

        /// <summary> M8000 if App framework is used</summary>
        VFAgM8000 m_m8000;

        /// <summary>
        /// Arb 1
        /// </summary>
        IVFArb m_Awg1;

        /// <summary>
        /// Arb 2, if available
        /// </summary>
        IVFArb m_Awg2;

        /// <summary>
        /// Scope whose Address GenerateDefaultAwgSetting passes to the editor as the DSO VISA
        /// address. Both SetInstruments overloads set it.
        /// </summary>
        VFAgDso m_Dso;

        /// <summary>
        /// Its HsFrequency turns UI amounts into seconds in the jitter, DCD and ISI setters. Its HS
        /// and LP frequencies also choose the subfolder for the rate-dependent calibration tables.
        /// SetTimings replaces the whole object.
        /// </summary>
        protected CPhyTimings m_CPhyTimings;
        /// <summary>
        /// Levels as requested by the caller, stored by SetLevels before any correction. It stays
        /// null until SetLevels runs, and a calibrated SetSpikeMode in HLEV mode reads V_LPHighA
        /// from it.
        /// </summary>
        protected CPhyLevels m_CPhyLevels;

        /// <summary>
        /// Sequence that StoreSequence turns into pattern files. LoadSequenceFromFile or the
        /// Sequence setter replaces it.
        /// </summary>
        protected DataSequence m_Sequence;

        private string m_HsSyncword = "3444443"; //no uncertainties(x), no sync framing sequence (z)

        private string m_HsPost = "4444444";// no transition uncertainties(x); no CRC calculation (z)

        private string m_HsPreamble = "3333333";// no transition uncertainties(x), no framing pulse (z)

        /// <summary>
        /// Programmable preamble section. ApplyTimingsToInstrument passes it to the editor as it
        /// is, without stretching it to a UI count like the other patterns. SetProgSeq fills it
        /// from a file.
        /// </summary>
        private string m_HsProgSec = "";

        private string m_HsPreEnd = "3333333";// no transition uncertainties(x), no framing pulse (z)

        /// <summary>
        /// Created once in the constructor, and every LoadCalTable call reads its tables from disk
        /// through it.
        /// </summary>
        private CalData m_CalData;

        /// <summary>
        /// Per-channel level tables, indexed by the number parsed from "DataX". They are null until
        /// InitCalTables runs, and after that each array has exactly one entry, so only Data0 has a
        /// table. Each HS table serves all three levels of its line.
        /// </summary>
        protected VFCalTable1dim[] m_HsALevel;
        protected VFCalTable1dim[] m_HsBLevel;
        protected VFCalTable1dim[] m_HsCLevel;
        protected VFCalTable1dim[] m_LpAHighLevel;
        protected VFCalTable1dim[] m_LpALowLevel;
        protected VFCalTable1dim[] m_LpBHighLevel;
        protected VFCalTable1dim[] m_LpBLowLevel;
        protected VFCalTable1dim[] m_LpCHighLevel;
        protected VFCalTable1dim[] m_LpCLowLevel;
        /// <summary>
        /// Zero-dimensional table. The 0dim InitCalTable overload only clears it and marks it
        /// Offline, and seeds no points.
        /// </summary>
        protected VFCalTable0dim[] m_IntraPairSkew;
        /// <summary>
        /// These four tables depend on the data rate and are loaded from a subfolder such as
        /// HS1248LP10000 under the calibration path. A change of HS or LP rate therefore needs a
        /// reload through LoadFrequencyDependentCalTables or GetCalibrationTable.
        /// </summary>
        protected VFCalTable1dim[] m_SJCalibration;
        protected VFCalTable1dim[] m_DCDCalibration;
        protected VFCalTable1dim[] m_TrtfCalibration;
        protected VFCalTable1dim[] m_ISICalibration;
        /// <summary>
        /// Two-dimensional e-spike tables, one per line. Besides their grid they carry the "Logic1"
        /// and "Logic0" parameters that SetSpikeMode reads when calibrating.
        /// </summary>
        protected VFCalTable2dim[] m_eSpikeCalibrationA;
        protected VFCalTable2dim[] m_eSpikeCalibrationB;
        protected VFCalTable2dim[] m_eSpikeCalibrationC;

        /// <summary>
        /// Root folder for calibration tables. LoadCalibrationData sets it and GetCalibrationTable
        /// reads it.
        /// </summary>
        protected string m_CalibrationTablePath = "";

        /// <summary>
        /// Number of lanes, passed to every PatternParser and used to divide the HS frequency read
        /// from a sequence file. The default of 1 leaves that frequency as it is.
        /// </summary>
        protected int m_Channels = 1;
        /// <summary>
        /// Only stored and returned through TestedChannel here.
        /// </summary>
        protected CPhyChannelE m_TestedChannel = CPhyChannelE.All;

        /// <summary>
        /// Set after a successful Start and cleared by a successful Stop. While it is set, Start
        /// skips the whole start procedure.
        /// </summary>
        protected bool m_Started;

        /// <summary> HS delay and skew of the lines, as last set by AdjustAlignment </summary>
        protected double m_HsDelay;
        protected double m_AlignmentSkew;

        /// <summary>
        /// SetInstruments picks it from the type of the first AWG. It decides between the two-AWG
        /// and one-AWG setup in GenerateDefaultAwgSetting and the base sample rate in SetFrequency.
        /// </summary>
        protected CPhyConfigE m_Configuration;

        public CPhyFrameGenerator()
        {

            // The constructor creates no levels object, so CPhyLevels stays null until SetLevels
            // runs. The calibration arrays stay null until InitCalTables or LoadCalibrationData
            // runs.
            m_Sequence = new DataSequence();

            m_CPhyTimings = new CPhyTimings();
            // Default HS rate for all UI-to-second conversions until SetHsDataRate, SetTimings or
            // LoadSequenceFromFile changes it. LpFrequency is not set here.
            m_CPhyTimings.HsFrequency = 1.248e9; //Normal transmission speed

            m_CalData = new CalData();

        }

        /// <summary>
        /// Gets or sets the testsystem configuration that should be used.
        /// Use SetInstruments method for setting.
        /// </summary> 
        public CPhyConfigE Configuration
        {
            get
            {
                return m_Configuration;
            }
            set
            {
                // The setter only changes the field and does not reconfigure any instrument.
                // SetFrequency and GenerateDefaultAwgSetting still follow the new value, so it
                // should match the AWGs given to SetInstruments.
                m_Configuration = value;
            }
        }

        public CPhyChannelE TestedChannel
        {
            get
            {
                return m_TestedChannel;
            }
            set
            {
                m_TestedChannel = value;
            }
        }

        public DataSequence Sequence
        {
            get
            {
                return m_Sequence;
            }
            set
            {
                // StoreSequence reads whatever sequence is set at the moment it is called.
                m_Sequence = value;
            }
        }

        public CPhyTimings CPhyTiming
        {
            get
            {
                return m_CPhyTimings;
            }
        }

        public CPhyLevels CPhyLevels
        {
            get
            {
                return m_CPhyLevels;
            }
        }

        public CalData CalData
        {
            get
            {
                return m_CalData;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only the editor is disposed here. The AWGs and scope passed to SetInstruments are
            // left alone, and m_PlugIn keeps its reference.
            if (m_PlugIn != null)
            {
                ((IDisposable)m_PlugIn).Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Sets instruments for A2000Me and A2000 controlling IVI drivers.
        /// </summary>
        /// <param name="awg1"></param>
        /// <param name="awg2"></param>
        /// <param name="scope"></param>
        public void SetInstruments(IVFArb awg1, IVFArb awg2, VFAgDso scope)
        {
            // Editor without an M8000. Its Offline flag is copied from the first AWG, so awg1 must
            // not be null.
            m_PlugIn = new PlugInCPhyEditor();
            ((IVFInstrument)m_PlugIn).Offline = awg1.Offline;
            // Cleared so that GetInstalledLicenses works only after the M8000 overload has run.
            m_m8000 = null;

            // Only an M8190A counts as a two-AWG setup. Any other AWG type is treated as M8195A
            // and awg2 is dropped.
            if (awg1 is VFAgM8190A)
            {
                m_Configuration = CPhyConfigE.M8190A;
                m_Awg1 = awg1;
                m_Awg2 = awg2;
            }
            else
            {
                m_Configuration = CPhyConfigE.M8195A;
                m_Awg1 = awg1;
                m_Awg2 = null;
            }
            m_Dso = scope;
            // The editor is reset only after the configuration and instruments are stored.
            m_PlugIn.Reset();
        }

        /// <summary>
        /// Sets instruments for M8000 controlling Base23 or Base20 instruments.
        /// </summary>
        /// <param name="m8000"></param>
        /// <param name="awg1"></param>
        /// <param name="awg2"></param>
        /// <param name="scope"></param>
        public void SetInstruments(VFAgM8000 m8000, IVFArb awg1, IVFArb awg2, VFAgDso scope)
        {
            // Editor that is tied to the given M8000 right after creation.
            m_PlugIn = new CPhyEditor();
            if (m_PlugIn is CPhyEditor)
            {
                ((CPhyEditor)m_PlugIn).SetM8000(m8000);
            }
            // Kept so that GetInstalledLicenses can query the host.
            m_m8000 = m8000;

            if (awg1 is VFAgM8190A)
            {
                m_Configuration = CPhyConfigE.M8190A;
                m_Awg1 = awg1;
                m_Awg2 = awg2;
            }
            else
            {
                m_Configuration = CPhyConfigE.M8195A;
                m_Awg1 = awg1;
                m_Awg2 = null;
            }

            m_Dso = scope;
            // This overload stops the editor and waits one second before the reset, while the
            // other overload only resets.
            m_PlugIn.Stop();
            System.Threading.Thread.Sleep(1000);
            m_PlugIn.Reset();
        }

        /// <summary>
        /// Passes plugInEnvironment variable from outside of class
        /// </summary>
        /// <param name="plugInEnvironment"></param>
        public void SetPlugInEnvironment(object plugInEnvironment)
        {
            // Only the editor created by the first SetInstruments overload takes the environment.
            // After the M8000 overload, or before any SetInstruments call, nothing happens.
            if (m_PlugIn is PlugInCPhyEditor)
            {
                ((PlugInCPhyEditor)m_PlugIn).SetM8000StateCore(plugInEnvironment, "C-PHY Editor 1");
            }
        }

        /// <summary>
        /// Sets the syncword for HS mode packets 
        /// </summary>
        public string SyncPattern
        {
            get
            {
                return m_HsSyncword;
            }
            set
            {
                // Only stored. The pattern reaches the instrument when ApplyTimingsToInstrument
                // repeats it to cover T_Sync UIs.
                m_HsSyncword = value;
            }
        }

        public string HsPostPattern
        {
            get
            {
                return m_HsPost;
            }
            set
            {
                // Only stored. ApplyTimingsToInstrument repeats it to cover T_3Post UIs.
                m_HsPost = value;
            }
        }

        public string HsPreamblePattern
        {
            get
            {
                return m_HsPreamble;
            }
            set
            {
                // Only stored. ApplyTimingsToInstrument repeats it to cover T_3PreBegin UIs.
                m_HsPreamble = value;
            }
        }

        public string HsProgSecPattern
        {
            get
            {
                return m_HsProgSec;
            }
            set
            {
                // Only stored, unlike SetProgSeq, which reads the pattern from a file.
                m_HsProgSec = value;
            }
        }

        public string HsPreEndPattern
        {
            get
            {
                return m_HsPreEnd;
            }
            set
            {
                // Only stored. ApplyTimingsToInstrument repeats it to cover T_3PreEnd UIs.
                m_HsPreEnd = value;
            }
        }

        /// <summary>
        /// Sets the corrected HS and LP levels for a given Channel. 
        /// The Channel string is expected to have the form DataX with X beeing the channel number. 
        /// If the number is omitted the first channel is set.
        /// </summary>
        /// <param name="ml">The levels that should be set</param>
        /// <param name="channel">The channel tha signals should be produced on</param>
        public void SetLevels(string channel, CPhyLevels ml, bool useCalibration)
        {
            // The uncorrected levels are stored first. CPhyLevels therefore returns what was
            // requested rather than what was sent, and it is updated even when the channel string
            // matches no branch below.
            m_CPhyLevels = ml;
            CPhyLevels localML = new CPhyLevels();
            // "Data" and "All" both mean Data0, since only one set of calibration tables exists.
            // The recursive call then takes the "DataX" branch.
            if (channel == "Data" || channel == "All")
            {
                SetLevels("Data0", ml, useCalibration);
            }
            else if (channel.StartsWith("Data"))
            {
                // All level and termination writes go to the editor inside one transaction.
                m_PlugIn.StartTransaction();
                // Reads the digits after "Data", so "Data0" gives 0. A non-numeric tail throws
                // FormatException before any level is written, and the transaction stays open.
                int channelNumber = int.Parse(channel.Substring(4));
                // For a channel beyond the table arrays, such as Data1, the requested levels pass
                // through uncorrected.
                localML = GetCorrectedLevels(channelNumber, ml, useCalibration);

                // Nine HS levels are written: high, mid and low for each of lines A, B and C.
                m_PlugIn.SetHsHighLevel(CPhyLineE.A, localML.V_AHigh);
                m_PlugIn.SetHsMidLevel(CPhyLineE.A, localML.V_AMid);
                m_PlugIn.SetHsLowLevel(CPhyLineE.A, localML.V_ALow);
                m_PlugIn.SetHsHighLevel(CPhyLineE.B, localML.V_BHigh);
                m_PlugIn.SetHsMidLevel(CPhyLineE.B, localML.V_BMid);
                m_PlugIn.SetHsLowLevel(CPhyLineE.B, localML.V_BLow);
                m_PlugIn.SetHsHighLevel(CPhyLineE.C, localML.V_CHigh);
                m_PlugIn.SetHsMidLevel(CPhyLineE.C, localML.V_CMid);
                m_PlugIn.SetHsLowLevel(CPhyLineE.C, localML.V_CLow);

                // LP lines have only a high and a low level, two per line.
                m_PlugIn.SetLpHighLevel(CPhyLineE.A, localML.V_LPHighA);
                m_PlugIn.SetLpLowLevel(CPhyLineE.A, localML.V_LPLowA);
                m_PlugIn.SetLpHighLevel(CPhyLineE.B, localML.V_LPHighB);
                m_PlugIn.SetLpLowLevel(CPhyLineE.B, localML.V_LPLowB);
                m_PlugIn.SetLpHighLevel(CPhyLineE.C, localML.V_LPHighC);
                m_PlugIn.SetLpLowLevel(CPhyLineE.C, localML.V_LPLowC);

                m_PlugIn.SetHsTerminationResistor(localML.HSTermResistor);

                // HS termination voltage is the mean of the six corrected high and low levels,
                // with mid levels left out. With highs of 0.325 V and lows of 0.075 V on every
                // line it is (3·0.325 + 3·0.075) / 6 = 0.2 V.
                double vcm = (localML.V_AHigh + localML.V_ALow + localML.V_BHigh + localML.V_BLow + localML.V_CHigh + localML.V_CLow) / 6.0;
                m_PlugIn.SetHsTerminationVoltage(vcm);

                m_PlugIn.SetLpTerminationResistor(localML.LPTermResistor);
                // LP termination voltage is always 0 V, whatever the levels are.
                m_PlugIn.SetLpTerminationVoltage(0.0);

                m_PlugIn.EndTransaction();
            }

        }

        /// <summary>
        /// Method that corrects target levels for each channel by using calibration data
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="levels"></param>
        /// <param name="useCalibration"></param>
        /// <returns></returns>
        protected virtual CPhyLevels GetCorrectedLevels(int channel, CPhyLevels levels, bool useCalibration)
        {
            // Each requested level is looked up in its table. A successful GetInitialX result
            // replaces the level, and an empty table or a failed lookup keeps the requested value
            // for that level only.
            CPhyLevels localML = new CPhyLevels();
            double tmpRes = 0.0;
            VFCalTable1dim tableAHighLevelHS = null;
            VFCalTable1dim tableBHighLevelHS = null;
            VFCalTable1dim tableCHighLevelHS = null;
            VFCalTable1dim tableAHighLevelLP = null;
            VFCalTable1dim tableAMidLevelLP = null;
            VFCalTable1dim tableBHighLevelLP = null;
            VFCalTable1dim tableBMidLevelLP = null;
            VFCalTable1dim tableChighLevelLP = null;
            VFCalTable1dim tableCMidLevelLP = null;

            // All nine level arrays must exist and hold an entry for this channel. If any is
            // missing, the input levels are returned unchanged.
            if (useCalibration)
            {
                // The tables hold one entry after InitCalTables, so only channel 0 is corrected.
                if (m_HsALevel != null && m_HsALevel.Length > channel &&
                    m_HsBLevel != null && m_HsBLevel.Length > channel &&
                    m_HsCLevel != null && m_HsCLevel.Length > channel &&
                    m_LpAHighLevel != null && m_LpAHighLevel.Length > channel &&
                    m_LpALowLevel != null && m_LpALowLevel.Length > channel &&
                    m_LpBHighLevel != null && m_LpBHighLevel.Length > channel &&
                    m_LpBLowLevel != null && m_LpBLowLevel.Length > channel &&
                    m_LpCHighLevel != null && m_LpCHighLevel.Length > channel &&
                    m_LpCLowLevel != null && m_LpCLowLevel.Length > channel)

                {
                    tableAHighLevelHS = m_HsALevel[channel];
                    tableBHighLevelHS = m_HsBLevel[channel];
                    tableCHighLevelHS = m_HsCLevel[channel];
                    tableAHighLevelLP = m_LpAHighLevel[channel];
                    // The LP low tables are held in variables named Mid, but they are the
                    // m_Lp?LowLevel tables and correct the V_LPLow values.
                    tableAMidLevelLP = m_LpALowLevel[channel];
                    tableBHighLevelLP = m_LpBHighLevel[channel];
                    tableBMidLevelLP = m_LpBLowLevel[channel];
                    tableChighLevelLP = m_LpCHighLevel[channel];
                    tableCMidLevelLP = m_LpCLowLevel[channel];

                    // The A-line HS table corrects all three A levels (high, mid, low). The B and
                    // C tables below do the same for their lines.
                    if (tableAHighLevelHS.Count > 0 && tableAHighLevelHS.GetInitialX(levels.V_AHigh, out tmpRes))
                    {
                        localML.V_AHigh = tmpRes;
                    }
                    else
                    {
                        localML.V_AHigh = levels.V_AHigh;
                    }
                    if (tableAHighLevelHS.Count > 0 && tableAHighLevelHS.GetInitialX(levels.V_AMid, out tmpRes))
                    {
                        localML.V_AMid = tmpRes;
                    }
                    else
                    {
                        localML.V_AMid = levels.V_AMid;
                    }
                    if (tableAHighLevelHS.Count > 0 && tableAHighLevelHS.GetInitialX(levels.V_ALow, out tmpRes))
                    {
                        localML.V_ALow = tmpRes;
                    }
                    else
                    {
                        localML.V_ALow = levels.V_ALow;
                    }

                    if (tableBHighLevelHS.Count > 0 && tableBHighLevelHS.GetInitialX(levels.V_BHigh, out tmpRes))
                    {
                        localML.V_BHigh = tmpRes;
                    }
                    else
                    {
                        localML.V_BHigh = levels.V_BHigh;
                    }
                    if (tableBHighLevelHS.Count > 0 && tableBHighLevelHS.GetInitialX(levels.V_BMid, out tmpRes))
                    {
                        localML.V_BMid = tmpRes;
                    }
                    else
                    {
                        localML.V_BMid = levels.V_BMid;
                    }
                    if (tableBHighLevelHS.Count > 0 && tableBHighLevelHS.GetInitialX(levels.V_BLow, out tmpRes))
                    {
                        localML.V_BLow = tmpRes;
                    }
                    else
                    {
                        localML.V_BLow = levels.V_BLow;
                    }

                    if (tableCHighLevelHS.Count > 0 && tableCHighLevelHS.GetInitialX(levels.V_CHigh, out tmpRes))
                    {
                        localML.V_CHigh = tmpRes;
                    }
                    else
                    {
                        localML.V_CHigh = levels.V_CHigh;
                    }
                    if (tableCHighLevelHS.Count > 0 && tableCHighLevelHS.GetInitialX(levels.V_CMid, out tmpRes))
                    {
                        localML.V_CMid = tmpRes;
                    }
                    else
                    {
                        localML.V_CMid = levels.V_CMid;
                    }
                    if (tableCHighLevelHS.Count > 0 && tableCHighLevelHS.GetInitialX(levels.V_CLow, out tmpRes))
                    {
                        localML.V_CLow = tmpRes;
                    }
                    else
                    {
                        localML.V_CLow = levels.V_CLow;
                    }

                    // The LP high levels each use the LP-high table of their own line.
                    if (tableAHighLevelLP.Count > 0 && tableAHighLevelLP.GetInitialX(levels.V_LPHighA, out tmpRes))
                    {
                        localML.V_LPHighA = tmpRes;
                    }
                    else
                    {
                        localML.V_LPHighA = levels.V_LPHighA;
                    }

                    if (tableBHighLevelLP.Count > 0 && tableBHighLevelLP.GetInitialX(levels.V_LPHighB, out tmpRes))
                    {
                        localML.V_LPHighB = tmpRes;
                    }
                    else
                    {
                        localML.V_LPHighB = levels.V_LPHighB;
                    }

                    if (tableChighLevelLP.Count > 0 && tableChighLevelLP.GetInitialX(levels.V_LPHighC, out tmpRes))
                    {
                        localML.V_LPHighC = tmpRes;
                    }
                    else
                    {
                        localML.V_LPHighC = levels.V_LPHighC;
                    }

                    // The LP low levels use the LP-low tables.
                    if (tableAMidLevelLP.Count > 0 && tableAMidLevelLP.GetInitialX(levels.V_LPLowA, out tmpRes))
                    {
                        localML.V_LPLowA = tmpRes;
                    }
                    else
                    {
                        localML.V_LPLowA = levels.V_LPLowA;
                    }

                    if (tableBMidLevelLP.Count > 0 && tableBMidLevelLP.GetInitialX(levels.V_LPLowB, out tmpRes))
                    {
                        localML.V_LPLowB = tmpRes;
                    }
                    else
                    {
                        localML.V_LPLowB = levels.V_LPLowB;
                    }

                    if (tableCMidLevelLP.Count > 0 && tableCMidLevelLP.GetInitialX(levels.V_LPLowC, out tmpRes))
                    {
                        localML.V_LPLowC = tmpRes;
                    }
                    else
                    {
                        localML.V_LPLowC = levels.V_LPLowC;
                    }

                    // Termination resistors are copied over uncorrected, since no table covers
                    // them.
                    localML.HSTermResistor = levels.HSTermResistor;
                    localML.LPTermResistor = levels.LPTermResistor;
                }
                else
                {
                    // Calibration was requested but tables are missing, so the caller's levels are
                    // returned.
                    localML = levels;
                }
            }
            else
            {
                localML = levels;
            }
            return localML;
        }

        /// <summary>
        /// Sets the rise time for HS signals
        /// </summary>
        /// <param name="tR">in s</param>
        public void SetRiseTime(double tR)
        {
            // Sent straight to the editor without a stop or a calibration step, unlike SetTRTF.
            m_PlugIn.SetHsRiseTime(tR);
        }

        /// <summary>
        /// Sets the fall time for HS signals
        /// </summary>
        /// <param name="tF">in s</param>
        public void SetFallTime(double tF)
        {
            m_PlugIn.SetHsFallTime(tF);
        }

        /// <summary>
        /// Sets TRTF for HS signals
        /// </summary>
        /// <param name="valuePs">in ps</param>
        public void SetTRTF(bool useCalibration, double valuePs)
        {
            // Without calibration the given value goes to the editor unchanged.
            double tTrtf = valuePs;

            if (useCalibration)
            {
                // Two initial entries is what InitCalTable seeds, so no measured data is loaded.
                // Unlike the SJ, DCD and ISI setters, this only warns and the lookup still runs.
                if (m_TrtfCalibration[0].CountInitial == 2)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "No TRTF calibration data available.");
                }
                // m_TrtfCalibration must exist, as made by InitCalTables or LoadCalibrationData,
                // before a calibrated call.
                if (!m_TrtfCalibration[0].GetInitialX(valuePs, out tTrtf))
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid trtf calibration data");
                }
            }

            // Generation is stopped and given 500 ms before each impairment change. The same order
            // is used by the other impairment setters.
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            // A negative result is clamped to 0, and the same value is used for both rise and fall
            // time.
            tTrtf = Math.Max(0, tTrtf);
            SetFallTime(tTrtf);
            SetRiseTime(tTrtf);
        }

        /// <summary>
        /// sets the system jitter to a specific amplitude
        /// </summary>
        /// <param name="amplitudeUI">Amplitude in UI</param>
        /// <param name="frequency">Frequency in Hz</param>
        public void SetSJitter(bool useCalibration, double amplitudeUI, double frequency)
        {
            // UI is turned into seconds by dividing by the HS rate. For example, 0.1 UI at 1.248e9
            // gives about 80.1 ps.
            double tJitterSeconds = amplitudeUI / m_CPhyTimings.HsFrequency;

            if (useCalibration)
            {
                // A table that still holds only the two seeded entries throws here, before
                // anything is stopped.
                if (m_SJCalibration[0].CountInitial == 2)
                {
                    throw new Exception("No SJ calibration data available.");
                }
                // The lookup key is the amplitude in seconds, and the result replaces it.
                if (!m_SJCalibration[0].GetInitialX(amplitudeUI / m_CPhyTimings.HsFrequency, out tJitterSeconds))
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid jitter calibration data");
                }
            }

            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            // Negative jitter is clamped to 0. The frequency is passed through unchanged.
            m_PlugIn.SetSJ(Math.Max(0, tJitterSeconds), frequency);
        }

        public void SetRJitter(double amplitude)
        {
            // Random jitter has no calibration path. The amplitude only gets clamped at 0.
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            m_PlugIn.SetBUJRms(Math.Max(0, amplitude));

        }
        /// <summary>
        /// Sets the variation of the UI
        /// </summary>
        /// <param name="value"></param>
        /// <param name="useCalibration"> use CalData to determine the correct value</param>
        public void SetDCD(bool useCalibration, double value)
        {
            // Without calibration the value reaches the editor in its given unit. Only the
            // calibrated path first divides it by the HS rate.
            double value2 = value;
            if (useCalibration)
            {
                value2 = value / m_CPhyTimings.HsFrequency;
                // An uncalibrated (two-entry) table throws before generation is stopped.
                if (m_DCDCalibration[0].CountInitial == 2)
                {
                    throw new Exception("No DCD calibration data available.");
                }
                else
                {
                    if (!m_DCDCalibration[0].GetInitialX(value2, out value2))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid jitter calibration data");
                    }
                }
            }
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            m_PlugIn.SetHsDcd(value2);
        }

        public void SetLPInterference(CPhyLineE line, double amplitudePK)
        {
            // This setter neither stops generation nor waits.
            m_PlugIn.SetLPInterference(line, amplitudePK);
        }

        public void SetLpPulseWidthState(bool value)
        {
            // Switches LP pulse-width modulation on or off without changing the width.
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            m_PlugIn.SetLpPulseWidthModulation(value);
        }

        public void SetLpPulseWidth(double value)
        {
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            // Setting a width always switches modulation on first. A negative width is clamped to
            // 0.
            m_PlugIn.SetLpPulseWidthModulation(true);
            m_PlugIn.SetLpPulseWidth(Math.Max(0, value));
        }

        public void SetISIState(bool state)
        {
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            m_PlugIn.SetISIState(state);
        }

        /// <summary>
        /// Sets ISI scaling for HS data. Value can be between 0-10.
        /// </summary>
        /// <param name="value"></param>
        public void SetISIScaling(bool useCalibration, double value)
        {

            // A calibrated ISI scale is not supported. The method logs and throws before stopping
            // anything.
            if (useCalibration)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "No calibration for the scaling available");
                throw new NotImplementedException();
            }
            else
            {
                //only 0 to 10 range is allowed
                if (value < 0.0)
                {
                    // Out-of-range values are clamped with a warning. For example, 12.5 becomes 10
                    // and -1 becomes 0.
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "ISI Scale Value clipped to 0");
                    value = 0;
                }
                else if (value > 10.0)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "ISI Scale Value clipped to 10");
                    value = 10.0;
                }
            }

            // Only reached without calibration, with the value already inside 0 to 10.
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            m_PlugIn.SetISIScale(value);
        }
        public void SetISIValue(double value)
        {
            // Always calibrated. The amount in UI is divided by the HS rate and used as the lookup
            // key.
            double tValue = value / m_CPhyTimings.HsFrequency;

            // An uncalibrated table throws here. Any other table is used even if its lookup fails.
            if (m_ISICalibration[0].CountInitial == 2)
            {
                throw new Exception("No ISI calibration data available.");
            }
            else
            {
                if (!m_ISICalibration[0].GetInitialX(value / m_CPhyTimings.HsFrequency, out tValue))
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid jitter calibration data");
                }
            }

            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            // The result goes through the uncalibrated scaling path, which clamps it to 0 to 10
            // and stops generation again with another 500 ms pause.
            SetISIScaling(false, tValue);
        }

        public void DeskewAWGs()
        {
            // The AWGs are deskewed in normal mode with generation stopped. The info log entries
            // bracket the call.
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Start deskew");
            m_PlugIn.CalibrateAWG(CPhyDeskewModeE.NORM);
            VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Deskew complete");
        }

        public void SetISI(string spA, string spB, string spC)
        {
            // The three S-parameter specs are applied as one transaction, one per line.
            m_PlugIn.StartTransaction();
            m_PlugIn.SetISI(CPhyLineE.A, spA);
            m_PlugIn.SetISI(CPhyLineE.B, spB);
            m_PlugIn.SetISI(CPhyLineE.C, spC);
            m_PlugIn.EndTransaction();
        }

        public bool SetISI(string sp6FileName)
        {
            // A null or empty name returns false without copying or changing anything.
            if ((sp6FileName == null) || (sp6FileName == ""))
                return false;

            // The file is copied by its file name into the user's Documents folder, overwriting any
            // existing copy. The instrument is still given the full source path.
            String fileName = @"%USERPROFILE%\Documents\" + System.IO.Path.GetFileName(sp6FileName);
            string targetPath = Environment.ExpandEnvironmentVariables(fileName);
            // Default folder for bare file names, under the directory registered as "Root".
            string path = System.IO.Path.Combine(VFDirectories.GetDirectory("Root"), @"SParameter\CPhy");

            // A name without a backslash, such as "x.sp6", becomes Root\SParameter\CPhy\x.sp6.
            // Names that contain a backslash are used as given. A missing source file makes
            // File.Copy throw before the editor is called.
            if (!sp6FileName.Contains("\\"))
            {
                sp6FileName = System.IO.Path.Combine(path, sp6FileName);
            }
            System.IO.File.Copy(sp6FileName, targetPath, true);

            // The one file is applied to all three lines.
            m_PlugIn.SetISI(CPhyLineE.All, sp6FileName);

            return true;
        }
        /// <summary>
        /// Sets skew time between lines A, B and C
        /// </summary>
        /// <param name="skew"></param>
        public void SetSkewA(double skew)
        {
            // Sets the delay of one line only. AdjustAlignment sets the delay of all three lines
            // at once.
            m_PlugIn.SetDelay(CPhyLineE.A, skew);
        }

        public void SetSkewB(double skew)
        {
            m_PlugIn.SetDelay(CPhyLineE.B, skew);
        }
        public void SetSkewC(double skew)
        {
            m_PlugIn.SetDelay(CPhyLineE.C, skew);
        }

        /// <summary>
        /// Sets timing definitions
        /// </summary>
        /// <param name="ct">CPhy Timing definitions</param>
        public void SetTimings(CPhyTimings ct)
        {
            // Only stored. ApplyTimingsToInstrument must run before the instrument uses the new
            // durations.
            m_CPhyTimings = ct;
        }

        /// <summary>
        /// Instruments use their own settings
        /// </summary>
        public void ApplyTimingsToInstrument()
        {
            // All protocol settings go to the editor in one transaction, with automatic protocol
            // transitions switched on.
            m_PlugIn.StartTransaction();
            m_PlugIn.SetProtocolAutoTransition(true);
            m_PlugIn.SetProtocolHsRequestDuration(m_CPhyTimings.T_Lpx);       // 100 ns - see D-PHY 15-2.13
            m_PlugIn.SetProtocolHsPrepareDuration(m_CPhyTimings.T_3Prepare);    // between 38 and 85 ns
            m_PlugIn.SetProtocolHsExitDuration(m_CPhyTimings.T_HsExit);      // larger than 100ns
            m_PlugIn.SetProtocolHsRequestDuration(m_CPhyTimings.T_Request); // spec: 7 data per lane -> without HHH request (100ns)

            string patt = "";
            // Each pattern is repeated until it covers its duration in UI. A duration of 0 sends
            // an empty pattern.
            MatchUIstoPattern(m_CPhyTimings.T_Sync, m_HsSyncword, out patt);
            m_PlugIn.SetProtocolHsSyncPattern(patt);

            MatchUIstoPattern(m_CPhyTimings.T_3PreBegin, m_HsPreamble, out patt);
            m_PlugIn.SetProtocolHsPreambleBeginPattern(patt);

            MatchUIstoPattern(m_CPhyTimings.T_3PreEnd, m_HsPreEnd, out patt);
            m_PlugIn.SetProtocolHsPreambleEndPattern(patt);

            MatchUIstoPattern(m_CPhyTimings.T_3Post, m_HsPost, out patt);
            m_PlugIn.SetProtocolHsPostPattern(patt);

            // The programmable section is not stretched to any duration.
            m_PlugIn.SetProtocolHsPreambleProgPattern(m_HsProgSec);
            m_PlugIn.EndTransaction();
        }

        /// <summary>
        /// Builds a pattern that covers wantedDuration UIs by concatenating whole copies of
        /// pattern, and never trims it. The return value is the whole number of wantedDuration-long
        /// pieces in a single copy of the pattern.
        /// </summary>
        private int MatchUIstoPattern(int wantedDuration, string pattern, out string result)
        {
            // A duration of 0 or less means this part is left out, so the result is empty.
            if (wantedDuration <= 0)
            {
                result = "";
                return 0; //no pattern needed 
            }
            result = pattern;

            // Whole copies are appended until the length reaches the duration. With a 7-character
            // pattern and a duration of 10, the first check gives 7/10 = 0, so one copy is
            // appended, and 14/10 = 1 ends the loop with 14 characters.
            while ((result.Length / wantedDuration) < 1)
                result += pattern;

            // With a 7-character pattern and a duration of 7 this returns 1, and with a duration
            // of 10 it returns 0.
            return pattern.Length / wantedDuration;
        }

        public void SetSpikeMode(bool useCalibration, CPhyLineE line, CPhyESpikeModeE mode, double area, double logic1Voltage, double logic0Voltage)
        {

            // Without calibration the caller's voltages and area are written unchanged.
            double logicCaVal = logic1Voltage;
            double logicCiVal = logic0Voltage;
            double areaVal = area;

            // All stands for all three lines, and each is configured through its
            // own recursive call.
            if (line == CPhyLineE.All)
            {
                SetSpikeMode(useCalibration, CPhyLineE.A, mode, area, logic1Voltage, logic0Voltage);
                SetSpikeMode(useCalibration, CPhyLineE.B, mode, area, logic1Voltage, logic0Voltage);
                SetSpikeMode(useCalibration, CPhyLineE.C, mode, area, logic1Voltage, logic0Voltage);
            }
            else
            {
                if (useCalibration)
                {
                    VFCalTable2dim[] table;
                    // Any line other than A or B, which excludes All because it was handled above,
                    // uses the C table.
                    if (line == CPhyLineE.A)
                    {
                        table = m_eSpikeCalibrationA;
                    }
                    else if (line == CPhyLineE.B)
                    {
                        table = m_eSpikeCalibrationB;
                    }
                    else
                    {
                        table = m_eSpikeCalibrationC;
                    }

                    // A table whose initial grid still has only the two seeded Y entries is taken
                    // as uncalibrated and throws.
                    if (table[0].CountInitialY == 2)
                    {
                        throw new Exception("No e-Spike calibration data available.");
                    }
                    else
                    {

                        // The logic voltages stored with the table replace the caller's, since the
                        // table parameters are strings converted to double. The caller's voltages
                        // are still used below as lookup keys.
                        logicCaVal = Convert.ToDouble(((VFParameter<string>)table[0].GetParameter("Logic1")).Value);
                        logicCiVal = Convert.ToDouble(((VFParameter<string>)table[0].GetParameter("Logic0")).Value);

                        if (mode == CPhyESpikeModeE.HLEV)
                        {
                            // In high-level mode the lookup key is the LP-high A level minus the
                            // logic-1 voltage. This needs SetLevels to have been called, otherwise
                            // CPhyLevels is null.
                            if (!table[0].GetInitialX(CPhyLevels.V_LPHighA- logic1Voltage, area, out areaVal))
                            {
                                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid eSpike calibration data");
                            }
                        }
                        else
                        {
                            // All modes other than HLEV use the caller's logic-0 voltage together
                            // with the area as the lookup key.
                            if (!table[0].GetInitialX(logic0Voltage, area, out areaVal))
                            {
                                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid eSpike calibration data");
                            }
                        }
                    }

                }

                // Each line's area, logic voltages and mode go to the editor in one transaction.
                m_PlugIn.StartTransaction();
                m_PlugIn.SetESpikeArea(line, areaVal);
                m_PlugIn.SetESpikeLogicalOneInputVoltage(line, logicCaVal);
                m_PlugIn.SetESpikeLogicalZeroInputVoltage(line, logicCiVal);
                m_PlugIn.SetESpikeMode(line, mode);
                m_PlugIn.EndTransaction();
            }
        }

        /// <summary>
        /// Loads a sequence file (*.xml), which was generated by CPhyFrameGeneratorTool (ValiFrame)
        /// and converts it to a sequence of State objects.
        /// </summary>
        /// <param name="sequenceFileName">Filename that should be read in (*.xml)</param>
        /// <returns></returns>
        public bool LoadSequenceFromFile(String sequenceFileName, bool useFreqFromSeqFile)
        {
            // A null or empty name returns false and leaves the current sequence in place.
            if ((sequenceFileName == null) || (sequenceFileName == ""))
                return false;

            // The parse result replaces m_Sequence before the check, so a file without blocks
            // still replaces the sequence and then returns false.
            PatternParser patternParser = new PatternParser(m_Channels);
            m_Sequence = patternParser.ReadSequence(sequenceFileName);

            if ((m_Sequence.Blocks == null) || (m_Sequence.Blocks.Length == 0))
                return false;

            // Only with this flag do the file's rates replace the timings. For example, a file HS
            // rate of 3.744e9 with 3 channels gives 1.248e9.
            if (useFreqFromSeqFile)
            {
                // Divide Freqeuncy by Lines --> because of ViSa instruments this frequency is line related (you have to multiply with the numbers of lines to get the overall wire throughput)
                m_CPhyTimings.HsFrequency = m_Sequence.HsFrequency / m_Channels;
                m_CPhyTimings.LpFrequency = m_Sequence.LpFrequency;
            }

            return true;
        }

        /// <summary>
        /// Writes the given init and loop patterns to pattern files and loads them as inline loop pattern.
        /// </summary>
        /// <param name="loopPattern"></param>
        /// <param name="initPattern"></param>
        public void GenerateAndLoadCalibrationPattern(String loopPattern, String initPattern = "HH")
        {
            // Init pattern
            String fileName = "VFCalPatternInit.ptrn";
            // The init pattern defaults to "HH". It is written to Documents before the editor is
            // pointed at the file by its bare name.
            String cmpPath = @"%USERPROFILE%\Documents\" + fileName;
            string path = Environment.ExpandEnvironmentVariables(cmpPath);
            File.WriteAllText(path, initPattern);
            m_PlugIn.SetPatternInitFile("VFCalPatternInit.ptrn");

            // Loop pattern
            fileName = "VFCalPatternLoop.ptrn";
            cmpPath = @"%USERPROFILE%\Documents\" + fileName;
            path = Environment.ExpandEnvironmentVariables(cmpPath);
            File.WriteAllText(path, loopPattern);

            // The loop runs the written pattern file rather than a PRBS.
            m_PlugIn.SetPatternLoop(CPhyPatternLoopE.PATT);
            m_PlugIn.SetPatternLoopFile(fileName);
        }

        /// <summary>
        /// Adds a visual representation of a state to a pattern string.
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="data"></param>
        /// <param name="repetitions"></param>
        public void AddStates(ref string pattern, string data, int repetitions)
        {
            // Appends data repetitions times, so "H" with 3 gives "HHH". A count of 0 or less
            // leaves the pattern unchanged.
            for (int i = 0; i < repetitions; i++)
            {
                pattern += data;
            }
        }

        /// <summary>
        /// Duplicates a an Data string to a result string. It is used to scale blocks and loops.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="block"></param>
        /// <param name="repetitions"></param>
        public void AddBlocks(ref string data, ref string block, long repetitions)
        {
            // Appends block repetitions times without changing block. A count of 0 or less leaves
            // data unchanged.
            for (int i = 0; i < repetitions; i++)
            {
                data += block;
            }
        }

        public string CalibrationTablePath
        {
            get
            {
                return m_CalibrationTablePath;
            }
            set
            {
                m_CalibrationTablePath = value;
            }
        }

        public void LoadCalibrationData(string path)
        {
            // The path is stored first, because GetCalibrationTable later reads it for reloads.
            CalibrationTablePath = path;
            // All tables are recreated with seeded defaults, which discards any table set before,
            // including those from SetCalibrationTable.
            InitCalTables();
            // The bound of 1 matches the one-entry arrays built by InitCalTables.
            for (int i = 0, imax = 1; i < imax; i++)
            {
                // A table that fails to load is reseeded as a decreasing default. The 1D defaults
                // from InitCalTables are different: they are seeded as increasing.
                if (!LoadCalTable(m_HsALevel[i], path, true)) InitCalTable(m_HsALevel[i], false);
                if (!LoadCalTable(m_HsBLevel[i], path, true)) InitCalTable(m_HsBLevel[i], false);
                if (!LoadCalTable(m_HsCLevel[i], path, true)) InitCalTable(m_HsCLevel[i], false);
                if (!LoadCalTable(m_LpAHighLevel[i], path, true)) InitCalTable(m_LpAHighLevel[i], false);
                if (!LoadCalTable(m_LpALowLevel[i], path, true)) InitCalTable(m_LpALowLevel[i], false);
                if (!LoadCalTable(m_LpBHighLevel[i], path, true)) InitCalTable(m_LpBHighLevel[i], false);
                if (!LoadCalTable(m_LpBLowLevel[i], path, true)) InitCalTable(m_LpBLowLevel[i], false);
                if (!LoadCalTable(m_LpCHighLevel[i], path, true)) InitCalTable(m_LpCHighLevel[i], false);
                if (!LoadCalTable(m_LpCLowLevel[i], path, true)) InitCalTable(m_LpCLowLevel[i], false);
                if (!LoadCalTable(m_eSpikeCalibrationA[i], path, true)) InitCalTable(m_eSpikeCalibrationA[i], true, true);
                if (!LoadCalTable(m_eSpikeCalibrationB[i], path, true)) InitCalTable(m_eSpikeCalibrationB[i], true, true);
                if (!LoadCalTable(m_eSpikeCalibrationC[i], path, true)) InitCalTable(m_eSpikeCalibrationC[i], true, true);
            }
            // Intra-pair skew is loaded from the root path, not from a rate subfolder.
            if (!LoadCalTable(m_IntraPairSkew[0], path, true)) InitCalTable(m_IntraPairSkew[0]);

            // Rate-dependent tables follow the current timings, so the HS and LP rates must be set
            // before this call.
            LoadFrequencyDependentCalTables(path);
        }

        public bool LoadFrequencyDependentCalTables(string path)
        {
            // Builds the same folder name as GetDataRateString. For example, HS 1.248e9 and LP
            // 10e6 give "HS1248LP10000".
            string pathSuffix = "HS" + (int)(CPhyTiming.HsFrequency / 1e6) + "LP" + (int)(CPhyTiming.LpFrequency / 1e3);

            path = System.IO.Path.Combine(path, pathSuffix);

            // These four reseed as increasing defaults when loading fails.
            if (!LoadCalTable(m_ISICalibration[0], path, true)) InitCalTable(m_ISICalibration[0], true);
            if (!LoadCalTable(m_SJCalibration[0], path, true)) InitCalTable(m_SJCalibration[0], true);
            if (!LoadCalTable(m_DCDCalibration[0], path, true)) InitCalTable(m_DCDCalibration[0], true);
            if (!LoadCalTable(m_TrtfCalibration[0], path, true)) InitCalTable(m_TrtfCalibration[0], true);
            // Always returns true, whether or not the files loaded.
            return true;
        }

        public void InitCalTables()
        {
            // One entry per array, so only channel Data0 exists. GetCorrectedLevels and
            // GetCalibrationTable handle higher channel numbers by bounds checks.
            int size = 1;
            m_HsALevel = new VFCalTable1dim[size];
            m_HsBLevel = new VFCalTable1dim[size];
            m_HsCLevel = new VFCalTable1dim[size];
            m_LpAHighLevel = new VFCalTable1dim[size];
            m_LpALowLevel = new VFCalTable1dim[size];
            m_LpBHighLevel = new VFCalTable1dim[size];
            m_LpBLowLevel = new VFCalTable1dim[size];
            m_LpCHighLevel = new VFCalTable1dim[size];
            m_LpCLowLevel = new VFCalTable1dim[size];
            m_IntraPairSkew = new VFCalTable0dim[size];
            m_eSpikeCalibrationA = new VFCalTable2dim[size];
            m_eSpikeCalibrationB = new VFCalTable2dim[size];
            m_eSpikeCalibrationC = new VFCalTable2dim[size];
            // The rate-dependent arrays always hold one table, not one per channel.
            m_SJCalibration = new VFCalTable1dim[1];
            m_DCDCalibration = new VFCalTable1dim[1];
            m_TrtfCalibration = new VFCalTable1dim[1];
            m_ISICalibration = new VFCalTable1dim[1];

            for (int i = 0; i < size; i++)
            {
                m_HsALevel[i] = new VFCalTable1dim("HSLevelCalibrationA" + i);
                InitCalTable(m_HsALevel[i], false, true);
                m_HsBLevel[i] = new VFCalTable1dim("HSLevelCalibrationB" + i);
                InitCalTable(m_HsBLevel[i], false, true);
                m_HsCLevel[i] = new VFCalTable1dim("HSLevelCalibrationC" + i);
                InitCalTable(m_HsCLevel[i], false, true);
                m_LpAHighLevel[i] = new VFCalTable1dim("LPHighLevelCalibrationA" + i);
                InitCalTable(m_LpAHighLevel[i], false, true);
                m_LpALowLevel[i] = new VFCalTable1dim("LPLowLevelCalibrationA" + i);
                InitCalTable(m_LpALowLevel[i], false, true);
                m_LpBHighLevel[i] = new VFCalTable1dim("LPHighLevelCalibrationB" + i);
                InitCalTable(m_LpBHighLevel[i], false, true);
                m_LpBLowLevel[i] = new VFCalTable1dim("LPLowLevelCalibrationB" + i);
                InitCalTable(m_LpBLowLevel[i], false, true);
                m_LpCHighLevel[i] = new VFCalTable1dim("LPHighLevelCalibrationC" + i);
                InitCalTable(m_LpCHighLevel[i], false, true);
                m_LpCLowLevel[i] = new VFCalTable1dim("LPLowLevelCalibrationC" + i);
                InitCalTable(m_LpCLowLevel[i], false, true);
                m_IntraPairSkew[i] = new VFCalTable0dim("IntraPairSkewCalibration" + i);
                InitCalTable(m_IntraPairSkew[i]);
                m_eSpikeCalibrationA[i] = new VFCalTable2dim("ESpikeA" + i);
                InitCalTable(m_eSpikeCalibrationA[i], true, true);
                m_eSpikeCalibrationB[i] = new VFCalTable2dim("ESpikeB" + i);
                InitCalTable(m_eSpikeCalibrationB[i], true, true);
                m_eSpikeCalibrationC[i] = new VFCalTable2dim("ESpikeC" + i);
                InitCalTable(m_eSpikeCalibrationC[i], true, true);
            }

            // Rate-dependent defaults are seeded as increasing.
            m_SJCalibration[0] = new VFCalTable1dim("SJCalibration");
            InitCalTable(m_SJCalibration[0], true);

            m_DCDCalibration[0] = new VFCalTable1dim("DCDCalibration");
            InitCalTable(m_DCDCalibration[0], true);

            m_TrtfCalibration[0] = new VFCalTable1dim("TRTFCalibration");
            InitCalTable(m_TrtfCalibration[0], true);

            m_ISICalibration[0] = new VFCalTable1dim("ISICalibration3");
            InitCalTable(m_ISICalibration[0], true);

        }

        public bool LoadCalTable(VFCalTable vFCalTable, string path, bool offline)
        {
            // Loads from disk into the given table object through the shared CalData. The return
            // value tells whether it loaded, and callers reseed on false.
            return CalData.LoadCalTable(vFCalTable, path, offline);
        }

        public void InitCalTable(VFCalTable2dim calTable, bool increasingXMonotony, bool increasingYMonotony)
        {
            // The table is cleared before seeding, so a reseed discards all earlier points.
            calTable.Clear();

            if (increasingXMonotony)
            {
                // Seeds a 2x2 grid over 0 and 1 in X and Y, with row and column order set by the
                // two flags.
                calTable.MonotonyX = MonotonyType.Increasing;
                if (increasingYMonotony)
                {
                    calTable.MonotonyY = MonotonyType.Increasing;

                    calTable.AppendFirstRow(0.0, new ArrayList { 0.0, 1.0 }, new ArrayList { 0.0, 1.0 });
                    calTable.AppendFurtherRow(1.0, new ArrayList { 0.0, 1.0 });
                }
                else
                {
                    calTable.MonotonyY = MonotonyType.Decreasing;

                    calTable.AppendFirstRow(0.0, new ArrayList { 1.0, 0.0 }, new ArrayList { 1.0, 0.0 });
                    calTable.AppendFurtherRow(1.0, new ArrayList { 1.0, 0.0 });
                }

            }
            else
            {
                calTable.MonotonyX = MonotonyType.Decreasing;
                if (increasingYMonotony)
                {
                    calTable.MonotonyY = MonotonyType.Decreasing;

                    calTable.AppendFirstRow(1.0, new ArrayList { 0.0, 1.0 }, new ArrayList { 0.0, 1.0 });
                    calTable.AppendFurtherRow(0.0, new ArrayList { 0.0, 1.0 });

                }
                else
                {
                    calTable.MonotonyY = MonotonyType.Decreasing;

                    calTable.AppendFirstRow(1.0, new ArrayList { 1.0, 0.0 }, new ArrayList { 1.0, 0.0 });
                    calTable.AppendFurtherRow(0.0, new ArrayList { 1.0, 0.0 });
                }
            }

            // CopyToInitialCalTable makes the seeded grid the initial table that the CountInitialY
            // check in SetSpikeMode reads.
            calTable.AddParameter("Offline", "True");
            calTable.CopyToInitialCalTable();
        }

        public void InitCalTable(VFCalTable1dim calTable, bool increasingMonotony, bool isMonotonic = true)
        {
            // Seeds two points on the line y = x, (0,0) and (100,100), and orders them by the
            // direction flag.
            calTable.Clear();

            if (increasingMonotony)
            {
                calTable.MonotonyX = MonotonyType.Increasing;
                // With isMonotonic false the Y monotony is left as Clear left it.
                if (isMonotonic)
                {
                    calTable.MonotonyY = MonotonyType.Increasing;
                }
                calTable.Append(0.0, 0.0);
                calTable.Append(100.0, 100.0);
            }
            else
            {
                calTable.MonotonyX = MonotonyType.Decreasing;
                if (isMonotonic)
                {
                    calTable.MonotonyY = MonotonyType.Decreasing;
                }
                calTable.Append(100.0, 100.0);
                calTable.Append(0.0, 0.0);
            }
            // The seeded points become the initial table, which is why CountInitial is 2 on an
            // uncalibrated table.
            calTable.AddParameter("Offline", "True");
            calTable.CopyToInitialCalTable();
        }

        public void InitCalTable(VFCalTable0dim calTable)
        {
            calTable.Clear();

            // A zero-dimensional table only gets cleared and marked Offline. No data or initial
            // copy is made.
            calTable.AddParameter("Offline", "True");
        }


        /// <summary>
        /// Returns a calibration table for a specified type and a specified channel.
        /// </summary>
        /// <param name="channel">A channel based on the form Data[x] [x] beeing the Channel number</param>
        /// <param name="type">The table </param>
        /// <returns> A VFCalTable that is already filled with data </returns>
        public VFCalTable GetCalibrationTable(string channel, CPhyCalibrationTypeE type, bool offline)
        {
            // Every call reloads the requested table from disk into the same object and reseeds it
            // if loading fails, then returns it.
            int channelNumber = 0;
            VFCalTable2dim table2D = null;
            VFCalTable1dim table1D = null;
            VFCalTable0dim table0D = null;
            string tmpCalPath = CalibrationTablePath;

            // The channel must start with "Data" and a number. "Data" alone leaves an empty string
            // for int.Parse and throws FormatException.
            if (channel.StartsWith("Data"))
            {
                channelNumber = int.Parse(channel.Substring(4));
            }
            else // no concept for others in c-Phy
            {
                throw new NotImplementedException(); // Type not yet supported
            }

            switch (type)
            {
                case CPhyCalibrationTypeE.HSLevelA:
                    if (m_HsALevel != null && m_HsALevel.Length > channelNumber)
                    {
                        // The level tables are reseeded as decreasing defaults when loading fails.
                        if (!LoadCalTable(m_HsALevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_HsALevel[channelNumber], false);
                        table1D = m_HsALevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.HSLevelB:
                    if (m_HsBLevel != null && m_HsBLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_HsBLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_HsBLevel[channelNumber], false);
                        table1D = m_HsBLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.HSLevelC:
                    if (m_HsCLevel != null && m_HsCLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_HsCLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_HsCLevel[channelNumber], false);
                        table1D = m_HsCLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.LPHighLevelA:
                    if (m_LpAHighLevel != null && m_LpAHighLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_LpAHighLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_LpAHighLevel[channelNumber], false);
                        table1D = m_LpAHighLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.LPHighLevelB:
                    if (m_LpBHighLevel != null && m_LpBHighLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_LpBHighLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_LpBHighLevel[channelNumber], false);
                        table1D = m_LpBHighLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.LPHighLevelC:
                    if (m_LpCHighLevel != null && m_LpCHighLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_LpCHighLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_LpCHighLevel[channelNumber], false);
                        table1D = m_LpCHighLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.LPLowLevelA:
                    if (m_LpALowLevel != null && m_LpALowLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_LpALowLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_LpALowLevel[channelNumber], false);
                        table1D = m_LpALowLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.LPLowLevelB:
                    if (m_LpBLowLevel != null && m_LpBLowLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_LpBLowLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_LpBLowLevel[channelNumber], false);
                        table1D = m_LpBLowLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.LPLowLevelC:
                    if (m_LpCLowLevel != null && m_LpCLowLevel.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_LpCLowLevel[channelNumber], tmpCalPath, offline)) InitCalTable(m_LpCLowLevel[channelNumber], false);
                        table1D = m_LpCLowLevel[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.ESpikeA:
                    if (m_eSpikeCalibrationA != null && m_eSpikeCalibrationA.Length > channelNumber)
                    {
                        // The e-spike tables are reseeded as increasing 2x2 defaults.
                        if (!LoadCalTable(m_eSpikeCalibrationA[channelNumber], tmpCalPath, offline)) InitCalTable(m_eSpikeCalibrationA[channelNumber], true, true);
                        table2D = m_eSpikeCalibrationA[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.ESpikeB:
                    if (m_eSpikeCalibrationB != null && m_eSpikeCalibrationB.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_eSpikeCalibrationB[channelNumber], tmpCalPath, offline)) InitCalTable(m_eSpikeCalibrationB[channelNumber], true, true);
                        table2D = m_eSpikeCalibrationB[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.ESpikeC:
                    if (m_eSpikeCalibrationC != null && m_eSpikeCalibrationC.Length > channelNumber)
                    {
                        if (!LoadCalTable(m_eSpikeCalibrationC[channelNumber], tmpCalPath, offline)) InitCalTable(m_eSpikeCalibrationC[channelNumber], true, true);
                        table2D = m_eSpikeCalibrationC[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.SJitter:
                    if (m_SJCalibration != null && m_SJCalibration.Length > channelNumber)
                    {
                        // Rate-dependent tables come from the rate subfolder for the current HS
                        // and LP frequencies.
                        tmpCalPath = System.IO.Path.Combine(tmpCalPath, GetDataRateString(CPhyTiming.HsFrequency,CPhyTiming.LpFrequency));

                        if (!LoadCalTable(m_SJCalibration[channelNumber], tmpCalPath, offline)) InitCalTable(m_SJCalibration[channelNumber], true);
                        table1D = m_SJCalibration[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.DCD:
                    if (m_DCDCalibration != null && m_DCDCalibration.Length > channelNumber)
                    {
                        tmpCalPath = System.IO.Path.Combine(tmpCalPath, GetDataRateString(CPhyTiming.HsFrequency, CPhyTiming.LpFrequency));

                        if (!LoadCalTable(m_DCDCalibration[channelNumber], tmpCalPath, offline)) InitCalTable(m_DCDCalibration[channelNumber], true);
                        table1D = m_DCDCalibration[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.Trtf:
                    if (m_TrtfCalibration != null && m_TrtfCalibration.Length > channelNumber)
                    {

                        tmpCalPath =  System.IO.Path.Combine(tmpCalPath, GetDataRateString(CPhyTiming.HsFrequency, CPhyTiming.LpFrequency));

                        if (!LoadCalTable(m_TrtfCalibration[channelNumber], tmpCalPath, offline)) InitCalTable(m_TrtfCalibration[channelNumber], true);
                        table1D = m_TrtfCalibration[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.ISI:
                    if (m_ISICalibration != null && m_ISICalibration.Length > channelNumber)
                    {
                        tmpCalPath = System.IO.Path.Combine(tmpCalPath, GetDataRateString(CPhyTiming.HsFrequency, CPhyTiming.LpFrequency));

                        if (!LoadCalTable(m_ISICalibration[channelNumber], tmpCalPath, offline)) InitCalTable(m_ISICalibration[channelNumber], true);
                        table1D = m_ISICalibration[channelNumber];
                    }
                    break;
                case CPhyCalibrationTypeE.IntraPairSkew:
                    if (m_IntraPairSkew != null && m_IntraPairSkew.Length > channelNumber)
                    {
                        // On failure the table is only cleared and marked Offline.
                        if (!LoadCalTable(m_IntraPairSkew[channelNumber], tmpCalPath, offline)) InitCalTable(m_IntraPairSkew[channelNumber]);
                        table0D = m_IntraPairSkew[channelNumber];
                    }
                    break;
                // Any other type throws, naming the type and the channel.
                default:
                     throw new Exception("Unknown Table " + type + " of " + channel);                 
            }

            // At most one of the three is set. For a channel beyond the arrays, such as Data1,
            // none is set and the method returns null.
            if (table2D != null)
                return table2D;
            if (table1D != null)
                return table1D;
            return table0D;
        }

        public static string GetDataRateString(double hsDataRate, double lpDatarate)
        {
            // Rates are truncated to whole MHz and kHz. HS 1.248e9 and LP 10e6 give
            // "HS1248LP10000".
            return "HS" + (int)(hsDataRate / 1e6) + "LP" + (int)(lpDatarate/1e3);
        }

        /// <summary>
        /// Sets a table for an intance of CPhyGenerator
        /// Channel must follow the form Data[X] where x is the channel number
        /// </summary>
        /// <param name="channel">The target channel</param>
        /// <param name="type">The type representing the table</param>
        /// <param name="table">The table object</param>
        public void SetCalibrationTable(string channel, CPhyCalibrationTypeE type, VFCalTable table)
        {
            // Parses the channel the same way as GetCalibrationTable. The arrays must already
            // exist through InitCalTables, and the channel must be 0 or the index is out of range.
            int channelNumber = 0;
            if (channel.StartsWith("Data"))
            {
                channelNumber = int.Parse(channel.Substring(4));
            }
            else // no concept for others in c-Phy
            {
                throw new NotImplementedException(); // Type not yet supported
            }

            switch (type)
            {
                case CPhyCalibrationTypeE.HSLevelA:
                    // The cast throws InvalidCastException if the table's dimension does not match
                    // the type.
                    m_HsALevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.HSLevelB:
                    m_HsBLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.HSLevelC:
                    m_HsCLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.LPHighLevelA:
                    m_LpAHighLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.LPLowLevelA:
                    m_LpALowLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.LPHighLevelB:
                    m_LpBHighLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.LPLowLevelB:
                    m_LpBLowLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.LPHighLevelC:
                    m_LpCHighLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.LPLowLevelC:
                    m_LpCLowLevel[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.IntraPairSkew:
                    m_IntraPairSkew[channelNumber] = (VFCalTable0dim)table;
                    break;
                case CPhyCalibrationTypeE.ESpikeA:
                    m_eSpikeCalibrationA[channelNumber] = (VFCalTable2dim)table;
                    break;
                case CPhyCalibrationTypeE.ESpikeB:
                    m_eSpikeCalibrationB[channelNumber] = (VFCalTable2dim)table;
                    break;
                case CPhyCalibrationTypeE.ESpikeC:
                    m_eSpikeCalibrationC[channelNumber] = (VFCalTable2dim)table;
                    break;
                case CPhyCalibrationTypeE.SJitter:
                    m_SJCalibration[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.DCD:
                    m_DCDCalibration[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.Trtf:
                    m_TrtfCalibration[channelNumber] = (VFCalTable1dim)table;
                    break;
                case CPhyCalibrationTypeE.ISI:
                    m_ISICalibration[channelNumber] = (VFCalTable1dim)table;
                    break;
                default:
                    throw new NotImplementedException(); // Type not yet supported
            }
        }

        public void SetChannels(int channels)
        {
            // Also sets the lane count for later PatternParser instances and for the frequency
            // division in LoadSequenceFromFile.
            m_Channels = channels;
        }

        /// <summary>
        /// Initializes all parameters of MipiDriver to a specific value. Is used to ruen tests not dirven by GUI
        /// </summary>
        public void GenerateDefaultAwgSetting()
        {
            // Generation is stopped and the editor reset before the addresses are set, so earlier
            // editor settings are cleared.
            Stop();
            System.Threading.Thread.Sleep(500); //wait 500ms
            Reset();
            // configure AWG and DSO IP addresses
            if (m_Configuration == CPhyConfigE.M8190A)
            {
                // The M8190A setup needs both AWGs, so m_Awg2 must be set, as happens when
                // SetInstruments received an M8190A.
                m_PlugIn.SetAWGModel("M8190");
                m_PlugIn.SetAWG1VisaAddress(m_Awg1.Address);
                m_PlugIn.SetAWG2VisaAddress(m_Awg2.Address);
            }
            else    // M8195 configuration
            {
                m_PlugIn.SetAWGModel("M8195");
                m_PlugIn.SetAWG1VisaAddress(m_Awg1.Address);
            }
            m_PlugIn.SetDSOVisaAddress(m_Dso.Address);

            // initialize AWG output
            m_PlugIn.StartTransaction();
            // Outputs start with 0.25 V offset, 1.0 V amplitude and open termination, sent in one
            // transaction.
            m_PlugIn.SetOutOffset(0.25);
            m_PlugIn.SetOutAmplitude(1.0);  // Vhigh  - Vlow
            m_PlugIn.SetOutTermination(CPhyTermVoltageE.OPEN);
            m_PlugIn.EndTransaction();
        }

        /// <summary>
        /// Gets the HS delay and the skew last set with AdjustAlignment. The values can be put in
        /// <seealso cref="AdjustAlignment"/>.
        /// </summary>
        public void GetAlignment(out double hsDelay, out double skew)
        {
            // Before the first successful AdjustAlignment both values are 0.
            hsDelay = m_HsDelay;
            skew = m_AlignmentSkew;
        }

        /// <summary>
        /// Sets the HS delay and the skew. C-PHY has no clock lane, so the lines A, B and C are
        /// delayed together by the HS delay plus the skew.
        /// </summary>
        /// <returns>false if no editor is connected</returns>
        public bool AdjustAlignment(double hsDelay, double skew)
        {
            // Without a connected editor it returns false and keeps the earlier values.
            if ((m_PlugIn == null) || !m_PlugIn.Connected)
                return false;

            m_HsDelay = hsDelay;
            m_AlignmentSkew = skew;
            // All three lines are shifted together by the sum. For example, 1 ns delay and 20 ps
            // skew give 1.02 ns.
            m_PlugIn.SetDelay(CPhyLineE.All, hsDelay + skew);
            return true;
        }

        public bool ApplySkewCalibration()
        {
            return true;
        }


        /// <summary>
        /// Takes current sequence and generates AWG patterns out of it. 
        /// 
        /// </summary>
        /// <returns></returns>
        public void StoreSequence()
        {
            // An empty sequence writes no files and leaves the editor as it was.
            if ((m_Sequence.Blocks == null) || (m_Sequence.Blocks.Length == 0))
                return;

            string patternInit = "";
            string patternLoop = "";
            string tmpData;
            bool prbsDetected = false;
            CPhyDataTypeE prbsType = CPhyDataTypeE.PRBS9;
            string prbsSeed = "";
            DataBlockDescription desc = new DataBlockDescription() { };

            // for every block
            for (int i = 0; i < m_Sequence.BlockNumber.Length; i++)
            {
                tmpData = "";
                // Blocks are taken in BlockNumber order. The position i indexes Loops and is
                // compared with LoopTo, so positions before LoopTo build the init pattern.
                DataBlock block = m_Sequence.Blocks[m_Sequence.BlockNumber[i]];
                // for every description
                for (int j = 0; j < block.Descriptions.Length; j++)
                {
                    desc = block.Descriptions[j];
                    // A PRBS block must be the only loop block and its only description. Otherwise
                    // the method throws before any file is written.
                    if ((desc.DescriptionType == CPhyDataTypeE.PRBS9) ||
                        (desc.DescriptionType == CPhyDataTypeE.PRBS11) ||
                        (desc.DescriptionType == CPhyDataTypeE.PRBS18))
                    {
                        if (i < m_Sequence.LoopTo)
                        {
                            throw new Exception("can's use PRBS in init block");
                        }
                        else if ((m_Sequence.Blocks.Length - m_Sequence.LoopTo != 1) ||
                            (block.Descriptions.Length > 1))
                        {
                            throw new Exception("PRBS can't be used together with LS or HS data blocks");
                        }

                        prbsDetected = true;
                        prbsType = desc.DescriptionType;
                        prbsSeed = desc.Data;
                        // The PRBS type and seed are kept, and the rest of the block is skipped.
                        break;
                    }
                    // Each LP state appends its letter Number times. For example, LP111 with
                    // Number 3 adds "HHH" and LP000 adds "L".
                    if (desc.DescriptionType == CPhyDataTypeE.LP111)
                        AddStates(ref tmpData, "H", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP110)
                        AddStates(ref tmpData, "c", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP101)
                        AddStates(ref tmpData, "b", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP100)
                        AddStates(ref tmpData, "A", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP011)
                        AddStates(ref tmpData, "a", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP010)
                        AddStates(ref tmpData, "B", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP001)
                        AddStates(ref tmpData, "C", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.LP000)
                        AddStates(ref tmpData, "L", desc.Number);
                    else if (desc.DescriptionType == CPhyDataTypeE.HS0)
                    {
                        // HS data is appended once as given, and Number is ignored.
                        AddStates(ref tmpData, desc.Data, 1);
                    }
                }

                // Each block is repeated by its loop count. For example, "HHH0123" with count 2
                // adds "HHH0123HHH0123" to the init or loop pattern.
                if (i < m_Sequence.LoopTo)
                    AddBlocks(ref patternInit, ref tmpData, m_Sequence.Loops[i].Count);
                else
                    AddBlocks(ref patternLoop, ref tmpData, m_Sequence.Loops[i].Count);
            }
            // write result into pattern file (init data / loop data)
            String fileName = @"%USERPROFILE%\Documents\VFCPhyPatternInit.ptrn";
            string path = Environment.ExpandEnvironmentVariables(fileName);
            // The init file is always written, even when empty, because the editor is always
            // pointed at it.
            File.WriteAllText(path, patternInit);
            // With PRBS the loop file is not rewritten, and the loop runs the PRBS generator
            // instead.
            if (!prbsDetected)
            {
                fileName = @"%USERPROFILE%\Documents\VFCPhyPatternLoop.ptrn";
                path = Environment.ExpandEnvironmentVariables(fileName);

                File.WriteAllText(path, patternLoop);
            }

            m_PlugIn.StartTransaction();
            m_PlugIn.SetPatternInitFile("VFCPhyPatternInit.ptrn");
            if (prbsDetected)
            {
                if (prbsType == CPhyDataTypeE.PRBS9)
                    m_PlugIn.SetPatternLoop(CPhyPatternLoopE.P9);
                else if (prbsType == CPhyDataTypeE.PRBS11)
                    m_PlugIn.SetPatternLoop(CPhyPatternLoopE.P11);
                else if (prbsType == CPhyDataTypeE.PRBS18)
                    m_PlugIn.SetPatternLoop(CPhyPatternLoopE.P18);
                // The seed is the Data of the PRBS description.
                m_PlugIn.SetPatternPRBSSeed(prbsSeed);
            }
            else
            {
                m_PlugIn.SetPatternLoop(CPhyPatternLoopE.PATT);
                m_PlugIn.SetPatternLoopFile("VFCPhyPatternLoop.ptrn");
            }
            m_PlugIn.EndTransaction();
        }

        public void SendAWGStartTrigger()
        {
            m_PlugIn.SendAWGStartTrigger();
        }

        public void SetAWGStartTrigger(CPhyStartTriggerE mode)
        {
            // Changing the trigger mode stops generation first, which also clears m_Started.
            Stop();
            m_PlugIn.SetStartTriggerMode(mode);
        }

        public void SetAWGStartMode(CPhyStartModeE mode)
        {
            Stop();
            // Changing the start mode stops generation first, which also clears m_Started.
            m_PlugIn.SetAWGStartMode(mode);
        }

        /// <summary>
        /// Starts the frame generation
        /// </summary>
        public bool Start(bool triggeredStart, CPhyStartTriggerE mode)
        {
            try
            {
                // If generation is already started, the method returns true without touching the
                // instrument.
                if (!m_Started)
                {
                    if (triggeredStart)
                    {
                        // A triggered start sets the trigger source and then the TRIG start mode.
                        // Both calls stop generation first.
                        SetAWGStartTrigger(mode);
                        SetAWGStartMode(CPhyStartModeE.TRIG);
                    }
                    else
                    {
                        SetAWGStartMode(CPhyStartModeE.IMM);
                    }
                    m_PlugIn.Start();
                    // The first progress read comes 2 s after start, and later reads come every 10
                    // s.
                    System.Threading.Thread.Sleep(2000);
                    double progress = m_PlugIn.SystemFrameGenerationProgress();
                    // The loop waits until progress is exactly 1.0 or the editor disconnects. A
                    // disconnect ends the wait and still counts as started.
                    while ((progress != 1.0) && m_PlugIn.Connected)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Calculating Pattern...");
                        System.Threading.Thread.Sleep(10000);
                        progress = m_PlugIn.SystemFrameGenerationProgress();
                        // A progress of 0 during the wait is taken as failure and returns false,
                        // and m_Started stays cleared.
                        if (progress == 0)
                            return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception returns false and leaves m_Started as it was.
                return false;
            }

            m_Started = true;
            return true;
        }

        /// <summary>
        ///  Stops frame generation
        /// </summary>
        public bool Stop()
        {
            try
            {
                m_PlugIn.Stop();
            }
            catch (Exception)
            {
                return false;
            }
            // Cleared only when the editor's Stop succeeded. After a failure the flag keeps its
            // old value.
            m_Started = false;
            return true;
        }

        public bool Reset()
        {
            try
            {
                // Exceptions from the editor are caught and reported as false.
                m_PlugIn.Reset();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads a file containing a single data block and returns the read data in string form. The data can be used as an input for
        /// the sync word or the pattern to send.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string LoadDataFromFile(string filename)
        {
            PatternParser patternParser = new PatternParser(m_Channels);
            // The parser is built with the current lane count, and the block's data comes back as
            // a string.
            return patternParser.ReadFile(filename);
        }

        /// <summary>
        /// Minimum timings of the CPhySpecification
        /// </summary>
        /// <param name="hsFrequency">High Speed Frequency in Hz</param>
        /// <param name="lpFrequency">Low Power Frequency in Hz</param>
        /// <returns></returns>
        public static CPhyTimings CalculateMinimumTimings(double hsFrequency, double lpFrequency)
        {
            // Durations are in seconds, except the preamble, sync and post lengths, which are
            // counts of UI.
            return new CPhyTimings()
            {
                HsFrequency = hsFrequency,
                LpFrequency = lpFrequency,
                T_Request = 50e-9,      // T_LPX minimum
                T_3Prepare = 38e-9,
                T_3PreBegin = 7,        // in UI
                T_3PreEnd = 7,
                T_Sync = 7,
                T_3Post = 7,
                T_HsExit = 100e-9,
                T_Wakeup = 1e-3,
                T_Init = 100e-6
            };
        }

        /// <summary>
        /// Fixed returns Timings from CPhySpecification
        /// </summary>
        /// <param name="hsFrequency">High Speed Frequency in Hz</param>
        /// <param name="lpFrequency">Low Power Frequency in Hz</param>
        /// <returns></returns>
        public static CPhyTimings CalculateDefaultTimings(double hsFrequency, double lpFrequency)
        {
            // Unlike the minimum set, T_Wakeup and T_Init are not set here, and T_Trtf is.
            return new CPhyTimings()
            {
                HsFrequency = hsFrequency,
                LpFrequency = lpFrequency,
                T_Request = 1E-7,
                T_3Prepare = 0.06e-6,
                T_3PreBegin = 7,
                T_3PreEnd = 7,
                T_Sync = 7,
                T_3Post = 7,
                T_HsExit = 0.2e-6,
                T_Trtf = 115e-12
            };
        }

        public void SetHsDataRate(double hsDataRate)
        {
            // Only changes the timings. SetFrequency must push the rate to the instrument, and the
            // rate-dependent tables are not reloaded here.
            m_CPhyTimings.HsFrequency = hsDataRate;
        }

        public void SetLpDataRate(double lpDataRate)
        {
            m_CPhyTimings.LpFrequency = lpDataRate;
        }


        /// <summary>
        /// Sets low power and higher power frequency of timing structure
        /// </summary>
        public void SetFrequency()
        {
            // Both symbol rates are sent before the AWG sample rate is chosen.
            m_PlugIn.SetHsSymbolRate(m_CPhyTimings.HsFrequency);
            m_PlugIn.SetLpSymbolRate(m_CPhyTimings.LpFrequency);

            // The base sample rate is 12 GHz for M8190A and 16.25 GHz for M8195A.
            double configSetting = 12e9;
            if (Configuration == CPhyConfigE.M8195A)
            {
                configSetting = 16.25E+9;
            }

            // The rate is stepped down by 10 MHz until it is a whole multiple of the HS rate. At
            // 1.248e9 the 12e9 base ends at 6.24e9 (5 × 1.248e9) after 576 steps, and the 16.25e9
            // base ends at 12.48e9.
            if ((configSetting % m_CPhyTimings.HsFrequency) != 0)
            {
                //we have to adjust the sampling frequency
                while ((configSetting % m_CPhyTimings.HsFrequency) != 0)
                {
                    configSetting -= 10e6;
                    // No multiple was found above 0 Hz (0 would divide evenly), so the
                    // configuration default is used.
                    if (configSetting <= 0)
                    {
                        // If the rate drops to 0 or below, the configuration's base rate is used
                        // unadjusted.
                        if (Configuration == CPhyConfigE.M8190A)
                        {
                            configSetting = 12e9;
                        }
                        else
                        {
                            configSetting = 16.25E+9;
                        }
                        break;
                    }
                }
            }

            m_PlugIn.SetAWGSampleRate(configSetting);
        }

        public void SetOutputs(bool enable)
        {
        }

        /// <summary>
        /// Sets the syncword for HS mode packets 
        /// </summary>
        /// <param name="syncByte"></param>
        public void SetSyncByte(string syncByte)
        {
            // Writes the same field as SyncPattern.
            m_HsSyncword = syncByte;
        }

        public void SetHsPre(string p)
        {
            m_HsPreamble = p;
        }

        public void SetHsPost(string p)
        {
            m_HsPost = p;
        }

        public void SetPreEnd(string p)
        {
            m_HsPreEnd = p;
        }

        public void SetProgSeq(string p)
        {
            // An empty string keeps the current section. Any other value is read as a file name,
            // and that file's data becomes the section.
            if (p != "")
                m_HsProgSec = LoadDataFromFile(p);
        }

        public string[] GetInstalledLicenses()
        {
            // Works only after the M8000 SetInstruments overload. After the other overload m_m8000
            // is null.
            return m_m8000.GetHostLicenses();
        }

    }
}
