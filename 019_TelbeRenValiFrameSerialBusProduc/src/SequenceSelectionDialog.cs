using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// Represents a form for selecting HS, LP, behavioral, and ULP sequence files, 
    /// with options for re-initializing sequences before or after a DUT reset.
    /// </summary>
    public class SequenceSelectionDialog : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Button to confirm the selection and close the dialog with OK result.
        /// </summary>
        private Button okButton;

        /// <summary>
        /// Button to cancel the selection and close the dialog with Cancel result.
        /// </summary>
        private Button cancelButton;

        /// <summary>
        /// Label for HS sequence file input.
        /// </summary>
        private Label label1;

        /// <summary>
        /// Text box for HS sequence file path.
        /// </summary>
        private TextBox hsSequenceTextBox;

        /// <summary>
        /// Button to open file dialog for HS sequence file.
        /// </summary>
        private Button browseHsButton;

        /// <summary>
        /// File dialog for selecting sequence files.
        /// </summary>
        private OpenFileDialog openSequenceFileDialog;

        /// <summary>
        /// Button to open file dialog for LP sequence file.
        /// </summary>
        private Button browseLpInitButton;

        /// <summary>
        /// Text box for LP sequence file path.
        /// </summary>
        private TextBox lpSequenceTextBox;

        /// <summary>
        /// Label for LP sequence file input.
        /// </summary>
        private Label label2;

        /// <summary>
        /// Button to open file dialog for ULP sequence file.
        /// </summary>
        private Button browseUlpButton;

        /// <summary>
        /// Text box for ULP sequence file path.
        /// </summary>
        private TextBox ulpSequenceTextBox;

        /// <summary>
        /// Label for ULP sequence file input.
        /// </summary>
        private Label label3;

        /// <summary>
        /// Checkbox to enable re-initialization of sequence after DUT reset.
        /// </summary>
        private CheckBox reInitSequenceAfterResetCheckBox;

        /// <summary>
        /// Checkbox to enable re-initialization of sequence before DUT reset.
        /// </summary>
        private CheckBox reInitSequenceBeforeResetCheckBox;

        /// <summary>
        /// Hidden label for ULP sequence input.
        /// </summary>
        private Label label4;

        /// <summary>
        /// Button to open file dialog for behavioral sequence file.
        /// </summary>
        private Button browseBehavioralButton;

        /// <summary>
        /// Text box for behavioral sequence file path.
        /// </summary>
        private TextBox behavioralSequenceTextBox;

        /// <summary>
        /// Label for behavioral sequence file input.
        /// </summary>
        private Label label5;

        /// <summary>
        /// Hidden browse button for LP loop sequence file.
        /// </summary>
        private Button browseLpLoopButton;

        /// <summary>
        /// Hidden text box for LP loop sequence file path.
        /// </summary>
        private TextBox lpSequenceLoopTextBox;

        /// <summary>
        /// Hidden label for LP loop sequence input.
        /// </summary>
        private Label label6;

        /// <summary>
        /// Hidden browse button for LP sequence.
        /// </summary>
        private Button browseLpButton;

        /// <summary>
        /// Hidden text box for HS loop sequence file path.
        /// </summary>
        private TextBox hsSequenceLoopTextBox;

        /// <summary>
        /// Hidden label for HS loop sequence input.
        /// </summary>
        private Label label7;

        /// <summary>
        /// Button to open file dialog for HS ProgSeq pattern file.
        /// </summary>
        private Button browseHsProgSeqButton;

        /// <summary>
        /// Text box for HS ProgSeq pattern file path.
        /// </summary>
        private TextBox hsSequenceProgSeqTextBox;

        /// <summary>
        /// Label for HS ProgSeq pattern input.
        /// </summary>
        private Label label8;

        /// <summary>
        /// Default constructor. Initializes sequence selection dialog components.
        /// </summary>
        public SequenceSelectionDialog()
        {
            // Designer-initialized components and layout.
            InitializeComponent();
        }

        /// <summary>
        /// Sets initial file names for sequence files.
        /// </summary>
        /// <param name="hsSequenceLoopFile">HS loop sequence file path.</param>
        /// <param name="lpSequenceLoopFile">LP loop sequence file path.</param>
        /// <param name="hsSequenceProgSeqFile">HS ProgSeq pattern file path.</param>
        /// <param name="ulpSequenceFile">ULP sequence file path.</param>
        /// <param name="behavioralSequenceFile">Behavioral sequence file path.</param>
        public void SetFileNames(string hsSequenceLoopFile, string lpSequenceLoopFile,
            string hsSequenceProgSeqFile, string ulpSequenceFile, string behavioralSequenceFile)
        {
            // The loop-named parameter fills the visible HS box, not the hidden HS loop box, and
            // the LP one fills the visible LP box. GetFileNames reads the same boxes, so a
            // set-then-get round trip returns the same values. A null argument leaves a box empty,
            // and it then reads back as an empty string rather than null.
            hsSequenceTextBox.Text = hsSequenceLoopFile;
            lpSequenceTextBox.Text = lpSequenceLoopFile;
            hsSequenceProgSeqTextBox.Text = hsSequenceProgSeqFile;
            ulpSequenceTextBox.Text = ulpSequenceFile;
            behavioralSequenceTextBox.Text = behavioralSequenceFile;
        }

        /// <summary>
        /// Retrieves selected sequence file names.
        /// </summary>
        /// <param name="hsSequenceLoopFile">HS loop sequence file path.</param>
        /// <param name="lpSequenceLoopFile">LP loop sequence file path.</param>
        /// <param name="hsSequenceProgSeqFile">HS ProgSeq pattern file path.</param>
        /// <param name="ulpSequenceFile">ULP sequence file path.</param>
        /// <param name="behavioralSequenceFile">Behavioral sequence file path.</param>
        public void GetFileNames(out string hsSequenceLoopFile, out string lpSequenceLoopFile,
            out string hsSequenceProgSeqFile, out string ulpSequenceFile, out string behavioralSequenceFile)
        {
            // Only these five visible or hidden boxes are read. The HS loop and LP loop boxes are
            // never read or written here, so editing them would not reach the caller.
            hsSequenceLoopFile = hsSequenceTextBox.Text;
            lpSequenceLoopFile = lpSequenceTextBox.Text;
            ulpSequenceFile = ulpSequenceTextBox.Text;
            hsSequenceProgSeqFile = hsSequenceProgSeqTextBox.Text;
            behavioralSequenceFile = behavioralSequenceTextBox.Text;
        }

        /// <summary>
        /// Gets or sets whether to re-initialize the sequence after DUT reset.
        /// </summary>
        public bool ReInitSequenceAfterReset
        {
            get
            {
                // This reads the live check state, so it reflects the operator's choice whether
                // the dialog ended with OK or Cancel. The caller must check the DialogResult
                // before trusting it.
                return reInitSequenceAfterResetCheckBox.Checked;
            }
            set
            {
                reInitSequenceAfterResetCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to re-initialize the sequence before DUT reset.
        /// </summary>
        public bool ReInitSequenceBeforeReset
        {
            get
            {
                // Nothing here ties this box to the after-reset box, so both can be true, both
                // false, or either one alone.
                return reInitSequenceBeforeResetCheckBox.Checked;
            }
            set
            {
                reInitSequenceBeforeResetCheckBox.Checked = value;
            }
        }
        /// <summary>
        /// Handles Browse button clicks for HS, LP, ULP, behavioral and HS ProgSeq files.
        /// Opens OpenFileDialog, and if OK, updates the corresponding textbox.
        /// </summary>
        private void browseButton_Click(object sender, System.EventArgs e)
        {
            // All browse buttons share one OpenFileDialog, so its FileName and Filter carry over
            // between clicks. Each branch seeds FileName from its own box so the dialog opens at
            // that path. An empty box opens with no file preselected.
            if (sender == browseHsButton)
            {
                openSequenceFileDialog.FileName = hsSequenceTextBox.Text;
            }
            else if (sender == browseLpInitButton)
            {
                openSequenceFileDialog.FileName = lpSequenceTextBox.Text;
            }
            else if (sender == browseUlpButton)
            {
                // browseUlpButton clicked: start from current ULP sequence path.
                openSequenceFileDialog.FileName = ulpSequenceTextBox.Text;
            }
            else if (sender == browseBehavioralButton)
            {
                // browseBehavioralButton clicked: start from current behavioral sequence path.
                openSequenceFileDialog.FileName = behavioralSequenceTextBox.Text;
            }
            else if (sender == browseHsProgSeqButton)
            {
                // Only the ProgSeq browse switches to the .ptrn filter. It must be set before
                // ShowDialog so the list shows pattern files on this click.
                openSequenceFileDialog.Filter = "Pattern File (*.ptrn)|*.ptrn|All Files (*.*)|*.*";
                openSequenceFileDialog.FileName = hsSequenceProgSeqTextBox.Text;
            }
            // On Cancel no box changes, and the seeded FileName stays in the shared dialog until
            // the next browse overwrites it.
            if (openSequenceFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (sender == browseHsButton)
                {
                    hsSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseLpInitButton)
                {
                    lpSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseUlpButton)
                {
                    // browseUlpButton OK: set new ULP sequence path.
                    ulpSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseBehavioralButton)
                {
                    // browseBehavioralButton OK: set new behavioral sequence path.
                    behavioralSequenceTextBox.Text = openSequenceFileDialog.FileName;
                }
                else if (sender == browseHsProgSeqButton)
                {
                    hsSequenceProgSeqTextBox.Text = openSequenceFileDialog.FileName;
                }
            }
            // This runs whether the operator chose OK or Cancel. Without it, the next HS, LP, ULP
            // or behavioral browse would still show the .ptrn filter. The string matches the one
            // set in InitializeComponent, so every other button always starts from the .seq
            // filter.
            if (sender == browseHsProgSeqButton)
            {
                // Restore filter to .seq for other browse operations.
                openSequenceFileDialog.Filter = "Sequence File (*.seq)|*.seq|All Files (*.*)|*.*";
            }
        }

        /// <summary>
        /// Handles OK button click: sets DialogResult to OK and closes the dialog.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            // DialogResult is set before Close so ShowDialog returns OK. A modal form closed with
            // no result set returns Cancel. The title bar has no control box, so this and the
            // Cancel button are the only exits the dialog offers.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Handles Cancel button click: sets DialogResult to Cancel and closes the dialog.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            // The check boxes and text boxes keep their edits after Cancel. A caller that reuses
            // this form must reload them through SetFileNames and the properties.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here. The child controls are released by
            // base.Dispose through the form's Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes form components, sets text labels, and wires buttons to handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.label1 = new Label();
            this.hsSequenceTextBox = new TextBox();
            this.browseHsButton = new Button();
            this.openSequenceFileDialog = new OpenFileDialog();
            this.browseLpInitButton = new Button();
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
            this.browseLpLoopButton = new Button();
            this.lpSequenceLoopTextBox = new TextBox();
            this.label6 = new Label();
            this.browseLpButton = new Button();  // Not visible by default
            this.hsSequenceLoopTextBox = new TextBox();
            this.label7 = new Label();
            this.browseHsProgSeqButton = new Button();
            this.hsSequenceProgSeqTextBox = new TextBox();
            this.label8 = new Label();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new Point(16, 305);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(113, 32);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(167, 305);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(113, 32);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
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
            this.browseHsButton.Location = new Point(188, 11);
            this.browseHsButton.Name = "browseHsButton";
            this.browseHsButton.Size = new Size(98, 23);
            this.browseHsButton.TabIndex = 4;
            this.browseHsButton.Text = "Browse...";
            this.browseHsButton.UseVisualStyleBackColor = true;
            this.browseHsButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // openSequenceFileDialog
            // 
            this.openSequenceFileDialog.Filter = "Sequence File (*.seq)|*.seq|All Files (*.*)|*.*";
            // 
            // browseLpInitButton
            // 
            this.browseLpInitButton.Location = new Point(188, 66);
            this.browseLpInitButton.Name = "browseLpInitButton";
            this.browseLpInitButton.Size = new Size(98, 23);
            this.browseLpInitButton.TabIndex = 7;
            this.browseLpInitButton.Text = "Browse...";
            this.browseLpInitButton.UseVisualStyleBackColor = true;
            this.browseLpInitButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // lpSequenceTextBox
            // 
            this.lpSequenceTextBox.Location = new Point(15, 93);
            this.lpSequenceTextBox.Name = "lpSequenceTextBox";
            this.lpSequenceTextBox.Size = new Size(273, 20);
            this.lpSequenceTextBox.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 69);
            this.label2.Name = "label2";
            this.label2.Size = new Size(75, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "LP Sequence:";
            // 
            // browseUlpButton
            // 
            this.browseUlpButton.Location = new Point(183, 139);
            this.browseUlpButton.Name = "browseUlpButton";
            this.browseUlpButton.Size = new Size(98, 23);
            this.browseUlpButton.TabIndex = 10;
            this.browseUlpButton.Text = "Browse...";
            this.browseUlpButton.UseVisualStyleBackColor = true;
            this.browseUlpButton.Visible = false;
            this.browseUlpButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // ulpSequenceTextBox
            // 
            this.ulpSequenceTextBox.Location = new Point(9, 162);
            this.ulpSequenceTextBox.Name = "ulpSequenceTextBox";
            this.ulpSequenceTextBox.Size = new Size(273, 20);
            this.ulpSequenceTextBox.TabIndex = 9;
            this.ulpSequenceTextBox.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(7, 140);
            this.label3.Name = "label3";
            this.label3.Size = new Size(83, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "ULP Sequence:";
            this.label3.Visible = false;
            // 
            // reInitSequenceAfterResetCheckBox
            // 
            this.reInitSequenceAfterResetCheckBox.AutoSize = true;
            this.reInitSequenceAfterResetCheckBox.Location = new Point(8, 260);
            this.reInitSequenceAfterResetCheckBox.Name = "reInitSequenceAfterResetCheckBox";
            this.reInitSequenceAfterResetCheckBox.Size = new Size(188, 17);
            this.reInitSequenceAfterResetCheckBox.TabIndex = 38;
            this.reInitSequenceAfterResetCheckBox.Text = "Restart Sequence after reset DUT";
            this.reInitSequenceAfterResetCheckBox.UseVisualStyleBackColor = true;
            // 
            // reInitSequenceBeforeResetCheckBox
            // 
            this.reInitSequenceBeforeResetCheckBox.AutoSize = true;
            this.reInitSequenceBeforeResetCheckBox.Location = new Point(8, 237);
            this.reInitSequenceBeforeResetCheckBox.Name = "reInitSequenceBeforeResetCheckBox";
            this.reInitSequenceBeforeResetCheckBox.Size = new Size(197, 17);
            this.reInitSequenceBeforeResetCheckBox.TabIndex = 39;
            this.reInitSequenceBeforeResetCheckBox.Text = "Restart Sequence before reset DUT";
            this.reInitSequenceBeforeResetCheckBox.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(6, 148);
            this.label4.Name = "label4";
            this.label4.Size = new Size(83, 13);
            this.label4.TabIndex = 40;
            this.label4.Text = "ULP Sequence:";
            this.label4.Visible = false;
            // 
            // browseBehavioralButton
            // 
            this.browseBehavioralButton.Location = new Point(188, 121);
            this.browseBehavioralButton.Name = "browseBehavioralButton";
            this.browseBehavioralButton.Size = new Size(98, 23);
            this.browseBehavioralButton.TabIndex = 45;
            this.browseBehavioralButton.Text = "Browse...";
            this.browseBehavioralButton.UseVisualStyleBackColor = true;
            this.browseBehavioralButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // behavioralSequenceTextBox
            // 
            this.behavioralSequenceTextBox.Location = new Point(14, 145);
            this.behavioralSequenceTextBox.Name = "behavioralSequenceTextBox";
            this.behavioralSequenceTextBox.Size = new Size(273, 20);
            this.behavioralSequenceTextBox.TabIndex = 44;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(13, 127);
            this.label5.Name = "label5";
            this.label5.Size = new Size(112, 13);
            this.label5.TabIndex = 43;
            this.label5.Text = "Behavioral Sequence:";
            // 
            // browseLpLoopButton
            // 
            this.browseLpLoopButton.Location = new Point(189, 179);
            this.browseLpLoopButton.Name = "browseLpLoopButton";
            this.browseLpLoopButton.Size = new Size(98, 23);
            this.browseLpLoopButton.TabIndex = 51;
            this.browseLpLoopButton.Text = "Browse...";
            this.browseLpLoopButton.UseVisualStyleBackColor = true;
            this.browseLpLoopButton.Visible = false;
            // 
            // lpSequenceLoopTextBox
            // 
            this.lpSequenceLoopTextBox.Location = new Point(15, 202);
            this.lpSequenceLoopTextBox.Name = "lpSequenceLoopTextBox";
            this.lpSequenceLoopTextBox.Size = new Size(273, 20);
            this.lpSequenceLoopTextBox.TabIndex = 50;
            this.lpSequenceLoopTextBox.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(13, 180);
            this.label6.Name = "label6";
            this.label6.Size = new Size(102, 13);
            this.label6.TabIndex = 49;
            this.label6.Text = "LP Loop Sequence:";
            this.label6.Visible = false;
            // 
            // browseLpButton
            // 
            this.browseLpButton.Location = new Point(136, 64);
            this.browseLpButton.Name = "browseLpButton";
            this.browseLpButton.Size = new Size(98, 23);
            this.browseLpButton.TabIndex = 48;
            this.browseLpButton.Text = "Browse...";
            this.browseLpButton.UseVisualStyleBackColor = true;
            this.browseLpButton.Visible = false;
            // 
            // hsSequenceLoopTextBox
            // 
            this.hsSequenceLoopTextBox.Location = new Point(14, 88);
            this.hsSequenceLoopTextBox.Name = "hsSequenceLoopTextBox";
            this.hsSequenceLoopTextBox.Size = new Size(273, 20);
            this.hsSequenceLoopTextBox.TabIndex = 47;
            this.hsSequenceLoopTextBox.Visible = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 66);
            this.label7.Name = "label7";
            this.label7.Size = new Size(104, 13);
            this.label7.TabIndex = 46;
            this.label7.Text = "HS Loop Sequence:";
            this.label7.Visible = false;
            // 
            // browseHsProgSeqButton
            // 
            this.browseHsProgSeqButton.Location = new Point(189, 173);
            this.browseHsProgSeqButton.Name = "browseHsProgSeqButton";
            this.browseHsProgSeqButton.Size = new Size(98, 23);
            this.browseHsProgSeqButton.TabIndex = 54;
            this.browseHsProgSeqButton.Text = "Browse...";
            this.browseHsProgSeqButton.UseVisualStyleBackColor = true;
            this.browseHsProgSeqButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // hsSequenceProgSeqTextBox
            // 
            this.hsSequenceProgSeqTextBox.Location = new Point(15, 198);
            this.hsSequenceProgSeqTextBox.Name = "hsSequenceProgSeqTextBox";
            this.hsSequenceProgSeqTextBox.Size = new Size(273, 20);
            this.hsSequenceProgSeqTextBox.TabIndex = 53;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(13, 179);
            this.label8.Name = "label8";
            this.label8.Size = new Size(106, 13);
            this.label8.TabIndex = 52;
            this.label8.Text = "HS ProgSeq Pattern:";
            // 
            // SequenceSelectionDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 363);
            this.ControlBox = false;
            this.Controls.Add(this.lpSequenceTextBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.browseHsProgSeqButton);
            this.Controls.Add(this.hsSequenceProgSeqTextBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.browseLpLoopButton);
            this.Controls.Add(this.lpSequenceLoopTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.browseLpButton);
            this.Controls.Add(this.hsSequenceLoopTextBox);
            this.Controls.Add(this.browseBehavioralButton);
            this.Controls.Add(this.behavioralSequenceTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.reInitSequenceBeforeResetCheckBox);
            this.Controls.Add(this.reInitSequenceAfterResetCheckBox);
            this.Controls.Add(this.browseUlpButton);
            this.Controls.Add(this.ulpSequenceTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.browseLpInitButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.browseHsButton);
            this.Controls.Add(this.hsSequenceTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "SequenceSelectionDialog";
            this.Text = "Select Sequences N5990A MIPI";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
