/*
 * Carries the values a report header is printed with, as plain settable fields that have defaults
 * but no checks or derived values.
 */
namespace TelbeRen.ValiFrame.Sequence
{
	using System;

	public class VFReportHeaderData 
	{
		string m_customerName = "";
        string m_reportNumber = "";
		/// <summary>
		/// The summary label defaults to As received:, while the summary text itself starts empty.
		/// </summary>
		string m_labelReportSummary = "As received:";
		string m_reportSummary = "";
        string m_platformVersion = "";
        string m_operatorName = "";
        /// <summary>
        /// Taken when the instance is created, not when a report is printed, unless PrintDate is
        /// set later.
        /// </summary>
        DateTime m_printDate = System.DateTime.Now;
		/// <summary>
		/// Unlike the string fields above, UserLabel and the two arrays start as null rather than
		/// empty.
		/// </summary>
		string	m_userLabel;
		TelbeRen.ValiFrame.Base.VFString[] m_userParameters;
		VFMeasurementInstrument[]	m_measurementInstrumentList;

		/// <summary>
		/// The array is stored and returned by reference, so changes made to its elements after
		/// setting show up in this header.
		/// </summary>
		public VFMeasurementInstrument[] MeasurementInstrumentList 
		{
			get { return m_measurementInstrumentList; }
			set { m_measurementInstrumentList = value; }
		}
        public string CustomerName
        {
            get { return m_customerName; }
            set { m_customerName = value; }
        }
        public string ReportNumber
        {
            get { return m_reportNumber; }
            set { m_reportNumber = value; }
        }
		public string LabelReportSummary
		{
			get { return m_labelReportSummary; }
			set { m_labelReportSummary = value; }
		}
		public string ReportSummary
		{
			get { return m_reportSummary; }
			set { m_reportSummary = value; }
		}
	    public DateTime PrintDate 
        {
            get { return m_printDate; }
            set { m_printDate = value; }
        }
        public string PlatformVersion 
        {
            get { return m_platformVersion; }
            set { m_platformVersion = value; }
        }
        public string OperatorName 
        {
            get { return m_operatorName; }
            set { m_operatorName = value; }
        }
		public TelbeRen.ValiFrame.Base.VFString[] UserParameters 
		{
			get { return m_userParameters; }
			set { m_userParameters = value; }
		}
		public string UserLabel
		{
			get { return m_userLabel; }
			set { m_userLabel = value; }
		}
	}
}
