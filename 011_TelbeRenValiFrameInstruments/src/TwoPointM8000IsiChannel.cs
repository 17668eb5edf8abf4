/*
 * Builds a channel from two points that must rise in frequency and fall with a slope between -6
 * and -1.5 dB/GHz. Extended back to 0 GHz, the line must cross between -2 and 0 dB. The
 * constructor checks these in that order and then copies both points through the factory.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class TwoPointM8000IsiChannel : M8000IsiChannel
    {
        M8000IsiPoint m_Point1;
        M8000IsiPoint m_Point2;

        public TwoPointM8000IsiChannel(M8000IsiPoint point1, M8000IsiPoint point2)
        {
            // Checking the order first keeps the frequency difference used by the slope nonzero.
            CheckFrequencies(point1.Frequency, point2.Frequency);

            double slope = CalculateSlope(point1.Frequency, point1.InsertionLoss, point2.Frequency, point2.InsertionLoss);
            CheckSlope(slope);

            // Example: 1 GHz at -2.5 dB and 2.5 GHz at -5.5 dB give slope 3 / -1.5 = -2 and offset
            // -2.5 - (-2 × 1) = -0.5, which passes. Raising both losses by 1.5 dB gives offset 1,
            // which throws.
            double offset = CalculateOffset(point1.Frequency, point1.InsertionLoss, point2.Frequency, point2.InsertionLoss);
            CheckOffset(offset);

            m_Point1 = M8000IsiPointFactory.Copy(point1);
            m_Point2 = M8000IsiPointFactory.Copy(point2);
        }


        #region public methods

        public override double GetFrequency(int index)
        {
            double result;
            switch (index)
            {
                case 1:
                    result = m_Point1.Frequency;
                    break;
                case 2:
                    result = m_Point2.Frequency;
                    break;
                default:
                    throw new System.ArgumentException(IndexDescription);
            }

            return result;
        }

        public override double GetInsertionLoss(int index)
        {
            double result;
            switch (index)
            {
                case 1:
                    result = m_Point1.InsertionLoss;
                    break;
                case 2:
                    result = m_Point2.InsertionLoss;
                    break;
                default:
                    throw new System.ArgumentException(IndexDescription);
            }

            return result;
        }

        #endregion

        #region Properties

        public override M8000IsiModeE Mode
        {
            get { return M8000IsiModeE.PTWO; }
        }

        public override M8000IsiPoint[] GetIsiPoints()
        {
            // Returns the stored points in frequency order, first then second.
            return new M8000IsiPoint[] { m_Point1, m_Point2 };
        }

        protected override double MaxSlope
        {
            get { return -1.5; }
        }

        protected double MinOffset
        {
            get { return -2.0; }
        }

        #endregion

        #region Private methods and properties

        /// <summary>
        /// Equal frequencies are rejected too, since the test is &gt;=.
        /// </summary>
        void CheckFrequencies(double freq1, double freq2)
        {
            if (freq1 >= freq2)
            {
                throw new System.ArgumentException("The first frequency must be smaller than the second frequency.");
            }
        }

        /// <summary>
        /// Extrapolates the line through both points to 0 GHz: the first loss minus the slope times
        /// the first frequency in GHz.
        /// </summary>
        double CalculateOffset(double freq1, double iLoss1, double freq2, double iLoss2)
        {
            var slope = CalculateSlope(freq1, iLoss1, freq2, iLoss2);

            return iLoss1 - (slope*freq1/1e9);
        }

        /// <summary>
        /// The range is inclusive, so offsets from -2 to 0 dB pass.
        /// </summary>
        void CheckOffset(double offset)
        {
            if (offset > MaxOffset || offset < MinOffset)
            {
                string message = string.Format("The offset is {0} dB, but it must be between {1} and {2} dB.",
                    offset.ToString("F2"), MinOffset.ToString("F2"), MaxOffset.ToString("F2"));

                throw new System.ArgumentException(message);
            }
        }


        double MaxOffset
        {
            get { return 0.0; }
        }

        #endregion
    }
}
