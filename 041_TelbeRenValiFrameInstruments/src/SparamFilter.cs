/*
 * Turns Touchstone S-parameter data into a resampled time-domain filter response. ReadFile parses
 * a 2- or 4-port file into 4x4 complex matrices, one per frequency. It may swap ports 1 and 2, and
 * then passes the list to ConvertToTimeDomain, which adds a DC point and makes the point count
 * odd. CalculateTimeFilter then builds a conjugate-mirrored spectrum, inverse-transforms it with
 * AForge's DFT, and trims the real response around its peak into m_InputData, with a mean-value
 * gain in m_OriginalSum. RecalculateFilter recomputes that response from the stored S-parameters
 * and current parameters, resamples it onto the sample-rate grid in m_IntervalData and normalizes
 * it before applying the gain. WriteSParameterFile and WriteCsvFile export point lists as
 * Touchstone RI text or as dB magnitudes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using TelbeRen.ValiFrame.Base;
using AForge.Math;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Filter built from measured S-parameters. Its time response comes from a file read or a
    /// ConvertToTimeDomain call, and RecalculateFilter turns it into interval data.
    /// </summary>
    public class SparamFilter : Filter, IFilter
    {
        /// <summary>
        /// When true and a file name is given, CalculateTimeFilter writes its intermediate spectrum
        /// and trimmed response next to the input file.
        /// </summary>
        private bool m_ExportData = true;
        /// <summary>
        /// Trimmed time response: row 0 holds time relative to the first kept sample, and row 1
        /// holds amplitude, first normalized to the peak magnitude and then divided by a
        /// length-based factor.
        /// </summary>
        public float[,] m_InputData;
        /// <summary>
        /// Three rows per inverse-DFT sample: time, real part and imaginary part, taken before any
        /// Sigma smoothing or trimming.
        /// </summary>
        private double[,] m_ComplexFilter;
        /// <summary>
        /// After CalculateTimeFilter it holds the mean of the real time response; RecalculateFilter
        /// multiplies its final values by it.
        /// </summary>
        private float m_OriginalSum = 1.0f;
        /// <summary>
        /// Chooses between the InvertS12DD path with a lower cutoff and the direct SDD12 path with
        /// a 40 GHz cutoff.
        /// </summary>
        private bool m_Deembedd;

        /// <summary>
        /// Stays null until ReadFile or ConvertToTimeDomain runs; ConvertToTimeDomain stores the
        /// caller's own list here and modifies it.
        /// </summary>
        private List<VFsParameter> m_SParameters;

        /// <summary>
        /// Constructor
        /// </summary>
        public SparamFilter()
        {
            // Code below reads these by index (0 sample rate, 1 minimum, 2 Sigma, 3 scaling
            // factor, 4 time scaling), so their order must not change.
            this.m_Parameters = new Parameter[5]
            {
                new Parameter("Sample Rate", 2.0E+9),
                new Parameter("Minimum", 0.002),
                new Parameter("Sigma", 0.0),
                new Parameter("Scaling factor", 1.0),
                new Parameter("Time Scaling", 1.0)
            };
        }

        /// <summary>
        /// Returns all S-parameters
        /// </summary>
        public VFsParameter[] sParameter
        {
            // Before any S-parameters are loaded the list is null, so this getter throws a
            // NullReferenceException.
            get { return m_SParameters.ToArray(); }
        }

        /// <summary>
        /// Return the calculated complex filter
        /// </summary>
        public double[,] ComplexFilter
        {
            get
            {
                // Null until CalculateTimeFilter has run at least once.
                return m_ComplexFilter;
            }
        }

        /// <summary>
        /// Indicator if the decision to de-embed the data is on.
        /// </summary>
        public bool Deembedd
        {
            get
            {
                // Read when the time filter is computed, so it must be set before ReadFile to
                // affect the first result; RecalculateFilter reads it again.
                return m_Deembedd;
            }
            set
            {
                m_Deembedd = value;
            }
        }

        /// <summary>
        /// Read a Touchstone file and use its S-parameters as the filter.
        /// Time domain conversion is needed.
        /// </summary>
        /// <param name="fileName">The Touchstone file name.</param>
        public override void ReadFile(string fileName)
        {
            // Closed in the finally block whether parsing succeeds or throws.
            StreamReader readtext = null;
            m_SParameters = new List<VFsParameter>();
            bool mag = false;
            bool ri = false;
            bool dBScale = false;
            // Scratch matrices reused for every point: s1 takes the first value of each pair
            // (magnitude, dB or real part) and s2 the second (angle in degrees or imaginary part).
            double[,] s1 = new double[4, 4];
            double[,] s2 = new double[4, 4];
            int nPorts = 4;
            // Frequencies are kept in Hz; the option line names the file's unit, GHz by default.
            double frequencyUnit = 1.0E9;
            bool invert = true;
            // Files ending in s2p start as 2-port and everything else as 4-port; a [Number of
            // Ports] line overrides either.
            if (Path.GetExtension(fileName).ToLower().Contains("s2p"))
                nPorts = 2;
            try
            {
                readtext = File.OpenText(fileName);
                string line;
                int lineNo = 0;
                while (true)
                {
                    // A fresh parameter is created each pass, so no point shares matrices with the
                    // previous one.
                    VFsParameter parameter = new VFsParameter();
                    line = readtext.ReadLine();
                    ++lineNo;
                    if (line == null)
                    {
                        break;
                    }
                    // Only fully empty lines are skipped; a line of just spaces splits into no
                    // words and fails the three-word check below.
                    if (line == "") continue;
                    if (line.StartsWith("!")) continue;
                    if (line.StartsWith("#"))
                    {
                        string unit = line.ToLower();
                        // Checked in order ghz, mhz, khz, hz, because "ghz" also contains "hz".
                        // Example: "# MHz S MA R 50" gives 1.0E6, and a header with no unit keeps
                        // GHz.
                        frequencyUnit = unit.Contains("ghz") ? 1.0E9 : unit.Contains("mhz") ? 1.0E6 : unit.Contains("khz") ? 1.0E3 : unit.Contains("hz") ? 1.0 : 1.0E9;
                        // The option line is case-insensitive. A header that matches none of the
                        // formats is rejected.
                        if (unit.Contains("hz s ri"))
                        {
                            ri = true;
                            continue;
                        }
                        if (line.ToLower().Contains("hz s ma"))
                        {
                            mag = true;
                            continue;
                        }
                        if (unit.Contains("hz s db"))
                        {
                            dBScale = true;
                            continue;
                        }

                        throw new FormatException("Invalid sparameter file format. Mag and RI is allowed" + line);
                    }

                    if (line.ToLower().StartsWith("[number of ports]"))
                    {
                        // "[number of ports]" is 17 characters, so the count starts right after
                        // the closing bracket.
                        nPorts = int.Parse(line.Substring(17).Trim());
                        continue;
                    }
                    
                    string[] words = line.Split(new char[] { ' ', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Fewer than three words can hold neither a frequency nor one value pair.
                    if (words.Length < 3)
                        throw(new Exception("Syntax Error in Line " + lineNo + ": " + line));
                    if (words[0] == "")
                        continue;
                    // A 4-port point's first line needs the frequency plus 8 values (9 words), and
                    // a 2-port line needs at least 5.
                    if ((words.Length < 9 && nPorts == 4) || (words.Length < 5 && nPorts == 2))
                        throw (new Exception("Syntax Error in Line " + lineNo + ": " + line));
                    // Stored in Hz, e.g. "1.5" in a GHz file becomes 1.5E9.
                    parameter.frequency = double.Parse(words[0], CultureInfo.InvariantCulture) * frequencyUnit;
                    parameter.sr = new double[4, 4];
                    parameter.si = new double[4, 4];

                    if (nPorts == 4)
                    {
                        // A 4-port point spans four lines: this one holds row 0 (S11 to S14) as
                        // value pairs after the frequency, and the next three lines hold rows 1 to
                        // 3 without a frequency.
                        s1[0, 0] = double.Parse(words[1], CultureInfo.InvariantCulture);
                        s2[0, 0] = double.Parse(words[2], CultureInfo.InvariantCulture);
                        s1[0, 1] = double.Parse(words[3], CultureInfo.InvariantCulture);
                        s2[0, 1] = double.Parse(words[4], CultureInfo.InvariantCulture);
                        s1[0, 2] = double.Parse(words[5], CultureInfo.InvariantCulture);
                        s2[0, 2] = double.Parse(words[6], CultureInfo.InvariantCulture);
                        s1[0, 3] = double.Parse(words[7], CultureInfo.InvariantCulture);
                        s2[0, 3] = double.Parse(words[8], CultureInfo.InvariantCulture);
                        // If the file ends in the middle of a point, ReadLine returns null and
                        // Trim throws a NullReferenceException.
                        line = readtext.ReadLine();
                        ++lineNo;
                        words = line.Trim().Split(new char[] { ' ', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length < 8)
                            throw (new Exception("Syntax Error in Line " + lineNo + ": " + line));

                        s1[1, 0] = double.Parse(words[0], CultureInfo.InvariantCulture);
                        s2[1, 0] = double.Parse(words[1], CultureInfo.InvariantCulture);
                        s1[1, 1] = double.Parse(words[2], CultureInfo.InvariantCulture);
                        s2[1, 1] = double.Parse(words[3], CultureInfo.InvariantCulture);
                        s1[1, 2] = double.Parse(words[4], CultureInfo.InvariantCulture);
                        s2[1, 2] = double.Parse(words[5], CultureInfo.InvariantCulture);
                        s1[1, 3] = double.Parse(words[6], CultureInfo.InvariantCulture);
                        s2[1, 3] = double.Parse(words[7], CultureInfo.InvariantCulture);
                        line = readtext.ReadLine();
                        ++lineNo;
                        words = line.Trim().Split(new char[] { ' ', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length < 8)
                            throw (new Exception("Syntax Error in Line " + lineNo + ": " + line));

                        s1[2, 0] = double.Parse(words[0], CultureInfo.InvariantCulture);
                        s2[2, 0] = double.Parse(words[1], CultureInfo.InvariantCulture);
                        s1[2, 1] = double.Parse(words[2], CultureInfo.InvariantCulture);
                        s2[2, 1] = double.Parse(words[3], CultureInfo.InvariantCulture);
                        s1[2, 2] = double.Parse(words[4], CultureInfo.InvariantCulture);
                        s2[2, 2] = double.Parse(words[5], CultureInfo.InvariantCulture);
                        s1[2, 3] = double.Parse(words[6], CultureInfo.InvariantCulture);
                        s2[2, 3] = double.Parse(words[7], CultureInfo.InvariantCulture);

                        line = readtext.ReadLine();
                        ++lineNo;
                        words = line.Trim().Split(new char[] { ' ', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length < 8)
                            throw (new Exception("Syntax Error in Line " + lineNo + ": " + line));

                        s1[3, 0] = double.Parse(words[0], CultureInfo.InvariantCulture);
                        s2[3, 0] = double.Parse(words[1], CultureInfo.InvariantCulture);
                        s1[3, 1] = double.Parse(words[2], CultureInfo.InvariantCulture);
                        s2[3, 1] = double.Parse(words[3], CultureInfo.InvariantCulture);
                        s1[3, 2] = double.Parse(words[4], CultureInfo.InvariantCulture);
                        s2[3, 2] = double.Parse(words[5], CultureInfo.InvariantCulture);
                        s1[3, 3] = double.Parse(words[6], CultureInfo.InvariantCulture);
                        s2[3, 3] = double.Parse(words[7], CultureInfo.InvariantCulture);
                    }
                    else if (nPorts == 2)
                    {
                        // Cleared for each 2-port point. In dB format Double.MinValue gives
                        // 10^(MinValue/20), which is 0, so unused entries end with zero magnitude
                        // just as in the other formats.
                        for (int i = 0; i < 4; i++)
                            for (int j = 0; j < 4; j++)
                            {
                                s1[i, j] = dBScale ? Double.MinValue : 0.0;
                                s2[i, j] = 0.0;
                            }
                        // The 2-port data is written twice into the 4x4 matrix: its port 1 maps to
                        // indices 0 and 1 and its port 2 to indices 2 and 3. For example S11 fills
                        // [0,0] and [1,1], and the next pair fills [0,2] and [1,3].
                        s1[1, 1] = s1[0, 0] = double.Parse(words[1], CultureInfo.InvariantCulture);
                        s2[1, 1] = s2[0, 0] = double.Parse(words[2], CultureInfo.InvariantCulture);
                        s1[1, 3] = s1[0, 2] = double.Parse(words[3], CultureInfo.InvariantCulture);
                        s2[1, 3] = s2[0, 2] = double.Parse(words[4], CultureInfo.InvariantCulture);
                        // The remaining two pairs may share the frequency line (9 words) or follow
                        // on the next line.
                        if(words.Length > 5)
                        {
                            s1[3, 1] = s1[2, 0] = double.Parse(words[5], CultureInfo.InvariantCulture);
                            s2[3, 1] = s2[2, 0] = double.Parse(words[6], CultureInfo.InvariantCulture);
                            s1[3, 3] = s1[2, 2] = double.Parse(words[7], CultureInfo.InvariantCulture);
                            s2[3, 3] = s2[2, 2] = double.Parse(words[8], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            line = readtext.ReadLine();
                            ++lineNo;
                            words = line.Trim().Split(new char[] { ' ', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            s1[3, 1] = s1[2, 0] = double.Parse(words[0], CultureInfo.InvariantCulture);
                            s2[3, 1] = s2[2, 0] = double.Parse(words[1], CultureInfo.InvariantCulture);
                            s1[3, 3] = s1[2, 2] = double.Parse(words[2], CultureInfo.InvariantCulture);
                            s2[3, 3] = s2[2, 2] = double.Parse(words[3], CultureInfo.InvariantCulture);
                        }

                    }
                    else
                        throw (new NotImplementedException(nPorts.ToString() + "-port S-parameter files are not supported"));

                    // MA format: magnitude times cos/sin of the angle in degrees, e.g. 0.5 at 90
                    // degrees gives about (0, 0.5).
                    if (mag == true)
                    {
                        for (int i = 0; i < 4; i++)
                            for (int j = 0; j < 4; j++)
                            {
                                parameter.sr[i, j] =
                                    s1[i, j] * Math.Cos(Math.PI * s2[i, j] / 180.0);
                                parameter.si[i, j] =
                                    s1[i, j] * Math.Sin(Math.PI * s2[i, j] / 180.0);
                            }
                    }
                    else if (dBScale == true)   // dB scale/Angle format
                    {
                        for (int i = 0; i < 4; i++)
                            for (int j = 0; j < 4; j++)
                            {
                                // dB to linear magnitude, e.g. -6 dB gives 10^-0.3, about 0.501,
                                // before the same angle split as in MA.
                                double scale = Math.Pow(10, s1[i, j] / 20.0);
                                parameter.sr[i, j] = scale * Math.Cos(Math.PI * s2[i, j] / 180.0);
                                parameter.si[i, j] = scale * Math.Sin(Math.PI * s2[i, j] / 180.0);
                            }
                    }
                    else if (ri == true)
                    {
                        for (int i = 0; i < 4; i++)
                            for (int j = 0; j < 4; j++)
                            {
                                parameter.sr[i, j] = s1[i, j];
                                parameter.si[i, j] = s2[i, j];
                            }
                    }

                    // Only the first point decides. If its real part at [0,1] exceeds the one at
                    // [0,2], every point of the file is passed through Transform, which swaps
                    // ports 1 and 2.
                    if (m_SParameters.Count == 0)   // first frequency point
                    {
                        if (parameter.sr[0, 1] > parameter.sr[0, 2])
                            invert = true;
                        else
                            invert = false;
                    }

                    if (invert)
                    {
                        parameter = Transform(parameter);
                    }
                    m_SParameters.Add(parameter);

                }

            }
            catch (Exception we)
            {
                throw (we);

            }
            finally
            {
                if (readtext != null)
                    readtext.Close();
            }

            // Runs after the reader is closed, on the full list of points.
            ConvertToTimeDomain(m_SParameters, fileName);
        }

        /// <summary>
        /// Writes the S-parameter data to a S4P file
        /// </summary>
        /// <param name="fileName">Output file name.</param>
        /// <param name="sp">the S-parameter data</param>
        public void WriteSParameterFile(string fileName, List<VFsParameter> sp)
        {
            // Closed in the finally block even when a write throws.
            StreamWriter textout = null;
            try
            {
                textout = File.CreateText(fileName);
                textout.WriteLine("! Exported Touchtone file TelbeRen Waveform Generator");
                textout.WriteLine("! Date: " + DateTime.Now.ToLongDateString());
                // The header is chosen from the first point's matrix size, so an empty list throws
                // here; ReadFile always builds 4x4 matrices.
                if (sp[0].sr.GetLength(0) == 4)
                {
                    textout.WriteLine("!Freq S11:SOLT4(ON) S12:SOLT4(ON) S13:SOLT4(ON) S14:SOLT4(ON)");
                    textout.WriteLine("!S21:SOLT4(ON) S22:SOLT4(ON) S23:SOLT4(ON) S24:SOLT4(ON)");
                    textout.WriteLine("!S31:SOLT4(ON) S32:SOLT4(ON) S33:SOLT4(ON) S34:SOLT4(ON)");
                    textout.WriteLine("!S41:SOLT4(ON) S42:SOLT4(ON) S43:SOLT4(ON) S44:SOLT4(ON)");
                }
                else
                {
                    textout.WriteLine("!Freq S11:SOLT4(ON) S12:SOLT4(ON)");
                    textout.WriteLine("!S21:SOLT4(ON) S22:SOLT4(ON)");
                }
                // Values are written as real/imaginary pairs with frequencies in Hz, matching this
                // option line.
                textout.WriteLine("# Hz S RI R 50");
                for (int i = 0; i < sp.Count; i++)
                {
                    double[,] sr = sp[i].sr;
                    double[,] si = sp[i].si;

                    // Each matrix row goes on its own line and only the first carries the
                    // frequency, e.g. a 4-port point takes four lines of eight numbers each.
                    textout.Write(sp[i].frequency.ToString(CultureInfo.InvariantCulture));
                    for (int j = 0; j < sr.GetLength(0); j++)
                    {
                        for (int k = 0; k < sr.GetLength(1); k++)
                        {
                            textout.Write("\t" + sr[j, k].ToString(CultureInfo.InvariantCulture) + "\t" + si[j, k].ToString(CultureInfo.InvariantCulture));
                        }
                        textout.WriteLine();
                    }
                }

            }
            catch (Exception we)
            {
                throw (we);

            }
            finally
            {
                if (textout != null)
                    textout.Close();
            }
        }

        /// <summary>
        /// Writes S-parameters to a CSV file.
        /// </summary>
        /// <param name="fileName">CSV file name.</param>
        public void WriteCsvFile(string fileName)
        {
            StreamWriter textout = null;
            try
            {
                textout = File.CreateText(fileName);
                textout.WriteLine("! Exported csv file TelbeRen Waveform Generator");
                textout.WriteLine("! Date: " + DateTime.Now.ToLongDateString());
                // Exports the stored list, which after ConvertToTimeDomain also contains the added
                // DC point and any padding point.
                if (m_SParameters[0].sr.GetLength(0) == 4)
                {
                    textout.WriteLine("!Freq S11:SOLT4(ON) S12:SOLT4(ON) S13:SOLT4(ON) S14:SOLT4(ON) S21:SOLT4(ON) S22:SOLT4(ON) " +
                        "S23:SOLT4(ON) S24:SOLT4(ON) S31:SOLT4(ON) S32:SOLT4(ON) S33:SOLT4(ON) S34:SOLT4(ON) S41:SOLT4(ON) " +
                        "S42:SOLT4(ON) S43:SOLT4(ON) S44:SOLT4(ON)");
                }
                else
                {
                    textout.WriteLine("!Freq S11:SOLT4(ON) S12:SOLT4(ON) S21:SOLT4(ON) S22:SOLT4(ON)");
                }
                textout.WriteLine("# Hz dB R 50");
                for (int i = 0; i < m_SParameters.Count; i++)
                {
                    double[,] sr = m_SParameters[i].sr;
                    double[,] si = m_SParameters[i].si;

                    // Unlike the Touchstone writer, the frequency uses the current culture's
                    // number format.
                    textout.Write(m_SParameters[i].frequency.ToString());
                    for (int j = 0; j < sr.GetLength(0); j++)
                    {
                        for (int k = 0; k < sr.GetLength(1); k++)
                        {
                            // 20*log10 of the complex magnitude, e.g. 0.1 gives -20 dB; a zero
                            // entry gives negative infinity. All entries of one point are written
                            // on a single line.
                            double scale = Math.Sqrt(sr[j, k] * sr[j, k] + si[j, k] * si[j, k]);
                            scale = Math.Log10(scale) * 20;
                            textout.Write("\t" + scale);
                        }
                    }
                    textout.WriteLine();
                }

            }
            catch (Exception we)
            {
                throw (we);

            }
            finally
            {
                if (textout != null)
                    textout.Close();
            }
        }

        /// <summary>
        /// Converts the list of parameters into a time-domain filter data.
        /// </summary>
        /// <param name="sParameters">The list of S-parameters.</param>
        /// <param name="fileName">File Name if data shall be exported as CSV data.</param>
        public void ConvertToTimeDomain(List<VFsParameter> sParameters, string fileName)
        {
            // The caller's list itself is kept and extended in place by the Insert and Add calls
            // below.
            this.m_SParameters = sParameters;

            // 20 MHz is used when there are too few points to measure a spacing.
            double frequencyStep = 2.0E7;
            if (m_SParameters.Count > 2)
            {
                // Spacing near the middle of the list, e.g. for 401 points the gap between points
                // 199 and 198.
                frequencyStep = m_SParameters[m_SParameters.Count / 2 - 1].frequency -
                    m_SParameters[m_SParameters.Count / 2 - 2].frequency;
                double freqMax = m_SParameters[m_SParameters.Count - 1].frequency;
            }

            VFsParameter sp = m_SParameters[0];
            // A first point below half a step is treated as DC and its frequency is set to exactly
            // 0.
            if (sp.frequency < frequencyStep * 0.5)
            {
                sp.frequency = 0.0;
                this.m_SParameters[0] = sp;
            }
            else
            {
                // Otherwise a DC point is added whose values are the first point's magnitudes with
                // zero imaginary part. Example: 400 points starting at 10 MHz with a 10 MHz step
                // gives 10 MHz, which is at least 5 MHz, so a DC point is inserted and the count
                // becomes 401.
                sp = new VFsParameter(sp);
                sp.frequency = 0.0;
                for(int i = 0; i < sp.sr.GetLength(0); i++)
                    for(int j = 0; j < sp.sr.GetLength(1); j++)
                    {
                        sp.sr[i, j] = Math.Sqrt(sp.sr[i, j]*sp.sr[i,j] + sp.si[i, j]*sp.si[i, j]);
                        sp.si[i, j] = 0.0;
                    }
                this.m_SParameters.Insert(0, sp);
            }

            int nCount = m_SParameters.Count;
            // An even count is made odd by repeating the last point, e.g. 402 points become 403.
            if (nCount % 2 == 0)
            {
                sp = new VFsParameter(4);
                sp = new VFsParameter(m_SParameters[m_SParameters.Count - 1]);
                double freq = m_SParameters[m_SParameters.Count - 1].frequency;
                this.m_SParameters.Add(m_SParameters[m_SParameters.Count - 1]);
            }
            CalculateTimeFilter(fileName);
        }

        private void RevertData ( float[] data )
        {
            float[] tmp = new float[data.Length];
            data.CopyTo(tmp, 0);

            int N = data.Length;
            for (int i = 0; i < N; i++ )
            {
                data[i] = tmp[N-i-1];
            }
        }
        private void ShiftData ( float[] data )
        {
            int N = data.Length /2;
            float[] tmp = new float[N];

            for (int i = 0; i < N; i++)
            {
                tmp[i] = data[i];
            }
            for (int i = N; i < data.Length; i++)
            {
                data[i-N] = data[i];            }
            for (int i = 0; i < N; i++)
            {
                data[data.Length - N + i] = tmp[i];
            }

        }

        private VFsParameter Transform(VFsParameter sp)
        {
            // Maps index i to swapPorts[i] in both rows and columns, so sp[0,1] lands in [0,2] and
            // sp[1,0] in [2,0], while 0 and 3 stay in place.
            int[] swapPorts = { 0, 2, 1, 3 };
            VFsParameter parameter = new VFsParameter(sp);
            for (int i = 0; i < swapPorts.Length; i++)
                for (int j = 0; j < swapPorts.Length; ++j)
                {
                    parameter.si[swapPorts[i], swapPorts[j]] = sp.si[i, j];
                    parameter.sr[swapPorts[i], swapPorts[j]] = sp.sr[i, j];
                }
            return (parameter);
        }

        private void CalculateTimeFilter ( string filename )
        {
            // De-embedding uses an 8 GHz cutoff here; RecalculateFilter passes a cutoff tied to
            // the sample rate instead.
            if (m_Deembedd)
            {
                CalculateTimeFilter(filename, 8.0E9);
                return;
            }
            CalculateTimeFilter(filename, 4.0E10);
        }

        private void CalculateTimeFilter(string fileName, double frequencyLowPassFilter)
        {
            // Twice the point count: the first half holds the measured spectrum and the second
            // half its conjugate mirror.
            AForge.Math.Complex[] s13 = new Complex[m_SParameters.Count * 2];

            TextWriter tw = null;

            // An export file that cannot be created is skipped silently and the calculation goes
            // on without it.
            if (m_ExportData && fileName != null)
            {
                string name = Path.GetDirectoryName(fileName);
                string outName = Path.Combine(name, Path.GetFileNameWithoutExtension(fileName) + "_out.txt");

                try
                {
                    tw = File.CreateText(outName);
                    tw.WriteLine("Frequency;S13Real;S13Imag");
                }
                catch(Exception)
                {
                    tw = null;
                }
            }
            // Twice the highest frequency, so time samples are spaced 1/FreqMax apart, e.g. 40 GHz
            // gives 12.5 ps.
            double FreqMax = m_SParameters[m_SParameters.Count - 1].frequency * 2.0;
            if (m_Deembedd)
            {
                for (int i = 0; i < m_SParameters.Count * 2; i++)
                {
                    int j = i;
                    double scaleFactor = 1.0;
                    if (i < m_SParameters.Count)
                    {
                        // Points above the cutoff end with a scale factor of zero, so they add
                        // nothing to the spectrum.
                        if (m_SParameters[i].frequency > frequencyLowPassFilter)
                        {
                            scaleFactor = frequencyLowPassFilter / m_SParameters[i].frequency;
                            scaleFactor *= scaleFactor;
                            scaleFactor = 0.0;
                        }
                        VFsParameter sp = m_SParameters[j];
                        // Only the first two elements of the result are used, as the real and
                        // imaginary part of this point.
                        double[] sdd = sp.InvertS12DD();
                        s13[i].Re = sdd[0] * scaleFactor;
                        s13[i].Im = sdd[1] * scaleFactor;
                    }
                    else if (i == m_SParameters.Count)
                    {
                        // The upper half mirrors the lower half as complex conjugates. With 5
                        // points (length 10), indexes 5 and 6 both take conj(s13[4]), 7 takes
                        // conj(s13[3]) and 9 takes conj(s13[1]); index 0 (DC) has no mirror.
                        s13[i].Re = s13[m_SParameters.Count - 1].Re;
                        s13[i].Im = -s13[m_SParameters.Count - 1].Im;
                    } else
                    {
                        s13[i].Re = s13[2 * m_SParameters.Count - i ].Re;
                        s13[i].Im = -s13[2 * m_SParameters.Count - i].Im;
                    }

                    // Only the measured half is exported, one semicolon-separated line per
                    // frequency.
                    if (tw != null && i < m_SParameters.Count)
                    {
                        tw.WriteLine(m_SParameters[i].frequency + ";" + s13[i].Re + ";" + s13[i].Im);
                    }
 
                }
            }
            else
            {
                for (int i = 0; i < m_SParameters.Count * 2; i++)
                {
                    if (i < m_SParameters.Count)
                    {
                        // Without de-embedding the SDD12 values are used directly up to the cutoff
                        // and zeroed above it.
                        if (m_SParameters[i].frequency <= frequencyLowPassFilter)
                        {
                                s13[i].Re = m_SParameters[i].SDD12r;
                                s13[i].Im = m_SParameters[i].SDD12i;
                        }
                        else
                        {
                            s13[i].Re = 0.0;
                            s13[i].Im = 0.0;
                        }
                    }
                    else if (i == m_SParameters.Count)
                    {
                        s13[i].Re = s13[m_SParameters.Count - 1].Re;
                        s13[i].Im = -s13[m_SParameters.Count - 1].Im;
                    }
                    else
                    {
                        s13[i].Re = s13[2 * m_SParameters.Count - i].Re;
                        s13[i].Im = -s13[2 * m_SParameters.Count - i].Im;
                    }

                    if (tw != null && i < m_SParameters.Count)
                    {
                        tw.WriteLine(m_SParameters[i].frequency + ";" + s13[i].Re + ";" + s13[i].Im);
                    }
                }
            }
            if (tw != null)
                tw.Close();

            // The inverse DFT runs in place, so s13 now holds time samples; only their real part
            // builds the filter below.
            AForge.Math.FourierTransform.DFT(s13, AForge.Math.FourierTransform.Direction.Backward);

            float[] ReFft = new float[s13.Length];

            double scale = 1.0;
            m_ComplexFilter = new double[3, ReFft.Length];

            for (int i = 0; i < ReFft.Length; i++)
            {
                ReFft[i] = (float)s13[i].Re;
                // Time axis i/FreqMax; scale stays 1.0 here.
                this.m_ComplexFilter[0, i] = i / (FreqMax * scale);
                this.m_ComplexFilter[1, i] = s13[i].Re;
                this.m_ComplexFilter[2, i] = s13[i].Im;
            }

            // A positive Sigma smooths the real response with a TTcFilter set to that Sigma;
            // otherwise ReFft stays unsmoothed.
            if (Parameters[2].Value > 0.0)
            {
                TTcFilter gaussian = new TTcFilter();
                gaussian.SetParameter("Sigma", Parameters[2].Value);
                ReFft = gaussian.GetFilteredData(new List<float>(ReFft), null).ToArray();
            }
            else
            {
                TTcFilter gaussian = new TTcFilter();
                gaussian.SetParameter("Sigma", (FreqMax / 2.0E10));
            }

            // A large value at sample 0 means the response sits at the array ends. ShiftData
            // rotates it by half the length to bring it into the middle.
            if (Math.Abs(ReFft[0]) > 10)
                ShiftData(ReFft);

            TextWriter tw2 = null;
            float filterSum = 0.0f;
            scale = 1.0;
            int startIndex = -1, endIndex = -1;
            float maxValue = 0;
            // The peak with its sign, so a response of negative polarity finds its start as well.
            float peak = 0;
            double threshold = 0.01;   // interpolation threshold

            // Sum of the whole real response, taken before trimming; it sets the gain and the
            // normalizer below.
            m_OriginalSum = 0.0f;

            for ( int i = 0; i < ReFft.Length; i++ )
            {
                m_OriginalSum += ReFft[i];
                if (Math.Abs(ReFft[i]) > maxValue)
                {
                    maxValue = Math.Abs(ReFft[i]);
                    peak = ReFft[i];
                }
            }

            for (int i = 0; i < ReFft.Length; i++ )
            {
                // The start must have the peak's sign and be above 10% of the peak (10 *
                // threshold). The end is the last sample above 1% of the peak. Example: with a
                // peak of 2.0, the start needs a value over 0.2 and the end a magnitude over 0.02.
                if ( startIndex < 0 && (Math.Abs(ReFft[i])/maxValue > 10 * threshold && ReFft[i]/peak > threshold))
                        startIndex = i;
                if(startIndex >= 0 && Math.Abs(ReFft[i]) / maxValue > threshold)
                        endIndex = i;
            }
            // Walks the start back while samples still exceed 1% of the peak, stopping at 0. If no
            // sample met the start condition, startIndex is -1 and this indexing throws.
            for (; Math.Abs(ReFft[startIndex]) / maxValue > threshold; startIndex--)
                if (startIndex == 0)
                    break;
            // The end is taken from this backward scan, the last sample anywhere in the array
            // above 1% of the peak, and it replaces the value from the scan above.
            endIndex = ReFft.Length - 1;
            for (; Math.Abs(ReFft[endIndex]) / maxValue < threshold; endIndex--) ;

            if (m_ExportData && fileName != null)
            {
                string name = Path.GetDirectoryName(fileName);
                string outName = Path.Combine(name, Path.GetFileNameWithoutExtension(fileName) + "_out.csv");

                try
                {
                    tw2 = File.CreateText(outName);
                    tw2.WriteLine("#Version=1.0");
                    // The scaling header is the mean of the real response over all samples.
                    tw2.WriteLine("#Scaling=" + (m_OriginalSum / s13.Length).ToString(CultureInfo.InvariantCulture));

                }
                catch (Exception)
                {
                    tw2 = null;
                }
            }

            // Keeps five extra lead-in samples when there is room, e.g. a start of 120 becomes
            // 115, while a start of 4 stays 4.
            if (startIndex > 5)
                startIndex -= 5;

            m_InputData = new float[2, endIndex - startIndex + 1];


            System.Console.WriteLine("Max = " + maxValue);

            filterSum = 0.0f;
            for (int i = startIndex; i <= endIndex; i++)
            {
                m_InputData[0, i - startIndex] = (float)((i - startIndex) / (FreqMax * scale));
                // Dividing by the peak magnitude makes the largest sample +1 or -1.
                m_InputData[1, i - startIndex] = ReFft[i] / maxValue;
                filterSum += m_InputData[1, i - startIndex];
                if (tw2 != null) 
                    tw2.WriteLine(m_InputData[0, i - startIndex].ToString(CultureInfo.InvariantCulture) + ";" + m_InputData[1, i - startIndex].ToString(CultureInfo.InvariantCulture));
            }
            if (tw2 != null)
                tw2.Close();
            // Example: a length of 802 and a response sum of 401 give 802 * (802 / 401) = 1604; a
            // zero sum makes this infinite.
            filterSum = s13.Length * (s13.Length / m_OriginalSum); // scale it up to get the multiplier closer to 1.0

            // From here on m_OriginalSum is the mean value, e.g. 401 / 802 = 0.5, which
            // RecalculateFilter uses as its final gain.
            m_OriginalSum /= s13.Length;
            for (int i = 0; i < m_InputData.GetLength(1); i++)
                m_InputData[1, i] /= filterSum;
        }

        /// <summary>
        /// Replaces m_InputData with the turning points of data: row 0 holds the sample index and
        /// row 1 the absolute value there.
        /// </summary>
        private void ConvertToExtrema(float[] data)
        {
            List<float[]> startValues = new List<float[]>();

            double maxVal = 0.0f;
            for (int i = 0; i < data.Length; i++)
                if (Math.Abs(data[i]) > maxVal)
                    maxVal = Math.Abs(data[i]);

            // The first direction comes from the first two samples, so data needs at least two
            // elements.
            bool isBefore = data[1] - data[0] > 0;
            for (int i = 0; i < data.Length - 1; i++)
            {
                // A change of direction counts only when the step exceeds 1% of the largest
                // magnitude, so small ripples are not recorded.
                if (isBefore && data[i + 1] - data[i] < -1.0E-2 * maxVal)
                {
                    startValues.Add(new float[] { (float)i, Math.Abs(data[i]) });
                    isBefore = false;
                }
                else if (!isBefore && data[i + 1] - data[i] > 1.0E-2 * maxVal)
                {
                    startValues.Add(new float[] { (float)i, Math.Abs(data[i]) });
                    isBefore = true;
                }
            }
            m_InputData = new float[2, startValues.Count];
            for (int i = 0; i < startValues.Count; i++)
            {
                m_InputData[0, i] = startValues[i][0];
                m_InputData[1, i] = startValues[i][1];
            }
        }
        
        /// <summary>
        /// Override the recalculate filter method
        /// </summary>
        protected override void RecalculateFilter()
        {
            // Without a time response there is nothing to resample, and m_IntervalData is left as
            // it was.
            if (m_InputData == null || m_InputData.GetLength(1) == 0) return;
            this.m_IntervalData.Clear();
            float filterSum = 0.0f;

            // Recomputes the time response with the current parameters and no file name, so
            // nothing is exported. With de-embedding the cutoff is sample rate / 8 capped at 8
            // GHz, e.g. the default 2 GHz gives 250 MHz.
            if(this.m_SParameters != null)
            {
                // recalculate filter in order to reflect parameter changes.
                if(this.m_Deembedd)
                    CalculateTimeFilter(null, Math.Min(m_Parameters[0].Value/8.0, 8.0E9));
                else
                    CalculateTimeFilter(null, 4.0E10);
            }
            int minIndex = 0;
            int maxIndex = m_InputData.GetLength(1) - 1;

            bool found = false;
            for (int i = 0; i < m_InputData.GetLength(1); i++)
            {
                // The first sample whose magnitude reaches the Minimum parameter, less 10 samples
                // of lead-in, becomes the start; the result is clamped to 0.
                if (Math.Abs(m_InputData[1, i]) >= m_Parameters[1].Value)
                {
                    found = true;
                    minIndex = i - 10;
                    break;
                }
            }
            if (!found || minIndex < 0)
                minIndex = 0;

            double maxData = 0.0;

            // now determine the rms jitter of the filter
            List<double> maxMinData = new List<double>();
            List<double> maxMinPositions = new List<double>();
            double lastData = 0.0;
            bool decrease = true;
            double lastPosition = 0.0;
            // Tracks the peak magnitude and its time, and records the sample before each change
            // between rising and falling magnitude as a turning point.
            for (int i = minIndex; i < m_InputData.GetLength(1); i++)
            {
                if (Math.Abs(m_InputData[1, i]) > maxData)
                {
                    maxData = Math.Abs(m_InputData[1, i]);
                    lastPosition = m_InputData[0, i];
                }

                if (Math.Abs(m_InputData[1, i]) < lastData && decrease != false)
                {
                    maxMinData.Add(Math.Abs(m_InputData[1, i - 1]));
                    maxMinPositions.Add(m_InputData[0, i - 1]);
                    lastData = Math.Abs(m_InputData[1, i]);
                    decrease = false;
                }
                else if (Math.Abs(m_InputData[1, i]) > lastData && decrease == false)
                {
                    maxMinData.Add(Math.Abs(m_InputData[1, i - 1]));
                    maxMinPositions.Add(m_InputData[0, i - 1]);
                    lastData = Math.Abs(m_InputData[1, i]);
                    decrease = true;
                }
                lastData = Math.Abs(m_InputData[1, i]);
            }
            for (int i = m_InputData.GetLength(1)-1; i >= 0 ; i--)
            {
                // Here the Minimum parameter is compared with the magnitude relative to the peak.
                // The last sample that reaches it, plus 10 samples and capped at the end, sets the
                // end time.
                if (Math.Abs(m_InputData[1, i])/maxData >= m_Parameters[1].Value)
                {
                    maxIndex = i + 10;
                    if (maxIndex >= m_InputData.GetLength(1))
                        maxIndex = m_InputData.GetLength(1) - 1;
                    break;
                }
            }

            double minpos = m_InputData[0, minIndex];
            double maxpos = 0.0;
            double maxTime = m_InputData[0, maxIndex];            
            // Output spacing is one sample period divided by the time scaling when that is
            // positive, e.g. 2 GHz and a scaling of 2 give 250 ps.
            double stepBaseRate = 1.0 / m_Parameters[0].Value;

            if (m_Parameters[4].Value > 0.0)
                stepBaseRate = stepBaseRate / m_Parameters[4].Value;

            // maxIndex now means a count of output samples, e.g. an end time of 1.2 ns at 500 ps
            // spacing gives ceil(2.4) = 3.
            maxIndex = (int) Math.Ceiling(maxTime / stepBaseRate);

            double rmsJitter = 0.0;
            double calcjitter = 0.0;
            for (int i = 0; i < maxMinData.Count; i++)
            {
                // Each turning point's time is weighted by its amplitude: the root of the summed
                // squares is divided by the summed amplitudes.
                rmsJitter += maxMinPositions[i] * maxMinPositions[i] * maxMinData[i] * maxMinData[i];
                calcjitter += maxMinData[i];
            }
            rmsJitter = Math.Sqrt(rmsJitter);
            rmsJitter /= calcjitter;
            // Offsets the start by Frac of the step count between it and the peak time, converted
            // back to seconds.
            double shiftoffset = VFMath.Frac((lastPosition - minpos) / stepBaseRate) * stepBaseRate;
            minpos += shiftoffset;

            m_IntervalData.Clear();

            for (int i = 0; i < maxIndex; i++)
            {
                maxpos = i * stepBaseRate + minpos;
                int pos = m_InputData.GetLength(1) - 1;
                // pos becomes the last input sample at or before the output time, or the final
                // sample if none lies beyond it.
                for (int j = 0; j < m_InputData.GetLength(1); j++)
                {
                    if (m_InputData[0, j] > maxpos)
                    {
                        pos = j - 1;
                        break;
                    }
                }
                if (pos < 0)
                    pos = 0;

                // interpolate
                float interp;
                // Linear interpolation with the fraction clamped to [0,1]. Example: times 0, 10
                // and 20 ps with values 1, 3 and 5 at 15 ps give pos 1, a fraction of 0.5 and the
                // value 4.
                if (pos < m_InputData.GetLength(1) - 1)
                    interp = (float)((maxpos - m_InputData[0, pos]) / (m_InputData[0, pos + 1] - m_InputData[0, pos]));
                else
                    interp = 1.0f;
                if (interp < 0)
                    interp = 0.0f;
                if (interp > 1.0f)
                    interp = 1.0f;

                if (pos + 1 < m_InputData.GetLength(1))
                    m_IntervalData.Add(m_InputData[1, pos] * (1 - interp) + m_InputData[1, pos + 1] * interp);
                else
                    m_IntervalData.Add(m_InputData[1, pos]);

                filterSum += m_IntervalData[i];
            }

            filterSum = 0.0f;
            // After this sum each value is divided by it, so the samples total 1; the second sum
            // logs the result of that division.
            for (int i = m_IntervalData.Count - 1; i >= 0; i--)
                filterSum += m_IntervalData[i];
            System.Console.WriteLine("Sum = " + filterSum + "; Number of Points = " + m_IntervalData.Count);

            for (int i = 0; i < m_IntervalData.Count; i++)
                m_IntervalData[i] = m_IntervalData[i] /= filterSum;

            filterSum = 0.0f;
            for (int i = m_IntervalData.Count - 1; i >= 0; i--)
                filterSum += m_IntervalData[i];
            System.Console.WriteLine("Sum = " + filterSum + "; Number of Points = " + m_IntervalData.Count);

            // A positive scaling factor divides the sum, so a factor of 2 doubles every output
            // sample before the final multiplication by the mean.
            if (m_Parameters[3].Value > 0.0)
                filterSum /= (float)m_Parameters[3].Value; // default 1.0

            for (int i = 0; i < m_IntervalData.Count; i++)
                m_IntervalData[i] = m_IntervalData[i] / filterSum * m_OriginalSum;
            
        }

    }
}
