/*
 * Serializable set of eight levels, split into p and n fields; SetLevels writes each given level
 * to both halves.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
  [Serializable]
  public struct MipiLevels
  {
    public double V_OHp;
    public double V_OLp;
    public double V_ODp;
    public double V_CMTXp;

    public double V_OHn;
    public double V_OLn;
    public double V_ODn;
    public double V_CMTXn;

    /// <summary>
    /// The parameters come in a different order from the fields: vOL comes before vOH.
    /// </summary>
    public void SetLevels(double vOL, double vOH, double vOD, double vCMTX)
    {
      V_OHp = vOH;
      V_OLp = vOL;
      V_ODp = vOD;
      V_CMTXp = vCMTX;
      V_OHn = vOH; 
      V_OLn = vOL; 
      V_ODn = vOD; 
      V_CMTXn = vCMTX;
    }
  }
}
