/*
 * Base tap filter. Subclasses fill m_IntervalData with tap weights in RecalculateFilter, and
 * GetFilteredData convolves every raw sample with those taps. Positions before the start of the
 * record are read from the optional preceding data or wrap around within the record. Callers
 * supply data through SetData or the two-argument GetFilteredData and change parameters through
 * SetParameter, which recomputes the taps. AbortCalculation sets a flag that is polled after each
 * output sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    public class Filter : IFilter
    {
        protected Parameter[] m_Parameters;
        protected List<float> m_RawData;
        protected List<float> m_PreRawData;
        protected List<float> m_IntervalData = new List<float>(); // The data used when applying the filter
        protected bool m_Abort;
        protected string m_Version;
      


        public Filter()
        {
            m_Parameters = new Parameter[] { new Parameter("Parameter", 1.0) };
            m_Version = "1.0";
        }

        public string Version
        {
            get
            {
                return m_Version;
            }
        }

        /// <summary>
        /// Clears the abort flag before running, unlike the parameterless overload, so an earlier
        /// AbortCalculation does not cut this run short.
        /// </summary>
        public virtual List<float> GetFilteredData(List<float> inputData, List<float> preData)
        {
            SetData(inputData, preData);
            m_Abort = false;
            return GetFilteredData();
        }

        /// <summary>
        /// The getter returns a copy of the taps, and the setter stores a copy of the given array.
        /// A subclass that rebuilds its taps on SetParameter will overwrite taps set here.
        /// </summary>
        public float[] FilterPoints
        {
            get
            {
                return m_IntervalData.ToArray();
            }
            set
            {
                m_IntervalData = new List<float>(value);
            }
        }


        public virtual List<float> GetFilteredData()
        {
            if (m_RawData == null || m_RawData.Count == 0)
            {
                return null;
            }

            List<float> newData = new List<float>(m_RawData.Count);
            float firstVal = m_RawData[0];

            // This is very naive
            for (int i = 0; i < m_RawData.Count; i++)
            {
                // When aborted, the returned list holds only the samples computed so far,
                // including the current one.
                newData.Add(ApplyFilter(i));
                if (m_Abort)
                    return newData;
            }
            return newData;
            
        }

        public virtual Parameter[] Parameters
        {
            // Returns the live array, so values edited through it change the filter without the
            // taps being recomputed.
            get { return m_Parameters; }
        }
        /// <summary>
        /// Updates every parameter whose name matches. An unknown name changes nothing, but the
        /// taps are still recomputed.
        /// </summary>
        public virtual void SetParameter(string name, double val)
        {
            for (int i = 0; i < m_Parameters.Length; i++)
            {
                if (name == m_Parameters[i].Name)
                {
                    m_Parameters[i].Value = val;
                }
            }
            RecalculateFilter();
        }

        /// <summary>
        /// For each of the filter's own parameters, the first supplied parameter with the same name
        /// wins. Supplied names that the filter lacks are ignored.
        /// </summary>
        public virtual void SetParameter(Parameter[] parameters)
        {
            for (int i = 0; i < m_Parameters.Length; i++)
            {
                for (int j = 0; j < parameters.Length; j++)
                {
                    if (parameters[j].Name == m_Parameters[i].Name)
                    {
                        m_Parameters[i].Value = parameters[j].Value;
                        break;
                    }
                }
            }
            RecalculateFilter();      
        }     
    
        public virtual void SetData(List<float> data, List<float> preData)
        {
            m_RawData = data;
            m_PreRawData = preData;
        }

        protected virtual void RecalculateFilter()
        {
        }

        /// <summary>
        /// Appends to the very list given to SetData, so the caller's list grows too. It fails if
        /// SetData has not been called first.
        /// </summary>
        public virtual float AddData(float m)
        {
            m_RawData.Add(m);
            return m;
        }
      

      


        public virtual void ReadFile(string filename)
        {
        }

        /// <summary>
        /// With N taps, the output at index is the sum of tap i times the sample at index - N - i,
        /// so the output lags the input by N samples. For example, with a single tap of 1, output 0
        /// reads the last sample of preData, or the last sample of the record when preData is
        /// absent. An empty tap list makes every output 0.
        /// </summary>
        protected virtual float ApplyFilter(int index)
        {
            if (m_IntervalData == null)
            {
                while (index < 0)
                {
                    index += m_RawData.Count;
                }
                while (index >= m_RawData.Count)
                {
                    index -= m_RawData.Count;
                }
                if (index < 0)
                    index = m_RawData.Count - (-index % m_RawData.Count);
                return m_RawData[index];
            }

            int startIndex = index - m_IntervalData.Count;
            float filtered = 0;
            for (int i = 0; i < m_IntervalData.Count; i++)
            {
                if (startIndex < 0)
                {
                    // Without preceding data, negative positions wrap to the end of the record,
                    // which treats the record as periodic.
                    if (m_PreRawData == null)
                    {
                        index = startIndex;
                        while (index < 0)
                        {
                            index += m_RawData.Count;
                        }
                        filtered += m_RawData[index] * m_IntervalData[i];
                    }
                    else
                    {
                        index = m_PreRawData.Count + startIndex;
                        // preData is read from its end. Positions that reach further back than
                        // preData holds fall back to wrapping within the record.
                        if (index < 0)
                        {
                            index = startIndex;
                            while (index < 0)
                            {
                                index += m_RawData.Count;
                            }
                            filtered += m_RawData[index] * m_IntervalData[i];
                        }
                        else
                        {
                            filtered += m_PreRawData[index] * m_IntervalData[i];
                        }
                    }
                }
                else if (startIndex >= m_RawData.Count)
                {
                    index = startIndex - m_RawData.Count;
                    while (index >= m_RawData.Count)
                    {
                        index -= m_RawData.Count;
                    }
                    filtered += m_RawData[index] * m_IntervalData[i];
                }
                else
                {
                    filtered += m_RawData[startIndex] * m_IntervalData[i];
                }
                startIndex--;                
            }
            return filtered;
        }

        public void AbortCalculation()
        {
            m_Abort = true;
        }

        

    }
}
