/*
 * Groups three frequency-domain measurement settings: a peak threshold starting at -1e30, a peak
 * excursion of 30 and a measurement count of 10. Each is added to the inherited Properties
 * collection. The threshold and excursion properties hand out the stored objects for in-place
 * edits, while Measurements forwards its int Value.
 */
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.Instruments
{
  public class VFFrequencyDomainMeasSetup : VFPropertyOwner
  {
    private VFValue m_peakTreshold = new VFValue("Peak Threshold", -1e30, UnitType.Power);
    private VFValue m_peakExcursion = new VFValue("Peak Excursion", 30, UnitType.Power);
    private VFInteger m_measurements = new VFInteger("Measurements", 10);

    public VFFrequencyDomainMeasSetup(string name)
      : base(name)
    {
      Properties.Add(m_peakTreshold);
      Properties.Add(m_peakExcursion);
      Properties.Add(m_measurements);
    }

    public VFValue PeakTreshold
    {
      get
      {
        return m_peakTreshold;
      }
    }

    public VFValue PeakExcursion
    {
      get
      {
        return m_peakExcursion;
      }
    }

    public int Measurements
    {
      get
      {
        return m_measurements.Value;
      }
      set
      {
        m_measurements.Value = value;
      }
    }
  }
}
