/*
 * Shows generated HTML pages in one or two WebBrowser controls placed side by side in a
 * SplitContainer; the second pane stays collapsed until ShowSecondaryBrowser is called. Each
 * public method other than the constructor checks InvokeRequired and re-runs itself through
 * Invoke, so other threads can drive the viewer while controls are touched only on the UI thread.
 * LoadHtml and RefreshContent hold the lock object passed to the constructor. Save, Print and
 * Print preview act on the main pane alone, or on a merged page when both panes are visible. For
 * the merged page, JoinViewer writes a temp file, the main browser navigates to it, and a one-shot
 * DocumentCompleted handler opens the dialog and then navigates back to the file last given to
 * LoadHtml.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    public class VFHtmlForm : System.Windows.Forms.Form
    {
        #region Variable Declaration

        /// <summary>
        /// True while the second pane is visible; it switches Save, Print and Print preview to the
        /// merged page and makes RefreshContent refresh both panes.
        /// </summary>
        private bool m_ShowSecondaryBrowser = false;

        /// <summary>
        /// Supplied by the caller and held in LoadHtml and RefreshContent; it must not be null,
        /// since lock on a null reference throws ArgumentNullException.
        /// </summary>
        private object m_FileAccessLock = null;

        #endregion

        // The form that will display the HTML file
        #region Form Elements

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;

        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.WebBrowser mainWebBrowser;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.WebBrowser secondaryWebBrowser;

        /// <summary>
        /// Recorded by LoadHtml so the print and save handlers can return the main pane to it after
        /// showing the merged page.
        /// </summary>
        private string mainWebBrowserFile = "";

        #endregion

        #region Refresh

        private readonly object m_RefreshLock = new object();

        #endregion

        #region Constructor

        public VFHtmlForm(object fileAccessLock)
        {
            // Must run first, because every later call in the constructor uses controls it
            // creates.
            InitializeComponent();

            SetDefaultWindowSize();
            SetDefaultLocation();

            // Before any page loads, DocumentText is empty, so this disables Save and both print
            // items; the DocumentCompleted hook below checks again after each load.
            UpdateForm();

            mainWebBrowser.Focus();
            // Panel colors mark the focused browser: Highlight behind it and Control behind the
            // other.
            mainWebBrowser.GotFocus += HighlightMainBrowser;
            secondaryWebBrowser.GotFocus += HighlightSecondaryBrowser;
            mainWebBrowser.DocumentCompleted += delegate { UpdateForm(); };

            HideSecondaryBrowser();

            m_FileAccessLock = fileAccessLock;
        }

        #endregion

        #region GUI Appearance

        private void HighlightMainBrowser(object sender, System.EventArgs args)
        {
            splitContainer.Panel1.BackColor = SystemColors.Highlight;
            splitContainer.Panel2.BackColor = SystemColors.Control;
        }

        private void HighlightSecondaryBrowser(object sender, System.EventArgs args) 
        {
            splitContainer.Panel1.BackColor = SystemColors.Control;
            splitContainer.Panel2.BackColor = SystemColors.Highlight;
        }

        public void ShowSecondaryBrowser() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    ShowSecondaryBrowser();
                }));
                return;
            }

            // The splitter goes to half the container width (e.g. 596 gives 298), and the form
            // then widens to its screen's full working area.
            splitContainer.Panel2Collapsed = false;
            splitContainer.Panel2.Show();
            splitContainer.SplitterDistance = splitContainer.Size.Width / 2;
            m_ShowSecondaryBrowser = true;

            // Service mode/expert mode
            Screen screen = Screen.FromControl(this);
            Rectangle workingArea = screen.WorkingArea;
            Width = workingArea.Width;
            Height = workingArea.Height;
        }       
        
        public void HideSecondaryBrowser() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    HideSecondaryBrowser();
                }));
                return;
            }

            // Only collapses the pane; the form keeps the full-screen width that
            // ShowSecondaryBrowser gave it.
            splitContainer.Panel2Collapsed = true;
            splitContainer.Panel2.Hide();
            m_ShowSecondaryBrowser = false;
        }

        private void UpdateForm()
        {
            if (isContentAvailable()) {
                saveToolStripMenuItem.Enabled = true;
                printPreviewToolStripMenuItem.Enabled = true;
                printToolStripMenuItem.Enabled = true;
            } else {
                saveToolStripMenuItem.Enabled = false;
                printPreviewToolStripMenuItem.Enabled = false;
                printToolStripMenuItem.Enabled = false;
            }
        }

        private bool isContentAvailable()
        {
            // Checks only the main pane; the secondary pane's content does not enable the menu
            // items.
            if (mainWebBrowser.DocumentText == System.String.Empty)
                return false;
            return true;
        }

        // Half of the screen width, full screen height
        public void SetDefaultWindowSize() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    SetDefaultWindowSize();
                }));
                return;
            }

            Screen screen = Screen.FromControl(this);
            Rectangle workingArea = screen.WorkingArea;
            // Half the working-area width by its full height, e.g. a 1920 by 1040 working area
            // gives a form of 960 by 1040.
            Width = workingArea.Width / 2;
            Height = workingArea.Height;
        }

        // Default Location, top-left corner
        public void SetDefaultLocation() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    SetDefaultLocation();
                }));
                return;
            }

            Screen screen = Screen.FromControl(this);
            // Uses the screen's full Bounds rather than its WorkingArea, so the form goes to the
            // screen's top-left corner.
            Rectangle workingArea = screen.Bounds;
            SetDesktopLocation(workingArea.X, workingArea.Y);
        }

        #endregion

        #region HTML File

        public void LoadHtml(string htmlFile)
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    LoadHtml(htmlFile);
                }));
                return;
            }

            // A null path is ignored; System.Uri needs an absolute path or URI and throws
            // UriFormatException for a relative string.
            if (htmlFile != null) { 
                // The lock covers recording the path and starting navigation; WebBrowser loads
                // asynchronously, so the page may still be loading after the lock is released.
                lock(m_FileAccessLock) { 
                    mainWebBrowserFile = htmlFile;
                    System.Uri uri = new System.Uri(htmlFile);
                    mainWebBrowser.Url = uri;
                }
                UpdateForm();                
            }
        }

        public void LoadHtmlSecondary(string htmlFile)
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    LoadHtmlSecondary(htmlFile);
                }));
                return;
            }

            // Unlike LoadHtml, this takes no lock and records no path; after a merged print or
            // save, only the main pane is navigated back.
            if (htmlFile != null) { 
                System.Uri uri = new System.Uri(htmlFile);
                secondaryWebBrowser.Url = uri;
                UpdateForm();
            }
        }

        public void RefreshContent() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    RefreshContent();
                }));
                return;
            }

            lock(m_FileAccessLock) {
                System.Drawing.Point originScroll = mainWebBrowser.AutoScrollOffset;
                // IfExpired lets the browser reuse a cached copy that has not expired; the scroll
                // offset is captured before and written back after.
                mainWebBrowser.Refresh(WebBrowserRefreshOption.IfExpired);
                mainWebBrowser.AutoScrollOffset = originScroll;
                if (m_ShowSecondaryBrowser)
                    secondaryWebBrowser.Refresh(WebBrowserRefreshOption.IfExpired);
            }
            
        }

        public void StopRefresh() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    StopRefresh();
                }));
                return;
            }

            // Cancels pending loads in both panes, including a hidden secondary pane.
            mainWebBrowser.Stop();
            secondaryWebBrowser.Stop();
        }

        #endregion

        #region Show/Hide/Close

        public void ShowHtmlViewer() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    // ShowDialog is modal and returns only when the form closes, and Invoke waits
                    // for it, so a calling thread stays blocked until then.
                    ShowDialog();
                }));
                return;
            }

            ShowDialog();
        }
        
        public void HideHtmlViewer() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    HideHtmlViewer();
                }));
                return;
            }

            Hide();
        }

        public void CloseHtmlViewer() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    CloseHtmlViewer();
                }));
                return;
            }

            // Routine as closed for close button
            Close();
        }

        /// <summary>
        /// Disposes both browsers when the form closes, then lets the base class raise Closed.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    OnClosed(e);
                }));
                return;
            }

            if (mainWebBrowser != null)
            {
                mainWebBrowser.Dispose();
            }
            if (secondaryWebBrowser != null)
            {
                secondaryWebBrowser.Dispose();
            }
            base.OnClosed(e);
        }

        private void closeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        #endregion

        #region Printing/Saving

        /// <summary>
        /// Takes the same path as the Print menu item; the handler ignores sender and event
        /// arguments, so null is passed for both.
        /// </summary>
        public void Print() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    printToolStripMenuItem_Click(null, null);
                }));
                return;
            }

            printToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Same pattern as Print, ending in the print preview handler.
        /// </summary>
        public void PrintPreview() 
        {
            if(InvokeRequired) {
                Invoke(new MethodInvoker(delegate
                {
                    printPreviewToolStripMenuItem_Click(null, null);
                }));
                return;
            }

            printPreviewToolStripMenuItem_Click(null, null);
        }

        // Connected to menus in this particular form
        private void printPreviewToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // With a single pane, the browser's own dialog works on the page it currently shows.
            if (m_ShowSecondaryBrowser == false)
            {
                mainWebBrowser.ShowPrintPreviewDialog();
            }
            else 
            {
                // Every merged action reuses this one file in Temp and overwrites the previous
                // merge.
                string tempFileName = "tempPrintSave.html";                
                string fileString = string.Format("{0}\\{1}", TelbeRen.ValiFrame.Base.VFDirectories.GetDirectory("Temp"), tempFileName);
                
                JoinViewer(fileString);

                // Subscribed before Navigate so that this load's completion reaches the handler,
                // which unsubscribes itself after one run.
                mainWebBrowser.DocumentCompleted += mainWebBrowser_DocumentPrintPreview;
                mainWebBrowser.Navigate(fileString);                
            }            
        }

        /// <summary>
        /// Same flow as Print preview, ending in the print dialog instead.
        /// </summary>
        private void printToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (m_ShowSecondaryBrowser == false)
            {
                mainWebBrowser.ShowPrintDialog();
            }
            else
            {
                string tempFileName = "tempPrintSave.html";
                string fileString = string.Format("{0}\\{1}", TelbeRen.ValiFrame.Base.VFDirectories.GetDirectory("Temp"), tempFileName);
                
                JoinViewer(fileString);

                mainWebBrowser.DocumentCompleted += mainWebBrowser_DocumentPrint;
                mainWebBrowser.Navigate(fileString);
            }
        }

        /// <summary>
        /// Same flow again, ending in the browser's Save As dialog, so with both panes shown the
        /// merged page is what gets saved.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (m_ShowSecondaryBrowser == false)
            {
                mainWebBrowser.ShowSaveAsDialog();
            }
            else
            {
                string tempFileName = "tempPrintSave.html";                
                string fileString = string.Format("{0}\\{1}", TelbeRen.ValiFrame.Base.VFDirectories.GetDirectory("Temp"), tempFileName);

                JoinViewer(fileString);

                mainWebBrowser.DocumentCompleted += mainWebBrowser_DocumentSave;
                mainWebBrowser.Navigate(fileString);
            }
        }

        /// <summary>
        /// Merges both panes into one page: the main pane's head, its body wrapped in a div, an
        /// empty div with id "newpage", then the secondary pane's body in a div. The result is
        /// written to fileNamePath, replacing any existing file. Only the main pane's head is kept,
        /// so styles from the secondary page are not carried over.
        /// </summary>
        private void JoinViewer(string fileNamePath) 
        {
            System.Windows.Forms.HtmlDocument document = mainWebBrowser.Document;
            System.Windows.Forms.HtmlDocument document2 = secondaryWebBrowser.Document;

            string body1 = document.Body.InnerHtml;
            string head = "";

            System.Windows.Forms.HtmlElementCollection headers = document.GetElementsByTagName("head");
            // If more than one head element is returned, the last one wins.
            foreach (System.Windows.Forms.HtmlElement header in headers) {
                head = header.OuterHtml;
            }

            string body2 = document2.Body.InnerHtml;

            // String Writer contains html.
            using (System.IO.StringWriter stringWriter = new System.IO.StringWriter()) {
                using (System.Web.UI.HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter(stringWriter)) {

                    htmlWriter.BeginRender();

                    htmlWriter.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Html);            
            
                    htmlWriter.Write(head);
            
                    htmlWriter.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Body);

                    htmlWriter.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Div);
                    htmlWriter.Write(body1);
                    htmlWriter.RenderEndTag();

                    // Add a new page to the viewer
                    htmlWriter.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, "newpage");
                    htmlWriter.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Div);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Div);
                    htmlWriter.Write(body2);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderEndTag(); // body close
                    htmlWriter.RenderEndTag(); // html close

                    htmlWriter.EndRender();
               
                }
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileNamePath)) {
                    // TextWriter.Write(object) writes the StringWriter's ToString, which is the
                    // whole rendered markup.
                    sw.Write(stringWriter);
                }
            }
        }

        /// <summary>
        /// Runs once the merged page has loaded. It opens the dialog on that page, removes itself
        /// so later loads do not reopen it, and navigates back to the file given to LoadHtml.
        /// </summary>
        private void mainWebBrowser_DocumentPrintPreview(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            mainWebBrowser.ShowPrintPreviewDialog();
            mainWebBrowser.DocumentCompleted -= mainWebBrowser_DocumentPrintPreview;
            mainWebBrowser.Navigate(mainWebBrowserFile);
        }
        /// <summary>
        /// Same one-shot pattern as the preview handler, using the print dialog.
        /// </summary>
        private void mainWebBrowser_DocumentPrint(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {            
            mainWebBrowser.ShowPrintDialog();
            mainWebBrowser.DocumentCompleted -= mainWebBrowser_DocumentPrint;
            mainWebBrowser.Navigate(mainWebBrowserFile);
        }
        /// <summary>
        /// Same one-shot pattern, using the Save As dialog.
        /// </summary>
        private void mainWebBrowser_DocumentSave(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {            
            mainWebBrowser.ShowSaveAsDialog();
            mainWebBrowser.DocumentCompleted -= mainWebBrowser_DocumentSave;
            mainWebBrowser.Navigate(mainWebBrowserFile);
        }

        #endregion

        #region Form generated code

        /// <summary>
        /// Releases designer components; the two browsers are disposed separately in OnClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent

        /// <summary>
        /// Designer layout: the main browser fills Panel1 and the secondary browser fills Panel2 of
        /// the split container. The File menu holds Save (Ctrl+S), Print preview, Print (Ctrl+P)
        /// and Close (Ctrl+Shift+C). UpdateForm later toggles the first three.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFHtmlForm));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.mainWebBrowser = new System.Windows.Forms.WebBrowser();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.secondaryWebBrowser = new System.Windows.Forms.WebBrowser();
            this.menuStrip.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(596, 24);
            this.menuStrip.TabIndex = 3;
            this.menuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.toolStripSeparator2,
            this.printPreviewToolStripMenuItem,
            this.printToolStripMenuItem,
            this.toolStripSeparator1,
            this.closeToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.fileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Alt)));
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control)));
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.saveToolStripMenuItem.Text = "Save page as...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(187, 6);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.printPreviewToolStripMenuItem.Text = "Print preview";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)));
            this.printToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.printToolStripMenuItem.Text = "Print...";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(187, 6);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 609);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(596, 22);
            this.statusStrip.TabIndex = 4;
            this.statusStrip.Text = "statusStrip1";
            // 
            // mainWebBrowser
            // 
            this.mainWebBrowser.AllowWebBrowserDrop = false;
            this.mainWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainWebBrowser.Location = new System.Drawing.Point(1, 1);
            this.mainWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.mainWebBrowser.Name = "mainWebBrowser";
            this.mainWebBrowser.Size = new System.Drawing.Size(196, 583);
            this.mainWebBrowser.TabIndex = 5;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 24);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.mainWebBrowser);
            this.splitContainer.Panel1.Padding = new System.Windows.Forms.Padding(1);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.secondaryWebBrowser);
            this.splitContainer.Panel2.Padding = new System.Windows.Forms.Padding(1);
            this.splitContainer.Size = new System.Drawing.Size(596, 585);
            this.splitContainer.SplitterDistance = 198;
            this.splitContainer.TabIndex = 6;
            // 
            // secondaryWebBrowser
            // 
            this.secondaryWebBrowser.AllowNavigation = false;
            this.secondaryWebBrowser.AllowWebBrowserDrop = false;
            this.secondaryWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secondaryWebBrowser.Location = new System.Drawing.Point(1, 1);
            this.secondaryWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.secondaryWebBrowser.Name = "secondaryWebBrowser";
            this.secondaryWebBrowser.Size = new System.Drawing.Size(392, 583);
            this.secondaryWebBrowser.TabIndex = 0;
            // 
            // VFHtmlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 631);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "VFHtmlForm";
            this.Text = "Viewer";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}
