/*
 * Builds a fixed, process-wide lookup from integer test ids to VFTestInfo records for the MIPI
 * tests, and returns those records by id. The static constructor fills one private dictionary
 * once, before either GetTestInfo overload can run, and nothing in the class writes to it
 * afterwards. Each entry is keyed by a MipiTestInfoE value cast to int, and that same int is
 * passed into the VFTestInfo it maps to, along with a label string and a description string. Both
 * lookup methods index that shared dictionary directly, so an id with no entry ends in an
 * exception rather than a default record.
 */
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using System.Collections.Generic;
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Holds no instance state. Every member is static, so callers use the class name directly, and
    /// an instance would give access to nothing extra.
    /// </summary>
    public class MipiTestInfos
    {
        /// <summary>
        /// Shared by every caller for the life of the process. readonly fixes only the reference,
        /// so the contents come entirely from the Add calls in the static constructor. Every key is
        /// the int form of a MipiTestInfoE value, which lets the enum and int overloads reach the
        /// same entries.
        /// </summary>
        private static readonly Dictionary<int, VFTestInfo> m_TestInfos;

        /// <summary>
        /// Runs once, the first time the class is touched, and the runtime makes other threads wait
        /// until it finishes. Each Add throws ArgumentException if its key is already present. If
        /// two enum members used here had equal numeric values, this constructor would fail, and
        /// every later use of the class would then throw TypeInitializationException, not only the
        /// lookup of the duplicate.
        /// </summary>
        static MipiTestInfos()
        {
            // Starts empty and grows as the Add calls below fill it. The order of those calls
            // matters only for which duplicate Add throws first. It never affects lookups, because
            // retrieval is by key.
            m_TestInfos = new Dictionary<int, VFTestInfo>();
            //  HS Data Lane
            m_TestInfos.Add((int)MipiTestInfoE._137_HS_Data_TX_Static_Common_Mode_Voltage_Vcmtx, new VFTestInfo("1.3.7 HS Data TX Static Common Mode Voltage(Vcmtx)", (int)MipiTestInfoE._137_HS_Data_TX_Static_Common_Mode_Voltage_Vcmtx, "HS transmit static common-mode voltage."));
            // The label begins with a numbering prefix such as 1.3.8, followed by the test name.
            // The prefix is plain text: it is not parsed, and nothing checks it against the enum
            // member used as the key.
            m_TestInfos.Add((int)MipiTestInfoE._138_HS_Data_TX_Vcmtx_Mismatch, new VFTestInfo("1.3.8 HS Data TX Vcmtx Mismatch", (int)MipiTestInfoE._138_HS_Data_TX_Vcmtx_Mismatch, "VCMTX mismatch when output is Differential-1 or Differential-0."));
            // Entries are not in the numeric order of their prefixes; here 1.3.7 and 1.3.8 come
            // before 1.3.4. Since the dictionary is read only by key, reordering these lines
            // changes nothing for callers.
            m_TestInfos.Add((int)MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD, new VFTestInfo("1.3.4 HS Data TX Differential Voltage(VOD)", (int)MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD, "HS transmit differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._135_HS_Data_TX_Differential_Voltage_Mismatch, new VFTestInfo("1.3.5 HS Data TX Differential Voltage Mismatch", (int)MipiTestInfoE._135_HS_Data_TX_Differential_Voltage_Mismatch, "VOD mismatch when output is Differential-1 or Differential-0."));
            // VOD0 Pulse and VOD1 Pulse get their own keys and labels, but reuse the plain VOD
            // description word for word. The description alone therefore cannot tell these three
            // records apart; use the id or the label.
            m_TestInfos.Add((int)MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD0_Pulse, new VFTestInfo("1.3.4 HS Data TX Differential Voltage(VOD0 Pulse)", (int)MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD0_Pulse, "HS transmit differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD1_Pulse, new VFTestInfo("1.3.4 HS Data TX Differential Voltage(VOD1 Pulse)", (int)MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD1_Pulse, "HS transmit differential voltage."));
            // The Pulse variant of the mismatch test follows the same pattern as the VOD pulses.
            // It has a distinct key and label, and its description is identical to the non-pulse
            // mismatch entry.
            m_TestInfos.Add((int)MipiTestInfoE._135_HS_Data_TX_Differential_Voltage_Mismatch_Pulse, new VFTestInfo("1.3.5 HS Data TX Differential Voltage Mismatch (Pulse)", (int)MipiTestInfoE._135_HS_Data_TX_Differential_Voltage_Mismatch_Pulse, "VOD mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE._136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS, new VFTestInfo("1.3.6 HS Data TX Single Ended Output High Voltage(VOHHS)", (int)MipiTestInfoE._136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse, new VFTestInfo("1.3.6 HS Data TX Single Ended Output High Voltage(VOHHS Pulse)", (int)MipiTestInfoE._136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse, "HS Single Ended output high voltage."));
            // The 1.3.10 entry is added before 1.3.9. As with the other entries, this order has no
            // effect on retrieval.
            m_TestInfos.Add((int)MipiTestInfoE._1310_HS_Data_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF, new VFTestInfo("1.3.10 HS Data TX Common-Level Variations Above 450MHz (VCMTX(HF))", (int)MipiTestInfoE._1310_HS_Data_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF, "Common-level variations above 450MHz."));
            m_TestInfos.Add((int)MipiTestInfoE._139_HS_Data_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF, new VFTestInfo("1.3.9 HS Data TX Common-Level Variations Between 50-450MHz (VCMTX(LF))", (int)MipiTestInfoE._139_HS_Data_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF, "Common-level variation between 50-450MHz."));
            // The limit wording in this description (0.3*UI or 0.35*UI depending on data rate) is
            // stored purely as text. Nothing in this class computes a value from it, so editing
            // the string changes only the text a caller reads back.
            m_TestInfos.Add((int)MipiTestInfoE._1311_HS_Data_TX_20_80_Rise_Time_tR, new VFTestInfo("1.3.11 HS Data TX 20%-80% Rise Time (tR)", (int)MipiTestInfoE._1311_HS_Data_TX_20_80_Rise_Time_tR, "20%-80% rise time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));
            m_TestInfos.Add((int)MipiTestInfoE._1312_HS_Data_TX_20_80_Fall_Time_tF, new VFTestInfo("1.3.12 HS Data TX 20%-80% Fall Time (tF)", (int)MipiTestInfoE._1312_HS_Data_TX_20_80_Fall_Time_tF, "20%-80% fall time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));

            // HS Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE._147_HS_Clock_TX_Static_Common_Mode_Voltage_Vcmtx, new VFTestInfo("1.4.7 HS Clock TX Static Common Mode Voltage(Vcmtx)", (int)MipiTestInfoE._147_HS_Clock_TX_Static_Common_Mode_Voltage_Vcmtx, "HS transmit static common-mode voltage for Clock."));
            // This description is the same text as the data-lane Vcmtx mismatch entry and does not
            // mention the clock. Only the label and the key tell the lanes apart.
            m_TestInfos.Add((int)MipiTestInfoE._148_HS_Clock_TX_Vcmtx_Mismatch, new VFTestInfo("1.4.8 HS Clock TX Vcmtx Mismatch", (int)MipiTestInfoE._148_HS_Clock_TX_Vcmtx_Mismatch, "VCMTX mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD, new VFTestInfo("1.4.4 HS Clock TX Differential Voltage(VOD)", (int)MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD, "HS clock transmitter differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._145_HS_Clock_TX_Differential_Voltage_Mismatch, new VFTestInfo("1.4.5 HS Clock TX Differential Voltage Mismatch", (int)MipiTestInfoE._145_HS_Clock_TX_Differential_Voltage_Mismatch, "VOD mismatch when output is Differential-1 or Differential-0."));
            // The VOD0 and VOD1 pulse entries for the clock lane share the 1.4.4 prefix and the
            // plain clock VOD description. They are distinct records only through their enum
            // members.
            m_TestInfos.Add((int)MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD0_Pulse, new VFTestInfo("1.4.4 HS Clock TX Differential Voltage(VOD0 Pulse)", (int)MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD0_Pulse, "HS clock transmitter differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD1_Pulse, new VFTestInfo("1.4.4 HS Clock TX Differential Voltage(VOD1 Pulse)", (int)MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD1_Pulse, "HS clock transmitter differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._145_HS_Clock_TX_Differential_Voltage_Mismatch_Pulse, new VFTestInfo("1.4.5 HS Clock TX Differential Voltage Mismatch (Pulse)", (int)MipiTestInfoE._145_HS_Clock_TX_Differential_Voltage_Mismatch_Pulse, "VOD mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE._146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS, new VFTestInfo("1.4.6 HS Clock TX Single Ended Output High Voltage(VOHHS)", (int)MipiTestInfoE._146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse, new VFTestInfo("1.4.6 HS Clock TX Single Ended Output High Voltage(VOHHS Pulse)", (int)MipiTestInfoE._146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE._1410_HS_Clock_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF, new VFTestInfo("1.4.10 HS Clock TX Common-Level Variations Above 450MHz (VCMTX(HF))", (int)MipiTestInfoE._1410_HS_Clock_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF, "Common-level variations above 450MHz."));
            m_TestInfos.Add((int)MipiTestInfoE._149_HS_Clock_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF, new VFTestInfo("1.4.9 HS Clock TX Common-Level Variations Between 50-450MHz (VCMTX(LF))", (int)MipiTestInfoE._149_HS_Clock_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF, "Common-level variation between 50-450MHz."));
            m_TestInfos.Add((int)MipiTestInfoE._1411_HS_Clock_TX_20_80_Rise_Time_tR, new VFTestInfo("1.4.11 HS Clock TX 20%-80% Rise Time (tR)", (int)MipiTestInfoE._1411_HS_Clock_TX_20_80_Rise_Time_tR, "20%-80% rise time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));
            m_TestInfos.Add((int)MipiTestInfoE._1412_HS_Clock_TX_20_80_Fall_Time_tF, new VFTestInfo("1.4.12 HS Clock TX 20%-80% Fall Time (tF)", (int)MipiTestInfoE._1412_HS_Clock_TX_20_80_Fall_Time_tF, "20%-80% fall time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));

            // LP Data Lane
            m_TestInfos.Add((int)MipiTestInfoE._111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH, new VFTestInfo("1.1.1 LP TX Thevenin Output High Voltage Level (VOH)", (int)MipiTestInfoE._111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH, "Thevenin output high level."));
            m_TestInfos.Add((int)MipiTestInfoE._112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL, new VFTestInfo("1.1.2 LP TX Thevenin Output Low Voltage Level (VOL)", (int)MipiTestInfoE._112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL, "Thevenin output low level."));
            // The ESCAPEMODE variants differ from their plain counterparts in three places: the
            // key, the label suffix and the description wording.
            m_TestInfos.Add((int)MipiTestInfoE._111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE, new VFTestInfo("1.1.1 LP TX Thevenin Output High Voltage Level (VOH) ESCAPEMODE", (int)MipiTestInfoE._111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE, "Thevenin output high level using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE, new VFTestInfo("1.1.2 LP TX Thevenin Output Low Voltage Level (VOL) ESCAPEMODE", (int)MipiTestInfoE._112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE, "Thevenin output low level using Escape Mode."));
            // Here the escape-mode rise-time entry comes before its plain counterpart, while the
            // fall-time pair below is in the opposite order. Either order yields the same map.
            m_TestInfos.Add((int)MipiTestInfoE._113_LP_TX_15_85_Rise_Time_TRLP_ESCAPEMODE, new VFTestInfo("1.1.3 LP TX 15%-85% Rise Time (TRLP) ESCAPEMODE", (int)MipiTestInfoE._113_LP_TX_15_85_Rise_Time_TRLP_ESCAPEMODE, "15%-85% rise time of LP signal. (Escape Mode)"));
            m_TestInfos.Add((int)MipiTestInfoE._113_LP_TX_15_85_Rise_Time_TRLP, new VFTestInfo("1.1.3 LP TX 15%-85% Rise Time (TRLP)", (int)MipiTestInfoE._113_LP_TX_15_85_Rise_Time_TRLP, "15%-85% rise time of LP signal."));
            m_TestInfos.Add((int)MipiTestInfoE._114_LP_TX_15_85_Fall_Time_TFLP, new VFTestInfo("1.1.4 LP TX 15%-85% Fall Time (TFLP)", (int)MipiTestInfoE._114_LP_TX_15_85_Fall_Time_TFLP, "15%-85% fall time of LP signal."));
            m_TestInfos.Add((int)MipiTestInfoE._114_LP_TX_15_85_Fall_Time_TFLP_ESCAPEMODE, new VFTestInfo("1.1.4 LP TX 15%-85% Fall Time (TFLP) ESCAPEMODE", (int)MipiTestInfoE._114_LP_TX_15_85_Fall_Time_TFLP_ESCAPEMODE, "15%-85% fall time of LP signal in Escape Mode."));
            // This description limits the pulse-width test to pulses other than the first and the
            // last. Separate Initial and Last entries for those two pulses are added at the end of
            // the constructor under their own keys.
            m_TestInfos.Add((int)MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX, new VFTestInfo("1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX)", (int)MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX, "Pulse width measurement for all pulses of the LP exclusive-OR clock excluding the first pulse and last pulse."));
            m_TestInfos.Add((int)MipiTestInfoE._117_LP_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX, new VFTestInfo("1.1.7 LP TX Period of LP TX Exclusive-OR Clock (TLP-PER-TX)", (int)MipiTestInfoE._117_LP_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX, "Period of the LP exclusive-OR clock."));
            // The Max, Min and Margin slew-rate entries share one description, which includes a
            // reminder to set Cload before running. This class only stores that reminder as text
            // and checks no Cload value.
            m_TestInfos.Add((int)MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Max, new VFTestInfo("1.1.5 LP TX Slew Rate Vs. CLoad (Max)", (int)MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Max, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Min, new VFTestInfo("1.1.5 LP TX Slew Rate Vs. CLoad (Min)", (int)MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Min, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Margin, new VFTestInfo("1.1.5 LP TX Slew Rate Vs. CLoad (Margin)", (int)MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Margin, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));

            // LP Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE._121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH, new VFTestInfo("1.2.1 LP Clock TX Thevenin Output High Voltage Level (VOH)", (int)MipiTestInfoE._121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH, "Thevenin output high level for Clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE._122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL, new VFTestInfo("1.2.2 LP Clock TX Thevenin Output Low Voltage Level (VOL)", (int)MipiTestInfoE._122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL, "Thevenin output low level for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE._121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE, new VFTestInfo("1.2.1 LP Clock TX Thevenin Output High Voltage Level (VOH) ESCAPEMODE", (int)MipiTestInfoE._121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE, "Thevenin output high level for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE, new VFTestInfo("1.2.2 LP Clock TX Thevenin Output Low Voltage Level (VOL) ESCAPEMODE", (int)MipiTestInfoE._122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE, "Thevenin output low level for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._123_LP_Clock_TX_15_85_Rise_Time_TRLP, new VFTestInfo("1.2.3 LP Clock TX 15%-85% Rise Time (TRLP)", (int)MipiTestInfoE._123_LP_Clock_TX_15_85_Rise_Time_TRLP, "15%-85% rise time of LP signal on clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE._123_LP_Clock_TX_15_85_Rise_Time_TRLP_ESCAPEMODE, new VFTestInfo("1.2.3 LP Clock TX 15%-85% Rise Time (TRLP) ESCAPEMODE", (int)MipiTestInfoE._123_LP_Clock_TX_15_85_Rise_Time_TRLP_ESCAPEMODE, "15%-85% rise time of LP signal on clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._124_LP_Clock_TX_15_85_Fall_Time_TFLP_ESCAPEMODE, new VFTestInfo("1.2.4 LP Clock TX 15%-85% Fall Time (TFLP) ESCAPEMODE", (int)MipiTestInfoE._124_LP_Clock_TX_15_85_Fall_Time_TFLP_ESCAPEMODE, "15%-85% fall time of LP signal for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._124_LP_Clock_TX_15_85_Fall_Time_TFLP, new VFTestInfo("1.2.4 LP Clock TX 15%-85% Fall Time (TFLP)", (int)MipiTestInfoE._124_LP_Clock_TX_15_85_Fall_Time_TFLP, "15%-85% fall time of LP signal for clock lane."));
            // These two clock-lane labels carry 1.1.6 and 1.1.7 prefixes, matching their enum
            // member names rather than the 1.2.x prefixes around them. Lookups do not depend on
            // which prefix a label shows.
            m_TestInfos.Add((int)MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX, new VFTestInfo("1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX)", (int)MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX, "Pulse width measurement for all pulses of the LP exclusive-OR clock excluding the first pulse and last pulse for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE._117_LP_Clock_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX, new VFTestInfo("1.1.7 LP Clock TX Period of LP TX Exclusive-OR Clock (TLP-PER-TX)", (int)MipiTestInfoE._117_LP_Clock_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX, "Period of the LP exclusive-OR clock for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE._125_LP_Clock_TX_Slew_Rate_Vs_CLoad_Max, new VFTestInfo("1.2.5 LP Clock TX Slew Rate Vs. CLoad (Max)", (int)MipiTestInfoE._125_LP_Clock_TX_Slew_Rate_Vs_CLoad_Max, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            // The Min and Margin members spell CLK where the Max member spells Clock, in both enum
            // names and labels. The key comes from each member's numeric value, not from its
            // spelling.
            m_TestInfos.Add((int)MipiTestInfoE._125_LP_CLK_Slew_Rate_Vs_CLoad_Min, new VFTestInfo("1.2.5 LP CLK Slew Rate Vs. CLoad (Min)", (int)MipiTestInfoE._125_LP_CLK_Slew_Rate_Vs_CLoad_Min, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE._125_LP_CLK_Slew_Rate_Vs_CLoad_Margin, new VFTestInfo("1.2.5 LP CLK Slew Rate Vs. CLoad (Margin)", (int)MipiTestInfoE._125_LP_CLK_Slew_Rate_Vs_CLoad_Margin, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));

            // HS Data Lane
            m_TestInfos.Add((int)MipiTestInfoE._1417_HS_Clock_Instantaneous_UIinst_Max, new VFTestInfo("1.4.17 HS Clock Instantaneous (UIinst)(Max)", (int)MipiTestInfoE._1417_HS_Clock_Instantaneous_UIinst_Max, "Maximum UI instantaneous of HS Clock."));
            m_TestInfos.Add((int)MipiTestInfoE._1417_HS_Clock_Instantaneous_UIinst_Min, new VFTestInfo("1.4.17 HS Clock Instantaneous (UIinst)(Min)", (int)MipiTestInfoE._1417_HS_Clock_Instantaneous_UIinst_Min, "Minimum UI instantaneous (Min) of HS Clock."));
            m_TestInfos.Add((int)MipiTestInfoE._1418_Clock_Lane_HS_Clock_Delta_UI_UI_variation, new VFTestInfo("1.4.18 Clock Lane HS Clock Delta UI (UI variation)", (int)MipiTestInfoE._1418_Clock_Lane_HS_Clock_Delta_UI_UI_variation, "Clock Lane HS Clock Delta UI"));
            // The pass rule for this test is given only in words inside the description: 'First
            // Payload Bit Alignment' is set to '0' only when a rising edge is detected. This class
            // stores the rule and does not apply it.
            m_TestInfos.Add((int)MipiTestInfoE._153_HS_Clock_Rising_Edge_Alignment_to_First_Payload_Bit, new VFTestInfo("1.5.3 HS Clock Rising Edge Alignment to First Payload Bit", (int)MipiTestInfoE._153_HS_Clock_Rising_Edge_Alignment_to_First_Payload_Bit, "Test will pass when there is a rising edge during the first payload bit. 'First Payload Bit Alignment' will be set to '0' ONLY when a rising edge is detected during the first payload bit."));
            m_TestInfos.Add((int)MipiTestInfoE._154_Data_to_Clock_Skew_TSKEW_TX, new VFTestInfo("1.5.4 Data-to-Clock Skew (TSKEW(TX))", (int)MipiTestInfoE._154_Data_to_Clock_Skew_TSKEW_TX, "Data to Clock Skew [measured at transmitter]."));
            // The two eye entries have no numbering prefix, and their enum members lack the
            // leading underscore and digits. Otherwise they are keyed and built exactly like every
            // other entry.
            m_TestInfos.Add((int)MipiTestInfoE.HS_Data_Eye_Height_Informative, new VFTestInfo("HS Data Eye Height (Informative)", (int)MipiTestInfoE.HS_Data_Eye_Height_Informative, "HS Data Eye Height"));
            m_TestInfos.Add((int)MipiTestInfoE.HS_Data_Eye_Width_Informative, new VFTestInfo("HS Data Eye Width (Informative)", (int)MipiTestInfoE.HS_Data_Eye_Width_Informative, "HS Data Eye Width."));

            // HS Parameters
            m_TestInfos.Add((int)MipiTestInfoE._131_HS_Entry_DATA_TLPX, new VFTestInfo("1.3.1 HS Entry: DATA TLPX", (int)MipiTestInfoE._131_HS_Entry_DATA_TLPX, "Length of any Low-Power state period."));
            m_TestInfos.Add((int)MipiTestInfoE._132_HS_Entry_DATA_TX_THS_PREPARE, new VFTestInfo("1.3.2 HS Entry: DATA TX THS-PREPARE", (int)MipiTestInfoE._132_HS_Entry_DATA_TX_THS_PREPARE, "Time to drive LP-00 to prepare for HS Transmission. ComplianceTimingMin is based on 40ns+4*UI. ComplianceTimingMax is based on 85ns+6*UI."));
            m_TestInfos.Add((int)MipiTestInfoE._133_HS_Entry_DATA_TX_THS_PREPARE_THS_ZERO, new VFTestInfo("1.3.3 HS Entry: DATA TX THS-PREPARE+THS-ZERO", (int)MipiTestInfoE._133_HS_Entry_DATA_TX_THS_PREPARE_THS_ZERO, "THS-PREPARE+Time to drive HS-0 before Sync sequence. ComplianceTimingMin is based on 145ns+10*UI."));
            // Each HS-exit timing (TRAIL, TREOT, TEOT and EXIT) gets exactly one key here. None of
            // them has the plain/pulse or plain/ESCAPEMODE split used by the voltage and LP
            // entries.
            m_TestInfos.Add((int)MipiTestInfoE._1313_HS_Exit_DATA_TX_THS_TRAIL, new VFTestInfo("1.3.13 HS Exit: DATA TX THS-TRAIL", (int)MipiTestInfoE._1313_HS_Exit_DATA_TX_THS_TRAIL, "Time to drive flipped differential state after last payload data bit of a HS transmission burst. ComplianceTimingMin is based on 60ns+n*4*UI."));
            m_TestInfos.Add((int)MipiTestInfoE._1314_HS_Exit_DATA_TX_TREOT, new VFTestInfo("1.3.14 HS Exit: DATA TX TREOT", (int)MipiTestInfoE._1314_HS_Exit_DATA_TX_TREOT, "30%-85% rise time and fall time"));
            m_TestInfos.Add((int)MipiTestInfoE._1315_HS_Exit_DATA_TX_TEOT, new VFTestInfo("1.3.15 HS Exit: DATA TX TEOT", (int)MipiTestInfoE._1315_HS_Exit_DATA_TX_TEOT, "Time from start of THS-TRAIL period to start of LP-11 state. ComplianceTimingMax is based on 105ns+n*12*UI."));
            m_TestInfos.Add((int)MipiTestInfoE._1316_HS_Exit_DATA_TX_THS_EXIT, new VFTestInfo("1.3.16 HS Exit: DATA TX THS-EXIT", (int)MipiTestInfoE._1316_HS_Exit_DATA_TX_THS_EXIT, "Time to drive LP-11 after HS burst."));

            //  HS Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE._141_HS_Entry_CLK_TX_TLPX, new VFTestInfo("1.4.1 HS Entry: CLK TX TLPX", (int)MipiTestInfoE._141_HS_Entry_CLK_TX_TLPX, "Length of any Low-Power state period."));
            m_TestInfos.Add((int)MipiTestInfoE._142_HS_Entry_CLK_TX_TCLK_PREPARE, new VFTestInfo("1.4.2 HS Entry: CLK TX TCLK-PREPARE", (int)MipiTestInfoE._142_HS_Entry_CLK_TX_TCLK_PREPARE, "Time to drive LP-00 to prepare for HS clock transmission."));
            m_TestInfos.Add((int)MipiTestInfoE._1416_HS_Exit_CLK_TX_THS_EXIT, new VFTestInfo("1.4.16 HS Exit: CLK TX THS-EXIT", (int)MipiTestInfoE._1416_HS_Exit_CLK_TX_THS_EXIT, "Time to drive LP-11 after HS burst."));
            m_TestInfos.Add((int)MipiTestInfoE._143_HS_Entry_CLK_TX_TCLK_PREPARE_TCLK_ZERO, new VFTestInfo("1.4.3 HS Entry: CLK TX TCLK-PREPARE+TCLK-ZERO", (int)MipiTestInfoE._143_HS_Entry_CLK_TX_TCLK_PREPARE_TCLK_ZERO, "TCLK-PREPARE + Time for lead HS-0 drive period before starting Clock."));
            // The 8*UI minimum in this description is text only. As with the other timing
            // formulas, no UI value is available or computed here.
            m_TestInfos.Add((int)MipiTestInfoE._151_HS_Entry_CLK_TX_TCLK_PRE, new VFTestInfo("1.5.1 HS Entry: CLK TX TCLK-PRE", (int)MipiTestInfoE._151_HS_Entry_CLK_TX_TCLK_PRE, "Time that the HS clock shall be driven prior to any associated Data Lane beginning the transition time from LP to HS mode. ComplianceTimingMin is based on 8*UI."));
            m_TestInfos.Add((int)MipiTestInfoE._152_HS_Exit_CLK_TX_TCLK_POST, new VFTestInfo("1.5.2 HS Exit: CLK TX TCLK-POST", (int)MipiTestInfoE._152_HS_Exit_CLK_TX_TCLK_POST, "Time that the transmitter shall continue sending HS clock after the last associated Data Lane has transitioned to LP mode. ComplianceTimingMin is based on 60ns+52*UI."));
            m_TestInfos.Add((int)MipiTestInfoE._1413_HS_Exit_CLK_TX_TCLK_TRAIL, new VFTestInfo("1.4.13 HS Exit: CLK TX TCLK-TRAIL", (int)MipiTestInfoE._1413_HS_Exit_CLK_TX_TCLK_TRAIL, "Time to drive HS differential state after last payload clock bit of HS transmission burst."));
            m_TestInfos.Add((int)MipiTestInfoE._1415_HS_Exit_CLK_TX_TEOT, new VFTestInfo("1.4.15 HS Exit: CLK TX TEOT", (int)MipiTestInfoE._1415_HS_Exit_CLK_TX_TEOT, "Time from start of TCLK-TRAIL period to start of LP-11 state. ComplianceTimingMax is based on 105ns+n*12*UI."));
            m_TestInfos.Add((int)MipiTestInfoE._1414_HS_Exit_CLK_TX_TREOT, new VFTestInfo("1.4.14 HS Exit: CLK TX TREOT", (int)MipiTestInfoE._1414_HS_Exit_CLK_TX_TREOT, "30%-85% rise time and fall time"));

            //new LPClock mode
            m_TestInfos.Add((int)MipiTestInfoE._121_ULPS_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ULPSMODE, new VFTestInfo("1.2.1 ULPS Clock TX Thevenin Output High Voltage Level (VOH) ULPSMODE", (int)MipiTestInfoE._121_ULPS_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ULPSMODE, "Thevenin output high level for clock lane using ULPS Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._122_ULPS_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ULPSMODE, new VFTestInfo("1.2.2 ULPS Clock TX Thevenin Output Low Voltage Level (VOL) ULPSMODE", (int)MipiTestInfoE._122_ULPS_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ULPSMODE, "Thevenin output low level for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._123_ULPS_Clock_TX_15_85_Rise_Time_TRLP_ULPSMODE, new VFTestInfo("1.2.3 ULPS Clock TX 15%-85% Rise Time (TRLP) ULPSMODE", (int)MipiTestInfoE._123_ULPS_Clock_TX_15_85_Rise_Time_TRLP_ULPSMODE, "15%-85% rise time of LP signal on clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE._124_ULPS_Clock_TX_15_85_Fall_Time_TFLP_ULPSMODE, new VFTestInfo("1.2.4 ULPS Clock TX 15%-85% Fall Time (TFLP) ULPSMODE", (int)MipiTestInfoE._124_ULPS_Clock_TX_15_85_Fall_Time_TFLP_ULPSMODE, "15%-85% fall time of LP signal for clock lane using Escape Mode."));
            // The ULPS slew-rate trio repeats the Cload reminder used by the other slew-rate
            // entries. Max uses Clock in its name, while Min and Margin use CLK.
            m_TestInfos.Add((int)MipiTestInfoE._125_ULPS_Clock_TX_Slew_Rate_Vs_CLoad_Max_ULPSMODE, new VFTestInfo("1.2.5 ULPS Clock TX Slew Rate Vs. CLoad (Max) ULPSMODE", (int)MipiTestInfoE._125_ULPS_Clock_TX_Slew_Rate_Vs_CLoad_Max_ULPSMODE, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE._125_ULPS_CLK_Slew_Rate_Vs_CLoad_Min_ULPSMODE, new VFTestInfo("1.2.5 ULPS CLK Slew Rate Vs. CLoad (Min) ULPSMODE", (int)MipiTestInfoE._125_ULPS_CLK_Slew_Rate_Vs_CLoad_Min_ULPSMODE, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE._125_ULPS_CLK_Slew_Rate_Vs_CLoad_Margin_ULPSMODE, new VFTestInfo("1.2.5 ULPS CLK Slew Rate Vs. CLoad (Margin) ULPSMODE", (int)MipiTestInfoE._125_ULPS_CLK_Slew_Rate_Vs_CLoad_Margin_ULPSMODE, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));

            // LP Data Lane
            m_TestInfos.Add((int)MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial, new VFTestInfo("1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Initial]", (int)MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial, "Pulse width measurement for first pulse of the LP exclusive-OR clock."));
            m_TestInfos.Add((int)MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last, new VFTestInfo("1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Last]", (int)MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last, "Pulse width measurement for last pulse of the LP exclusive-OR clock."));

            // LP Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial, new VFTestInfo("1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Initial]", (int)MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial, "Pulse width measurement for first pulse of the LP exclusive-OR clock for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last, new VFTestInfo("1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Last]", (int)MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last, "Pulse width measurement for last pulse of the LP exclusive-OR clock for clock lane."));
        }

        /// <summary>
        /// Casts the enum to int and indexes the shared dictionary, returning the record stored
        /// under that value. A MipiTestInfoE value with no matching Add, including an undefined
        /// number cast to the enum, throws KeyNotFoundException. There is no fallback and no null
        /// return.
        /// </summary>
        public static VFTestInfo GetTestInfo(MipiTestInfoE id)
        {
            return m_TestInfos[(int)id];
        }
        /// <summary>
        /// Performs the same lookup for callers that hold a raw integer, such as the id carried
        /// inside a VFTestInfo built above. The int is used as is, so it must equal the numeric
        /// value of one of the registered enum members. Any other value throws
        /// KeyNotFoundException.
        /// </summary>
        public static VFTestInfo GetTestInfo(int id)
        {
            // No lock is taken. The dictionary is written only in the static constructor, and
            // Dictionary supports multiple concurrent readers as long as nothing writes to it.
            return m_TestInfos[id];
        }
    }
}
