using System.Drawing;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Factory of graph/table viewers; a viewer plug-in hands it to the station.
  /// </summary>
  public interface IVFGraphTableViewerFactory
  {
    Rectangle WindowPosition { get; set; }
    bool LoadViewer(string fileName);
    IVFGraphTableViewer CreateViewer();
    bool Show();
    bool Hide();
    bool Close();
  }
}
