using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    #region Agilent Keysight

    /// <summary>
    /// Describes an Oscilloscope input channel. Oscilloscope input channel inherits IVFInstrument, meaning 
    /// that methods otherwise taking IVFInstrument (from IVFInstruments) as a parameter e.g. int Connect(IVFInstrument Instrument)
    /// may also handle this interface.
    /// </summary>
    public interface IVFAgDsoChannel
        : IVFInstrument, IVFScopeInputChannel, IVFDeEmbedding
    {
        /// <summary>
        /// Check if the channel is ready to receive commands.
        /// </summary>
        bool CheckReadyState();

        /// <summary>
        /// Disables any external scaling that has been applied to channel.
        /// </summary>
        void DisableExternalScaling();

        /// <summary>
        /// Sets external scaling (gain or attenuation, offset and unit label) on the specified channel.
        /// </summary>
        /// <param name="gain">Gain value. Unit is Volt/Volt of divided (depending of gainRatio = true) or Volts per Volt.</param>
        /// <param name="gainRatio">Determine whether the gain unit is Volt (false) or divided by Volt (true).</param>
        /// <param name="offset">Offset value in same unit as gain.</param>
        /// <param name="unit">Unit label of the channel. Unit must be a valid SCPI string.</param>
        void SetExternalScaling(double gain, bool gainRatio, double offset, string unit);

        /// <summary>
        /// Make sure that the selected Differential Probe has been connected in Differential measurement mode.
        /// Also used when trying to make diff measurements on single-ended probes.
        /// </summary>
        /// <param name="differential">Boolean value, true if differential.</param>
        void SetSignalTypeDifferential(bool differential);

        /// <summary>
        /// If differential signal type and when channel is switched on, return True, else go return False.
        /// </summary>
        bool GetSignalTypeDifferential();

        /// <summary>
        /// Returns the DSO probe amplifier type for the current channel.
        /// </summary>
        /// <returns>Probe amplifier type for the current channel.</returns>
        VFDsoProbeAmplifierE GetProbeAmplifierType();

        /// <summary>
        /// Returns the DSO probe head type for the current channel.
        /// </summary>
        /// <returns>Probe head model number for the current channel.</returns>
        string GetProbeHeadType();

        /// <summary>
        /// Sets the termination type of DSO probe head for the current channel
        /// </summary>
        /// <param name="terminationType">Termination type of DSO probe head for the current channel</param>
        /// <param name="voltageForInternalTermination">The voltage for fixed internal termination.</param>
        void SetProbeHeadTermination(VFDsoProbeHeadTerminationE terminationType, double voltageForInternalTermination);
    }

    /// <summary>
    /// Eye diagram measurement. Handle identifies the measurement on the instrument and has to be
    /// set before the other calls are used.
    /// </summary>
    public interface IVFAgEyeDiagram
    {
        int Handle { get; set; }
        void AbortMeasurement();
        void CloseMeasurement();
        double GetAmplitude();
        double GetCrossVoltage();
        double GetDutyCycleDistortion();
        double GetEyeHeight();
        int GetEyeHeightPoint();
        double GetEyeWidth();
        double GetFallTime();
        double GetHighLevel();
        double GetJitterPeakPeak();
        double GetJitterRms();
        double GetLowLevel();
        double GetMeasurementProgress();
        int GetPersistenceTime();
        string GetResultList();
        double GetRiseTime();
        long GetSampleCount();
        double GetSignalNoiseRatio();
        bool GetTransitionTimeState8020();
        void SetBerThresholdTypeToZero(bool state);
        /// <summary>
        /// Eye height is measured at this percent position across the eye.
        /// </summary>
        void SetEyeHeightPoint(int percent);
        void SetPersistenceTime(int seconds);
        void SetThresholdBer(double threshold);
        void SetTransitionTimeStateTo8020(bool state);
        /// <summary>
        /// Start, Abort and Close act on the measurement that Handle refers to.
        /// </summary>
        void StartMeasurement();
    }

    /// <summary>
    /// Describes an Arbitrary Waveform Generator channel including its stimulus options and noise.
    /// </summary>
    public interface IVFArb
        : IVFStimulus, IVFInstrument
    {
        /// <summary>
        /// Returns one output channel; valid numbers depend on GetNumberOfChannels.
        /// </summary>
        IVFArbChannel GetChannel(int channel);

        /// <summary>
        /// Get the number of AWG channels. Validframe will add this number of channels.
        /// </summary>
        /// <returns>The number of AWG channels.</returns>
        int GetNumberOfChannels();

        /// <summary>
        /// Selects whether to use internal or external clock source or have it automatically depend on the Arm Source.
        /// </summary>
        /// <param name="clockSource">Internal, External or Automatic clock depend on the Arm Source.</param>
        void SetClockSource(ClockSourceE clockSource);

        /// <summary>
        /// Combine the two output channels.
        /// </summary>
        /// <param name="combine">Using True for combining, using False for using combining ckannels back to separate channels.</param>
        void CombineChannels(bool combine);

        /// <summary>
        /// When using external clock source, sets the clock frequency.
        /// </summary>
        /// <param name="frequency">Frequency of the external clock source in Hz.</param>
        void SetExternalFrequency(double frequency);

        /// <summary>
        /// Select the IF or RF path on the 8195A module. The module version must support selecting the IF or RF path. 
        /// This means that module option XXT, with X matching the X in an MXXT option, is required on the module.
        /// This command will send the SCPI ABORt command to stop the current generation.Then send SOURce1:DACModulation:MODE command, and send
        /// SYSTem:SETup:REFerence lo_freq command to specify the lo_freq. AWG Model No: M8195A (option 2XT, 4XT)
        /// </summary>
        /// <param name="state">If True selects the IF path. If False selects the RF path.</param>
        void SetFrequencyCouplingState(bool state);

        /// <summary>
        /// Gets the AwgParameters from the ISG.
        /// </summary>
        /// <returns>A AwgParameter struct filled with the values</returns>
        AwgParameter GetAwgParameter();

        /// <summary>
        /// Query AWG for output protection trips.
        /// </summary>
        /// <returns>True if AWG reports a protection trip. False if not.</returns>
        bool GetOutputProtectionState();

        /// <summary>
        /// Start generation. This function does not check if output has been enabled. 
        /// </summary>
        void Start();

        /// <summary>
        /// Stop generation.
        /// </summary>
        void Stop();

        /// <summary>
        /// Set trigger specific parameters.
        /// </summary>
        /// <param name="threshold">Amplitude level at which the instrumnet recognizes an edge. Set in volt.</param>
        /// <param name="slope">Polarity of trigger edge.</param>
        /// <param name="terminated">Termination on/off.</param>
        void SetTriggerParameters(double threshold, ArmSlopeE slope, bool terminated);

        /// <summary>
        /// Selects immedate, manual or external start, for AWGs only possible for synchronous operation.
        /// </summary>
        /// <param name="source">Immedate, Manual or External arm source.</param>
        void SetTriggerSource(ArmSourceE source);
    }

    /// <summary>
    /// Describes an Arbitrary Waveform Generator Output Channel including stimulus options and noise.
    /// </summary>
    public interface IVFArbChannel
        : IVFNoise, IVFFunctionGenerator, IVFStimulus, IVFInstrument, IVFSequencing
    {
        /// <summary>
        /// If true force output amplitude to zero.
        /// For agilent AWGs this is the Force To Zero output mode.
        /// </summary>
        bool ForceAmplitudeToZeroMode { get; set; }

        /// <summary>
        /// Set channel amplifier mode.
        /// </summary>
        /// <param name="mode">Amplifier mode. Set to High Voltage (HIVoltage) or High Bandwith (HIBandwidth).</param>
        void SetAmplifierMode(ArbChAmplifierModeE mode);

        /// <summary>
        /// Set output channel delay.
        /// </summary>
        /// <param name="seconds">Delay in seconds can range from -1e-6 to +11e-6 depending on the sample rate.</param>
        void SetDelay(double seconds);

        /// <summary>
        /// Get output channel delay.
        /// </summary>
        /// <returns>Returns the channel delay.</returns>
        double GetDelay();

        /// <summary>
        /// Turns the sin(x)/x interpolation on or off. Note that the command 'preset' will reset this value to the default value.
        /// </summary>
        /// <param name="enable">Setting the value to true will enable the interpolation, false to disable. Default true.</param>
        void SetInterpolation(bool enable);

        /// <summary>
        /// Query AWGs for output protection trips.
        /// </summary>
        /// <returns>True if AWG reports a protection trip. False if not.</returns>
        bool GetOutputProtectionState();

    }

    /// <summary>
    /// TelbeRen ValiFrame interface for communication with a BER meter.
    /// </summary>
    public interface IBerReader
    {
        /// <summary>Start BER reading/measuring equipment.</summary>
        void Connect(string address);

        /// <summary>Disconnect from BER reading/measuring equipment</summary>
        void Disconnect();

        /// <summary>Initialize BER reading.</summary>
        void Init(string mode);

        /// <summary>Reset BER reading DUT errors etc.</summary>
        void ResetDut();

        /// <summary>Start BER reading.</summary>
        void Start();

        /// <summary>Stop BER reading.</summary>
        void Stop();

        /// <summary>Read the current BER result without using Stop.
        /// Can be used without starting and stopping the BER counter.</summary>
        void GetCounter(out double bitCounter, out double errorCounter);

        /// <summary>Check of the BERT hardward supports Get Counter commands when it is running.</summary>
        bool GetReadCounterWithoutStopSupported();

        /// <summary>Bits per sent frame (for the intended PRBS pattern)</summary>
        double BitsPerFrame { get; set; }
        /// <summary>Bits per sent frame actually counted by the hardware</summary>
        double CountedBitsPerFrame { get; set; }
    }

    #endregion


}
