/*
 * Declares the contract for a multi-port pattern and error-counting instrument on top of the
 * common instrument contract. Many per-port operations come as two overloads, one addressed by
 * port alone and one by port plus terminal, so callers choose the granularity under a single name.
 * Application, resource, setting, server and system names are read-write string properties,
 * alongside a parameterless Connect that takes no address of its own.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFBert : IVFInstrument
  {
    void Connect();
    bool ConnectModuleConnectorToDataTerminal( string connector, int port, int terminal );
    bool FindInCapturedPattern( string searchPattern );
    List<BertConnectorInfo> GetConnectorList( BertConnectorTypeE connectorType, BertSpeedClassE speedClass );
    double GetDelayControlInputDeviation( int port );
    double GetDelayControlInputDeviation( int port, int terminal );
    double GetDelayControlInputSensitivity( int port );
    double GetDelayControlInputSensitivity( int port, int terminal );
    /// <summary>
    /// Both counts come back as doubles through out parameters rather than as a return value. The
    /// second overload narrows the counters to one terminal of the port.
    /// </summary>
    void GetErrorCounters( int port, out double receivedBits, out double errorBit );
    void GetErrorCounters( int port, int terminalNumber, out double receivedBits, out double errorBit );
    double GetFrequency();
    /// <summary>
    /// GetNoOfConnectors and GetConnectorList take the same connector-type and speed-class filter
    /// pair; one returns a count and the other a list.
    /// </summary>
    int GetNoOfConnectors( BertConnectorTypeE connectorType, BertSpeedClassE speedClass );
    bool GetPllLocked();
    int GetSegmentPatternLength(string segment);
    BertSystemStateE GetState();
    void LoadSegmentFromFile(string fileName);
    void LoadSetting( string setting );
    void LoadSettingFromFile( string fileName );
    double MeasureAccumulatedBer( int port, int terminalNumber );
    double MeasureAccumulatedBer( int port );
    void ResetErrorCounter( int port );
    void ResetErrorCounter( int port, int terminal );
    void SaveSetting( string setting );
    /// <summary>
    /// The control event is a bare int, so this contract does not fix which values are accepted.
    /// </summary>
    void SequenceControl( int controlEvent );
    void SetClockSource( BertClockSourceE clockSource );
    void SetDelay( int port, double cycles, double offset );
    void SetDelay( int port, int terminal, double cycles, double offset );
    void SetDelayControlInputState( int port, int terminal, bool active );
    void SetDelayControlInputState( int port, bool active );
    void SetFrequency( double frequency );
    void SetPrbs( int polynom );
    void SetSegment( string segment );
    void SetSequence( string sequence );
    void SetSetting( string setting );
    void SetInputState( int port, int terminal, bool state );
    void SetInputState( int port, bool state );
    void SetOutputState( int port, int terminal, bool state );
    void SetOutputState( int port, bool state );
    void SetSystemSwitch( bool state );
    void SetVoltageAmplitudeAndOffset( int port, int terminal, double amplitudeLevel, double offsetLevel );
    void SetVoltageAmplitudeAndOffset( int port, double amplitudeLevel, double offsetLevel );
    /// <summary>
    /// SpeedClass is read-only, while StartMode below is read-write.
    /// </summary>
    BertSpeedClassE SpeedClass { get; }
    bool DelayAutoCalibration();
    void Start();
    BertStartModeE StartMode { get; set; }
    bool StartFirmwareServer( string startupFilePath, string commandLineOptions );
    void Stop();
    string Application { get; set; }
    string Resource { get; set; }
    string ActiveSetting { get; set; }
    string ServerName { get; set; }
    string ServerPort { get; set; }
    string SystemName { get; set; }
  }
}
