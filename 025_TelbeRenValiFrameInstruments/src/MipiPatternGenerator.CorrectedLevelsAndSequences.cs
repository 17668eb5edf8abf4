/*
 * Converts requested MIPI line levels into the values the generator is programmed with, and builds
 * the sequence strings and delay settings used outside AWG mode. GetCorrectedLevels scales the
 * levels for the switch, for interference doubling, for the calibration tables and for HS
 * attenuation, and returns a new set of levels. GenerateFrameSequence walks m_GeneratedSequence
 * block by block and nests LOOP, SEQ and BLOCK groups. For LP output it first emits start, padding
 * and idle blocks and passes the leftover timing to ApplyLpSkewCorrection. Building LP frames
 * therefore changes instrument delay offsets and m_RealMipiTimings, and skew-calibration blocks
 * overwrite their LoopCounter entries. The GenerateSequence overloads build single-block infinite
 * loops, and the builders and ApplyLpSkewCorrection throw in AWG mode.
 */
using System;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// The caller's levels pass through five stages in a fixed order: switch attenuation,
        /// aggressor or interference doubling, interference calibration, per-line calibration with
        /// common-mode conversion, and HS attenuation. The doubling must come before the table
        /// lookups, because the tables are queried with the already doubled values. The p and n
        /// halves of every level are corrected independently, and each calibration table is
        /// optional: when a table is missing or a lookup fails, the raw level passes through.
        /// </summary>
        protected virtual MipiLevels GetCorrectedLevels(string testChannel, MipiLevels levels, bool useCalibration)
        {
            MipiLevels calLevels = new MipiLevels();
            double dY = 0;
            VFCalTable1dim cal1DiffAmpl = null;
            VFCalTable1dim cal1LowLevelHs = null;
            VFCalTable2dim cal2LowLevelLp = null;
            VFCalTable2dim cal2HighLevelLp = null;
            VFCalTable1dim cal1VcmLp = null;
            VFCalTable1dim cal1DiffAmplN = null;
            VFCalTable1dim cal1LowLevelHsN = null;
            VFCalTable2dim cal2LowLevelLpN = null;
            VFCalTable2dim cal2HighLevelLpN = null;
            VFCalTable1dim cal1VcmLpN = null;
            bool isAggressor = false;

            // Each level is divided by the switch factor, so a factor of 0.5 would double the
            // programmed value, for example 0.6 becomes 1.2. Differential amplitudes use their own
            // factor, m_SwitchDiffAttenuation.
            if (m_SwitchAvailable)
            {
                levels.V_CMTXn = levels.V_CMTXn / m_SwitchAttenuation;
                levels.V_CMTXp = levels.V_CMTXp / m_SwitchAttenuation;
                levels.V_ODn = levels.V_ODn / m_SwitchDiffAttenuation;
                levels.V_ODp = levels.V_ODp / m_SwitchDiffAttenuation;
                levels.V_OHn = levels.V_OHn / m_SwitchAttenuation;
                levels.V_OHp = levels.V_OHp / m_SwitchAttenuation;
                levels.V_OLn = levels.V_OLn / m_SwitchAttenuation;
                levels.V_OLp = levels.V_OLp / m_SwitchAttenuation;
            }

            if (testChannel.Equals(m_InterferenceChannel))
            {
                isAggressor = true;
            }

            // Outside AWG mode, the channel that is the interference channel always has its
            // differential amplitude doubled. Its common-mode and high and low levels are doubled
            // only when the switch is present.
            if (isAggressor && !m_AwgMode)
            {
                if (m_SwitchAvailable)
                {
                    levels.V_CMTXn = levels.V_CMTXn * 2;
                    levels.V_CMTXp = levels.V_CMTXp * 2;

                    levels.V_OHp = levels.V_OHp * 2;
                    levels.V_OHn = levels.V_OHn * 2;
                    levels.V_OLp = levels.V_OLp * 2;
                    levels.V_OLn = levels.V_OLn * 2;
                }
                levels.V_ODp = levels.V_ODp * 2;
                levels.V_ODn = levels.V_ODn * 2;
            }

            // This doubles the LP levels of only the p line when the interference channel names
            // this test channel and ends in "p", for example "Data1p" for "Data1", and also
            // whenever the interference channel is exactly "calibration". V_CMTXp joins the
            // doubling only when no switch is present.
            if (!m_AwgMode && m_InterferenceChannel != null)
            {
                if ((m_InterferenceChannel.Contains(testChannel) && m_InterferenceChannel.EndsWith("p"))
                    || m_InterferenceChannel.Equals("calibration"))
                {
                    levels.V_OLp = levels.V_OLp * 2;
                    levels.V_OHp = levels.V_OHp * 2;

                    if (!m_SwitchAvailable)
                    {
                        levels.V_CMTXp = levels.V_CMTXp * 2;
                    }
                }
            }

            // This is the n-line twin of the previous block, except that the "calibration" name
            // does not trigger it.
            if (!m_AwgMode && m_InterferenceChannel != null)
            {
                if (m_InterferenceChannel.Contains(testChannel) && m_InterferenceChannel.EndsWith("n"))
                {
                    levels.V_OLn = levels.V_OLn * 2;
                    levels.V_OHn = levels.V_OHn * 2;
                    if (!m_SwitchAvailable)
                    {
                        levels.V_CMTXn = levels.V_CMTXn * 2;
                    }
                }
            }

            if (useCalibration)
            {
                // The index selects this channel's pair of entries in the per-line calibration
                // arrays.
                int index = m_MipiBusLayout.GetCalibrationIndex(testChannel);
                    // Each channel owns two adjacent entries in every table: index*2 for the p
                    // line and index*2+1 for the n line. The check requires both entries to be
                    // present in every table.
                    if (
                        m_DiffAmplCalibrationHsOutput != null && m_DiffAmplCalibrationHsOutput.Length > index * 2 + 1
                        && m_LowLevelCalibrationHsOutput != null && m_LowLevelCalibrationHsOutput.Length > index * 2 + 1
                        && m_LowLevelCalibrationLpOutput != null && m_LowLevelCalibrationLpOutput.Length > index * 2 + 1
                        && m_HighLevelCalibrationLpOutput != null && m_HighLevelCalibrationLpOutput.Length > index * 2 + 1
                        && m_VicmCalibrationLpOutput != null && m_VicmCalibrationLpOutput.Length > index * 2 + 1
                        )
                    {

                        // Interference tables replace the LP levels before the normal per-line
                        // lookups, so those lookups see the interference-calibrated values. This
                        // happens only when the interference channel starts with the test channel
                        // name and ends in p or n.
                        if (m_InterferenceChannel != null && m_InterferenceChannel.StartsWith(testChannel))
                        {

                            if (m_InterferenceChannel.EndsWith("p") || m_InterferenceChannel.EndsWith("n"))
                            {
                                string calibrationType;
                                // Data channels are renumbered from zero after the clock entries.
                                // For example, with ActiveBusses 2 and a calibration index of 3,
                                // the table name is "Data1". Clock channels use their calibration
                                // index unchanged.
                                if (testChannel.StartsWith("Data"))
                                {
                                    calibrationType = "Data" + (BusLayout.GetCalibrationIndex(testChannel) - BusLayout.ActiveBusses);
                                }
                                else
                                {
                                    calibrationType = "Clock" + BusLayout.GetCalibrationIndex(testChannel);
                                }

                                // Only element [0] of each returned array is used. The low-level
                                // table also corrects the common-mode level when no switch is
                                // present.
                                VFCalTable1dim[] lowLevelInterference = (VFCalTable1dim[])GetCalibrationTable(calibrationType, MipiCalibrationTypeE.LowLevelLpInterference);
                                VFCalTable1dim[] highLevelInterference = (VFCalTable1dim[])GetCalibrationTable(calibrationType, MipiCalibrationTypeE.HighLevelLpInterference);

                                // Both tables must be present for the [0] lookups to succeed.
                                if (lowLevelInterference != null && highLevelInterference != null)
                                {
                                    if (m_InterferenceChannel.EndsWith("p"))
                                    {

                                        lowLevelInterference[0].GetInitialY(levels.V_OLp, out dY);
                                        levels.V_OLp = dY;

                                        highLevelInterference[0].GetInitialY(levels.V_OHp, out dY);
                                        levels.V_OHp = dY;

                                        if (!m_SwitchAvailable)
                                        {
                                            lowLevelInterference[0].GetInitialY(levels.V_CMTXp, out dY);
                                            levels.V_CMTXp = dY;
                                        }
                                    }
                                    else
                                    {
                                        lowLevelInterference[0].GetInitialY(levels.V_OLn, out dY);
                                        levels.V_OLn = dY;

                                        highLevelInterference[0].GetInitialY(levels.V_OHn, out dY);
                                        levels.V_OHn = dY;

                                        if (!m_SwitchAvailable)
                                        {
                                            lowLevelInterference[0].GetInitialY(levels.V_CMTXn, out dY);
                                            levels.V_CMTXn = dY;
                                        }
                                    }
                                }
                            }
                        }
                        cal1DiffAmpl = m_DiffAmplCalibrationHsOutput[index * 2];
                        cal1LowLevelHs = m_LowLevelCalibrationHsOutput[index * 2];
                        cal2LowLevelLp = m_LowLevelCalibrationLpOutput[index * 2];
                        cal2HighLevelLp = m_HighLevelCalibrationLpOutput[index * 2];
                        cal1VcmLp = m_VicmCalibrationLpOutput[index * 2];

                        cal1DiffAmplN = m_DiffAmplCalibrationHsOutput[index * 2 + 1];
                        cal1LowLevelHsN = m_LowLevelCalibrationHsOutput[index * 2 + 1];
                        cal2LowLevelLpN = m_LowLevelCalibrationLpOutput[index * 2 + 1];
                        cal2HighLevelLpN = m_HighLevelCalibrationLpOutput[index * 2 + 1];
                        cal1VcmLpN = m_VicmCalibrationLpOutput[index * 2 + 1];

                        double lowLevelCorrectionP;
                        if (cal1LowLevelHs.Count == 0 || !cal1LowLevelHs.GetInitialY(0.05, out lowLevelCorrectionP))
                        {
                            lowLevelCorrectionP = 0;
                        }
                        double lowLevelCorrectionN;
                        if (cal1LowLevelHsN.Count == 0 || !cal1LowLevelHsN.GetInitialY(0.05, out lowLevelCorrectionN))
                        {
                            lowLevelCorrectionN = 0;
                        }
                        // The corrected differential amplitude is whatever GetInitialX returns for
                        // the requested V_ODp. An empty table or a failed lookup keeps the
                        // requested amplitude.
                        if (cal1DiffAmpl.Count > 0 && cal1DiffAmpl.GetInitialX(levels.V_ODp, out dY))
                        {
                            calLevels.V_ODp = dY;
                        }
                        else
                        {
                            calLevels.V_ODp = levels.V_ODp;
                        }

                        // The two-dimensional low-level table is keyed by the high level and then
                        // the low level, and it is used only when it has more than two X points.
                        // Both this lookup and the high-level lookup below read the uncorrected
                        // levels, so neither result feeds the other and their order does not
                        // matter.
                        if (cal2LowLevelLp.CountX > 2 && cal2LowLevelLp.GetInitialY(levels.V_OHp, levels.V_OLp, out dY))
                        {
                            calLevels.V_OLp = dY;
                        }
                        else
                        {
                            calLevels.V_OLp = levels.V_OLp;
                        }

                        if (cal2HighLevelLp.CountX > 2 && cal2HighLevelLp.GetInitialY(levels.V_OLp, levels.V_OHp, out dY))
                        {
                            calLevels.V_OHp = dY;
                        }
                        else
                        {
                            calLevels.V_OHp = levels.V_OHp;
                        }

                        double lowLevelCorrectionHsP;
                        if (cal1LowLevelHs.Count > 0 && cal1LowLevelHs.GetInitialY(calLevels.V_ODp, out lowLevelCorrectionHsP))
                        {
                            lowLevelCorrectionHsP -= lowLevelCorrectionP;
                        }
                        else
                        {
                            lowLevelCorrectionHsP = 0;
                        }
                        lowLevelCorrectionHsP = 0;

                        // With a switch or in AWG mode, the common-mode target is half the
                        // requested value, for example 0.4 gives 0.2. Otherwise the target is the
                        // common mode minus the differential amplitude, for example 0.4 - 0.2 =
                        // 0.2. The fallback uses the same formula without the table.
                        if (m_SwitchAvailable || m_AwgMode)
                        {
                            if (cal1VcmLp.Count > 0 && cal1VcmLp.GetInitialX(levels.V_CMTXp/2, out dY))
                            {
                                calLevels.V_CMTXp = dY;
                            }
                            else
                            {
                                calLevels.V_CMTXp = levels.V_CMTXp/2;
                            }
                        }
                        else
                        {
                            if (cal1VcmLp.Count > 0 && cal1VcmLp.GetInitialX(levels.V_CMTXp - levels.V_ODp - 2* lowLevelCorrectionHsP, out dY))
                            {
                                calLevels.V_CMTXp = dY;
                            }
                            else
                            {
                                calLevels.V_CMTXp = levels.V_CMTXp - levels.V_ODp;
                            }
                        }

                        // The n line repeats the p-line steps with the n-side tables, entries
                        // index*2+1.
                        if (cal1DiffAmplN.Count > 0 && cal1DiffAmplN.GetInitialX(levels.V_ODn, out dY))
                        {
                            calLevels.V_ODn = dY;
                        }
                        else
                        {
                            calLevels.V_ODn = levels.V_ODn;
                        }

                        if (cal2LowLevelLpN.CountX > 2 && cal2LowLevelLpN.GetInitialY(levels.V_OHn, levels.V_OLn, out dY))
                        {
                            calLevels.V_OLn = dY;
                        }
                        else
                        {
                            calLevels.V_OLn = levels.V_OLn;
                        }

                        if (cal2HighLevelLpN.CountX > 2 && cal2HighLevelLpN.GetInitialY(levels.V_OLn, levels.V_OHn, out dY))
                        {
                            calLevels.V_OHn = dY;
                        }
                        else
                        {
                            calLevels.V_OHn = levels.V_OHn;
                        }

                        double lowLevelCorrectionHsN;
                        if (cal1LowLevelHsN.Count > 0 && cal1LowLevelHsN.GetInitialY(calLevels.V_ODn, out lowLevelCorrectionHsN))
                        {
                            lowLevelCorrectionHsN -= lowLevelCorrectionN;
                        }
                        else
                        {
                            lowLevelCorrectionHsN = 0;
                        }
                        lowLevelCorrectionHsN = 0;

                        if (m_SwitchAvailable || m_AwgMode)
                        {
                            if (cal1VcmLpN.Count > 0 && cal1VcmLpN.GetInitialX(levels.V_CMTXn / 2, out dY))
                            {
                                calLevels.V_CMTXn = dY;
                            }
                            else
                            {
                                calLevels.V_CMTXn = levels.V_CMTXn / 2;
                            }
                        }
                        else
                        {
                            if (cal1VcmLpN.Count > 0 &&
                                cal1VcmLpN.GetInitialX(levels.V_CMTXn - levels.V_ODn - 2*lowLevelCorrectionHsN, out dY))
                            {
                                calLevels.V_CMTXn = dY;
                            }
                            else
                            {
                                calLevels.V_CMTXn = levels.V_CMTXn - levels.V_ODn;
                            }
                        }
                    }
                    else
                    {
                        // When any calibration array is missing or too short for this channel, no
                        // table is used at all. Only the common-mode conversion is applied,
                        // exactly as in the uncalibrated path.
                        calLevels = levels;
                        if (m_SwitchAvailable || m_AwgMode)
                        {
                            calLevels.V_CMTXp = levels.V_CMTXp / 2;
                            calLevels.V_CMTXn = levels.V_CMTXn / 2;

                            calLevels.V_ODp = levels.V_ODp;
                            calLevels.V_ODn = levels.V_ODn;

                            calLevels.V_OHp = levels.V_OHp;
                            calLevels.V_OHn = levels.V_OHn;
                            calLevels.V_OLp = levels.V_OLp;
                            calLevels.V_OLn = levels.V_OLn;
                        }
                        else
                        {
                            calLevels.V_CMTXp = levels.V_CMTXp - levels.V_ODp;
                            calLevels.V_CMTXn = levels.V_CMTXn - levels.V_ODn;
                        }

                    }
                
            }
            else
            {
                // Without calibration, only the common-mode conversion is applied: halving with a
                // switch or in AWG mode, or subtracting the differential amplitude otherwise.
                calLevels = levels;
                if (m_SwitchAvailable || m_AwgMode)
                {
                    calLevels.V_CMTXp = levels.V_CMTXp / 2;
                    calLevels.V_CMTXn = levels.V_CMTXn / 2;

                    calLevels.V_ODp = levels.V_ODp;
                    calLevels.V_ODn = levels.V_ODn;

                    calLevels.V_OHp = levels.V_OHp;
                    calLevels.V_OHn = levels.V_OHn;
                    calLevels.V_OLp = levels.V_OLp;
                    calLevels.V_OLn = levels.V_OLn;
                }
                else
                {
                    calLevels.V_CMTXp = levels.V_CMTXp - levels.V_ODp;
                    calLevels.V_CMTXn = levels.V_CMTXn - levels.V_ODn;
                }
            }

            // HS attenuation is compensated by scaling both differential amplitudes by
            // GetAttenuationFactor. This is skipped in AWG mode, and also for the interference
            // channel itself, whose amplitude was already doubled above.
            if (!m_AwgMode && m_HsAttenuation > 0)
            {
                if (m_InterferenceChannel == null || m_InterferenceChannel != testChannel)
                {
                    calLevels.V_ODp = calLevels.V_ODp * GetAttenuationFactor();
                    calLevels.V_ODn = calLevels.V_ODn * GetAttenuationFactor();
                }
            }

            return calLevels;
        }

        /// <summary>
        /// Converts m_HsAttenuation, read as decibels, into a linear voltage ratio, 10^(dB/20). For
        /// example, 6 gives about 1.995, 20 gives 10 and 0 gives 1.
        /// </summary>
        public double GetAttenuationFactor()
        {
            return Math.Pow(10.0, m_HsAttenuation / 20.0);
        }

        
        /// <summary>
        /// Repeats each group of vectorSize characters multiplier times in place. For example,
        /// "ABCD" with vectorSize 2 and multiplier 3 becomes "ABABABCDCDCD". vectorSize must be
        /// positive and must divide the input length; otherwise the inner read runs past the end of
        /// lpData.
        /// </summary>
        private StringBuilder MultiplyData(StringBuilder lpData, int multiplier, int vectorSize)
        {
            // The capacity is preset to the exact final length, input length times multiplier, so
            // the builder does not grow while appending.
            StringBuilder newLpData = new StringBuilder(lpData.Length * multiplier);

            for (int i = 0; i < lpData.Length; i = i + vectorSize)
            {
                string vector = "";
                for (int j = 0; j < vectorSize; j++)
                {
                    vector = vector + lpData[i + j];
                }
                for (int j = 0; j < multiplier; j++)
                {
                    newLpData.Append(vector);
                }
            }

            return newLpData;
        }

        /// <summary>
        /// Builds a sequence that plays one block of blockLength states forever. For example, "Foo"
        /// with length 128 gives (3.0,"",(LOOP5,1,INF,"00",(BLOCK,0,128,0,"00",(),"Foo",0,0))) with
        /// the command prefix added when not sending to the instrument.
        /// </summary>
        public string GenerateSequence(string blockName, int blockLength)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            string sequence;
            // When sending to the instrument, the string starts directly with the parameter list.
            // Otherwise it is prefixed with the SGEN:GLOB:SEQ command text.
            if (m_SendToInstrument)
            {
                sequence = "(3.0,\"\",";
            }
            else
            {
                sequence = "SGEN:GLOB:SEQ (3.0,\"\",";
            }

            sequence = sequence + "(LOOP5,1,INF,\"00\",";
            sequence = sequence + "(BLOCK,0," + blockLength + ",0,\"00\",(),";
            string s;
            // Names starting with PAUSE are written without quotes. Every other block name is
            // quoted.
            if (blockName.StartsWith("PAUSE"))
            {
                s = blockName;
            }
            else
            {
                s = "\"" + blockName + "\"";
            }

            sequence = sequence + s + ",0,0)";


            sequence = sequence + "))";

            return sequence;
        }

        /// <summary>
        /// Builds the full frame sequence for either the clock or the data generators, in HS or LP
        /// timing. The LP path also sets the instrument skew through ApplyLpSkewCorrection and
        /// updates m_RealMipiTimings.T_Init, so calling it has side effects beyond the returned
        /// string.
        /// </summary>
        private string GenerateFrameSequence(bool isClock, bool isHs)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            // An empty block list returns an empty string before any skew correction or timing
            // update happens.
            if (m_GeneratedSequence.Blocks == null || m_GeneratedSequence.Blocks.Length == 0)
            {
                return "";
            }

            string sequence = "";
            int loopCount = 0;
            if (m_SendToInstrument)
            {
                sequence = "(3.0,\"\",(SEQ,";
            }
            else
            {
                sequence = "SGEN:GLOB:SEQ (3.0,\"\",(SEQ,";
            }

            int introStates;
            if (isHs)
            {
                introStates = m_IntroStates;
            }
            else
            {
                // LP runs at a different rate, so the HS intro length is rescaled to keep the same
                // duration. For example, 1024 states at 1e9 HS and 1e8 LP gives round(102.4) =
                // 102.
                introStates = (int)Math.Round((double)m_IntroStates / m_InstrumentParameter.HsFrequency *
                                              m_InstrumentParameter.LpFrequency);
            }

            // One clock per active bus is emitted. The loops that use i <= m_Channels + aggressors
            // therefore write one entry per data channel plus one per clock, that is aggressors +
            // 1 clocks.
            int aggressors = m_MipiBusLayout.ActiveBusses - 1;

            if (!isHs)
            {
                // A triggered LP sequence starts with an infinite start loop. Its block length and
                // filler entries depend on TriggeredSequenceStart: 1024 states of
                // LP_StartBlockLoop for Pause_25us, or 256 states of PAUSE0 otherwise.
                if (m_GeneratedSequence.Triggered)
                {
                    if (TriggeredSequenceStart == SequenceStartBlockE.Pause_25us)
                    {
                        sequence = sequence + "(LOOP5,0,INF,\"00\",(BLOCK,0,1024,0,\"00\"," +
                                   "((\"Start\",\"STARTBlock\",0,\"00\"))";
                        for (int i = 0; i <= m_Channels + aggressors; i++)
                        {
                            sequence = sequence + ",\"LP_StartBlockLoop\",0,0";
                        }
                    }
                    else
                    {
                        sequence = sequence + "(LOOP5,0,INF,\"00\",(BLOCK,0,256,0,\"00\"," +
                                   "((\"Start\",\"STARTBlock\",0,\"00\"))";
                        for (int i = 0; i <= m_Channels + aggressors; i++)
                        {
                            sequence = sequence + ",PAUSE0,0,0";
                        }
                    }

                    sequence = sequence + ")),\"STARTBlock\",";
                }

                int mux = m_InstrumentParameter.GetLpMux();
                int lpHsTimingAdjust = ((int) Math.Round(
                    m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency));
                // The timing adjustment in LP states is rounded to the next multiple of mux that
                // is strictly larger. For example, with mux 4, an adjustment of 10 gives 12, an
                // adjustment of 8 also gives 12, and 0 gives 4. mux must be non-zero.
                int lowPowerIdles = ((lpHsTimingAdjust/ mux) + 1) * mux;

                if (m_GeneratedSequence.Triggered && TriggeredSequenceStart == SequenceStartBlockE.Pause_25us)
                {
                    // The padding fills the remainder of T_Init after the idle and intro states. A
                    // negative result is raised to 1 and then rounded up to a multiple of mux. For
                    // example, 1000 - 12 - 102 = 886 with mux 4 becomes 888, and the achieved
                    // T_Init is stored as 1002 / LpFrequency. An exact zero skips the padding
                    // block.
                    int zeroStates = (int) (this.MipiTiming.T_Init * m_InstrumentParameter.LpFrequency) -
                                     lowPowerIdles - introStates;
                    if (zeroStates < 0)
                    {
                        zeroStates = 1;
                    }
                    if (zeroStates > 0)
                    {
                        zeroStates = (int) (Math.Ceiling(zeroStates*1.0/m_InstrumentParameter.GetLpMux())*
                                            m_InstrumentParameter.GetLpMux());

                        sequence = sequence + "(BLOCK,0," + zeroStates + ",0,\"00\",(),";
                        for (int i = 0; i <= m_Channels + aggressors; i++)
                        {
                            sequence = sequence + "PAUSE0,0,0,";
                        }
                        // Drops the trailing comma left by the last PAUSE0 entry before the block
                        // is closed.
                        sequence = sequence.Substring(0, sequence.Length - 1) + "),\"\",";

                        m_RealMipiTimings.T_Init = ((zeroStates + lowPowerIdles + introStates)/
                                                    m_InstrumentParameter.LpFrequency);
                    }
                    else
                    {
                        m_RealMipiTimings.T_Init = ((lowPowerIdles + introStates)/
                                                    m_InstrumentParameter.LpFrequency);
                    }
                }
                else
                {
                    // Without the Pause_25us start, a fixed 32000-state PAUSE0 block is repeated
                    // with a count that grows linearly with LpFrequency. For example, an
                    // LpFrequency of 160e6 gives 16000 repetitions.
                    int further = (int) (32000.0*m_InstrumentParameter.LpFrequency/320000000.0);
                    sequence = sequence + "(LOOP4,0," + further +
                               ",\"00\",(BLOCK,0,32000,0,\"00\",(),";
                    for (int i = 0; i <= m_Channels + aggressors; i++)
                    {
                        sequence = sequence + "PAUSE0,0,0,";
                    }
                    sequence = sequence.Substring(0, sequence.Length - 1) + ")),\"\",";
                }

                // The idle states absorb the adjustment in whole multiples of mux. The part they
                // do not cover becomes systemDelay for the skew correction. For example, an
                // adjustment of 100 ns at 1e8 with mux 4 gives 12 idles, or 120 ns, so systemDelay
                // is -20 ns.
                if (lowPowerIdles > 0)
                {
                    sequence = sequence + "(BLOCK,1," + lowPowerIdles + ",0,\"00\",(),";
                    for (int i = 0; i <= m_Channels + aggressors; i++)
                    {
                        sequence = sequence + "PAUSE0,0,0,";
                    }
                    sequence = sequence.Substring(0, sequence.Length - 1) + "),\"\",";

                    double systemDelay = m_InstrumentParameter.LpHsTimingAdjustment -
                                         lowPowerIdles/m_InstrumentParameter.LpFrequency;
                    ApplyLpSkewCorrection(systemDelay);
                }
            }
            bool isFirstBlock = true;
            string type;
            if (isHs)
            {
                type = "HS_";
            }
            else
            {
                type = "LP_";
            }

            // The intro block's second field is 1 only for LP output without a positive timing
            // adjustment. HS output and positive adjustments use 0.
            if (m_InstrumentParameter.LpHsTimingAdjustment > 0 || isHs)
            {
                sequence = sequence + "(BLOCK,0," + introStates + ",0,\"00\",(),";
            }
            else
            {
                sequence = sequence + "(BLOCK,1," + introStates + ",0,\"00\",(),";
            }

            // The HS clock sequence carries only the clock intro entries. Other sequences list one
            // DataIntro per channel, preceded by clock intros for LP or for a single-HS system.
            if (isClock && isHs)
            {
                for (int i = 0; i < aggressors + 1; i++)
                {
                    sequence = sequence + "\"" + type + "ClockIntro\",0,0,";
                }
                sequence = sequence.Substring(0, sequence.Length - 1) + "),\"\",";
            }
            else
            {
                if (SingleHsSystem == true || !isHs)
                {
                    for (int i = 0; i < aggressors + 1; i++)
                    {
                        sequence = sequence + "\"" + type + "ClockIntro\",0,0,";
                    }
                }

                for (int i = 0; i < m_Channels; i++)
                {
                    sequence = sequence + "\"" + type + "DataIntro\",0,0,";
                }
                sequence = sequence.Substring(0, sequence.Length - 1) + "),\"\",";
            }


            // When LoopTo is 1 or less, the infinite loop wraps every block. Otherwise it opens
            // just before block LoopTo - 1, so LoopTo 3 plays blocks 0 and 1 once before the
            // repeated part starts.
            if (m_GeneratedSequence.LoopTo <= 1)
            {
                sequence = sequence + "(LOOP5,1,INF,\"00\",";
                sequence = sequence + "(SEQ,";
            }
            if (isClock && isHs)
            {
                for (int j = 0; j < m_GeneratedSequence.BlockNumber.Length; j++)
                {
                    if (!isFirstBlock)
                    {
                        sequence = sequence + ",\"\",";
                    }
                    isFirstBlock = false;

                    if (m_GeneratedSequence.LoopTo > 1 && j + 1 == m_GeneratedSequence.LoopTo)
                    {
                        sequence = sequence + "(LOOP5,1,INF,\"00\",";
                        sequence = sequence + "(SEQ,";
                    }

                    // Finite loops are taken from Loops in order through loopCount. They must be
                    // sorted by Start, and each must close at its End before the next one opens.
                    if (m_GeneratedSequence.Loops.Length > loopCount && m_GeneratedSequence.Loops[loopCount].Start == j)
                    {
                        sequence = sequence + "(LOOP4,0," + m_GeneratedSequence.Loops[loopCount].Counter +
                                   ",\"00\",(SEQ,";
                    }


                    // Skew-calibration blocks are repeated to fill their required duration, T
                    // divided by (Number / HsBitMultiplicator / HsFrequency). For example, 100 µs
                    // with Number 2000, multiplicator 2 and 1e9 gives 1 µs per block and 100
                    // repetitions. The count is stored back into LoopCounter.
                    if (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].DescriptionType ==
                        MipiDataTypeE.InitialSkewCal)
                    {

                        int repetitions = (int) Math.Round(MipiTiming.T_InitialSkewCal/
                                                           (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].Number /
                                                            m_InstrumentParameter.HsBitMultiplicator /
                                                            MipiTiming.HsFrequency));

                        m_GeneratedSequence.LoopCounter[j] = repetitions;
                    }
                    if (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].DescriptionType ==
                        MipiDataTypeE.PeriodicSkewCal)
                    {
                        int repetitions = (int)Math.Round(MipiTiming.T_PeriodicSkewCal /
                            (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].Number / m_InstrumentParameter.HsBitMultiplicator /
                            this.MipiTiming.HsFrequency));
                        m_GeneratedSequence.LoopCounter[j] = repetitions;
                    }

                    // A LOOP3 wrapper is added only when the block repeats more than once, and it
                    // is closed after the block entries.
                    if (m_GeneratedSequence.LoopCounter[j] > 1)
                    {
                        sequence = sequence + "(LOOP3,0," + m_GeneratedSequence.LoopCounter[j] + ",\"00\",";
                    }


                    MipiBlock block = m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]];
                    if (isHs)
                    {
                        sequence = sequence + "(BLOCK,0," + block.TotalLength*m_InstrumentParameter.HsBitMultiplicator
                                   + ",0,\"00\",(),\"";
                    }
                    else
                    {
                        // LP blocks get their state count from CalculateLpHsBits, which is given
                        // the HS bit count. The introStates variable is reused to hold that count.
                        int dataBits = block.TotalLength*m_InstrumentParameter.HsBitMultiplicator;
                        introStates = CalculateLpHsBits(ref dataBits);
                        sequence = sequence + "(BLOCK,0," + introStates + ",0,\"00\",(),\"";
                    }
                    // Removes the opening quote appended above, because each clock entry below
                    // writes its own quotes.
                    sequence = sequence.Substring(0, sequence.Length - 1);

                    for (int i = 0; i < aggressors + 1; i++)
                    {
                        sequence = sequence + "\"" + type + "Clock" + block.Name + "\",0,0,";
                    }
                    sequence = sequence.Substring(0, sequence.Length - 1) + ")";

                    if (m_GeneratedSequence.LoopCounter[j] > 1)
                    {
                        sequence = sequence + ")";
                    }

                    // When this block ends the current finite loop, the loop's SEQ and LOOP4
                    // groups are closed and the next loop becomes current.
                    if (m_GeneratedSequence.Loops.Length > loopCount && m_GeneratedSequence.Loops[loopCount].End == j)
                    {
                        sequence = sequence + "))";
                        loopCount++;
                    }
                }
            }
            else
            {
                for (int j = 0; j < m_GeneratedSequence.BlockNumber.Length; j++)
                {
                    if (!isFirstBlock)
                    {
                        sequence = sequence + ",\"\",";
                    }
                    isFirstBlock = false;

                    if (m_GeneratedSequence.LoopTo > 1 && j + 1 == m_GeneratedSequence.LoopTo)
                    {
                        sequence = sequence + "(LOOP5,1,INF,\"00\",";
                        sequence = sequence + "(SEQ,";
                    }

                    if (m_GeneratedSequence.Loops.Length > loopCount && m_GeneratedSequence.Loops[loopCount].Start == j)
                    {
                        sequence = sequence + "(LOOP4,0," + m_GeneratedSequence.Loops[loopCount].Counter +
                                   ",\"00\",(SEQ,";
                    }


                    if (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].DescriptionType ==
                        MipiDataTypeE.InitialSkewCal)
                    {

                        int repetitions = (int) Math.Round(MipiTiming.T_InitialSkewCal/
                                                           (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].Number /
                                                            m_InstrumentParameter.HsBitMultiplicator /
                                                            this.MipiTiming.HsFrequency));

                        m_GeneratedSequence.LoopCounter[j] = repetitions;
                    }
                    if (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]].Descriptions[0].DescriptionType ==
                        MipiDataTypeE.PeriodicSkewCal)
                    {
                        int repetitions = (int) Math.Round(MipiTiming.T_PeriodicSkewCal/
                                                           (m_GeneratedSequence.Blocks[
                                                               m_GeneratedSequence.BlockNumber[j]].Descriptions[0].
                                                                Number/
                                                            m_InstrumentParameter.HsBitMultiplicator/
                                                            this.MipiTiming.HsFrequency));
                        m_GeneratedSequence.LoopCounter[j] = repetitions;
                    }

                    if (m_GeneratedSequence.LoopCounter[j] > 1)
                    {
                        sequence = sequence + "(LOOP3,0," + m_GeneratedSequence.LoopCounter[j] + ",\"00\",";
                    }

                    MipiBlock block = m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[j]];
                    if (isHs)
                    {
                        sequence = sequence + "(BLOCK,0," + block.TotalLength*m_InstrumentParameter.HsBitMultiplicator
                                   + ",0,\"00\",(),\"";
                    }
                    else
                    {
                        int dataBits = block.TotalLength*m_InstrumentParameter.HsBitMultiplicator;
                        introStates = CalculateLpHsBits(ref dataBits);
                        sequence = sequence + "(BLOCK,0," + introStates + ",0,\"00\",(),\"";
                    }

                    // Here the quote opened at the end of the BLOCK header is kept, and every
                    // entry ends with a fresh opening quote. The trailing two characters, a comma
                    // and a quote, are cut off after the last channel entry.
                    if (!isHs)
                    {
                        for (int i = 0; i < aggressors + 1; i++)
                        {
                            sequence = sequence + type + "Clock" + block.Name + "\",0,0,\"";
                        }
                    }
                    else if (SingleHsSystem == true)
                    {
                        for (int i = 0; i < aggressors + 1; i++)
                        {
                            sequence = sequence + type + "Clock" + block.Name + "\",0,0,\"";
                        }
                    }

                    for (int i = 0; i < m_Channels; i++)
                    {
                        // Data entries are named by type, block name and channel number, for
                        // example LP_ plus the block name plus 0.
                        sequence = sequence + type + block.Name + i + "\",0,0,\"";
                    }
                    sequence = sequence.Substring(0, sequence.Length - 2) + ")";

                    if (m_GeneratedSequence.LoopCounter[j] > 1)
                    {
                        sequence = sequence + ")";
                    }

                    if (m_GeneratedSequence.Loops.Length > loopCount && m_GeneratedSequence.Loops[loopCount].End == j)
                    {
                        sequence = sequence + "))";
                        loopCount++;
                    }
                }
            }

            // Closes the infinite loop's SEQ and LOOP5 groups and the outer SEQ and parameter
            // groups opened at the start.
            sequence = sequence + "))))";

            return sequence;
        }




        /// <summary>
        /// Pushes the LP/HS timing remainder into the driver delay offsets of the HS data and clock
        /// systems. The current per-port delays are read back and rewritten, so their relative skew
        /// is kept. It does nothing when either system is missing.
        /// </summary>
        private void ApplyLpSkewCorrection(double systemDelay)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            if (m_ClockSystem == null || m_HsDataSystem == null)
            {
                return;
            }
            double clockDelay = m_ClockSystem.GetDelay(1, 1);

            double[] dataDelays = new double[m_HsDataSystem.GetNumberOfDataPorts()];
            for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
            {
                if (this.Configuration == MipiParBERTConfigE.DoubleHs)
                {
                    // In the DoubleHs configuration, 0.4e-6 is removed here and added back when
                    // the delays are written. The shift below therefore works on the values
                    // without that offset.
                    dataDelays[i - 1] = m_HsDataSystem.GetDelay(i, 1) - 0.4e-6;
                }
                else
                {
                    dataDelays[i - 1] = m_HsDataSystem.GetDelay(i, 1);
                }
            }
            m_HsDataSystem.DelayOffsetDriver = m_InstrumentParameter.HsDataSystemSkew - systemDelay;
            m_ClockSystem.DelayOffsetDriver = m_InstrumentParameter.HsClockSystemSkew - systemDelay;

            // If the clock delay would fall below the negative of the new clock offset, every data
            // delay is shifted down by the clock delay and the clock is set to 0. This keeps the
            // clock-to-data difference. For example, a clock at 5 ns and data at 7 ns become 0 and
            // 2 ns.
            if (clockDelay < -m_ClockSystem.DelayOffsetDriver)
            {
                for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                {
                    dataDelays[i - 1] = dataDelays[i - 1] - clockDelay;
                }
                clockDelay = 0;
            }

            
            // The same clock delay is written for every active bus.
            for (int j = 1; j <= BusLayout.ActiveBusses; j++)
              m_ClockSystem.SetDelay(j, 0, clockDelay);

            
            for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
            {
                if (this.Configuration == MipiParBERTConfigE.DoubleHs)
                {
                    m_HsDataSystem.SetDelay(i, 0, dataDelays[i - 1] + 0.4e-6);
                }
                else
                {
                    m_HsDataSystem.SetDelay(i, 0, dataDelays[i - 1]);
                }
            }
        }


        /// <summary>
        /// Builds one infinite block containing one entry per name, quoted unless it starts with
        /// PAUSE. It needs at least one name: with an empty array, the block's closing parenthesis
        /// is never written.
        /// </summary>
        private string GenerateSequence(string[] blockName, int blockLength)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            string sequence;
            if (m_SendToInstrument)
            {
                sequence = "(3.0,\"\",";
            }
            else
            {
                sequence = "SGEN:GLOB:SEQ (3.0,\"\",";
            }

            sequence = sequence + "(LOOP5,1,INF,\"00\",";
            sequence = sequence + "(BLOCK,0," + blockLength + ",0,\"00\",(),";
            for (int i = 0; i < blockName.Length; i++)
            {
                if (blockName[i].StartsWith("PAUSE"))
                {
                    sequence = sequence + blockName[i] + ",0,0";
                }
                else
                {
                    sequence = sequence + "\"" + blockName[i] + "\",0,0";
                }
                // Entries are separated by commas, and the last one closes the BLOCK group
                // instead.
                if (i < blockName.Length - 1)
                {
                    sequence = sequence + ",";
                }
                else
                {
                    sequence = sequence + ")";
                }
            }

            sequence = sequence + "))";

            return sequence;
        }
    }
}
