using System.Drawing;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// A viewer window holding one or more graph/table views.
  /// </summary>
  public interface IVFGraphTableViewer
  {
    Rectangle WindowPosition { get; set; }
    IVFGraphTableView CreateView();
    bool Show();
    bool Hide();
    bool Close();
    bool Print(bool printGraphs, bool printTables);
    /// <summary>
    /// Saves the content of all views to the given file.
    /// </summary>
    bool SaveTo(string fileName);
  }
}
