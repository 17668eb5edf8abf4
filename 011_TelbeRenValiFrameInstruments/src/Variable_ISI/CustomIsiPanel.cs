/*
 * Provides a WinForms control for editing an ISI channel: a one-point/two-point mode choice and
 * two loss text boxes. The mode fixes the first frequency, and Init sets the second. Every mode
 * change or loss edit rebuilds a channel through CreateChannel inside UpdateStatusMessage, then
 * shows the valid text or the error in the status box and raises ContentChanged. CheckStatus reads
 * that status text back. Until Init runs, the second frequency is 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Instruments.Variable_ISI
{
    public class CustomIsiPanel : UserControl
    {
        private const double Freq0 = 0.0;
        /// <summary>
        /// This is the first frequency in two-point mode, 1 GHz in Hz; one-point mode uses the
        /// implied 0 Hz point instead.
        /// </summary>
        private const double Freq1 = 1e9;

        private const string OnePointFreq1LabelText = "Loss at 0.0 GHz";
        private const string TwoPointFreq1LabelText = "Loss at 1.0 GHz";
        private const string ValidCombinationText = "The combination is valid.";
        private const string InvalidUserInputText = "Invalid user input.";

        private double m_SecondFrequency;
        Color GoodInputColor = Color.Green;
        Color BadInputColor = Color.Crimson;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private Label label1;
        private TextBox ILoss2TextBox;
        private TextBox ILoss1TextBox;
        private TextBox StatusTextBox;
        private Label label4;
        private Label label3;
        private Label Freq2Label;
        private Label Freq1Label;
        private RadioButton TwoPointModeRadioButton;
        private RadioButton OnePointModeRadioButton;

        public event EventHandler ContentChanged;

        public CustomIsiPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The frequency is stored before the radio button is checked, because that change triggers
        /// a validity check that builds a channel from it. Checking One-Point raises CheckedChanged
        /// only if it was not already checked.
        /// </summary>
        public void Init(double secondFrequency)
        {
            m_SecondFrequency = secondFrequency;

            OnePointModeRadioButton.Checked = true;
        }

        /// <summary>
        /// Setting the radio button can fire the mode handler, which in one-point mode sets the
        /// first loss to 0. The loss boxes are filled afterwards, and each assignment triggers a
        /// recheck. Only losses are taken over; frequencies come from Freq1 and Init.
        /// </summary>
        public void Populate(M8000IsiChannel channel)
        {
            M8000IsiPoint isiPoint2;
            switch (channel.Mode)
            {
                case M8000IsiModeE.PONE:

                    OnePointModeRadioButton.Checked = true;
                    isiPoint2 = channel.GetIsiPoints()[0];
                    break;

                case M8000IsiModeE.PTWO:

                    TwoPointModeRadioButton.Checked = true;
                    ILoss1TextBox.Text = channel.GetIsiPoints()[0].InsertionLoss.ToString();
                    isiPoint2 = channel.GetIsiPoints()[1];
                    break;

                default:
                    throw new NotSupportedException();
            }

            ILoss2TextBox.Text = isiPoint2.InsertionLoss.ToString();
        }

        public bool CheckStatus()
        {
            // This returns true only while the status box holds exactly the success text written
            // by UpdateStatusMessage.
            return StatusTextBox.Text == ValidCombinationText;
        }

        /// <summary>
        /// Losses are parsed with the current culture, matching the ToString calls in Populate.
        /// Empty or non-numeric text throws FormatException, and rule violations throw
        /// ArgumentException from the channel constructors. Points are built directly, so the
        /// factory's range limits are not applied.
        /// </summary>
        public M8000IsiChannel CreateChannel()
        {
            M8000IsiChannel result;
            var point2 = new M8000IsiPoint(m_SecondFrequency, double.Parse(ILoss2TextBox.Text));
            switch (SelectedMode())
            {
                case M8000IsiModeE.PONE:
                    result = new OnePointM8000IsiChannel(point2);
                    break;

                case M8000IsiModeE.PTWO:
                    var point1 = new M8000IsiPoint(Freq1, double.Parse(ILoss1TextBox.Text));
                    result = new TwoPointM8000IsiChannel(point1, point2);
                    break;

                default:
                    throw new NotSupportedException();
            }

            return result;
        }

        /// <summary>
        /// Only this radio button has a handler, but both share a group, so selecting Two-Point
        /// unchecks One-Point and still lands here. In one-point mode CreateChannel ignores the
        /// first loss box, and writing 0 into it fires its own recheck.
        /// </summary>
        private void OnePointModeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            var freq1Text = "";
            if (OnePointModeRadioButton.Checked)
            {
                freq1Text = OnePointFreq1LabelText;
                ILoss1TextBox.Enabled = false;
                ILoss1TextBox.Text = "0";
            }
            else
            {
                freq1Text = TwoPointFreq1LabelText;
                ILoss1TextBox.Enabled = true;
            }

            Freq1Label.Text = freq1Text;

            // Until the user has entered all relevant frequencies and losses we re-check for validity.
            UpdateStatusMessage();
            NotifyStatusMessageChanged(sender, e);
        }

        private void ILossTextBox_TextChanged(object sender, EventArgs e)
        {
            // Until the user has entered all relevant frequencies and losses we re-check for validity.
            UpdateStatusMessage();
            NotifyStatusMessageChanged(sender, e);
        }

        /// <summary>
        /// Only FormatException and ArgumentException become status text; any other exception
        /// leaves this method.
        /// </summary>
        private void UpdateStatusMessage()
        {
            var message = "";
            Color messageColor;
            try
            {
                CreateChannel();

                message = ValidCombinationText;
                messageColor = GoodInputColor;
            }
            catch (FormatException)
            {
                message = InvalidUserInputText;
                messageColor = BadInputColor;
            }
            catch (ArgumentException exception)
            {
                message = exception.Message;
                messageColor = BadInputColor;
            }

            StatusTextBox.Text = message;
            SetStatusMessageColor(messageColor);
        }

        M8000IsiModeE SelectedMode()
        {
            M8000IsiModeE result;

            if (OnePointModeRadioButton.Checked)
            {
                result = M8000IsiModeE.PONE;
            }
            else
            {
                result = M8000IsiModeE.PTWO;
            }

            return result;
        }

        private void SetStatusMessageColor(Color color)
        {
            var currentForeColor = StatusTextBox.BackColor;
            StatusTextBox.BackColor = currentForeColor; // Workaround to make the text box repaint itself.
            StatusTextBox.ForeColor = color;
        }

        /// <summary>
        /// The event is raised with this control as sender, whichever inner control changed; the
        /// null check skips it when nobody has subscribed.
        /// </summary>
        private void NotifyStatusMessageChanged(object sender, EventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.ILoss2TextBox = new TextBox();
            this.ILoss1TextBox = new TextBox();
            this.StatusTextBox = new TextBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.Freq2Label = new Label();
            this.Freq1Label = new Label();
            this.TwoPointModeRadioButton = new RadioButton();
            this.OnePointModeRadioButton = new RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.ILoss2TextBox);
            this.groupBox1.Controls.Add(this.ILoss1TextBox);
            this.groupBox1.Controls.Add(this.StatusTextBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.Freq2Label);
            this.groupBox1.Controls.Add(this.Freq1Label);
            this.groupBox1.Controls.Add(this.TwoPointModeRadioButton);
            this.groupBox1.Controls.Add(this.OnePointModeRadioButton);
            this.groupBox1.ForeColor = Color.Blue;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(380, 106);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ISI";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = SystemColors.ControlText;
            this.label1.Location = new Point(6, 27);
            this.label1.Name = "label1";
            this.label1.Size = new Size(37, 13);
            this.label1.TabIndex = 1000;
            this.label1.Text = "Mode:";
            // 
            // ILoss2TextBox
            // 
            this.ILoss2TextBox.Location = new Point(95, 80);
            this.ILoss2TextBox.Name = "ILoss2TextBox";
            this.ILoss2TextBox.Size = new Size(50, 20);
            this.ILoss2TextBox.TabIndex = 3;
            this.ILoss2TextBox.TextChanged += new EventHandler(this.ILossTextBox_TextChanged);
            // 
            // ILoss1TextBox
            // 
            this.ILoss1TextBox.Location = new Point(95, 55);
            this.ILoss1TextBox.Name = "ILoss1TextBox";
            this.ILoss1TextBox.Size = new Size(50, 20);
            this.ILoss1TextBox.TabIndex = 2;
            this.ILoss1TextBox.TextChanged += new EventHandler(this.ILossTextBox_TextChanged);
            // 
            // StatusTextBox
            // 
            this.StatusTextBox.Location = new Point(177, 61);
            this.StatusTextBox.Multiline = true;
            this.StatusTextBox.Name = "StatusTextBox";
            this.StatusTextBox.ReadOnly = true;
            this.StatusTextBox.Size = new Size(193, 32);
            this.StatusTextBox.TabIndex = 999;
            this.StatusTextBox.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = SystemColors.ControlText;
            this.label4.Location = new Point(151, 83);
            this.label4.Name = "label4";
            this.label4.Size = new Size(20, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "dB";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = SystemColors.ControlText;
            this.label3.Location = new Point(151, 58);
            this.label3.Name = "label3";
            this.label3.Size = new Size(20, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "dB";
            // 
            // Freq2Label
            // 
            this.Freq2Label.AutoSize = true;
            this.Freq2Label.ForeColor = SystemColors.ControlText;
            this.Freq2Label.Location = new Point(6, 83);
            this.Freq2Label.Name = "Freq2Label";
            this.Freq2Label.Size = new Size(83, 13);
            this.Freq2Label.TabIndex = 3;
            this.Freq2Label.Text = "Loss at 2.5 GHz";
            // 
            // Freq1Label
            // 
            this.Freq1Label.AutoSize = true;
            this.Freq1Label.ForeColor = SystemColors.ControlText;
            this.Freq1Label.Location = new Point(6, 58);
            this.Freq1Label.Name = "Freq1Label";
            this.Freq1Label.Size = new Size(83, 13);
            this.Freq1Label.TabIndex = 2;
            this.Freq1Label.Text = OnePointFreq1LabelText;
            // 
            // TwoPointModeRadioButton
            // 
            this.TwoPointModeRadioButton.AutoSize = true;
            this.TwoPointModeRadioButton.ForeColor = SystemColors.ControlText;
            this.TwoPointModeRadioButton.Location = new Point(146, 25);
            this.TwoPointModeRadioButton.Name = "TwoPointModeRadioButton";
            this.TwoPointModeRadioButton.Size = new Size(73, 17);
            this.TwoPointModeRadioButton.TabIndex = 1;
            this.TwoPointModeRadioButton.TabStop = true;
            this.TwoPointModeRadioButton.Text = "Two-Point";
            this.TwoPointModeRadioButton.UseVisualStyleBackColor = true;
            // 
            // OnePointModeRadioButton
            // 
            this.OnePointModeRadioButton.AutoSize = true;
            this.OnePointModeRadioButton.ForeColor = SystemColors.ControlText;
            this.OnePointModeRadioButton.Location = new Point(68, 25);
            this.OnePointModeRadioButton.Name = "OnePointModeRadioButton";
            this.OnePointModeRadioButton.Size = new Size(72, 17);
            this.OnePointModeRadioButton.TabIndex = 0;
            this.OnePointModeRadioButton.TabStop = true;
            this.OnePointModeRadioButton.Text = "One-Point";
            this.OnePointModeRadioButton.UseVisualStyleBackColor = true;
            this.OnePointModeRadioButton.CheckedChanged += new EventHandler(this.OnePointModeRadioButton_CheckedChanged);
            // 
            // CustomIsiPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "CustomIsiPanel";
            this.Size = new Size(380, 106);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
