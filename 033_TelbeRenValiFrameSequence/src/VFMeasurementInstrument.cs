/*
 * Describes one measurement instrument as named string properties held in the base owner's
 * Properties collection, with typed accessors reading and writing those properties' values. The
 * constructor flags all seven properties with SaveProperty and adds them, so anything set through
 * an accessor lives in the registered property objects. The calibration due date is the one value
 * whose stored form differs from what callers see: it is kept as a culture-neutral date string and
 * converted on every read and write.
 */
namespace TelbeRen.ValiFrame.Sequence
{
	using System;
	using System.Globalization;
	using System.Windows.Forms;
	using TelbeRen.ValiFrame.Base;

	public class VFMeasurementInstrument : VFPropertyOwner
	{
		VFString m_productNumber = new VFString("Model Number", "");
		VFString m_serialNumber = new VFString("Serial Number", "");
		VFString m_Revision = new VFString("Revision", "");
		VFString m_Manufacturer = new VFString("Manufacturer", "");
		VFString m_traceNumber = new VFString("Trace Number", "");
		/// <summary>
		/// Calibration due date is kept as a culture-neutral date string, defaulting to the day of
		/// construction.
		/// </summary>
		VFString m_calDueDate = new VFString("Cal Due Date", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		VFString m_DUTProductNumbers = new VFString("DUT Model Numbers", "");

		/// <summary>
		/// The order in which properties are added here (model, serial, trace, cal due, DUT models,
		/// manufacturer, revision) is the order they are added to Properties, not the order the
		/// fields are declared.
		/// </summary>
		public VFMeasurementInstrument(string name) : base(name)
		{
			m_productNumber.SaveProperty = true;
			this.Properties.Add(m_productNumber);
			m_serialNumber.SaveProperty = true;
			this.Properties.Add(m_serialNumber);
			m_traceNumber.SaveProperty = true;
			this.Properties.Add(m_traceNumber);
			m_calDueDate.SaveProperty = true;
			this.Properties.Add(m_calDueDate);
			m_DUTProductNumbers.SaveProperty = true;
			this.Properties.Add(m_DUTProductNumbers);
			m_Manufacturer.SaveProperty = true;
			this.Properties.Add(m_Manufacturer);
			m_Revision.SaveProperty = true;
			this.Properties.Add(m_Revision);
		}

		public string ProductNumber 
		{ 
			get {return m_productNumber.Value;}
			set {m_productNumber.Value = value;}
		} 
		public string SerialNumber 
		{
			get {return m_serialNumber.Value;}
			set {m_serialNumber.Value = value;}
		} 
		public string Revision 
		{
			get {return m_Revision.Value;}
			set {m_Revision.Value = value;}
		} 
		public string Manufacturer 
		{
			get {return m_Manufacturer.Value;}
			set {m_Manufacturer.Value = value;}
		} 
		public string TraceNumber 
		{
			get {return m_traceNumber.Value;}
			set {m_traceNumber.Value = value;}
		} 
		public DateTime CalDueDate
		{
			// Culture-neutral values are read first; older values saved as short dates fall back
			// to the current culture.
			get
			{
				DateTime date;
				// An empty or malformed stored string fails this exact parse and goes on to
				// DateTime.Parse, which throws FormatException if the current culture cannot read
				// it either.
				if (DateTime.TryParseExact(m_calDueDate.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
					return date;
				return DateTime.Parse(m_calDueDate.Value);
			}
			// Only the date part is kept, so a value with a time of day reads back as midnight of
			// that day.
			set {m_calDueDate.Value = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);}
		} 
		public string DUTProductNumbers
		{
			get {return m_DUTProductNumbers.Value;}
			set {m_DUTProductNumbers.Value = value;}
		} 
	}
}
