/*
 * Digitizes according to a setup object and returns the pattern as a string.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFDigitize
  {
    string GetDigitizedPattern(VFScopeDigitizeSetup setup);
  }

}
