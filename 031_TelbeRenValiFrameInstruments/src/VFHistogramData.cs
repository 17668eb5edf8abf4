using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// The bins are evenly spaced: bin i sits at Start + i * Delta, e.g. Start 2, Delta 0.5 puts
	/// bin 3 at 3.5.
	/// </summary>
	public class VFHistogramData : VFObjectList
	{
		private VFValue			m_start = new VFValue("Start", 0.0, UnitType.NoUnit);
		private VFValue			m_delta = new VFValue("Delta", 1.0, UnitType.NoUnit);
		private VFNumberArray1D m_data = new VFNumberArray1D("Data");

		private VFMeasurementResult m_mean = new VFMeasurementResult("Mean", 0.0, 0.0, UnitType.NoUnit);
		private VFMeasurementResult m_sigma = new VFMeasurementResult("Sigma", 0.0, 0.0, UnitType.NoUnit);
		private VFMeasurementResult m_peakPeak = new VFMeasurementResult("Peak-Peak", 0.0, 0.0, UnitType.NoUnit);

		public VFHistogramData(string name)
			: base(name)
		{
			Add(m_start);
			Add(m_delta);
			Add(m_data);

			Add(m_mean);
			Add(m_sigma);
			Add(m_peakPeak);
		}

		/// <summary>
		/// The start (also called the offset)
		/// </summary>
		public VFValue Start
		{
			get { return m_start; }
			// Only the number is copied, so the unit and name of m_start stay the same.
			set { m_start.Value = value.Value; }
		}

		/// <summary>
		/// The delta (also called the step)
		/// </summary>
		public VFValue Delta
		{
			get { return m_delta; }
			set { m_delta.Value = value.Value; }
		}

		/// <summary>
		/// The data
		/// </summary>
		public VFNumberArray1D Data
		{
			get { return m_data; }
		}

		/// <summary>
		/// Add a point at the tail of the data array
		/// </summary>
		public bool AddTail(VFValue point)
		{
			if(!CheckUnit(point.Unit)) return false;

			Data.Add(point.Value);

			return true;
		}

		/// <summary>
		/// Add a point at the head of the data array
		/// </summary>
		public bool AddHead(VFValue point)
		{
			if(!CheckUnit(point.Unit)) return false;

			// Inserting at index 0 shifts every bin up by one, so Start moves back one step to
			// keep the positions in place, e.g. 2 becomes 1.5.
			Data.Insert(0, point.Value);

			// Update the start
			Start.Value -= Delta.Value;

			return true;
		}

		/// <summary>
		/// Removes the point at the tail of the data array
		/// </summary>
		public bool RemoveTail()
		{
			// Tail removal leaves Start alone, since the remaining bins keep their positions.
			Data.RemoveAt(Data.Count - 1);
			return true;
		}

		/// <summary>
		/// Removes the point at the head of the data array
		/// </summary>
		public bool RemoveHead()
		{
			// After the first bin is dropped, Start moves forward one Delta so the new first bin
			// keeps its position.
			Data.RemoveAt(0);

			// Update start
			Start.Value += Delta.Value;

			return true;
		}

		private bool CheckUnit(UnitType unit)
		{
			// Histogram points are unitless, so any point with a unit is logged and rejected, and
			// the data and Start stay unchanged.
			if(unit != UnitType.NoUnit)
			{
				Log(Log2.VFLogSeverityTypeE.Warning, "Unit mismatch: Found {0} but expected " +
					"({1})", VFValue.UnitText(unit), VFValue.UnitText(UnitType.NoUnit));
				return false;
			}

			return true;
		}

		/// <summary>
		/// The mean value of the histogram data
		/// </summary>
		public VFMeasurementResult Mean
		{
			get { return m_mean; }
		}

		/// <summary>
		/// The sigma (width of the histogram) of the histogram data
		/// </summary>
		public VFMeasurementResult Sigma
		{
			get { return m_sigma; }
		}

		/// <summary>
		/// The peak-to-peak width of the histogram data
		/// </summary>
		public VFMeasurementResult PeakPeak
		{
			get { return m_peakPeak; }
		}

	}
}
