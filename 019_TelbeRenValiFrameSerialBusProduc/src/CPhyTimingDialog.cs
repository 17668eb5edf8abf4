/*
 * Lets a user view and edit a CPhyTimings value as text rows in a list view. Setting MipiTiming
 * writes each field into its row's Value column, scaling seconds to ns or ps and showing UI counts
 * as whole numbers. Selecting a row copies it into the text box, and typing there writes back into
 * that row. Reading MipiTiming parses every row's text into the stored timings, so edits reach the
 * timings only when the getter runs. OK and Cancel just set DialogResult and close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
	/// <summary>
	/// Dialog for editing the C-PHY timing parameters.
	/// </summary>
	public class CPhyTimingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the timings last set, computed or parsed; the getter overwrites its fields from
		/// the list view text.
		/// </summary>
		private CPhyTimings m_CPhyTimings;
		/// <summary>
		/// Last row selected; it stays set when the selection is cleared, so typing still edits
		/// that row.
		/// </summary>
		private ListViewItem m_SelectedTimingListViewItem;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button setTimingsToMinButton;
		private System.Windows.Forms.ListView timingListView;
		private System.Windows.Forms.ColumnHeader ParameterColumnHeader;
		private System.Windows.Forms.ColumnHeader ValueColumnHeader;
		private System.Windows.Forms.Label timingParameterLabel;
		private System.Windows.Forms.TextBox timingTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public CPhyTimingDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Removes the designer's placeholder row so only the eight rows below exist; their
			// values are placeholders until MipiTiming is set.
			timingListView.Items.Clear();
			ListViewItem LVI;
			

			// Rows are matched by this label text in DisplayTimings and UpdateMipiTiming, so the
			// three spellings must agree or the row is silently skipped.
			LVI = new ListViewItem(new String[]{"T_HS-Request", "100 ns"});
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[]{"T_HS-Prepare", "100 ns"});
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[]{"T_HS-Preamble", "7 UI"});
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[]{"T_HS-Pre-End", "7 UI"});
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[] { "T_HS-Sync", "7 UI" });
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[]{"T_HS-Post", "7 UI"});
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[]{"T_HS-Exit", "200 ns"});
			timingListView.Items.Add(LVI);

			LVI = new ListViewItem(new String[]{"Rise Fall Time", "115 ps"});
			timingListView.Items.Add(LVI);

		}

		/// <summary>
		/// Reading has a side effect: it parses the current row texts into m_CPhyTimings before
		/// returning it.
		/// </summary>
		public CPhyTimings MipiTiming
		{
			get { 
				UpdateMipiTiming(); 
				return m_CPhyTimings; 
			}
			set { 
				m_CPhyTimings = value;
				DisplayTimings();
			}
		}


		#region User Supplied Code

		private void setTimingsToMinButton_Click(object sender, System.EventArgs e)
		{
            // Replaces every timing with values computed from the current HS and LP frequencies,
            // then refreshes the rows.
            m_CPhyTimings = CPhyFrameGenerator.CalculateMinimumTimings(m_CPhyTimings.HsFrequency, m_CPhyTimings.LpFrequency);
			DisplayTimings();
		}

		/// <summary>
		/// After filling the rows it calls the selection handler so the text box shows the new
		/// value of the selected row.
		/// </summary>
		private void DisplayTimings()
		{
			double dValue;

			// Iterate list view items,
			ListView.ListViewItemCollection LVItems = timingListView.Items;
			for (int i=0; i<LVItems.Count; i++)
			{
				if (LVItems[i].Text == "T_HS-Request")
				{
					// Scales by 1e9 and rounds to whole ns, so 1e-7 shows as "100 ns".
					dValue = m_CPhyTimings.T_Request * 1e9;
					LVItems[i].SubItems[1].Text = dValue.ToString("0") + " ns" ;
				}

				if (LVItems[i].Text == "T_HS-Prepare")
				{
					dValue = m_CPhyTimings.T_3Prepare * 1e9;
					LVItems[i].SubItems[1].Text = dValue.ToString("0") + " ns" ;
				}

				if (LVItems[i].Text == "T_HS-Preamble")
				{
					// UI counts are shown as whole numbers with no scaling.
					LVItems[i].SubItems[1].Text = m_CPhyTimings.T_3PreBegin.ToString("0") + " UI" ;
				}

				if (LVItems[i].Text == "T_HS-Pre-End")
				{
					LVItems[i].SubItems[1].Text = m_CPhyTimings.T_3PreEnd.ToString("0") + " UI" ;
				}

				if (LVItems[i].Text == "T_HS-Sync")
				{
					LVItems[i].SubItems[1].Text = m_CPhyTimings.T_Sync.ToString("0") + " UI" ;
				}

				if (LVItems[i].Text == "T_HS-Post")
				{
					LVItems[i].SubItems[1].Text = m_CPhyTimings.T_3Post.ToString("0") + " UI" ;
				}

				if (LVItems[i].Text == "T_HS-Exit")
				{
					dValue = m_CPhyTimings.T_HsExit * 1e9;
					LVItems[i].SubItems[1].Text = dValue.ToString("0") + " ns" ;
				}

				if (LVItems[i].Text == "Rise Fall Time")
				{
					// Scales by 1e12, so 1.15e-10 shows as "115 ps".
					dValue = m_CPhyTimings.T_Trtf * 1e12;
					LVItems[i].SubItems[1].Text = dValue.ToString("0") + " ps" ;
				}
			}

			// Update the selected item's display
			this.timingListView_SelectedIndexChanged(this, new System.EventArgs());
		}

		/// <summary>
		/// Each row text, unit suffix included, goes to VFValue.ParseDimValue; rows whose label
		/// matches no case are ignored.
		/// </summary>
		private void UpdateMipiTiming()
		{
			// Get the current value from the MipiTimings data into a temporary value.
			CPhyTimings ct = m_CPhyTimings;

			// Use the values from the textboxes to update values.

			// Iterate list view items,
			ListView.ListViewItemCollection LVItems = timingListView.Items;
			for (int i=0; i<LVItems.Count; i++)
			{
				if (LVItems[i].Text == "T_HS-Request")
				{
					ct.T_Request = VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "T_HS-Prepare")
				{
					ct.T_3Prepare = VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "T_HS-Preamble")
				{
					// The cast truncates toward zero, so a parsed 7.9 becomes 7.
					ct.T_3PreBegin = (int)VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "T_HS-Pre-End")
				{
					ct.T_3PreEnd = (int)VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "T_HS-Sync")
				{
					ct.T_Sync = (int)VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "T_HS-Post")
				{
					ct.T_3Post = (int)VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "T_HS-Exit")
				{
					ct.T_HsExit = VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}

				if (LVItems[i].Text == "Rise Fall Time")
				{
					ct.T_Trtf = VFValue.ParseDimValue(LVItems[i].SubItems[1].Text);
				}
			}

			// Stores the parsed result as the current timings.
			m_CPhyTimings = ct;
		}

		private void timingListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (timingListView.SelectedItems.Count>0)
			{
				// Save the index
				m_SelectedTimingListViewItem = timingListView.SelectedItems[0];

				// Display the label and textbox for the parameter
				timingParameterLabel.Text = timingListView.SelectedItems[0].Text;
				// The row is saved before this line because setting the text raises TextChanged,
				// which must write back into the newly selected row, not the previous one.
				timingTextBox.Text = timingListView.SelectedItems[0].SubItems[1].Text;
			}
		}

		private void timingTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Save this displayed value into the listview item.

			if (m_SelectedTimingListViewItem != null)
			{
				// Each keystroke updates the row text only; nothing is parsed until MipiTiming is
				// read.
				m_SelectedTimingListViewItem.SubItems[1].Text = timingTextBox.Text;
			}
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// The caller checks this result to decide whether to read MipiTiming.
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Container components are released only on explicit disposal, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.setTimingsToMinButton = new System.Windows.Forms.Button();
			this.timingListView = new System.Windows.Forms.ListView();
			this.ParameterColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.ValueColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.timingParameterLabel = new System.Windows.Forms.Label();
			this.timingTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();

			this.SuspendLayout();
			// 
			// setTimingsToMinButton
			// 
			this.setTimingsToMinButton.Location = new System.Drawing.Point(12, 249);
			this.setTimingsToMinButton.Name = "setTimingsToMinButton";
			this.setTimingsToMinButton.Size = new System.Drawing.Size(202, 40);
			this.setTimingsToMinButton.TabIndex = 37;
			this.setTimingsToMinButton.Text = "Set Timings to Min.";
			this.setTimingsToMinButton.UseVisualStyleBackColor = true;
			this.setTimingsToMinButton.Visible = false;
			this.setTimingsToMinButton.Click += new System.EventHandler(this.setTimingsToMinButton_Click);
			// 
			// timingListView
			// 
			this.timingListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ParameterColumnHeader,
            this.ValueColumnHeader});
			this.timingListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem(new string[] {
                            "T_HS-Prepare",
							"40 ns"})});
			this.timingListView.Location = new System.Drawing.Point(12, 12);
			this.timingListView.MultiSelect = false;
			this.timingListView.Name = "timingListView";
			this.timingListView.Size = new System.Drawing.Size(202, 203);
			this.timingListView.TabIndex = 28;
			this.timingListView.UseCompatibleStateImageBehavior = false;
			this.timingListView.View = System.Windows.Forms.View.Details;
			this.timingListView.SelectedIndexChanged += new System.EventHandler(this.timingListView_SelectedIndexChanged);
			// 
			// ParameterColumnHeader
			// 
			this.ParameterColumnHeader.Text = "Parameter";
			this.ParameterColumnHeader.Width = 113;
			// 
			// ValueColumnHeader
			// 
			this.ValueColumnHeader.Text = "Value";
			this.ValueColumnHeader.Width = 80;
			// 
			// timingParameterLabel
			// 
			this.timingParameterLabel.AutoSize = true;
			this.timingParameterLabel.Location = new System.Drawing.Point(12, 226);
			this.timingParameterLabel.Name = "timingParameterLabel";
			this.timingParameterLabel.Size = new System.Drawing.Size(37, 13);
			this.timingParameterLabel.TabIndex = 39;
			this.timingParameterLabel.Text = "Value:";
			// 
			// timingTextBox
			// 
			this.timingTextBox.Location = new System.Drawing.Point(108, 223);
			this.timingTextBox.Name = "timingTextBox";
			this.timingTextBox.Size = new System.Drawing.Size(106, 20);
			this.timingTextBox.TabIndex = 38;
			this.timingTextBox.Text = "nothing selected";
			this.timingTextBox.TextChanged += new System.EventHandler(this.timingTextBox_TextChanged);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(12, 252);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(88, 37);
			this.okButton.TabIndex = 40;
			this.okButton.Text = "Ok ";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(123, 252);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(88, 37);
			this.cancelButton.TabIndex = 41;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// CPhyTimingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(225, 302);
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.timingParameterLabel);
			this.Controls.Add(this.timingTextBox);
			this.Controls.Add(this.timingListView);
			this.Controls.Add(this.setTimingsToMinButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CPhyTimingDialog";
			this.Text = "Set MIPI Default Timing";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
