/*
 * Separated-jitter contract: measurement runs with defaults, with an average count, or by
 * transitions with a cap on runs. Results are then read through an out parameter, and each call
 * returns success as a bool.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFEzjitPlus
  {
    bool MeasureSeparatedJitter();
    bool MeasureSeparatedJitter( int averages );
    bool MeasureSeparatedJitterT( int transitions, int maxRuns );
    bool GetSeparatedJitterData( out VFSeparatedJitterData separatedJitter );
    bool SetDataLength( EzJitDataLengthModeE mode, int isiLead, int isiLag, int numberOfBits );
    bool SetBER( EzJitBerE BER );
    bool SetRjDjBandwidth( EzJitRjDjBandwidthE rjDjBandwidthMode );
    bool SetRjDjMethod( EzJitRjDjMethodE rjDjMethod );
    /// <summary>
    /// The TIE filter type and frequency band are configured here, separately from SetTIEFilter,
    /// which takes only an enable flag.
    /// </summary>
    void ConfigureTIEFilter( VFTIETypeE type, Double startFreq, Double stopFreq );
    void SetTIEFilter( Boolean enabled );
  }
}
