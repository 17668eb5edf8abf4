using System;
using System.Windows.Forms;
using TelbeRen.Controls;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Asks the operator for a decision. OK raises Green, Not OK Red and Abort Cancel through the
	/// DialogButtonEvent, then the form closes; PerformClick does the same for any button, from any
	/// thread. The form can be shown again for the next decision.
	/// Calls from other threads are passed to the form's thread while it has a window; a closed
	/// form has none until it is shown again, and the setters then write directly.
	/// </summary>
	public class VFSynchronizedUserDecisionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_textBox;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_notOkButton;
		private System.Windows.Forms.Button m_abortButton;

		private DialogButtonEvent m_ButtonEvent;

		private delegate void ButtonDelegate(ButtonE button);

		public VFSynchronizedUserDecisionForm(DialogButtonEvent buttonEvent)
		{
			InitializeComponent();
			m_ButtonEvent = buttonEvent;
		}

		/// <summary>
		/// Hides Form.ShowDialog so that the form goes through VFDialogManager.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			return VFDialogManager.GetInstance().ShowDialog(this);
		}

		public void SetTitle(string title)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new StringDelegate(SetTitle), title);
				return;
			}
			Text = title;
		}

		public void SetText(string text)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new StringDelegate(SetText), text);
				return;
			}
			m_textBox.Text = text;
		}

		public void SetOkButtonText(string text)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new StringDelegate(SetOkButtonText), text);
				return;
			}
			m_okButton.Text = text;
		}

		public void SetNotOkButtonText(string text)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new StringDelegate(SetNotOkButtonText), text);
				return;
			}
			m_notOkButton.Text = text;
		}

		public string GetOkButtonText()
		{
			return m_okButton.Text;
		}

		public string GetNotOkButtonText()
		{
			return m_notOkButton.Text;
		}

		public string GetText()
		{
			return m_textBox.Text;
		}

		/// <summary>
		/// Reports the button as if the operator had pressed it, and closes the form.
		/// </summary>
		public void PerformClick(ButtonE button)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new ButtonDelegate(PerformClick), button);
				return;
			}
			if (m_ButtonEvent != null)
			{
				m_ButtonEvent(button);
			}
			Close();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			PerformClick(ButtonE.Green);
		}

		private void NotOkButton_Click(object sender, EventArgs e)
		{
			PerformClick(ButtonE.Red);
		}

		private void AbortButton_Click(object sender, EventArgs e)
		{
			PerformClick(ButtonE.Cancel);
		}

		private void InitializeComponent()
		{
			this.m_textBox = new System.Windows.Forms.TextBox();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_notOkButton = new System.Windows.Forms.Button();
			this.m_abortButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_textBox
			// 
			this.m_textBox.Location = new System.Drawing.Point(12, 12);
			this.m_textBox.Multiline = true;
			this.m_textBox.Name = "m_textBox";
			this.m_textBox.ReadOnly = true;
			this.m_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.m_textBox.Size = new System.Drawing.Size(400, 120);
			this.m_textBox.TabIndex = 3;
			this.m_textBox.TabStop = false;
			// 
			// m_okButton
			// 
			this.m_okButton.Location = new System.Drawing.Point(12, 142);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.Size = new System.Drawing.Size(120, 28);
			this.m_okButton.TabIndex = 0;
			this.m_okButton.Text = "OK";
			this.m_okButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// m_notOkButton
			// 
			this.m_notOkButton.Location = new System.Drawing.Point(152, 142);
			this.m_notOkButton.Name = "m_notOkButton";
			this.m_notOkButton.Size = new System.Drawing.Size(120, 28);
			this.m_notOkButton.TabIndex = 1;
			this.m_notOkButton.Text = "Not OK";
			this.m_notOkButton.Click += new System.EventHandler(this.NotOkButton_Click);
			// 
			// m_abortButton
			// 
			this.m_abortButton.Location = new System.Drawing.Point(292, 142);
			this.m_abortButton.Name = "m_abortButton";
			this.m_abortButton.Size = new System.Drawing.Size(120, 28);
			this.m_abortButton.TabIndex = 2;
			this.m_abortButton.Text = "Abort";
			this.m_abortButton.Click += new System.EventHandler(this.AbortButton_Click);
			// 
			// VFSynchronizedUserDecisionForm
			// 
			this.ClientSize = new System.Drawing.Size(424, 182);
			// Only the buttons close the form, so every decision reaches the procedure.
			this.ControlBox = false;
			this.Controls.Add(this.m_textBox);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_notOkButton);
			this.Controls.Add(this.m_abortButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "VFSynchronizedUserDecisionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Decision";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
