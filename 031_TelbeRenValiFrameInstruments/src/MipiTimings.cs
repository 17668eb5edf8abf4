/*
 * Holds one MIPI timing configuration (high-speed and low-power frequencies, a mode and phase
 * durations) and persists it as SOAP XML. Save writes the whole struct to a file. Load
 * deserializes a file into a temporary value and copies its fields into this instance. Because
 * this is a struct, Load changes only the variable it is called on. Serialization and I/O errors
 * are rethrown as VFException carrying the original message.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  [Serializable]
  public struct MipiTimings
  {
    public double HsFrequency;
    public double LpFrequency;

    public MipiModeE Mode;

    public double T_HsZero;
    public double T_HsPrepare;
    public double T_HsTrail;
    public double T_HsExit;

    public double T_ClockPrepare;
    public double T_ClockZero;
    public double T_ClockPost;
    public double T_ClockTrail;
    public double T_ClockPre;
    
    /// <summary>
    /// OptionalField lets files written without these members still deserialize; the missing values
    /// are left at zero.
    /// </summary>
    [OptionalField]
    public double T_ClkMiss;
    [OptionalField]
    public double T_Wakeup;
    [OptionalField]
    public double T_Init;

    [OptionalField]
    public double T_InitialSkewCal;
    [OptionalField]
    public double T_PeriodicSkewCal;

    public double T_Lpx
    {
      // Half the low-power period, e.g. LpFrequency 10e6 gives 1/10e6/2 = 5e-8. A zero or negative
      // frequency returns 0 instead of an infinite or negative value.
      get
      {
        if (LpFrequency > 0)
          return 1 / LpFrequency / 2;
        return 0;
      }
    }

    public void Save(string filename)
    {
      try
      {
        var soap = new SoapFormatter();
        // FileMode.Create overwrites any existing file with the same name.
        using (var fs = new FileStream(filename, FileMode.Create))
        {
          try
          {
            soap.Serialize(fs, this);
          }
          catch (SerializationException e)
          {            
            throw new VFException("Failed to serialize setting. Reason: " + e.Message);
          }
          finally
          {
            fs.Close();
          }      
        }
      }
      catch (IOException e)
      {        
        throw new VFException("Failed to save Settings. Reason: " + e.Message);
      }
    }

    public void Load(string filename)
    {
      try
      {
        using (var fs = new FileStream(filename, FileMode.Open))
        {
          try
          {
            var soap = new SoapFormatter();
            // The surrogate selector is given exactly the types this struct's payload contains:
            // the struct, its mode enum and double.
            soap.SurrogateSelector = new SettingTypeFilter(typeof(MipiTimings), typeof(MipiModeE), typeof(double));
            MipiTimings ts = (MipiTimings)soap.Deserialize(fs);

            // Every field is copied by hand, so a newly added field must also be copied here or
            // Load leaves it unchanged.
            HsFrequency = ts.HsFrequency;
            LpFrequency = ts.LpFrequency;
            T_ClockPost = ts.T_ClockPost;
            T_ClockPre = ts.T_ClockPre;
            T_ClockPrepare = ts.T_ClockPrepare;
            T_ClockTrail = ts.T_ClockTrail;
            T_ClockZero = ts.T_ClockZero;
            T_HsPrepare = ts.T_HsPrepare;
            T_HsTrail = ts.T_HsTrail;
            T_HsZero = ts.T_HsZero;

            T_ClkMiss = ts.T_ClkMiss;
            T_HsExit = ts.T_HsExit;
            T_Wakeup = ts.T_Wakeup;
            T_Init = ts.T_Init;

            T_InitialSkewCal = ts.T_InitialSkewCal;
            T_PeriodicSkewCal = ts.T_PeriodicSkewCal;

            Mode = ts.Mode;
          }
          catch (SerializationException e)
          {
            throw new VFException("Failed to de-serialize setting. Reason: " + e.Message);
          }
          finally
          {
            fs.Close();
          }
        }
      }
      catch (IOException e)
      {
        throw new VFException("Failed to load setting. Reason: " + e.Message);
      }
    }
  }
}
