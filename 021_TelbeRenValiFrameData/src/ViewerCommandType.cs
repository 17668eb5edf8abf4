namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Commands that VFGraphTableViewerManager and VFGraphTableViewManager queue for the viewer
  /// thread. Viewer commands act on the viewer, view commands on the view whose index is the first
  /// parameter.
  /// </summary>
  public enum ViewerCommandType
  {
    ViewerCreateView,
    ViewerShow,
    ViewerSaveTo,
    ViewerPrint,
    ViewerHide,
    ViewerClose,
    ViewInit,
    ViewSetParameter,
    ViewAddEntry,
    ViewSetEntry,
    ViewPrint,
    ViewSetX,
    ViewAddY,
    ViewAddYdY,
    ViewAddXY,
    ViewAddXYdY,
  }
}
