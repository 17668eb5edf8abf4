/*
 * Shows the licensing state held by VFFeatureManager.Instance in a fixed-size dialog. The
 * constructor builds the controls, then UpdateDialog fills them, shows the demo group only in demo
 * mode, and overwrites LicenseInformation.txt in the "Root" directory. That file and the clipboard
 * button both use the same "HardwareInfo, HardwareInfoUP" line.
 */
using System;
using System.IO;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
	{
	public class VFLicensingDialog : System.Windows.Forms.Form
		{
		// Required designer variable.
		private System.ComponentModel.IContainer components;
		private GroupBox groupBox1;
		private Button OkButton;
		private GroupBox DemoModeGroupBox;
		private Label label4;
		private TextBox DaysLeftTextBox;
		private Label label3;
		private TextBox HardwareInfoTextBox;
		private Label label2;
		private TextBox MidTextBox;
		private Label label1;
		private TextBox SitecodeTextBox;
		private Button ClipboardButton;
		private Label label5;
		private TextBox ClipboardFailedTextBox;

		public VFLicensingDialog ()
			{
			// This must run before UpdateDialog, because UpdateDialog writes into text boxes that
			// are null until they are created here.
			InitializeComponent();
			UpdateDialog();
			}

		private void UpdateDialog ()
			{
			Text = "ValiFrame";
			
			String hardwareinfo = VFFeatureManager.Instance.HardwareInfo;
			String hardwareinfoup = VFFeatureManager.Instance.HardwareInfoUP;

			HardwareInfoTextBox.Text = hardwareinfoup;

			// The MID and site code boxes are filled only when the two strings differ. The first
			// 19 characters are the MID and the rest is the site code, so a 25-character string
			// gives a 6-character site code. A string shorter than 19 characters makes Substring
			// throw.
			if (hardwareinfo != hardwareinfoup)
				{
				MidTextBox.Text = hardwareinfo.Substring(0,19);
				SitecodeTextBox.Text = hardwareinfo.Substring(19);
				}

			DemoModeGroupBox.Visible = VFFeatureManager.Instance.DemoMode;
			DaysLeftTextBox.Text = VFFeatureManager.Instance.DemoDaysLeft.ToString();

			// write license information in file
			String fileName = System.IO.Path.Combine( VFDirectories.GetDirectory("Root"), "LicenseInformation.txt");
			// The StreamWriter constructor creates or overwrites the file. It sits outside the
			// try, so its exceptions leave the dialog's constructor.
			StreamWriter sw = new StreamWriter(fileName);
			try
				{
				sw.WriteLine(VFFeatureManager.Instance.HardwareInfo + ", " + VFFeatureManager.Instance.HardwareInfoUP);
				}
			catch (Exception) {}
			finally
				{
				// Closing in finally releases the file even when the write fails; write errors are
				// swallowed.
				sw.Close();
				}
			}

		/// <summary>
		/// Close dialog
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
			{
			Close();
			}

		/// <summary>
		/// Writes license information to clip board
		/// </summary>
		private void ClipboardButton_Click(object sender, EventArgs e)
			{
			// Clipboard.SetText raises ExternalException when the clipboard cannot be opened. Only
			// that exception is handled here.
			try
				{
				Clipboard.SetText(VFFeatureManager.Instance.HardwareInfo + ", " + VFFeatureManager.Instance.HardwareInfoUP); 
				}
			catch (System.Runtime.InteropServices.ExternalException)
				{
				MessageBox.Show("Could not copy information to clipboard, please copy the information manually from the text box!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ClipboardFailedTextBox.Text = VFFeatureManager.Instance.HardwareInfo + ", " + VFFeatureManager.Instance.HardwareInfoUP;
				ClipboardFailedTextBox.Visible = true;
				}
			}



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if(disposing)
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ClipboardButton = new System.Windows.Forms.Button();
			this.DemoModeGroupBox = new System.Windows.Forms.GroupBox();
			this.ClipboardFailedTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.DaysLeftTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.HardwareInfoTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.MidTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SitecodeTextBox = new System.Windows.Forms.TextBox();
			this.OkButton = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.DemoModeGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.ClipboardButton);
			this.groupBox1.Controls.Add(this.DemoModeGroupBox);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.HardwareInfoTextBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.MidTextBox);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.SitecodeTextBox);
			this.groupBox1.Location = new System.Drawing.Point ( 12, 12 );
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size ( 320, 297 );
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "License Information";
			// 
			// ClipboardButton
			// 
			this.ClipboardButton.Location = new System.Drawing.Point(67, 130);
			this.ClipboardButton.Name = "ClipboardButton";
			this.ClipboardButton.Size = new System.Drawing.Size(187, 45);
			this.ClipboardButton.TabIndex = 7;
			this.ClipboardButton.Text = "Copy License Info To Clipboard";
			this.ClipboardButton.UseVisualStyleBackColor = true;
			this.ClipboardButton.Click += new System.EventHandler(this.ClipboardButton_Click);
			// 
			// DemoModeGroupBox
			// 
			this.DemoModeGroupBox.Controls.Add(this.ClipboardFailedTextBox);
			this.DemoModeGroupBox.Controls.Add(this.label4);
			this.DemoModeGroupBox.Controls.Add(this.DaysLeftTextBox);
			this.DemoModeGroupBox.Location = new System.Drawing.Point(9, 181);
			this.DemoModeGroupBox.Name = "DemoModeGroupBox";
			this.DemoModeGroupBox.Size = new System.Drawing.Size(297, 100);
			this.DemoModeGroupBox.TabIndex = 6;
			this.DemoModeGroupBox.TabStop = false;
			this.DemoModeGroupBox.Text = "Demo Mode";
			this.DemoModeGroupBox.Visible = false;
			// 
			// ClipboardFailedTextBox
			// 
			this.ClipboardFailedTextBox.Location = new System.Drawing.Point(0, 0);
			this.ClipboardFailedTextBox.Name = "ClipboardFailedTextBox";
			this.ClipboardFailedTextBox.Size = new System.Drawing.Size(297, 20);
			this.ClipboardFailedTextBox.TabIndex = 3;
			this.ClipboardFailedTextBox.Visible = false;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(124, 44);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 13);
			this.label4.TabIndex = 8;
			this.label4.Text = "Days left";
			// 
			// DaysLeftTextBox
			// 
			this.DaysLeftTextBox.Location = new System.Drawing.Point(92, 61);
			this.DaysLeftTextBox.Name = "DaysLeftTextBox";
			this.DaysLeftTextBox.ReadOnly = true;
			this.DaysLeftTextBox.Size = new System.Drawing.Size(113, 20);
			this.DaysLeftTextBox.TabIndex = 7;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(102, 75);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(108, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Hardware Information";
			// 
			// HardwareInfoTextBox
			// 
			this.HardwareInfoTextBox.BackColor = System.Drawing.Color.Red;
			this.HardwareInfoTextBox.ForeColor = System.Drawing.Color.White;
			this.HardwareInfoTextBox.Location = new System.Drawing.Point(105, 92);
			this.HardwareInfoTextBox.Name = "HardwareInfoTextBox";
			this.HardwareInfoTextBox.ReadOnly = true;
			this.HardwareInfoTextBox.Size = new System.Drawing.Size(113, 20);
			this.HardwareInfoTextBox.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(142, 27);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(27, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "MID";
			// 
			// MidTextBox
			// 
			this.MidTextBox.BackColor = System.Drawing.Color.Red;
			this.MidTextBox.ForeColor = System.Drawing.Color.White;
			this.MidTextBox.Location = new System.Drawing.Point(145, 44);
			this.MidTextBox.Name = "MidTextBox";
			this.MidTextBox.ReadOnly = true;
			this.MidTextBox.Size = new System.Drawing.Size(169, 20);
			this.MidTextBox.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 27);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Site code";
			// 
			// SitecodeTextBox
			// 
			this.SitecodeTextBox.BackColor = System.Drawing.Color.Red;
			this.SitecodeTextBox.ForeColor = System.Drawing.Color.White;
			this.SitecodeTextBox.Location = new System.Drawing.Point(9, 44);
			this.SitecodeTextBox.Name = "SitecodeTextBox";
			this.SitecodeTextBox.ReadOnly = true;
			this.SitecodeTextBox.Size = new System.Drawing.Size(113, 20);
			this.SitecodeTextBox.TabIndex = 0;
			// 
			// OkButton
			// 
			this.OkButton.Location = new System.Drawing.Point(129, 398);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(87, 30);
			this.OkButton.TabIndex = 1;
			this.OkButton.Text = "OK";
			this.OkButton.UseVisualStyleBackColor = true;
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(12, 322);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(320, 73);
			this.label5.TabIndex = 2;
			this.label5.Text = "Copy the license information to the clipboard and send it to licensing@vendor.exa" +
    "mple together with your certificate and order number to get your license file.";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// VFLicensingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(344, 440);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.Name = "VFLicensingDialog";
			this.Text = "VFLicensingDialog";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.DemoModeGroupBox.ResumeLayout(false);
			this.DemoModeGroupBox.PerformLayout();
			this.ResumeLayout(false);

			}
		#endregion
		}
	}
