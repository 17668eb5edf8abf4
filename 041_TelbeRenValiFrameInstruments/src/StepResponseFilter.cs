using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TelbeRen.ValiFrame.Base;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Turns a measured step response, or a pulse given directly, into a sampled pulse shape whose
    /// values sum to the "Scaling factor" parameter.
    /// </summary>
    public class StepResponseFilter : Filter, IFilter
    {
        public float[,] m_InputData;
        private double m_InputDataSampleRate;

        public StepResponseFilter() :
            base()
        {
            // Parameter order matters: RecalculateFilter reads these by index (0 sample rate, 1
            // threshold, 2 scaling, 3 time scaling).
            m_Parameters = new[] {
                new Parameter("Sample Rate", 2e9),
                new Parameter("Minimum", 0.001),
                new Parameter("Scaling factor", 1.0),
                new Parameter("Time Scaling", 1.0)
            };
        }

        public override void ReadFile(string fileName)
        {
            StreamReader sr = null;
            List<double> txl = new List<double>();
            List<double> tyl = new List<double>();
            string tl;
            int counter;

            m_Version = "1.0";
            try {
                sr = File.OpenText(fileName);
                counter = 0;
                while ((tl = sr.ReadLine()) != null) {
                    // Lines starting with "!" are comments; "#" keys set parameters; every other
                    // line must hold at least a time and a value.
                    if (!tl.StartsWith("!")) {
                        if (tl.StartsWith("#Version=")) {
                            m_Version = tl.Substring(tl.IndexOf('=') + 1);
                        } else if (tl.StartsWith("#Scaling=")) {
                            SetParameter("Scaling factor",
                                double.Parse(tl.Substring(tl.IndexOf('=') + 1), CultureInfo.InvariantCulture));
                        } else if (tl.StartsWith("#TimeScaling=")) {
                            SetParameter("Time Scaling",
                                double.Parse(tl.Substring(tl.IndexOf('=') + 1), CultureInfo.InvariantCulture));
                        } else {
                            counter++;
                            // Splitting on space, semicolon, tab or comma with empty entries
                            // removed lets CSV and column formats both parse; fields past the
                            // second are ignored.
                            var parts = tl.Split(new char[] { ' ', ';', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length < 2) {
                                throw new Exception("Syntax Error in Line " + counter + ": " + tl);
                            }
                            txl.Add(double.Parse(parts[0], CultureInfo.InvariantCulture));
                            tyl.Add(double.Parse(parts[1], CultureInfo.InvariantCulture));
                        }
                    }
                }
            } catch (Exception ex) {
                throw ex;
            } finally {
                if (sr != null) {
                    sr.Close();
                }
            }

            // Sanity check testing the equidistance of the time values
            // calculate total duration
            var totalTime = txl[txl.Count - 1] - txl[0];
            // calculate sample rate of input data
            var rx = Math.Round(totalTime / (txl.Count -1), 15);
            double drx = 0.0;
            for (int i = 1; i < txl.Count; i++) {
                drx = Math.Round(txl[i] - txl[i - 1], 15);
                if (Math.Abs(drx - rx) > 0.000000000000010) {   // =1e-14 => 10fs
                    throw new Exception("Input data values are not aquidistant in time!");
                }
            }
            // This is the point count over the span, not (count - 1) over the span, so it is
            // slightly above the true rate; e.g. 11 points over 10 ns gives 1.1e9.
            m_InputDataSampleRate = (txl.Count) / totalTime;

            // Detect step response, if first and last entry differ much
            if (Math.Abs(tyl[0] - tyl[tyl.Count - 1]) > 0.2) {
                // calculate derivative from data
                m_InputData = new float[2, txl.Count - 1];
                float dymax = 0.0f;
                for (int i = 0; i < m_InputData.Length / 2; i++) {
                    // Each derivative point sits at the midpoint of its two source times.
                    m_InputData[0, i] = (float)(txl[i] + txl[i + 1]) / 2;
                    if (txl[i] != txl[i + 1]) {
                        m_InputData[1, i] = (float)((tyl[i] - tyl[i + 1]) / (txl[i] - txl[i + 1]));
                    }
                    // dymax collects the largest magnitude so the pulse peak becomes exactly 1.0;
                    // a flat input leaves dymax at zero and the division yields NaN or infinity.
                    if (Math.Abs(m_InputData[1, i]) > dymax) {
                        dymax = (float)Math.Abs(m_InputData[1, i]);
                    }
                }
                // normalize derivative to 1.0
                for (int i = 0; i < m_InputData.Length / 2; i++) {
                    m_InputData[1, i] /= dymax;
                }
            } else {
                // input data seems to already contain single pulse, so use 'as is'
                m_InputData = new float[2, txl.Count];
                for (int i = 0; i < txl.Count; i++) {
                    m_InputData[0, i] = (float)txl[i];
                    m_InputData[1, i] = (float)tyl[i];
                }
            }
        }

        protected override void RecalculateFilter()
        {
            // Nothing is read yet, so the previous interval data is kept as it was.
            if ((m_InputData == null) || (m_InputData.GetLength(1) ==0)){
                return;
            }
            // undo the last filter operation
            m_IntervalData.Clear();

            // start by finding first point which is ABOVE threshold
            float sum = 0;
            int startIndex = 0, endIndex = m_InputData.GetLength(1) - 1;

            // find start of step, which is the first point above threshold in the data
            bool found = false;
            double timeScaling = m_Parameters[3].Value;
            for (int i = 0; i < m_InputData.GetLength(1); i++) {
                if (Math.Abs(m_InputData[1, i]) >= m_Parameters[1].Value) {
                    found = true;
                    // Starting one sample before the first point above threshold keeps the rising
                    // edge in the window; index 0 falls back to 0 below.
                    startIndex = i - 1;           
                    break;
                }
            }
            if ((!found) || (startIndex < 0)) {
                startIndex = 0;
            }
            // search for maximum step of the data in the selected time window
            double maxStep = 0;
            double maxPos = 0;
            for (int i = startIndex; i < m_InputData.GetLength(1); i++) {
                if (Math.Abs(m_InputData[1, i]) > maxStep) {
                    maxStep = Math.Abs(m_InputData[1, i]);
                    maxPos = m_InputData[0, i];
                }
            }
            // find end of step, which is the last point above threshold in the data
            for (int i = m_InputData.GetLength(1) - 1; i >= 0 ; i--) {
                if (Math.Abs(m_InputData[1, i]) >= m_Parameters[1].Value) {
                    endIndex = i;
                    break;
                }
            }

            // data is analysed and start, end and maximum are found. Now we
            // interpolate the input data to the requested sample rate and 
            // calculate the number of output intervals and their values
            double startTime = m_InputData[0, startIndex];
            double index = 0;
            double endTime = m_InputData[0, endIndex];

            // we do also need to adjust the input to sampled points such that
            // the maximum of the input comes on a exact sample point of the output
            double interval = 1.0 / m_Parameters[0].Value / timeScaling;
            // The window length from start to end sets the number of output samples.
            int count = (int)Math.Ceiling((endTime - startTime) / interval);
            // Shifting the start by the fractional part of (peak - start) / interval puts the peak
            // exactly on an output sample; e.g. peak 2.3 intervals after start moves the start by
            // 0.3 intervals.
            var dt = Base.VFMath.Frac((maxPos - startTime) / interval) * interval;

            startTime += dt;

            // Do the interpolation of the input data and generate the
            // output sampled data
            m_IntervalData.Clear();
            for (int i = 0; i < count; i++) {
                index = i * interval + startTime;

                // Default j is the last input point, used when the output time lies beyond all
                // input times.
                int j = m_InputData.GetLength(1) - 1;
                for (int k = 0; k < m_InputData.GetLength(1); k++) {
                    if (m_InputData[0, k] > index) {
                        j = k - 1;
                        break;
                    }
                }
                if (j < 0) j = 0;
                // we have found the time interval for which to interpolate
                // linearly
                float x;
                if (j < (m_InputData.GetLength(1) - 1)) {
                    x = (float)((index - m_InputData[0, j]) /
                        (m_InputData[0, j + 1] - m_InputData[0, j]));
                } else {
                    x = 1;
                }
                // Clamping x holds outputs before the first input point at the first value instead
                // of extrapolating.
                if (x < 0) x = 0;
                if (x > 1) x = 1;
                if ((j + 1) < m_InputData.GetLength(1)) {
                    m_IntervalData.Add(m_InputData[1, j] * (1 - x) +
                        m_InputData[1, j + 1] * x);
                } else {
                    m_IntervalData.Add(m_InputData[1, j]);
                }
                sum += m_IntervalData[i];
            }

            // the output needs to be "clipped" at the start and end as needed, being determined
            // by the threshold in the original data
            sum = 0;
            for (int i = m_IntervalData.Count - 1; i >= 0; i--) {
                sum += m_IntervalData[i];
            }
            Console.WriteLine("Sum = " + sum +
                "; Number of Points = " + m_IntervalData.Count);
            // normalize data to sum 1.0 (here because of the following clipping operations)
            // clip output to minimize time interval required where TTc != 1.0
            for (int i = 0; i < m_IntervalData.Count; i++) {
                m_IntervalData[i] /= sum;
            }

            // remove all "very small" bits in the beginning and the end of the output
            // this is done by going along from the beginning and the end until the
            // threshold is reached and cutting the data there
            while ((m_IntervalData.Count > 2) && (Math.Abs(m_IntervalData[1]) < m_Parameters[1].Value)) {
                m_IntervalData.RemoveAt(0);
            }
            while ((m_IntervalData.Count > 2) && (Math.Abs(m_IntervalData[m_IntervalData.Count - 2]) < m_Parameters[1].Value)) {
                m_IntervalData.RemoveAt(m_IntervalData.Count - 1);
            }

            // normalize data to sum of 1.0 using the new factor
            sum = 0;
            for (int i = m_IntervalData.Count - 1; i >= 0; i--) {
                sum += m_IntervalData[i];
            }
            // Done with the maths
            sum /= (float)m_Parameters[2].Value;
            Console.WriteLine("Sum = " + sum + "; Number of Points = " + m_IntervalData.Count);

            // normalize data to sum 1.0 with new factor 
            for (int i = 0; i < m_IntervalData.Count; i++) {
                m_IntervalData[i] /= sum;
            }
        }
    }
}
