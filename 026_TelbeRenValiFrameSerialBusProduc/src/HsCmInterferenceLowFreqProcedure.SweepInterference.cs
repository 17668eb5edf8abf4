using System;
using System.Threading;

using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
  public partial class HsCmInterferenceLowFreqProcedure
  {
    /// <summary>
    /// Sweeps the interference over the frequency range, one frequency every sweep step time,
    /// while the BER reader counts. Returns the BER of the whole sweep (2 when no bits were counted).
    /// </summary>
    protected double SweepInterference()
    {
      double frequency;

      m_AccumulatedBits = 0.0;
      m_AccumulatedErrors = 0.0;
      m_DPhyEditor.EnableSignalInterference(true);

      m_TestActive = true;
      Thread berThread = new Thread(TestBer);
      berThread.Start();

      bool hasFrequency = m_FrequencyRange.GetFirst(out frequency);
      while (hasFrequency && !Abort)
      {
        m_InterferenceFrequency.Value = frequency;
        m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.HS_SIGNAL, DPhyModeE.HSpeed, m_MeasValue.Value, frequency, true);
        Thread.Sleep((int)(m_SweepStepTime.Value * 1000));
        hasFrequency = m_FrequencyRange.GetNext(out frequency);
      }

      m_TestActive = false;
      berThread.Join();

      if (m_AccumulatedBits <= 0)
        return 2;
      return m_AccumulatedErrors / m_AccumulatedBits;
    }
  }
}
