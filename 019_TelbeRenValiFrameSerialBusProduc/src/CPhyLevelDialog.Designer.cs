namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    partial class CPhyLevelDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            new System.Windows.Forms.ListViewItem(new string[] {
            "T_HS-Prepare",
            "40 ns"}, -1)});
            this.levelsListView.Location = new System.Drawing.Point(12, 12);
            this.levelsListView.MultiSelect = false;
            this.levelsListView.Name = "levelsListView";
            this.levelsListView.Size = new System.Drawing.Size(202, 297);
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
            this.cancelButton.Location = new System.Drawing.Point(126, 391);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(88, 37);
            this.cancelButton.TabIndex = 46;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(12, 391);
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
            this.levelParameterLabel.Location = new System.Drawing.Point(12, 322);
            this.levelParameterLabel.Name = "levelParameterLabel";
            this.levelParameterLabel.Size = new System.Drawing.Size(37, 13);
            this.levelParameterLabel.TabIndex = 44;
            this.levelParameterLabel.Text = "Value:";
            // 
            // levelTextBox
            // 
            this.levelTextBox.Location = new System.Drawing.Point(108, 319);
            this.levelTextBox.Name = "levelTextBox";
            this.levelTextBox.Size = new System.Drawing.Size(106, 20);
            this.levelTextBox.TabIndex = 43;
            this.levelTextBox.Text = "nothing selected";
            this.levelTextBox.TextChanged += new System.EventHandler(this.levelTextBox_TextChanged);
            // 
            // setLevelsToDefaultButton
            // 
            this.setLevelsToDefaultButton.Location = new System.Drawing.Point(12, 345);
            this.setLevelsToDefaultButton.Name = "setLevelsToDefaultButton";
            this.setLevelsToDefaultButton.Size = new System.Drawing.Size(202, 40);
            this.setLevelsToDefaultButton.TabIndex = 42;
            this.setLevelsToDefaultButton.Text = "Set Levels to Default";
            this.setLevelsToDefaultButton.UseVisualStyleBackColor = true;
            this.setLevelsToDefaultButton.Click += new System.EventHandler(this.setLevelsToDefaultButton_Click);
            // 
            // CPhyLevelDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(222, 438);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.levelParameterLabel);
            this.Controls.Add(this.levelTextBox);
            this.Controls.Add(this.setLevelsToDefaultButton);
            this.Controls.Add(this.levelsListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CPhyLevelDialog";
            this.Text = "Set MIPI Default Levels";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ListView levelsListView;
        private System.Windows.Forms.ColumnHeader ParameterColumnHeader;
        private System.Windows.Forms.ColumnHeader ValueColumnHeader;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label levelParameterLabel;
        private System.Windows.Forms.TextBox levelTextBox;
        private System.Windows.Forms.Button setLevelsToDefaultButton;
    }
}
