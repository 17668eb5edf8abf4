/*
 * Lets a user choose four sequence file paths (HS, LP, ULP, behavioral) and two restart flags in a
 * modal form. The caller loads current values with SetFileNames and the two property setters,
 * shows the form, and reads them back with GetFileNames and the getters. All state lives in the
 * text boxes and check boxes themselves. The four Browse buttons share one handler, which uses the
 * sender to decide which box to read and update.
 */
#region UsingDirectives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class SequenceSelectionDialog : Form
    {
        private IContainer components;
        private Button okButton;
        private Button cancelButton;
        private Label label1;
        private TextBox hsSequenceTextBox;
        private Button browseHsButton;
        private OpenFileDialog openSequenceFileDialog;
        private Button browseLpButton;
        private TextBox lpSequenceTextBox;
        private Label label2;
        private Button browseUlpButton;
        private TextBox ulpSequenceTextBox;
        private Label label3;
        private CheckBox reInitSequenceAfterResetCheckBox;
        private CheckBox reInitSequenceBeforeResetCheckBox;
        private Label label4;
        private Button browseBehavioralButton;
        private TextBox behavioralSequenceTextBox;
        private Label label5;

        /// <summary>
        /// Controls exist only after InitializeComponent runs, so the setters and SetFileNames are
        /// usable as soon as construction returns.
        /// </summary>
        public SequenceSelectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overwrites every box, including any text the user already typed, so call it before
        /// showing the form.
        /// </summary>
        public void SetFileNames(string hsSequenceFile, string lpSequenceFile, string ulpSequenceFile, string behavioralSequenceFile)
        {
            hsSequenceTextBox.Text   = hsSequenceFile;
            lpSequenceTextBox.Text   = lpSequenceFile;
            ulpSequenceTextBox.Text  = ulpSequenceFile;
            behavioralSequenceTextBox.Text = behavioralSequenceFile;
        }

        /// <summary>
        /// Returns the raw box contents as typed or browsed, with no existence check, whatever
        /// button closed the form; callers decide by DialogResult whether to use them.
        /// </summary>
        public void GetFileNames(out string hsSequenceFile, out string lpSequenceFile, out string ulpSequenceFile, out string behavioralSequenceFile)
        {
            hsSequenceFile   = hsSequenceTextBox.Text;
            lpSequenceFile   = lpSequenceTextBox.Text;
            ulpSequenceFile  = ulpSequenceTextBox.Text;
            behavioralSequenceFile = behavioralSequenceTextBox.Text;
        }

        /// <summary>
        /// Backed directly by the check box, so the value lasts only as long as this form instance.
        /// </summary>
        public bool ReInitSequenceAfterReset
        {
            get
            {
                return reInitSequenceAfterResetCheckBox.Checked;
            }
            set
            {
                reInitSequenceAfterResetCheckBox.Checked = value; 
            }
        }

        public bool ReInitSequenceBeforeReset
        {
            get
            {
                return reInitSequenceBeforeResetCheckBox.Checked;
            }
            set
            {
                reInitSequenceBeforeResetCheckBox.Checked = value;
            }
        }


        #region Event handlers
        /// <summary>
        /// The picker opens on the matching box's current path. Cancelling it leaves that box
        /// unchanged. A sender matching no button keeps the picker's previous FileName.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            if (sender == browseHsButton)
            {
                openSequenceFileDialog.FileName = hsSequenceTextBox.Text;
            }
            else if (sender == browseLpButton)
            {
                openSequenceFileDialog.FileName = lpSequenceTextBox.Text;
            }
            else if (sender == browseUlpButton)
            {
                openSequenceFileDialog.FileName = ulpSequenceTextBox.Text;
            }
            else if (sender == browseBehavioralButton)
             {
               openSequenceFileDialog.FileName = behavioralSequenceTextBox.Text;
            }
           // Passing this makes the form the picker's owner, so the picker stays modal over it.
           if (openSequenceFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (sender == browseHsButton)
                {
                    hsSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseLpButton)
                {
                    lpSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseUlpButton)
                {
                    ulpSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseBehavioralButton)
                {
                    behavioralSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Setting DialogResult before Close lets a caller's ShowDialog return OK.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// With ControlBox false there is no title-bar close button, so this button and OK are the
        /// visible ways out.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        /// <summary>
        /// components is never assigned here, so the null check keeps disposal from throwing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lists the .seq filter first, so it is the picker's default.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.label1 = new Label();
            this.hsSequenceTextBox = new TextBox();
            this.browseHsButton = new Button();
            this.openSequenceFileDialog = new OpenFileDialog();
            this.browseLpButton = new Button();
            this.lpSequenceTextBox = new TextBox();
            this.label2 = new Label();
            this.browseUlpButton = new Button();
            this.ulpSequenceTextBox = new TextBox();
            this.label3 = new Label();
            this.reInitSequenceAfterResetCheckBox = new CheckBox();
            this.reInitSequenceBeforeResetCheckBox = new CheckBox();
            this.label4 = new Label();
            this.browseBehavioralButton = new Button();
            this.behavioralSequenceTextBox = new TextBox();
            this.label5 = new Label();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new Point(12, 299);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(113, 32);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(171, 299);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(113, 32);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "HS Sequence:";
            // 
            // hsSequenceTextBox
            // 
            this.hsSequenceTextBox.Location = new Point(14, 35);
            this.hsSequenceTextBox.Name = "hsSequenceTextBox";
            this.hsSequenceTextBox.Size = new Size(273, 20);
            this.hsSequenceTextBox.TabIndex = 3;
            // 
            // browseHsButton
            // 
            this.browseHsButton.Location = new Point(188, 12);
            this.browseHsButton.Name = "browseHsButton";
            this.browseHsButton.Size = new Size(98, 23);
            this.browseHsButton.TabIndex = 4;
            this.browseHsButton.Text = "Browse...";
            this.browseHsButton.UseVisualStyleBackColor = true;
            this.browseHsButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // openSequenceFileDialog
            // 
            this.openSequenceFileDialog.Filter = "Sequence File (*.seq)|*.seq|All Files (*.*)|*.*";
            // 
            // browseLpButton
            // 
            this.browseLpButton.Location = new Point(187, 69);
            this.browseLpButton.Name = "browseLpButton";
            this.browseLpButton.Size = new Size(98, 23);
            this.browseLpButton.TabIndex = 7;
            this.browseLpButton.Text = "Browse...";
            this.browseLpButton.UseVisualStyleBackColor = true;
            this.browseLpButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // lpSequenceTextBox
            // 
            this.lpSequenceTextBox.Location = new Point(13, 92);
            this.lpSequenceTextBox.Name = "lpSequenceTextBox";
            this.lpSequenceTextBox.Size = new Size(273, 20);
            this.lpSequenceTextBox.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(11, 70);
            this.label2.Name = "label2";
            this.label2.Size = new Size(75, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "LP Sequence:";
            // 
            // browseUlpButton
            // 
            this.browseUlpButton.Location = new Point(186, 133);
            this.browseUlpButton.Name = "browseUlpButton";
            this.browseUlpButton.Size = new Size(98, 23);
            this.browseUlpButton.TabIndex = 10;
            this.browseUlpButton.Text = "Browse...";
            this.browseUlpButton.UseVisualStyleBackColor = true;
            this.browseUlpButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // ulpSequenceTextBox
            // 
            this.ulpSequenceTextBox.Location = new Point(12, 156);
            this.ulpSequenceTextBox.Name = "ulpSequenceTextBox";
            this.ulpSequenceTextBox.Size = new Size(273, 20);
            this.ulpSequenceTextBox.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(10, 134);
            this.label3.Name = "label3";
            this.label3.Size = new Size(83, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "ULP Sequence:";
            // 
            // reInitSequenceAfterResetCheckBox
            // 
            this.reInitSequenceAfterResetCheckBox.AutoSize = true;
            this.reInitSequenceAfterResetCheckBox.Location = new Point(12, 271);
            this.reInitSequenceAfterResetCheckBox.Name = "reInitSequenceAfterResetCheckBox";
            this.reInitSequenceAfterResetCheckBox.Size = new Size(188, 17);
            this.reInitSequenceAfterResetCheckBox.TabIndex = 38;
            this.reInitSequenceAfterResetCheckBox.Text = "Restart Sequence after reset DUT";
            this.reInitSequenceAfterResetCheckBox.UseVisualStyleBackColor = true;
            // 
            // reInitSequenceBeforeResetCheckBox
            // 
            this.reInitSequenceBeforeResetCheckBox.AutoSize = true;
            this.reInitSequenceBeforeResetCheckBox.Location = new Point(12, 248);
            this.reInitSequenceBeforeResetCheckBox.Name = "reInitSequenceBeforeResetCheckBox";
            this.reInitSequenceBeforeResetCheckBox.Size = new Size(197, 17);
            this.reInitSequenceBeforeResetCheckBox.TabIndex = 39;
            this.reInitSequenceBeforeResetCheckBox.Text = "Restart Sequence before reset DUT";
            this.reInitSequenceBeforeResetCheckBox.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(9, 136);
            this.label4.Name = "label4";
            this.label4.Size = new Size(83, 13);
            this.label4.TabIndex = 40;
            this.label4.Text = "ULP Sequence:";
            // 
            // browseBehavioralButton
            // 
            this.browseBehavioralButton.Location = new Point(186, 199);
            this.browseBehavioralButton.Name = "browseBehavioralButton";
            this.browseBehavioralButton.Size = new Size(98, 23);
            this.browseBehavioralButton.TabIndex = 45;
            this.browseBehavioralButton.Text = "Browse...";
            this.browseBehavioralButton.UseVisualStyleBackColor = true;
            this.browseBehavioralButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // behavioralSequenceTextBox
            // 
            this.behavioralSequenceTextBox.Location = new Point(12, 222);
            this.behavioralSequenceTextBox.Name = "behavioralSequenceTextBox";
            this.behavioralSequenceTextBox.Size = new Size(273, 20);
            this.behavioralSequenceTextBox.TabIndex = 44;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(10, 200);
            this.label5.Name = "label5";
            this.label5.Size = new Size(112, 13);
            this.label5.TabIndex = 43;
            this.label5.Text = "Behavioral Sequence:";
            // 
            // SequenceSelectionDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 344);
            this.ControlBox = false;
            this.Controls.Add(this.browseBehavioralButton);
            this.Controls.Add(this.behavioralSequenceTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.reInitSequenceBeforeResetCheckBox);
            this.Controls.Add(this.reInitSequenceAfterResetCheckBox);
            this.Controls.Add(this.browseUlpButton);
            this.Controls.Add(this.ulpSequenceTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.browseLpButton);
            this.Controls.Add(this.lpSequenceTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.browseHsButton);
            this.Controls.Add(this.hsSequenceTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "SequenceSelectionDialog";
            this.Text = "Select Sequences N5990A MIPI";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
