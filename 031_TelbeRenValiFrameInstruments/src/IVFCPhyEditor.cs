/*
 * Declares the contract for a waveform-editor control that is given generator and oscilloscope
 * addresses and sets levels, timing, impairments, pattern files and protocol sequence parameters.
 * It extends IDisposable instead of the common instrument contract, so it carries its own
 * Connected flag and Reset, and the caller that holds it is responsible for disposing it.
 * StartTransaction and EndTransaction form a pair. Start, Stop, Running and
 * SystemFrameGenerationProgress control output and report on it.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFCPhyEditor : IDisposable
  {
    /// <summary>
    /// The calibration mode is selected by an enum argument, so one method covers every mode.
    /// </summary>
    void CalibrateAWG( CPhyDeskewModeE mode );
    void EndTransaction();
    bool Reset();
    bool Running();
    void SetAWGModel( string model );
    /// <summary>
    /// The two generator addresses and the oscilloscope address are set through separate methods,
    /// each as a VISA address string.
    /// </summary>
    void SetAWG1VisaAddress( string visaAddress );
    void SetAWG2VisaAddress( string visaAddress );
    void SetAWGSampleRate( double samplingValue );
    void SetAWGStartMode( CPhyStartModeE mode );
    void SendAWGStartTrigger();
    void SetDSOVisaAddress( string visaAddress );
    /// <summary>
    /// Per-line setters take a CPhyLineE selector first, so a single method serves every line that
    /// the enum names.
    /// </summary>
    void SetESpikeArea( CPhyLineE line, double eSpikeArea );
    void SetESpikeLogicalOneInputVoltage( CPhyLineE line, double voltageValue );
    void SetESpikeLogicalZeroInputVoltage( CPhyLineE line, double voltageValue );
    void SetESpikeMode( CPhyLineE line, CPhyESpikeModeE eSpikeMode );
    void SetHsSymbolRate( double symbolRate);
    void SetHsTerminationResistor( double resistorValue );
    void SetHsTerminationVoltage( double voltageValue );
    void SetBUJRms( double rmsValue );
    void SetHsFallTime( double timeValue );
    void SetHsRiseTime( double timeValue );
    void SetSJ( double amplitude, double frequency );
    void SetHsDcd( double amplitude );
    void SetLPInterference( CPhyLineE line, double amplitudePK );
    void SetDelay( CPhyLineE line, double timeValue );
    void SetHsHighLevel( CPhyLineE line, double voltageValue );
    void SetHsLowLevel( CPhyLineE line, double voltageValue );
    void SetHsMidLevel( CPhyLineE line, double voltageValue );
    void SetLpHighLevel( CPhyLineE line, double voltageValue );
    void SetLpLowLevel( CPhyLineE line, double voltageValue );
    void SetLpSymbolRate( double symbolRate);
    void SetLpTerminationResistor( double resistorValue );
    void SetLpTerminationVoltage( double voltageValue );
    void SetLpPulseWidthModulation( bool value );
    void SetLpPulseWidth( double value );
    void SetOutAmplitude( double voltageValue );
    void SetOutOffset( double voltageValue );
    void SetOutTermination( CPhyTermVoltageE resistorValue );
    /// <summary>
    /// Pattern file setters take a path parameter named as relative, and this contract does not fix
    /// the base the path resolves against.
    /// </summary>
    void SetPatternInitFile( string relativePath );
    void SetPatternLoop( CPhyPatternLoopE loopType );
    void SetPatternLoopFile( string relativePath );
    void SetPatternPRBSSeed( string seed );
    void SetProtocolAutoTransition( bool auto );
    void SetProtocolHsExitDuration( double timeValue );
    void SetProtocolHsPostPattern( string patternText );
    void SetProtocolHsPreambleBeginPattern( string patternText );
    void SetProtocolHsPreambleEndPattern( string patternText );
    void SetProtocolHsPreambleProgPattern( string relativePath );
    void SetProtocolHsPrepareDuration( double timeValue );
    void SetProtocolHsRequestDuration( double timeValue );
    void SetProtocolHsSyncPattern( string patternText );
    void SetTriggerHighLevel( double levelValue );
    void SetTriggerLowLevel( double levelValue );
    void Start();
    void StartTransaction();
    void Stop();
    /// <summary>
    /// Progress comes back as a double, and this contract does not fix its scale.
    /// </summary>
    double SystemFrameGenerationProgress();
    bool Connected { get; }
    /// <summary>
    /// ISI has three parts: an on/off switch, a scale value and a per-line file.
    /// </summary>
    void SetISIState( bool enable );
    void SetISIScale( double value );
    void SetISI( CPhyLineE line, string file );
    void SetStartTriggerMode( CPhyStartTriggerE mode );
  }
}
