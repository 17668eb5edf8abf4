/*
 * Holds raw samples and a list of kernel coefficients, and produces one filtered value per raw
 * sample by sliding the kernel forward over the data. Named numeric parameters drive
 * RecalculateFilter, which TTcFilter and StepResponseFilter override to rebuild the kernel.
 * SetRawData, SetParameter and ReadFile clear m_FilterValid, so a later Validate call rebuilds the
 * kernel. GetFilteredData uses whatever kernel is present, so Validate has to run before it for
 * parameter changes to take effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Named numeric setting. Because it is a struct, it is copied on assignment, so changing a
    /// copy leaves the filter's own array untouched.
    /// </summary>
    public struct Parameter
    {
        public string Name;
        public double Value;

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }
    }

    public class Filter : IFilter
    {
        protected bool m_DataValid;
        /// <summary>
        /// Cleared whenever the data or the parameters change; Validate rebuilds the kernel only
        /// while this is false.
        /// </summary>
        protected bool m_FilterValid;
        protected string m_Version;
        protected Parameter[] m_Parameters;
        protected List<float> m_RawData;
        /// <summary>
        /// Kernel coefficients that GetFilteredData applies. They are filled either by
        /// RecalculateFilter or by coefficient lines read in ReadFile.
        /// </summary>
        protected List<float> m_IntervalData;

        public Filter()
        {
            m_RawData = new List<float>();
            m_IntervalData = new List<float>();
            m_Parameters = null;
            m_Version = "1.0";
        }

        public void SetRawData(List<float> rawData)
        {
            // Keeps the caller's list object itself, so later changes to that list show up in the
            // next filtered result.
            m_RawData = rawData;
            m_DataValid = true;
            m_FilterValid = false;
        }

        public virtual List<float> GetFilteredData()
        {
            if (m_RawData == null) {
                return null;
            }
            // The output has one value per raw sample. Each value is the sum of raw[i+k]*kernel[k]
            // over the offsets k that stay inside the data, so samples near the end use fewer
            // terms; e.g. raw [1,2,3] with kernel [0.5,0.5] gives [1.5, 2.5, 1.5].
            List<float> results = new List<float>(m_RawData.Count + m_IntervalData.Count);
            bool intervalFound;
            int interval;
            for (int i = 0; i < m_RawData.Count; i++) {
                intervalFound = false;
                float sum = 0;
                // For each sample every kernel entry whose offset lands inside the data adds its
                // weighted raw value to the sum.
                for (interval = 0; interval < m_IntervalData.Count; interval++) {
                    int x = i + interval;    // for convolution
                    if ((x >= 0) && (x < m_RawData.Count)) {
                        sum += m_RawData[x] * m_IntervalData[interval];
                        intervalFound = true;
                    }
                }
                // With an empty kernel no term is ever found, so every output is 0.
                results.Add(intervalFound ? sum : 0);
            }
            return results;
        }

        public virtual void ReadFile(string fileName)
        {
            var m = Parameters;
            StreamReader sr = null;
            try {
                sr = File.OpenText(fileName);
                var tl = sr.ReadLine();
                while (tl != null) {
                    if (tl.StartsWith("!") == true) {
                        // do nothing, it is just a commented line
                    } else if (tl.StartsWith("#Version=")) {
                        m_Version = tl.Substring(tl.IndexOf('=') + 1);
                    } else {
                        // Any other line is split at '='. When Split2's Option is set, the two
                        // parts are taken as a parameter name and a value; otherwise Part1 is
                        // parsed as one kernel coefficient and appended to the existing list,
                        // which is not cleared first. Both parses use the current culture.
                        var split = VFString.Split2(tl, '=');
                        if (split.Option) {
                            SetParameter(split.Part1, double.Parse(split.Part2));
                        } else {
                            m_IntervalData.Add(float.Parse(split.Part1));
                        }
                    }
                    tl = sr.ReadLine();
                }
            } catch (Exception ex) {
                throw ex;
            } finally {
                if (sr != null) {
                    sr.Close();
                }
            }
            // Marks the kernel stale, so the next Validate runs RecalculateFilter; in the base
            // class and in TTcFilter that call clears m_IntervalData first.
            m_FilterValid = false;
        }

        public string Version => m_Version;

        public Parameter[] Parameters
        {
            get {
                // Returns a fresh array of copied structs, so callers cannot change the stored
                // parameters through it.
                var m = new Parameter[m_Parameters.Length];
                for (int i = 0; i < m_Parameters.Length; i++) {
                    m[i] = m_Parameters[i];
                }
                return m;
            }
        }

        public void SetParameter(string name, double value)
        {
            // Names must match exactly, and only the first match is updated; an unknown name
            // changes nothing and leaves the validity flag as it was.
            for (int i = 0; i < m_Parameters.Length; i++) {
                if (m_Parameters[i].Name == name) {
                    m_Parameters[i].Value = value;
                    m_FilterValid = false;
                    break;
                }
            }
        }

        public void Validate()
        {
            if (!m_FilterValid) {
                RecalculateFilter();
            }
        }

        protected virtual void RecalculateFilter()
        {
            m_IntervalData.Clear();
            // Builds a comb of length 2*m_Parameters[0]*m_Parameters[1] with a 1 every
            // m_Parameters[0] entries; e.g. values 2 and 3 give 12 entries with ones at 0, 2, ...,
            // 10.
            for (int i = 0; i < (m_Parameters[0].Value * m_Parameters[1].Value) * 2; i++) {
                m_IntervalData.Add(((i % m_Parameters[0].Value) == 0) ? 1 : 0);
            }
        }

        protected virtual float ApplyFilter(int index)
        {
            // apply one basic filter operation
            return 0;
        }
    }
}
