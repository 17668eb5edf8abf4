/*
 * Builds the product report as a list of text lines and hands it out as a PrintDocument, which
 * both the preview dialog and PrintReport use. CreateDocument fills the line list from product
 * info, report header, user parameters, instruments and procedure results. PrintPage then draws
 * those lines page by page, keeping its position in m_nextLine, which BeginPrint resets. The line
 * list and position are fields, so every document built by one instance prints the lines of its
 * latest CreateDocument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.ReportCreator
{
	/// <summary>
	/// Lays the product report out as lines of text on a PrintDocument: product info, report
	/// header, then one block per procedure result. The preview shows it, PrintReport prints it.
	/// </summary>
	public class VFReportCreator : IVFReportCreator
	{
		private List<string> m_lines = new List<string>();
		/// <summary>
		/// Index of the first line not yet drawn; it carries over from one PrintPage call to the
		/// next.
		/// </summary>
		private int m_nextLine;
		private Font m_font = new Font(FontFamily.GenericSansSerif, 10);

		public bool ShowReportPrintPreview(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader)
		{
			using (PrintPreviewDialog dialog = new PrintPreviewDialog())
			{
				// The preview dialog renders the pages itself; the method returns true once the
				// dialog is closed.
				dialog.Document = CreateDocument(productInfo, procedureResultList, reportHeader);
				dialog.ShowDialog();
			}
			return true;
		}

		/// <summary>
		/// Prints on the default printer; a missing printer or a failing print is logged and gives
		/// false.
		/// </summary>
		public bool PrintReport(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader)
		{
			try
			{
				CreateDocument(productInfo, procedureResultList, reportHeader).Print();
			}
			catch (Exception e)
			{
				VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not print the product report: " + e.Message);
				return false;
			}
			return true;
		}

		private PrintDocument CreateDocument(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader)
		{
			// Cleared first, so lines of an earlier report never carry into this one.
			m_lines.Clear();
			m_lines.Add("Product Report");
			m_lines.Add("");
			m_lines.Add("Product Number: " + productInfo.ProductNumber);
			m_lines.Add("Serial Number: " + productInfo.SerialNumber);
			m_lines.Add("Description: " + productInfo.ProductDescription);
			m_lines.Add("Software Version: " + productInfo.SoftwareVersion);
			m_lines.Add("Comment: " + productInfo.Comment);
			m_lines.Add("");
			m_lines.Add("Customer: " + reportHeader.CustomerName);
			m_lines.Add("Operator: " + reportHeader.OperatorName);
			m_lines.Add("Print Date: " + reportHeader.PrintDate.ToShortDateString());
			m_lines.Add("Report Number: " + reportHeader.ReportNumber);
			m_lines.Add("Platform Version: " + reportHeader.PlatformVersion);
			m_lines.Add(reportHeader.LabelReportSummary + " " + reportHeader.ReportSummary);
			// The label, the user parameters and the instrument block appear only when set; an
			// empty user label adds no line.
			if (!String.IsNullOrEmpty(reportHeader.UserLabel))
			{
				m_lines.Add("Label: " + reportHeader.UserLabel);
			}
			if (reportHeader.UserParameters != null)
			{
				foreach (VFString parameter in reportHeader.UserParameters)
				{
					m_lines.Add(parameter.Name + ": " + parameter.Value);
				}
			}
			if (reportHeader.MeasurementInstrumentList != null)
			{
				m_lines.Add("");
				m_lines.Add("Instruments:");
				foreach (VFMeasurementInstrument instrument in reportHeader.MeasurementInstrumentList)
				{
					m_lines.Add(String.Format("   {0}  {1}  SN {2}  cal. due {3}  trace {4}", instrument.Name, instrument.ProductNumber,
						instrument.SerialNumber, instrument.CalDueDate.ToShortDateString(), instrument.TraceNumber));
				}
			}
			m_lines.Add("");
			m_lines.Add("Procedure Results:");
			foreach (VFProcedureResult result in procedureResultList)
			{
				m_lines.Add(String.Format("   {0}: {1}", result.ProcedureName, result.Value));
				m_lines.Add(String.Format("      started {0}, duration {1}", result.StartTime, result.Duration));
				if (result.Comment.Length > 0)
				{
					m_lines.Add("      " + result.Comment);
				}
			}

			PrintDocument document = new PrintDocument();
			document.DocumentName = "Product Report " + productInfo.ProductNumber;
			// Reset on every print run, so printing the same document again starts at the first
			// line, for example printing from the preview after it was rendered.
			document.BeginPrint += delegate { m_nextLine = 0; };
			document.PrintPage += PrintPage;
			return document;
		}

		/// <summary>
		/// Fills the page from the next unprinted line down to the bottom margin and asks for
		/// another page while lines are left.
		/// </summary>
		private void PrintPage(object sender, PrintPageEventArgs e)
		{
			float lineHeight = m_font.GetHeight(e.Graphics);
			float y = e.MarginBounds.Top;
			// Example: with a line height of 16 and margins from 100 to 1000, lines are drawn at y
			// = 100, 116, ... 980, which is 56 lines. The 57th would start at 996 and end at 1012,
			// so it goes to the next page.
			while (m_nextLine < m_lines.Count && y + lineHeight <= e.MarginBounds.Bottom)
			{
				e.Graphics.DrawString(m_lines[m_nextLine], m_font, Brushes.Black, e.MarginBounds.Left, y);
				m_nextLine++;
				y += lineHeight;
			}
			// When this is true the framework raises PrintPage again for the next page; false ends
			// the print run.
			e.HasMorePages = m_nextLine < m_lines.Count;
		}
	}
}
