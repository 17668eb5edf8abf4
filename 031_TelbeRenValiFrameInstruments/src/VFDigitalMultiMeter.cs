using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
#if DUPLICATE
  public interface IVFLevelLimits
  {
    VFValue MinLevel { get; }
    VFValue MaxLevel { get; }
    VFValue MinAmplitude { get; }
    VFValue MaxAmplitude { get; }
    VFValue MinLOL { get; }
    VFValue MaxLOL { get; }
    VFValue MinHIL { get; }
    VFValue MaxHIL { get; }
    VFValue MinOffset { get; }
    VFValue MaxOffset { get; }
  }
#endif

  /// <summary>
  /// Simulated DC multimeter. It returns the expected level with Gaussian noise, and its derived
  /// level limits are recomputed on each read.
  /// </summary>
  public class VFDigitalMultiMeter : VFBaseInstrument, IVFMeasDCLevel, IVFLevelLimits
  {
    private VFValue m_minLevel = new VFValue("Min Level", -1, UnitType.Voltage);
    private VFValue m_maxLevel = new VFValue("Max Level", 1, UnitType.Voltage);
    private VFValue m_minAmplitude = new VFValue("Min Amplitude", 0, UnitType.Voltage);
    private VFValue m_maxAmplitude = new VFValue("Max Amplitude", 0.5, UnitType.Voltage);
    private VFValue m_minOffset = new VFValue("Min Offset", 0, UnitType.Voltage);
    private VFValue m_maxOffset = new VFValue("Max Offset", 0, UnitType.Voltage);
    private VFValue m_minHIL = new VFValue("Min HIL", 0, UnitType.Voltage);
    private VFValue m_maxHIL = new VFValue("Max HIL", 0, UnitType.Voltage);
    private VFValue m_minLOL = new VFValue("Min LOL", 0, UnitType.Voltage);
    private VFValue m_maxLOL = new VFValue("Max LOL", 0, UnitType.Voltage);

    public VFDigitalMultiMeter()
      : base("Digital Multimeter")
    {
      m_instrumentType = InstrumentType.DigitalMultiMeter;
      m_offline.Value = true;
    }

    public override VFVersion GetVersion()
    {
      return (new VFVersion(1, 0, GetBuildDateTime(), ""));
    }

    public virtual bool MeasDCLevel(VFUncertainValue expectedLevel, out VFMeasurementResult level)
    {
      // The out value stays null whenever the method returns false.
      level = null;

      // Only level units are accepted. Anything else is logged as an error and rejected.
      if (expectedLevel.Unit != UnitType.Voltage)
      {
        Log(VFLogSeverityTypeE.Critical, "Expected level unit (\"{0}\") is not correct. Expected: \"{1}\"",
              expectedLevel.Unit.ToString(), UnitType.Voltage.ToString());
        return false;
      }

      level = new VFMeasurementResult("DC Level", expectedLevel.Value, expectedLevel.Uncertainty, UnitType.Voltage);
      level.ApplyGaussianDistribution();

      return true;
    }

    public virtual VFValue MinLevel
    {
      get
      {
        return m_minLevel;
      }
    }

    public virtual VFValue MaxLevel
    {
      get
      {
        return m_maxLevel;
      }
    }

    public virtual VFValue MinAmplitude
    {
      get
      {
        return m_minAmplitude;
      }
    }

    public virtual VFValue MaxAmplitude
    {
      get
      {
        return m_maxAmplitude;
      }
    }

    /// <summary>
    /// The derived limits depend on one another. MinOffset goes through MinLOL and MaxAmplitude.
    /// With the defaults (-1 to 1 level, 0.5 max amplitude) it gives MinOffset -0.75 and MaxOffset
    /// 0.75.
    /// </summary>
    public virtual VFValue MinOffset
    {
      get
      {
        m_minOffset.Value = MinLOL.Value + MaxAmplitude.Value / 2.0;
        return m_minOffset;
      }
    }

    public virtual VFValue MaxOffset
    {
      get
      {
        m_maxOffset.Value = MaxHIL.Value - MaxAmplitude.Value / 2.0;
        return m_maxOffset;
      }
    }

    public virtual VFValue MinHIL
    {
      get
      {
        // Defaults give MinHIL = -1 + 0 = -1.
        m_minHIL.Value = MinLOL.Value + MinAmplitude.Value;
        return m_minHIL;
      }
    }

    public virtual VFValue MaxHIL
    {
      get
      {
        m_maxHIL.Value = MaxLevel.Value;
        return m_maxHIL;
      }
    }

    public virtual VFValue MinLOL
    {
      get
      {
        m_minLOL.Value = MinLevel.Value;
        return m_minLOL;
      }
    }

    public virtual VFValue MaxLOL
    {
      get
      {
        // Defaults give MaxLOL = 1 - 0 = 1, because MinAmplitude is 0.
        m_maxLOL.Value = MaxHIL.Value - MinAmplitude.Value;
        return m_maxLOL;
      }
    }
  }

}
