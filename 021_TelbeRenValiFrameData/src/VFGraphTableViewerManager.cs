/*
 * Runs every call on a graph/table viewer and its views on one worker thread. Public methods here
 * and in the per-view managers append VFViewerCommand objects to a synchronized command list and
 * return at once, and Run takes them off the front in order and calls the wrapped viewer or view.
 * OnCreate starts that worker; commands added before it runs simply wait in the list. Views are
 * addressed by their position in the view manager list, which CreateView fills in the same order
 * as it queues the matching create command. Close queues a close command, waits for the worker to
 * stop, then removes this manager from the factory manager's list.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Drawing;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Manager of the graph/table viewer of the ValiFrame2 data package.
  /// </summary>
  public class VFGraphTableViewerManager : VFObject, IVFGraphTableViewer
  {
    //========
    // Member
    //========
    IVFGraphTableViewer m_Viewer;
    /// <summary>
    /// The factory manager that created this instance; Close removes this instance from that
    /// manager's ViewerManagerList when it finishes.
    /// </summary>
    VFGraphTableViewerFactoryManager m_ViewerFactoryManager;

    /// <summary>
    /// Worker started by OnCreate that drains the command list in Run.
    /// </summary>
    Thread m_ViewerThread;
    /// <summary>
    /// Set true by Run once the worker is executing and false when its loop ends after a close
    /// command; OnCreate refuses a second start while it is true, and Close polls it to know when
    /// the worker has stopped.
    /// </summary>
    bool m_Running;

    /// <summary>
    /// Wrapped with ArrayList.Synchronized because callers add commands from their own threads
    /// while the worker reads and removes them; entries are handled strictly first in, first out.
    /// </summary>
    ArrayList m_CommandList = ArrayList.Synchronized(new ArrayList());
    object m_ReturnValue;
    /// <summary>
    /// Reset to false by Run at the start of each polling pass.
    /// </summary>
    bool m_ReturnValueAccessible;
    bool m_ReturnValuePickedUp;

    /// <summary>
    /// Holds one VFGraphTableViewManager per CreateView call, in creation order, so a manager's
    /// Index equals its position here and view commands can find it by that index.
    /// </summary>
    ArrayList m_ViewManagerList = new ArrayList();


    //==============
    // Constructors  
    //==============
    /// <summary>
    /// Creates an instance of the VFGraphTableViewerManager class.
    /// </summary>
    /// <param name="viewer">The viewer.</param>
    /// <param name="viewerFactoryManager">The viewer factory manager.</param>
    public VFGraphTableViewerManager(IVFGraphTableViewer viewer, VFGraphTableViewerFactoryManager viewerFactoryManager)
    {
      m_Viewer = viewer;
      m_ViewerFactoryManager = viewerFactoryManager;
    }
    //==========
    // Viewer
    //==========
    /// <summary>
    /// Gets the viewer.
    /// </summary>
    /// <value>The viewer.</value>
    public IVFGraphTableViewer Viewer
    {
      get { return m_Viewer; }
    }

    /// <summary>
    /// Gets the viewer factory manager.
    /// </summary>
    /// <value>The viewer factory manager.</value>
    public VFGraphTableViewerFactoryManager ViewerFactoryManager
    {
      get { return m_ViewerFactoryManager; }
    }

    /// <summary>
    /// Called by the viewer manager when created.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool OnCreate()
    {
      // Without a wrapped viewer there is nothing for the worker to drive, so creation fails and
      // the factory manager's CreateViewer returns null instead of keeping this instance.
      if (Viewer == null)
        return false;
      // Prevents a second worker from being started on the same command list.
      if (Running)
      {
        Log(VFLogSeverityTypeE.Critical, "Graph table viewer thread is already running");
        return false;
      }
      m_ViewerThread = new Thread(Run);
      m_ViewerThread.CurrentCulture = new CultureInfo("en-US", false);  // since the number format is fixed as US and Excel files are always created with US number formats please do not change this setting! 
      m_ViewerThread.Name = string.Format("Graph Table Viewer");
      m_ViewerThread.Start();
      return true;
    }
    /// <summary>
    /// Worker loop: each outer pass drains every queued command, then sleeps before polling again,
    /// so commands added meanwhile are picked up on the next pass. A command stays at the head of
    /// the list until it has been handled, which keeps the order callers queued them in.
    /// </summary>
    void Run()
    {
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);  // since the number format is fixed as US and Excel files are always created with US number formats please do not change this setting! 
      // Set on the worker itself, so Running becomes true only once this thread is actually
      // executing.
      Running = true;
      try
      {
        bool stopThread = false;
        while (stopThread == false)
        {
          ReturnValueAccessible = false;
          // Testing stopThread here ends the drain right after a ViewerClose command; any commands
          // behind it are discarded by the Clear after the outer loop.
          while (CommandList.Count > 0 && stopThread == false)
          {
            // Entries that are not VFViewerCommand objects are skipped but still removed below.
            VFViewerCommand cmd = CommandList[0] as VFViewerCommand;
            if (cmd != null)
            {
              switch (cmd.CommandType)
              {
                // CreateView has already handed the view manager to its caller; the real view is
                // attached here on the worker, and because later view commands run after this one,
                // they find View set.
                case ViewerCommandType.ViewerCreateView:
                  {
                    IVFGraphTableView view = Viewer.CreateView();
                    VFGraphTableViewManager viewManager = cmd.ParameterList[0] as VFGraphTableViewManager;
                    if (viewManager != null)
                      viewManager.View = view;
                    break;
                  }
                case ViewerCommandType.ViewerShow:
                  Viewer.Show();
                  break;
                case ViewerCommandType.ViewerSaveTo:
                  // Failures are only logged, because the caller's SaveTo already returned true
                  // when the command was queued.
                  if (Viewer.SaveTo((string)cmd.ParameterList[0]) == false)
                    Log(VFLogSeverityTypeE.Critical, "Could not save graph table viewer content to \"{0}\"", (string)cmd.ParameterList[0]);
                  break;
                case ViewerCommandType.ViewerPrint:
                  if (Viewer.Print((bool)cmd.ParameterList[0], (bool)cmd.ParameterList[1]) == false)
                    Log(VFLogSeverityTypeE.Critical, "Could not print graph table viewer content");
                  break;
                case ViewerCommandType.ViewerHide:
                  Viewer.Hide();
                  break;
                case ViewerCommandType.ViewerClose:
                  Viewer.Close();
                  // also close the table/graph thread
                  stopThread = true;
                  break;
                // Parameter 0 is the view index; an index outside the view manager list, or a view
                // manager whose View is still null, turns the command into a no-op. The other view
                // cases below follow the same pattern.
                case ViewerCommandType.ViewInit:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null && view.Init((VFTableData)cmd.ParameterList[1], (bool)cmd.ParameterList[2]) == false)
                      Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table view from table data \"{0}\" content", ((VFTableData)cmd.ParameterList[1]).Name);
                  }
                  break;
                case ViewerCommandType.ViewSetParameter:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null && view.SetParameter((string)cmd.ParameterList[1], (string)cmd.ParameterList[2]) == false)
                      Log(VFLogSeverityTypeE.Critical, "Could not set parameter in graph table view");
                  }
                  break;
                // Example: AddEntry(3, "ok", 255, 0, 0) queues { index, 3L, "ok", 255, 0, 0 },
                // whose length of 6 selects the coloured overload; AddEntry(3, "ok") queues four
                // items and is routed by the type of parameter 2.
                case ViewerCommandType.ViewAddEntry:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      // Parameter 2 is a string or a VFValue, matching the AddEntry overload used;
                      // the coloured overload adds the colour values as parameters 3 to 5.
                      if (cmd.ParameterList.Length > 3)
                      {
                        if (view.AddEntry((long)cmd.ParameterList[1], (string)cmd.ParameterList[2], (int)cmd.ParameterList[3], (int)cmd.ParameterList[4], (int)cmd.ParameterList[5]) == false)
                          Log(VFLogSeverityTypeE.Critical, "Could not add coloured string entry to graph table view");
                      }
                      else if (cmd.ParameterList[2].GetType() == typeof(string))
                      {
                        if (view.AddEntry((long)cmd.ParameterList[1], (string)cmd.ParameterList[2]) == false)
                          Log(VFLogSeverityTypeE.Critical, "Could not add string entry to graph table view");
                      }
                      else
                        if (view.AddEntry((long)cmd.ParameterList[1], (VFValue)cmd.ParameterList[2]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not add number entry to graph table view");
                    }
                  }
                  break;
                case ViewerCommandType.ViewSetEntry:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      // Parameter 3 holds either the string or the VFValue copy made by the
                      // SetEntry overload used, so its runtime type picks the matching overload
                      // here; parameter 2 is the row number.
                      if (cmd.ParameterList[3].GetType() == typeof(string))
                      {
                        if (view.SetEntry((long)cmd.ParameterList[1], (int)cmd.ParameterList[2], (string)cmd.ParameterList[3]) == false)
                          Log(VFLogSeverityTypeE.Critical, "Could not set string entry in graph table view");
                      }
                      else
                        if (view.SetEntry((long)cmd.ParameterList[1], (int)cmd.ParameterList[2], (VFValue)cmd.ParameterList[3]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not set number entry in graph table view");
                    }
                  }
                  break;
                // Each of the following plot cases receives the copied VFValue or VFUncertainValue
                // objects that the view manager created when queueing, so later changes to the
                // caller's instances do not reach the view.
                case ViewerCommandType.ViewSetX:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      if (view.SetX((VFValue)cmd.ParameterList[1]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not set common x value in graph table view");
                    }
                  }
                  break;
                case ViewerCommandType.ViewAddY:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      if (view.AddY((long)cmd.ParameterList[1], (VFValue)cmd.ParameterList[2]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not add y value to graph table view");
                    }
                  }
                  break;
                case ViewerCommandType.ViewAddYdY:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      if (view.AddYdY((long)cmd.ParameterList[1], (VFUncertainValue)cmd.ParameterList[2]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not add uncertain y value to graph table view");
                    }
                  }
                  break;
                case ViewerCommandType.ViewAddXY:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      if (view.AddXY((long)cmd.ParameterList[1], (VFValue)cmd.ParameterList[2], (VFValue)cmd.ParameterList[3]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not add (x,y) pair to graph table view");
                    }
                  }
                  break;
                case ViewerCommandType.ViewAddXYdY:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      if (view.AddXYdY((long)cmd.ParameterList[1], (VFValue)cmd.ParameterList[2], (VFUncertainValue)cmd.ParameterList[3]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not add (x,uncertain y) pair to graph table view");
                    }
                  }
                  break;
                case ViewerCommandType.ViewPrint:
                  if (ViewManagerList.Count > (int)cmd.ParameterList[0])
                  {
                    IVFGraphTableView view = ((VFGraphTableViewManager)ViewManagerList[(int)cmd.ParameterList[0]]).View;
                    if (view != null)
                    {
                      if (view.Print((bool)cmd.ParameterList[1], (bool)cmd.ParameterList[2]) == false)
                        Log(VFLogSeverityTypeE.Critical, "Could not print graph table view content");
                    }
                  }
                  break;
              }
            }
            // Removal happens after the command has run, whether or not its type was recognised,
            // so an unknown command type cannot block the queue.
            CommandList.RemoveAt(0);
          }
          // Idle pause between polling passes; new commands wait at most about this long before
          // the worker sees them.
          Thread.Sleep(10);
        }
        // clear all pending commands
        CommandList.Clear();
      }
      catch (Exception ex)
      {
        // An exception from any command is logged and ends the worker; commands still queued
        // remain in the list.
        Log(ex);
        Log(VFLogSeverityTypeE.Critical, string.Format("Exception occurred in a graph table viewer manager thread"));
        return;
      }
      // Reached after a ViewerClose command has stopped the loop, which ends the wait in Close.
      Running = false;
    }
    //------------------
    public bool Running
    {
      get { return m_Running; }
      set { m_Running = value; }
    }
    object ReturnValue
    {
      get { return m_ReturnValue; }
      set { m_ReturnValue = value; }
    }
    bool ReturnValueAccessible
    {
      get { return m_ReturnValueAccessible; }
      set { m_ReturnValueAccessible = value; }
    }
    bool ReturnValuePickedUp
    {
      get { return m_ReturnValuePickedUp; }
      set { m_ReturnValuePickedUp = value; }
    }
    public ArrayList CommandList
    {
      get { return m_CommandList; }
    }
    /// <summary>
    /// Cleans up thread.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool CleanUp()
    {
      // Only attempted while the worker is alive; the factory manager's Close calls this for every
      // viewer manager before closing the factory.
      if (m_ViewerThread != null && m_ViewerThread.IsAlive == true)
        m_ViewerThread.Abort();
      return true;
    }

    /// <summary>
    /// Shared with the worker, which reads view managers from it by index while CreateView appends
    /// to it.
    /// </summary>
    protected ArrayList ViewManagerList
    {
      get { return m_ViewManagerList; }
    }
    //-------------
    //Window Position
    /// <summary>
    /// Gets or sets the window position.
    /// </summary>
    /// <value>The window position.</value>
    public Rectangle WindowPosition
    {
      // Passed straight to the wrapped viewer on the caller's thread, not through the command
      // list.
      set { Viewer.WindowPosition = value; }
      get { return Viewer.WindowPosition; }
    }


    //==============
    //Create View  
    //==============

    /// <summary>
    /// Creates the graph view.
    /// </summary>
    /// <returns>Graph table view.</returns>
    public IVFGraphTableView CreateView()
    {
      if (Viewer == null)
        return null;
      // The current count becomes the new index before the add, so index and list position match.
      // Example: with two views already created, the new manager gets index 2 and is stored as
      // ViewManagerList[2].
      VFGraphTableViewManager viewManager = new VFGraphTableViewManager(ViewManagerList.Count, this);
      ViewManagerList.Add(viewManager);
      // The view manager itself is the only parameter, so the worker can attach the view it
      // creates to it.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewerCreateView, new object[] { viewManager });
      CommandList.Add(command);
      return viewManager;
    }

    //==============
    //Show  
    //==============

    /// <summary>
    /// Shows the viewer.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Show()
    {
      if (Viewer == null)
        return false;
      // No parameter list is needed; the ViewerShow case reads nothing from it.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewerShow, null);
      CommandList.Add(command);
      return true;
    }
    //==============
    //Hide  
    //==============

    /// <summary>
    /// Hides the viewer.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Hide()
    {
      if (Viewer == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewerHide, null);
      CommandList.Add(command);
      return true;
    }
    //==============
    //Close  
    //==============
    /// <summary>
    /// Closes the viewer.
    /// </summary>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Close()
    {
      if (Viewer == null)
        return false;
      // The close command is queued behind any pending work, so everything queued earlier is
      // handled before the viewer closes.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewerClose, null);
      CommandList.Add(command);
      DateTime startTimeStamp = DateTime.Now;
      // Polls Running every 10 ms for up to 30 seconds; on timeout it sets Running to false, logs
      // a warning and continues as if closed.
      TimeSpan waitTimeSpan = TimeSpan.FromSeconds(30);
      while (Running == true)
      {
        Thread.Sleep(10);
        if (DateTime.Now - startTimeStamp > waitTimeSpan)
        {
          Running = false;
          Log(VFLogSeverityTypeE.Warning, "Could not close a graph/table viewer");
          break;
        }
      }// while...
      // Done after the wait in both the normal and timeout cases, so the factory manager no longer
      // includes this instance in its own Close.
      ViewerFactoryManager.ViewerManagerList.Remove(this);
      return true;
    }


    //==================
    //Print
    //==================

    /// <summary>
    /// Prints the view.
    /// </summary>
    /// <param name="printGraphs">Specifies if graphs should be printed.</param>
    /// <param name="printTables">Specifies if tables should be printed.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool Print(bool printGraphs, bool printTables)
    {
      if (Viewer == null)
        return false;
      // The ViewerPrint case reads these back as parameters 0 and 1 and logs any failure, since
      // this call already returned true.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewerPrint, new object[] { printGraphs, printTables });
      CommandList.Add(command);

      return true;
    }

    /// <summary>
    /// Saves the instance to a file.
    /// </summary>
    /// <param name="fileName">File.</param>
    /// <returns>If successful <c>true</c>. Otherwise <c>false</c>.</returns>
    public override bool SaveTo(string fileName)
    {
      if (Viewer == null)
        return false;
      // Only the file name is queued; the worker performs the save later and logs it if the
      // wrapped viewer reports failure.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewerSaveTo, new object[] { fileName });
      CommandList.Add(command);
      return true;
    }
  }
}
