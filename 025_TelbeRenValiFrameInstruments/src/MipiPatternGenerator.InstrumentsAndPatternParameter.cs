/*
 * Configures a MIPI pattern generator that runs either on pattern systems, signal generators and
 * an ARB, or on a set of AWGs, and turns MIPI timing requests into pattern parameters. One
 * SetInstruments overload stores the instruments and picks the four-character LP code strings for
 * that mode; Configuration then derives the lane layout from instrument types and speed classes.
 * CalculatePatternParameter must run after SetInstruments: it fills m_InstrumentParameter with HS
 * and LP rates, multipliers and dividers, and in burst modes calls CalculateBurstLength to size
 * the HS and LP memories. The AddLp* methods append HS bits as "00" pairs and LP states as code
 * strings to per-lane StringBuilders, with lane 0 the clock lane, and use the two frequencies to
 * keep both sides the same length in time.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        #region Variable Declarations

        /// <summary>
        /// LP data pattern system from the first SetInstruments overload; ApplyTriggerDelay writes
        /// to it only when it isn't null.
        /// </summary>
        private VFAg81200 m_LpDataSystem;

        #endregion // Variable Declarations

        #region Public Properties

        /// <summary>
        /// Setting the flag also reprograms hardware: true with an ARB present sets both ARB
        /// channels to 0.03 amplitude with normal output; false enables the generator that matches
        /// Configuration, the clock generator for Lane_1 and the data generator for Lane_4 or
        /// Lane_6. True without an ARB, or false in any other configuration, only stores the flag.
        /// </summary>
        public bool DelayJitterSourceIsArb
        {
            get
            {
                return m_DelayJitterSourceIsArb;
            }
            set
            {
                m_DelayJitterSourceIsArb = value;

                // Enable new channel
                if (m_DelayJitterSourceIsArb && m_Arb != null)
                {
                    m_Arb.GetChannel(0).SetAmplitude(0.03);
                    m_Arb.GetChannel(1).SetAmplitude(0.03);

                    ((VFAg81150AChannel)m_Arb.GetChannel(0)).SetOutputNormal(true);
                    ((VFAg81150AChannel)m_Arb.GetChannel(1)).SetOutputNormal(true);
                }

                else if (!m_DelayJitterSourceIsArb)
                {
                    // Enable old channel
                    if (Configuration == MipiParBERTConfigE.Lane_1
                        && m_ClockSignalGenerator != null)
                    {
                        m_ClockSignalGenerator.SetAmplitude(0.03);
                        m_ClockSignalGenerator.SetOutput(true);
                    }
                    else if (Configuration == MipiParBERTConfigE.Lane_4
                        || Configuration == MipiParBERTConfigE.Lane_6)
                    {
                        m_DataSignalGenerator.SetAmplitude(0.03);
                        m_DataSignalGenerator.SetOutput(true);
                    }
                }
            }
        }

        #endregion // Public Properties

        #region Public Procedures

        /// <summary>
        /// Set the values for all instruments.
        /// </summary>
        public void SetInstruments(VFAg81200 clockSystem, VFAg81200 hsDataSystem, VFAg81200 lpDataSystem, IVFSignalGenerator clockSg, IVFSignalGenerator dataSg, IVFArb arb, double hsAttenuation, bool switchAvailable, VFMiritroVariableIsi variableIsi)
        {
            // This overload selects pattern-system mode; Configuration and the LP code strings
            // below depend on m_AwgMode being false.
            m_AwgMode = false;

            m_ClockSystem = clockSystem;
            m_HsDataSystem = hsDataSystem;
            m_LpDataSystem = lpDataSystem;

            m_ClockSignalGenerator = clockSg;
            m_DataSignalGenerator = dataSg;

            m_Arb = arb;

            m_VariableISI = variableIsi;
            // Variable ISI is used only when the device object exists and reports Connected; a
            // null or disconnected device turns it off.
            if (variableIsi != null && variableIsi.Connected)
            {
                m_UseVariableISI = true;
            }
            else
            {
                m_UseVariableISI = false;
            }

            if (m_Arb != null)
            {
                // Exceptions from the reset are swallowed, so a failing ARB doesn't stop the rest
                // of the setup.
                try
                {
                    m_Arb.Reset();
                }

                catch (Exception)
                {
                }
            }

            if (m_VariableISI != null)
            {
                // ISI starts at 0; failures are ignored, as with the ARB reset.
                try
                {
                    m_VariableISI.SetIsi(0);
                }

                catch (Exception)
                {
                }
            }

            m_HsAttenuation = hsAttenuation;

            m_SwitchAvailable = switchAvailable;

            // Each LP code is a four-character string appended once per LP bit; the two sets
            // differ only in LPVM, "1111" with the switch and "0101" without it.
            if (m_SwitchAvailable)
            {
                LP11 = "0000";
                LP10 = "1000";
                LP01 = "0010";
                LP00 = "1010";
                LPVM = "1111";
            }

            else
            {
                LP11 = "0000";
                LP10 = "1000";
                LP01 = "0010";
                LP00 = "1010";
                LPVM = "0101";
            }

            // The stored LP frequency marker is reset to the text "invalid" whenever instruments
            // are set.
            m_LpFrequencyStored = "invalid";
        }


        /// <summary>
        /// Set the values for all instruments.
        /// </summary>
        public void SetInstruments(
                IVFArb[] awgs,
                bool keepClockSeparated,
                VFAgDso dso)
        {
            // The array is stored as given; its first entry decides the waveform-generator source
            // here and the result of Configuration.
            m_Awgs = awgs;

            if (m_Awgs[0] == null)
            {
                if (Configuration == MipiParBERTConfigE.Lane_8)
                {
                    if (m_Awgs == null)
                    {
                        m_Awgs = new IVFArb[2];
                    }

                    m_Awgs[0] = awgs[0];
                    m_Awgs[1] = awgs[1];
                }

                else
                {
                    if (m_Awgs == null)
                    {
                        m_Awgs = new IVFArb[3];
                    }

                    m_Awgs[0] = awgs[0];
                    m_Awgs[1] = awgs[1];
                    m_Awgs[2] = awgs[2];
                }
            }

            m_KeepClockSeparated = keepClockSeparated;

            // AWG mode has its own LP code strings, so the text AddLpHsState writes depends on
            // which overload ran last.
            m_AwgMode = true;

            LP11 = "1111";
            LP10 = "0111";
            LP01 = "1101";
            LP00 = "0101";
            LPVM = "0001";

            m_LpFrequencyStored = "invalid";

            // Both waveform generators are new instances that take their AWG parameters from the
            // second AWG when the first is an M8197A, and from the first AWG otherwise.
            m_WFGneg = new WaveformGenerator();
            m_WFGpos = new WaveformGenerator();

            if (m_Awgs[0] is VFAgM8197A)
            {
                m_WFGpos.Awg = m_Awgs[1].GetAwgParameter();
                m_WFGneg.Awg = m_Awgs[1].GetAwgParameter();
            }

            else
            {
                m_WFGpos.Awg = m_Awgs[0].GetAwgParameter();
                m_WFGneg.Awg = m_Awgs[0].GetAwgParameter();
            }

            // Setup AWG channel settings and overall AWG channel number
            int AwgChannelCount = 0;
            // Channel settings are rebuilt from empty on each call, so earlier skew, delay and
            // level corrections are dropped.
            m_AwgChannelSettings = new List<MipiChannelSettings>();
            m_DefaultAwgDelay = 5e-9; // s

            // Default corrected levels for both n and p sides: V_CMTX 0.3 V, V_OD 0.2 V, V_OH 1.2
            // V and V_OL 0 V.
            MipiLevels defaultLevels = new MipiLevels();

            defaultLevels.V_CMTXn = 0.300; // V
            defaultLevels.V_CMTXp = 0.300; // V

            defaultLevels.V_ODn = 0.200; // V
            defaultLevels.V_ODp = 0.200; // V

            defaultLevels.V_OHn = 1.200; // V
            defaultLevels.V_OHp = 1.200; // V

            defaultLevels.V_OLn = 0.000; // V
            defaultLevels.V_OLp = 0.000; // V

            // Walks the AWGs until the first null entry; an M8190A counts two channels and an
            // M8195A four, and other types add none.
            for (int i = 0; i < m_Awgs.Length; i++)
            {
                if (m_Awgs[i] == null)
                {
                    break;
                }

                if (m_Awgs[i] is VFAgM8190A)
                {
                    AwgChannelCount += 2;
                }

                if (m_Awgs[i] is VFAgM8195A)
                {
                    AwgChannelCount += 4;
                }

                for (int j = 0; j < AwgChannelCount; j++)
                {
                    MipiChannelSettings newSettings = new MipiChannelSettings();

                    newSettings.Skew = 0.0;
                    newSettings.Delay = 0.0;
                    newSettings.CorrectedLevels = defaultLevels;

                    m_AwgChannelSettings.Add(newSettings);
                }
            }

            // The DSO may be null; DsoOnlineStatus then reports false.
            m_Dso = dso;
        }

        /// <summary>
        /// Set the values for the DSO instrument.
        /// </summary>
        public void SetDso(VFAgDso dso)
        {
            // Replaces only the DSO and leaves the AWG and pattern-system settings as they are.
            m_Dso = dso;
        }

        /// <summary>
        /// Get the online status of the DSO.
        /// </summary>
        public bool DsoOnlineStatus
        {
            get
            {
                // Online means the DSO is set and reports Connected; if either check fails the
                // result is false.
                if (m_Dso == null)
                {
                    return false; // DSO not set
                }

                else if (!m_Dso.Connected)
                {
                    return false; // DSO not connected
                }

                return true;
            }
        }

        /// <summary>
        /// True, if HS and Clock signal are from the same pattern generator.
        /// </summary>
        public bool SingleHsSystem
        {
            get
            {
                // Clock and HS data share one generator when both systems are set and their
                // Address values are equal; a missing system gives false.
                if (m_ClockSystem != null
                    && m_HsDataSystem != null
                    && m_ClockSystem.Address == m_HsDataSystem.Address)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Computed on each read from the current instruments and never stored.
        /// </summary>
        public MipiParBERTConfigE Configuration
        {
            get
            {
                // AWG mode gives Lane_8 when the first AWG is an M8190A, and Awg for any other
                // first entry or an empty or null array.
                if (m_AwgMode)
                {
                    if (m_Awgs != null
                        && m_Awgs.Length > 0
                        && m_Awgs[0] is VFAgM8190A)
                    {
                        return MipiParBERTConfigE.Lane_8;
                    }

                    else
                    {
                        return MipiParBERTConfigE.Awg;
                    }

                }

                else if (m_ClockSystem != null)
                {
                    // A P70GHz or P83GHz clock system gives Lane_6 together with a P16GHz or
                    // P17GHz HS data system and Lane_4 otherwise; any other clock speed class, or
                    // no clock system, falls through to Lane_1.
                    if (m_ClockSystem.SpeedClass == BertSpeedClassE.P70GHz
                        || m_ClockSystem.SpeedClass == BertSpeedClassE.P83GHz)
                    {
                        if (m_HsDataSystem != null
                            && (m_HsDataSystem.SpeedClass == BertSpeedClassE.P16GHz
                            || m_HsDataSystem.SpeedClass == BertSpeedClassE.P17GHz))
                        {
                            return MipiParBERTConfigE.Lane_6;
                        }

                        else
                        {
                            return MipiParBERTConfigE.Lane_4;
                        }
                    }
                }

                return MipiParBERTConfigE.Lane_1;
            }
        }

        /// <summary>
        /// Get the configured timing during calculation of the pattern.
        /// </summary>
        public MipiTimings MipiTiming
        {
            get
            {
                return m_MipiTimings;
            }
        }

        /// <summary>
        /// Get the configured timing after calculation of the pattern.
        /// </summary>
        public MipiTimings RealMipiTiming
        {
            get
            {
                return m_RealMipiTimings;
            }
        }

        /// <summary>
        /// Calculate the parameters for the pattern to match the timing parameters.
        /// </summary>
        public void CalculatePatternParameter(
            MipiTimings timings,
            bool coding89)
        {
            // Both fields take the same timings argument; the LP frequency of RealMipiTiming is
            // replaced at the end with the rate the hardware reaches.
            m_MipiTimings = timings;
            m_RealMipiTimings = timings;

            if (AwgMode)
            {
                // AWG path: refreshes the AWG parameters, lets m_InstrumentParameter derive the HS
                // rate and multiplier, and programs both generators with the same data rate; none
                // of the pattern-system calculation below runs.
                if (m_Awgs[0] is VFAgM8197A)
                {
                    m_WFGpos.Awg = m_Awgs[1].GetAwgParameter();
                }

                else
                {
                    m_WFGpos.Awg = m_Awgs[0].GetAwgParameter();
                }

                m_WFGneg.Awg = m_WFGpos.Awg;

                m_InstrumentParameter.CalculateAwgParameter(timings.HsFrequency, timings.LpFrequency, m_WFGpos.Awg);

                m_WFGneg.SetDataRate(m_InstrumentParameter.HsFrequency, m_InstrumentParameter.AwgMultiplier);
                m_WFGpos.SetDataRate(m_InstrumentParameter.HsFrequency, m_InstrumentParameter.AwgMultiplier);

                return;
            }

            // The flag passed to CalculateHsParbertParameter is false only when a P16GHz or P17GHz
            // HS data system is paired with a clock system.
            if (m_HsDataSystem != null
                && m_ClockSystem != null
                && (m_HsDataSystem.SpeedClass == BertSpeedClassE.P16GHz
                || m_HsDataSystem.SpeedClass == BertSpeedClassE.P17GHz))
            {
                m_InstrumentParameter.CalculateHsParbertParameter(timings.HsFrequency, false);
            }

            else
            {
                m_InstrumentParameter.CalculateHsParbertParameter(timings.HsFrequency, true);
            }

            // Raises the HS rate to at least 620 MHz by doubling it together with the bit
            // multiplicator, so each logical bit is repeated; e.g. 200 MHz becomes 800 MHz with
            // the multiplicator times 4. HsFrequency must be positive here, or the doubling never
            // reaches the bound.
            while (m_InstrumentParameter.HsFrequency < 620e6)
            {
                m_InstrumentParameter.HsBitMultiplicator *= 2;
                m_InstrumentParameter.HsFrequency *= 2;
            }

            // Calculate the LP parameters
            double y = m_InstrumentParameter.HsFrequency, g = timings.LpFrequency * 2;
            // z is the HS rate over twice the requested LP rate; e.g. 1 GHz and 10 MHz give z =
            // 50.
            double z = y / g;

            double min = 10;

            m_InstrumentParameter.LpBitMultiplicator = 1;

            int d;

            // d becomes the smallest power of two with y*d at least 3.375e8; when y already
            // reaches that value, d stays 1.
            for (d = 1; (y * d) < (2.0 * 1.6875e8); d *= 2)
            {
            }

            int best_m = 1;
            int m;

            // m becomes the smallest power of two with y/m*d at most 6.75e8; e.g. y = 1 GHz and d
            // = 1 give m = 2.
            for (m = 1; (y / m * d) > 2 * 3.375e8; m *= 2)
            {
            }

            // The bit multiplicator is z scaled by d/m and rounded: z = 50, m = 2 and d = 1 give
            // 25. The LP frequency set in this block is recomputed further down, so only the
            // divider, multiplier and bit multiplicator carry on from here.
            best_m = (int)System.Math.Round(z / m * d);

            m_InstrumentParameter.LpDivider = m;
            m_InstrumentParameter.LpBitMultiplicator = best_m;
            m_InstrumentParameter.LpMultiplier = d;

            m_InstrumentParameter.LpFrequency = m_InstrumentParameter.HsFrequency / m * d * best_m;

            // min is the gap between z and m*best_m/d; in the example above it is 0.
            min = System.Math.Abs(z - ((m * best_m) / (1.0 * d)));

            // When min is exactly 10, this branch recomputes the divider with d = 1, cancels
            // divider against multiplier so one of them becomes 1, and sets the bit multiplicator
            // by rounding the HS-to-LP ratio up.
            if (min == 10)
            {
                for (m = 1; ((m_InstrumentParameter.HsFrequency) / m) > 2 * 3.375e8; m *= 2)
                {
                }

                m_InstrumentParameter.LpDivider = m;

                d = 1;
                m_InstrumentParameter.LpMultiplier = d;

                if (m_InstrumentParameter.LpDivider <= m_InstrumentParameter.LpMultiplier)
                {
                    m_InstrumentParameter.LpMultiplier = m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider;
                    m_InstrumentParameter.LpDivider = 1;
                }

                else
                {
                    m_InstrumentParameter.LpDivider = m_InstrumentParameter.LpDivider / m_InstrumentParameter.LpMultiplier;
                    m_InstrumentParameter.LpMultiplier = 1;
                }

                m_InstrumentParameter.LpBitMultiplicator = (int)System.Math.Ceiling(m_InstrumentParameter.HsFrequency / (m_InstrumentParameter.LpDivider * 1.0) * m_InstrumentParameter.LpMultiplier / timings.LpFrequency / 2); // Update BitMultiplicator
            }

            // The LP hardware rate is HsFrequency*LpMultiplier/LpDivider, and the achieved LP bit
            // rate written back to timings is that rate over LpBitMultiplicator*2; e.g. 1 GHz / 2
            // = 500 MHz, then /25/2 = 10 MHz.
            m_InstrumentParameter.LpFrequency = m_InstrumentParameter.HsFrequency / (m_InstrumentParameter.LpDivider * 1.0) * m_InstrumentParameter.LpMultiplier;
            timings.LpFrequency = m_InstrumentParameter.LpFrequency / m_InstrumentParameter.LpBitMultiplicator / 2.0;

            // Finds the largest power-of-two factor that keeps the LP rate under 6.75e8 and
            // d*LpDivider*LpMultiplier under 1024. The loop stops at the first d that fails and
            // the next step halves it. At 100 MHz, d reaches 8 and is halved to 4, so the rate,
            // the multiplier and the bit multiplicator all grow by 4 and the LP bit rate stays the
            // same. At 500 MHz the loop stops at 2, which halves to 1, and nothing changes.
            for (d = 1; ((m_InstrumentParameter.LpFrequency * d) < (2 * 1.6875e8 * 2) && (d * m_InstrumentParameter.LpDivider * m_InstrumentParameter.LpMultiplier) < 1024); d *= 2)
            {
            }

            if (d > 1)
            {
                d = d / 2;

                m_InstrumentParameter.LpBitMultiplicator *= d;
                m_InstrumentParameter.LpMultiplier *= d;
                m_InstrumentParameter.LpFrequency *= d;
            }

            // LP pattern-system settings are derived from the final LP rate before any burst
            // length is sized from it.
            m_InstrumentParameter.CalculateLpParbertParameter(m_InstrumentParameter.LpFrequency);

            // Only these three modes get fixed pattern lengths here; in other modes the lengths on
            // m_InstrumentParameter are left as they were.
            if (timings.Mode == MipiModeE.BBF_Burst
                || timings.Mode == MipiModeE.BBF_Burst_Scaled
                || timings.Mode == MipiModeE.Forced_Init)
            {
                CalculateBurstLength(
                    timings);
            }

            // Reports the LP bit rate actually reached, which can differ from the requested one
            // after the multiplicator rounding.
            m_RealMipiTimings.LpFrequency = m_InstrumentParameter.LpFrequency / m_InstrumentParameter.LpBitMultiplicator / 2.0;
        }

        /// <summary>
        /// Sizes the HS and LP memories so both patterns cover the same time and each length is a
        /// multiple of its own system's mux; whenever both are doubled to reach that, LoopCount
        /// doubles too, counting the copies of the burst in the pattern.
        /// </summary>
        private void CalculateBurstLength(MipiTimings timings)
        {
            int hsBitCount;
            int lpBitCount;

            if (m_HsData == null)
            {
                hsBitCount = 0;
            }

            else
            {
                // hsBitCount counts the entries of the first HS data element; the formulas below
                // multiply it by 8, so each entry counts as a byte.
                hsBitCount = m_HsData[0].Length;
            }

            if (m_ManualLpFraming)
            {
                if (m_LpRawData == null
                    || m_LpRawData == "")
                {
                    lpBitCount = 0;
                }

                else
                {
                    // Raw LP data uses two characters per LP state, so the state count is half the
                    // string length.
                    lpBitCount = m_LpRawData.Length / 2;
                }
            }

            else
            {
                if (m_LpData == null
                    || m_LpData[0].Length == 0)
                {
                    lpBitCount = 0;
                }

                else
                {
                    // Framed LP data: 16 LP bits per entry of the first LP data element plus a
                    // fixed 16 + 5 bits; e.g. 4 entries give 85.
                    lpBitCount = (m_LpData[0].Length * 16) + 16 + 5;
                }
            }

            double timeDifference;
            int n1;
            int hsLpMultiplier;
            double n2;
            int m2;

            #region Standard Burst Timing

            // Standard burst time is the LP data plus two LP periods, the HS payload plus one
            // byte, all clock and HS transition times, and HsBitMultiplicator*2 HS periods;
            // T_HsExit and two more T_Lpx are added only with automatic LP framing.
            if (timings.Mode == MipiModeE.BBF_Burst)
            {
                if (hsBitCount > 0)
                {
                    timeDifference = ((lpBitCount + 2) * timings.T_Lpx)
                        + ((hsBitCount * 8) + 8) / timings.HsFrequency
                        + timings.T_ClockPrepare
                        + timings.T_ClockZero
                        + timings.T_ClockPre
                        + timings.T_HsPrepare
                        + timings.T_HsZero
                        + timings.T_HsTrail
                        + timings.T_ClkMiss
                        + timings.T_ClockPost
                        + timings.T_ClockTrail
                        + (m_InstrumentParameter.HsBitMultiplicator * 2 / m_InstrumentParameter.HsFrequency);

                    if (!m_ManualLpFraming)
                    {
                        timeDifference += timings.T_HsExit;
                    }

                    if (lpBitCount > 0 && !m_ManualLpFraming)
                    {
                        timeDifference += 2 * timings.T_Lpx;
                    }
                }

                else if (hsBitCount == 0 && lpBitCount > 0)
                {
                    timeDifference = (lpBitCount * timings.T_Lpx);

                    if (!m_ManualLpFraming)
                    {
                        timeDifference += 2 * timings.T_Lpx;
                    }
                }

                else
                {
                    // With neither HS nor LP data no burst length can be derived, so it throws.
                    throw new Exception("No data found!");
                }

                // Pattern might be too short for HS-DCC. Enlarge it!
                timeDifference *= 2;

                // n1 is the doubled burst time in HS clocks; it is then raised to a multiple of
                // the VFMath.kgV result for HS mux and LP divider, so n2 comes out as a whole
                // count of LP clocks.
                n1 = (int)System.Math.Round(timeDifference * (timings.HsFrequency * m_InstrumentParameter.HsBitMultiplicator));
                hsLpMultiplier = (int)VFMath.kgV(
                    m_InstrumentParameter.GetHsMux(),
                    m_InstrumentParameter.LpDivider);

                // Steps up by one; e.g. n1 = 1003 with a step of 8 becomes 1008.
                while (n1 % hsLpMultiplier != 0)
                {
                    n1++;
                }

                n2 = n1 * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider;

                if (hsBitCount > 0)
                {
                    m2 = (int)System.Math.Round(n2);

                    m_InstrumentParameter.LoopCount = 1;

                    // Doubles both lengths together until each fits its mux, so the HS/LP ratio is
                    // kept; e.g. m2 = 250 with an LP mux of 4 becomes 500 and LoopCount becomes 2.
                    while (
                        m2 % m_InstrumentParameter.GetLpMux() != 0
                        || n1 % m_InstrumentParameter.GetHsMux() != 0)
                    {
                        m2 *= 2;
                        n1 *= 2;

                        m_InstrumentParameter.LoopCount *= 2;
                    }
                }

                else
                {
                    m_InstrumentParameter.LoopCount = 1;

                    // LP-only burst: the LP length comes straight from LP bits times
                    // LpBitMultiplicator, and the HS length from scaling it by
                    // LpDivider/LpMultiplier rather than from the doubled time estimate.
                    m2 = lpBitCount * m_InstrumentParameter.LpBitMultiplicator;
                    timeDifference = m2 * (m_InstrumentParameter.LpDivider) / (m_InstrumentParameter.LpMultiplier);

                    n1 = (int)System.Math.Round(timeDifference);

                    while (
                        m2 % m_InstrumentParameter.GetLpMux() != 0
                        || n1 % m_InstrumentParameter.GetHsMux() != 0)
                    {
                        m2 *= 2;
                        n1 *= 2;

                        m_InstrumentParameter.LoopCount *= 2;
                    }
                }

                m_InstrumentParameter.LpPatternLength = m2;
                m_InstrumentParameter.HsPatternLength = n1;
            }

            #endregion

            #region Simple Burst

            // Scaled burst leaves out the clock-lane timings. Without LP data it adds one T_Lpx
            // and T_HsExit, and automatic framing still adds two T_Lpx. The sizing then follows
            // the standard burst.
            if (m_MipiTimings.Mode == MipiModeE.BBF_Burst_Scaled)
            {
                if (lpBitCount > 0 && hsBitCount > 0)
                {
                    timeDifference = ((lpBitCount + 1) * timings.T_Lpx)
                        + ((hsBitCount * 8) + 8) / timings.HsFrequency
                        + timings.T_HsPrepare
                        + timings.T_HsZero
                        + timings.T_HsTrail;

                    if (!m_ManualLpFraming)
                    {
                        timeDifference += 2 * timings.T_Lpx;
                    }
                }

                else if (lpBitCount == 0 && hsBitCount > 0)
                {
                    timeDifference = (timings.T_Lpx)
                        + ((hsBitCount * 8) + 8) / timings.HsFrequency
                        + timings.T_HsPrepare
                        + timings.T_HsZero
                        + timings.T_HsTrail
                        + timings.T_HsExit;
                }

                else if (hsBitCount == 0 && lpBitCount > 0)
                {
                    timeDifference = (lpBitCount * timings.T_Lpx);

                    if (!m_ManualLpFraming)
                    {
                        timeDifference += 2 * timings.T_Lpx;
                    }
                }

                else
                {
                    throw new System.Exception("No data found!");
                }

                timeDifference *= 2;

                n1 = (int)System.Math.Round(timeDifference * (timings.HsFrequency * m_InstrumentParameter.HsBitMultiplicator));
                hsLpMultiplier = (int)VFMath.kgV(
                    m_InstrumentParameter.GetHsMux(),
                    m_InstrumentParameter.LpDivider);

                while (n1 % hsLpMultiplier != 0)
                {
                    n1++;
                }

                n2 = n1 * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider;
                m2 = (int)System.Math.Round(n2);

                m_InstrumentParameter.LoopCount = 1;

                while (
                    m2 % m_InstrumentParameter.GetLpMux() != 0
                    || n1 % m_InstrumentParameter.GetHsMux() != 0)
                {
                    m2 *= 2;
                    n1 *= 2;

                    m_InstrumentParameter.LoopCount *= 2;
                }

                m_InstrumentParameter.LpPatternLength = m2;
                m_InstrumentParameter.HsPatternLength = n1;
            }

            #endregion

            #region Look Ahead Burst Timing

            if (m_MipiTimings.Mode == MipiModeE.Forced_Init)
            {
                // Forced init starts from the LP bits the HS part takes, then adds the LP data
                // bits and the LP/HS timing adjustment in LP bits, which can be negative.
                int lpCount = (int)CalculateHSLpBits();
                int hsCount;

                if (lpBitCount > 0)
                {
                    lpCount += lpBitCount *
                        m_InstrumentParameter.LpBitMultiplicator;
                }

                lpCount += (int)System.Math.Round(
                    m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency);

                // Align
                m_InstrumentParameter.LpFillBitLength = 0;

                // Pads the LP count up to a multiple of LpMultiplier and records the padding; e.g.
                // 101 with multiplier 4 becomes 104 with 3 fill bits.
                while (lpCount % m_InstrumentParameter.LpMultiplier != 0)
                {
                    lpCount++;
                    m_InstrumentParameter.LpFillBitLength++;
                }

                // hsCount covers the same time as lpCount; doubling both keeps that ratio while
                // making hsCount a multiple of the HS mux.
                hsCount = (int)System.Math.Round(lpCount *
                    m_InstrumentParameter.HsFrequency / m_InstrumentParameter.LpFrequency);

                while (hsCount % m_InstrumentParameter.GetHsMux() != 0)
                {
                    hsCount *= 2;
                    lpCount *= 2;
                }

                m_InstrumentParameter.LpPatternLength = lpCount;
                m_InstrumentParameter.HsPatternLength = hsCount;
                m_InstrumentParameter.LoopCount = 1;
                // The second pattern holds only the HS payload, bytes*8 scaled by the HS bit
                // multiplicator; with no HS data the method returns and the second lengths are not
                // set.
                hsBitCount = hsBitCount * 8 * m_InstrumentParameter.HsBitMultiplicator;

                if (hsBitCount == 0)
                {
                    return;
                }

                // As in the burst modes, each doubling to reach a mux multiple doubles LoopCount.
                while (hsBitCount % m_InstrumentParameter.GetHsMux() != 0)
                {
                    hsBitCount *= 2;
                    m_InstrumentParameter.LoopCount *= 2;
                }

                lpBitCount = (hsBitCount * m_InstrumentParameter.LpMultiplier);

                while (lpBitCount % m_InstrumentParameter.GetLpMux() != 0)
                {
                    hsBitCount *= 2;
                    m_InstrumentParameter.LoopCount *= 2;
                    lpBitCount *= 2;
                }

                // Throws before storing anything if either second-pattern length exceeds the
                // memory of its system.
                if (lpBitCount > m_InstrumentParameter.LpMemorySize
                    || hsBitCount > m_InstrumentParameter.HsMemorySize)
                {
                    throw new System.Exception("Not enough memory for this combination.");
                }

                // Doubles the HS length until it is at least 1024 bits.
                while (hsBitCount < 1024)
                {
                    hsBitCount *= 2;
                }

                m_InstrumentParameter.LpPatternLength2 = lpBitCount;
                m_InstrumentParameter.HsPatternLength2 = hsBitCount;
            }

            #endregion
        }

        /// <summary>
        /// Raises hsBitCount through ref until it converts exactly to a whole LP count, then
        /// returns that count. With HS at 1 GHz, LP at 250 MHz and 10 HS bits: 10 gives round(2.5)
        /// = 2 (Math.Round rounds halves to even), and 2*4 = 8. Then 11 gives 3 and 12, and 12
        /// gives 3 and 12, so the method returns 3 and leaves hsBitCount at 12. The stop test is
        /// exact floating-point equality.
        /// </summary>
        private int CalculateLpHsBits(ref int hsBitCount)
        {
            int lpBitCount;

            while (true)
            {
                lpBitCount = (int)System.Math.Round(
                        hsBitCount / m_InstrumentParameter.HsFrequency
                        * m_InstrumentParameter.LpFrequency);

                if ((lpBitCount * m_InstrumentParameter.HsFrequency / m_InstrumentParameter.LpFrequency) == hsBitCount)
                {
                    break;
                }

                hsBitCount++;
            }

            return lpBitCount;
        }

        /// <summary>
        /// Converts an LP bit count to the rounded HS bit count of equal duration; e.g. 25 LP bits
        /// at 10 MHz with HS at 1 GHz give 2500.
        /// </summary>
        private int CalculateHsLpBits(int lpBitCount)
        {
            return (int) System.Math.Round(
                            lpBitCount / m_InstrumentParameter.LpFrequency
                            * m_InstrumentParameter.HsFrequency);
        }

        /// <summary>
        /// Returns the time the HS part takes, in unrounded LP bits: in BBF_Burst the payload plus
        /// one byte scaled by the HS bit multiplicator, plus HS zero, prepare, trail and clock-miss
        /// times; in other modes only one byte and no trail.
        /// </summary>
        private double CalculateHSLpBits()
        {
            int hsBitCount;

            if (m_HsData == null)
            {
                hsBitCount = 0;
            }

            else
            {
                hsBitCount = m_HsData[0].Length;
            }

            double lpBitCount;

            if (m_MipiTimings.Mode == MipiModeE.BBF_Burst)
            {
                lpBitCount = (((hsBitCount * 8) + 8) * m_InstrumentParameter.LpFrequency / m_InstrumentParameter.HsFrequency)
                    * m_InstrumentParameter.HsBitMultiplicator
                    + (m_MipiTimings.T_HsZero + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsTrail + m_MipiTimings.T_ClkMiss)
                        * m_InstrumentParameter.LpFrequency;
            }

            else
            {
                lpBitCount = (((8) * m_InstrumentParameter.LpFrequency / m_InstrumentParameter.HsFrequency)
                        * m_InstrumentParameter.HsBitMultiplicator)
                    + (m_MipiTimings.T_HsZero + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_ClkMiss)
                        * m_InstrumentParameter.LpFrequency;
            }
            return lpBitCount;
        }

        /// <summary>
        /// Not supported in AWG mode, which throws. The values go both into m_Setting and into the
        /// working fields, and the rise time becomes the spike calibration parameter.
        /// </summary>
        public void SetSpikeMode(bool escSpikes, int count, int width, double riseTime)
        {
            if (m_AwgMode)
            {
                throw new System.Exception("This method is not supported for the AWG");
            }

            m_Setting.SpikeCount = count;
            m_Setting.SpikeWidth = width;
            m_Setting.SpikeEscape = escSpikes;
            m_Setting.SpikeRiseTime = riseTime;

            m_SpikeCount = count;
            m_SpikeWidth = width;
            m_SpikeEscape = escSpikes;
            m_SpikeCalParameter = riseTime;
        }

        /// <summary>
        /// In AWG mode the spike is always one bit wide and escaped; without usable calibration the
        /// energy itself becomes the calibration parameter, and otherwise the first calibration
        /// table turns threshold difference and energy into a rise time.
        /// </summary>
        public void SetSpikeEnergy(int count, double thresholdDifference, double energy, bool calibrated)
        {
            if (m_AwgMode)
            {
                m_SpikeCount = count;
                m_SpikeWidth = 1;
                m_SpikeEscape = true;
                m_SpikeEnergy = energy;
                m_SpikeThresholdDifference = thresholdDifference;
                m_SpikeEscape = true;

                // Calibration counts as unusable when it is absent, when calibrated is false, or
                // when there are two tables and the first has CountInitialY of 2.
                if (m_eSpikeCalibration == null
                    || !calibrated
                    || (m_eSpikeCalibration.Length == 2 && m_eSpikeCalibration[0].CountInitialY == 2))
                {
                    m_SpikeCalParameter = m_SpikeEnergy;
                    return;
                }

                m_SpikeWidth = 1;

                double _riseTime;

                if (!m_eSpikeCalibration[0].GetInitialX(thresholdDifference, energy, out _riseTime))
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid eSpike calibration data for 1-bit spike");
                }

                m_SpikeCalParameter = _riseTime;
            }

            else
            {
                // Outside AWG mode nothing changes unless calibrated is true; count, threshold and
                // energy are not stored on this path.
                if (calibrated)
                {
                    if (m_eSpikeCalibration.Length == 2 && m_eSpikeCalibration[0].CountInitialY == 2)
                    {
                        throw new Exception("No e-Spike calibration data available.");
                    }

                    m_SpikeWidth = 1;

                    double _riseTime;

                    if (!m_eSpikeCalibration[0].GetInitialX(thresholdDifference, energy, out _riseTime))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid eSpike calibration data for 1-bit spike");
                    }

                    // The one-bit rise time is capped at 4.5 ns; below 0.5 ns the spike becomes
                    // two bits wide, and the second table gives a rise time clamped to 0.5–4.5 ns.
                    if (_riseTime > 4.5e-9)
                    {
                        _riseTime = 4.5e-9;
                    }

                    if (_riseTime < 0.5e-9)
                    {
                        // it's a two bit spike
                        m_SpikeWidth = 2;

                        if (!m_eSpikeCalibration[1].GetInitialX(thresholdDifference, energy, out _riseTime))
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid eSpike calibration data for 2-bit spike");
                        }

                        if (_riseTime < 0.5e-9)
                        {
                            _riseTime = 0.5e-9;
                        }

                        if (_riseTime > 4.5e-9)
                        {
                            _riseTime = 4.5e-9;
                        }
                    }

                    m_SpikeCalParameter = _riseTime;
                }
            }
        }

        /// <summary>
        /// Only a negative LpHsTimingAdjustment gives the LP system a trigger delay, equal to its
        /// magnitude and capped at 360 ns; e.g. -100 ns gives 100 ns, -500 ns gives 360 ns, and
        /// zero or positive values give 0.
        /// </summary>
        private void ApplyTriggerDelay()
        {
            double delay = 0.0;

            if (m_InstrumentParameter.LpHsTimingAdjustment < 0)
            {
                delay = -m_InstrumentParameter.LpHsTimingAdjustment;

                if (delay > 360e-9)
                {
                    delay = 360e-9;
                }
            }

            if (m_LpDataSystem != null)
            {
                m_LpDataSystem.SetTriggerDelay(delay);
            }
        }

        /// <summary>
        /// Appends one LP state lasting hsBitCount HS bits to every lane; lane 0 is the clock lane,
        /// and each data lane from index 1 gets the state when selected and LP11 otherwise.
        /// </summary>
        public void AddLpHsState(MipiLpCodingE state, MipiChannelE channel, bool continousClock, int hsBitCount, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            if (continousClock)
            {
                int align;

                // With a continuous clock the count must be a multiple of HsBitMultiplicator, so
                // the remainder goes through ShiftPattern first; e.g. 37 with multiplicator 4
                // gives align 1 and leaves 36.
                if (hsBitCount % m_InstrumentParameter.HsBitMultiplicator != 0)
                {
                    align = 0;

                    while ((hsBitCount - align) % m_InstrumentParameter.HsBitMultiplicator != 0)
                    {
                        align++;
                    }

                    ShiftPattern(align, lpDataList, hsDataList);
                    hsBitCount -= align;
                }

                // The clock lane then gets HS clock data sized in logical clock bits instead of
                // the LP state.
                int hsDccBitCount = hsBitCount / m_InstrumentParameter.HsBitMultiplicator;

                AddHsClockData(ref hsDccBitCount, lpDataList[0], hsDataList[0], false);
            }

            else
            {
                if (channel == MipiChannelE.Clock || channel == MipiChannelE.All)
                {
                    AddLpHsState(state, hsBitCount, lpDataList[0], hsDataList[0]);
                }

                else
                {
                    AddLpHsState(MipiLpCodingE.Lp11, hsBitCount, lpDataList[0], hsDataList[0]);
                }
            }

            for (int i = 1; i < hsDataList.Count; i++)
            {
                // A single-lane selection matches when the numeric value of the MipiChannelE
                // equals the list index i.
                if (channel == (MipiChannelE)i
                    || channel == MipiChannelE.All
                    || channel == MipiChannelE.Data)
                {
                    AddLpHsState(state, hsBitCount, lpDataList[i], hsDataList[i]);
                }

                else
                {
                    AddLpHsState(MipiLpCodingE.Lp11, hsBitCount, lpDataList[i], hsDataList[i]);
                }
            }
        }

        /// <summary>
        /// Appends p HS bits of LP11 to all lanes, then rotates each builder so the new tail moves
        /// to the front. It calls the list overload with a non-continuous clock, so ShiftPattern is
        /// not entered again. Lengths are read from lane 0 only, so every lane must have the same
        /// LP and HS length before the call.
        /// </summary>
        private void ShiftPattern(int p, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            int lpLength = lpDataList[0].Length;
            int hsLength = hsDataList[0].Length;

            AddLpHsState(MipiLpCodingE.Lp11, MipiChannelE.All, false, p, lpDataList, hsDataList);

            foreach (StringBuilder lpData in lpDataList)
            {
                string temp = lpData.ToString();

                lpData.Remove(0, lpData.Length);
                // e.g. "ABCxy", where "ABC" was there before, becomes "xyABC".
                lpData.Append(temp.Substring(lpLength) + temp.Substring(0, lpLength));
            }

            foreach (StringBuilder hsData in hsDataList)
            {
                string temp = hsData.ToString();

                hsData.Remove(0, hsData.Length);
                hsData.Append(temp.Substring(hsLength) + temp.Substring(0, hsLength));
            }
        }

        /// <summary>
        /// Adds hsBitCount HS bits, each written as "00", after AlignBits adjusts the count. It
        /// then appends LP code copies, four characters per LP bit, until the LP side lasts as long
        /// as the HS side.
        /// </summary>
        public void AddLpHsState(MipiLpCodingE state, int hsBitCount, StringBuilder lpData, StringBuilder hsData)
        {
            // A state not handled by the switch leaves code empty, so only HS bits are added.
            string code = "";
            int i, n, j;

            switch (state)
            {
                case MipiLpCodingE.Lp00:
                    code = LP00;
                    break;

                case MipiLpCodingE.Lp01:
                    code = LP01;
                    break;

                case MipiLpCodingE.Lp10:
                    code = LP10;
                    break;

                case MipiLpCodingE.Lp11:
                    code = LP11;
                    break;

                case MipiLpCodingE.LpVm:
                    code = LPVM;
                    break;
            }

            AlignBits(ref hsBitCount);

            for (i = 0; i < hsBitCount; i++)
            {
                if (state == MipiLpCodingE.LpVm)
                {
                    hsData.Append("00");
                }

                else
                {
                    hsData.Append("00");
                }
            }

            // n is the number of LP bits the whole HS side needs, minus those already present.
            // Example: 2000 HS characters are 1000 bits, which take 1 µs at 1 GHz; at 100 MHz that
            // is 100 LP bits, and with 80 already there, n = 20. A negative n appends nothing.
            n = (int)System.Math.Round((hsData.Length / 2) / (m_InstrumentParameter.HsFrequency) * m_InstrumentParameter.LpFrequency) - (lpData.Length / 4);

            for (j = 0; j < n; j++)
            {
                lpData.Append(code);
            }
        }

        /// <summary>
        /// Writes a raw LP sequence. With a continuous clock the clock lane gets HS clock data of
        /// the same duration; otherwise it takes the sequence when Clock or All is selected. Data
        /// lanes take it when selected, and every other lane idles in LP11 for the same time.
        /// </summary>
        private void AddLpStates(
            string lpRawData,
            MipiChannelE channel,
            bool continousClock,
            List<StringBuilder> lpDataList,
            List<StringBuilder> hsDataList)
        {
            if (continousClock)
            {
                int hsDccBitCount = CalculateHsLpBits(lpRawData.Length / 2 * m_InstrumentParameter.LpBitMultiplicator) / m_InstrumentParameter.HsBitMultiplicator;

                AddHsClockData(ref hsDccBitCount, lpDataList[0], hsDataList[0], false);
            }

            else
            {
                if (channel == MipiChannelE.Clock || channel == MipiChannelE.All)
                {
                    string lpRawDataShort = lpRawData;

                    if (channel == MipiChannelE.All)
                    {
                        // For All, the clock lane keeps only the first six characters (three LP
                        // states) and pads with "00" pairs back to the original length.
                        lpRawDataShort = lpRawData.Substring(0, 6);

                        while (lpRawDataShort.Length < lpRawData.Length)
                        {
                            lpRawDataShort += "00";
                        }
                    }

                    AddLpStates(lpRawDataShort, lpDataList[0], hsDataList[0]);
                }

                else
                {
                    AddLpHsState(MipiLpCodingE.Lp11,
                        CalculateHsLpBits(lpRawData.Length / 2 * m_InstrumentParameter.LpBitMultiplicator),
                        lpDataList[0],
                        hsDataList[0]);
                }
            }

            // Data lanes are counted from 0 up to m_Channels and written at list position i + 1,
            // after the clock lane.
            for (int i = 0; i < m_Channels; i++)
            {
                if (i == 0 && channel == MipiChannelE.Data0
                    || i == 1 && channel == MipiChannelE.Data1
                    || i == 2 && channel == MipiChannelE.Data2
                    || i == 3 && channel == MipiChannelE.Data3
                    || i == 4 && channel == MipiChannelE.Data4
                    || i == 5 && channel == MipiChannelE.Data5
                    || i == 6 && channel == MipiChannelE.Data6
                    || i == 7 && channel == MipiChannelE.Data7
                    || i == 8 && channel == MipiChannelE.Data8
                    || i == 9 && channel == MipiChannelE.Data9
                    || channel == MipiChannelE.All
                    || channel == MipiChannelE.Data)
                {
                    AddLpStates(lpRawData, lpDataList[i + 1], hsDataList[i + 1]);
                }

                else
                {
                    AddLpHsState(MipiLpCodingE.Lp11,
                        CalculateHsLpBits((lpRawData.Length / 2) * m_InstrumentParameter.LpBitMultiplicator),
                        lpDataList[i + 1],
                        hsDataList[i + 1]);
                }
            }
        }

        /// <summary>
        /// Repeats each two-character pair's LP code LpBitMultiplicator times; a pair not in the
        /// switch repeats the previous code, starting from LP11. For example, "0011" with
        /// multiplicator 3 gives three LP00 and then three LP11. The HS side gets HS bits for the
        /// same total duration.
        /// </summary>
        private void AddLpStates(string lpRawData, StringBuilder lpData, StringBuilder hsData)
        {
            int lpCount = (lpRawData.Length / 2) * m_InstrumentParameter.LpBitMultiplicator;
            string code = LP11;
            int hsCount = CalculateHsLpBits(lpCount);

            for (int i = 0; i < lpRawData.Length; i += 2)
            {
                string bits = lpRawData.Substring(i, 2);

                switch (bits)
                {
                    case "00":
                        code = LP00;
                        break;

                    case "01":
                        code = LP01;
                        break;

                    case "10":
                        code = LP10;
                        break;

                    case "11":
                        code = LP11;
                        break;
                }

                for (int j = 0; j < m_InstrumentParameter.LpBitMultiplicator; j++)
                {
                    lpData.Append(code);
                }
            }

            for (int j = 0; j < hsCount; j++)
            {
                hsData.Append("00");
            }
        }

        /// <summary>
        /// Appends lpBitCount LP11 bits and HS bits for the same time, corrected by
        /// CalculateTimingDifference plus hsLpTimingDifference converted to HS bits at HsFrequency
        /// and never below zero; returns the timing difference for the counts actually written.
        /// </summary>
        public double AddLp11(
            double hsLpTimingDifference,
            int lpBitCount,
            StringBuilder lpData,
            StringBuilder hsData)
        {
            int hsBitCount = CalculateHsLpBits(lpBitCount);
            double diff = CalculateTimingDifference(lpBitCount, hsBitCount);

            hsBitCount += (int)System.Math.Round((diff + hsLpTimingDifference) * m_InstrumentParameter.HsFrequency);

            if (hsBitCount < 0)
            {
                hsBitCount = 0;
            }

            for (int i = 0; i < hsBitCount; i++)
            {
                hsData.Append("00");
            }

            for (int i = 0; i < lpBitCount; i++)
            {
                lpData.Append(LP11);
            }

            return CalculateTimingDifference(lpBitCount, hsBitCount);
        }

        #endregion // Public Procedures

        #region Bus Layout

        public MipiBusLayout BusLayout
        {
            get
            {
                return m_MipiBusLayout;
            }

            set
            {
                m_MipiBusLayout = value;
            }
        }

        #endregion // Bus Layout

        #region Other Properties

        public double DefaultCableSkew
        {
            get
            {
                return m_DefaultCableSkew;
            }
        }

        #endregion // Other Properties
    }
}
