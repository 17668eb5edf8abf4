/*
 * Displays a log file in a fixed-width text box and highlights one entry, chosen by numeric id, or
 * the last line when the id is negative. LoadLogFile reads the whole file and calls SelectLine,
 * which records the id in m_entryID. When the form first loads, OnLogFileViewerLoad selects that
 * id again and then resets it to -1. Reload and a double-click reread the same file and select the
 * last line, Save As writes the displayed text to another file, and Wrap Lines toggles word wrap.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.UserInterface
{
	public class VFLogFileViewer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_logFileText;
		private System.Windows.Forms.MainMenu m_mainMenu;
		private System.Windows.Forms.MenuItem m_itemFile;
		private System.Windows.Forms.MenuItem m_itemReload;
		private System.Windows.Forms.MenuItem m_itemSaveAs;
        private System.Windows.Forms.MenuItem m_itemOptions;
        private System.Windows.Forms.MenuItem m_itemWrapLines;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        private string m_fileName;
        /// <summary>
        /// Entry id last passed to SelectLine, where a negative value means the last line.
        /// OnLogFileViewerLoad sets it back to -1 after using it.
        /// </summary>
        private long m_entryID = -1;

		public VFLogFileViewer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFLogFileViewer));
            this.m_logFileText = new System.Windows.Forms.TextBox();
            this.m_mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.m_itemFile = new System.Windows.Forms.MenuItem();
            this.m_itemReload = new System.Windows.Forms.MenuItem();
            this.m_itemSaveAs = new System.Windows.Forms.MenuItem();
            this.m_itemOptions = new System.Windows.Forms.MenuItem();
            this.m_itemWrapLines = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // m_logFileText
            // 
            this.m_logFileText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_logFileText.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_logFileText.Location = new System.Drawing.Point(0, 0);
            this.m_logFileText.Multiline = true;
            this.m_logFileText.Name = "m_logFileText";
            this.m_logFileText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_logFileText.Size = new System.Drawing.Size(592, 725);
            this.m_logFileText.TabIndex = 0;
            this.m_logFileText.WordWrap = false;
            this.m_logFileText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            // 
            // m_mainMenu
            // 
            this.m_mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_itemFile,
            this.m_itemOptions});
            // 
            // m_itemFile
            // 
            this.m_itemFile.Index = 0;
            this.m_itemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_itemReload,
            this.m_itemSaveAs});
            this.m_itemFile.Text = "&File";
            // 
            // m_itemReload
            // 
            this.m_itemReload.Index = 0;
            this.m_itemReload.Text = "&Reload";
            this.m_itemReload.Click += new System.EventHandler(this.OnItemReloadClick);
            // 
            // m_itemSaveAs
            // 
            this.m_itemSaveAs.Index = 1;
            this.m_itemSaveAs.Text = "Save &As...";
            this.m_itemSaveAs.Click += new System.EventHandler(this.OnItemSaveAsClick);
            // 
            // m_itemOptions
            // 
            this.m_itemOptions.Index = 1;
            this.m_itemOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_itemWrapLines});
            this.m_itemOptions.Text = "&Options";
            // 
            // m_itemWrapLines
            // 
            this.m_itemWrapLines.Index = 0;
            this.m_itemWrapLines.Text = "&Wrap Lines";
            this.m_itemWrapLines.Click += new System.EventHandler(this.OnItemWrapLinesClick);
            // 
            // VFLogFileViewer
            // 
            this.ClientSize = new System.Drawing.Size(592, 725);
            this.Controls.Add(this.m_logFileText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.m_mainMenu;
            this.Name = "VFLogFileViewer";
            this.Text = "Log File Viewer";
            this.Load += new System.EventHandler(this.OnLogFileViewerLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void OnLogFileViewerLoad(object sender, EventArgs e)
        {
            // After hiding and showing the form, this selects again the id stored by a LoadLogFile
            // call made before the form was shown, so the selection is applied once the form is
            // visible.
            Hide();
            Show();
            m_logFileText.Select(0, 0);
            SelectLine(m_entryID);
            m_logFileText.ScrollToCaret();
            m_entryID = -1;
        }

        /// <summary>
        /// Returns false if the file cannot be opened or closed. A failure while reading or
        /// selecting shows a message but still returns true if the close succeeds. m_fileName is
        /// set first, even on failure, and Reload and Save As use it.
        /// </summary>
        public bool LoadLogFile(string fileName, long entryID)
        {
            m_fileName = fileName;
            StreamReader reader;
            try
            {
                // FileShare.ReadWrite lets the file be opened while another process still has it
                // open for writing.
                FileStream fs = new FileStream(m_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                reader = new StreamReader(fs);
            }
            catch (Exception exc)
            {
                VFLog2.Instance.Log(exc);
                MessageBox.Show(String.Format("Could not open log file: {0}", exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                m_logFileText.Text = reader.ReadToEnd();
                m_logFileText.Select(0, 0);
                SelectLine(entryID);
                m_logFileText.ScrollToCaret();
            }
            catch (Exception exc)
            {
                VFLog2.Instance.Log(exc);
                MessageBox.Show(String.Format("Could not load log file: {0}", exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            try
            {
                reader.Close();
            }
            catch (Exception exc)
            {
                VFLog2.Instance.Log(exc);
                MessageBox.Show(String.Format("Could not close log file: {0}", exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Offsets count each line break as CR LF (two characters) or, in a file written with LF
        /// alone, as one character. A negative id selects
        /// from the start of the second-to-last Lines element to the end of the text. For
        /// "a\r\nbc\r\n", Lines is "a","bc","" and the selection runs from 3 to 7, which is
        /// "bc\r\n".
        /// </summary>
        private void SelectLine(long entryID)
        {
            m_entryID = entryID;

            string[] lines = m_logFileText.Lines;
            int lineCount = lines.GetLength(0);
            // One break width is used for every line: 2 if CR LF appears anywhere in the text,
            // otherwise 1.
            int lineBreak = m_logFileText.Text.Contains("\r\n") ? 2 : 1;

            int pos1, pos2;

            if (entryID < 0)
            {
                // Select last line
                pos2 = m_logFileText.Text.Length;
                pos1 = 0;
                for (int i = 0; i < (lineCount - 2); i++)
                {
                    pos1 += lines[i].Length;
                    pos1 += lineBreak;
                }
            }
            else
            {
                // Select custom line
                String entryIDStr = entryID.ToString();
                pos1 = 0;
                int i = 0;
                // Stops at the first line that holds the id as a whole number after the time
                // stamp, which ends at the line's first '>'. If no line matches, the loop ends on
                // the last element, and that line is selected.
                for (; i < (lineCount - 1); i++)
                {
                    // Example with id 12: "10:00:12> entry 12 done" matches at the second 12,
                    // because [^>]* and '>' consume the time stamp first. "10:00> entry 123" does
                    // not match, because the lookahead rejects a following digit.
                    if (Regex.IsMatch(lines[i], "^[^>]*>.*(?<![0-9])" + entryIDStr + "(?![0-9])"))
                        break;
                    pos1 += lines[i].Length;
                    pos1 += lineBreak;
                }
                // The selection includes the line's trailing break.
                pos2 = pos1 + lines[i].Length + lineBreak;
            }

            m_logFileText.Select(pos1, pos2 - pos1);
        }

        private void OnItemSaveAsClick(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Drops the last four characters and adds a suffix, so for "run.log" the suggested
            // name is "run_SnapShot.txt".
            saveFileDialog.FileName = m_fileName.Substring(0, m_fileName.Length - 4) + "_SnapShot.txt";
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = "txt";
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            string fileName = saveFileDialog.FileName;
            // This is a plain string comparison, so it refuses only a path spelled exactly like
            // the viewed file's path.
            if (fileName == m_fileName)
            {
                MessageBox.Show("Cannot overwrite existing logfile", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            StreamWriter stream;
            try
            {
                // FileMode.Create replaces the contents of an existing file.
                FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                stream = new StreamWriter(fs);
            }
            catch (Exception exc)
            {
                VFLog2.Instance.Log(exc);
                MessageBox.Show(String.Format("Could not save log file: {0}", exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                stream.Write(m_logFileText.Text);
            }
            catch (Exception exc)
            {
                VFLog2.Instance.Log(exc);
                MessageBox.Show(String.Format("Could not write log file: {0}", exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            try
            {
                stream.Close();
            }
            catch (Exception exc)
            {
                VFLog2.Instance.Log(exc);
                MessageBox.Show(String.Format("Could not close log file: {0}", exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnItemReloadClick(object sender, EventArgs e)
        {
            // -1 makes SelectLine select the last line after the file is reread.
            LoadLogFile(m_fileName, -1);
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // More than one click (a double-click) rereads the file and jumps to the last line,
            // replacing any edits typed into the box.
            if (e.Clicks > 1)
            {
                LoadLogFile(m_fileName, -1);
            }
        }

        private void OnItemWrapLinesClick(object sender, EventArgs e)
        {
            // The menu check mark is kept equal to WordWrap. ScrollToCaret keeps the selection in
            // view after the text reflows.
            if (m_itemWrapLines.Checked)
            {
                m_itemWrapLines.Checked = false;
                m_logFileText.WordWrap = false;
            }
            else
            {
                m_itemWrapLines.Checked = true;
                m_logFileText.WordWrap = true;
            }
            m_logFileText.ScrollToCaret();
        }
    }
}
