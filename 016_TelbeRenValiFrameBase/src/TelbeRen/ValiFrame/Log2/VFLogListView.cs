/*
 * Shows the entries of the VFLog2 singleton in a details list with columns for severity, message,
 * date and details. It first loads entries already logged that pass the log filter, then adds each
 * entry raised by the filtered insert event. Adding, scrolling and coloring go through Invoke when
 * called off the UI thread. A context menu opens the log file or the filter dialog, clears the
 * list, and toggles icons and severity colors; those two settings are kept in the current user's
 * registry. Past VFLog2.Instance.MaxEntries the list is trimmed, keeping Critical and Exception
 * rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using System.IO;
using Microsoft.Win32;
using System.Drawing;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;



namespace TelbeRen.ValiFrame.Log2
{
  public class VFLogListView : ListView
  {
    #region Fields
    private ColumnHeader m_SeverityColumnHeader;
    /// <summary>
    /// Default widths. SetTextColumnWidth compares the date column with m_DateWidth to tell whether
    /// the user has resized it.
    /// </summary>
    private int m_SeverityWidth = 60;
    private ColumnHeader m_TextColumnHeader;
    private int m_TextWidth = 300;
    private ColumnHeader m_DateColumnHeader;
    private int m_DateWidth = 140;
    /// <summary>
    /// Starts at width 0, so it is hidden; a double-click switches it between 0 and 200.
    /// </summary>
    private ColumnHeader m_DetailsColumnHeader;
    protected bool m_ShowIcons;
    [Category("Log"),
    Description("Show Icons in front of each LogEntry")]
    public bool ShowIcons
    {
      get { return m_ShowIcons; }
      set
      {
        m_ShowIcons = value;
        // The new value is written to the registry before the icons are added or removed.
        SaveToRegistry();
        if (m_ShowIcons == true)
        {
          InitalizeImageList();
          // Widens the severity column by 15 pixels to make room for the 16-pixel icons.
          m_SeverityColumnHeader.Width += 15;
        }
        else
        {
          // The image list is removed and the column narrowed only when an image list exists,
          // which balances the widening above. ShowItemToolTips is flipped and restored, so its
          // value ends unchanged.
          if (SmallImageList != null)
          {
            SmallImageList = null;
            bool itemToolTips = ShowItemToolTips;
            ShowItemToolTips = !itemToolTips;
            ShowItemToolTips = itemToolTips;
            m_SeverityColumnHeader.Width -= 15;
          }
        }
      }
    }
    protected bool m_ShowInternalItems = false;
    [Category("Log"),
    Description("Show Internal items in list view")]
    public bool ShowInternalItems
    {
      get { return m_ShowInternalItems; }
      set
      {
        // Affects only entries inserted afterwards; rows already listed stay.
        this.m_ShowInternalItems = value;
      }
    }

    protected bool m_SeverityBackgroundColor = true;

    [Category("Log"),
     Description("Use Severity as Background Color")]
    public bool SeverityBackgroundColor
    {
      get { return m_SeverityBackgroundColor; }
      set
      {
        m_SeverityBackgroundColor = value;
        // Recolors every row already in the list.
        ChangeBackgroundColor();
        SaveToRegistry();
      }
    }

    /// <summary>
    /// Root path under HKEY_CURRENT_USER for the saved view settings.
    /// </summary>
    string m_RegistryRootKey = @"SOFTWARE\TelbeRen\ValiFrame";
    #endregion // Fields

    #region Constructors and Init
    public VFLogListView()
    {
      // The columns must exist before LoadFromRegistry, which widens the severity column when
      // icons are enabled.
      InitalizeComponents();
      InitalizeContextMenuStrip();
      AddExistingItemsToListView();
      LoadFromRegistry();
    }

    private void InitalizeImageList()
    {
      // Order matters: InsertLogEntry uses the severity's integer value as the image index, so
      // image n must be the icon for the severity whose value is n.
      SmallImageList = new ImageList();
      SmallImageList.Images.Add(Icons.newInfo);
      SmallImageList.Images.Add(Icons.newProgress2);
      SmallImageList.Images.Add(Icons.newWarning);
      SmallImageList.Images.Add(Icons.newCritical);
      SmallImageList.Images.Add(Icons.newError);
      SmallImageList.Images.Add(Icons.newError);
      SmallImageList.Images.Add(Icons.newError);
      SmallImageList.ImageSize = new Size(16, 16);
    }

    private void InitalizeContextMenuStrip()
    {
      ContextMenuStrip contextMenu = new ContextMenuStrip();

      ToolStripMenuItem logContextMenuItem =
        new ToolStripMenuItem("Show Log File");
      logContextMenuItem.Click += this.ShowLogFile_Clicked;
      logContextMenuItem.Image = Icons.showLog.ToBitmap();
      logContextMenuItem.ImageScaling = ToolStripItemImageScaling.None;
      contextMenu.Items.Add(logContextMenuItem);

      ToolStripMenuItem logFilterContextMenuItem =
        new ToolStripMenuItem("Log Filter");
      logFilterContextMenuItem.Click += this.LogFilter_Clicked;
      logFilterContextMenuItem.Image =  Icons.LogFilter.ToBitmap();
      contextMenu.Items.Add(logFilterContextMenuItem);

      ToolStripMenuItem clearLogContextMenuItem =
        new ToolStripMenuItem("Clear Log List");
      clearLogContextMenuItem.Click += this.ClearLogList_Clicked;
      clearLogContextMenuItem.Image = Icons.ClearLog.ToBitmap();
      contextMenu.Items.Add(clearLogContextMenuItem);

      ToolStripMenuItem showIconsItem =
        new ToolStripMenuItem("Show Icons");
      showIconsItem.CheckOnClick = true;
      showIconsItem.Click += this.ShowIcons_Clicked;
      contextMenu.Items.Add(showIconsItem);

      ToolStripMenuItem severityColor =
        new ToolStripMenuItem("Use Severity Color");
      severityColor.Click += this.SeverityColor_Clicked;
      severityColor.CheckOnClick = true;
      contextMenu.Items.Add(severityColor);

      // Each time the menu opens, the check marks are synced from the properties.
      // ContextMenu_VisibleChanged relies on "Show Icons" and "Use Severity Color" being items 3
      // and 4 in this order of adding.
      contextMenu.VisibleChanged += this.ContextMenu_VisibleChanged;

      this.ContextMenuStrip = contextMenu;
    }

    private void InitalizeComponents()
    {
      this.m_SeverityColumnHeader = new ColumnHeader();
      this.m_TextColumnHeader = new ColumnHeader();
      this.m_DateColumnHeader = new ColumnHeader();
      this.m_DetailsColumnHeader = new ColumnHeader();
      this.AllowColumnReorder = true;
      this.Columns.AddRange(new ColumnHeader[] { m_SeverityColumnHeader, m_TextColumnHeader, m_DateColumnHeader,m_DetailsColumnHeader});
      this.FullRowSelect = true;
      this.GridLines = false;
      this.Name = "LogListView";
      this.Size = new System.Drawing.Size(600, 300);
      this.TabIndex = 0;
      this.UseCompatibleStateImageBehavior = false;
      this.View = System.Windows.Forms.View.Details;
      this.DoubleClick += this.LogListView_DoubleClick;
      this.m_SeverityColumnHeader.Text = "Severity";
      this.m_SeverityColumnHeader.Width = m_SeverityWidth;
      this.m_DateColumnHeader.Text = "Date";
      this.m_DateColumnHeader.Width = m_DateWidth;
      this.m_DetailsColumnHeader.Text = "Details";
      this.m_DetailsColumnHeader.Width = 0;
      this.m_TextColumnHeader.Text = "Message";
      this.m_TextColumnHeader.Width = m_TextWidth;

      SetTextColumnWidth();

      // Subscribes to the singleton's filtered insert event; Dispose unsubscribes.
      VFLog2.Instance.NewLogEntryInsertFiltered += this.NewLogEntryInsert;
      this.SizeChanged += new EventHandler(VFLogListView_SizeChanged);
      this.ColumnClick += new ColumnClickEventHandler(VFLogListView_ColumnClick);

    }

    private void SetTextColumnWidth()
    {
      // Recomputes the message width only while the date column keeps its default width. Example:
      // a 600-pixel view with widths 60, 140 and 0 gives 600 - 200 - 10 = 390; a result below 60
      // falls back to 300.
      if (m_DateWidth == this.m_DateColumnHeader.Width)
      {
        int size = this.Width - (m_SeverityColumnHeader.Width + m_DateColumnHeader.Width+m_DetailsColumnHeader.Width) - 10;
        if (size < m_SeverityWidth) this.m_TextColumnHeader.Width = m_TextWidth;
        else this.m_TextColumnHeader.Width = size;
      }
    }

    private void LogListView_DoubleClick(object sender, EventArgs e)
    {
      if (m_DetailsColumnHeader.Width == 0) m_DetailsColumnHeader.Width = 200;
      else m_DetailsColumnHeader.Width = 0;
    }
    #endregion // Constructors and Init

    #region Methods
    private void ContextMenu_VisibleChanged(object sender, EventArgs e)
    {
      if (this.ContextMenuStrip.Visible == true)
      {
        ((ToolStripMenuItem)this.ContextMenuStrip.Items[3]).Checked = this.ShowIcons;
        ((ToolStripMenuItem)this.ContextMenuStrip.Items[4]).Checked = this.SeverityBackgroundColor;
      }
    }

    private void VFLogListView_SizeChanged(object sender, EventArgs e)
    {
      SetTextColumnWidth();
    }


    private void VFLogListView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      // Sorting reorders the rows, and the alternating colors depend on item index, so colors are
      // applied again.
      this.ListViewItemSorter = new VFListViewItemSorter(e.Column, this);
      this.Sort();
      ChangeBackgroundColor();
    }

    private void SeverityColor_Clicked(object sender, EventArgs e)
    {
      // CheckOnClick has already flipped the item, so its new state goes through the property
      // setter, which saves it.
      this.SeverityBackgroundColor = ((ToolStripMenuItem)sender).Checked;
    }

    private void ShowIcons_Clicked(object sender, EventArgs e)
    {
      this.ShowIcons = ((ToolStripMenuItem)sender).Checked;
    }

    private void ClearLogList_Clicked(object sender, EventArgs e)
    {
      // Clears only the view; the entries held by VFLog2 are untouched, and
      // AddExistingItemsToListView can bring them back.
      this.Items.Clear();
    }

    private void LogFilter_Clicked(object sender, EventArgs e)
    {
      VFLogFilterDialog dialog = new VFLogFilterDialog();
      dialog.Show(this);
    }

    private void ShowLogFile_Clicked(object sender, EventArgs e)
    {
      if (File.Exists(VFLog2.Instance.Filename))
      {
        try
        {
          // Any failure to open the file is shown with the exception text instead of being thrown.
          Process.Start(VFLog2.Instance.Filename);
        }
        catch (Exception ex)
        {
          MessageBox.Show("Error while trying to open logfile!\n\n"+
            "Details: "+ex, "Logfile Open Error");
        }
      }
      else
      {
        MessageBox.Show("No logfile available!", "Logfile Open Error");
      }
    }

    public void EnsureVisibilityForLogContext(string contextName)
    {
      // Marshals to the UI thread, then selects and scrolls to the first row whose LogContext
      // matches. Every row must be a VFListViewItem for the cast.
      if (this.InvokeRequired == true)
      {
        StringDelegate del = new StringDelegate(EnsureVisibilityForLogContext);
        this.Invoke(del, new object[] { contextName });
      }
      else
      {
        foreach (ListViewItem item in this.Items)
        {
          VFListViewItem vfItem = (VFListViewItem)item;
          if (vfItem.LogContext == contextName)
          {
            vfItem.EnsureVisible();
            vfItem.Selected = true;
            this.Refresh();
            break;
          }
        }
      }
    }

    public void AddExistingItemsToListView()
    {
      VFLogEntry[] entries = VFLog2.Instance.GetAllLogEntries();
      foreach (VFLogEntry entry in entries)
      {
        // A false filter value means the severity is shown. InsertLogEntry also drops Internal
        // entries unless ShowInternalItems is set.
        if (VFLog2.Instance.LogFilter[entry.Severity] == false)
        {
          InsertLogEntry(entry);
        }
      }
    }

    private void NewLogEntryInsert(object sender, VFLogEntryEventArgs e)
    {
      // Runs on whatever thread raised the VFLog2 event; the helpers called by InsertLogEntry
      // marshal to the UI thread themselves.
      InsertLogEntry(e.LogEntry);
    }

    protected virtual void InsertLogEntry(VFLogEntry entry)
    {
      if ((m_ShowInternalItems == false) && (entry.Severity == VFLogSeverityTypeE.Internal)) return;
      VFListViewItem item =
        new VFListViewItem(new string[] 
          { entry.Severity.ToString(), entry.Text, entry.DateTime.ToString("G"), entry.Details });
      item.LogContext = entry.LogContext;
      item.ImageIndex = (int)entry.Severity;
      this.Add(item);
      this.SetItemBackgroundColor(item);
      this.EnsureVisible(item);
    }

    protected void EnsureVisible(ListViewItem item)
    {
      if (this.InvokeRequired == true)
      {
        ListViewItemDelegate del = new ListViewItemDelegate(this.EnsureVisible);
        this.Invoke(del, new object[] { item });
      }
      else
      {
        item.EnsureVisible();
        this.Refresh();
      }
    }

    protected void Add(ListViewItem item)
    {
      if (this.InvokeRequired == true)
      {
        ListViewItemDelegate del = new ListViewItemDelegate(this.Add);
        this.Invoke(del, new object[] { item });
      }
      else
      {
        Items.Add(item);
        if (VFLog2.Instance.MaxEntries > 0)
        {
          // Trimming starts only when the count exceeds 110% of MaxEntries. It then removes rows
          // from the top down, skipping Critical and Exception rows, until MaxEntries rows remain
          // or the scan reaches the end. Example: with MaxEntries 100, the 111th item starts
          // removal down to 100.
          if (Items.Count > VFLog2.Instance.MaxEntries * 1.1)
          {
            int index=0;
            do
            {
              if ((Items[index].Text == "Critical") || (Items[index].Text =="Exception"))
                index++;
              else Items.RemoveAt(index);
            }
            while (VFLog2.Instance.MaxEntries < Items.Count && index < Items.Count);
          }
        }

      }
    }

    protected void SetItemBackgroundColor(ListViewItem item)
    {
      if (this.InvokeRequired == true)
      {
        ListViewItemDelegate del = new ListViewItemDelegate(this.SetItemBackgroundColor);
        this.Invoke(del, new object[] { item });
      }
      else
      {
        this.SetItemBackgroundColorInner(item);
      }
    }

    protected void ChangeBackgroundColor()
    {
      // Each item goes through the marshalling wrapper.
      foreach (ListViewItem item in Items)
      {
        SetItemBackgroundColor(item);
      }
    }

    private void SetItemBackgroundColorInner(ListViewItem item)
    {
      if (m_SeverityBackgroundColor == true)
      {
        // The color is chosen by the severity name in the first column; any name not matched
        // below, Internal included, gets white.
        string severity = item.SubItems[0].Text;
        int alpha = 191;
        if (severity == VFLogSeverityTypeE.Critical.ToString())
        {
          item.BackColor = Color.FromArgb(alpha, 255, 172, 179);
        }
        else if (severity == VFLogSeverityTypeE.Warning.ToString())
        {
          item.BackColor = Color.FromArgb(alpha, 255, 255, 185);
        }
        else if (severity == VFLogSeverityTypeE.Info.ToString())
        {
          item.BackColor = Color.FromArgb(alpha, 188, 255, 188);
        }
        else if (severity == VFLogSeverityTypeE.Exception.ToString())
        {
          item.BackColor = Color.FromArgb(alpha, 255, 144, 144);
        }
        else if (severity == VFLogSeverityTypeE.Progress.ToString())
        {
          item.BackColor = Color.FromArgb(alpha, 192, 236, 255);
        }
        else
        {
          item.BackColor = Color.White;
        }
      }
      else
      {
        // Without severity colors, rows alternate light blue and white by index.
        if (item.Index % 2 == 0)
        {
          item.BackColor = Color.LightBlue;
        }
        else
        {
          item.BackColor = Color.White;
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing == true)
      {
        // Detaches from the singleton's event so it no longer calls into the disposed control.
        VFLog2.Instance.NewLogEntryInsertFiltered -= this.NewLogEntryInsert;
      }
      base.Dispose(disposing);
    }

    public void SaveToRegistry()
    {
      string regPath = m_RegistryRootKey + @"\Settings\LogListView\";
      // The booleans are stored as their "True"/"False" strings, which LoadFromRegistry reads back
      // with Boolean.Parse.
      RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);

      key.SetValue("SeverityColorBackground", m_SeverityBackgroundColor.ToString());
      key.SetValue("ShowIcons", m_ShowIcons.ToString());
    }

    public void LoadFromRegistry()
    {
      string regPath = m_RegistryRootKey + @"\Settings\LogListView\";
      // CreateSubKey also creates the key on first run; a missing value returns null and keeps the
      // field default.
      RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);


      string value = (string)key.GetValue("SeverityColorBackground", null);
      if (value != null) m_SeverityBackgroundColor = Boolean.Parse(value);

      value = (string)key.GetValue("ShowIcons", null);
      // Fields are set directly, bypassing the setters, so loading writes nothing back.
      if (value != null) m_ShowIcons = Boolean.Parse(value);
      if (m_ShowIcons == true)
      {
        InitalizeImageList();
        m_SeverityColumnHeader.Width += 15;
      }
    }
    #endregion // Methods
  }
}
