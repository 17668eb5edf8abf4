/*
 * Drives a one- or two-channel waveform generator over VISA, exposing instrument-wide arb and
 * stimulus calls that delegate to per-channel objects. The constructor builds a channel array up
 * front, and Connect rebuilds it after the base connection so the count can come from the
 * instrument's *OPT? reply. Most setters loop over every channel, while the getters,
 * SetTermination and the three-argument SetLevels use only the first channel. Connect also writes
 * a remote-control notice to the front display, and Disconnect clears it.
 */
using TelbeRen.ValiFrame.Base;
using System;

namespace TelbeRen.ValiFrame.Instruments
{
  public class VFAg81150A : VFVisaInstrument, IVFArb, IVFStimulus
  {
    public VFAg81150A()
    {
      Name = "Agilent Waveform Generator";
      m_company.Value = "Agilent Technologies";
      m_model.Value = "81150A";
      m_instrumentType = InstrumentType.SweeperGenerator;
      m_offline.Value = true;

      // GetNumberOfChannels returns 2 whenever Connected is false. Channel objects get 1-based
      // numbers (c + 1) while the array stays 0-based.
      m_Channels = new VFAg81150AChannel[GetNumberOfChannels()];
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c] = new VFAg81150AChannel(this, c + 1);
    }

    public VFAg81150AChannel[] Channels => m_Channels;

    public int NumberOfChannels => m_Channels != null ? m_Channels.Length : 0;

    public override VFVersion GetVersion()
    {
      return new VFVersion(1, 0, GetBuildDateTime(), "");
    }

    public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
    {
      base.Connect(address, timeOut, queryIdentity, performReset);

      // Rebuilt after base.Connect so GetNumberOfChannels can query the instrument; the channel
      // objects made by the constructor are replaced.
      m_Channels = new VFAg81150AChannel[GetNumberOfChannels()];
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c] = new VFAg81150AChannel(this, c + 1);

      SetDisplayText(Model + " is currently controlled via remote.\n\n" + "Do not change any settings!");

      Offline = false;

