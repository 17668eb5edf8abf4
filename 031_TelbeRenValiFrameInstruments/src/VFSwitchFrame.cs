/*
 * Pairs a frame index with switch module types, both set only by the constructor.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public struct VFSwitchFrame
  {
    private int m_FrameIndex;
    private VFSwitchTypeE[] m_Modules;

    public int FrameIndex
    {
      get { return m_FrameIndex; }
    }

    public VFSwitchTypeE[] Modules
    {
      get { return m_Modules; }
    }

    public VFSwitchFrame(int frameIndex, params VFSwitchTypeE[] modules)
    {
      m_FrameIndex = frameIndex;
      // Keeps the array reference as passed; with no module arguments, params supplies an empty
      // array.
      m_Modules = modules;
    }
  }
}
