namespace TelbeRen.ValiFrame.Stations
{
    partial class ConfigurationPanel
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SystemConfigurationLabel = new System.Windows.Forms.Label();
            this.HsAttenuationComboBox = new System.Windows.Forms.ComboBox();
            this.PowerSupplyPictureBox = new System.Windows.Forms.PictureBox();
            this.ConfigTextBox = new System.Windows.Forms.TextBox();
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.HsAttenuationLabel = new System.Windows.Forms.Label();
            this.SystemConfigurationComboBox = new System.Windows.Forms.ComboBox();
            this.SystemPictureBox = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.trigInComboBox = new System.Windows.Forms.ComboBox();
            this.hfSwitchCheckBox = new System.Windows.Forms.CheckBox();
            this.scopeAppCompanyNameComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.variableISICheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.PowerSupplyPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SystemPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // SystemConfigurationLabel
            // 
            this.SystemConfigurationLabel.AutoSize = true;
            this.SystemConfigurationLabel.Location = new System.Drawing.Point(3, 2);
            this.SystemConfigurationLabel.Name = "SystemConfigurationLabel";
            this.SystemConfigurationLabel.Size = new System.Drawing.Size(106, 13);
            this.SystemConfigurationLabel.TabIndex = 0;
            this.SystemConfigurationLabel.Text = "System Configuration";
            // 
            // HsAttenuationComboBox
            // 
            this.HsAttenuationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.HsAttenuationComboBox.FormattingEnabled = true;
            this.HsAttenuationComboBox.Items.AddRange(new object[] {
            "0 dB",
            "3 dB",
            "6 dB",
            "10 dB"});
            this.HsAttenuationComboBox.Location = new System.Drawing.Point(180, 20);
            this.HsAttenuationComboBox.Name = "HsAttenuationComboBox";
            this.HsAttenuationComboBox.Size = new System.Drawing.Size(136, 21);
            this.HsAttenuationComboBox.TabIndex = 1;
            this.HsAttenuationComboBox.SelectedIndexChanged += new System.EventHandler(this.HsAttenuationComboBox_SelectedIndexChanged);
            // 
            // PowerSupplyPictureBox
            // 
            this.PowerSupplyPictureBox.Location = new System.Drawing.Point(417, 86);
            this.PowerSupplyPictureBox.Name = "PowerSupplyPictureBox";
            this.PowerSupplyPictureBox.Size = new System.Drawing.Size(186, 164);
            this.PowerSupplyPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PowerSupplyPictureBox.TabIndex = 2;
            this.PowerSupplyPictureBox.TabStop = false;
            this.PowerSupplyPictureBox.Visible = false;
            // 
            // ConfigTextBox
            // 
            this.ConfigTextBox.Location = new System.Drawing.Point(6, 45);
            this.ConfigTextBox.Multiline = true;
            this.ConfigTextBox.Name = "ConfigTextBox";
            this.ConfigTextBox.ReadOnly = true;
            this.ConfigTextBox.Size = new System.Drawing.Size(168, 165);
            this.ConfigTextBox.TabIndex = 3;
            this.ConfigTextBox.Text = "This configuration consists of an J-BERT for BER-Measurements and a Pulser for the 100 MMz\r\nreference generation\r\nTest\r\n";
            // 
            // HsAttenuationLabel
            // 
            this.HsAttenuationLabel.AutoSize = true;
            this.HsAttenuationLabel.Location = new System.Drawing.Point(177, 2);
            this.HsAttenuationLabel.Name = "HsAttenuationLabel";
            this.HsAttenuationLabel.Size = new System.Drawing.Size(217, 13);
            this.HsAttenuationLabel.TabIndex = 4;
            this.HsAttenuationLabel.Text = "Additional Attenuators in the HS Signal Path:";
            // 
            // SystemConfigurationComboBox
            // 
            this.SystemConfigurationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SystemConfigurationComboBox.FormattingEnabled = true;
            this.SystemConfigurationComboBox.Items.AddRange(new object[] {
            "M8190A",
            "M8195A"});
            this.SystemConfigurationComboBox.Location = new System.Drawing.Point(3, 18);
            this.SystemConfigurationComboBox.Name = "SystemConfigurationComboBox";
            this.SystemConfigurationComboBox.Size = new System.Drawing.Size(136, 21);
            this.SystemConfigurationComboBox.TabIndex = 5;
            this.SystemConfigurationComboBox.SelectedIndexChanged += new System.EventHandler(this.SystemConfigurationComboBox_SelectedIndexChanged);
            // 
            // SystemPictureBox
            // 
            this.SystemPictureBox.Location = new System.Drawing.Point(180, 47);
            this.SystemPictureBox.Name = "SystemPictureBox";
            this.SystemPictureBox.Size = new System.Drawing.Size(231, 203);
            this.SystemPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.SystemPictureBox.TabIndex = 6;
            this.SystemPictureBox.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(414, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(145, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Trigger Input for Oscilloscope";
            this.label1.Visible = false;
            // 
            // trigInComboBox
            // 
            this.trigInComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.trigInComboBox.FormattingEnabled = true;
            this.trigInComboBox.Items.AddRange(new object[] {
            "Channel 4",
            "Aux Trigger In"});
            this.trigInComboBox.Location = new System.Drawing.Point(417, 20);
            this.trigInComboBox.Name = "trigInComboBox";
            this.trigInComboBox.Size = new System.Drawing.Size(136, 21);
            this.trigInComboBox.TabIndex = 7;
            this.trigInComboBox.Visible = false;
            this.trigInComboBox.SelectedIndexChanged += new System.EventHandler(this.trigInComboBox_SelectedIndexChanged);
            // 
            // hfSwitchCheckBox
            // 
            this.hfSwitchCheckBox.AutoSize = true;
            this.hfSwitchCheckBox.Location = new System.Drawing.Point(417, 65);
            this.hfSwitchCheckBox.Name = "hfSwitchCheckBox";
            this.hfSwitchCheckBox.Size = new System.Drawing.Size(97, 17);
            this.hfSwitchCheckBox.TabIndex = 9;
            this.hfSwitchCheckBox.Text = "Use HF Switch";
            this.hfSwitchCheckBox.UseVisualStyleBackColor = true;
            this.hfSwitchCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // scopeAppCompanyNameComboBox
            // 
            this.scopeAppCompanyNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.scopeAppCompanyNameComboBox.FormattingEnabled = true;
            this.scopeAppCompanyNameComboBox.Items.AddRange(new object[] {
            "Agilent",
            "Keysight"});
            this.scopeAppCompanyNameComboBox.Location = new System.Drawing.Point(6, 229);
            this.scopeAppCompanyNameComboBox.Name = "scopeAppCompanyNameComboBox";
            this.scopeAppCompanyNameComboBox.Size = new System.Drawing.Size(120, 21);
            this.scopeAppCompanyNameComboBox.TabIndex = 11;
            this.scopeAppCompanyNameComboBox.SelectionChangeCommitted += new System.EventHandler(this.scopeAppCompanyNameComboBox_SelectionChangeCommitted);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 213);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(105, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Scope App Provider:";
            // 
            // variableISICheckBox
            // 
            this.variableISICheckBox.AutoSize = true;
            this.variableISICheckBox.Location = new System.Drawing.Point(417, 48);
            this.variableISICheckBox.Name = "variableISICheckBox";
            this.variableISICheckBox.Size = new System.Drawing.Size(151, 17);
            this.variableISICheckBox.TabIndex = 12;
            this.variableISICheckBox.Text = "Use Miritro Variable ISI Box";
            this.variableISICheckBox.UseVisualStyleBackColor = true;
            this.variableISICheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // ConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.variableISICheckBox);
            this.Controls.Add(this.scopeAppCompanyNameComboBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.hfSwitchCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.trigInComboBox);
            this.Controls.Add(this.SystemPictureBox);
            this.Controls.Add(this.SystemConfigurationComboBox);
            this.Controls.Add(this.HsAttenuationLabel);
            this.Controls.Add(this.ConfigTextBox);
            this.Controls.Add(this.PowerSupplyPictureBox);
            this.Controls.Add(this.HsAttenuationComboBox);
            this.Controls.Add(this.SystemConfigurationLabel);
            this.Name = "ConfigurationPanel";
            this.Size = new System.Drawing.Size(612, 258);
            ((System.ComponentModel.ISupportInitialize)(this.PowerSupplyPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SystemPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label SystemConfigurationLabel;
        private System.Windows.Forms.ComboBox HsAttenuationComboBox;
        private System.Windows.Forms.PictureBox PowerSupplyPictureBox;
        private System.Windows.Forms.TextBox ConfigTextBox;
        private System.Windows.Forms.BindingSource bindingSource1;
        private System.Windows.Forms.Label HsAttenuationLabel;
        private System.Windows.Forms.ComboBox SystemConfigurationComboBox;
        private System.Windows.Forms.PictureBox SystemPictureBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox trigInComboBox;
        private System.Windows.Forms.CheckBox hfSwitchCheckBox;
        private System.Windows.Forms.ComboBox scopeAppCompanyNameComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox variableISICheckBox;
    }
}
