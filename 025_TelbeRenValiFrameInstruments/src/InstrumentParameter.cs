/*
 * Derives generator settings from requested HS and LP bit rates and stores them in the public
 * fields, plus two private mux values read through GetHsMux and GetLpMux.
 * CalculateHsParbertParameter and CalculateLpParbertParameter fill the memory sizes and muxes for
 * the pattern-generator path. CalculateAwgParameter rewrites HsFrequency, LpFrequency,
 * HsBitMultiplicator and both muxes for the AWG path, so whichever method runs last decides those
 * shared fields.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public struct InstrumentParameter
    {
        public double HsFrequency;
        public int AwgMultiplier;
        public int LpMultiplier;
        public int LpDivider;
        public double LpFrequency;
        int m_HsMux;
        int m_LpMux;
        public int LoopCount;
        public int HsBitMultiplicator;
        public int LpBitMultiplicator;
        public int LpFillBitLength;
        public int HsPatternLength;
        public int LpPatternLength;
        public int HsPatternLength2;
        public int LpPatternLength2;
        public int HsMemorySize;
        public int LpMemorySize;
        public double LpHsTimingAdjustment;
        public double DefaultLpHsTimingAdjustment;
        public double HsDataSystemSkew;
        public double ClockDataSkew;
        public double HsClockSystemSkew;

        /// <summary>
        /// With is7G, a rate below 620 MHz is doubled until it reaches 620 MHz, and
        /// HsBitMultiplicator counts the factor. Granularity and memory size then double each time
        /// the rate passes 1.35 GHz, 2.7 GHz and so on. For example, 400 MHz becomes 800 MHz with
        /// multiplicator 2, granularity 32 and memory 8388288, while 2 GHz gives granularity 64 and
        /// memory 16776576.
        /// </summary>
        public void CalculateHsParbertParameter(double hsFrequency, bool is7G)
        {
            // A zero rate is rejected first because the is7G doubling loop would otherwise never
            // end.
            if (hsFrequency == 0)
                throw new Exception("Invalid HS Frequency was given, please check settings for the HS Frequency.");

            double hsReminder = hsFrequency;
            const int minGranularity = 32;
            double maxGranularity = 8388288;
            const double hsMinFreq = 620e6;
            const double hsMinDivider = 1.35e9;
            const int modifier = 2;
            double hsDivider = hsMinDivider;
            int pgenGranularity = minGranularity;

            HsBitMultiplicator = 1;
            if (is7G)
            {
                while (hsReminder < hsMinFreq)
                {
                    hsReminder *= 2;
                    HsBitMultiplicator *= 2;
                }

                HsFrequency = hsReminder;
                if (hsReminder < hsMinFreq)
                    throw new Exception("Invalid Clock Rate for ParBERT!");

                while (hsReminder > hsDivider)
                {
                    hsDivider *= 2;
                    pgenGranularity *= modifier;
                    maxGranularity *= modifier;
                }

            }
            else
            {
                // pgen runs from 2.0834e7 hz(32 bit memory depth) to 3.4e9 hz(128 bit memory depth)
                if (hsReminder > 3.4e9 || hsReminder < 2.0834e7)
                    throw new Exception("Invalid Clock Rate for ParBERT!");

                // Without is7G the rate is kept as given, and only the granularity depends on it,
                // e.g. 2 GHz picks 64.
                if (hsReminder < 1.333333e9)
                {
                    pgenGranularity = 32;
                }
                else if (hsReminder < 2.7e9)
                {
                    pgenGranularity = 64;
                }
                else
                {
                    pgenGranularity = 128;
                }

                // The product is 16777216 at granularity 32 and larger above it, so after the cap
                // every rate in this branch gets memory size 16777216.
                maxGranularity = 1.6777216e7 * (pgenGranularity / 32.0);
                if (maxGranularity > 16777216)
                {
                    maxGranularity = 16777216;
                }

                HsFrequency = hsReminder;
            }

            HsMemorySize = (int)(maxGranularity);
            m_HsMux = pgenGranularity;
        }

        /// <summary>
        /// LpFrequency is stored unchanged. Starting at 16 and 2096640, granularity and memory
        /// halve while the rate lies below a threshold that starts at 334 MHz and halves too. The
        /// break allows at most three halvings, so 100 MHz gives granularity 4 and memory 524160,
        /// and any rate under 83.5 MHz ends at 2 and 262080.
        /// </summary>
        public void CalculateLpParbertParameter(double lpFrequency)
        {
            const int minGranularity = 16;
            const double lpMinFreq = 334e6;
            int findsGran = minGranularity;
            double maxGranularity = 2096640;
            double lpDivider = lpMinFreq;
            double lpReminder = lpFrequency;

            while (lpReminder < lpDivider)
            {
                lpDivider /= 2;
                findsGran /= 2;
                maxGranularity /= 2;

                if (lpDivider < 83.25e6)
                {
                    break;
                }
            }

            LpMemorySize = (int)maxGranularity;
            m_LpMux = findsGran;
            LpFrequency = lpReminder;
        }

        /// <summary>
        /// The HS rate is doubled to at least 1 GHz, then an even AWG multiplier is grown and
        /// stepped down by 2 until rate times multiplier fits MaxSamplingRate. For example, 400 MHz
        /// with a 12 GHz maximum becomes 1.6 GHz with HsBitMultiplicator 4, and the multiplier
        /// reaches 8, then 6, for 9.6 GHz sampling.
        /// </summary>
        public void CalculateAwgParameter(double hsFrequency, double lpFrequency, AwgParameter awgParameter)
        {
            // everything is done according to hs frequency
            // since the hs pattern runs at higher frequency
            // and lp pattern runs at lower frequencies
            // we just divide based on hs frequency since it is a multiple of lp frequency
            AwgMultiplier = 1;
            HsBitMultiplicator = 1;
            while (hsFrequency < 1e9)
            {
                HsBitMultiplicator *= 2;
                hsFrequency *= 2;
            }

            double ff = hsFrequency;
            while (ff * 2 < awgParameter.MaxSamplingRate)
            {
                AwgMultiplier *= 2;
                ff = hsFrequency * AwgMultiplier;
            }

            AwgMultiplier *= 2; // now we _may_ have gone too high
            ff = hsFrequency * AwgMultiplier;

            while (ff > awgParameter.MaxSamplingRate)
            {
                AwgMultiplier -= 2; // we reduce by 2 to avoid odd multiplier
                ff = hsFrequency * AwgMultiplier;
            }

            // This also catches a multiplier stepped down to 0 when twice the rate already exceeds
            // the maximum. The truncated quotient may be odd, e.g. 1.6 GHz with a 2.5 GHz maximum
            // gives 1.
            if (ff < awgParameter.MinSamplingRate || ff > awgParameter.MaxSamplingRate)
            {
                // the sample rate is to high we reduce to max or less.
                AwgMultiplier = (int)(awgParameter.MaxSamplingRate / hsFrequency);
                ff = AwgMultiplier * hsFrequency;
            }

            // LpFrequency takes the doubled HS rate, and the requested LP rate only sets
            // LpBitMultiplicator, e.g. ceil((1.6 GHz / 20 MHz) / 2) = 40.
            HsFrequency = ff / AwgMultiplier;
            LpFrequency = HsFrequency;
            m_HsMux = (awgParameter.MinGranularity / VFMath.ggT(awgParameter.MinGranularity, AwgMultiplier));
            m_LpMux = m_HsMux;
            LpBitMultiplicator = (int)Math.Ceiling((HsFrequency / lpFrequency) / 2);
            LpDivider = 1;
            LpMultiplier = 1;

        }

        /// <summary>
        /// Returns 0 until one of the Calculate methods has run.
        /// </summary>
        public int GetHsMux()
        {
            return m_HsMux;
        }

        public int GetLpMux()
        {
            return m_LpMux;
        }
    }
}
