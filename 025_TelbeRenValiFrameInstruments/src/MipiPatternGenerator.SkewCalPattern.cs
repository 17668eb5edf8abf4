using System;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// This function generates the Skew Calibration Sequence.
        /// </summary>
        private void GenerateSkewCalPattern()
        {
            if (!m_AwgMode)
            {
                throw (new Exception("the skew cal pattern mode is at the moment only supporting the AWG!"));
            }

            m_Progress = 0.0;
            m_Abort = false;

            if (Progress != null)
            {
                Progress(this, new ProgressStatusArg("Calculation started", m_Progress));
            }

            m_DeltaProgress = 1.0 / (m_Channels + 1);

            m_GeneratedSequence = new MipiSequence();
            m_GeneratedSequence.StartTransmitting(m_Channels + 1);

            #region AWG reset
            // reset the AWG channels:
            if (m_Awgs[0] is VFAgM8197A)
            {
                // The M8197A is stopped and put in config mode before its segments are deleted.
                m_Awgs[0].Stop();
                ((VFAgM8197A)m_Awgs[0]).SetConfigMode(true);
            }

            for (int a = 0; a < m_Awgs.Length; a++)
            {
                if (m_Awgs[a] != null)
                {
                    int awgCs = m_Awgs[a].GetNumberOfChannels();

                    for (int cs = 0; cs < awgCs; cs++)
                    {
                        m_Awgs[a].GetChannel(cs).DeleteAllSegments();
                    }
                }
            }
            #endregion // AWG reset

            m_IntroStates = 512;

            int awgMinMemSize = 512;

            // m_Awgs[0] = AWG for clock and frame: at the moment it is only used for VFAgM8197A
            if (m_Awgs[0] is VFAgM8197A)
            {
                // [3.72 SD2] With multikey enabled on the M8197A
                // [6.6 SD4] With I2C wrapper/shift delay, the min length was increased to 1024 for the M8197A and 256 for the M8190A
                awgMinMemSize = m_Awgs[1].GetAwgParameter().MinMemorySize;
            }
            else
            {
                awgMinMemSize = m_Awgs[0].GetAwgParameter().MinMemorySize;
            }

            // The intro must fill at least the AWG's minimum segment memory once scaled by the
            // multiplier; e.g. min 1024 with multiplier 4 raises 512 to at least 256 states only
            // if 512*4 were below 1024.
            if (m_IntroStates * m_InstrumentParameter.AwgMultiplier < awgMinMemSize)
            {
                m_IntroStates = (awgMinMemSize / m_InstrumentParameter.AwgMultiplier);
            }

            // Integer division in the min-memory sizing gives zero when the AWG multiplier exceeds
            // the minimum memory size.
            if (m_IntroStates == 0)
            {
                // Very low data rates like 936 Mbit/s MIPI:  (m_IntroStates / 20 == 0) 
                m_IntroStates = m_InstrumentParameter.GetHsMux();
            }

            // Round down to a common multiple of the HS mux and LP divider so the intro divides
            // evenly into both HS and LP states; e.g. mux 20, divider 4 gives factor 80, so 700
            // becomes 640.
            if ((m_IntroStates % m_InstrumentParameter.GetHsMux() != 0) ||
                (m_IntroStates % m_InstrumentParameter.LpDivider != 0))
            {
                int streamSegmentFactor = (m_InstrumentParameter.LpDivider * m_InstrumentParameter.GetHsMux());
                m_IntroStates = (m_IntroStates / streamSegmentFactor * streamSegmentFactor);
                // Rounding down can reach zero when the intro is shorter than one factor; one full
                // factor is then the smallest valid length.
                if (m_IntroStates == 0)
                {
                    m_IntroStates = streamSegmentFactor;
                }
            }

            
            // Cache for high speed
            StringBuilder clkCache = new StringBuilder();

            // Cache for LP
            StringBuilder dataCache = new StringBuilder();

            // Calculate the LP field for the intro
            AddLp00(
                0.0, 
                m_IntroStates, 
                clkCache, 
                dataCache);

            // Now create the intro block
            MipiBlock introBlock = new MipiBlock(m_Channels);
            introBlock.TotalLength = m_IntroStates;
            introBlock.Name = "Intro";

            // Now add this block to the sequence manager
            m_GeneratedSequence.InsertBlockInSequence(introBlock, 0, 1);

            #region Send the Intro pattern to the AWG
            // The upper bound is inclusive, covering m_Channels data channels plus the clock
            // channel, matching the m_Channels + 1 used for progress and transmission.
            for (int cs = 0; cs <= m_Channels; cs++)
            {
                SendToAwg(
                    cs,
                    clkCache,
                    dataCache,
                    0);

                // Check if user wants to abort calculation
                if (m_Abort)
                {
                    // Aborting leaves the sequence partly sent; segments already loaded stay on
                    // the AWG until the next reset.
                    return;
                }
            }
            #endregion //-- Send the Intro pattern to the AWG

            // Calculate the LP field for the skew cal pattern
            AddLp11(
                0.0, 
                m_IntroStates, 
                clkCache, 
                dataCache);

            MipiBlock SkewCalBlock = new MipiBlock();
            SkewCalBlock.Name = "SkewPattern";
            // Block length is a quarter of the cached character count, taken after the LP11 field
            // has been appended to the same caches.
            SkewCalBlock.TotalLength = (clkCache.Length / 4);

            // Now add this block to the sequence manager
            m_GeneratedSequence.InsertBlockInSequence(SkewCalBlock, 1, 1);
            // Playback returns to the skew block, so the intro plays once and the skew pattern
            // repeats.
            m_GeneratedSequence.LoopTo = 1;

            #region Send the reset/packet pattern to the AWG
            for (int cs = 0; cs <= m_Channels; cs++)
            {
                SendToAwg(
                    cs,
                    clkCache,
                    dataCache,
                    1);

                // Check if user wants to abort calculation
                if (m_Abort)
                {
                    return;
                }
            }
            #endregion // Send the reset/packet pattern to the AWG

        }


    } // Class
} // Namespace
