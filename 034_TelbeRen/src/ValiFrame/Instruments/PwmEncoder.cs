/*
 * Encodes a bit string into pulse-width form. Each input bit becomes a run of output bits, split
 * by m_Ratio into a pulse part and a neutral part whose order tells a one from a zero. The run
 * length per bit starts from the ratio of final to PWM data rate and is stretched or shrunk along
 * a sine curve between m_MinVariation and m_MaxVariation. A carried rounding error (diff) keeps
 * the running sum close to the exact value. SetParams supplies every rate and variation setting.
 * CalculatePwmParameters computes the shared values. EncodePattern and CalculateEncodedLength both
 * run the same per-bit calculation in CalculateTotalBits, so their lengths match when roundUp is
 * false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace TelbeRen.ValiFrame.Instruments
{
    public class PwmEncoder : PatternEncoder
    {
        double m_PwmDataRate = 0;
        double m_FinalDataRate = 0;
        double m_Ratio = 0.67; //Ratio between total bit length and pwm index bit length for each bit
        double m_MinActualDatarate = 0;
        double m_MaxActualDatarate = 0;
        /// <summary>
        /// Sign selects the mode in CalculatePwmParameters: negative scales the sine period to the
        /// pattern length, positive gives a period of that many bits.
        /// </summary>
        double m_VariationSpeed;
        double m_MinVariation;
        double m_MaxVariation;
        int m_PatternGranularity;
        bool m_Inverted = false; //Inverted Signaling
        double m_BitLengthError = 0;
        public double BitLengthError
        {
            get { return m_BitLengthError; }
            set { m_BitLengthError = value; }
        }

        public PwmEncoder()
        {
            m_PwmDataRate = 0;
            m_FinalDataRate = 0;
            m_Ratio = 0.67; //Ratio between total bit length and pwm index bit length for each bit
            m_MinActualDatarate = 0;
            m_MaxActualDatarate = 0;
            m_Inverted = false; //Inverted Signaling
            m_BitLengthError = 0;
        }

        public void SetParams(double pwmDataRate, double finalDataRate, double ratio, double minActualDatarate, double maxActualDatarate, bool inverted, 
            double variationSpeed, double minVariation, double maxVariation, int patternGranularity)
        {
            m_PwmDataRate = pwmDataRate;
            m_FinalDataRate = finalDataRate;
            m_Ratio = ratio;
            m_MinActualDatarate = minActualDatarate;
            m_MaxActualDatarate = maxActualDatarate;
            m_Inverted = inverted;
            m_VariationSpeed = variationSpeed;
            m_MinVariation = minVariation;
            m_MaxVariation = maxVariation;
            m_PatternGranularity = patternGranularity;
        }

        /// <summary>
        /// Worked example: with rates giving an optimum of 10 bits, no variation and ratio 0.67,
        /// pwmBits is round(6.7) = 7 and neutralBits is 3. A '1' becomes 0000000111 before
        /// inversion and a '0' becomes 0000000111 only in reverse, i.e. 0000000111 for one and
        /// 1110000000-style order for zero; any character other than '1' is encoded as a zero.
        /// </summary>
        public override string EncodePattern(string pattern, bool roundUp = false)
        {
            if (pattern == null || pattern == "")
            {
                return "";
            }
            StringBuilder encodedPattern = new StringBuilder();
            int optimumBitLength;
            double variationSpeed;
            double diff;
            int correctedBitLength;
            double correctionFactor;
            // diff comes back holding the leftover error of the estimation pass, so the per-bit
            // loop below starts from that residue rather than from zero.
            CalculatePwmParameters(pattern.Length, out optimumBitLength, out variationSpeed, out diff, out correctedBitLength, out correctionFactor);
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                int totalBits = CalculateTotalBits(pattern.Length, roundUp, optimumBitLength, variationSpeed, ref diff, correctionFactor, i);
                int pwmBits = (int)Math.Round((double)totalBits * m_Ratio);
                int neutralBits = totalBits - pwmBits;
                if (c == '1')
                {
                    for (int j = 0; j < neutralBits; j++)
                    {
                        encodedPattern.Append(m_Inverted ? '1' : '0');
                    }
                    for (int j = 0; j < pwmBits; j++)
                    {
                        encodedPattern.Append(m_Inverted ? '0' : '1');
                    }
                }
                else
                {
                    for (int j = 0; j < pwmBits; j++)
                    {
                        encodedPattern.Append(m_Inverted ? '1' : '0');
                    }
                    for (int j = 0; j < neutralBits; j++)
                    {
                        encodedPattern.Append(m_Inverted ? '0' : '1');
                    }
                }
            }
            // When m_VariationSpeed is anything other than 50, the output is nudged by at most one
            // bit toward correctedBitLength. If too long, roundUp keeps the extra bit and sets the
            // inherited m_AccumulatedError to 1 instead of trimming it.
            if (m_VariationSpeed != 50)
            {
                if (encodedPattern.Length > correctedBitLength)
                {
                    if (roundUp)
                    {
                        m_AccumulatedError = 1;
                    }
                    else
                    {
                        encodedPattern.Remove(encodedPattern.Length - 1, 1);
                    }
                }
                else if (encodedPattern.Length < correctedBitLength)
                {
                    encodedPattern.Append(m_Inverted ? '0' : '1');
                }
            }
            return encodedPattern.ToString();
        }

        /// <summary>
        /// Scales the optimum length by a sine-based factor: a positive sine s maps to 1 +
        /// s*(max-1), otherwise to 1 + s*(1-min). For example, with optimum 10, s = 1 and max 1.1
        /// give 11 bits, and s = -1 with min 0.9 gives 9. Only the last bit is rounded up when
        /// roundUp is set.
        /// </summary>
        private int CalculateTotalBits(int patternLength, bool roundUp, int optimumBitLength, double variationSpeed, ref double diff, double correctionFactor, int i)
        {
            int totalBits = optimumBitLength;
            double bitLengthOffset2 = Math.Sin(variationSpeed * i);
            if (bitLengthOffset2 > 0)
            {
                bitLengthOffset2 = (bitLengthOffset2) * (m_MaxVariation - 1) + 1;
            }
            else
            {
                bitLengthOffset2 = (bitLengthOffset2) * (1 - m_MinVariation) + 1;
            }
            double floatTotalBits = optimumBitLength * bitLengthOffset2 * correctionFactor - diff;
            if ((i == patternLength - 1) && roundUp != false)
            {
                totalBits = (int)Math.Ceiling(floatTotalBits);
            }
            else
            {
                totalBits = (int)Math.Round(floatTotalBits, MidpointRounding.AwayFromZero);
            }
            // The rounding error is carried in diff before the clamp below, so it tracks the exact
            // sum. For example, 10.5 rounds to 11 and leaves diff 0.5, and the next 10.5 then
            // becomes 10.0, keeping two bits at 21 in total.
            diff = totalBits - (optimumBitLength * bitLengthOffset2 * correctionFactor) + diff;
            // Each bit gets at least 3 output bits, whatever the rates and variation.
            if (totalBits < 3)
            {
                totalBits = 3;
            }
            return totalBits;
        }

        /// <summary>
        /// Follows the same steps as EncodePattern with roundUp false, so it predicts that output's
        /// length without building the string; zero or negative input gives 0.
        /// </summary>
        public override double CalculateEncodedLength(int unencodedLength)
        {
            if (unencodedLength <= 0)
            {
                return 0;
            }
            int totalEncodedLength = 0;
            int optimumBitLength;
            double variationSpeed;
            double diff;
            int correctedBitLength;
            double correctionFactor;
            CalculatePwmParameters(unencodedLength, out optimumBitLength, out variationSpeed, out diff, out correctedBitLength, out correctionFactor);
            for (int i = 0; i < unencodedLength; i++)
            {
                totalEncodedLength += CalculateTotalBits(unencodedLength, false, optimumBitLength, variationSpeed, ref diff, correctionFactor, i);
            }
            if (m_VariationSpeed != 50)
            {
                if (totalEncodedLength > correctedBitLength)
                {
                    totalEncodedLength--;
                }
                else if (totalEncodedLength < correctedBitLength)
                {
                    totalEncodedLength++;
                }
            }
            return totalEncodedLength;
        }

        private void CalculatePwmParameters(int patternLength, out int optimumBitLength, out double variationSpeed, out double diff, out int correctedBitLength, out double correctionFactor)
        {
             // first do a rough estimation
            optimumBitLength = (int)Math.Round(m_FinalDataRate / m_PwmDataRate);
            // A negative setting gives a sine period of patternLength / |m_VariationSpeed| bits
            // with inverted phase; a positive one gives a period of m_VariationSpeed bits.
            if (m_VariationSpeed < 0)
            {
                variationSpeed = 2 * Math.PI / patternLength * m_VariationSpeed;
            }
            else
            {
                variationSpeed = 2 * Math.PI / m_VariationSpeed;
            }
            // totalEncodedLength is summed here and leaves the method as correctedBitLength, the
            // target length for the encoded pattern.
            int totalEncodedLength = 0;
            diff = 0;
            for (int i = 0; i < patternLength; i++)
            {
                 // now determine exactly for every bit
                int totalBits = optimumBitLength;
                double bitLengthOffset2 = Math.Sin(variationSpeed * i);
                if (bitLengthOffset2 > 0)
                {
                    bitLengthOffset2 = (bitLengthOffset2) * (m_MaxVariation - 1) + 1;
                }
                else
                {
                    bitLengthOffset2 = (bitLengthOffset2) * (1 - m_MinVariation) + 1;
                }
                // Same rounding and error carry as CalculateTotalBits, but without the correction
                // factor, which is fixed at 1 below, so this pass and the encoding pass round the
                // same way.
                totalBits = (int)Math.Round(optimumBitLength * bitLengthOffset2 - diff, MidpointRounding.AwayFromZero);
                diff = totalBits - (optimumBitLength * bitLengthOffset2) + diff;
                if (totalBits < 3)
                {
                    totalBits = 3;
                }
                totalEncodedLength += totalBits;
            }
            correctedBitLength = totalEncodedLength;
            correctionFactor = 1;
        }
    }
}
