using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Instruments
{
#if DUPLICATE
  public interface IVFFrequencyLimits
  {
    VFValue MinFrequency { get; }
    VFValue MaxFrequency { get; }
  }
#endif

  public interface IVFPowerLimits
  {
    VFValue MinPower { get; }
    VFValue MaxPower { get; }
  }

  /// <summary>
  /// Simulated frequency counter. The reading is derived from the signal last passed to
  /// DefineSignal, not from any input.
  /// </summary>
  public class VFCounter : VFBaseInstrument, IVFFrequency, IVFFrequencyLimits, IVFPowerLimits
  {
    #region Variables
    /// <summary>
    /// -1 marks a gate time that has not been set.
    /// </summary>
    private VFValue m_gateTime = new VFValue("Gate Time", -1, UnitType.Time);
    protected VFSignal m_signal = new VFSignal("Expected Signal");
    protected VFFrequencyDomainSetup m_setup = new VFFrequencyDomainSetup("Counter Setup");
    private VFValue m_minFrequency = new VFValue("Min Frequency", 0, UnitType.Frequency);
    private VFValue m_maxFrequency = new VFValue("Max Frequency", 50000000000, UnitType.Frequency);
    private VFValue m_minPeriod = new VFValue("Min Period", 0, UnitType.Time);
    private VFValue m_maxPeriod = new VFValue("Max Period", 1, UnitType.Time);
    private VFValue m_minPower = new VFValue("Min Power", 0, UnitType.Power);
    private VFValue m_maxPower = new VFValue("Max Power", 1, UnitType.Power);
    #endregion

    #region Constructor
    public VFCounter() : base("Counter")
    {
      m_instrumentType = InstrumentType.Counter;
      m_offline.Value = true;
    }
    #endregion

    #region VFBaseInstrument implemetation
    public override VFVersion GetVersion()
    {
      return (new VFVersion(1, 0, GetBuildDateTime(), ""));
    }
    #endregion

    #region Public Properties
    public virtual double GateTime
    {
      get
      {
        return m_gateTime.Value;
      }
      set
      {
        m_gateTime.Value = value;
      }
    }
    #endregion

    #region Public Functions

    #region Define Signal
    /// <summary>
    /// Define the expected incoming signal in order to find optimal
    /// trigger levels. This function is normally called in the begining of
    /// each unit test
    /// </summary>
    /// <param name="signal">The signal</param>
    public virtual void DefineSignal(VFSignal signal)
    {
      signal.CopyTo(m_signal);
    }
    #endregion

    #region Setup
    /// <summary>
   /// Define the counter setup to be used
   /// </summary>
   /// <param name="setup">Counter setup</param>
   public virtual bool Setup(VFFrequencyDomainSetup setup)
   {
     setup.CopyTo(m_setup);
      return true;
    }
    #endregion

    #region Measurement functions

    public virtual bool MeasFrequency(out VFMeasurementResult frequency)
    {
      // Frequency is 1/period. The uncertainty is propagated as dT/T², so a 1 ns period with 1 ps
      // uncertainty gives 1 GHz ± 1 MHz. A zero period yields infinity.
      frequency = new VFMeasurementResult("Frequency", 1.0 / m_signal.Period.Value, (m_signal.Period.Uncertainty / m_signal.Period.Value) / m_signal.Period.Value, UnitType.Frequency);
      frequency.ApplyGaussianDistribution();

      return true;
    }
    #endregion
    #endregion

    #region IVFInstrument

    public virtual VFValue MinFrequency
    {
      get
      {
        return m_minFrequency;
      }
    }

    public virtual VFValue MaxFrequency
    {
      get
      {
        return m_maxFrequency;
      }
    }

    public virtual VFValue MinPeriod
    {
      get
      {
        // Period limits are recomputed from the frequency limits on every read. The 0.01 Hz floor
        // keeps a zero min frequency from dividing by zero, which caps MaxPeriod at 100 s.
        m_minPeriod.Value = 1.0 / Math.Max(MaxFrequency.Value, 0.01);
        return m_minPeriod;
      }
    }

    public virtual VFValue MaxPeriod
    {
      get
      {
        m_maxPeriod.Value = 1.0 / Math.Max(MinFrequency.Value, 0.01);
        return m_maxPeriod;
      }
    }

    public virtual VFValue MinPower
    {
      get
      {
        return m_minPower;
      }
    }

    public virtual VFValue MaxPower
    {
      get
      {
        return m_maxPower;
      }
    }

    protected ArrayList m_optionList = new ArrayList();

    public virtual ArrayList OptionList
    {
      get
      {
        return m_optionList;
      }
    }
    #endregion
  }
}
