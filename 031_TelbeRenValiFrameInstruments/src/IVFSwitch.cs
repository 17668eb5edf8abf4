namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Switch matrix driver: sets one slot to a path.
  /// </summary>
  public interface IVFSwitch
  {
    void SetSwitch(int slot, int path);
  }
}
