/*
 * Bundles a start value, an end value and a bit mask into one value type; the constructor copies
 * its arguments unchanged.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
  public struct ColorParameter
  {
    public Int32 StartValue;
    public Int32 EndValue;
    public UInt32 BitMask;

    public ColorParameter(Int32 start, Int32 end, UInt32 bitmask)
    {
      StartValue  = start;
      EndValue    = end;
      BitMask     = bitmask;
    }
  }
}
