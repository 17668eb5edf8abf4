/*
 * Defines enums and plain structs that describe MIPI signal settings: low-power modes and codings,
 * channels, calibration and data kinds, jitter and interference targets, loop bounds and the
 * instrument connection setup. None carries behaviour, and the connection struct is marked
 * serializable, with its later fields optional.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public enum MipiLpModeE
    {
        LpMode = 0,
        ULpMode = 1,

    }

    public enum MipiLpCodingE
    {
        /// <summary>
        /// Lp00 to Lp11 take the value of their two digits read as binary; for example, Lp10 gives
        /// 2. LpVm, at 4, falls outside that pattern.
        /// </summary>
        Lp00 = 0,
        Lp01 = 1,
        Lp10 = 2,
        Lp11 = 3,
        LpVm = 4
    }

    public enum MipiLpBalancingE
    {
        Balanced = 0,
        MinOnes = 1,
        MaxOnes = 2
    }

    /// <summary>
    /// Values are explicit and leave gaps. Data0 to Data9 run from 1 to 10, and Data, Clock0 to
    /// Clock2, DataB0 to DataB2 and All sit at 50 and above. Casting an integer such as 11
    /// therefore yields an unnamed value.
    /// </summary>
    public enum MipiChannelE
    {
        Clock = 0,
        Data0 = 1,
        Data1 = 2,
        Data2 = 3,
        Data3 = 4,
        Data4 = 5,
        Data5 = 6,
        Data6 = 7,
        Data7 = 8,
        Data8 = 9,
        Data9 = 10,
        Data = 50,
        Clock0 = 55,
        Clock1 = 56,
        Clock2 = 57,
        DataB0 = 60,
        DataB1 = 70,
        DataB2 = 80,
        All = 100
    }

    public enum MipiCalibrationTypeE
    {
        /// <summary>
        /// Values are implicit and counted from 0 in declaration order, so inserting a member
        /// shifts the number of every later one.
        /// </summary>
        DiffAmplHs,
        LowLevelHs,
        HighLevelLp,
        LowLevelLp,
        VicmLp,
        OutputAmplifier,
        IntrAPairSkew,
        IntErPairSkew,
        SystemsSkew,
        Jitter,
        IsiTrace,
        SJSingle,
        SJAll,
        VariableIsi,
        VariableIsiSkew,
        VariableIsiFreqSweep,
        IsiTraceSkew,
        Interference,
        InterferenceSkew,
        ESpike,
        LowLevelLpInterference,
        HighLevelLpInterference,
        InterferenceSE,
        EyeOpeningJitter,
        EyeOpeningVoltage
    }

    public enum MipiDataTypeE
    {
        /// <summary>
        /// Numbering is implicit here as well, so each member's position fixes its value.
        /// </summary>
        HsData,
        HsFile,
        LpFile,
        LpData,
        LpTime,
        LpStates,
        UlpEntry,
        UlpExit,
        LpRemainingStates,
        LpHsRemainingStates,
        HsBlankingPacket,
        InitialSkewCal,
        PeriodicSkewCal,
        PRBS
    }

    public enum JitterE
    {
        Random = 0,
        Periodic = 1,
    }

    public enum MipiInterferenceE
    {
        LP = 0,
        HS = 1,
        Both = 2
    }

    public struct MipiLoop
    {
        public int Start;
        public int End;
        public int Counter;
    }

    [Serializable]
    public struct MipiSystemConnectionInfo
    {       
        /// <summary>
        /// Assigning the struct copies its fields, but a copy still shares the same AwgHiSlip
        /// array.
        /// </summary>
        public MipiParBERTConfigE ParBERTConfig;
        public bool DataSameAsClock;
        public bool ClockSignalGeneratorAvailable;
        public bool DataSignalGeneratorAvailable;
        public bool ArbAvailable;
        public bool UseVariableISI;
        public bool DsoAvailable;
        public int Channels;
        public string ClockBertSystem;
        public string HsDataBertSystem;
        public string LpDataBertSystem;
        public string ParBertHost;
        public string ClockSignalGenerator;
        public string DataSignalGenerator;
        public string ArbGenerator;
        public string VariableISI;
        public string CalibrationFolder;
        /// <summary>
        /// From here on, fields carry OptionalField. Deserializing data that lacks them leaves them
        /// at their defaults (0.0, false or null) rather than failing.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public double HsAttenuation;
        [System.Runtime.Serialization.OptionalField]
        public bool HfSwitchAvailable;
        [System.Runtime.Serialization.OptionalField]
        public bool MultiBus;
        [System.Runtime.Serialization.OptionalField]
        public string BusLayout;
        [System.Runtime.Serialization.OptionalField]
        public bool AwgMode;
        [System.Runtime.Serialization.OptionalField]
        public string[] AwgHiSlip;
        [System.Runtime.Serialization.OptionalField]
        public string AwgIpAddress;
        [System.Runtime.Serialization.OptionalField]
        public string Dso;
        [System.Runtime.Serialization.OptionalField]
        public bool KeepClockSepatarted;
    }
}
