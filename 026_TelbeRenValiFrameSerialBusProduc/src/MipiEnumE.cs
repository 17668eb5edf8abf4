using System;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// All option enums here give explicit values starting at 0. An uninitialised field therefore
    /// takes the member listed first. Reassigning numbers changes the meaning of any stored
    /// integer.
    /// </summary>
    public enum ClockTypeE
    {
        Frames = 0,
        Continuous = 1,
    }

    public enum ConnectionTypeE
    {
        Single_Ended = 0,
        Differential = 1,
    }

    public enum ExportWaveformDataE
    {
        None = 0,
        Wfm_and_Bin = 1,
        Bin_Only = 2,
        Wfm_Only = 3,
    }

    public enum HistogramResultE
    {
        Mode = 0,
        Mean = 1
    }

    /// <summary>
    /// Here Enable is 0, so a default-valued field reads as Enable. TriggerCheckE and
    /// LpEscapeUserPromptE use the opposite order, where 0 means Disable. Code that treats 0 as off
    /// or on must check each enum separately.
    /// </summary>
    public enum HsDataRateCheckE
    {
        Enable = 0,
        Disable = 1,
    }

    /// <summary>
    /// Yes is 0, so default(HsFullDynamicRangeE) is Yes.
    /// </summary>
    public enum HsFullDynamicRangeE
    {
        Yes = 0,
        No = 1,
    }

    public enum JitterCalculationMethod
    {
        EZJIT = 0, Histogram = 1
    }

    /// <summary>
    /// Disable is 0 here, unlike HsDataRateCheckE, PatternCheckE and SaveUlpsWfmE.
    /// </summary>
    public enum LpEscapeUserPromptE
    {
        Disable = 0,
        Enable = 1
    }

    public enum MipiSkewModeE
    {
        Static = 0,
        DataJitter = 1,
        ClockJitter = 2
    }

    public enum MipiTestModeE
    {
        HS = 0,
        LP = 1,
        ULP = 2,
        Behavioral = 3,
    }

    public enum PatternCheckE
    {
        Enable = 0,
        Disable = 1,
    }

    public enum SaveUlpsWfmE
    {
        Enable = 0,
        Disable = 1,
    }

    /// <summary>
    /// The leading underscore is required because an identifier cannot start with a digit. The 0
    /// and 1 values are positions, not the sample rate itself.
    /// </summary>
    public enum ScopeSampleRateE
    {
        _10GSapersecond = 0,
        _20GSapersecond = 1
    }

    public enum SetupProcedureE
    {
        Full = 0,
        Repeated = 1,
        StartStop = 2,
    }

    public enum SignalScalingModeE
    {
        Auto = 0,
        Manual = 1,
    }

    public enum SwitchMatrixProbingMethodE
    {
        SMA = 0,
        Diff_Probe = 1,
    }

    /// <summary>
    /// _0 is the zero member and therefore the default value of TSkewHistogramE.
    /// </summary>
    public enum TSkewHistogramE
    {
        _0 = 0,
        _20mV = 1,
        _70mV = 2
    }

    /// <summary>
    /// Disable is 0 here as well, so the default value turns the trigger check off.
    /// </summary>
    public enum TriggerCheckE
    {
        Disable = 0,
        Enable = 1,
    }

    public enum TriggerMethodE
    {
        Pattern_or_Sate_with_Infiniiscan = 0,
        Window = 1,
    }

    public enum VFMipiBerReaderE
    {
        PPI_LogicAnalyzer = 0,
        Offline_BER_Reader = 1,
        Custom_BER_Reader = 2,
    }

    /// <summary>
    /// Channel values are zero-based, so Channel_1 is 0. Any code that needs the one-based channel
    /// number must add 1.
    /// </summary>
    public enum VFScopeChannelE
    {
        Channel_1 = 0,
        Channel_2 = 1,
        Channel_3 = 2,
        Channel_4 = 3
    }

    /// <summary>
    /// Enum on Mipi test numbers
    /// </summary>
    public enum MipiTestInfoE
    {
        /// <summary> For Clock High-speed Data Transmission</summary>
        _137_HS_Data_TX_Static_Common_Mode_Voltage_Vcmtx = 811,

        /// <summary>For Clock High-speed Data Transmission</summary>
        _138_HS_Data_TX_Vcmtx_Mismatch = 812,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _134_HS_Data_TX_Differential_Voltage_VOD = 813,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _135_HS_Data_TX_Differential_Voltage_Mismatch = 814,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _134_HS_Data_TX_Differential_Voltage_VOD0_Pulse = 8131,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _134_HS_Data_TX_Differential_Voltage_VOD1_Pulse = 8132,

        /// <summary>For Clock High-speed Data Transmission</summary>
        _135_HS_Data_TX_Differential_Voltage_Mismatch_Pulse = 8141,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS = 815,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse = 8151,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _1310_HS_Data_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF = 818,

        /// <summary> For Clock High-speed Data Transmission</summary>
        _139_HS_Data_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF = 819,

        /// <summary>For Clock High-speed Data Transmission</summary>
        _1311_HS_Data_TX_20_80_Rise_Time_tR = 81101,

        /// <summary>For Clock High-speed Data Transmission</summary>
        _1312_HS_Data_TX_20_80_Fall_Time_tF = 81111,

        /// <summary> High-speed Clock Transmission</summary>
        _147_HS_Clock_TX_Static_Common_Mode_Voltage_Vcmtx = 1811,

        /// <summary> High-speed Clock Transmission</summary>
        _148_HS_Clock_TX_Vcmtx_Mismatch = 1812,

        /// <summary> High-speed Clock Transmission</summary>
        _144_HS_Clock_TX_Differential_Voltage_VOD = 1813,

        /// <summary> High-speed Clock Transmission</summary>
        _145_HS_Clock_TX_Differential_Voltage_Mismatch = 1814,

        /// <summary> High-speed Clock Transmission</summary>
        _144_HS_Clock_TX_Differential_Voltage_VOD0_Pulse = 18131,

        /// <summary> High-speed Clock Transmission</summary>
        _144_HS_Clock_TX_Differential_Voltage_VOD1_Pulse = 18132,

        /// <summary> High-speed Clock Transmission</summary>
        _145_HS_Clock_TX_Differential_Voltage_Mismatch_Pulse = 18141,

        /// <summary> High-speed Clock Transmission</summary>
        _146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS = 1815,

        /// <summary> High-speed Clock Transmission</summary>
        _146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse = 18151,

        /// <summary> High-speed Clock Transmission</summary>
        _1410_HS_Clock_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF = 1818,

        /// <summary> High-speed Clock Transmission</summary>
        _149_HS_Clock_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF = 1819,

        /// <summary>High-speed Clock Transmission</summary>
        _1411_HS_Clock_TX_20_80_Rise_Time_tR = 181101,

        /// <summary>High-speed Clock Transmission</summary>
        _1412_HS_Clock_TX_20_80_Fall_Time_tF = 181111,

        #region LP Clock or Data

        /// <summary> Data Low Power TX.</summary>
        _111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH = 821,

        /// <summary> Data Low Power TX.</summary>
        _112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL = 822,

        /// <summary>
        /// These escape-mode members carry no summary. Their values add a trailing digit to the
        /// base test they vary: 821 becomes 8211, 822 becomes 8221 and 824 becomes 8241. The same
        /// rule gives 813 to 8131 and 8132 for the VOD pulse tests above.
        /// </summary>
        _111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE = 8211,
        _112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE = 8221,
        _113_LP_TX_15_85_Rise_Time_TRLP_ESCAPEMODE = 8241,
        /// <summary> Data Low Power TX.</summary>
        _113_LP_TX_15_85_Rise_Time_TRLP = 824,
        /// <summary> Data Low Power TX.</summary>
        _114_LP_TX_15_85_Fall_Time_TFLP = 825,
        _114_LP_TX_15_85_Fall_Time_TFLP_ESCAPEMODE = 8251,
        /// <summary> Data Low Power TX.</summary>
        _116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX = 827,
        /// <summary> Data Low Power TX.</summary>
        _117_LP_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX = 828,
        /// <summary>
        /// The Max entry keeps the base number 829, while Min and Margin append 1 and 2. The
        /// clock-lane set does the same with 1829, 18291 and 18292.
        /// </summary>
        _115_LP_TX_Slew_Rate_Vs_CLoad_Max = 829,
        _115_LP_TX_Slew_Rate_Vs_CLoad_Min = 8291,
        _115_LP_TX_Slew_Rate_Vs_CLoad_Margin = 8292,

        /// <summary> Clock Low Power TX.</summary>
        _121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH = 1821,
        _122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL = 1822,
        _121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE = 18211,
        _122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE = 18221,
        _123_LP_Clock_TX_15_85_Rise_Time_TRLP = 1824,
        _123_LP_Clock_TX_15_85_Rise_Time_TRLP_ESCAPEMODE = 18241,
        _124_LP_Clock_TX_15_85_Fall_Time_TFLP_ESCAPEMODE = 18251,
        _124_LP_Clock_TX_15_85_Fall_Time_TFLP = 1825,
        _116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX = 1827,
        _117_LP_Clock_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX = 1828,
        _125_LP_Clock_TX_Slew_Rate_Vs_CLoad_Max = 1829,
        _125_LP_CLK_Slew_Rate_Vs_CLoad_Min = 18291,
        _125_LP_CLK_Slew_Rate_Vs_CLoad_Margin = 18292,

        #endregion

        /// <summary>
        /// Members of this enum are ordered freely because every value is explicit. Reordering
        /// lines changes nothing, but editing a number changes which test any stored or compared
        /// value refers to. C# does not reject duplicate values. Two members sharing a number would
        /// become aliases, and Enum.ToString or Enum.GetName could then return either name.
        /// </summary>
        _1417_HS_Clock_Instantaneous_UIinst_Max = 911,
        _1417_HS_Clock_Instantaneous_UIinst_Min = 914,
        _1418_Clock_Lane_HS_Clock_Delta_UI_UI_variation = 1911,
        _153_HS_Clock_Rising_Edge_Alignment_to_First_Payload_Bit = 912,
        _154_Data_to_Clock_Skew_TSKEW_TX = 913,
        HS_Data_Eye_Height_Informative = 915,
        HS_Data_Eye_Width_Informative = 916,
        _131_HS_Entry_DATA_TLPX = 511,
        _132_HS_Entry_DATA_TX_THS_PREPARE = 557,
        _133_HS_Entry_DATA_TX_THS_PREPARE_THS_ZERO = 558,
        _1313_HS_Exit_DATA_TX_THS_TRAIL = 546,
        _1314_HS_Exit_DATA_TX_TREOT = 549,
        _1315_HS_Exit_DATA_TX_TEOT = 547,
        _1316_HS_Exit_DATA_TX_THS_EXIT = 548,
        _141_HS_Entry_CLK_TX_TLPX = 5510,
        _142_HS_Entry_CLK_TX_TCLK_PREPARE = 552,
        _1416_HS_Exit_CLK_TX_THS_EXIT = 556,
        _143_HS_Entry_CLK_TX_TCLK_PREPARE_TCLK_ZERO = 554,
        _151_HS_Entry_CLK_TX_TCLK_PRE = 551,
        _152_HS_Exit_CLK_TX_TCLK_POST = 555,
        _1413_HS_Exit_CLK_TX_TCLK_TRAIL = 543,
        _1415_HS_Exit_CLK_TX_TEOT = 544,
        _1414_HS_Exit_CLK_TX_TREOT = 559,

        #region ULPS Clock or Data

        /// <summary> Clock Low Power TX.</summary>
        _121_ULPS_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ULPSMODE = 28211,

        /// <summary> Clock Low Power TX.</summary>
        _122_ULPS_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ULPSMODE = 28221,

        /// <summary> Clock Low Power TX.</summary>
        _123_ULPS_Clock_TX_15_85_Rise_Time_TRLP_ULPSMODE = 28241,

        /// <summary> Clock Low Power TX.</summary>
        _124_ULPS_Clock_TX_15_85_Fall_Time_TFLP_ULPSMODE = 28251,

        /// <summary> Clock Low Power TX.</summary>
        _125_ULPS_Clock_TX_Slew_Rate_Vs_CLoad_Max_ULPSMODE = 2829,

        /// <summary> Clock Low Power TX.</summary>
        _125_ULPS_CLK_Slew_Rate_Vs_CLoad_Min_ULPSMODE = 28291,

        /// <summary> Clock Low Power TX.</summary>
        _125_ULPS_CLK_Slew_Rate_Vs_CLoad_Margin_ULPSMODE = 28292,

        #endregion

        /// <summary>
        /// The Initial and Last variants extend 827 and 1827 with a trailing 1 or 2 (8271, 8272,
        /// 18271, 18272). This is the same suffix scheme used by the Min and Margin slew-rate
        /// entries, so these values must not be reused for other variants.
        /// </summary>
        _116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial = 8271,
        _116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last = 8272,
        _116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial = 18271,
        _116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last = 18272,
    }
}
