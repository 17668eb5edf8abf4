using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using System.Collections.Generic;
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Static catalogue of test metadata, keyed by the integer value of each MipiTestInfoE member.
    /// Each entry passes the same member as the dictionary key and as the VFTestInfo id, so the two
    /// always agree. Any change to an entry's key must also change the id argument.
    /// </summary>
    public class MipiTestInfos
    {
        /// <summary>
        /// Filled only in the static constructor and never written to again, so concurrent lookups
        /// from several threads only read it. Any code that adds entries later would break that.
        /// </summary>
        private static readonly Dictionary<int, VFTestInfo> m_TestInfos;

        /// <summary>
        /// The runtime runs this once, before the first call to either GetTestInfo overload. If any
        /// Add throws, the type fails to initialise and every later access raises
        /// TypeInitializationException, not just the lookup for the bad id.
        /// </summary>
        static MipiTestInfos()
        {
            // Dictionary.Add throws ArgumentException on a duplicate key. Two enum members with
            // the same numeric value, or one member added twice, will therefore stop the whole
            // class from loading. Insertion order does not matter for lookups.
            m_TestInfos = new Dictionary<int, VFTestInfo>();
            //  HS Data Lane
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Vcmtx, new VFTestInfo("1.3.7 HS Data TX Static Common Mode Voltage(Vcmtx)", (int)MipiTestInfoE.HsData_Vcmtx, "HS transmit static common-mode voltage."));
            // Titles do not have to be unique, and several entries share a section number. The
            // mismatch and pulse variants below reuse "1.3.4" and "1.3.5", for example. Callers
            // must tell tests apart by id, never by title.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_VcmtxMismatch, new VFTestInfo("1.3.8 HS Data TX Vcmtx Mismatch", (int)MipiTestInfoE.HsData_VcmtxMismatch, "VCMTX mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Vod, new VFTestInfo("1.3.4 HS Data TX Differential Voltage(VOD)", (int)MipiTestInfoE.HsData_Vod, "HS transmit differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_VodMismatch, new VFTestInfo("1.3.5 HS Data TX Differential Voltage Mismatch", (int)MipiTestInfoE.HsData_VodMismatch, "VOD mismatch when output is Differential-1 or Differential-0."));
            // The Pulse variants are separate ids with their own entries. Removing one of them
            // while its enum member is still in use leads to a KeyNotFoundException at lookup.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Vod0Pulse, new VFTestInfo("1.3.4 HS Data TX Differential Voltage(VOD0 Pulse)", (int)MipiTestInfoE.HsData_Vod0Pulse, "HS transmit differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Vod1Pulse, new VFTestInfo("1.3.4 HS Data TX Differential Voltage(VOD1 Pulse)", (int)MipiTestInfoE.HsData_Vod1Pulse, "HS transmit differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_VodMismatchPulse, new VFTestInfo("1.3.5 HS Data TX Differential Voltage Mismatch (Pulse)", (int)MipiTestInfoE.HsData_VodMismatchPulse, "VOD mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Voh, new VFTestInfo("1.3.6 HS Data TX Single Ended Output High Voltage(VOHHS)", (int)MipiTestInfoE.HsData_Voh, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_VohPulse, new VFTestInfo("1.3.6 HS Data TX Single Ended Output High Voltage(VOHHS Pulse)", (int)MipiTestInfoE.HsData_VohPulse, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_VcmtxHF, new VFTestInfo("1.3.10 HS Data TX Common-Level Variations Above 450MHz (VCMTX(HF))", (int)MipiTestInfoE.HsData_VcmtxHF, "Common-level variations above 450MHz."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_VcmtxLF, new VFTestInfo("1.3.9 HS Data TX Common-Level Variations Between 50-450MHz (VCMTX(LF))", (int)MipiTestInfoE.HsData_VcmtxLF, "Common-level variation between 50-450MHz."));
            // The limit in this description scales with the unit interval. At 1 Gbps, UI = 1 ns,
            // so the limit is 0.3 × 1 ns = 300 ps. At 1.5 Gbps, UI ≈ 0.667 ns, so the limit is
            // 0.35 × 0.667 ns ≈ 233 ps.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Tr, new VFTestInfo("1.3.11 HS Data TX 20%-80% Rise Time (tR)", (int)MipiTestInfoE.HsData_Tr, "20%-80% rise time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Tf, new VFTestInfo("1.3.12 HS Data TX 20%-80% Fall Time (tF)", (int)MipiTestInfoE.HsData_Tf, "20%-80% fall time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));

            // HS Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Vcmtx, new VFTestInfo("1.4.7 HS Clock TX Static Common Mode Voltage(Vcmtx)", (int)MipiTestInfoE.HsClk_Vcmtx, "HS transmit static common-mode voltage for Clock."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_VcmtxMismatch, new VFTestInfo("1.4.8 HS Clock TX Vcmtx Mismatch", (int)MipiTestInfoE.HsClk_VcmtxMismatch, "VCMTX mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Vod, new VFTestInfo("1.4.4 HS Clock TX Differential Voltage(VOD)", (int)MipiTestInfoE.HsClk_Vod, "HS clock transmitter differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_VodMismatch, new VFTestInfo("1.4.5 HS Clock TX Differential Voltage Mismatch", (int)MipiTestInfoE.HsClk_VodMismatch, "VOD mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Vod0Pulse, new VFTestInfo("1.4.4 HS Clock TX Differential Voltage(VOD0 Pulse)", (int)MipiTestInfoE.HsClk_Vod0Pulse, "HS clock transmitter differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Vod1Pulse, new VFTestInfo("1.4.4 HS Clock TX Differential Voltage(VOD1 Pulse)", (int)MipiTestInfoE.HsClk_Vod1Pulse, "HS clock transmitter differential voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_VodMismatchPulse, new VFTestInfo("1.4.5 HS Clock TX Differential Voltage Mismatch (Pulse)", (int)MipiTestInfoE.HsClk_VodMismatchPulse, "VOD mismatch when output is Differential-1 or Differential-0."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Voh, new VFTestInfo("1.4.6 HS Clock TX Single Ended Output High Voltage(VOHHS)", (int)MipiTestInfoE.HsClk_Voh, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_VohPulse, new VFTestInfo("1.4.6 HS Clock TX Single Ended Output High Voltage(VOHHS Pulse)", (int)MipiTestInfoE.HsClk_VohPulse, "HS Single Ended output high voltage."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_VcmtxHF, new VFTestInfo("1.4.10 HS Clock TX Common-Level Variations Above 450MHz (VCMTX(HF))", (int)MipiTestInfoE.HsClk_VcmtxHF, "Common-level variations above 450MHz."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_VcmtxLF, new VFTestInfo("1.4.9 HS Clock TX Common-Level Variations Between 50-450MHz (VCMTX(LF))", (int)MipiTestInfoE.HsClk_VcmtxLF, "Common-level variation between 50-450MHz."));
            // The clock-lane rise and fall entries carry the same data-rate limit text as the
            // data-lane ones. At 2 Gbps, for example, UI = 0.5 ns and the limit is 0.35 × 0.5 ns =
            // 175 ps.
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tr, new VFTestInfo("1.4.11 HS Clock TX 20%-80% Rise Time (tR)", (int)MipiTestInfoE.HsClk_Tr, "20%-80% rise time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tf, new VFTestInfo("1.4.12 HS Clock TX 20%-80% Fall Time (tF)", (int)MipiTestInfoE.HsClk_Tf, "20%-80% fall time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps."));

            // LP Data Lane
            m_TestInfos.Add((int)MipiTestInfoE.LpData_Voh, new VFTestInfo("1.1.1 LP TX Thevenin Output High Voltage Level (VOH)", (int)MipiTestInfoE.LpData_Voh, "Thevenin output high level."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_Vol, new VFTestInfo("1.1.2 LP TX Thevenin Output Low Voltage Level (VOL)", (int)MipiTestInfoE.LpData_Vol, "Thevenin output low level."));
            // The Escape Mode variants of VOH, VOL, rise time and fall time are distinct ids that
            // share a section number with their plain counterparts.
            m_TestInfos.Add((int)MipiTestInfoE.LpData_VohEsc, new VFTestInfo("1.1.1 LP TX Thevenin Output High Voltage Level (VOH) ESCAPEMODE", (int)MipiTestInfoE.LpData_VohEsc, "Thevenin output high level using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_VolEsc, new VFTestInfo("1.1.2 LP TX Thevenin Output Low Voltage Level (VOL) ESCAPEMODE", (int)MipiTestInfoE.LpData_VolEsc, "Thevenin output low level using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_TrEsc, new VFTestInfo("1.1.3 LP TX 15%-85% Rise Time (TRLP) ESCAPEMODE", (int)MipiTestInfoE.LpData_TrEsc, "15%-85% rise time of LP signal. (Escape Mode)"));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_Tr, new VFTestInfo("1.1.3 LP TX 15%-85% Rise Time (TRLP)", (int)MipiTestInfoE.LpData_Tr, "15%-85% rise time of LP signal."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_Tf, new VFTestInfo("1.1.4 LP TX 15%-85% Fall Time (TFLP)", (int)MipiTestInfoE.LpData_Tf, "15%-85% fall time of LP signal."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_TfEsc, new VFTestInfo("1.1.4 LP TX 15%-85% Fall Time (TFLP) ESCAPEMODE", (int)MipiTestInfoE.LpData_TfEsc, "15%-85% fall time of LP signal in Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_PulseWidth, new VFTestInfo("1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX)", (int)MipiTestInfoE.LpData_PulseWidth, "Pulse width measurement for all pulses of the LP exclusive-OR clock excluding the first pulse and last pulse."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_Period, new VFTestInfo("1.1.7 LP TX Period of LP TX Exclusive-OR Clock (TLP-PER-TX)", (int)MipiTestInfoE.LpData_Period, "Period of the LP exclusive-OR clock."));
            // The three slew-rate entries, Max, Min and Margin, share one description. That
            // description tells the user that Cload must be set before the test runs, and it is
            // shown as written.
            m_TestInfos.Add((int)MipiTestInfoE.LpData_SlewRateMax, new VFTestInfo("1.1.5 LP TX Slew Rate Vs. CLoad (Max)", (int)MipiTestInfoE.LpData_SlewRateMax, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_SlewRateMin, new VFTestInfo("1.1.5 LP TX Slew Rate Vs. CLoad (Min)", (int)MipiTestInfoE.LpData_SlewRateMin, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_SlewRateMargin, new VFTestInfo("1.1.5 LP TX Slew Rate Vs. CLoad (Margin)", (int)MipiTestInfoE.LpData_SlewRateMargin, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));

            // LP Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_Voh, new VFTestInfo("1.2.1 LP Clock TX Thevenin Output High Voltage Level (VOH)", (int)MipiTestInfoE.LpClk_Voh, "Thevenin output high level for Clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_Vol, new VFTestInfo("1.2.2 LP Clock TX Thevenin Output Low Voltage Level (VOL)", (int)MipiTestInfoE.LpClk_Vol, "Thevenin output low level for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_VohEsc, new VFTestInfo("1.2.1 LP Clock TX Thevenin Output High Voltage Level (VOH) ESCAPEMODE", (int)MipiTestInfoE.LpClk_VohEsc, "Thevenin output high level for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_VolEsc, new VFTestInfo("1.2.2 LP Clock TX Thevenin Output Low Voltage Level (VOL) ESCAPEMODE", (int)MipiTestInfoE.LpClk_VolEsc, "Thevenin output low level for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_Tr, new VFTestInfo("1.2.3 LP Clock TX 15%-85% Rise Time (TRLP)", (int)MipiTestInfoE.LpClk_Tr, "15%-85% rise time of LP signal on clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_TrEsc, new VFTestInfo("1.2.3 LP Clock TX 15%-85% Rise Time (TRLP) ESCAPEMODE", (int)MipiTestInfoE.LpClk_TrEsc, "15%-85% rise time of LP signal on clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_TfEsc, new VFTestInfo("1.2.4 LP Clock TX 15%-85% Fall Time (TFLP) ESCAPEMODE", (int)MipiTestInfoE.LpClk_TfEsc, "15%-85% fall time of LP signal for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_Tf, new VFTestInfo("1.2.4 LP Clock TX 15%-85% Fall Time (TFLP)", (int)MipiTestInfoE.LpClk_Tf, "15%-85% fall time of LP signal for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_PulseWidth, new VFTestInfo("1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX)", (int)MipiTestInfoE.LpClk_PulseWidth, "Pulse width measurement for all pulses of the LP exclusive-OR clock excluding the first pulse and last pulse for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_Period, new VFTestInfo("1.1.7 LP Clock TX Period of LP TX Exclusive-OR Clock (TLP-PER-TX)", (int)MipiTestInfoE.LpClk_Period, "Period of the LP exclusive-OR clock for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_SlewRateMax, new VFTestInfo("1.2.5 LP Clock TX Slew Rate Vs. CLoad (Max)", (int)MipiTestInfoE.LpClk_SlewRateMax, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_SlewRateMin, new VFTestInfo("1.2.5 LP CLK Slew Rate Vs. CLoad (Min)", (int)MipiTestInfoE.LpClk_SlewRateMin, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_SlewRateMargin, new VFTestInfo("1.2.5 LP CLK Slew Rate Vs. CLoad (Margin)", (int)MipiTestInfoE.LpClk_SlewRateMargin, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));

            // HS Data Lane
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_UIinstMax, new VFTestInfo("1.4.17 HS Clock Instantaneous (UIinst)(Max)", (int)MipiTestInfoE.HsClk_UIinstMax, "Maximum UI instantaneous of HS Clock."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_UIinstMin, new VFTestInfo("1.4.17 HS Clock Instantaneous (UIinst)(Min)", (int)MipiTestInfoE.HsClk_UIinstMin, "Minimum UI instantaneous (Min) of HS Clock."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_DeltaUI, new VFTestInfo("1.4.18 Clock Lane HS Clock Delta UI (UI variation)", (int)MipiTestInfoE.HsClk_DeltaUI, "Clock Lane HS Clock Delta UI"));
            // The description text states the pass rule for this test. The result is set to 0 only
            // when a rising edge falls inside the first payload bit.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_RisingEdgeAlign, new VFTestInfo("1.5.3 HS Clock Rising Edge Alignment to First Payload Bit", (int)MipiTestInfoE.HsData_RisingEdgeAlign, "Test will pass when there is a rising edge during the first payload bit. 'First Payload Bit Alignment' will be set to '0' ONLY when a rising edge is detected during the first payload bit."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Tskew, new VFTestInfo("1.5.4 Data-to-Clock Skew (TSKEW(TX))", (int)MipiTestInfoE.HsData_Tskew, "Data to Clock Skew [measured at transmitter]."));
            // The eye height and width titles have no section number and are marked informative.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_EyeHeight, new VFTestInfo("HS Data Eye Height (Informative)", (int)MipiTestInfoE.HsData_EyeHeight, "HS Data Eye Height"));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_EyeWidth, new VFTestInfo("HS Data Eye Width (Informative)", (int)MipiTestInfoE.HsData_EyeWidth, "HS Data Eye Width."));

            // HS Parameters
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Tlpx, new VFTestInfo("1.3.1 HS Entry: DATA TLPX", (int)MipiTestInfoE.HsData_Tlpx, "Length of any Low-Power state period."));
            // Worked limits at 1 Gbps, where UI = 1 ns: the minimum is 40 + 4 × 1 = 44 ns and the
            // maximum is 85 + 6 × 1 = 91 ns.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Ths_Prepare, new VFTestInfo("1.3.2 HS Entry: DATA TX THS-PREPARE", (int)MipiTestInfoE.HsData_Ths_Prepare, "Time to drive LP-00 to prepare for HS Transmission. ComplianceTimingMin is based on 40ns+4*UI. ComplianceTimingMax is based on 85ns+6*UI."));
            // Worked minimum at 1 Gbps: 145 + 10 × 1 = 155 ns. At 500 Mbps, where UI = 2 ns, it is
            // 145 + 20 = 165 ns.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Ths_Prepare_Zero, new VFTestInfo("1.3.3 HS Entry: DATA TX THS-PREPARE+THS-ZERO", (int)MipiTestInfoE.HsData_Ths_Prepare_Zero, "THS-PREPARE+Time to drive HS-0 before Sync sequence. ComplianceTimingMin is based on 145ns+10*UI."));
            // The limit depends on both n and UI, so the same text covers every data rate.
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Ths_Trail, new VFTestInfo("1.3.13 HS Exit: DATA TX THS-TRAIL", (int)MipiTestInfoE.HsData_Ths_Trail, "Time to drive flipped differential state after last payload data bit of a HS transmission burst. ComplianceTimingMin is based on 60ns+n*4*UI."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Treot, new VFTestInfo("1.3.14 HS Exit: DATA TX TREOT", (int)MipiTestInfoE.HsData_Treot, "30%-85% rise time and fall time"));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Teot, new VFTestInfo("1.3.15 HS Exit: DATA TX TEOT", (int)MipiTestInfoE.HsData_Teot, "Time from start of THS-TRAIL period to start of LP-11 state. ComplianceTimingMax is based on 105ns+n*12*UI."));
            m_TestInfos.Add((int)MipiTestInfoE.HsData_Ths_Exit, new VFTestInfo("1.3.16 HS Exit: DATA TX THS-EXIT", (int)MipiTestInfoE.HsData_Ths_Exit, "Time to drive LP-11 after HS burst."));

            //  HS Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tlpx, new VFTestInfo("1.4.1 HS Entry: CLK TX TLPX", (int)MipiTestInfoE.HsClk_Tlpx, "Length of any Low-Power state period."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tclk_Prepare, new VFTestInfo("1.4.2 HS Entry: CLK TX TCLK-PREPARE", (int)MipiTestInfoE.HsClk_Tclk_Prepare, "Time to drive LP-00 to prepare for HS clock transmission."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Ths_Exit, new VFTestInfo("1.4.16 HS Exit: CLK TX THS-EXIT", (int)MipiTestInfoE.HsClk_Ths_Exit, "Time to drive LP-11 after HS burst."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tclk_Prepare_Zero, new VFTestInfo("1.4.3 HS Entry: CLK TX TCLK-PREPARE+TCLK-ZERO", (int)MipiTestInfoE.HsClk_Tclk_Prepare_Zero, "TCLK-PREPARE + Time for lead HS-0 drive period before starting Clock."));
            // Worked minimum at 1 Gbps: 8 × 1 ns = 8 ns. At 2.5 Gbps, where UI = 0.4 ns, it is 3.2
            // ns.
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tclk_Pre, new VFTestInfo("1.5.1 HS Entry: CLK TX TCLK-PRE", (int)MipiTestInfoE.HsClk_Tclk_Pre, "Time that the HS clock shall be driven prior to any associated Data Lane beginning the transition time from LP to HS mode. ComplianceTimingMin is based on 8*UI."));
            // Worked minimum at 1 Gbps: 60 + 52 × 1 = 112 ns. At 500 Mbps it is 60 + 52 × 2 = 164
            // ns.
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tclk_Post, new VFTestInfo("1.5.2 HS Exit: CLK TX TCLK-POST", (int)MipiTestInfoE.HsClk_Tclk_Post, "Time that the transmitter shall continue sending HS clock after the last associated Data Lane has transitioned to LP mode. ComplianceTimingMin is based on 60ns+52*UI."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Tclk_Trail, new VFTestInfo("1.4.13 HS Exit: CLK TX TCLK-TRAIL", (int)MipiTestInfoE.HsClk_Tclk_Trail, "Time to drive HS differential state after last payload clock bit of HS transmission burst."));
            // The maximum has the same form as the data-lane TEOT entry, 105 ns plus n × 12 × UI.
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Teot, new VFTestInfo("1.4.15 HS Exit: CLK TX TEOT", (int)MipiTestInfoE.HsClk_Teot, "Time from start of TCLK-TRAIL period to start of LP-11 state. ComplianceTimingMax is based on 105ns+n*12*UI."));
            m_TestInfos.Add((int)MipiTestInfoE.HsClk_Treot, new VFTestInfo("1.4.14 HS Exit: CLK TX TREOT", (int)MipiTestInfoE.HsClk_Treot, "30%-85% rise time and fall time"));

            //new LPClock mode
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_VohULPS, new VFTestInfo("1.2.1 ULPS Clock TX Thevenin Output High Voltage Level (VOH) ULPSMODE", (int)MipiTestInfoE.LpClk_VohULPS, "Thevenin output high level for clock lane using ULPS Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_VolULPS, new VFTestInfo("1.2.2 ULPS Clock TX Thevenin Output Low Voltage Level (VOL) ULPSMODE", (int)MipiTestInfoE.LpClk_VolULPS, "Thevenin output low level for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_TrULPS, new VFTestInfo("1.2.3 ULPS Clock TX 15%-85% Rise Time (TRLP) ULPSMODE", (int)MipiTestInfoE.LpClk_TrULPS, "15%-85% rise time of LP signal on clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_TfULPS, new VFTestInfo("1.2.4 ULPS Clock TX 15%-85% Fall Time (TFLP) ULPSMODE", (int)MipiTestInfoE.LpClk_TfULPS, "15%-85% fall time of LP signal for clock lane using Escape Mode."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_SlewRateMaxULPS, new VFTestInfo("1.2.5 ULPS Clock TX Slew Rate Vs. CLoad (Max) ULPSMODE", (int)MipiTestInfoE.LpClk_SlewRateMaxULPS, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_SlewRateMinULPS, new VFTestInfo("1.2.5 ULPS CLK Slew Rate Vs. CLoad (Min) ULPSMODE", (int)MipiTestInfoE.LpClk_SlewRateMinULPS, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_SlewRateMarginULPS, new VFTestInfo("1.2.5 ULPS CLK Slew Rate Vs. CLoad (Margin) ULPSMODE", (int)MipiTestInfoE.LpClk_SlewRateMarginULPS, "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test."));

            // LP Data Lane
            m_TestInfos.Add((int)MipiTestInfoE.LpData_PulseWidthFirst, new VFTestInfo("1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Initial]", (int)MipiTestInfoE.LpData_PulseWidthFirst, "Pulse width measurement for first pulse of the LP exclusive-OR clock."));
            m_TestInfos.Add((int)MipiTestInfoE.LpData_PulseWidthLast, new VFTestInfo("1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Last]", (int)MipiTestInfoE.LpData_PulseWidthLast, "Pulse width measurement for last pulse of the LP exclusive-OR clock."));

            // LP Clock Lane
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_PulseWidthFirst, new VFTestInfo("1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Initial]", (int)MipiTestInfoE.LpClk_PulseWidthFirst, "Pulse width measurement for first pulse of the LP exclusive-OR clock for clock lane."));
            m_TestInfos.Add((int)MipiTestInfoE.LpClk_PulseWidthLast, new VFTestInfo("1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Last]", (int)MipiTestInfoE.LpClk_PulseWidthLast, "Pulse width measurement for last pulse of the LP exclusive-OR clock for clock lane."));
        }

        /// <summary>
        /// Returns the entry for a known test. An enum member with no entry added above raises
        /// KeyNotFoundException rather than returning null.
        /// </summary>
        public static VFTestInfo GetTestInfo(MipiTestInfoE id)
        {
            // The cast relies on the enum value being the key used at registration time.
            return m_TestInfos[(int)id];
        }
        /// <summary>
        /// Accepts a raw integer, such as a stored or persisted id. Any value that does not match a
        /// registered enum member raises KeyNotFoundException. Callers that may pass unknown ids
        /// must catch that exception, because this overload offers no TryGet form.
        /// </summary>
        public static VFTestInfo GetTestInfo(int id)
        {
            return m_TestInfos[id];
        }
    }
}
