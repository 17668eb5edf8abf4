/*
 * Factory that builds VFAgM8195A components, alongside channel-mode and FIR-filter enums; online
 * and offline creation follow identical steps and always return true.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  public enum  VFAgM8195AChannelModeE
  {
    SINGle,
    DUAL,
    DCDuplicate,
    FOUR,
    MARKer,
  }

  public enum VFAgM8195AFirFilterTypeE
  {
    NYQuist,
    LINear,
    ZOH,
    USER,
  }

  internal class VFInstanceCreator : VFComponent
  {
    public VFInstanceCreator() : base()
    {

    }

    public override bool CreateInstance(out IVFComponentClass instance)
    {
      instance = new VFAgM8195A();
      instance.OnCreate();
      // Registering after OnCreate means VFVersions receives an instance that has already run its
      // creation step.
      VFVersions.GetInstance().AddInstrumentVersion(instance);
      return true;
    }

    public override bool CreateOfflineInstance(out IVFComponentClass instance)
    {
      instance = new VFAgM8195A();
      instance.OnCreate();
      VFVersions.GetInstance().AddInstrumentVersion(instance);
      return true;
    }
  }
}
