/*
 * Shows an array of VFValue objects as editable rows, each with a label holding the value's Name
 * and a text box holding its ToString text. Setting Parameters stores the array and rebuilds the
 * rows on the UI thread. Set writes each box's text back through FromString and closes with OK,
 * while Cancel closes with Abort and writes nothing back. Show and ShowDialog go through
 * VFDialogManager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TelbeRen.ValiFrame.UserInterface;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Form to set up parameters.
	/// </summary>
	public class VFParameterSetupDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button SetButton;
		private System.Windows.Forms.Button AbortButton;
		private System.Windows.Forms.Label ParameterLabel1;
		private System.Windows.Forms.Panel ParameterPanel;
		private System.Windows.Forms.TextBox ParameterValue1TextBox;

		VFValue[] m_Values = null;
		/// <summary>
		/// Rebuilt together with m_Labels on each DisplayValues call, one element per entry of
		/// m_Values at the same index.
		/// </summary>
		TextBox[] m_TextBoxes = null;
		Label[] m_Labels = null;

		private System.ComponentModel.Container components = null;
		public VFParameterSetupDialog()
		{
			InitializeComponent();
		}
		private delegate void VoidDelegate();
		private void DisplayValues()
		{
			if (m_Values == null)
				return;

			// When called from another thread, the method runs itself again on the UI thread
			// through Invoke and then returns.
			if (InvokeRequired)
			{
				Invoke(new VoidDelegate(DisplayValues));
				return;
			}

			// Clearing also removes the designer's template label and text box. They are kept only
			// as the source of position and size for the new rows.
			ParameterPanel.Controls.Clear();

			m_TextBoxes = new TextBox[m_Values.Length];
			m_Labels = new Label[m_Values.Length];

			int curY = m_rowSpace;

			for (int cnt= 0; cnt < m_Values.Length; ++cnt)
			{
				m_TextBoxes[cnt] = new TextBox();
				m_Labels[cnt] = new Label();

				m_Labels[cnt].Location = new System.Drawing.Point(ParameterLabel1.Location.X, curY);
				m_Labels[cnt].Size = ParameterLabel1.Size;
				m_Labels[cnt].Text = m_Values[cnt].Name;

				m_TextBoxes[cnt].Location = new System.Drawing.Point(ParameterValue1TextBox.Location.X, curY);
				m_TextBoxes[cnt].Size = ParameterValue1TextBox.Size;
				m_TextBoxes[cnt].Text = m_Values[cnt].ToString();

				// With m_rowSpace 2 and a template height of 20, rows start at y = 2, 24, 46 and
				// so on. The AutoScroll panel scrolls once the rows pass its height of 142.
				curY += ParameterValue1TextBox.Size.Height + m_rowSpace;

				ParameterPanel.Controls.Add(m_Labels[cnt]);
				ParameterPanel.Controls.Add(m_TextBoxes[cnt]);

				if (ParameterPanel.Size.Height < curY)
					ResizeDialog();
			}
		}
		private int m_rowSpace = 2;
		private void ResizeDialog()
		{
			// The parameter panel scrolls, so the dialog keeps its size.
		}

		private void SetButton_Click(object sender, System.EventArgs e)
		{
			UpdateValues();
			DialogResult = DialogResult.OK;
			Close();
		}

	
		private void UpdateValues()
		{
			for (int cnt = 0; cnt < m_Values.Length; ++cnt)
			{
				// Only values that have a matching text box are written back.
				if (cnt < m_TextBoxes.Length)
					m_Values[cnt].FromString(m_TextBoxes[cnt].Text);
			}
		}

		private void ParameterLabel1_Click(object sender, System.EventArgs e)
		{
		
		}

        /// <summary>
        /// new hides Form.ShowDialog, so only calls made through this type reach VFDialogManager. A
        /// call through a Form reference uses the base method.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return VFDialogManager.GetInstance().ShowDialog(this);
        }

        public new void Show()
        {
            VFDialogManager.GetInstance().Show(this);
        }

		public VFValue[] Parameters
		{
			get
			{
				return m_Values;
			}
			set
			{
				m_Values = value;
				DisplayValues();
			}
		}

		private void AbortButton_Click(object sender, System.EventArgs e)
		{
			// The button is labelled Cancel but the result is Abort, which is the value callers
			// must check for.
			DialogResult = DialogResult.Abort;
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SetButton = new System.Windows.Forms.Button();
            this.AbortButton = new System.Windows.Forms.Button();
            this.ParameterLabel1 = new System.Windows.Forms.Label();
            this.ParameterPanel = new System.Windows.Forms.Panel();
            this.ParameterValue1TextBox = new System.Windows.Forms.TextBox();
            this.ParameterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SetButton
            // 
            this.SetButton.Location = new System.Drawing.Point(9, 160);
            this.SetButton.Name = "SetButton";
            this.SetButton.Size = new System.Drawing.Size(102, 29);
            this.SetButton.TabIndex = 0;
            this.SetButton.Text = "Set";
            this.SetButton.UseVisualStyleBackColor = true;
            this.SetButton.Click += new System.EventHandler(this.SetButton_Click);
            // 
            // AbortButton
            // 
            this.AbortButton.Location = new System.Drawing.Point(157, 161);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(108, 28);
            this.AbortButton.TabIndex = 1;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            this.AbortButton.Click += new System.EventHandler(this.AbortButton_Click);
            // 
            // ParameterLabel1
            // 
            this.ParameterLabel1.Location = new System.Drawing.Point(3, 3);
            this.ParameterLabel1.Name = "ParameterLabel1";
            this.ParameterLabel1.Size = new System.Drawing.Size(170, 17);
            this.ParameterLabel1.TabIndex = 2;
            this.ParameterLabel1.Text = "Parameter Name 1234";
            this.ParameterLabel1.Click += new System.EventHandler(this.ParameterLabel1_Click);
            // 
            // ParameterPanel
            // 
            this.ParameterPanel.AutoScroll = true;
            this.ParameterPanel.Controls.Add(this.ParameterValue1TextBox);
            this.ParameterPanel.Controls.Add(this.ParameterLabel1);
            this.ParameterPanel.Location = new System.Drawing.Point(9, 12);
            this.ParameterPanel.Name = "ParameterPanel";
            this.ParameterPanel.Size = new System.Drawing.Size(256, 142);
            this.ParameterPanel.TabIndex = 3;
            // 
            // ParameterValue1TextBox
            // 
            this.ParameterValue1TextBox.Location = new System.Drawing.Point(179, 0);
            this.ParameterValue1TextBox.Name = "ParameterValue1TextBox";
            this.ParameterValue1TextBox.Size = new System.Drawing.Size(74, 20);
            this.ParameterValue1TextBox.TabIndex = 3;
            this.ParameterValue1TextBox.Text = "Value";
            // 
            // VFParameterSetupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(276, 196);
            this.ControlBox = false;
            this.Controls.Add(this.ParameterPanel);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.SetButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "VFParameterSetupDialog";
            this.Text = "Parameter Setup Dialog";
            this.ParameterPanel.ResumeLayout(false);
            this.ParameterPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
