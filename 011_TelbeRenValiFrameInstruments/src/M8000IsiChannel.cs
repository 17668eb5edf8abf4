/*
 * Models an ISI channel as two (frequency, insertion loss) points, read from text by Parse or
 * built directly by the one-point and two-point subclasses. Parse turns the text into Hz and dB
 * values and hands them to Build, which picks the subclass. Each subclass constructor checks its
 * slope with CalculateSlope and CheckSlope, using MinSlope here and its own MaxSlope. ToString
 * writes the same layout back, and equality and hashing work on the points from GetIsiPoints.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Instruments
{
    public abstract class M8000IsiChannel
    {
        protected const string IndexDescription = "Index must be 1 or 2";

        /// <summary>
        /// The input must contain two "frequency GHz: loss dB" pairs separated by a comma, and only
        /// the loss may be negative; the match runs after spaces are removed.
        /// </summary>
        private const string FormatRegEx = @"\d+(.\d+)?GHz:-?\d+(.\d+)?dB,\d+(.\d+)?GHz:-?\d+(.\d+)?dB";

        public abstract double GetFrequency(int index);
        public abstract double GetInsertionLoss(int index);
        public abstract M8000IsiModeE Mode { get; }
        public abstract M8000IsiPoint[] GetIsiPoints();
        protected abstract double MaxSlope { get; }

        public static M8000IsiChannel Parse(string channelString)
        {
            // Example: "0 GHz: 0 dB, 2.5 GHz: -3 dB" becomes "0:0,2.5:-3" once spaces and letters
            // are gone, giving 0 Hz/0 dB and 2.5e9 Hz/-3 dB. Numbers are read with the invariant
            // culture, so the decimal separator is a dot.
            channelString = channelString.Replace(" ", "");
            if (!Regex.IsMatch(channelString, FormatRegEx))
                throw new System.Exception();

            string RemovedLettersRegEx = "[a-zA-z ]";

            string pointString = Regex.Replace(channelString, RemovedLettersRegEx, "");

            string[] tempString = pointString.Split(',');

            double freq1 = double.Parse((tempString[0].Split(':')[0]), CultureInfo.InvariantCulture)*1e9;
            double iLoss1 = double.Parse((tempString[0].Split(':')[1]), CultureInfo.InvariantCulture);
            double freq2 = double.Parse((tempString[1].Split(':')[0]), CultureInfo.InvariantCulture)*1e9;
            double iLoss2 = double.Parse((tempString[1].Split(':')[1]), CultureInfo.InvariantCulture);

            return Build(freq1, iLoss1, freq2, iLoss2);
        }

        public override string ToString()
        {
            // Writes frequencies in GHz with the invariant culture, in the layout Parse accepts,
            // so the output can be read back by Parse.
            string result = string.Format(CultureInfo.InvariantCulture, "{0} GHz: {1} dB, {2} GHz: {3} dB", GetFrequency(1)/1e9, GetInsertionLoss(1), GetFrequency(2)/1e9, GetInsertionLoss(2));

            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            bool result;
            M8000IsiChannel otherChannel = obj as M8000IsiChannel;

            // Channels of different Mode are never equal. One-point channels return one point and
            // two-point channels two, so within one mode the loop compares points pairwise with
            // exact double equality.
            if (otherChannel != null && Mode == otherChannel.Mode)
            {
                result = true;
                var points = GetIsiPoints();
                var otherPoints = otherChannel.GetIsiPoints();
                for (int index = 0; index < points.Length; ++index)
                {
                    if (!points[index].Equals(otherPoints[index]))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        public override int GetHashCode()
        {
            int result = 0;

            foreach (var point in GetIsiPoints())
            {
                // XOR of the point hashes, consistent with Equals because equal channels hold
                // equal points.
                result ^= point.GetHashCode();
            }

            return result;
        }

        /// <summary>
        /// Returns dB per GHz, because the Hz difference is divided by 1e9; for 0 Hz/0 dB and 2.5e9
        /// Hz/-3 dB it gives 3 / -2.5 = -1.2.
        /// </summary>
        protected double CalculateSlope(double freq1, double iLoss1, double freq2, double iLoss2)
        {
            var numerator = iLoss1 - iLoss2;
            var denominator = (freq1 - freq2)/1e9;

            return numerator / denominator;
        }

        /// <summary>
        /// Accepts slopes from MinSlope (-6) up to the subclass's MaxSlope, both inclusive, and
        /// otherwise throws ArgumentException showing the values to two decimals.
        /// </summary>
        protected void CheckSlope(double slope)
        {
            if (slope > MaxSlope || slope < MinSlope)
            {
                string message = string.Format("The slope is {0} dB/GHz, but it must be between {1} and {2} dB/GHz.",
                    slope.ToString("F2"), MinSlope.ToString("F2"), MaxSlope.ToString("F2"));
                throw new System.ArgumentException(message);
            }
        }

        double MinSlope
        {
            get { return -6.0; }
        }

        /// <summary>
        /// A first point of exactly 0 Hz and 0 dB selects the one-point channel and is dropped,
        /// since that channel reports 0/0 at index 1 anyway. Both constructors copy their points
        /// through M8000IsiPointFactory, so its limits must be set first, or an
        /// InvalidOperationException follows; rule violations raise ArgumentException.
        /// </summary>
        static M8000IsiChannel Build(double freq1, double iLoss1, double freq2, double iLoss2)
        {
            M8000IsiChannel result;
            var point2 = new M8000IsiPoint(freq2, iLoss2);
            if (freq1 == 0.0 && iLoss1 == 0.0)
            {
                result = new OnePointM8000IsiChannel(point2);
            }
            else
            {
                var point1 = new M8000IsiPoint(freq1, iLoss1);
                result = new TwoPointM8000IsiChannel(point1, point2);
            }

            return result;
        }
    }
}
