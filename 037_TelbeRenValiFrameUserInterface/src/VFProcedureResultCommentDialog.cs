/*
 * Shows an existing comment in a multiline text box and returns the edited text through Comment.
 * The constructor splits the incoming text on '\n' into the box's lines. Clicking the button,
 * which also closes the dialog with OK, joins the lines back with '\n' into Comment.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// The form allows to enter a comment that is stored within the procedure result database.
	/// </summary>
	public class VFProcedureResultCommentDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_commentText;
		private System.Windows.Forms.Button m_buttonUpdateComment;

		/// <summary>
		/// Returns the comment after the user has closed the dialog. The comment can contain up to 2048 characters.
		/// </summary>
		public string Comment
		{
			get { return m_comment; }
		}

		private System.ComponentModel.Container components = null;
		private string m_comment = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="commentDefaultText">Current procedure result comment (shown when clicking on 'Result Comment' button).</param>
		public VFProcedureResultCommentDialog(string commentDefaultText)
		{
			InitializeComponent();

			// Splitting by hand into Lines turns each '\n' into a line break, e.g. "a\nb\n" gives
			// lines "a", "b" and an empty last line.
			int index = commentDefaultText.IndexOf('\n');
			ArrayList l = new ArrayList();
			if (index >= 0)
			{
				while (index >= 0)
				{
					l.Add(commentDefaultText.Substring(0, index));
					commentDefaultText = commentDefaultText.Remove(0, index + 1);
					index = commentDefaultText.IndexOf('\n');
				}
			}
			l.Add(commentDefaultText);

			string[] text = new string[l.Count];
			for (int i = 0; i < l.Count; i++)
			{
				text[i] = (string)l[i];
			}
			m_commentText.Lines = text;
			// Until the button is clicked, Comment holds the box's Text, whose line breaks are the
			// box's own separator rather than '\n'.
			m_comment = m_commentText.Text;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFProcedureResultCommentDialog));
			this.m_commentText = new System.Windows.Forms.TextBox();
			this.m_buttonUpdateComment = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_commentText
			// 
			this.m_commentText.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_commentText.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.m_commentText.Location = new System.Drawing.Point(0, 0);
			this.m_commentText.Multiline = true;
			this.m_commentText.Name = "m_commentText";
			this.m_commentText.ScrollBars = ScrollBars.Both;
			this.m_commentText.Size = new System.Drawing.Size(528, 256);
			this.m_commentText.TabIndex = 0;
			this.m_commentText.WordWrap = false;
			// 
			// m_buttonUpdateComment
			// 
			this.m_buttonUpdateComment.BackColor = System.Drawing.SystemColors.Control;
			this.m_buttonUpdateComment.Cursor = System.Windows.Forms.Cursors.Hand;
			this.m_buttonUpdateComment.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_buttonUpdateComment.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_buttonUpdateComment.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.m_buttonUpdateComment.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_buttonUpdateComment.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_buttonUpdateComment.Location = new System.Drawing.Point(0, 256);
			this.m_buttonUpdateComment.Name = "m_buttonUpdateComment";
			this.m_buttonUpdateComment.Size = new System.Drawing.Size(528, 37);
			this.m_buttonUpdateComment.TabIndex = 1;
			this.m_buttonUpdateComment.Text = "Update Comment in Database";
			this.m_buttonUpdateComment.UseVisualStyleBackColor = false;
			this.m_buttonUpdateComment.Click += new System.EventHandler(this.ButtonUpdateCommentClick);
			// 
			// VFProcedureResultCommentDialog
			// 
			this.ClientSize = new System.Drawing.Size(528, 293);
			this.Controls.Add(this.m_buttonUpdateComment);
			this.Controls.Add(this.m_commentText);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VFProcedureResultCommentDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Procedure Result Comment Form   (max. 2048 characters)";
			this.Load += new System.EventHandler(this.VFProcedureResultCommentDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private void VFProcedureResultCommentDialog_Load(object sender, EventArgs e)
		{
			this.Hide();
			this.Show();
			m_commentText.Select(0, 0);
			// Selects the whole prefilled comment once the form has loaded.
			m_commentText.Select(0, m_commentText.Text.Length);
			m_commentText.ScrollToCaret();
		}

		/// <summary>
		/// Rebuilds Comment with single '\n' breaks, e.g. lines "a", "b" give "a\nb".
		/// </summary>
		private void ButtonUpdateCommentClick(object sender, EventArgs e)
		{
			m_comment = "";
			for (int i = 0; i < m_commentText.Lines.Length; i++)
			{
				if (i > 0)
					m_comment += "\n";
				m_comment += m_commentText.Lines[i];
			}
		}
	}
}
