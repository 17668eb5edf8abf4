using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Log2
{
  /// <summary>
  /// A list view row that remembers the log context of its entry.
  /// </summary>
  public class VFListViewItem : ListViewItem
  {
    private string m_LogContext = "";

    public VFListViewItem(string[] items) : base(items)
    {
    }

    public string LogContext
    {
      get { return m_LogContext; }
      set { m_LogContext = value; }
    }
  }
}
