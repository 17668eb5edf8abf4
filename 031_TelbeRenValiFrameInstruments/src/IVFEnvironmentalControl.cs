/*
 * Adds connect, disconnect, init and a read-only user label to loop control.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFEnvironmentalControl : IVFLoopControl
  {
    void Connect();
    void Disconnect();
    void Init();
    string UserLabel { get; }
  }
}
