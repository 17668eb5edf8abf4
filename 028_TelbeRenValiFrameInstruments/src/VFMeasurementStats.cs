/*
 * Keeps per-test-ID running statistics of measurement values: VFMeasurementStatSummary maps each
 * test ID to a VFMeasurementStats, creating one on the first result and folding later results into
 * it. ResultsAsArrayList copies the stats out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
	public class VFMeasurementStats
	{
		double m_Sum;
		/// <summary>
		/// Min starts at Double.MaxValue and Max at Double.MinValue so the first value replaces
		/// both.
		/// </summary>
		double m_Min = Double.MaxValue;
		double m_Max = Double.MinValue;
		int m_Count;
		int m_TestID;
		IVFDvdMeasurementResult m_MeasurementResult;

		public double Max { get { return m_Max; } }
		public double Min	{ get { return m_Min; } }
		/// <summary>
		/// Results with values 2 and 4 give sum 6 and count 2, so the mean is 3.
		/// </summary>
		public double Mean { get { return m_Sum / m_Count; } }
		public double Count { get { return m_Count; } }
		public string TestID { get { return m_TestID.ToString(); } }
		/// <summary>
		/// The name comes from the result passed to the constructor. Later results do not change
		/// it.
		/// </summary>
		public string Parameter { get { return m_MeasurementResult.ParameterName; } }

		public VFMeasurementStats(int testID, IVFDvdMeasurementResult mr)
		{
			m_TestID = testID;
			m_MeasurementResult = mr;
			// The constructor counts the first result, so Count is at least 1.
			AccumulateResult(mr);
		}

		public void AccumulateResult(IVFDvdMeasurementResult mr)
		{
			m_Sum += mr.ActualValue;
			if (mr.ActualValue > m_Max)
				m_Max = mr.ActualValue;
			if (mr.ActualValue < m_Min)
				m_Min = mr.ActualValue;
			m_Count++;
		}
	}


	public class VFMeasurementStatSummary
	{
		Hashtable m_StatSummary = new Hashtable();

		public VFMeasurementStatSummary()
		{}

    public void ClearStats()
		{
			m_StatSummary.Clear();
		}

		public void AddResult(int TestID, IVFDvdMeasurementResult mr)
		{
			// The Hashtable indexer returns null for an absent key, which marks a test ID not yet
			// seen.
			if (m_StatSummary[TestID] == null)
			{
				VFMeasurementStats newStat = new VFMeasurementStats(TestID, mr);
				m_StatSummary.Add(TestID, newStat);
			}
			else
			{
				VFMeasurementStats existingStat = m_StatSummary[TestID] as VFMeasurementStats;
				existingStat.AccumulateResult(mr);
			}
		}

		public ArrayList ResultsAsArrayList
		{
			get
			{
				ArrayList results = new ArrayList();
				// Hashtable does not define an enumeration order, so the list order is not
				// guaranteed.
				results.AddRange(m_StatSummary.Values);
				return results;
			}
		}
	}
}
