using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Summary description for IFilter.
	/// </summary>
	public interface IFilter
	{
		/// <summary>
		/// Filters consume ±1-level sample lists. Preceding data supplies history for the start of
		/// the input.
		/// </summary>
		Parameter[] Parameters
		{
			get;
		}

		string Version{ get; }

		void SetParameter(string name, double val);

        void SetParameter(Parameter[] parameters);

		/// <summary>
		/// Set parameters for input data.
		/// </summary>
		/// <param name="inputData">the current bit to transform</param>
		/// <param name="preData">the preceeding bits of data</param>
		void SetData(List<float> inputData, List<float> preData);

		/// <summary>
		/// Get the transformed data.
		/// </summary>
		/// <returns>the transformed data as array of floats</returns>
		List<float> GetFilteredData(List<float> inputData, List<float> preData); 

		/// <summary>
		/// Get the results.
		/// </summary>
		/// <returns>the transformed data</returns>
		List<float> GetFilteredData();

	    void AbortCalculation();

        void ReadFile(string filename);

        /// <summary>
        /// The response points used to build level-interval estimates.
        /// </summary>
        float[] FilterPoints { get; set; }
	}
}
