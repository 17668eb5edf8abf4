/*
 * Converts one lane of a generated MIPI sequence into positive and negative AWG waveforms and
 * downloads each as a sequencer segment. SendToAwg splits the encoded LP and HS strings into
 * per-side bit strings. It uses the stored tails of the preceding block to decide whether an
 * already downloaded block can be reused or must be cloned. It then renders, impairs, mixes and
 * downloads each side in turn. The helpers map a lane to a blade, an AWG channel and an
 * m_AwgChannelSettings index, and turn corrected levels into scales and offsets.
 * m_GeneratedSequence, m_Progress and m_Abort are shared across calls, and m_Abort is polled
 * between the steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TelbeRen.ValiFrame.Instruments
{
/// <summary>
/// Pattern generator for MIPI.
/// </summary>
public partial class MipiPatternGenerator
{
    /// <summary>
    /// Renders lane channel (0 is the clock) for sequence position sequenceBlockNo. lpData holds
    /// four characters per LP symbol and hsData two per HS bit. Each side is rendered only when its
    /// blade reports Connected. The block's Transmitted flag for this lane is set only if no abort
    /// occurred.
    /// </summary>
    private void SendToAwg(int channel, StringBuilder lpData, StringBuilder hsData, int sequenceBlockNo)
    {
        int triggerDelay = 0;
        // BlockNumber maps sequence positions to indices in Blocks, so one block can appear at
        // several positions.
        int sequenceBlock = m_GeneratedSequence.BlockNumber[sequenceBlockNo];
        // HS bits per LP bit, truncated to an int. For example, 1e9 / 1e7 gives 100. It is used to
        // stretch every LP symbol onto the HS bit grid.
        int hsSamples = (int)(m_InstrumentParameter.HsFrequency / m_InstrumentParameter.LpFrequency);

        if (m_Abort)
        {
            return;
        }

        string blockName = m_GeneratedSequence.Blocks[sequenceBlock].Name;
        int prevBlock = -1;
        if (sequenceBlockNo > 0)
        {
            prevBlock = m_GeneratedSequence.BlockNumber[sequenceBlockNo - 1];
        }
        // articleName is used only in progress messages. Lane 0 is reported as Clock and lane n as
        // Data(n-1).
        string articleName = "\"" + blockName + "\" for Clock";
        if (channel > 0)
        {
            articleName = "\"" + blockName + "\" for Data" + (channel - 1).ToString();
        }

        string preLpPosData = null;
        string preLpNegData = null;
        string preHsPosData = null;
        string preHsNegData = null;

        if (Progress != null)
        {
            Progress(this, new ProgressStatusArg("Converting " + articleName, m_Progress));
        }

        // The tails stored by the block at the previous position are handed to the waveform
        // generators as history. The first position gets null history.
        if (prevBlock >= 0)
        {
            preLpPosData = m_GeneratedSequence.Blocks[prevBlock].PreLpPosData[channel];
            preLpNegData = m_GeneratedSequence.Blocks[prevBlock].PreLpNegData[channel];
            preHsPosData = m_GeneratedSequence.Blocks[prevBlock].PreHsPosData[channel];
            preHsNegData = m_GeneratedSequence.Blocks[prevBlock].PreHsNegData[channel];
        }

        // A block already downloaded for this lane was rendered with the history of some other
        // predecessor. Because the segment content depends on that history, the block is reused
        // only when the histories match.
        if (m_GeneratedSequence.Blocks[sequenceBlock].Transmitted[channel])
        {
            // The method returns without rendering when another position of the same block follows
            // a block whose four stored tails equal the current ones. String == compares contents,
            // not references.
            for (int i = 0; i < m_GeneratedSequence.BlockNumber.Length; i++)
            {
                if (m_GeneratedSequence.BlockNumber[i] == sequenceBlock)
                {
                    if (i > 0 && i != sequenceBlockNo)
                    {
                        if (preLpNegData == m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[i - 1]].PreLpNegData[channel] &&
                            preLpPosData == m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[i - 1]].PreLpPosData[channel] &&
                            preHsNegData == m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[i - 1]].PreHsNegData[channel] &&
                            preHsPosData == m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[i - 1]].PreHsPosData[channel])
                        {
                            // No change to previous block, so we use that one
                            return;
                        }
                    }
                }
            }

            // Append a _n suffix to the new block name
            MipiBlock newBlock = new MipiBlock();
            // Tries the names blockName_2, blockName_3 and so on. A name counts as taken only
            // while a block carrying it is referenced somewhere in BlockNumber. A name held only
            // by unreferenced blocks ends the search and is given to the clone.
            int newIndex = 2;
            bool nameTaken = true;
            while (nameTaken)
            {
                nameTaken = false;
                newBlock.Name = blockName + "_" + newIndex;
                for (int i = 0; i < m_GeneratedSequence.Blocks.Length && !nameTaken; i++)
                {
                    if (newBlock.Name == m_GeneratedSequence.Blocks[i].Name)
                    {
                        for (int j = 0; j < m_GeneratedSequence.BlockNumber.Length; j++)
                        {
                            if (m_GeneratedSequence.BlockNumber[j] == i)
                            {
                                // A referenced block with this name whose stored tails equal the
                                // current history takes over this position. Nothing is rendered in
                                // that case.
                                if (preLpNegData == m_GeneratedSequence.Blocks[i].PreLpNegData[channel] &&
                                    preLpPosData == m_GeneratedSequence.Blocks[i].PreLpPosData[channel] &&
                                    preHsNegData == m_GeneratedSequence.Blocks[i].PreHsNegData[channel] &&
                                    preHsPosData == m_GeneratedSequence.Blocks[i].PreHsPosData[channel])
                                {
                                    m_GeneratedSequence.BlockNumber[sequenceBlockNo] = i;

                                    return;
                                }
                                newIndex++;
                                nameTaken = true;
                                break;
                            }
                        }
                    }
                }
            }

            // The clone shares Descriptions and copies PureHs and TotalLength.
            // ReplaceBlockInSequence returns the index used by every later write and by the
            // segment id, so the clone gets its own segment.
            newBlock.Descriptions = m_GeneratedSequence.Blocks[sequenceBlock].Descriptions;
            newBlock.PureHs = m_GeneratedSequence.Blocks[sequenceBlock].PureHs;
            newBlock.TotalLength = m_GeneratedSequence.Blocks[sequenceBlock].TotalLength;
            
            sequenceBlock = m_GeneratedSequence.ReplaceBlockInSequence(newBlock, sequenceBlockNo);
        }

        // Each 4-character LP symbol adds one character to each LP string and 2 * hsSamples
        // characters to swingV, which explains these capacities.
        StringBuilder lpPositiveData = new StringBuilder(lpData.Length / 4);
        StringBuilder lpNegativeData = new StringBuilder(lpData.Length / 4);
        StringBuilder swingV = new StringBuilder(lpData.Length / 2 * hsSamples);
        StringBuilder hsPositiveData = new StringBuilder(hsData.Length / 2);
        StringBuilder hsNegativeData = new StringBuilder(hsData.Length / 2);
        List<int> lpStates = new List<int>();
        string lpDataString = lpData.ToString();
        // Example with hsSamples 2 and symbol "0110": lpNegativeData gets '0', swingV gets "1010",
        // lpPositiveData gets '1', and the flag '0' records offset 2.
        for (int i = 0; i < lpData.Length; i += 4)
        {
            lpNegativeData.Append(lpDataString[i]);
            for (int j = 0; j < hsSamples; j++)
            {
                swingV.Append(lpDataString[i + 1]);
                // Every HS sample of this symbol appends the second character followed by its
                // complement.
                if (lpData[i + 1] == '1')
                {
                    swingV.Append("0");
                }
                else
                {
                    swingV.Append("1");
                }
            }
            lpPositiveData.Append(lpDataString[i + 2]);

            // The offset is the HS-sample position at the end of this symbol, since the length is
            // read after appending. With hsSamples 100, the third symbol gives 300. Spikes are
            // added at these offsets later.
            if (lpData[i + 3] == '0')
            {
                lpStates.Add(lpPositiveData.Length * hsSamples);
            }

            // Returning here leaves Transmitted unset, so this lane is converted again on a later
            // call.
            if (m_Abort)
            {
                return;
            }
        }

        // lpDataString is reused for the HS text. The first character of each pair goes to the
        // negative side and the second to the positive side.
        lpDataString = hsData.ToString();
        for (int i = 0; i < hsData.Length; i += 2)
        {
            hsNegativeData.Append(lpDataString[i]);
            hsPositiveData.Append(lpDataString[i + 1]);
        }

        string lowSpeedORData = lpPositiveData.ToString();
        string lowSpeedNOTData = lpNegativeData.ToString();
        // The arrays hold one entry for the clock plus each data lane. They are created once per
        // block, and later lanes fill their own slots.
        if (m_GeneratedSequence.Blocks[sequenceBlock].PreHsNegData == null)
        {
            m_GeneratedSequence.Blocks[sequenceBlock].PreHsNegData = new string[m_Channels + 1];
            m_GeneratedSequence.Blocks[sequenceBlock].PreHsPosData = new string[m_Channels + 1];
            m_GeneratedSequence.Blocks[sequenceBlock].PreLpNegData = new string[m_Channels + 1];
            m_GeneratedSequence.Blocks[sequenceBlock].PreLpPosData = new string[m_Channels + 1];
        }
        // Only the last 512 symbols are kept as history for the following block. A 600-character
        // string keeps indices 88 to 599, and shorter strings are stored whole.
        if (lowSpeedNOTData.Length > 512)
        {
            m_GeneratedSequence.Blocks[sequenceBlock].PreLpNegData[channel] = lowSpeedNOTData.Substring(lowSpeedNOTData.Length - 512);
            m_GeneratedSequence.Blocks[sequenceBlock].PreLpPosData[channel] = lowSpeedORData.Substring(lowSpeedORData.Length - 512);
        }
        else
        {
            m_GeneratedSequence.Blocks[sequenceBlock].PreLpNegData[channel] = lowSpeedNOTData;
            m_GeneratedSequence.Blocks[sequenceBlock].PreLpPosData[channel] = lowSpeedORData;
        }
        lowSpeedORData = hsPositiveData.ToString();
        lowSpeedNOTData = hsNegativeData.ToString();
        if (lowSpeedNOTData.Length > 512)
        {
            m_GeneratedSequence.Blocks[sequenceBlock].PreHsNegData[channel] = lowSpeedNOTData.Substring(lowSpeedNOTData.Length - 512);
            m_GeneratedSequence.Blocks[sequenceBlock].PreHsPosData[channel] = lowSpeedORData.Substring(lowSpeedORData.Length - 512);
        }
        else
        {
            m_GeneratedSequence.Blocks[sequenceBlock].PreHsNegData[channel] = lowSpeedNOTData;
            m_GeneratedSequence.Blocks[sequenceBlock].PreHsPosData[channel] = lowSpeedORData;
        }

        int bladeNo = 0;
        int awgChannel = 0;
        int channelSettingNo;
        // Positive side: the mapping returns the even AWG channel of the lane and its settings
        // index.
        GetAwgGeneratorFromChannel(channel, true, out bladeNo, out awgChannel,
            out channelSettingNo);
        // Example: m_SpikeCalParameter 150 gives hsScale 3 and risingSpikeScaling 2, and the
        // offset becomes 16 * m_SpikeThresholdDifference. The spike is computed once here and is
        // added on both sides.
        float hsScale = (float)m_SpikeCalParameter / 50.0f;
        float risingSpikeScaling = (float)(10.0 * m_SpikeCalParameter / 1500.0 + 1.0);
        float risingSpikeOffset = (float)(8.0 * m_SpikeThresholdDifference * risingSpikeScaling);
        hsScale += risingSpikeOffset;
        float[] risingSpike = m_WFGpos.CalculateSpike(risingSpikeScaling, hsScale);
        // Each lane advances progress in eight equal steps, four per side. Every step is clamped
        // to 95 percent of m_MaxProgress.
        double calculateProgress = m_DeltaProgress / 8f;
        m_Progress += calculateProgress;
        if (m_Progress > m_MaxProgress * 0.95)
        {
            m_Progress = m_MaxProgress * 0.95;
        }
        if (Progress != null)
        {
            Progress(this, new ProgressStatusArg("Calculating pos. LP Block " + articleName, m_Progress));
        }
        // Impairments are configured before SetSerialData. The same generator is set up first with
        // the LP settings and then again with the HS settings.
        ApplyAwgImpairments(false, m_AwgChannelSettings[channelSettingNo], m_WFGpos, true);
        if (m_Awgs[bladeNo].Connected)
        {
            // LP bits use hsSamples samples each while HS bits below use one, so both waveforms
            // sit on the same HS-bit grid before mixing.
            m_WFGpos.SetSerialData(lpPositiveData.ToString(), preLpPosData, hsSamples);
            if (m_Abort)
            {
                return;
            }
            float[] waveFormPos = m_WFGpos.GetWaveForm(out triggerDelay);
            // A nonzero m_SpikeCount adds the spike at every recorded LP offset. The last argument
            // passes whether the count is positive.
            if (m_SpikeCount != 0)
            {
                for (int i = 0; i < lpStates.Count; i++)
                {
                    m_WFGpos.AddSpike(waveFormPos, risingSpike, lpStates[i], m_SpikeCount > 0);
                }
            }

            m_Progress += calculateProgress;
            if (m_Progress > m_MaxProgress * 0.95)
            {
                m_Progress = m_MaxProgress * 0.95;
            }
            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Calculating pos. HS Block " + articleName, m_Progress));
            }
            ApplyAwgImpairments(true, m_AwgChannelSettings[channelSettingNo], m_WFGpos, true);
            m_WFGpos.SetSerialData(hsPositiveData.ToString(), preHsPosData, 1);
            if (m_Abort)
            {
                return;
            }
            float[] hsWaveFormPos = m_WFGpos.GetWaveForm(out triggerDelay);

            m_Progress += calculateProgress;
            if (m_Progress > m_MaxProgress * 0.95)
            {
                m_Progress = m_MaxProgress * 0.95;
            }
            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Mixing " + articleName, m_Progress));
            }
            // Scales and offsets for AWG index channel * 2 select the p-levels. Element 0 applies
            // to the LP waveform and element 1 to the HS waveform, matching the array order.
            // swingV is passed with them.
            waveFormPos = m_WFGpos.MixWaveforms(
                GetAwgScales(channel * 2), GetAwgOffsets(channel * 2),
                new float[][] {waveFormPos, hsWaveFormPos},
                swingV.ToString());

            // Only the clock lane's Intro block on an M8190A in slot 0 is shifted, by default
            // minus configured LP/HS timing adjustment. For example, a default of 0 and an
            // adjustment of 5 give a delay of -5.
            if ((channel == 0) && (blockName == "Intro") &&
                (m_Awgs[0] is VFAgM8190A))
            {
                waveFormPos = m_WFGpos.DelayWaveform(waveFormPos,
                    -m_InstrumentParameter.LpHsTimingAdjustment +
                    m_InstrumentParameter.DefaultLpHsTimingAdjustment);
            }

            m_Progress += calculateProgress;
            if (m_Progress > m_MaxProgress * 0.95)
            {
                m_Progress = m_MaxProgress * 0.95;
            }
            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Downloading " + articleName, m_Progress));
            }
            // Segment ids are the block index plus one. On an M8190A, the block that LoopTo points
            // at is downloaded with the fourth argument false instead of true.
            if (m_Awgs[bladeNo] is VFAgM8190A)
            {
                if (m_GeneratedSequence.LoopTo == sequenceBlock)
                {
                    ((VFAgM8190AChannel)m_Awgs[bladeNo].GetChannel(awgChannel)).SetSegment(
                        sequenceBlock + 1,
                        waveFormPos.Length,
                        true, false, 0, 128,
                        waveFormPos);
                }
                else
                {
                    ((VFAgM8190AChannel)m_Awgs[bladeNo].GetChannel(awgChannel)).SetSegment(
                        sequenceBlock + 1,
                        waveFormPos.Length,
                        true, true, 0, 128,
                        waveFormPos);
                }
            }
            else
            {
                ((IVFSequencing)m_Awgs[bladeNo].GetChannel(awgChannel)).SetSegment(
                    sequenceBlock + 1,
                    waveFormPos.Length,
                    0, 128,
                    waveFormPos);
            }
        }

        if (m_Abort)
        {
            return;
        }

        // Negative side: pos false returns the odd AWG channel and the settings index plus one.
        GetAwgGeneratorFromChannel(channel, false, out bladeNo, out awgChannel,
            out channelSettingNo);
        m_Progress += calculateProgress;
        if (m_Progress > m_MaxProgress * 0.95)
        {
            m_Progress = m_MaxProgress * 0.95;
        }
        if (Progress != null)
        {
            Progress(this, new ProgressStatusArg("Calculating neg. LP Block " + articleName, m_Progress));
        }
        // normal false makes the level scaling use the n-levels.
        ApplyAwgImpairments(false, m_AwgChannelSettings[channelSettingNo], m_WFGneg, false);
        if (m_Awgs[bladeNo].Connected)
        {
            // The negative side reuses the same lpStates offsets and the same risingSpike as the
            // positive side, but uses the negative history.
            m_WFGneg.SetSerialData(lpNegativeData.ToString(), preLpNegData, hsSamples);
            float[] waveFormNeg = m_WFGneg.GetWaveForm(out triggerDelay);
            if (m_SpikeCount != 0)
            {
                for (int i = 0; i < lpStates.Count; i++)
                {
                    m_WFGneg.AddSpike(waveFormNeg, risingSpike, lpStates[i], m_SpikeCount > 0);
                }
            }
            if (m_Abort)
            {
                return;
            }

            m_Progress += calculateProgress;
            if (m_Progress > m_MaxProgress * 0.95)
            {
                m_Progress = m_MaxProgress * 0.95;
            }
            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Calculating neg. HS Block " + articleName, m_Progress));
            }
            ApplyAwgImpairments(true, m_AwgChannelSettings[channelSettingNo], m_WFGneg, false);
            m_WFGneg.SetSerialData(hsNegativeData.ToString(), preHsNegData, 1);
            float[] hsWaveFormNeg = m_WFGneg.GetWaveForm(out triggerDelay);

            m_Progress += calculateProgress;
            if (m_Progress > m_MaxProgress * 0.95)
            {
                m_Progress = m_MaxProgress * 0.95;
            }
            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Mixing " + articleName, m_Progress));
            }
            // The AWG index (channel * 2) + 1 has odd parity, so offsets and scales come from the
            // n-levels.
            waveFormNeg = m_WFGneg.MixWaveforms(
                GetAwgScales((channel * 2) + 1), GetAwgOffsets((channel * 2) + 1),
                new float[][] { waveFormNeg, hsWaveFormNeg },
                swingV.ToString());

            if (m_Abort)
            {
                return;
            }

            if ((channel == 0) && (blockName == "Intro") &&
                (m_Awgs[0] is VFAgM8190A))
            {
                waveFormNeg = m_WFGneg.DelayWaveform(waveFormNeg,
                    -m_InstrumentParameter.LpHsTimingAdjustment +
                    m_InstrumentParameter.DefaultLpHsTimingAdjustment);
            }

            m_Progress += calculateProgress;
            if (m_Progress > m_MaxProgress * 0.95)
            {
                m_Progress = m_MaxProgress * 0.95;
            }
            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Downloading " + articleName, m_Progress));
            }
            ((IVFSequencing)m_Awgs[bladeNo].GetChannel(awgChannel)).SetSegment(sequenceBlock + 1, waveFormNeg.Length, 0,
                128, waveFormNeg);
        }
        // Transmitted is set even when neither blade was connected, as long as no abort occurred.
        if (m_Abort)
        {
            return;
        }

        m_GeneratedSequence.Blocks[sequenceBlock].Transmitted[channel] = true;
    }

    /// <summary>
    /// Passes the de-embedding filter to wg. The filter is read from the calibration file at most
    /// once and then cached in m_M8195AdeembeddingFilter. Turning m_DeembedM8195Achannels off
    /// clears the cache, and the generator then gets null.
    /// </summary>
    private void SetM8195AChannelDeembeddingIfRequired(WaveformGenerator wg)
    {
        if (m_DeembedM8195Achannels)
        {
            // Loading is attempted only when no filter is cached and a calibration path is set.
            // Otherwise the cached value, possibly null, is passed on.
            if (m_M8195AdeembeddingFilter == null && CalibrationTablePath != null)
            {
                string path = Path.Combine(CalibrationTablePath, "Mipi_M8195ADeembedding.dat");
                // The settings "DPhy" and empty both resolve to the DPhy folder under
                // CalData.CalTablesRootPath. Any other value uses the path as given.
                if (CalibrationTablePath == "DPhy")
                {
                    path = Path.Combine(CalData.CalTablesRootPath, path);
                }
                else if (CalibrationTablePath == "")
                {
                    path = Path.Combine(CalData.CalTablesRootPath + "\\DPhy", path);
                }
                if (File.Exists(path))
                {
                    m_M8195AdeembeddingFilter = new StepResponseFilter();
                    m_M8195AdeembeddingFilter.ReadFile(path);
                    // A file with fewer than five input points is rejected. The cache is cleared
                    // before throwing, so the next call tries to load the file again.
                    if (m_M8195AdeembeddingFilter.m_InputData.Length < 5)
                    {
                        m_M8195AdeembeddingFilter = null;
                        throw new Exception("M8195A channel characteristics de-embeding file is corrupt. Please re-install product. If the problem persists, please contact Telberen.");
                    }
                }
                else
                {
                    m_M8195AdeembeddingFilter = null;
                    throw new Exception("Could not load M8195A channel characteristics de-embeding file. Please contact Telberen.");
                }
            }
        }
        else
        {
            m_M8195AdeembeddingFilter = null;
        }
        wg.SetDeembedding(m_M8195AdeembeddingFilter);
    }

    /// <summary>
    /// Configures wfg for one part of the waveform: isHS selects the HS or the LP settings, and
    /// normal selects the p-level or n-level scales. Skew is set only when blade 0 is an M8195A or
    /// M8197A.
    /// </summary>
    private void ApplyAwgImpairments(bool isHS,
        MipiChannelSettings mipiChannelSettings,
        WaveformGenerator wfg, bool normal)
    {
        // scales[0] is the LP scale and scales[1] the HS scale. Interference amplitudes are
        // divided by them so that they stay in volts after mixing.
        float[] scales = GetAwgScales(mipiChannelSettings, normal);
        if (isHS)
        {
            if (mipiChannelSettings.SJ != null)
            {
                wfg.SetSJitter(mipiChannelSettings.SJ.Amplitude,
                    mipiChannelSettings.SJ.Frequency,
                    0, 0);
            }
            if (mipiChannelSettings.RJ != null)
            {
                wfg.SetRj(mipiChannelSettings.RJ.Amplitude);
            }

            // Transition times are multiplied by HsFrequency, giving HS bit periods. The LP branch
            // does the same because LP data is sampled on the HS grid.
            wfg.SetTransitionTimes(mipiChannelSettings.HsTransitionTime *
                m_MipiTimings.HsFrequency);

            if (mipiChannelSettings.HsInterference != null)
            {
                // Example: amplitude 0.05, HS scale 0.5 and DefaultAwgAmplitude 1 give 0.1.
                double interfAmplitude = mipiChannelSettings.HsInterference.Amplitude /
                    scales[1] / DefaultAwgAmplitude;
                wfg.SetInterference(
                    interfAmplitude,
                    mipiChannelSettings.HsInterference.Frequency);
            }
            else
            {
                // Zero amplitude clears interference left from the previous configuration, since
                // one generator serves both the LP and the HS pass.
                wfg.SetInterference(0, 1e8);
            }
        }
        else
        {
            wfg.SetTransitionTimes(mipiChannelSettings.LpTransitionTime *
                m_MipiTimings.HsFrequency);

            if (mipiChannelSettings.LpInterference != null)
            {
                double interfAmplitude = mipiChannelSettings.LpInterference.Amplitude /
                    scales[0] / DefaultAwgAmplitude;
                wfg.SetInterference(
                    interfAmplitude,
                    mipiChannelSettings.LpInterference.Frequency);
            }
            else
            {
                wfg.SetInterference(0, 1e8);
            }
        }

        SetM8195AChannelDeembeddingIfRequired(wfg);

        wfg.SetFilter(mipiChannelSettings.Isi);
        if (m_Awgs[0] is VFAgM8195A || m_Awgs[0] is VFAgM8197A)
        {
            // Example: Skew 10, Delay 30 and HwSkew 5 give 15, which is multiplied by HsFrequency.
            // The unconverted value is stored in SoftwareDelay.
            double stony2DesignerTimeOffset = -mipiChannelSettings.Skew +
                mipiChannelSettings.Delay - mipiChannelSettings.HwSkew;
            wfg.SetSkew(stony2DesignerTimeOffset * m_MipiTimings.HsFrequency);

            // Remember the used skew for later use
            mipiChannelSettings.SoftwareDelay = stony2DesignerTimeOffset;
        }
    }

    /// <summary>
    /// Maps a lane to a blade index, an AWG channel on that blade and an index into
    /// m_AwgChannelSettings. Each lane takes two AWG channels, the even one positive and the odd
    /// one negative.
    /// </summary>
    private void GetAwgGeneratorFromChannel(int channel, bool pos,
        out int blade, out int awgChannel, out int channelSettingNo)
    {
        int foundChannels = 0;
        awgChannel = 0;
        channelSettingNo = 0;
        blade = 0;
        for (int i = 0; i < m_Awgs.Length; i++)
        {
            // A null slot ends the search. The outputs keep whatever values they had reached.
            if (m_Awgs[i] == null)
            {
                return;
            }
            // bladeChannels is the number of lanes on the blade, which is half its AWG channels.
            int bladeChannels = m_Awgs[i].GetNumberOfChannels() / 2;
            // With two lanes on the first blade, data lanes count from -1 there and so never match
            // it. Trace: lane 1 skips blade 0, then counts from 1 on blade 1 and gets AWG channel
            // 0 there.
            if (m_KeepClockSeparated && bladeChannels == 2 &&
                foundChannels == 0 && channel > 0)
            {
                foundChannels--;
            }
            if ((foundChannels + bladeChannels > channel) &&
                (m_Awgs[i].GetNumberOfChannels() > 0))
            {
                awgChannel = (channel - foundChannels) * 2;
                // The settings index is the per-blade base plus the AWG channel. Example with two
                // M8195A blades, lane 3 positive: the base becomes 4 after blade 0, the AWG
                // channel is 2, and the index is 6. The negative side gets channel 3 and index 7.
                channelSettingNo = channelSettingNo + awgChannel;
                if (pos)
                {
                    break;
                }
                else
                {
                    awgChannel += 1;
                    channelSettingNo += 1;
                    return;
                }
            }
            blade++;
            foundChannels += bladeChannels;
            // Each M8190A adds 2 to the settings base and each M8195A adds 4. Other types add
            // nothing.
            if (m_Awgs[i] is VFAgM8190A)
            {
                channelSettingNo += 2;
            }
            else if (m_Awgs[i] is VFAgM8195A)
            {
                channelSettingNo += 4;
            }
        }
    }

    /// <summary>
    /// Counts AWG channels rather than lanes and skips M8197A blades entirely, including in
    /// moduleIndex. The settings index works out to channel * 2, plus one for the negative side.
    /// </summary>
    private void GetAwgCalibrationIndexFromChannel(int channel, bool pos,
        out int moduleIndex,
        out int channelIndex,
        out int channelSettingNo)
    {
        int foundChannels = 0;
        channelIndex = 0;
        channelSettingNo = 0;
        moduleIndex = 0;
        int awgChannels = 0;
        for (int i = 0; i < m_Awgs.Length; i++)
        {
            if (m_Awgs[i] == null)
            {
                return;
            }
            if (!(m_Awgs[i] is VFAgM8197A))
            {
                if (m_Awgs[i] is VFAgM8190A)
                {
                    // A type that is neither M8190A nor M8195A keeps the previous awgChannels
                    // value, which starts at 0.
                    awgChannels = 2;
                }
                else if (m_Awgs[i] is VFAgM8195A)
                {
                    awgChannels = 4;
                }
                if ((foundChannels + awgChannels > channel * 2))
                {
                    // Example with two M8190A blades and lane 1: the first blade does not match
                    // and the count becomes 2. On the second blade channelIndex is 0 and the
                    // settings index is 2.
                    channelIndex = channel * 2 - foundChannels;
                    channelSettingNo = foundChannels + channelIndex;
                    if (pos)
                    {
                        break;
                    }
                    else
                    {
                        channelIndex += 1;
                        channelSettingNo += 1;
                        return;
                    }
                }
                moduleIndex++;
                foundChannels += awgChannels;
            }
        }
    }

    /// <summary>
    /// channel here is an AWG index, lane * 2 + side. The settings come from the positive mapping
    /// of the lane, and parity picks the p-levels or n-levels.
    /// </summary>
    private float[] GetAwgOffsets(int channel)
    {
        int bladeNo = 0;
        int awgChannel = 0;
        int channelSettingNo;
        GetAwgGeneratorFromChannel(channel / 2, true, out bladeNo, out awgChannel,
            out channelSettingNo);
        float[] scales = new float[2];
        MipiLevels scaledLevels = m_AwgChannelSettings[channelSettingNo].CorrectedLevels;
        if (channel % 2 == 0)
        {
            // LP offset is 2 * ((V_OH + V_OL) / 4 - DefaultAwgOffset) / DefaultAwgAmplitude.
            // Example: V_OH 1.2, V_OL 0, offset 0.1 and amplitude 1 give 0.4. The HS offset uses
            // V_CMTX instead.
            scales[0] = (float)(2.0 * ((scaledLevels.V_OHp + scaledLevels.V_OLp) /
                4.0 - DefaultAwgOffset) / DefaultAwgAmplitude);
            scales[1] = (float)(2.0 * (scaledLevels.V_CMTXp - DefaultAwgOffset) / DefaultAwgAmplitude);
        }
        else
        {
            scales[0] = (float)(2.0 * ((scaledLevels.V_OHn + scaledLevels.V_OLn) /
                4.0 - DefaultAwgOffset) / DefaultAwgAmplitude);
            scales[1] = (float)(2.0 * (scaledLevels.V_CMTXn - DefaultAwgOffset) / DefaultAwgAmplitude);
        }

        return scales;
    }

    /// <summary>
    /// Looks up the settings of lane channel / 2 and scales with the p-levels for even indices and
    /// the n-levels for odd ones.
    /// </summary>
    private float[] GetAwgScales(int channel)
    {
        int bladeNo = 0;
        int awgChannel = 0;
        int channelSettingNo;
        GetAwgGeneratorFromChannel(channel / 2, true, out bladeNo, out awgChannel,
            out channelSettingNo);

        return GetAwgScales(m_AwgChannelSettings[channelSettingNo], channel % 2 == 0);
    }

    /// <summary>
    /// Returns { LP scale, HS scale } relative to DefaultAwgAmplitude.
    /// </summary>
    private float[] GetAwgScales(MipiChannelSettings channelSetting, bool normal)
    {
        float[] scales = new float[2];
        MipiLevels scaledLevels = channelSetting.CorrectedLevels;
        if (normal)
        {
            // Example: V_OHp 1.2, V_OLp 0 and amplitude 1 give an LP scale of 0.6. V_ODp 0.2 gives
            // an HS scale of 0.2.
            scales[0] = (float)((scaledLevels.V_OHp - scaledLevels.V_OLp) / 2 / DefaultAwgAmplitude);
            scales[1] = (float)(scaledLevels.V_ODp / DefaultAwgAmplitude);
        }
        else
        {
            scales[0] = (float)((scaledLevels.V_OHn - scaledLevels.V_OLn) / 2 / DefaultAwgAmplitude);
            scales[1] = (float)(scaledLevels.V_ODn / DefaultAwgAmplitude);
        }

        return scales;
    }

    /// <summary>
    /// Pads lanes with an LP/HS state up to alignmentLength HS bits. Nothing is padded if any
    /// considered lane is already longer. The clock lane is left out when the clock is continuous.
    /// </summary>
    private void AlignBlocksLp(MipiLpCodingE lpCoding, bool continousClock,
        int alignmentLength, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
    {
        int longestLpBlock = 0;
        int minClkChannel = continousClock ? 1 : 0;
        for (int i = minClkChannel; i < lpDataList.Count; i++)
        {
            // LP length in HS bits uses integer math from left to right. For example, 400
            // characters with LpDivider 2 and LpMultiplier 1 give 200. HS length is characters
            // divided by 2.
            if (lpDataList[i].Length * m_InstrumentParameter.LpDivider /
                m_InstrumentParameter.LpMultiplier / 4 > longestLpBlock)
            {
                longestLpBlock = lpDataList[i].Length * m_InstrumentParameter.LpDivider /
                    m_InstrumentParameter.LpMultiplier / 4;
            }
            if (hsDataList[i].Length / 2 > longestLpBlock)
            {
                longestLpBlock = hsDataList[i].Length / 2;
            }
        }

        if (alignmentLength - longestLpBlock < 0)
        {
            return;
        }

        if (!continousClock)
        {
            // The pad for each lane is computed from its HS length only.
            AddLpHsState(lpCoding, alignmentLength - hsDataList[0].Length / 2,
                lpDataList[0], hsDataList[0]);
        }

        for (int i = 1; i < lpDataList.Count; i++)
        {
            // Each data lane passes MipiChannelE.All together with the whole lists. The pad amount
            // comes from lane i's HS length.
            AddLpHsState(lpCoding, MipiChannelE.All, continousClock,
                alignmentLength - hsDataList[i].Length / 2, lpDataList, hsDataList);
        }
    }
}
}