      // If the company string contains neither name, the Name set in the constructor stays.
      if (Company.Contains("Agilent")) Name = "Agilent Waveform Generator";
      else if (Company.Contains("Keysight")) Name = "Keysight " + Model;
    }

    public override void Disconnect()
    {
      // A failed ClearDisplay is swallowed so base.Disconnect still runs.
      try
      {
        ClearDisplay();
      }
      catch
      {
        // Ignored, prevent exception if comms are broken
      }

      base.Disconnect();
    }

    public void SetDisplayState(bool state)
    {
      if (state) SendCommand("DISPlay ON");
      else SendCommand("DISPlay OFF");
    }

    public void SetDisplayText(string text)
    {
      // Embedded double quotes are doubled to stay inside the quoted SCPI string, e.g. a"b is sent
      // as "a""b". Null text concatenates as nothing and sends an empty quoted string.
      SendCommand(":DISP:TEXT \"" + text?.Replace("\"", "\"\"") + "\"");
    }

    public void ClearDisplay()
    {
      SendCommand(":DISP:TEXT:CLE");
    }

    public IVFArbChannel GetChannel(int no)
    {
      // Takes a 0-based index, unlike the 1-based channel numbers; any index outside the array
      // gives null.
      if (no >= 0 && no < m_Channels.Length) return m_Channels[no];
      return null;
    }

    public void SetState(bool on)
    {
      // Switches both the normal and the complement output of each channel.
      for (var c = 0; c < m_Channels.Length; c++)
      {
        m_Channels[c].SetOutput(on);
        m_Channels[c].SetOutputComplement(on);
      }
    }

    public int GetNumberOfChannels()
    {
      if (!Connected) return 2;

      //detect number of channels
      var options = QueryString("*OPT?");
      // Any reply containing the character 1 counts as a one-channel unit, e.g. "0,1" gives 1;
      // every other reply gives 2.
      if (options.Contains("1")) return 1; //1 channel
      return 2;//two channels
    }

    public void SetClockSource(ClockSourceE source)
    {
      if (!Connected) return;
      // Internal maps to automatic reference selection; any other source is sent as its enum name.
      if (source == ClockSourceE.INTernal)
        SendCommand(":ROSC:SOUR:AUTO");
      else
        SendCommand(":ROSC:SOUR " + source);
    }

    public void CombineChannels(bool combine)
    {
      if (combine) SendCommand("CHAN:MATH PLUS");
      else SendCommand("CHAN:MATH OFF");
    }

    public void SetFrequencyCouplingState(bool enabled)
    {
      if (enabled) SendCommand("TRAC:FREQ ON");
      else SendCommand("TRAC:FREQ OFF");
    }

    public string GetOptions()
    {
      if (!Connected) return "";
      return QueryString("*OPT?");
    }

    public string GetLicenseInfo(string optionName)
    {
      if (!Connected) return "";
      return QueryString(":SYST:LICENSE:INFO? \"" + optionName?.Replace("\"", "\"\"") + "\"");
    }

    /// <summary>
    /// Returns fixed limits without querying the instrument. Minimum and maximum sampling rate are
    /// equal, so SamplingRate is always 2e9.
    /// </summary>
    public AwgParameter GetAwgParameter()
    {
      var param = new AwgParameter();
      param.MaxDacValue = 8191;
      param.MinDacValue = -8191;
      param.DacVoltageRatio = 0.001;
      param.MinSamplingRate = 2e9;
      param.MaxSamplingRate = 2e9;
      param.SamplingRate = param.MaxSamplingRate;
      param.MaxMemorySize = 514288;
      param.MinMemorySize = 1;
      param.FixedSampleRate = true;      //Fixed sampling rate of 2GS/s
      param.MinGranularity = 1;        // Granularity of the wavform length
      param.MinOutputAmplitude = 0.05;
      param.MaxOutputAmplitude = 5.0;
      return param;
    }

    public void Start()
    {
      // Sends a single trigger through the common *TRG command.
      SendCommand("*TRG");
    }

    public void Stop()
    {
      // Stopping puts every channel into manual trigger mode; outputs are not switched off here.
      for (var c = 0; c < m_Channels.Length; c++)
      {
        m_Channels[c].SelectTriggerMode(VFAg81150ATriggerModeE.Manual);
      }
    }

    public void SetFrequency(double frequency)
    {
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetFrequency(frequency);
    }

    public double GetFrequency()
    {
      // Getters read channel 0 only and assume all channels match. The array always holds at least
      // one channel, since GetNumberOfChannels returns 1 or 2.
      return m_Channels[0].GetFrequency();
    }

    public double GetMaxFrequency()
    {
      return m_Channels[0].GetMaxFrequency();
    }

    public double GetMinFrequency()
    {
      return m_Channels[0].GetMinFrequency();
    }

    public void SetAmplitude(double amplitude)
    {
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetAmplitude(amplitude);
    }

    public double GetMaxAmplitude()
    {
      return m_Channels[0].GetMaxAmplitude();
    }

    public double GetMinAmplitude()
    {
      return m_Channels[0].GetMinAmplitude();
    }

    public double GetAmplitude()
    {
      return m_Channels[0].GetAmplitude();
    }

    public void SetOffset(double offset)
    {
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetOffset(offset);
    }

    public double GetOffset()
    {
      throw new NotImplementedException();
    }

    public bool GetOutputProtectionState()
    {
      throw new NotImplementedException("GetOutputProtectionActivated is not implemented");
    }

    public double GetTermination()
    {
      return m_Channels[0].GetTermination();
    }

    public double GetMaxTermination()
    {
      return m_Channels[0].GetMaxTermination();
    }

    public double GetMinTermination()
    {
      return m_Channels[0].GetMinTermination();
    }

    public void SetTermination(double dcTermAmplitude)
    {
      // Only the first channel is set; on a two-channel unit the second keeps its termination.
      m_Channels[0].SetTermination(dcTermAmplitude);
    }

    public void SetLevels(double amplitude, double offset, double termination)
    {
      // Unlike the two-argument overload, this sets levels on channel 0 alone.
      m_Channels[0].SetLevels(amplitude, offset, termination);
    }

    public double GetMaxOffset()
    {
      return m_Channels[0].GetMaxOffset();
    }
    public double GetMinOffset()
    {
      return m_Channels[0].GetMinOffset();
    }


    public void SetLevels(double amplitude, double offset)
    {
      // Applies the same amplitude and offset to each channel.
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetLevels(amplitude, offset);
    }

    public void SetOutput(bool enable)
    {
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetOutput(enable);
    }

    /// <summary>
    /// Normal and complement outputs are set separately; SetOutput and SetOutputComplement cover
    /// the other paths.
    /// </summary>
    public void SetOutputNormal(bool enable)
    {
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetOutputNormal(enable);
    }

    public void SetOutputComplement(bool enable)
    {
      for (var c = 0; c < m_Channels.Length; c++) m_Channels[c].SetOutputComplement(enable);
    }

    public bool GetOutput()
    {
      return m_Channels[0].GetOutput();
    }

    public void SetExternalFrequency(double frequency)
    {
      throw new NotImplementedException();
    }

    public void SetTriggerParameters(double threshold, ArmSlopeE slope, bool terminated)
    {
      throw new NotImplementedException();
    }

    public void SetTriggerSource(ArmSourceE source)
    {
      throw new NotImplementedException();
    }


    public const string VOLATILE = "VOLATILE";
    private VFAg81150AChannel[] m_Channels;
  }
}
