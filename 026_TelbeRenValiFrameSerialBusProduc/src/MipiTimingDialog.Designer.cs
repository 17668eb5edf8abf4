namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    partial class MipiTimingDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "T_HS-Prepare",
            "40 ns"}, -1);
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
            this.setTimingsToMinButton.Click += new System.EventHandler(this.setTimingsToMinButton_Click);
            // 
            // timingListView
            // 
            this.timingListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ParameterColumnHeader,
            this.ValueColumnHeader});
            this.timingListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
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
            this.okButton.Location = new System.Drawing.Point(15, 295);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(88, 37);
            this.okButton.TabIndex = 40;
            this.okButton.Text = "Ok ";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(126, 295);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(88, 37);
            this.cancelButton.TabIndex = 41;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // MipiTimingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(225, 343);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.timingParameterLabel);
            this.Controls.Add(this.timingTextBox);
            this.Controls.Add(this.setTimingsToMinButton);
            this.Controls.Add(this.timingListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "MipiTimingDialog";
            this.Text = "Set MIPI Default Timing";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button setTimingsToMinButton;
        private System.Windows.Forms.ListView timingListView;
        private System.Windows.Forms.ColumnHeader ParameterColumnHeader;
        private System.Windows.Forms.ColumnHeader ValueColumnHeader;
        private System.Windows.Forms.Label timingParameterLabel;
        private System.Windows.Forms.TextBox timingTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
