using System;
using System.Collections;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Log2
{
  /// <summary>
  /// Sorts the rows of a VFLogListView by one column. The date column compares as dates, the
  /// others as text. Clicking the same column again reverses the order.
  /// </summary>
  public class VFListViewItemSorter : IComparer
  {
    private int m_Column;
    private bool m_Descending = false;

    public VFListViewItemSorter(int column, VFLogListView listView)
    {
      m_Column = column;
      VFListViewItemSorter previous = listView.ListViewItemSorter as VFListViewItemSorter;
      if ((previous != null) && (previous.m_Column == column))
      {
        m_Descending = !previous.m_Descending;
      }
    }

    public int Compare(object x, object y)
    {
      string textX = ((ListViewItem)x).SubItems[m_Column].Text;
      string textY = ((ListViewItem)y).SubItems[m_Column].Text;
      DateTime dateX, dateY;
      int result;
      if ((m_Column == (int)VFLog2ColumnE.Date) && DateTime.TryParse(textX, out dateX) && DateTime.TryParse(textY, out dateY))
      {
        result = dateX.CompareTo(dateY);
      }
      else
      {
        result = string.Compare(textX, textY);
      }
      return m_Descending ? -result : result;
    }
  }
}
