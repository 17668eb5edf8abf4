/*
 * Builds a message box from the standard MessageBox arguments: an icon, a wrapping label and one
 * button per answer, with the form sized to fit the text. The static Show methods create a box and
 * call its ShowDialog. That ShowDialog is hidden with new, so the box goes to VFDialogManager,
 * which lets a host answer it or shows it on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Message box as a form of its own, so that VFDialogManager can route it like every other
	/// dialog (a host sees MessageText and MessageBoxButtons and answers with DialogResult).
	/// </summary>
	public class VFMessageBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox m_iconPictureBox;
		private System.Windows.Forms.Label m_messageLabel;
		private System.Windows.Forms.FlowLayoutPanel m_buttonPanel;

		private string m_MessageText;
		private MessageBoxButtons m_MessageBoxButtons;

		public VFMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			InitializeComponent();
			m_MessageText = text;
			m_MessageBoxButtons = buttons;
			Text = caption;
			m_messageLabel.Text = text;
			// For MessageBoxIcon.None GetSystemIcon returns null, and the picture box stays empty.
			Icon systemIcon = GetSystemIcon(icon);
			if (systemIcon != null)
			{
				m_iconPictureBox.Image = systemIcon.ToBitmap();
			}
			AddButtons(buttons, defaultButton);
			// The box grows with the text (up to 420 pixels wide) and the buttons.
			Size textSize = m_messageLabel.GetPreferredSize(new Size(420, 0));
			// The label starts at x 56. For a text 300 wide and 15 high with two buttons, the
			// width is max(300+68, 2*81+12) = 368 and the height is max(15, 32)+24+41 = 97.
			ClientSize = new Size(Math.Max(textSize.Width + 68, m_buttonPanel.Controls.Count * 81 + 12),
				Math.Max(textSize.Height, 32) + 24 + m_buttonPanel.Height);
		}

		public string MessageText
		{
			get { return m_MessageText; }
		}

		public MessageBoxButtons MessageBoxButtons
		{
			get { return m_MessageBoxButtons; }
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			VFMessageBox messageBox = new VFMessageBox(text, caption, buttons, icon, defaultButton);
			// messageBox is typed VFMessageBox, so this calls the hiding ShowDialog below and not
			// Form.ShowDialog.
			return messageBox.ShowDialog();
		}

		/// <summary>
		/// Hides Form.ShowDialog so that the box goes through VFDialogManager.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			// The manager calls ShowDialog through a Form reference, so this does not recurse.
			return VFDialogManager.GetInstance().ShowDialog(this);
		}

		private static Icon GetSystemIcon(MessageBoxIcon icon)
		{
			// Error and Stop share the value of Hand, Warning that of Exclamation, and Information
			// that of Asterisk, so these four cases cover them too.
			switch (icon)
			{
				case MessageBoxIcon.Hand: return SystemIcons.Hand;
				case MessageBoxIcon.Question: return SystemIcons.Question;
				case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
				case MessageBoxIcon.Asterisk: return SystemIcons.Asterisk;
				default: return null;
			}
		}

		/// <summary>
		/// One button per answer of the MessageBoxButtons value, in the order a MessageBox shows
		/// them. Each button closes the box with its DialogResult.
		/// </summary>
		private void AddButtons(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
		{
			DialogResult[] results;
			switch (buttons)
			{
				case MessageBoxButtons.OKCancel: results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
				case MessageBoxButtons.AbortRetryIgnore: results = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
				case MessageBoxButtons.YesNoCancel: results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				case MessageBoxButtons.YesNo: results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
				case MessageBoxButtons.RetryCancel: results = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }; break;
				// OK and any value not listed get the single OK button.
				default: results = new DialogResult[] { DialogResult.OK }; break;
			}
			// Button1 = 0, Button2 = 0x100, Button3 = 0x200
			int defaultIndex = Math.Min((int)defaultButton / 0x100, results.Length - 1);
			// The panel flows right to left, so the last answer is added first.
			for (int i = results.Length - 1; i >= 0; i--)
			{
				Button button = new Button();
				// Because the button has a DialogResult, a click closes a modally shown box with
				// that result and needs no handler.
				button.DialogResult = results[i];
				// The caption is the enum name, for example Yes, Abort or Cancel.
				button.Text = results[i].ToString();
				button.Size = new Size(75, 23);
				m_buttonPanel.Controls.Add(button);
				// Example: Button3 with YesNo gives 0x200/0x100 = 2, which is clamped to 1, so No
				// becomes the default button.
				if (i == defaultIndex)
				{
					AcceptButton = button;
					ActiveControl = button;
				}
				// Escape picks Cancel. A single OK button also answers Escape. AbortRetryIgnore
				// and YesNo have no cancel button.
				if (results[i] == DialogResult.Cancel || results.Length == 1)
				{
					CancelButton = button;
				}
			}
		}

		private void InitializeComponent()
		{
			this.m_iconPictureBox = new System.Windows.Forms.PictureBox();
			this.m_messageLabel = new System.Windows.Forms.Label();
			this.m_buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// m_iconPictureBox
			// 
			this.m_iconPictureBox.Location = new System.Drawing.Point(12, 12);
			this.m_iconPictureBox.Name = "m_iconPictureBox";
			this.m_iconPictureBox.Size = new System.Drawing.Size(32, 32);
			// 
			// m_messageLabel
			// 
			this.m_messageLabel.AutoSize = true;
			this.m_messageLabel.Location = new System.Drawing.Point(56, 12);
			this.m_messageLabel.MaximumSize = new System.Drawing.Size(420, 0);
			this.m_messageLabel.Name = "m_messageLabel";
			// 
			// m_buttonPanel
			// 
			this.m_buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.m_buttonPanel.Name = "m_buttonPanel";
			this.m_buttonPanel.Padding = new System.Windows.Forms.Padding(6);
			this.m_buttonPanel.Size = new System.Drawing.Size(300, 41);
			// 
			// VFMessageBox
			// 
			this.ClientSize = new System.Drawing.Size(300, 100);
			this.Controls.Add(this.m_messageLabel);
			this.Controls.Add(this.m_iconPictureBox);
			this.Controls.Add(this.m_buttonPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VFMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
