/*
 * Simulates a climate chamber without hardware and starts it offline. Setters store the given
 * target temperature or humidity objects and log them. Each GetTemperature or GetHumidity call
 * moves the stored reading halfway toward its target, calls ApplyGaussianDistribution on it and
 * returns that same reading, so repeated reads close in on the target. Digital channel states live
 * in one bool array sized by NumberOfDigitalChannels; Start, Stop and the SetDigitalChannel
 * methods write it and the getters read it. Every shown bool method returns true unless it throws.
 */
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Instruments
{
  public class VFClimateChamber : VFBaseInstrument
  {
    private VFValue m_minTemperature = new VFValue("Min Temperature", 0, UnitType.Temperature);
    private VFValue m_maxTemperature = new VFValue("Max Temperature", 0, UnitType.Temperature);
    private VFValue m_minHumidity = new VFValue("Min Humidity", 0, UnitType.Percentage);
    private VFValue m_maxHumidity = new VFValue("Max Humidity", 0, UnitType.Percentage);
    /// <summary>
    /// Defaults to 32 channels. The constructor sizes the state array from this value, and the
    /// NumberOfDigitalChannels setter replaces the array whenever it is set.
    /// </summary>
    protected int m_numberOfDigitalChannels = 32;
    protected VFInteger m_baudRate = new VFInteger("baud rate", 19200);

    private VFMeasurementResult m_temperature =
      new VFMeasurementResult("temperature", 25, 1, UnitType.Temperature);
    private VFValue m_targetTemperature = new VFValue("target temperature", 25, UnitType.Temperature);
    private VFMeasurementResult m_humidity =
      new VFMeasurementResult("humidity", 50, 1, UnitType.Percentage);
    private VFValue m_targetHumidity = new VFValue("target humidity", 50, UnitType.Percentage);

    /// <summary>
    /// The single-channel methods index this array directly with no range check, so a channel
    /// number at or past its length throws IndexOutOfRangeException.
    /// </summary>
    protected bool[]                m_digitalChannelStateList;

    public VFClimateChamber()
      : base("Climate Chamber")
    {
      m_instrumentType = InstrumentType.ClimateChamber;
      m_offline.Value = true;

      // Field initializers run before this body, so the array gets the default 32 entries, all
      // false.
      m_digitalChannelStateList = new bool[NumberOfDigitalChannels];
    }

    public override VFVersion GetVersion()
    {
      return new VFVersion(1, 0, GetBuildDateTime(), "");
    }

    #region Properties

    public virtual VFValue MinTemperature
    {
      get
      {
        return m_minTemperature;
      }
    }

    public virtual VFValue MaxTemperature
    {
      get
      {
        return m_maxTemperature;
      }
    }

    public virtual VFValue MinHumidity
    {
      get
      {
        return m_minHumidity;
      }
    }

    public virtual VFValue MaxHumidity
    {
      get
      {
        return m_maxHumidity;
      }
    }

    public int NumberOfDigitalChannels
    {
      get
      {
        return m_numberOfDigitalChannels;
      }
      set
      {
        m_numberOfDigitalChannels = value;
        // Any set, even to the same count, discards every earlier state and leaves all channels
        // off. A caller still holding the array from GetDigitalChannelStates keeps the old one,
        // and a negative count throws OverflowException here.
        m_digitalChannelStateList = new bool[m_numberOfDigitalChannels];
      }
    }

    public VFInteger                BaudRate
    {
      get
      {
        return m_baudRate;
      }
    }

    protected VFMeasurementResult   Temperature
    {
      get
      {
        return m_temperature;
      }
      set
      {
        m_temperature = value;
      }
    }

    protected VFValue               TargetTemperature
    {
      get
      {
        return m_targetTemperature;
      }
      set
      {
        m_targetTemperature = value;
      }
    }

    protected VFMeasurementResult   Humidity
    {
      get
      {
        return m_humidity;
      }
      set
      {
        m_humidity = value;
      }
    }

    protected VFValue               TargetHumidity
    {
      get
      {
        return m_targetHumidity;
      }
      set
      {
        m_targetHumidity = value;
      }
    }
    #endregion Properties

    #region Instrument functions

    #region Start and stop

    public virtual bool Start(DigitalChannelType digitalChannel)
    {
      // The enum value is cast straight to an array index, so a member whose value is at or past
      // the channel count throws before anything is logged.
      m_digitalChannelStateList[(int)digitalChannel] = true;
      Log(VFLogSeverityTypeE.Info, string.Format("Starting '{0}'", digitalChannel.ToString()));

      return true;
    }

    public virtual bool Stop(DigitalChannelType digitalChannel)
    {
      m_digitalChannelStateList[(int)digitalChannel] = false;
      Log(VFLogSeverityTypeE.Info, string.Format("Stopping '{0}'", digitalChannel.ToString()));

      return true;
    }

    #endregion Start and stop

    #region Measurements


    public virtual bool GetTemperature(out VFMeasurementResult temperature)
    {
      // Halves the gap to the target on every read. With a reading of 25 and a target of 45, the
      // value becomes 35 before ApplyGaussianDistribution, then 40 on the next call if nothing
      // else changed it.
      m_temperature.Value = (m_targetTemperature.Value + m_temperature.Value) / 2;
      m_temperature.ApplyGaussianDistribution();

      // Hands out the shared reading object itself, so a value the caller received changes when
      // GetTemperature is called again.
      temperature = m_temperature;

      return true;
    }

    public virtual bool GetTargetTemperature(out VFValue targetTemperature)
    {
      targetTemperature = m_targetTemperature;

      return true;
    }

    public virtual bool GetHumidity(out VFMeasurementResult humidity)
    {
      // Uses the same halving step as temperature: a reading of 50 with a target of 30 becomes 40
      // before ApplyGaussianDistribution.
      m_humidity.Value = (m_targetHumidity.Value + m_humidity.Value) / 2;
      m_humidity.ApplyGaussianDistribution();

      humidity = m_humidity;

      return true;
    }

    public virtual bool GetTargetHumidity(out VFValue targetHumidity)
    {
      targetHumidity = m_targetHumidity;

      return true;
    }

    public virtual bool SetTemperature(VFValue temperature)
    {
      // Keeps the caller's object, not a copy, so later edits to that object change the target;
      // GetTargetTemperature hands the same object back.
      m_targetTemperature = temperature;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting temperature: {0}", temperature.ToFormattedNumberString()));

      return true;
    }

    /// <summary>
    /// The delta limit is only written to the log; it is neither stored nor used by the readings.
    /// </summary>
    public virtual bool SetTemperature(VFValue temperature, VFValue deltaTemperatureLimit)
    {
      m_targetTemperature = temperature;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting temperature: {0} with delta temperature limit: {1}",
          temperature.ToFormattedNumberString(), deltaTemperatureLimit.ToFormattedNumberString()));

      return true;
    }

    public virtual bool SetHumidity(VFValue humidity)
    {
      m_targetHumidity = humidity;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting humidity: {0}", humidity.ToFormattedNumberString()));

      return true;
    }

    public virtual bool SetHumidity(VFValue humidity, VFValue deltaHumidityLimit)
    {
      m_targetHumidity = humidity;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting humididty: {0} with delta humidity limit: {1}",
          humidity.ToFormattedNumberString(), deltaHumidityLimit.ToFormattedNumberString()));

      return true;
    }

    public virtual bool SetTemperatureAndHumidity(VFValue temperature, VFValue humidity)
    {
      m_targetTemperature = temperature;
      // Both targets are replaced before the single log line, and the next reads of each quantity
      // step toward the new values.
      m_targetHumidity = humidity;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting temperature: {0}   humidity: {1}",
          temperature.ToFormattedNumberString(), humidity.ToFormattedNumberString()));

      return true;
    }

    public virtual bool SetTemperatureAndHumidity(VFValue temperature, VFValue deltaTemperatureLimit,
                                                  VFValue humidity, VFValue deltaHumidityLimit)
    {
      m_targetTemperature = temperature;
      m_targetHumidity = humidity;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting temperature: {0} with delta temperature limit: {1}   humidity: {2} with delta humidity limit: {3}",
          temperature.ToFormattedNumberString(), deltaTemperatureLimit.ToFormattedNumberString(),
          humidity.ToFormattedNumberString(), deltaHumidityLimit.ToFormattedNumberString()));

      return true;
    }

    #endregion Measurements

    #region Digital channels

    public virtual bool SetDigitalChannel(int digitalChannel, bool state)
    {
      m_digitalChannelStateList[digitalChannel] = state;

      Log(VFLogSeverityTypeE.Info, string.Format("Setting digital channel: {0}   state:  {1}",
          digitalChannel, state ? "On" : "Off"));

      return true;
    }

    /// <summary>
    /// Sets the digital channels.
    /// </summary>
    /// <param name="states">The states.</param>
    /// <returns></returns>
    public virtual bool SetDigitalChannels(bool[] states)
    {
      // The loop runs over the chamber's channel count, not the input length. With 32 channels,
      // passing 40 states copies the first 32 and logs the warning, while passing 20 states throws
      // IndexOutOfRangeException after copying entries 0 to 19, and null throws
      // NullReferenceException.
      for (int i = 0; i < m_digitalChannelStateList.Length; i++)
      {
        m_digitalChannelStateList[i] = states[i];
      }
      if (states.Length > m_digitalChannelStateList.Length)
      {
         Log(VFLogSeverityTypeE.Warning, string.Format("Too much digital channel states passed, truncating to {0} digital channels",
             m_digitalChannelStateList.Length));
      }
      return true;
    }

    /// <summary>
    /// Gets the state of the digital channels.
    /// </summary>
    /// <param name="digitalChannelsStatesList">The digital channels states list.</param>
    /// <returns></returns>
    public virtual bool GetDigitalChannelStates(out bool[] digitalChannelsStatesList)
    {
       // Returns the internal array rather than a copy, so the caller's writes change the channel
       // states directly.
       digitalChannelsStatesList = m_digitalChannelStateList;
      return true;
    }

    /// <summary>
    /// Gets the state of the digital channel.
    /// </summary>
    /// <param name="digitalChannel">The digital channel.</param>
    /// <param name="state">if set to <c>true</c> [state].</param>
    /// <returns></returns>
    public virtual bool GetDigitalChannelState(int digitalChannel, out bool state)
    {
      // There is no range check, so an index outside 0 to NumberOfDigitalChannels - 1 throws
      // IndexOutOfRangeException.
      state = m_digitalChannelStateList[digitalChannel];
      return true;
    }

    #endregion Digital channels
    #endregion
  }
}
