namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// A call queued for the graph/table viewer thread. The parameters are kept by position; their
  /// layout per command is set by VFGraphTableViewerManager and VFGraphTableViewManager.
  /// </summary>
  public class VFViewerCommand
  {
    //========
    // Member
    //========
    ViewerCommandType m_CommandType;
    object[] m_ParameterList;

    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates a command.
    /// </summary>
    /// <param name="commandType">Command to run.</param>
    /// <param name="parameters">Parameters of the command; null for commands without any.</param>
    public VFViewerCommand(ViewerCommandType commandType, object[] parameters)
    {
      m_CommandType = commandType;
      m_ParameterList = parameters;
    }

    public ViewerCommandType CommandType
    {
      get { return m_CommandType; }
    }

    public object[] ParameterList
    {
      get { return m_ParameterList; }
    }
  }
}
