/*
 * Shows four MIPI voltage levels as millivolt text in a two-column list and lets the user edit
 * them one row at a time. Setting MipiLevels stores the object and writes its p-side values into
 * the list. Reading MipiLevels parses the list text back into both the p and n fields of the
 * stored object. Selecting a row copies its name and value into the label and text box, and each
 * edit in the text box is written straight back into that row, so the list is the working copy.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using TelbeRen.ValiFrame.Base;
	using TelbeRen.ValiFrame.Instruments;

	/// <summary>
	/// Dialog for editing the MIPI default levels.
	/// </summary>
	public class MipiLevelDialog : System.Windows.Forms.Form
	{
	    /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView levelsListView;
        private System.Windows.Forms.ColumnHeader ParameterColumnHeader;
        private System.Windows.Forms.ColumnHeader ValueColumnHeader;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private MipiLevels m_Levels;
        private System.Windows.Forms.Label levelParameterLabel;
        private System.Windows.Forms.TextBox levelTextBox;
        private System.Windows.Forms.Button setLevelsToDefaultButton;
        /// <summary>
        /// Row last picked in the list. It is never cleared, so it keeps pointing at that row after
        /// the selection is removed.
        /// </summary>
        private System.Windows.Forms.ListViewItem m_SelectedLevelListViewItem;
	    public MipiLevelDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // InitializeComponent adds a T_HS-Prepare row, which this clears. The first-column
            // text of the four rows added here must match the names that DisplayLevels and
            // UpdateMipiLevels compare against.
            levelsListView.Items.Clear();
            ListViewItem item;
            item = new ListViewItem(new string[] { "V_OH", "1200 mV" }, -1);
            levelsListView.Items.Add(item);
            item = new ListViewItem(new string[] { "V_OL", "0 mV" }, -1);
            levelsListView.Items.Add(item);
            item = new ListViewItem(new string[] { "V_OD", "200 mV" }, -1);
            levelsListView.Items.Add(item);
            item = new ListViewItem(new string[] { "V_CMTX", "200 mV" }, -1);
            levelsListView.Items.Add(item);
        }

		/// <summary>
		/// Gets or sets the MIPI levels.
		/// </summary>
		/// <value>The MIPI levels.</value>
		public TelbeRen.ValiFrame.Instruments.MipiLevels MipiLevels
		{
			get 
			{
                // Parses the current list text into m_Levels before returning it, so edits typed
                // since the last set are included.
                UpdateMipiLevels();
				return m_Levels; 
			}
			set	
            {
				// Only the p-side values reach the list. The n-side values stay in the stored
				// object until the getter overwrites them.
				m_Levels = value;
                DisplayLevels();
			}
		}

        private void setLevelsToDefaultButton_Click(object sender, System.EventArgs e)
        {
            // Replaces the stored object with a new one rather than changing the one passed in.
            // Values are in volts, so 1.2 is shown as "1200 mV".
            m_Levels = new MipiLevels();
            m_Levels.V_CMTXn = 0.2;
            m_Levels.V_CMTXp = 0.2;
            m_Levels.V_ODn = 0.2;
            m_Levels.V_ODp = 0.2;
            m_Levels.V_OHn = 1.2;
            m_Levels.V_OHp = 1.2;
            m_Levels.V_OLn = 0.0;
            m_Levels.V_OLp = 0.0;
            DisplayLevels();
        }

        private void DisplayLevels()
        {
            double val;
            ListView.ListViewItemCollection items = levelsListView.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Text == "V_OH")
                {
                    // Scales volts to millivolts and rounds to a whole number, e.g. 0.2 becomes
                    // 200 and is shown as "200 mV".
                    val = m_Levels.V_OHp * 1000.0;
                    items[i].SubItems[1].Text = (val.ToString("0") + " mV");
                }
                if (items[i].Text == "V_OL")
                {
                    val = m_Levels.V_OLp * 1000.0;
                    items[i].SubItems[1].Text = (val.ToString("0") + " mV");
                }
                if (items[i].Text == "V_OD")
                {
                    val = m_Levels.V_ODp * 1000.0;
                    items[i].SubItems[1].Text = (val.ToString("0") + " mV");
                }
                if (items[i].Text == "V_CMTX")
                {
                    val = m_Levels.V_CMTXp * 1000.0;
                    items[i].SubItems[1].Text = (val.ToString("0") + " mV");
                }
            }
            // Refreshes the label and text box from the selected row so they show the new value.
            // If no row is selected, they keep their current text.
            levelsListView_SelectedIndexChanged(this, new EventArgs());
        }

        private void UpdateMipiLevels()
        {
            MipiLevels levels = m_Levels;
            ListView.ListViewItemCollection items = levelsListView.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Text == "V_OH")
                {
                    // The p and n fields both get the same value parsed from one cell, so any
                    // difference between them is lost.
                    levels.V_OHp = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                    levels.V_OHn = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "V_OL")
                {
                    levels.V_OLp = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                    levels.V_OLn = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "V_OD")
                {
                    levels.V_ODp = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                    levels.V_ODn = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "V_CMTX")
                {
                    levels.V_CMTXp = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                    levels.V_CMTXn = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
            }
            m_Levels = levels;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose releases the designer container.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem item5 = new System.Windows.Forms.ListViewItem(new string[] {
            "T_HS-Prepare",
            "40 ns"}, -1);
            this.levelsListView = new System.Windows.Forms.ListView();
            this.ParameterColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.ValueColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.levelParameterLabel = new System.Windows.Forms.Label();
            this.levelTextBox = new System.Windows.Forms.TextBox();
            this.setLevelsToDefaultButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // levelsListView
            // 
            this.levelsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ParameterColumnHeader,
            this.ValueColumnHeader});
            this.levelsListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            item5});
            this.levelsListView.Location = new System.Drawing.Point(12, 12);
            this.levelsListView.MultiSelect = false;
            this.levelsListView.Name = "levelsListView";
            this.levelsListView.Size = new System.Drawing.Size(202, 129);
            this.levelsListView.TabIndex = 29;
            this.levelsListView.UseCompatibleStateImageBehavior = false;
            this.levelsListView.View = System.Windows.Forms.View.Details;
            this.levelsListView.SelectedIndexChanged += new System.EventHandler(this.levelsListView_SelectedIndexChanged);
            // 
            // ParameterColumnHeader
            // 
            this.ParameterColumnHeader.Text = "Parameter";
            this.ParameterColumnHeader.Width = 93;
            // 
            // ValueColumnHeader
            // 
            this.ValueColumnHeader.Text = "Value";
            this.ValueColumnHeader.Width = 102;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(126, 227);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(88, 37);
            this.cancelButton.TabIndex = 46;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(12, 227);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(88, 37);
            this.okButton.TabIndex = 45;
            this.okButton.Text = "Ok ";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // levelParameterLabel
            // 
            this.levelParameterLabel.AutoSize = true;
            this.levelParameterLabel.Location = new System.Drawing.Point(12, 158);
            this.levelParameterLabel.Name = "levelParameterLabel";
            this.levelParameterLabel.Size = new System.Drawing.Size(37, 13);
            this.levelParameterLabel.TabIndex = 44;
            this.levelParameterLabel.Text = "Value:";
            // 
            // levelTextBox
            // 
            this.levelTextBox.Location = new System.Drawing.Point(108, 155);
            this.levelTextBox.Name = "levelTextBox";
            this.levelTextBox.Size = new System.Drawing.Size(106, 20);
            this.levelTextBox.TabIndex = 43;
            this.levelTextBox.Text = "nothing selected";
            this.levelTextBox.TextChanged += new System.EventHandler(this.levelTextBox_TextChanged);
            // 
            // setLevelsToDefaultButton
            // 
            this.setLevelsToDefaultButton.Location = new System.Drawing.Point(12, 181);
            this.setLevelsToDefaultButton.Name = "setLevelsToDefaultButton";
            this.setLevelsToDefaultButton.Size = new System.Drawing.Size(202, 40);
            this.setLevelsToDefaultButton.TabIndex = 42;
            this.setLevelsToDefaultButton.Text = "Set Levels to Default";
            this.setLevelsToDefaultButton.UseVisualStyleBackColor = true;
            this.setLevelsToDefaultButton.Click += new System.EventHandler(this.setLevelsToDefaultButton_Click);
            // 
            // MipiLevelDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(222, 273);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.levelParameterLabel);
            this.Controls.Add(this.levelTextBox);
            this.Controls.Add(this.setLevelsToDefaultButton);
            this.Controls.Add(this.levelsListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "MipiLevelDialog";
            this.Text = "Set MIPI Default Levels";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void levelsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the selection is cleared. With no selected row, the label,
            // the text box and the remembered row keep their previous values.
            if (levelsListView.SelectedItems.Count > 0)
            {
                m_SelectedLevelListViewItem = levelsListView.SelectedItems[0];
                levelParameterLabel.Text = levelsListView.SelectedItems[0].Text;
                levelTextBox.Text = levelsListView.SelectedItems[0].SubItems[1].Text;
            }
        }

        private void levelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (m_SelectedLevelListViewItem != null)
            {
                // Raw text is copied into the row on every change without checking. It is only
                // parsed when MipiLevels is read.
                m_SelectedLevelListViewItem.SubItems[1].Text = levelTextBox.Text;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // ShowDialog returns this result to the caller, and the caller decides whether to read
            // MipiLevels.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closing does not roll back edits already written into the list rows.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
