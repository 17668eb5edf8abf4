using System;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.Controls;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Asks the operator for an action and waits for the button. The button (or
	/// PerformActionButtonClick from any thread) sets the event the procedure waits on and closes
	/// the form. The setters may be called from any thread.
	/// Calls from other threads are passed to the form's thread while it has a window; a closed
	/// form has none until it is shown again, and the setters then write directly.
	/// </summary>
	public class VFSynchronizedUserActionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_textBox;
		private System.Windows.Forms.Button m_actionButton;

		/// <summary>
		/// Set when the action button is pressed.
		/// </summary>
		private AutoResetEvent m_ActionEvent;

		public VFSynchronizedUserActionForm(AutoResetEvent actionEvent)
		{
			InitializeComponent();
			m_ActionEvent = actionEvent;
		}

		/// <summary>
		/// Hides Form.ShowDialog so that the form goes through VFDialogManager.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			return VFDialogManager.GetInstance().ShowDialog(this);
		}

		public void SetButtonText(string text)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new StringDelegate(SetButtonText), text);
				return;
			}
			m_actionButton.Text = text;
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

		public void AppendText(string text)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new StringDelegate(AppendText), text);
				return;
			}
			m_textBox.AppendText(text);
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

		public void SetButtonEnableState(bool state)
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new BoolDelegate(SetButtonEnableState), state);
				return;
			}
			m_actionButton.Enabled = state;
		}

		public string GetButtonText()
		{
			return m_actionButton.Text;
		}

		public string GetText()
		{
			return m_textBox.Text;
		}

		public void PerformActionButtonClick()
		{
			if (InvokeRequired && IsHandleCreated)
			{
				Invoke(new VoidDelegate(PerformActionButtonClick));
				return;
			}
			ActionButton_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// The event is set before Close, so the waiting procedure goes on even when the form was
		/// never shown.
		/// </summary>
		private void ActionButton_Click(object sender, EventArgs e)
		{
			lock (this)
			{
				if (m_ActionEvent != null)
				{
					m_ActionEvent.Set();
				}
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void InitializeComponent()
		{
			this.m_textBox = new System.Windows.Forms.TextBox();
			this.m_actionButton = new System.Windows.Forms.Button();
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
			this.m_textBox.TabIndex = 1;
			this.m_textBox.TabStop = false;
			// 
			// m_actionButton
			// 
			this.m_actionButton.Location = new System.Drawing.Point(162, 142);
			this.m_actionButton.Name = "m_actionButton";
			this.m_actionButton.Size = new System.Drawing.Size(100, 28);
			this.m_actionButton.TabIndex = 0;
			this.m_actionButton.Text = "OK";
			this.m_actionButton.Click += new System.EventHandler(this.ActionButton_Click);
			// 
			// VFSynchronizedUserActionForm
			// 
			this.AcceptButton = this.m_actionButton;
			this.ClientSize = new System.Drawing.Size(424, 182);
			// Only the action button closes the form, so the waiting procedure is always released.
			this.ControlBox = false;
			this.Controls.Add(this.m_textBox);
			this.Controls.Add(this.m_actionButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "VFSynchronizedUserActionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Action";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
