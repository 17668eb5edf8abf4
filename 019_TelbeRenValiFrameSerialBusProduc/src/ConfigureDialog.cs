/*
 * Shows the C-PHY product's properties in a grid and opens separate dialogs for its default
 * timing, default levels and sequence files. Each button handler fills its dialog from the
 * product's current values and writes back only when that dialog returns OK. Timing and level
 * edits are assigned and then passed to the product's store calls, while sequence edits only set
 * property values. The grid is bound to the same product object the constructor receives.
 */
using System;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
	/// <summary>
	/// Configuration dialog of the C-PHY product: the product properties, and the default
	/// timings, default levels and sequence files through their own dialogs. OK keeps the
	/// edits, Cancel makes SerialBusProduct.Configure stop.
	/// </summary>
	public class ConfigureDialog : System.Windows.Forms.Form
	{
		private CPhyProduct m_Product;
		private VFPropertyGrid propertyGrid;
		private System.Windows.Forms.Button defaultTimingButton;
		private System.Windows.Forms.Button defaultLevelsButton;
		private System.Windows.Forms.Button selectSequenceButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public ConfigureDialog(CPhyProduct product)
		{
			// Must run before SetProperties, because it creates the property grid that the call
			// uses.
			InitializeComponent();
			m_Product = product;
			propertyGrid.SetProperties(product);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.propertyGrid = new VFPropertyGrid();
			this.defaultTimingButton = new System.Windows.Forms.Button();
			this.defaultLevelsButton = new System.Windows.Forms.Button();
			this.selectSequenceButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Location = new System.Drawing.Point(8, 8);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(376, 360);
			// 
			// defaultTimingButton
			// 
			this.defaultTimingButton.Location = new System.Drawing.Point(392, 8);
			this.defaultTimingButton.Name = "defaultTimingButton";
			this.defaultTimingButton.Size = new System.Drawing.Size(112, 24);
			this.defaultTimingButton.Text = "Default &Timings...";
			this.defaultTimingButton.Click += new System.EventHandler(this.defaultTimingButton_Click);
			// 
			// defaultLevelsButton
			// 
			this.defaultLevelsButton.Location = new System.Drawing.Point(392, 40);
			this.defaultLevelsButton.Name = "defaultLevelsButton";
			this.defaultLevelsButton.Size = new System.Drawing.Size(112, 24);
			this.defaultLevelsButton.Text = "Default &Levels...";
			this.defaultLevelsButton.Click += new System.EventHandler(this.defaultLevelsButton_Click);
			// 
			// selectSequenceButton
			// 
			this.selectSequenceButton.Location = new System.Drawing.Point(392, 72);
			this.selectSequenceButton.Name = "selectSequenceButton";
			this.selectSequenceButton.Size = new System.Drawing.Size(112, 24);
			this.selectSequenceButton.Text = "&Sequences...";
			this.selectSequenceButton.Click += new System.EventHandler(this.selectSequenceButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(392, 312);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(112, 24);
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(392, 344);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(112, 24);
			this.cancelButton.Text = "Cancel";
			// 
			// ConfigureDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(512, 376);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.defaultTimingButton);
			this.Controls.Add(this.defaultLevelsButton);
			this.Controls.Add(this.selectSequenceButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ConfigureDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "C-PHY Configuration";
			this.ResumeLayout(false);
		}
		#endregion

		private void defaultTimingButton_Click(object sender, EventArgs e)
		{
			CPhyTimingDialog dialog = new CPhyTimingDialog();
			dialog.MipiTiming = m_Product.DefaultTiming;

			// Passing this form as owner keeps the timing dialog modal to it; any other result
			// leaves the product's timing unchanged.
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// The edited timing is tied to the first HS frequency and the LP frequency.
				CPhyTimings timings = dialog.MipiTiming;
				timings.HsFrequency = m_Product.HsFrequencies.Value[0];
				timings.LpFrequency = m_Product.LpFrequency.Value;
				// The frequencies are set before assignment and storing, so the stored timing
				// carries them.
				m_Product.DefaultTiming = timings;
				m_Product.StoreDefaultTiming();
			}
		}

		private void defaultLevelsButton_Click(object sender, EventArgs e)
		{
			CPhyLevelDialog dialog = new CPhyLevelDialog();
			dialog.CPhyLevels = m_Product.DefaultLevels;

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// Stored right after assignment, as with the timing handler.
				m_Product.DefaultLevels = dialog.CPhyLevels;
				m_Product.StoreDefaultLevels();
			}
		}

		/// <summary>
		/// Cancel leaves everything as it was; OK writes the file names and re-init flags to the
		/// product at once.
		/// </summary>
		private void selectSequenceButton_Click(object sender, EventArgs e)
		{
			SequenceSelectionDialog dialog = new SequenceSelectionDialog();
			dialog.SetFileNames(m_Product.HsSequenceFile.Value, m_Product.LpSequenceFile.Value,
				m_Product.HsSequenceProgSeqFile.Value, m_Product.UlpSequenceFile.Value, m_Product.BehavioralSequenceFile.Value);
			dialog.ReInitSequenceBeforeReset = m_Product.ReInitSequenceBeforeReset.Value;
			dialog.ReInitSequenceAfterReset = m_Product.ReInitSequenceAfterReset.Value;

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				string hsFile, lpFile, progSeqFile, ulpFile, behavioralFile;
				// The out parameters come back in the same order SetFileNames received them.
				dialog.GetFileNames(out hsFile, out lpFile, out progSeqFile, out ulpFile, out behavioralFile);
				m_Product.HsSequenceFile.Value = hsFile;
				m_Product.LpSequenceFile.Value = lpFile;
				m_Product.HsSequenceProgSeqFile.Value = progSeqFile;
				m_Product.UlpSequenceFile.Value = ulpFile;
				m_Product.BehavioralSequenceFile.Value = behavioralFile;
				m_Product.ReInitSequenceBeforeReset.Value = dialog.ReInitSequenceBeforeReset;
				m_Product.ReInitSequenceAfterReset.Value = dialog.ReInitSequenceAfterReset;
			}
		}
	}
}
