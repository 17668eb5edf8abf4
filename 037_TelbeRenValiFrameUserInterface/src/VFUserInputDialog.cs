using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Dialog asking the user for a single text value.
    /// </summary>
    public class VFUserInputDialog : Form
    {
        /// <summary>
        /// Delegate to handle asynchronous calls that set a text.
        /// </summary>
        /// <param name="text">Text value to be set.</param>
        private delegate void StringDelegate(string text);

        /// <summary>
        /// Copied into the input field every time the dialog is shown. Text the user typed is
        /// therefore replaced on the next show unless PredefineValue is called again.
        /// </summary>
        private string m_PredefinedValue;

        private IContainer components;
        private Button okButton;
        private Label inputLabel;
        private TextBox valueTextBox;
        private TextBox descriptionTextBox;

        /// <summary>
        /// Initializes a new instance of the VFUserInputDialog class.
        /// </summary>
        public VFUserInputDialog()
        {
            InitializeComponent();
            // Starts empty, so a dialog shown without PredefineValue opens with a blank input
            // field.
            m_PredefinedValue = "";
        }

        /// <summary>
        /// Event handler for OK button.
        /// </summary>
        /// <param name="sender">Source of the change of the OK button.</param>
        /// <param name="e">Undefined Event.</param>
        private void button1_Click(object sender, EventArgs e)
        {
            // ControlBox is false, so this button is the only control on the form that closes it.
            // AcceptButton also routes the Enter key here. Closing a modal form ends ShowDialog.
            Close();
        }

        /// <summary>
        /// Method for opening the dialog.
        /// </summary>
        /// <returns>
        /// Text given by the user.
        /// </returns>
        public string ShowDialog()
        {
            // The field is reset here rather than in PredefineValue, so a value set while the
            // dialog is hidden takes effect at the next show.
            valueTextBox.Text = m_PredefinedValue;
            // This method hides Form.ShowDialog(). A call made through a Form reference reaches
            // the base method and returns a DialogResult, not the entered text.
            VFDialogManager.GetInstance().ShowDialog(this);
            // Read after the modal dialog has closed. A modal form is hidden on Close rather than
            // disposed, so the text box still holds the entry.
            return valueTextBox.Text;
        }

        /// <summary>
        /// Method for opening the dialog.
        /// </summary>
        /// <param name="owner">Defines the owner of the dialog</param>
        /// <returns>
        /// Text given by the user.
        /// </returns>
        public string ShowDialog(IWin32Window owner)
        {
            valueTextBox.Text = m_PredefinedValue;
            // Shows the form directly with the given owner and does not pass through
            // VFDialogManager.
            base.ShowDialog(owner);
            return valueTextBox.Text;
        }

        /// <summary>
        /// Predefine the input field with a string.
        /// </summary>
        /// <param name="value">
        /// Text to appear in the dialog.
        /// </param>
        public void PredefineValue(string value)
        {
            // Calls from another thread are marshalled to the thread that owns the form. Invoke
            // blocks until the call has run there. The setters below follow the same pattern.
            if (InvokeRequired)
            {
                Invoke(new StringDelegate(PredefineValue), value);
                return;
            }

            // Only stored. A dialog that is already open keeps its current text.
            m_PredefinedValue = value;
        }

        /// <summary>
        /// Sets the text on the label of the input field.
        /// </summary>
        /// <param name="text">Text for the label of the input field.</param>
        public void SetLabelText(string text)
        {
            if (InvokeRequired)
            {
                Invoke(new StringDelegate(SetLabelText), text);
                return;
            }

            inputLabel.Text = text;
        }

        /// <summary>
        /// Sets the displayed description of the dialog.
        /// </summary>
        /// <param name="text">description of the dialog.</param>
        public void SetText(string text)
        {
            if (InvokeRequired)
            {
                Invoke(new StringDelegate(SetText), text);
                return;
            }

            descriptionTextBox.Text = text;
        }

        /// <summary>
        /// Sets the title bar of the dialog.
        /// </summary>
        /// <param name="title">Text in the title bar.</param>
        public void SetTitle(string title)
        {
            if (InvokeRequired)
            {
                Invoke(new StringDelegate(SetTitle), title);
                return;
            }

            Text = title;
        }

        /// <summary>
        /// Sets the label of the button.
        /// </summary>
        /// <param name="text">New label of the button</param>
        public void SetOkButtonText(string text)
        {
            if (InvokeRequired)
            {
                Invoke(new StringDelegate(SetOkButtonText), text);
                return;
            }

            okButton.Text = text;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and arranges the controls of the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VFUserInputDialog));
            okButton = new Button();
            inputLabel = new Label();
            valueTextBox = new TextBox();
            descriptionTextBox = new TextBox();
            SuspendLayout();
            //
            // okButton
            //
            okButton.Location = new Point(299, 150);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(button1_Click);
            //
            // inputLabel
            //
            inputLabel.AutoSize = true;
            inputLabel.Location = new Point(12, 126);
            inputLabel.Name = "inputLabel";
            inputLabel.Size = new Size(34, 13);
            inputLabel.TabIndex = 1;
            inputLabel.Text = "Value";
            //
            // valueTextBox
            //
            valueTextBox.Location = new Point(67, 123);
            valueTextBox.Name = "valueTextBox";
            valueTextBox.Size = new Size(307, 20);
            valueTextBox.TabIndex = 0;
            //
            // descriptionTextBox
            //
            descriptionTextBox.Enabled = false;
            descriptionTextBox.Location = new Point(12, 12);
            descriptionTextBox.Multiline = true;
            descriptionTextBox.Name = "descriptionTextBox";
            descriptionTextBox.Size = new Size(362, 105);
            descriptionTextBox.TabIndex = 2;
            //
            // VFUserInputDialog
            //
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(386, 185);
            ControlBox = false;
            Controls.Add(descriptionTextBox);
            Controls.Add(valueTextBox);
            Controls.Add(inputLabel);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "VFUserInputDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "VFUserInputDialog";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
