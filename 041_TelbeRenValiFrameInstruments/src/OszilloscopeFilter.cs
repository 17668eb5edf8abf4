/*
 * Simulates an oscilloscope capture by chaining three inner filters and then quantizing the
 * result. The Rj filter shifts samples in time, the noise filter adds amplitude noise, and the TTc
 * filter runs last. Each resulting sample is then rounded to a grid of 1/QuantificationSteps.
 * Named parameters set on this object are stored and also forwarded to the matching parameter of
 * an inner filter.
 */
using System;
using System.Collections.Generic;


namespace TelbeRen.ValiFrame.Instruments
{
    public class OszilloscopeFilter : Filter, IFilter
    {
        public OszilloscopeFilter() : this(256, 0, 0, 10)
        {

        }
        public OszilloscopeFilter(int quantificationSteps, double noise, double rjRms, double bandwidth)
        {
            m_Parameters = new[]
                                    {
                                        new Parameter("QuantificationSteps", quantificationSteps),
                                        new Parameter("Noise", noise),
                                        new Parameter("Rj", rjRms),
                                        new Parameter("Bandwidth", bandwidth)
                                    };
            m_Rj = new RjFilter();
            m_Noise = new NoiseFilter();
            m_TTC = new TTcFilter();
            // The inner filters are created first because this call forwards each parameter to
            // them through SetParameter(name, val).
            SetParameter(m_Parameters);
        }

        private RjFilter m_Rj;
        private NoiseFilter m_Noise;
        private TTcFilter m_TTC;

        public override void SetParameter(string name, double val)
        {
            base.SetParameter(name, val);
            if(name == "Noise")
            {
                m_Noise.SetParameter("Amplitude", val);
            }
            else if (name == "Rj")
            {
                m_Rj.SetParameter("Amplitude", val);
            }
            else if (name == "Bandwidth")
            {
                // Bandwidth is passed to the TTc filter as its reciprocal Sigma, so the default of
                // 10 gives 0.1.
                m_TTC.SetParameter("Sigma", 1.0 / val);
            }
        }

        public override void SetParameter(Parameter[] parameters)
        {
            foreach(var p in parameters)
            {
                // Routing each entry through the named overload keeps the stored value and the
                // forwarded inner value in step.
                SetParameter(p.Name, p.Value);
            }
        }

        public override List<float> GetFilteredData()
        {
            if (m_RawData == null || m_RawData.Count == 0)
            {
                return null;
            }

            var data = new List<float>(m_RawData);

            //TTC has to be performed last, the others can be combined in any order
            data = m_Rj.GetFilteredData(m_RawData, null);
            data = m_Noise.GetFilteredData(data, null);
            data = m_TTC.GetFilteredData(data, null);
            var quantSteps = (int)m_Parameters[0].Value;
            //Quantification
            for (var i = 0; i < data.Count; i++)
            {
                // Rounds to the nearest multiple of 1/quantSteps. With 256 steps, 0.3 becomes
                // 77/256 = 0.30078125.
                data[i] = (float)(Math.Round(data[i] * quantSteps) / quantSteps);
            }

            return data;
        }        
    }
}
