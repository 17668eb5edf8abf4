/*
 * Lets the user shift the clock-to-data alignment of a MIPI pattern generator with a slider
 * measured in unit intervals (UI). The generator constructor reads the current delay and
 * alignment, stores both, and shows the alignment wrapped into [-1, 1] UI. Each slider move writes
 * the new value into the read-only text box, and SetSkew parses that text and sends it to the
 * generator at once, so the text box carries the value between the two. OK keeps what was last
 * applied, while Cancel sends the saved alignment back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	/// <summary>
	/// Dialog for the manual clock-data alignment.
	/// </summary>
	public class AlignmentDialog : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;
    private TrackBar clockDataAlignmentTrackBar;
    private TextBox clockDataAlignmentTextBox;
    private Label label2;
    private Button okButton;
    private TextBox instructionsTextBox;
    private MipiPatternGenerator m_MipiPatternGenerator;
    /// <summary>
    /// Delay read when the dialog opened, passed back unchanged with every AdjustAlignment call so
    /// only the alignment moves.
    /// </summary>
    private double m_HsDelay;
    /// <summary>
    /// Alignment as the generator reported it, unscaled and unwrapped, so Cancel can restore it
    /// exactly.
    /// </summary>
    private double m_OriginalAlignment;
    private Button cancelButton;

		/// <summary>
		/// Leaves m_MipiPatternGenerator unset, and DisplayControls is not run.
		/// </summary>
		public AlignmentDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

    public AlignmentDialog(MipiPatternGenerator generator)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      m_MipiPatternGenerator = generator;

      DisplayControls();

      instructionsTextBox.Text =
        "This test requires a dedicated alignment of the clock " +
        "and data signals. The first rising clock edge must be " +
        "placed in the middle of the first data bit. The manual " +
        "alignment requires a DSO. Zoom in the sync word pattern " +
        "(00011101) and align the clock edge with the 01 pattern at " +
        "the end of the sync word by connecting the ParBERT Clk- and " +
        "D0- output signals directly to the scope. Alternatively, " +
        "move the clk edge to the left and right fail points of the DUT and " +
        "select the middle of the passing window.";
    }

    private void DisplayControls()
    {
      //Suppress the scroll event with temporarily removing the event handler.
      //This action allows the user to make adjustments without events firing.
      clockDataAlignmentTrackBar.Scroll -= new EventHandler(this.clockDataAlignmentTrackBar_Scroll);
      double delay;
      double clockDataAlignment;
      m_MipiPatternGenerator.GetAlignment(out delay, out clockDataAlignment);
      m_HsDelay = delay;
      m_OriginalAlignment = clockDataAlignment;
      // Multiplying time by HsFrequency gives UI, since one UI lasts 1 / HsFrequency.
      double fractionalAlignment = clockDataAlignment * m_MipiPatternGenerator.MipiTiming.HsFrequency;
      clockDataAlignmentTrackBar.SetRange( -100, 100 );

      //Compute an offset that converts the Alignment into the [-1, 1] range
      fractionalAlignment = 2.0 * (fractionalAlignment / ((double)2.0) - Math.Round(fractionalAlignment / (double)2.0));
      // One slider step is 0.01 UI. The int cast truncates toward zero, so -0.505 becomes -50.
      clockDataAlignmentTrackBar.Value = (int)(fractionalAlignment * 100.0);
      clockDataAlignmentTextBox.Text = (fractionalAlignment).ToString("0.00") + " UI";

      //Resume the event handler
      clockDataAlignmentTrackBar.Scroll += new EventHandler(this.clockDataAlignmentTrackBar_Scroll);
    }

    private void clockDataAlignmentTrackBar_Scroll(object sender, EventArgs e)
    {
      // A slider value of -50 becomes -0.50 UI.
      double alignmentValue = (double)(clockDataAlignmentTrackBar.Value) / 100.0;
      clockDataAlignmentTextBox.Text = alignmentValue.ToString("0.00") + " UI";
      SetSkew();
   }


    private void SetSkew()
    {
      try
      {
        double alignment;
        // The text is made with the same culture's ToString, so the number parses back. If parsing
        // fails, nothing is sent and no error is shown.
        if (double.TryParse(clockDataAlignmentTextBox.Text.Replace(" UI", ""), out alignment))
        {
          // Dividing by HsFrequency turns UI back into time. For example, -0.5 UI becomes -0.5 /
          // HsFrequency.
          this.m_MipiPatternGenerator.AdjustAlignment(this.m_HsDelay,
                                                      alignment / this.m_MipiPatternGenerator.MipiTiming.HsFrequency);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show((IWin32Window) this, ex.Message, "Alignment Set Error");
      }
    }

    private void okButton_Click(object sender, EventArgs e)
    {
      // No value is sent here, because each scroll has already applied its alignment.
      this.DialogResult = DialogResult.OK;
      Close();
    }

    private void clockDataAlignmentTrackBar_MouseUp(object sender, MouseEventArgs e)
    {
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
      // Puts back the alignment read when the dialog opened, then closes.
      if (m_MipiPatternGenerator != null)
      {
        try
        {
          m_MipiPatternGenerator.AdjustAlignment(m_HsDelay, m_OriginalAlignment);
        }
        catch (Exception ex)
        {
          MessageBox.Show((IWin32Window) this, ex.Message, "Alignment Set Error");
        }
      }
      this.DialogResult = DialogResult.Cancel;
      Close();
    }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
      this.clockDataAlignmentTrackBar = new System.Windows.Forms.TrackBar();
      this.clockDataAlignmentTextBox = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.okButton = new System.Windows.Forms.Button();
      this.instructionsTextBox = new System.Windows.Forms.TextBox();
      this.cancelButton = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.clockDataAlignmentTrackBar)).BeginInit();
      this.SuspendLayout();
      // 
      // clockDataAlignmentTrackBar
      // 
      this.clockDataAlignmentTrackBar.Location = new System.Drawing.Point(12, 135);
      this.clockDataAlignmentTrackBar.Maximum = 100;
      this.clockDataAlignmentTrackBar.Minimum = -100;
      this.clockDataAlignmentTrackBar.Name = "clockDataAlignmentTrackBar";
      this.clockDataAlignmentTrackBar.Size = new System.Drawing.Size(396, 45);
      this.clockDataAlignmentTrackBar.TabIndex = 5;
      this.clockDataAlignmentTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.clockDataAlignmentTrackBar.Scroll += new System.EventHandler(this.clockDataAlignmentTrackBar_Scroll);
      this.clockDataAlignmentTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.clockDataAlignmentTrackBar_MouseUp);
      // 
      // clockDataAlignmentTextBox
      // 
      this.clockDataAlignmentTextBox.Location = new System.Drawing.Point(157, 116);
      this.clockDataAlignmentTextBox.Name = "clockDataAlignmentTextBox";
      this.clockDataAlignmentTextBox.ReadOnly = true;
      this.clockDataAlignmentTextBox.Size = new System.Drawing.Size(111, 20);
      this.clockDataAlignmentTextBox.TabIndex = 4;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(12, 119);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(109, 13);
      this.label2.TabIndex = 3;
      this.label2.Text = "Clock-Data Alignment";
      // 
      // okButton
      // 
      this.okButton.Location = new System.Drawing.Point(159, 186);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(109, 27);
      this.okButton.TabIndex = 6;
      this.okButton.Text = "Ok";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // instructionsTextBox
      // 
      this.instructionsTextBox.Location = new System.Drawing.Point(15, 6);
      this.instructionsTextBox.Multiline = true;
      this.instructionsTextBox.Name = "instructionsTextBox";
      this.instructionsTextBox.ReadOnly = true;
      this.instructionsTextBox.Size = new System.Drawing.Size(384, 104);
      this.instructionsTextBox.TabIndex = 7;
      // 
      // cancelButton
      // 
      this.cancelButton.Location = new System.Drawing.Point(298, 186);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(109, 27);
      this.cancelButton.TabIndex = 8;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // AlignmentDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(413, 225);
      this.ControlBox = false;
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.instructionsTextBox);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.clockDataAlignmentTrackBar);
      this.Controls.Add(this.clockDataAlignmentTextBox);
      this.Controls.Add(this.label2);
      this.Name = "AlignmentDialog";
      this.Text = "Manual Clock-Data Alignment";
      ((System.ComponentModel.ISupportInitialize)(this.clockDataAlignmentTrackBar)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
