/*
 * Shows a caption, a message and a text box. ShowDialog is hidden with new, so the dialog goes
 * through VFDialogManager. OK and Cancel carry their DialogResult, so a click closes the modal
 * form without a handler.
 */
using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Asks the operator for the data a prompt of the scope application requires. OK returns OK
	/// with the entry in InputData and is refused (disabled) while the entry is empty; Cancel
	/// returns Cancel.
	/// </summary>
	public class VFScopeDataInputDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_messageLabel;
		private System.Windows.Forms.TextBox m_inputTextBox;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;

		public VFScopeDataInputDialog(string caption, string message)
		{
			InitializeComponent();
			Text = caption;
			m_messageLabel.Text = message;
		}

		private void InputTextBox_TextChanged(object sender, EventArgs e)
		{
			// Any character, even a single space, enables OK; clearing the box disables it again.
			m_okButton.Enabled = m_inputTextBox.Text.Length > 0;
		}

		public string InputData
		{
			get { return m_inputTextBox.Text; }
		}

		/// <summary>
		/// Hides Form.ShowDialog so that the dialog goes through VFDialogManager.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			// A host that takes the dialog must set DialogResult itself.
			return VFDialogManager.GetInstance().ShowDialog(this);
		}

		private void InitializeComponent()
		{
			this.m_messageLabel = new System.Windows.Forms.Label();
			this.m_inputTextBox = new System.Windows.Forms.TextBox();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_messageLabel
			// 
			this.m_messageLabel.Location = new System.Drawing.Point(12, 12);
			this.m_messageLabel.Name = "m_messageLabel";
			this.m_messageLabel.Size = new System.Drawing.Size(400, 90);
			// 
			// m_inputTextBox
			// 
			this.m_inputTextBox.Location = new System.Drawing.Point(12, 108);
			this.m_inputTextBox.Name = "m_inputTextBox";
			this.m_inputTextBox.Size = new System.Drawing.Size(400, 20);
			this.m_inputTextBox.TabIndex = 0;
			this.m_inputTextBox.TextChanged += new System.EventHandler(this.InputTextBox_TextChanged);
			// 
			// m_okButton
			// 
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Enabled = false;
			this.m_okButton.Location = new System.Drawing.Point(232, 140);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.Size = new System.Drawing.Size(85, 26);
			this.m_okButton.TabIndex = 1;
			this.m_okButton.Text = "OK";
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(327, 140);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(85, 26);
			this.m_cancelButton.TabIndex = 2;
			this.m_cancelButton.Text = "Cancel";
			// 
			// VFScopeDataInputDialog
			// 
			this.AcceptButton = this.m_okButton;
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(424, 178);
			this.Controls.Add(this.m_messageLabel);
			this.Controls.Add(this.m_inputTextBox);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VFScopeDataInputDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
