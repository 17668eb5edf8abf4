/*
 * A Windows Forms dialog for editing the shared per-severity log filter held in
 * VFLog2.Instance.LogFilter. Construction adds one checkbox for each filterable severity and seeds
 * it from that dictionary. Closing the dialog writes each checkbox state back into the same
 * dictionary and saves it to the registry. If "apply to existing Items" is ticked, the list view
 * given to Show is cleared and refilled. The two disabled legend boxes tell the user that checked
 * means not visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Log2
{
    public class VFLogFilterDialog : Form
    {
        public VFLogListView m_ListView;
        
        public VFLogFilterDialog()
        {
            InitializeComponent();
            AddSeverityCheckBoxesToControl();
        }

        /// <summary>
        /// Only this overload records the list view that the closing handler refreshes. It then
        /// shows the dialog with that view as its owner.
        /// </summary>
        public void Show(VFLogListView parent)
        {
            m_ListView = parent;
            base.Show(parent);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        #region FilterStuff

        private void AddSeverityCheckBoxesToControl()
        {
            // Each added box sits at the current y, then y grows by 21, so the boxes land at 5,
            // 26, 47 and so on. Severities that are skipped do not advance the position.
            int _yPos = 5;
            foreach (VFLogSeverityTypeE sev in Enum.GetValues(typeof(VFLogSeverityTypeE)))
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Text = sev.ToString();
                checkBox.Location = new System.Drawing.Point(12, _yPos);
                // A box for a non-filterable severity is built but never added, so the closing
                // handler never reads it back.
                if (!VFLog2.Instance.NotFilterableSeverities.Contains(sev))
                {
                    _yPos += 21;
                    Controls.Add(checkBox);
                    checkBox.Checked = VFLog2.Instance.LogFilter[sev];
                }
            }
        }

        private void VFLogFilterDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            Dictionary<VFLogSeverityTypeE, bool> _logFilter = VFLog2.Instance.LogFilter;
            foreach (var _control in Controls)
            {
                // The Enabled test drops the disabled legend boxes, and the name test drops the
                // apply option. What remains are the severity boxes.
                if (_control is CheckBox && ((Control)_control).Enabled && ((Control)_control).Name != "ApplyexistingCheckBox")
                {
                    // Parsing works because each box's Text was set from sev.ToString().
                    VFLogSeverityTypeE _parsedTag = (VFLogSeverityTypeE) Enum.Parse(typeof(VFLogSeverityTypeE), ((Control) _control).Text);
                    _logFilter[_parsedTag] = ((CheckBox) _control).Checked;
                }
            }
            VFLog2.Instance.SaveLogFilterToRegistry();
           
            
            //update Data in VFLogListView
            if (ApplyexistingCheckBox.Checked)
            {
                // This stays null when the dialog was opened without the list view overload.
                if (m_ListView != null)
                {
                    m_ListView.Items.Clear();
                    m_ListView.AddExistingItemsToListView();

                }
                
            }
        }
        #endregion

        
        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CloseButton = new System.Windows.Forms.Button();
            this.ExplainCheckBox1 = new System.Windows.Forms.CheckBox();
            this.ExplainCheckBox2 = new System.Windows.Forms.CheckBox();
            this.ApplyexistingCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(118, 231);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 0;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // ExplainCheckBox1
            // 
            this.ExplainCheckBox1.AutoSize = true;
            this.ExplainCheckBox1.Checked = true;
            this.ExplainCheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ExplainCheckBox1.Enabled = false;
            this.ExplainCheckBox1.Location = new System.Drawing.Point(12, 214);
            this.ExplainCheckBox1.Name = "ExplainCheckBox1";
            this.ExplainCheckBox1.Size = new System.Drawing.Size(107, 17);
            this.ExplainCheckBox1.TabIndex = 1;
            this.ExplainCheckBox1.Text = "means not visible";
            this.ExplainCheckBox1.UseVisualStyleBackColor = true;
            // 
            // ExplainCheckBox2
            // 
            this.ExplainCheckBox2.AutoSize = true;
            this.ExplainCheckBox2.Enabled = false;
            this.ExplainCheckBox2.Location = new System.Drawing.Point(12, 235);
            this.ExplainCheckBox2.Name = "ExplainCheckBox2";
            this.ExplainCheckBox2.Size = new System.Drawing.Size(89, 17);
            this.ExplainCheckBox2.TabIndex = 2;
            this.ExplainCheckBox2.Text = "means visible";
            this.ExplainCheckBox2.UseVisualStyleBackColor = true;
            // 
            // ApplyexistingCheckBox
            // 
            this.ApplyexistingCheckBox.AutoSize = true;
            this.ApplyexistingCheckBox.Location = new System.Drawing.Point(12, 191);
            this.ApplyexistingCheckBox.Name = "ApplyexistingCheckBox";
            this.ApplyexistingCheckBox.Size = new System.Drawing.Size(129, 17);
            this.ApplyexistingCheckBox.TabIndex = 3;
            this.ApplyexistingCheckBox.Text = "apply to existing Items";
            this.ApplyexistingCheckBox.UseVisualStyleBackColor = true;
            // 
            // VFLogFilterDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(205, 266);
            this.Controls.Add(this.ApplyexistingCheckBox);
            this.Controls.Add(this.ExplainCheckBox2);
            this.Controls.Add(this.ExplainCheckBox1);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "VFLogFilterDialog";
            this.Text = "Log Filter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VFLogFilterDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
        private Button CloseButton;
        private CheckBox ExplainCheckBox1;
        private CheckBox ExplainCheckBox2;
        private CheckBox ApplyexistingCheckBox;
        #endregion
    }
}
