/*
 * Modal dialog where the user enters two pauses, one before the first start and one before further
 * starts, as hh:mm with one spin box per digit. Callers set PauseFirstStart and PauseFurtherStarts
 * to fill the digits, then read them back after OK, which closes the dialog with DialogResult.OK.
 * The getters recombine the digits into a TimeSpan, and the setters split a TimeSpan into digits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	public class VFStartDelayEditDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_buttonOk;
		private System.Windows.Forms.NumericUpDown m_numericFirstStartHour;
		private System.Windows.Forms.NumericUpDown m_numericFirstStart10Minute;
		private System.Windows.Forms.Label m_labelSemicolonFirstStart;
		private System.Windows.Forms.NumericUpDown m_numericFirstStartMinute;
		private System.Windows.Forms.Label m_labelPauseBeforeFirstStart;
		private System.Windows.Forms.Label m_labelPauseBeforeFurtherStarts;
		private System.Windows.Forms.NumericUpDown m_numericFurtherStartsHour;
		private System.Windows.Forms.NumericUpDown m_numericFirstStart10Hour;
		private System.Windows.Forms.NumericUpDown m_numericFurtherStarts10Hour;
		private System.Windows.Forms.Label m_labelSemicolonFurtherStarts;
		private System.Windows.Forms.NumericUpDown m_numericFurtherStarts10Minute;
		private System.Windows.Forms.NumericUpDown m_numericFurtherStartsMinute;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public VFStartDelayEditDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public TimeSpan PauseFirstStart
		{
			get 
			{ 
				// The spin box limits allow 0–99 hours and 0–59 minutes; seconds are always zero,
				// so any seconds in a value set earlier are dropped.
				TimeSpan result = new TimeSpan(
					10 * (int)m_numericFirstStart10Hour.Value + (int)m_numericFirstStartHour.Value,
					10 * (int)m_numericFirstStart10Minute.Value + (int)m_numericFirstStartMinute.Value,
					0);
				return result;
			}
			set
			{
				// Splits into digits; for example, 2h35m gives TotalHours 2.583, so tens 0 and
				// ones 2, and Minutes 35 gives 3 and 5. The 1E-10 keeps a total lying just below a
				// whole number from truncating one too low.
				m_numericFirstStart10Hour.Value = (int)(value.TotalHours / 10 + 1E-10);
				m_numericFirstStartHour.Value = (int)(value.TotalHours + 1E-10) % 10;
				m_numericFirstStart10Minute.Value = (int)(value.Minutes / 10 + 1E-10); 
				m_numericFirstStartMinute.Value = value.Minutes % 10;;

			}
		}

		public TimeSpan PauseFurtherStarts
		{
			get 
			{ 
				// Same digit scheme as PauseFirstStart, applied to the pause before further
				// starts.
				TimeSpan result = new TimeSpan(
					10 * (int)m_numericFurtherStarts10Hour.Value + (int)m_numericFurtherStartsHour.Value,
					10 * (int)m_numericFurtherStarts10Minute.Value + (int)m_numericFurtherStartsMinute.Value,
					0);
				return result;
			}
			set
			{
				m_numericFurtherStarts10Hour.Value = (int)(value.TotalHours / 10 + 1E-10);
				m_numericFurtherStartsHour.Value = (int)(value.TotalHours + 1E-10) % 10;
				m_numericFurtherStarts10Minute.Value = (int)(value.Minutes / 10 + 1E-10); 
				m_numericFurtherStartsMinute.Value = value.Minutes % 10;;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on explicit disposal, not on the finalizer
			// path.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFStartDelayEditDialog));
			this.m_buttonOk = new System.Windows.Forms.Button();
			this.m_numericFirstStartHour = new System.Windows.Forms.NumericUpDown();
			this.m_numericFirstStart10Minute = new System.Windows.Forms.NumericUpDown();
			this.m_labelSemicolonFirstStart = new System.Windows.Forms.Label();
			this.m_numericFirstStartMinute = new System.Windows.Forms.NumericUpDown();
			this.m_labelPauseBeforeFirstStart = new System.Windows.Forms.Label();
			this.m_labelPauseBeforeFurtherStarts = new System.Windows.Forms.Label();
			this.m_numericFurtherStartsHour = new System.Windows.Forms.NumericUpDown();
			this.m_numericFirstStart10Hour = new System.Windows.Forms.NumericUpDown();
			this.m_numericFurtherStarts10Hour = new System.Windows.Forms.NumericUpDown();
			this.m_labelSemicolonFurtherStarts = new System.Windows.Forms.Label();
			this.m_numericFurtherStarts10Minute = new System.Windows.Forms.NumericUpDown();
			this.m_numericFurtherStartsMinute = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStartHour)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStart10Minute)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStartMinute)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStartsHour)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStart10Hour)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStarts10Hour)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStarts10Minute)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStartsMinute)).BeginInit();
			this.SuspendLayout();
			// 
			// m_buttonOk
			// 
			this.m_buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_buttonOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_buttonOk.Location = new System.Drawing.Point(24, 216);
			this.m_buttonOk.Name = "m_buttonOk";
			this.m_buttonOk.Size = new System.Drawing.Size(224, 40);
			this.m_buttonOk.TabIndex = 0;
			this.m_buttonOk.Text = "OK";
			// 
			// m_numericFirstStartHour
			// 
			this.m_numericFirstStartHour.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFirstStartHour.Location = new System.Drawing.Point(72, 32);
			this.m_numericFirstStartHour.Maximum = new System.Decimal(new int[] {
																					9,
																					0,
																					0,
																					0});
			this.m_numericFirstStartHour.Name = "m_numericFirstStartHour";
			this.m_numericFirstStartHour.Size = new System.Drawing.Size(48, 62);
			this.m_numericFirstStartHour.TabIndex = 1;
			// 
			// m_numericFirstStart10Minute
			// 
			this.m_numericFirstStart10Minute.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFirstStart10Minute.Location = new System.Drawing.Point(152, 32);
			this.m_numericFirstStart10Minute.Maximum = new System.Decimal(new int[] {
																						5,
																						0,
																						0,
																						0});
			this.m_numericFirstStart10Minute.Name = "m_numericFirstStart10Minute";
			this.m_numericFirstStart10Minute.Size = new System.Drawing.Size(48, 62);
			this.m_numericFirstStart10Minute.TabIndex = 2;
			// 
			// m_labelSemicolonFirstStart
			// 
			this.m_labelSemicolonFirstStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelSemicolonFirstStart.Location = new System.Drawing.Point(120, 32);
			this.m_labelSemicolonFirstStart.Name = "m_labelSemicolonFirstStart";
			this.m_labelSemicolonFirstStart.Size = new System.Drawing.Size(32, 64);
			this.m_labelSemicolonFirstStart.TabIndex = 3;
			this.m_labelSemicolonFirstStart.Text = ":";
			// 
			// m_numericFirstStartMinute
			// 
			this.m_numericFirstStartMinute.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFirstStartMinute.Location = new System.Drawing.Point(200, 32);
			this.m_numericFirstStartMinute.Maximum = new System.Decimal(new int[] {
																					  9,
																					  0,
																					  0,
																					  0});
			this.m_numericFirstStartMinute.Name = "m_numericFirstStartMinute";
			this.m_numericFirstStartMinute.Size = new System.Drawing.Size(48, 62);
			this.m_numericFirstStartMinute.TabIndex = 4;
			// 
			// m_labelPauseBeforeFirstStart
			// 
			this.m_labelPauseBeforeFirstStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelPauseBeforeFirstStart.Location = new System.Drawing.Point(24, 8);
			this.m_labelPauseBeforeFirstStart.Name = "m_labelPauseBeforeFirstStart";
			this.m_labelPauseBeforeFirstStart.Size = new System.Drawing.Size(224, 23);
			this.m_labelPauseBeforeFirstStart.TabIndex = 5;
			this.m_labelPauseBeforeFirstStart.Text = "Pause before first start (hh:mm)";
			// 
			// m_labelPauseBeforeFurtherStarts
			// 
			this.m_labelPauseBeforeFurtherStarts.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelPauseBeforeFurtherStarts.Location = new System.Drawing.Point(8, 112);
			this.m_labelPauseBeforeFurtherStarts.Name = "m_labelPauseBeforeFurtherStarts";
			this.m_labelPauseBeforeFurtherStarts.Size = new System.Drawing.Size(264, 23);
			this.m_labelPauseBeforeFurtherStarts.TabIndex = 6;
			this.m_labelPauseBeforeFurtherStarts.Text = "Pause before further starts (hh:mm)";
			// 
			// m_numericFurtherStartsHour
			// 
			this.m_numericFurtherStartsHour.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFurtherStartsHour.Location = new System.Drawing.Point(72, 136);
			this.m_numericFurtherStartsHour.Maximum = new System.Decimal(new int[] {
																					   9,
																					   0,
																					   0,
																					   0});
			this.m_numericFurtherStartsHour.Name = "m_numericFurtherStartsHour";
			this.m_numericFurtherStartsHour.Size = new System.Drawing.Size(48, 62);
			this.m_numericFurtherStartsHour.TabIndex = 7;
			// 
			// m_numericFirstStart10Hour
			// 
			this.m_numericFirstStart10Hour.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFirstStart10Hour.Location = new System.Drawing.Point(24, 32);
			this.m_numericFirstStart10Hour.Maximum = new System.Decimal(new int[] {
																					   9,
																					   0,
																					   0,
																					   0});
			this.m_numericFirstStart10Hour.Name = "m_numericFirstStart10Hour";
			this.m_numericFirstStart10Hour.Size = new System.Drawing.Size(48, 62);
			this.m_numericFirstStart10Hour.TabIndex = 8;
			// 
			// m_numericFurtherStarts10Hour
			// 
			this.m_numericFurtherStarts10Hour.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFurtherStarts10Hour.Location = new System.Drawing.Point(24, 136);
			this.m_numericFurtherStarts10Hour.Maximum = new System.Decimal(new int[] {
																					   9,
																					   0,
																					   0,
																					   0});
			this.m_numericFurtherStarts10Hour.Name = "m_numericFurtherStarts10Hour";
			this.m_numericFurtherStarts10Hour.Size = new System.Drawing.Size(48, 62);
			this.m_numericFurtherStarts10Hour.TabIndex = 9;
			// 
			// m_labelSemicolonFurtherStarts
			// 
			this.m_labelSemicolonFurtherStarts.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelSemicolonFurtherStarts.Location = new System.Drawing.Point(120, 136);
			this.m_labelSemicolonFurtherStarts.Name = "m_labelSemicolonFurtherStarts";
			this.m_labelSemicolonFurtherStarts.Size = new System.Drawing.Size(32, 64);
			this.m_labelSemicolonFurtherStarts.TabIndex = 10;
			this.m_labelSemicolonFurtherStarts.Text = ":";
			// 
			// m_numericFurtherStarts10Minute
			// 
			this.m_numericFurtherStarts10Minute.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFurtherStarts10Minute.Location = new System.Drawing.Point(152, 136);
			this.m_numericFurtherStarts10Minute.Maximum = new System.Decimal(new int[] {
																						   5,
																						   0,
																						   0,
																						   0});
			this.m_numericFurtherStarts10Minute.Name = "m_numericFurtherStarts10Minute";
			this.m_numericFurtherStarts10Minute.Size = new System.Drawing.Size(48, 62);
			this.m_numericFurtherStarts10Minute.TabIndex = 11;
			// 
			// m_numericFurtherStartsMinute
			// 
			this.m_numericFurtherStartsMinute.Font = new System.Drawing.Font("Microsoft Sans Serif", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numericFurtherStartsMinute.Location = new System.Drawing.Point(200, 136);
			this.m_numericFurtherStartsMinute.Maximum = new System.Decimal(new int[] {
																						 9,
																						 0,
																						 0,
																						 0});
			this.m_numericFurtherStartsMinute.Name = "m_numericFurtherStartsMinute";
			this.m_numericFurtherStartsMinute.Size = new System.Drawing.Size(48, 62);
			this.m_numericFurtherStartsMinute.TabIndex = 12;
			// 
			// VFStartDelayEditDialog
			// 
			this.ClientSize = new System.Drawing.Size(274, 263);
			this.Controls.Add(this.m_numericFurtherStartsMinute);
			this.Controls.Add(this.m_numericFurtherStarts10Minute);
			this.Controls.Add(this.m_labelSemicolonFurtherStarts);
			this.Controls.Add(this.m_numericFurtherStarts10Hour);
			this.Controls.Add(this.m_numericFirstStart10Hour);
			this.Controls.Add(this.m_numericFurtherStartsHour);
			this.Controls.Add(this.m_labelPauseBeforeFurtherStarts);
			this.Controls.Add(this.m_labelPauseBeforeFirstStart);
			this.Controls.Add(this.m_numericFirstStartMinute);
			this.Controls.Add(this.m_labelSemicolonFirstStart);
			this.Controls.Add(this.m_numericFirstStart10Minute);
			this.Controls.Add(this.m_numericFirstStartHour);
			this.Controls.Add(this.m_buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VFStartDelayEditDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Start Delay";
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStartHour)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStart10Minute)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStartMinute)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStartsHour)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFirstStart10Hour)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStarts10Hour)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStarts10Minute)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_numericFurtherStartsMinute)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
