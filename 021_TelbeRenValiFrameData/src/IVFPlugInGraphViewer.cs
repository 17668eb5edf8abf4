namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// A graph/table viewer factory that shows its tables inside the main view of a host program.
  /// </summary>
  public interface IVFPlugInGraphViewer
  {
    /// <summary>
    /// Hands the host's main view to the viewer.
    /// </summary>
    void SetMainView(object mainView);
  }
}
