/*
 * Holds the configuration and instrument state of a MIPI pattern generator: an 8-bit to 9-bit
 * coding table, HS and LP data buffers, timing records, handles to clock, data, AWG and
 * oscilloscope instruments, and many calibration tables. The constructor fills in defaults for the
 * LP line states, the switch delays, the event definition and a fresh FrameGeneratorSetting.
 * Several property setters write both a private field and the matching member of m_Setting, so the
 * two stay equal only while changes go through those setters. Offline picks its source from
 * AwgMode, reading either the first AWG or the HS data system.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Soap;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// Coding table with 256 rows and two columns: column 0 holds each 8-bit value as eight
        /// binary digits in ascending order, so row i's key is i written in base 2, and column 1
        /// holds a 9-digit string for that value.
        /// </summary>
        private string[,] m_Coding89;
        /// <summary>
        /// Byte form of the HS sync pattern, built in the constructor from a binary string.
        /// </summary>
        private byte m_HsSyncByte;
        /// <summary>
        /// Source of LpFrequency and LpBitMultiplicator, which LpPulseBitWidth reads in both its
        /// getter and its setter.
        /// </summary>
        private InstrumentParameter m_InstrumentParameter;
        private MipiTimings m_MipiTimings;
        private MipiTimings m_RealMipiTimings;
        private byte[][] m_HsData;
        private byte[][] m_LpData;
        private string m_LpRawData;
        private MipiSequence m_Sequence;
        private MipiSequence m_GeneratedSequence;
        private bool m_LsbFirst;
        private string m_LpDataString;
        private string m_HsDataString;
        private bool m_SendToInstrument;
        private string m_OutputPath;
        /// <summary>
        /// Instrument systems for clock and HS data; Offline reads m_HsDataSystem whenever AwgMode
        /// is false, so that field must be set before Offline is read in that mode.
        /// </summary>
        private VFAg81200 m_ClockSystem;
        private VFAg81200 m_HsDataSystem;
        private IVFSignalGenerator m_ClockSignalGenerator;
        private IVFSignalGenerator m_DataSignalGenerator;
        /// <summary>
        /// AWG instruments; in AWG mode Offline reads only element 0 and treats an empty array as
        /// offline.
        /// </summary>
        private IVFArb[] m_Awgs;
        private bool m_KeepClockSeparated;
        private List<MipiChannelSettings> m_AwgChannelSettings;
        private VFAgDso m_Dso;
        private WaveformGenerator m_WFGpos;
        private WaveformGenerator m_WFGneg;
        /// <summary>
        /// Chooses between the AWG and HS data system branches in Offline; only a getter is exposed
        /// here.
        /// </summary>
        private bool m_AwgMode;
        private double m_DefaultAwgDelay;

        /// <summary>
        /// Replacing the whole settings object does not copy the values that the mirrored setters
        /// (LpMode, LpBalancing, LpPulseWidth, HsDisturbance, TriggeredSequenceStart) wrote into
        /// the old object, while the private fields keep their values.
        /// </summary>
        public FrameGeneratorSetting Setting
        {
            get { return m_Setting; }
            set { m_Setting = value; }
        }
        /// <summary>
        /// Field initializers run before this body, so values such as the LP strings, switch delays
        /// and m_Ecc are assigned twice with the same numbers; changing a default means editing
        /// both places or they can drift apart.
        /// </summary>
        public MipiPatternGenerator()
        {
            // Lookup rows are indexed by position, so reordering them would break any code that
            // finds a code word by the byte value used as the row index.
            m_Coding89 = new string[256, 2]
        {
            {"00000000","001100010"},
            {"00000001","001100100"},
            {"00000010","000100010"},
            {"00000011","001000010"},
            {"00000100","000100100"},
            {"00000101","001000100"},
            {"00000110","000100110"},
            {"00000111","001000110"},
            {"00001000","001100011"},
            {"00001001","001100101"},
            {"00001010","000100011"},
            {"00001011","001000011"},
            {"00001100","000100101"},
            {"00001101","001000101"},
            {"00001110","000100001"},
            {"00001111","001000001"},
            {"00010000","010000010"},
            {"00010001","010000100"},
            {"00010010","010100010"},
            {"00010011","011000010"},
            {"00010100","010100100"},
            {"00010101","011000100"},
            {"00010110","010100110"},
            {"00010111","011000110"},
            {"00011000","010000011"},
            {"00011001","010000101"},
            {"00011010","010100011"},
            {"00011011","011000011"},
            {"00011100","010100101"},
            {"00011101","011000101"},
            {"00011110","010100001"},
            {"00011111","011000001"},
            {"00100000","001101010"},
            {"00100001","001101100"},
            {"00100010","000101010"},
            {"00100011","001001010"},
            {"00100100","000101100"},
            {"00100101","001001100"},
            {"00100110","000101110"},
            {"00100111","001001110"},
            {"00101000","001101011"},
            {"00101001","001101101"},
            {"00101010","000101011"},
            {"00101011","001001011"},
            {"00101100","000101101"},
            {"00101101","001001101"},
            {"00101110","000101001"},
            {"00101111","001001001"},
            {"00110000","010001010"},
            {"00110001","010001100"},
            {"00110010","010101010"},
            {"00110011","011001010"},
            {"00110100","010101100"},
            {"00110101","011001100"},
            {"00110110","010101110"},
            {"00110111","011001110"},
            {"00111000","010001011"},
            {"00111001","010001101"},
            {"00111010","010101011"},
            {"00111011","011001011"},
            {"00111100","010101101"},
            {"00111101","011001101"},
            {"00111110","010101001"},
            {"00111111","011001001"},
            {"01000000","001110010"},
            {"01000001","001110100"},
            {"01000010","000110010"},
            {"01000011","001010010"},
            {"01000100","000110100"},
            {"01000101","001010100"},
            {"01000110","000110110"},
            {"01000111","001010110"},
            {"01001000","001110011"},
            {"01001001","001110101"},
            {"01001010","000110011"},
            {"01001011","001010011"},
            {"01001100","000110101"},
            {"01001101","001010101"},
            {"01001110","000110001"},
            {"01001111","001010001"},
            {"01010000","010010010"},
            {"01010001","010010100"},
            {"01010010","010110010"},
            {"01010011","011010010"},
            {"01010100","010110100"},
            {"01010101","011010100"},
            {"01010110","010110110"},
            {"01010111","011010110"},
            {"01011000","010010011"},
            {"01011001","010010101"},
            {"01011010","010110011"},
            {"01011011","011010011"},
            {"01011100","010110101"},
            {"01011101","011010101"},
            {"01011110","010110001"},
            {"01011111","011010001"},
            {"01100000","001111010"},
            {"01100001","001111100"},
            {"01100010","000111010"},
            {"01100011","001011010"},
            {"01100100","000111100"},
            {"01100101","001011100"},
            {"01100110","000111110"},
            {"01100111","001011110"},
            {"01101000","001111011"},
            {"01101001","001111101"},
            {"01101010","000111011"},
            {"01101011","001011011"},
            {"01101100","000111101"},
            {"01101101","001011101"},
            {"01101110","000111001"},
            {"01101111","001011001"},
            {"01110000","010011010"},
            {"01110001","010011100"},
            {"01110010","010111010"},
            {"01110011","011011010"},
            {"01110100","010111100"},
            {"01110101","011011100"},
            {"01110110","010111110"},
            {"01110111","011011110"},
            {"01111000","010011011"},
            {"01111001","010011101"},
            {"01111010","010111011"},
            {"01111011","011011011"},
            {"01111100","010111101"},
            {"01111101","011011101"},
            {"01111110","010111001"},
            {"01111111","011011001"},
            {"10000000","101100010"},
            {"10000001","101100100"},
            {"10000010","100100010"},
            {"10000011","101000010"},
            {"10000100","100100100"},
            {"10000101","101000100"},
            {"10000110","100100110"},
            {"10000111","101000110"},
            {"10001000","101100011"},
            {"10001001","101100101"},
            {"10001010","100100011"},
            {"10001011","101000011"},
            {"10001100","100100101"},
            {"10001101","101000101"},
            {"10001110","100100001"},
            {"10001111","101000001"},
            {"10010000","110000010"},
            {"10010001","110000100"},
            {"10010010","110100010"},
            {"10010011","111000010"},
            {"10010100","110100100"},
            {"10010101","111000100"},
            {"10010110","110100110"},
            {"10010111","111000110"},
            {"10011000","110000011"},
            {"10011001","110000101"},
            {"10011010","110100011"},
            {"10011011","111000011"},
            {"10011100","110100101"},
            {"10011101","111000101"},
            {"10011110","110100001"},
            {"10011111","111000001"},
            {"10100000","101101010"},
            {"10100001","101101100"},
            {"10100010","100101010"},
            {"10100011","101001010"},
            {"10100100","100101100"},
            {"10100101","101001100"},
            {"10100110","100101110"},
            {"10100111","101001110"},
            {"10101000","101101011"},
            {"10101001","101101101"},
            {"10101010","100101011"},
            {"10101011","101001011"},
            {"10101100","100101101"},
            {"10101101","101001101"},
            {"10101110","100101001"},
            {"10101111","101001001"},
            {"10110000","110001010"},
            {"10110001","110001100"},
            {"10110010","110101010"},
            {"10110011","111001010"},
            {"10110100","110101100"},
            {"10110101","111001100"},
            {"10110110","110101110"},
            {"10110111","111001110"},
            {"10111000","110001011"},
            {"10111001","110001101"},
            {"10111010","110101011"},
            {"10111011","111001011"},
            {"10111100","110101101"},
            {"10111101","111001101"},
            {"10111110","110101001"},
            {"10111111","111001001"},
            {"11000000","101110010"},
            {"11000001","101110100"},
            {"11000010","100110010"},
            {"11000011","101010010"},
            {"11000100","100110100"},
            {"11000101","101010100"},
            {"11000110","100110110"},
            {"11000111","101010110"},
            {"11001000","101110011"},
            {"11001001","101110101"},
            {"11001010","100110011"},
            {"11001011","101010011"},
            {"11001100","100110101"},
            {"11001101","101010101"},
            {"11001110","100110001"},
            {"11001111","101010001"},
            {"11010000","110010010"},
            {"11010001","110010100"},
            {"11010010","110110010"},
            {"11010011","111010010"},
            {"11010100","110110100"},
            {"11010101","111010100"},
            {"11010110","110110110"},
            {"11010111","111010110"},
            {"11011000","110010011"},
            {"11011001","110010101"},
            {"11011010","110110011"},
            {"11011011","111010011"},
            {"11011100","110110101"},
            {"11011101","111010101"},
            {"11011110","110110001"},
            {"11011111","111010001"},
            {"11100000","101111010"},
            {"11100001","101111100"},
            {"11100010","100111010"},
            {"11100011","101011010"},
            {"11100100","100111100"},
            {"11100101","101011100"},
            {"11100110","100111110"},
            {"11100111","101011110"},
            {"11101000","101111011"},
            {"11101001","101111101"},
            {"11101010","100111011"},
            {"11101011","101011011"},
            {"11101100","100111101"},
            {"11101101","101011101"},
            {"11101110","100111001"},
            {"11101111","101011001"},
            {"11110000","110011010"},
            {"11110001","110011100"},
            {"11110010","110111010"},
            {"11110011","111011010"},
            {"11110100","110111100"},
            {"11110101","111011100"},
            {"11110110","110111110"},
            {"11110111","111011110"},
            {"11111000","110011011"},
            {"11111001","110011101"},
            {"11111010","110111011"},
            {"11111011","111011011"},
            {"11111100","110111101"},
            {"11111101","111011101"},
            {"11111110","110111001"},
            {"11111111","111011001"},
        };
            // Convert.ToByte with base 2 parses the eight digits, so "00011101" becomes 29 (0x1D).
            m_HsSyncByte = Convert.ToByte("00011101", 2);
            // Upper bound for progress reporting; starts at 1.0.
            m_MaxProgress = 1.0;
            m_LpBalancing = true;
            // Default LP pulse width of 50 ns, written directly to the field and so not mirrored
            // into m_Setting.
            m_LpPulseWidth = 50.0 / 1000000000.0;
            m_CalibrationTablePath = "";
            m_Channels = 1;
            m_SpikeCalParameter = 0.50e-9;
            // Fixed event definition text with ten parenthesized groups; only the last one carries
            // a name ("Start") and a nonzero count.
            m_EventDefinition = "(3.0,(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"\",0,(('x','xxxxxxxx','xx',IGNORE))),(\"Start\",1,(('1','xxxxxxxx','xx',IGNORE))))";
            m_ZeroData = "";
            m_TrailData = "";
            m_DelayJitterSourceIsArb = true;
            m_ClockMissPosition = 12;
            // Each LP state is a four-character string; these public fields can be overwritten by
            // callers after construction.
            LP11 = "0000";
            LP10 = "1000";
            LP01 = "0010";
            LP00 = "1010";
            LPVM = "0101";
            m_TestedChannel = MipiChannelE.All;
            // Switch delays in seconds: the clock lane uses 43 ns for LP to HS and 85 ns for HS to
            // LP, and the data lanes use 44 ns and 95 ns.
            m_ClockSwitchDelayLpHs = 43e-9;
            m_ClockSwitchDelayHsLp = 85e-9;
            m_DataSwitchDelayLpHs = 44e-9;
            m_DataSwitchDelayHsLp = 95e-9;
            m_SwitchAttenuation = 1.04;
            m_SwitchDiffAttenuation = .872;
            m_TriggeredSequenceStart = SequenceStartBlockE.SerialStart;
            m_MipiBusLayout = new MipiBusLayout();
            m_SamplingPoints = 64000;
            m_DefaultCableSkew = 2e-9;
            // Eight ECC masks; the first two entries are zero and the rest match the labels
            // already given.
            m_Ecc = new int[8] { 0, 0, 64751 /* D[15:0] Hamming1 */, 15729631 /* Hamming2 */, 9364408/* Hamming3*/, 7182964 /*Hamming4*/, 5985778/* Hamming5 */, 12004593 /* parity*/ };
            // A new settings object is created here, so the mirrored setters that write into
            // m_Setting can be used once construction has finished.
            m_Setting = new FrameGeneratorSetting();
            // Fifteen level slots are allocated, and each element keeps its type's default value
            // until it is assigned.
            m_Setting.Levels = new MipiLevels[15];
            m_Setting.Timing = new MipiTimings();
            // Writes the default LP-HS timing adjustment through m_InstrumentParameter, which has
            // not otherwise been assigned at this point in the constructor.
            m_InstrumentParameter.DefaultLpHsTimingAdjustment = 8.8e-7;
            m_CalData = new CalData();

        }

        /// <summary>
        /// Stores the lane count as given, with no range check; NoOfChannels returns the same
        /// value, and the constructor default is 1.
        /// </summary>
        public void SetChannels(int channels)
        {
            m_Channels = channels;
        }

        /// <summary>
        /// Setter updates m_Setting.StartSequenceBlock and the private field together, so reading
        /// this property reflects the last value set through it.
        /// </summary>
        public SequenceStartBlockE TriggeredSequenceStart
        {
            get { return m_TriggeredSequenceStart; }
            set
            {
                m_Setting.StartSequenceBlock = value;
                m_TriggeredSequenceStart = value;
            }
        }

        public bool AwgMode
        {
            get { return m_AwgMode; }
        }

        public int NoOfChannels
        {
            get { return m_Channels; }
        }

        public bool SingleLineConfig
        {
            get { return m_SingleLaneConfiguration; }
            set { m_SingleLaneConfiguration = value; }
        }

        public bool UseVariableISI
        {
            get
            { return m_UseVariableISI; }
            set
            { m_UseVariableISI = value; }
        }
        public MipiChannelE TestedChannel
        {
            get
            { return m_TestedChannel; }
            set
            { m_TestedChannel = value; }
        }

        public CalData CalData
        {
            get { return m_CalData; }
        }

        public string CalibrationTablePath
        {
            get
            { return m_CalibrationTablePath; }
            set
            { m_CalibrationTablePath = value; }
        }

        public byte[][] HsData
        {
            get
            { return m_HsData; }
            set
            { m_HsData = value; }
        }

        public byte[][] LpData
        {
            get
            { return m_LpData; }
            set
            { m_LpData = value; }
        }

        public MipiSequence Sequence
        {
            get
            {
                return m_Sequence;
            }
            set
            {
                m_Sequence = value;
            }
        }

        public string LpRawData
        {
            get { return m_LpRawData; }
        }

        public bool ManualLpFraming
        {
            get
            { return m_ManualLpFraming; }
            set
            { m_ManualLpFraming = value; }
        }

        /// <summary>
        /// Setter mirrors the mode into m_Setting.LpMode before storing it locally.
        /// </summary>
        public MipiLpModeE LpMode
        {
            get
            {
                return m_LpMode;
            }
            set
            {
                m_Setting.LpMode = value;
                m_LpMode = value;
            }
        }

        /// <summary>
        /// Setter mirrors into m_Setting.LpBalancing; the value also decides which branch
        /// LpPulseBitWidth takes.
        /// </summary>
        public bool LpBalancing
        {
            get
            {
                return m_LpBalancing;
            }
            set
            {
                m_Setting.LpBalancing = value;
                m_LpBalancing = value;
            }
        }

        /// <summary>
        /// Width is held in seconds; the setter copies it unchanged into m_Setting.LPPulseWidth.
        /// </summary>
        public Double LpPulseWidth
        {
            get
            {
                return m_LpPulseWidth;
            }
            set
            {
                m_Setting.LPPulseWidth = value;
                m_LpPulseWidth = value;
            }
        }

        /// <summary>
        /// Getter returns the pulse width as a count of LP bit periods; with balancing on it
        /// ignores the stored width and returns LpBitMultiplicator.
        /// </summary>
        public int LpPulseBitWidth
        {
            get
            {
                if (m_LpBalancing)
                {
                    return m_InstrumentParameter.LpBitMultiplicator;
                }
                else
                {
                    // The product width × LpFrequency is rounded to three decimals before
                    // Math.Ceiling, so a value such as 2.0000001 counts as 2 rather than 3; for
                    // example, 50 ns at a frequency of 40e6 gives exactly 2.
                    int multiplier = (int)Math.Ceiling(Math.Round(m_LpPulseWidth * m_InstrumentParameter.LpFrequency, 3));
                    // Caps the result one below twice the multiplicator: with LpBitMultiplicator 4
                    // and a product of 9.2, the ceiling 10 is at least 8, so 7 is returned.
                    if (multiplier >= 2 * m_InstrumentParameter.LpBitMultiplicator)
                    {
                        multiplier = 2 * m_InstrumentParameter.LpBitMultiplicator - 1;
                    }
                    else if (multiplier <= 0)
                    {
                        // A zero or negative product still yields one bit period.
                        multiplier = 1;
                    }
                    return multiplier;
                }
            }
            // Setter takes a bit count and converts it back to seconds by dividing by LpFrequency,
            // storing the result in both the field and m_Setting; it does not change LpBalancing,
            // so with balancing on the getter still returns the multiplicator.
            set
            {
                m_Setting.LPPulseWidth = value / m_InstrumentParameter.LpFrequency;
                m_LpPulseWidth = value / m_InstrumentParameter.LpFrequency;
            }
        }

        public string HsDataString
        {
            get { return m_HsDataString; }
            set { m_HsDataString = value; }
        }

        public string LpDataString
        {
            get { return m_LpDataString; }
            set { m_LpDataString = value; }
        }

        public string LpFrequencyStored
        {
            get { return m_LpFrequencyStored; }
            set { m_LpFrequencyStored = value; }
        }

        /// <summary>
        /// Setter keeps m_HsDisturbance and m_Setting.HsDisturbance equal.
        /// </summary>
        public bool HsDisturbance
        {
            get { return m_HsDisturbance; }
            set
            {
                m_HsDisturbance = value;
                m_Setting.HsDisturbance = value;
            }
        }

        /// <summary>
        /// Exposes the instrument parameter record that holds the LP frequency and bit
        /// multiplicator.
        /// </summary>
        public InstrumentParameter ParBertParameter
        {
            get { return m_InstrumentParameter; }
        }

        public int DataOffset
        {
            get
            {
                return m_dataOffset;
            }
            set
            {
                m_dataOffset = value;
            }
        }

        /// <summary>
        /// Offline status depends on the mode: in AWG mode it comes from the first AWG, or is true
        /// when no AWG is present, and otherwise from the HS data system.
        /// </summary>
        public bool Offline
        {
            get
            {
                if (AwgMode)
                {
                    return m_Awgs.Length > 0 ? m_Awgs[0].Offline : true;
                }
                else
                {
                    return m_HsDataSystem.Offline;
                }
            }
        }
        #region SetupSystem

        public event ProgressEventHandler Progress;
        public event EventHandler Aborted;
        /// <summary>
        /// Volatile so a flag set on one thread is seen by a loop reading it on another without
        /// stale caching.
        /// </summary>
        private volatile bool m_Abort;
        private double m_Progress;
        /// <summary>
        /// Progress bookkeeping: m_MaxProgress is the upper bound (1.0 by default), and
        /// m_DeltaProgress holds a step size.
        /// </summary>
        private double m_MaxProgress;
        private double m_DeltaProgress;
        #endregion

        #region Protected members
        #region Member
        /// <summary>
        /// Calibration tables grouped by the dimension of their lookup (0dim, 1dim, 2dim), each
        /// held as an array.
        /// </summary>
        protected VFCalTable1dim[] m_DiffAmplCalibrationHsOutput,
                                 m_LowLevelCalibrationHsOutput;
        protected VFCalTable2dim[] m_HighLevelCalibrationLpOutput,
                                 m_LowLevelCalibrationLpOutput;
        protected VFCalTable1dim[] m_VicmCalibrationLpOutput;
        protected VFCalTable1dim[] m_JitterCalibration,
                                 m_IsiTraceCalibration,
                                 m_SJCalibrationSingleLane,
                                 m_SJCalibrationAllLanes,
                                 m_VariableISICalibration,
                                 m_VariableISISkewCalibration,
                                 m_VariableISIFreqSweepCalibration;
        protected VFCalTable1dim[] m_LpInterferenceCalibrationLow,
                                 m_LpInterferenceCalibrationHigh;
        protected VFCalTable1dim[] m_OutAmplifierCalibration;

        protected VFCalTable0dim[] m_IntraModuleSkew;
        protected VFCalTable0dim[] m_InterModuleSkew;
        protected VFCalTable0dim[] m_IsiTraceSkew;
        protected VFCalTable0dim[] m_SystemSkews;
        protected VFCalTable2dim[] m_InterferenceCalibration;
        protected VFCalTable1dim[] m_InterferenceCalibrationSE;
        protected VFCalTable2dim[] m_eSpikeCalibration;
        protected VFCalTable0dim[] m_InterferenceSkew,
                                    m_HfSwitchTiming;
        protected VFCalTable1dim[] m_EyeOpeningJitter,
                                 m_EyeOpeningVoltage;

        /// <summary>
        /// Backing fields for LpMode, LpBalancing and LpPulseWidth, whose setters also write into
        /// m_Setting.
        /// </summary>
        protected MipiLpModeE m_LpMode;
        protected bool m_LpBalancing;
        protected double m_LpPulseWidth;
        protected string m_InterferenceChannel;
        protected IVFStimulus m_InterferenceGenerator;

        protected string m_CalibrationTablePath;
        private CalData m_CalData;
        protected int m_Channels;
        protected bool m_SpikeEscape;
        protected int m_SpikeCount;
        protected int m_SpikeWidth;
        protected double m_SpikeThresholdDifference;
        protected double m_SpikeEnergy;
        protected double m_SpikeCalParameter;
        protected int m_IntroStates;
        protected string m_EventDefinition;

        protected FrameGeneratorSetting m_Setting;
        protected string m_ZeroData, m_TrailData;

        // disturbance
        protected string m_DisturbanceChannel;
        protected bool m_HsDisturbance;
        protected string m_InitDisturbance;
        protected string m_ExitDisturbance;
        protected int m_PreBlockPatternLength;

        protected bool m_ManualLpFraming;

        protected bool m_DelayJitterSourceIsArb;
        protected IVFArb m_Arb;
        protected bool m_UseVariableISI;
        protected VFMiritroVariableIsi m_VariableISI;
        protected string m_IsiSkewChannel;
        protected double m_IsiSkew;

        protected double m_HsAttenuation;
        protected int m_ClockMissPosition;

        /// <summary>
        /// Public LP state strings with field initializers that the constructor assigns again with
        /// the same values.
        /// </summary>
        public string
            LP11 = "0000",
            LP10 = "1000",
            LP01 = "0010",
            LP00 = "1010",
            LPVM = "0101";


        protected bool m_SingleLaneConfiguration;
        /// <summary>
        /// These initializers run before the constructor body, which then sets the same values
        /// again.
        /// </summary>
        protected MipiChannelE m_TestedChannel = MipiChannelE.All;
        protected bool m_TestAllLaneSimultaneously;
        protected bool m_SwitchAvailable;
        /// <summary>
        /// Delays in seconds: 43 ns, 85 ns, 44 ns and 95 ns, the same figures the constructor
        /// assigns again.
        /// </summary>
        protected double m_ClockSwitchDelayLpHs = 43e-9;
        protected double m_ClockSwitchDelayHsLp = 85e-9;
        protected double m_DataSwitchDelayLpHs = 44e-9;
        protected double m_DataSwitchDelayHsLp = 95e-9;
        private double m_SwitchAttenuation = 1.04;
        private double m_SwitchDiffAttenuation = .872;
        protected SequenceStartBlockE m_TriggeredSequenceStart = SequenceStartBlockE.SerialStart;
        private string m_LpFrequencyStored;

        private bool m_LastBitIsOne;
        protected int m_dataOffset;
        /// <summary>
        /// The constructor replaces this instance with another new MipiBusLayout, so the object
        /// created here is not the one that remains.
        /// </summary>
        private MipiBusLayout m_MipiBusLayout = new MipiBusLayout();
        /// <summary>
        /// Default of 64000 sampling points.
        /// </summary>
        private int m_SamplingPoints = 64000;
        /// <summary>
        /// Default cable skew of 2 ns.
        /// </summary>
        protected double m_DefaultCableSkew = 2e-9;
        /// <summary>
        /// Stored as an integer count or flag rather than a bool, starting at 0.
        /// </summary>
        protected Int32 m_SetupSystemSuccessful = 0;
        protected bool m_ErrorOccured = false;

        protected bool m_SuppressReloadOfSequence = false;

        protected bool m_DeembedM8195Achannels = false;
        private StepResponseFilter m_M8195AdeembeddingFilter;
        /// <summary>
        /// Same eight masks as assigned in the constructor; that later assignment replaces this
        /// array with a new one holding identical values.
        /// </summary>
        protected int[] m_Ecc = new int[8] { 0, 0, 64751 /* D[15:0] Hamming1 */, 15729631 /* Hamming2 */, 9364408/* Hamming3*/, 7182964 /*Hamming4*/, 5985778/* Hamming5 */, 12004593 /* parity*/ };
        #endregion
        #endregion
    }
}
