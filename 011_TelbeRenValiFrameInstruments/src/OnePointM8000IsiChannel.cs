/*
 * Builds a channel from one stored point plus an implied origin at 0 Hz and 0 dB, which
 * GetFrequency and GetInsertionLoss report for index 1.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class OnePointM8000IsiChannel : M8000IsiChannel
    {
        M8000IsiPoint m_Point;

        /// <summary>
        /// The slope from the origin must lie between -6 and -0.01 dB/GHz: 2.5 GHz at -3 dB gives
        /// -1.2 and passes, while 0 dB gives 0 and throws ArgumentException. The point is then
        /// copied through the factory, which needs its limits set.
        /// </summary>
        public OnePointM8000IsiChannel(M8000IsiPoint point)
        {
            double slope = CalculateSlope(0, 0, point.Frequency, point.InsertionLoss);
            CheckSlope(slope);

            m_Point = M8000IsiPointFactory.Copy(point);
        }

        #region public methods

        public override double GetFrequency(int index)
        {
            double result;
            switch (index)
            {
                case 1:
                    result = 0.0;
                    break;
                case 2:
                    result = m_Point.Frequency;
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
                    result = 0.0;
                    break;
                case 2:
                    result = m_Point.InsertionLoss;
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
            get { return M8000IsiModeE.PONE; }
        }

        /// <summary>
        /// Returns only the stored point, not the implied origin, so the array has one element.
        /// </summary>
        public override M8000IsiPoint[] GetIsiPoints()
        {
            return new M8000IsiPoint[] { m_Point };
        }

        protected override double MaxSlope
        {
            get { return -0.01; }
        }

        #endregion
    }
}
