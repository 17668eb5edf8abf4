using System;
using System.Linq;
using System.Text;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The base encoder passes patterns through unchanged. AccumulatedError carries rounding
    /// between calls, so consecutive blocks join without drift.
    /// </summary>
    public class PatternEncoder
    {
        protected decimal m_AccumulatedError;

        public decimal AccumulatedError
        {
            get { return m_AccumulatedError; }
            set { m_AccumulatedError = value; }
        }

        public virtual string EncodePattern(string pattern, bool roundUp = false)
        {
            // Do nothing - just return the same string
            return pattern;
        }

        public virtual double CalculateEncodedLength(int unencodedLength)
        {
            // Do nothing - just return the same value
            return unencodedLength;
        }
    }


    public class PatternSpreader : PatternEncoder
    {
        private decimal m_SpreadedDataRate;
        private decimal m_BaseDataRate;

        public PatternSpreader()
            : base()
        {
            m_BaseDataRate = 0;
            m_SpreadedDataRate = 0;
            m_AccumulatedError = 0;
        }

        public void SetParams(decimal spreadedDataRate, decimal baseDataRate)
        {
            m_BaseDataRate = baseDataRate;
            m_SpreadedDataRate = spreadedDataRate;
        }

        public override string EncodePattern(string pattern, bool roundUp = false)
        {
            if (m_SpreadedDataRate == m_BaseDataRate)
                return pattern;

            // Spreading can only repeat bits, so a target rate above the base rate cannot be
            // produced. Equal rates return the pattern as it is, even if both are 0.
            if (m_SpreadedDataRate > m_BaseDataRate)
                throw new PlaintextScriptException("Script Post-Processor", "Data rate " + m_SpreadedDataRate + "bps is too low and cannot be generated");

            // Allocate enough memory for the expected size of the new pattern
            int capacity = (int)Math.Ceiling(CalculateEncodedLength(pattern.Length));
            StringBuilder spreadedPattern = new StringBuilder(capacity);

            decimal spreadFactor = m_BaseDataRate / m_SpreadedDataRate;
            decimal accumulatedError = m_AccumulatedError;

            for (int i = 0; i < pattern.Length; i++)
            {
                // The number of times to spread out a single source bit is balanced so as to
                // minimize the error (rounding error is carried to the next bit).
                decimal accError = spreadFactor - accumulatedError;
                // Math.Round on a decimal rounds to even. Example: a factor of 2.5 starting with
                // no error gives 2, then 3, alternating, an average of 2.5.
                int numSpreadedBits = (int)Math.Round(accError);


                // If requested, the last bit is rounded up instead of to the nearest count
                if (i == (pattern.Length - 1))
                {
                    // Rounding the last bit up never makes a block short; the extra length is
                    // carried forward as negative error.
                    if (roundUp)
                        numSpreadedBits = (int)Math.Ceiling(accError);
                }

                // Calculate error and store it for the next source bit
                accumulatedError += numSpreadedBits - spreadFactor;

                // Spread it out!
                spreadedPattern.Append(pattern[i], numSpreadedBits);
            }

            // Stored so the next call continues from the same remainder; reset it to start a fresh
            // stream.
            m_AccumulatedError = accumulatedError;

            return spreadedPattern.ToString();
        }

        public override double CalculateEncodedLength(int unencodedLength)
        {
            // Exact, unrounded length; EncodePattern rounds it up for the buffer capacity. A
            // spread rate of 0 gives Infinity here.
            return (unencodedLength * (double)m_BaseDataRate / (double)m_SpreadedDataRate);
        }
    }
}
