using System.Collections;
using System.Drawing;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Wraps another factory and keeps a manager for every viewer it creates, so that Close can stop
  /// each viewer thread before closing the wrapped factory.
  /// </summary>
  public class VFGraphTableViewerFactoryManager : VFObject, IVFGraphTableViewerFactory
  {
    //===============
    // Constructors
    //===============

    /// <summary>
    /// Initializes an instance of the VFGraphTableViewerFactoryManager class
    /// </summary>
    /// <param name="viewerFactory">The viewer factory to manage.</param>
    public VFGraphTableViewerFactoryManager(IVFGraphTableViewerFactory viewerFactory)
    {
      m_viewerFactory = viewerFactory;
    }
    //========
    // Window
    //========

    /// <summary>
    /// Gets or sets the window position.
    /// </summary>
    /// <value>The window position.</value>

    public Rectangle WindowPosition
    {
      set { m_viewerFactory.WindowPosition = value; }
      get { return m_viewerFactory.WindowPosition; }
    }

    //========
    // Viewer
    //========

    /// <summary>
    /// Loads a graph table viewer from a file.
    /// </summary>
    /// <param name="fileName">The file name.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool LoadViewer(string fileName)
    {
      // Returns false without calling anything when no factory was given.
      return ViewerFactory != null && ViewerFactory.LoadViewer(fileName);
    }
    /// <summary>
    /// Gets the viewer factory.
    /// </summary>
    /// <value>The viewer factory.</value>
    public IVFGraphTableViewerFactory ViewerFactory
    {
      get { return m_viewerFactory; }
    }
    /// <summary>
    /// Creates a new graph table viewer.
    /// </summary>
    /// <returns>Graph table viewer.</returns>
    public IVFGraphTableViewer CreateViewer()
    {
      if (ViewerFactory == null)
        return null;
      IVFGraphTableViewer viewer = ViewerFactory.CreateViewer();
      if (viewer == null)
        return null;
      // The caller receives the manager rather than the raw viewer, so every later call on it goes
      // through that manager's command queue.
      VFGraphTableViewerManager viewerManager = new VFGraphTableViewerManager(viewer, this);
      // A manager whose thread could not be started is dropped and never listed.
      if (viewerManager.OnCreate() == false)
        return null;
      // Only listed managers are cleaned up by Close; a viewer manager also removes itself from
      // this list in its own Close.
      ViewerManagerList.Add(viewerManager);
      return viewerManager;
    }

    /// <summary>
    /// Gets the viewer manager list.
    /// </summary>
    /// <value>The viewer manager list.</value>
    public ArrayList ViewerManagerList
    {
      get { return m_viewerManagerList; }
    }
    //======================
    // Show, Hide and Close
    //======================
    /// <summary>
    /// Shows the viewer.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Show()
    {
      if (ViewerFactory != null)
        ViewerFactory.Show();
      return true;
    }

    /// <summary>
    /// Hides the viewer.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Hide()
    {
      if (ViewerFactory != null)
        ViewerFactory.Hide();
      return true;
    }
    /// <summary>
    /// Closes the viewer.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Close()
    {
      // Each manager's thread is aborted before the factory closes, so no queued command runs
      // against a closed factory. The list is not cleared here.
      foreach (VFGraphTableViewerManager vm in ViewerManagerList)
        if (vm != null)
          vm.CleanUp();
      if (ViewerFactory != null)
        ViewerFactory.Close();
      return true;
    }


    //========
    // Member
    //========
    IVFGraphTableViewerFactory m_viewerFactory;
    /// <summary>
    /// Holds VFGraphTableViewerManager items; Close casts every entry to that type.
    /// </summary>
    ArrayList m_viewerManagerList = new ArrayList();
  }
}
