/*
 * Shows a fixed-size form where the user edits a report header and a product comment, then writes
 * the edits back into the same objects the caller passed in. The constructor stores both objects,
 * builds the designer layout, and then adds one row of instrument controls for each entry in the
 * header's instrument list, growing the form to fit. On Load the controls are filled from the
 * objects. On OK the values are copied back and the form closes. Cancel closes without copying
 * anything, and the three public radio buttons let outside code read which results the user
 * selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>
    /// Summary description for ReportHeaderDialog.
    /// </summary>
    public class VFReportHeaderDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read on Load and written on OK; the length of its MeasurementInstrumentList at
        /// construction sets how many instrument rows exist.
        /// </summary>
        VFReportHeaderData m_reportHeader;
        /// <summary>
        /// Only its Comment is used, shown and edited in the Report Header group.
        /// </summary>
        VFProductInfo      m_productInfo;
	
        #region Construction and Deconstruction
        /// <summary>
        /// The fields must be assigned before InitializeFurtherComponents runs, because it reads
        /// m_reportHeader.MeasurementInstrumentList; a null reportHeader throws a
        /// NullReferenceException there.
        /// </summary>
        public VFReportHeaderDialog(VFReportHeaderData reportHeader, VFProductInfo productInfo)
        {
            m_reportHeader = reportHeader;
            m_productInfo = productInfo;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must follow InitializeComponent, because it moves ButtonOK and ButtonCancel and
            // places its group box from GroupBoxHeader's location and size, all of which are
            // created there.
            InitializeFurtherComponents();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose; the base call always
            // runs so the form's own handle and child controls are released.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFReportHeaderDialog));
            this.LabelCustomerName = new System.Windows.Forms.Label();
            this.LabelOperatorName = new System.Windows.Forms.Label();
            this.LabelPrintDate = new System.Windows.Forms.Label();
            this.TextBoxCustomerName = new System.Windows.Forms.TextBox();
            this.DateTimePickerPrintDate = new System.Windows.Forms.DateTimePicker();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.TextBoxOperatorName = new System.Windows.Forms.TextBox();
            this.GroupBoxHeader = new System.Windows.Forms.GroupBox();
            this.LabelComment = new System.Windows.Forms.Label();
            this.TextBoxComment = new System.Windows.Forms.TextBox();
            this.GroupBoxControl = new System.Windows.Forms.GroupBox();
            this.RadioButtonCurrentRuntimeResults = new System.Windows.Forms.RadioButton();
            this.RadioButtonCheckedProceduresResults = new System.Windows.Forms.RadioButton();
            this.RadioButtonAllResults = new System.Windows.Forms.RadioButton();
            this.GroupBoxHeader.SuspendLayout();
            this.GroupBoxControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelCustomerName
            // 
            this.LabelCustomerName.Location = new System.Drawing.Point(8, 24);
            this.LabelCustomerName.Name = "LabelCustomerName";
            this.LabelCustomerName.Size = new System.Drawing.Size(88, 16);
            this.LabelCustomerName.TabIndex = 0;
            this.LabelCustomerName.Text = "Customer Name";
            // 
            // LabelOperatorName
            // 
            this.LabelOperatorName.Location = new System.Drawing.Point(8, 66);
            this.LabelOperatorName.Name = "LabelOperatorName";
            this.LabelOperatorName.Size = new System.Drawing.Size(88, 16);
            this.LabelOperatorName.TabIndex = 4;
            this.LabelOperatorName.Text = "Operator Name";
            // 
            // LabelPrintDate
            // 
            this.LabelPrintDate.Location = new System.Drawing.Point(360, 66);
            this.LabelPrintDate.Name = "LabelPrintDate";
            this.LabelPrintDate.Size = new System.Drawing.Size(88, 16);
            this.LabelPrintDate.TabIndex = 7;
            this.LabelPrintDate.Text = "Print Date";
            // 
            // TextBoxCustomerName
            // 
            this.TextBoxCustomerName.Location = new System.Drawing.Point(8, 40);
            this.TextBoxCustomerName.Name = "TextBoxCustomerName";
            this.TextBoxCustomerName.Size = new System.Drawing.Size(552, 20);
            this.TextBoxCustomerName.TabIndex = 0;
            // 
            // DateTimePickerPrintDate
            // 
            this.DateTimePickerPrintDate.CustomFormat = "";
            this.DateTimePickerPrintDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerPrintDate.Location = new System.Drawing.Point(360, 82);
            this.DateTimePickerPrintDate.Name = "DateTimePickerPrintDate";
            this.DateTimePickerPrintDate.Size = new System.Drawing.Size(200, 20);
            this.DateTimePickerPrintDate.TabIndex = 2;
            // 
            // ButtonOK
            // 
            this.ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOK.Location = new System.Drawing.Point(16, 250);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(344, 32);
            this.ButtonOK.TabIndex = 8;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(368, 250);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(200, 32);
            this.ButtonCancel.TabIndex = 9;
            this.ButtonCancel.Text = "Cancel";
            // 
            // TextBoxOperatorName
            // 
            this.TextBoxOperatorName.Location = new System.Drawing.Point(8, 82);
            this.TextBoxOperatorName.Name = "TextBoxOperatorName";
            this.TextBoxOperatorName.Size = new System.Drawing.Size(216, 20);
            this.TextBoxOperatorName.TabIndex = 5;
            // 
            // GroupBoxHeader
            // 
            this.GroupBoxHeader.Controls.Add(this.LabelComment);
            this.GroupBoxHeader.Controls.Add(this.TextBoxComment);
            this.GroupBoxHeader.Controls.Add(this.LabelOperatorName);
            this.GroupBoxHeader.Controls.Add(this.TextBoxOperatorName);
            this.GroupBoxHeader.Controls.Add(this.LabelCustomerName);
            this.GroupBoxHeader.Controls.Add(this.TextBoxCustomerName);
            this.GroupBoxHeader.Controls.Add(this.LabelPrintDate);
            this.GroupBoxHeader.Controls.Add(this.DateTimePickerPrintDate);
            this.GroupBoxHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.GroupBoxHeader.Location = new System.Drawing.Point(8, 80);
            this.GroupBoxHeader.Name = "GroupBoxHeader";
            this.GroupBoxHeader.Size = new System.Drawing.Size(568, 164);
            this.GroupBoxHeader.TabIndex = 26;
            this.GroupBoxHeader.TabStop = false;
            this.GroupBoxHeader.Text = "Report Header";
            // 
            // LabelComment
            // 
            this.LabelComment.Location = new System.Drawing.Point(8, 105);
            this.LabelComment.Name = "LabelComment";
            this.LabelComment.Size = new System.Drawing.Size(56, 16);
            this.LabelComment.TabIndex = 10;
            this.LabelComment.Text = "Comment";
            // 
            // TextBoxComment
            // 
            this.TextBoxComment.Location = new System.Drawing.Point(10, 124);
            this.TextBoxComment.Name = "TextBoxComment";
            this.TextBoxComment.Size = new System.Drawing.Size(552, 20);
            this.TextBoxComment.TabIndex = 9;
            // 
            // GroupBoxControl
            // 
            this.GroupBoxControl.Controls.Add(this.RadioButtonCurrentRuntimeResults);
            this.GroupBoxControl.Controls.Add(this.RadioButtonCheckedProceduresResults);
            this.GroupBoxControl.Controls.Add(this.RadioButtonAllResults);
            this.GroupBoxControl.Location = new System.Drawing.Point(8, 16);
            this.GroupBoxControl.Name = "GroupBoxControl";
            this.GroupBoxControl.Size = new System.Drawing.Size(568, 56);
            this.GroupBoxControl.TabIndex = 27;
            this.GroupBoxControl.TabStop = false;
            this.GroupBoxControl.Text = "Results Selection";
            // 
            // RadioButtonCurrentRuntimeResults
            // 
            this.RadioButtonCurrentRuntimeResults.Location = new System.Drawing.Point(304, 24);
            this.RadioButtonCurrentRuntimeResults.Name = "RadioButtonCurrentRuntimeResults";
            this.RadioButtonCurrentRuntimeResults.Size = new System.Drawing.Size(152, 24);
            this.RadioButtonCurrentRuntimeResults.TabIndex = 2;
            this.RadioButtonCurrentRuntimeResults.Text = "Current Runtime Results";
            // 
            // RadioButtonCheckedProceduresResults
            // 
            this.RadioButtonCheckedProceduresResults.Location = new System.Drawing.Point(120, 24);
            this.RadioButtonCheckedProceduresResults.Name = "RadioButtonCheckedProceduresResults";
            this.RadioButtonCheckedProceduresResults.Size = new System.Drawing.Size(176, 24);
            this.RadioButtonCheckedProceduresResults.TabIndex = 1;
            this.RadioButtonCheckedProceduresResults.Text = "Checked Procedures Results";
            // 
            // RadioButtonAllResults
            // 
            this.RadioButtonAllResults.Checked = true;
            this.RadioButtonAllResults.Location = new System.Drawing.Point(24, 24);
            this.RadioButtonAllResults.Name = "RadioButtonAllResults";
            this.RadioButtonAllResults.Size = new System.Drawing.Size(80, 24);
            this.RadioButtonAllResults.TabIndex = 0;
            this.RadioButtonAllResults.TabStop = true;
            this.RadioButtonAllResults.Text = "All Results";
            // 
            // VFReportHeaderDialog
            // 
            this.ClientSize = new System.Drawing.Size(586, 290);
            this.Controls.Add(this.GroupBoxControl);
            this.Controls.Add(this.GroupBoxHeader);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VFReportHeaderDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Report Header";
            this.Load += new System.EventHandler(this.ReportHeaderDialog_Load);
            this.GroupBoxHeader.ResumeLayout(false);
            this.GroupBoxHeader.PerformLayout();
            this.GroupBoxControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Further Initialisation
        /// <summary>
        /// Builds a grid with one row per instrument and four columns: model, serial number,
        /// calibration due date and trace number. For example, with three instruments the group is
        /// (3+2)*24 = 120 px high and sits at Y = 80+164+8 = 252. The buttons move from 250 to 378,
        /// and the form grows by 128 px.
        /// </summary>
        private void InitializeFurtherComponents()
        {
            int iNumberOfDisplayedInstruments = 0;
            if (m_reportHeader.MeasurementInstrumentList != null)
            {
                iNumberOfDisplayedInstruments = m_reportHeader.MeasurementInstrumentList.Length;
            }
            // With a null or empty list no instrument controls are created and their array fields
            // stay null; Load and OK then skip or run zero iterations, so the layout is unchanged.
            if (iNumberOfDisplayedInstruments == 0)
            {
                return;
            }

            ResourceManager resources = new ResourceManager(typeof(VFReportHeaderDialog));
            this.LabelInstrumentModelNumber = new System.Windows.Forms.Label();
            this.LabelInstrumentSerialNumber = new System.Windows.Forms.Label();
            this.LabelInstrumentTraceNumber = new System.Windows.Forms.Label();
            this.LabelInstrumentCalDueDate = new System.Windows.Forms.Label();
            // The four arrays are parallel: index i in each holds the controls for
            // MeasurementInstrumentList[i].
            this.TextBoxInstrumentProductNumbers = new TextBox[iNumberOfDisplayedInstruments];
            for (int i = 0; i < iNumberOfDisplayedInstruments; i++)
            {
                TextBoxInstrumentProductNumbers[i] = new TextBox();
            }
            this.TextBoxInstrumentSerialNumbers = new TextBox[iNumberOfDisplayedInstruments];
            for (int i = 0; i < iNumberOfDisplayedInstruments; i++)
            {
                TextBoxInstrumentSerialNumbers[i] = new TextBox();
            }
            this.TextBoxInstrumentTraceNumbers = new TextBox[iNumberOfDisplayedInstruments];
            for (int i = 0; i < iNumberOfDisplayedInstruments; i++)
            {
                TextBoxInstrumentTraceNumbers[i] = new System.Windows.Forms.TextBox();
            }
            this.DateTimePickerInstrumentCalDueDates = new DateTimePicker[iNumberOfDisplayedInstruments];
            for (int i = 0; i < iNumberOfDisplayedInstruments; i++)
            {
                DateTimePickerInstrumentCalDueDates[i] = new System.Windows.Forms.DateTimePicker();
            }
            this.GroupBoxInstruments = new System.Windows.Forms.GroupBox();
            this.GroupBoxInstruments.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelInstrumentModelNumber
            // 
            this.LabelInstrumentModelNumber.Location = new System.Drawing.Point(8, 24);
            this.LabelInstrumentModelNumber.Name = "LabelInstrumentModelNumber";
            this.LabelInstrumentModelNumber.Size = new System.Drawing.Size(88, 16);
            // Tab indexes 9 to 12 continue after the designer-built controls; the row controls get
            // no explicit TabIndex.
            this.LabelInstrumentModelNumber.TabIndex = 9;
            this.LabelInstrumentModelNumber.Text = "Model Number";
            // 
            // LabelInstrumentSerialNumber
            // 
            this.LabelInstrumentSerialNumber.Location = new System.Drawing.Point(112, 24);
            this.LabelInstrumentSerialNumber.Name = "LabelInstrumentSerialNumber";
            this.LabelInstrumentSerialNumber.Size = new System.Drawing.Size(88, 16);
            this.LabelInstrumentSerialNumber.TabIndex = 10;
            this.LabelInstrumentSerialNumber.Text = "Serial Number";
            // 
            // LabelInstrumentTraceNumber
            // 
            this.LabelInstrumentTraceNumber.Location = new System.Drawing.Point(360, 24);
            this.LabelInstrumentTraceNumber.Name = "LabelInstrumentTraceNumber";
            this.LabelInstrumentTraceNumber.Size = new System.Drawing.Size(88, 16);
            this.LabelInstrumentTraceNumber.TabIndex = 11;
            this.LabelInstrumentTraceNumber.Text = "Trace Number";
            // 
            // LabelInstrumentCalDueDate
            // 
            this.LabelInstrumentCalDueDate.Location = new System.Drawing.Point(232, 24);
            this.LabelInstrumentCalDueDate.Name = "LabelInstrumentCalDueDate";
            this.LabelInstrumentCalDueDate.Size = new System.Drawing.Size(112, 16);
            this.LabelInstrumentCalDueDate.TabIndex = 12;
            this.LabelInstrumentCalDueDate.Text = "Calibration Due Date";

            // Rows start at Y = 40, under the column labels at Y = 24, and are 24 px apart, so row
            // 2 is at Y = 88. Column X positions match the labels: 8, 112, 232 and 360.
            for (int i = 0; i < iNumberOfDisplayedInstruments; i++)
            {
                //
                // TextBoxInstrumentProductNumber
                // 
                this.TextBoxInstrumentProductNumbers[i].Location = new System.Drawing.Point(8, 40 + i*24);
                // Appending the row index keeps each control's Name unique within the group, e.g.
                // TextBoxInstrumentProductNumber0, TextBoxInstrumentProductNumber1.
                this.TextBoxInstrumentProductNumbers[i].Name = String.Format("TextBoxInstrumentProductNumber{0}",i);
                this.TextBoxInstrumentProductNumbers[i].Size = new System.Drawing.Size(96, 20);
                this.TextBoxInstrumentProductNumbers[i].Text = "";
                // 
                // TextBoxInstrumentSerialNumber
                // 
                this.TextBoxInstrumentSerialNumbers[i].Location = new System.Drawing.Point(112, 40 + i*24);
                this.TextBoxInstrumentSerialNumbers[i].Name = String.Format("TextBoxInstrumentSerialNumber{0}",i);
                this.TextBoxInstrumentSerialNumbers[i].Size = new System.Drawing.Size(112, 20);
                this.TextBoxInstrumentSerialNumbers[i].Text = "";
                // 
                // TextBoxInstrumentTraceNumber
                // 
                this.TextBoxInstrumentTraceNumbers[i].Location = new System.Drawing.Point(360, 40 + i*24);
                this.TextBoxInstrumentTraceNumbers[i].Name = String.Format("TextBoxInstrumentTraceNumber{0}",i);
                this.TextBoxInstrumentTraceNumbers[i].Size = new System.Drawing.Size(200, 20);
                this.TextBoxInstrumentTraceNumbers[i].Text = "";
                // 
                // DateTimePickerInstrumentCalDueDate
                // 
                this.DateTimePickerInstrumentCalDueDates[i].Format = System.Windows.Forms.DateTimePickerFormat.Short;
                this.DateTimePickerInstrumentCalDueDates[i].Location = new System.Drawing.Point(232, 40 + i*24);
                this.DateTimePickerInstrumentCalDueDates[i].Name = String.Format("DateTimePickerInstrumentCalDueDate{0}",i);
                this.DateTimePickerInstrumentCalDueDates[i].Size = new System.Drawing.Size(120, 20);
            }

            // Each row's controls are added before the labels, so they come earlier in the group's
            // Controls collection.
            for (int i = 0; i < iNumberOfDisplayedInstruments; i++)
            {
                this.GroupBoxInstruments.Controls.Add(this.TextBoxInstrumentTraceNumbers[i]);
                this.GroupBoxInstruments.Controls.Add(this.TextBoxInstrumentSerialNumbers[i]);
                this.GroupBoxInstruments.Controls.Add(this.DateTimePickerInstrumentCalDueDates[i]);
                this.GroupBoxInstruments.Controls.Add(this.TextBoxInstrumentProductNumbers[i]);
            }
            this.GroupBoxInstruments.Controls.Add(this.LabelInstrumentCalDueDate);
            this.GroupBoxInstruments.Controls.Add(this.LabelInstrumentTraceNumber);
            this.GroupBoxInstruments.Controls.Add(this.LabelInstrumentSerialNumber);
            this.GroupBoxInstruments.Controls.Add(this.LabelInstrumentModelNumber);
            this.GroupBoxInstruments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            // Placed 8 px below the Report Header group, that is at 80 + 164 + 8 = 252 with the
            // designer values.
            this.GroupBoxInstruments.Location = new System.Drawing.Point(8, this.GroupBoxHeader.Location.Y + this.GroupBoxHeader.Size.Height + 8);
            this.GroupBoxInstruments.Name = "GroupBoxInstruments";
            // The two extra 24 px units leave room for the group caption and the label row above
            // the instrument rows.
            this.GroupBoxInstruments.Size = new System.Drawing.Size(568, (iNumberOfDisplayedInstruments + 2) * 24);
            this.GroupBoxInstruments.TabIndex = 29;
            this.GroupBoxInstruments.TabStop = false;
            this.GroupBoxInstruments.Text = "Instruments";

            // Both buttons and the form move by the same amount (group height plus an 8 px gap),
            // so the buttons stay below the new group and inside the form.
            ButtonOK.Top += GroupBoxInstruments.Size.Height + 8;
            ButtonCancel.Top += GroupBoxInstruments.Size.Height + 8;
            // Height is the outer form height, so the client area grows by the same number of
            // pixels.
            this.Height += GroupBoxInstruments.Size.Height + 8;

            // Layout was suspended at the start of this method and is resumed only after the group
            // is attached to the form.
            this.Controls.Add(this.GroupBoxInstruments);
            this.GroupBoxInstruments.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
	
        #region Event Handlers
        /// <summary>
        /// Copies the data objects into the controls. Setting a DateTimePicker Value outside its
        /// MinDate/MaxDate range throws, so PrintDate and every CalDueDate must fall inside that
        /// range.
        /// </summary>
        private void ReportHeaderDialog_Load(object sender, System.EventArgs e)
        {
            TextBoxCustomerName.Text = m_reportHeader.CustomerName;
            TextBoxOperatorName.Text = m_reportHeader.OperatorName;
            DateTimePickerPrintDate.Value = m_reportHeader.PrintDate;
            // The Comment box belongs to the header group but is backed by the product info, not
            // the report header.
            TextBoxComment.Text = m_productInfo.Comment;
            // The loop indexes the control arrays by the list's current length, so the list must
            // keep the length it had when the dialog was built.
            if (m_reportHeader.MeasurementInstrumentList != null)
            {
                for (int i = 0; i < m_reportHeader.MeasurementInstrumentList.Length; i++)
                {
                    TextBoxInstrumentProductNumbers[i].Text = m_reportHeader.MeasurementInstrumentList[i].ProductNumber;
                    TextBoxInstrumentTraceNumbers[i].Text = m_reportHeader.MeasurementInstrumentList[i].TraceNumber;
                    TextBoxInstrumentSerialNumbers[i].Text = m_reportHeader.MeasurementInstrumentList[i].SerialNumber;
                    DateTimePickerInstrumentCalDueDates[i].Value = m_reportHeader.MeasurementInstrumentList[i].CalDueDate;
                }
            }
        }

        /// <summary>
        /// Runs before the form closes, because the button's DialogResult is OK. It writes every
        /// field back into the caller's objects, overwriting any earlier values.
        /// </summary>
        private void ButtonOK_Click(object sender, System.EventArgs e)
        {
            m_reportHeader.CustomerName = TextBoxCustomerName.Text;
            // The report number and both summary fields are reset to empty strings on every OK,
            // whatever they held before.
            m_reportHeader.ReportNumber = "";
            m_reportHeader.LabelReportSummary = "";
            m_reportHeader.ReportSummary = "";
            // Stamps the header with the platform version string taken from the VFVersions
            // singleton when OK is pressed.
            m_reportHeader.PlatformVersion = Base.VFVersions.GetInstance().ValiFrameVersion.VersionString;
            m_reportHeader.OperatorName = TextBoxOperatorName.Text;
            m_reportHeader.PrintDate = DateTimePickerPrintDate.Value;
            m_productInfo.Comment = TextBoxComment.Text;
            if (m_reportHeader.MeasurementInstrumentList != null)
            {
                // As in Load, this relies on the control arrays having been sized from the same
                // list length.
                for (int i = 0; i < m_reportHeader.MeasurementInstrumentList.Length; i++)
                {
                    m_reportHeader.MeasurementInstrumentList[i].ProductNumber = TextBoxInstrumentProductNumbers[i].Text;
                    m_reportHeader.MeasurementInstrumentList[i].TraceNumber = TextBoxInstrumentTraceNumbers[i].Text;
                    m_reportHeader.MeasurementInstrumentList[i].SerialNumber = TextBoxInstrumentSerialNumbers[i].Text;
                    m_reportHeader.MeasurementInstrumentList[i].CalDueDate = DateTimePickerInstrumentCalDueDates[i].Value;
                }
            }
        }
		#endregion

        #region Data Members

		#region Visual components
        System.Windows.Forms.Label LabelCustomerName;
		System.Windows.Forms.Label LabelOperatorName;
		System.Windows.Forms.Label LabelPrintDate;

        System.Windows.Forms.Label LabelInstrumentCalDueDate;
        System.Windows.Forms.Label LabelInstrumentTraceNumber;
        System.Windows.Forms.Label LabelInstrumentSerialNumber;
        System.Windows.Forms.Label LabelInstrumentModelNumber;

		System.Windows.Forms.TextBox TextBoxCustomerName;
		System.Windows.Forms.DateTimePicker DateTimePickerPrintDate;
		System.Windows.Forms.Button ButtonOK;
		System.Windows.Forms.Button ButtonCancel;
		System.Windows.Forms.TextBox TextBoxOperatorName;
        System.Windows.Forms.GroupBox GroupBoxHeader;
        System.Windows.Forms.GroupBox GroupBoxControl;
        System.Windows.Forms.GroupBox GroupBoxInstruments;
        /// <summary>
        /// Public so outside code can read the selection after the dialog closes. All three share
        /// GroupBoxControl, so only one can be checked at a time, and All Results starts checked.
        /// </summary>
        public System.Windows.Forms.RadioButton RadioButtonCheckedProceduresResults;
        public System.Windows.Forms.RadioButton RadioButtonCurrentRuntimeResults;
		public System.Windows.Forms.RadioButton RadioButtonAllResults;

        /// <summary>
        /// These stay null when the header has no instruments; every use is guarded by the same
        /// null check on MeasurementInstrumentList.
        /// </summary>
        System.Windows.Forms.TextBox[] TextBoxInstrumentProductNumbers;
        System.Windows.Forms.TextBox[] TextBoxInstrumentTraceNumbers;
        System.Windows.Forms.TextBox[] TextBoxInstrumentSerialNumbers;
        System.Windows.Forms.DateTimePicker[] DateTimePickerInstrumentCalDueDates;
		#endregion

        System.Windows.Forms.TextBox TextBoxComment;
        System.Windows.Forms.Label LabelComment;

		private System.ComponentModel.Container components = null;

        #endregion
    }
}
