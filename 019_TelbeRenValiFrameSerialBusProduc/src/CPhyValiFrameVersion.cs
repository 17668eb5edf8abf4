/*
 * Public static, non-readonly fields hold major, minor, custom and build-type version values that
 * any code can read or reassign.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
  public class CPhyValiFrameVersion
  {
    /// <summary>
    /// Each build type has an explicit integer value; RC is 2 though it comes after Release.
    /// </summary>
    public enum BuildTypeE : int
    {
      Beta = 0,
      Release = 1,
      RC = 2,
    }

    public static uint Major = 2;
    public static uint Minor = 1;
    public static string CustomVersion = "0_0";
    public static BuildTypeE BuildType = BuildTypeE.Release;
  }
}
