/*
 * Combines a list of kernels into one tap set by convolving them in turn, starting from a single
 * unit tap. AddFilter appends a kernel and recomputes, but ClearFilter only empties the list, so
 * the previous taps stay in use until they are next recomputed. With no kernels the result is the
 * single tap 1, which the base convolution turns into a one-sample delay.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{    
    public class LevelIntervalFilter : Filter
    {
        private List<float[]> m_LevelFilter;

        public LevelIntervalFilter()
        {
            m_LevelFilter = new List<float[]>();
        }

        public void AddFilter(float[] filterData)
        {
            m_LevelFilter.Add(filterData);
            RecalculateFilter();
        }

        public void ClearFilter()
        {
            m_LevelFilter.Clear();
        }

 
        protected override void RecalculateFilter()
        {
            m_IntervalData.Clear();

            // Do a intervalfilter of length 1
            float filtered;
            float divisor;
            float previousSample = 1;
            List<float> currentDiff = new List<float>();
            currentDiff.Add(1);
            
            // Each pass pads the running result with as many zeros as the kernel has taps, then
            // convolves it with the kernel and keeps that padded length. The taps therefore grow
            // by the kernel length on each pass: [a,b] applied to [1] gives [a,b,0], and then
            // [c,d] gives [ac, ad+bc, bd, 0, 0].
            foreach (float[] levelFilter in m_LevelFilter)
            {
                // Add zeros to the filter to store the result
                for (int i = 0; i < levelFilter.Length; i++)
                {
                    currentDiff.Add(0);
                }
                float[] storageFilter = currentDiff.ToArray();
                // Make a place for the next loop to store its result
                List<float> newStorage = new List<float>();
                // Go through the variaous parts
                for (int i = 0; i < storageFilter.Length; i++)
                {
                    filtered = 0;
                    divisor = 1;
                    // Apply the interval filter
                    for (int j = 0; j < levelFilter.Length; j++)                        
                    {
                        previousSample = levelFilter[j];

                        // Terms whose index falls outside the stored result are skipped, which
                        // acts as the zero padding of a full convolution.
                        if ((i - j) < storageFilter.Length && (i - j) >= 0)
                        {
                            filtered += previousSample * storageFilter[i - j];
                        }
                        
                    }
                    // Normalize input                  
                    if (divisor == 0)
                        filtered = 1;
                    else
                        filtered = filtered / divisor;
                    // Save position
                    
                    newStorage.Add(filtered);
                }
                currentDiff.Clear();
                currentDiff.AddRange(newStorage.ToArray());
            }
            m_IntervalData.AddRange(currentDiff.ToArray());
        }
    }
}
