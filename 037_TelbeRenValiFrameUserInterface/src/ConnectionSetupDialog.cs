/*
 * Shows a connection setup's picture above its description, with OK and Cancel buttons that set
 * DialogResult and close the form. The constructor loads both from the given VFConnectionSetup,
 * and GetConnection returns that same object.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Shows how the instruments are to be connected: the picture of the connection setup and its
	/// description (RTF: \par, \b). OK closes with OK, Cancel with Cancel.
	/// </summary>
	public class ConnectionSetupDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox m_pictureBox;
		private System.Windows.Forms.RichTextBox m_descriptionTextBox;
		private System.Windows.Forms.Panel m_buttonPanel;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;

		private VFConnectionSetup m_ConnectionSetup;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connectionSetup">The connection to show.</param>
		/// <param name="tag">Kept in Tag (all callers pass null).</param>
		public ConnectionSetupDialog(VFConnectionSetup connectionSetup, object tag)
		{
			InitializeComponent();
			m_ConnectionSetup = connectionSetup;
			Tag = tag;
			// The picture is zoomed to fill the space left above the description and buttons.
			m_pictureBox.Image = connectionSetup.GetPicture();
			string description = connectionSetup.Description;
			// A null or empty description leaves the box blank; a fragment such as \b Cable\b0
			// becomes {\rtf1\ansi \b Cable\b0}.
			if (!string.IsNullOrEmpty(description))
			{
				// The descriptions are RTF fragments without the document header.
				m_descriptionTextBox.Rtf = description.StartsWith(@"{\rtf") ? description : @"{\rtf1\ansi " + description + "}";
			}
		}

		/// <summary>
		/// Hiding Cancel leaves OK as the only way to close from the buttons.
		/// </summary>
		public bool CancelButtonVisible
		{
			get { return m_cancelButton.Visible; }
			set { m_cancelButton.Visible = value; }
		}

		public VFConnectionSetup GetConnection()
		{
			return m_ConnectionSetup;
		}

		/// <summary>
		/// Close is called as well, because a dialog shown with Show does not close on
		/// DialogResult.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Docked controls are laid out from the last one added, so the button panel takes the
		/// bottom edge first, the description sits above it, and the picture fills what remains.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_pictureBox = new System.Windows.Forms.PictureBox();
			this.m_descriptionTextBox = new System.Windows.Forms.RichTextBox();
			this.m_buttonPanel = new System.Windows.Forms.Panel();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_pictureBox
			// 
			this.m_pictureBox.BackColor = System.Drawing.Color.White;
			this.m_pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_pictureBox.Name = "m_pictureBox";
			this.m_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			// 
			// m_descriptionTextBox
			// 
			this.m_descriptionTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_descriptionTextBox.Name = "m_descriptionTextBox";
			this.m_descriptionTextBox.ReadOnly = true;
			this.m_descriptionTextBox.Size = new System.Drawing.Size(640, 150);
			this.m_descriptionTextBox.TabStop = false;
			// 
			// m_buttonPanel
			// 
			this.m_buttonPanel.Controls.Add(this.m_okButton);
			this.m_buttonPanel.Controls.Add(this.m_cancelButton);
			this.m_buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_buttonPanel.Name = "m_buttonPanel";
			this.m_buttonPanel.Size = new System.Drawing.Size(640, 44);
			// 
			// m_okButton
			// 
			this.m_okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_okButton.Location = new System.Drawing.Point(12, 8);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.Size = new System.Drawing.Size(120, 28);
			this.m_okButton.TabIndex = 0;
			this.m_okButton.Text = "OK";
			this.m_okButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.m_cancelButton.Location = new System.Drawing.Point(508, 8);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(120, 28);
			this.m_cancelButton.TabIndex = 1;
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// ConnectionSetupDialog
			// 
			this.AcceptButton = this.m_okButton;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this.m_pictureBox);
			this.Controls.Add(this.m_descriptionTextBox);
			this.Controls.Add(this.m_buttonPanel);
			this.Name = "ConnectionSetupDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Connection Setup";
			this.m_buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
