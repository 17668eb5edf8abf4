/*
 * Shows a connection setup page in an embedded browser, optionally with extra text and a Cancel
 * button below it, and reports the user's choice as a DialogResult. Callers set Url, and
 * AdditionalText if needed, then call ShowDialog, which hands the form to VFDialogManager. OK
 * closes the form with Retry and Cancel closes it with Abort.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFScopeConnectionDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox additionalTextBox;
        private System.Windows.Forms.SplitContainer DescriptionSplitContainer;

        ///<summary>
        ///Required designer variable.
        ///</summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public VFScopeConnectionDialog()
        {
            InitializeComponent();

            // Hides the title-bar buttons, including the close box, so the user answers through OK
            // or Cancel rather than the title bar.
            ControlBox = false;
        }

        #region Variable encapsulators
        public String AdditionalText
        {
            set
            {
                additionalTextBox.Text = value;
                // Null or empty text hides the text box, collapses the lower split panel so the
                // browser fills the area, and hides Cancel, leaving OK as the one button.
                ShowText = !string.IsNullOrEmpty(value);
            }
            get
            {
                return additionalTextBox.Text;
            }
        }

        public String Url
        {
            set
            {
                // Navigation runs asynchronously, so HtmlText may not show the new page right
                // after this setter returns.
                webBrowser1.Navigate(value);
            }
            get
            {
                return webBrowser1.Url.AbsoluteUri;
            }
        }

        public String HtmlText
        {
            get
            {
                return webBrowser1.DocumentText;
            }
        }


        public Boolean ShowText
        {
            set
            {
                additionalTextBox.Visible = value;
                // Collapsing Panel2 gives its space to Panel1, so the browser grows instead of
                // leaving a blank strip.
                DescriptionSplitContainer.Panel2Collapsed = !value;
                cancelButton.Visible = value;
            }
        }
        #endregion

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // The OK button reports Retry, not OK, so callers compare the result against Retry.
            DialogResult = DialogResult.Retry;
            Close();
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        public DialogResult ShowDialog()
        {
            // Hides Form.ShowDialog so the modal display goes through the shared VFDialogManager
            // instance; a call made through a Form-typed reference still reaches the base method
            // instead.
            return VFDialogManager.GetInstance().ShowDialog(this);
        }

        private void VFScopeConnectionDialog_Shown(object sender, EventArgs e)
        {
            // Forces a full reload each time the form is shown, so the page is fetched again
            // rather than served from cache.
            webBrowser1.Refresh(WebBrowserRefreshOption.Completely);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFScopeConnectionDialog));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.additionalTextBox = new System.Windows.Forms.TextBox();
            this.DescriptionSplitContainer = new System.Windows.Forms.SplitContainer();
            this.DescriptionSplitContainer.Panel1.SuspendLayout();
            this.DescriptionSplitContainer.Panel2.SuspendLayout();
            this.DescriptionSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowNavigation = false;
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(562, 370);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;

            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.okButton.Location = new System.Drawing.Point(12, 448);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(175, 36);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(399, 448);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(175, 36);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);

            // 
            // additionalTextBox
            // 
            this.additionalTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.additionalTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.additionalTextBox.Location = new System.Drawing.Point(0, 0);
            this.additionalTextBox.Multiline = true;
            this.additionalTextBox.Name = "additionalTextBox";
            this.additionalTextBox.ScrollBars = ScrollBars.Vertical;
            this.additionalTextBox.Size = new System.Drawing.Size(562, 56);
            this.additionalTextBox.TabIndex = 1;

            // 
            // DescriptionSplitContainer
            // 
            this.DescriptionSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DescriptionSplitContainer.Location = new System.Drawing.Point(12, 12);
            this.DescriptionSplitContainer.Name = "DescriptionSplitContainer";
            this.DescriptionSplitContainer.Orientation = Orientation.Horizontal;
            this.DescriptionSplitContainer.Panel1.Controls.Add(this.webBrowser1);
            // 
            // DescriptionSplitContainer.Panel2
            // 
            this.DescriptionSplitContainer.Panel2.Controls.Add(this.additionalTextBox);

            this.DescriptionSplitContainer.Size = new System.Drawing.Size(562, 430);
            this.DescriptionSplitContainer.SplitterDistance = 370;
            this.DescriptionSplitContainer.TabIndex = 0;
            // 
            // VFScopeConnectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 496);
            this.Controls.Add(this.DescriptionSplitContainer);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "VFScopeConnectionDialog";
            this.Text = "Connection Setup";
            this.Shown += new System.EventHandler(this.VFScopeConnectionDialog_Shown);
            this.DescriptionSplitContainer.Panel1.ResumeLayout(false);
            this.DescriptionSplitContainer.Panel2.ResumeLayout(false);
            this.DescriptionSplitContainer.Panel2.PerformLayout();
            this.DescriptionSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
