using System;
using System.Diagnostics.CodeAnalysis;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Interface for the lab times J-BERT N4903A.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IVFJBert : IVFInstrument
    {
        #region PrimaryInterfaces
        /// <summary>
        /// Gates B-only features; SetRandomJitterRMS is documented to work only when this is true,
        /// so check it before calling.
        /// </summary>
        bool IsJBertB { get; }

        /// <summary>
        /// A bare pattern name passed to the name-only pattern overloads has to be resolved
        /// somewhere, and this is the folder this contract exposes for that.
        /// </summary>
        string DefaultPatternFolder { get; set; }

        /// <summary>
        /// Alignment mode and symbol are separate calls, so a mode change leaves the previously set
        /// symbol in place.
        /// </summary>
        void Set10bAlignmentMode(JBert10bAlignmentModeE mode);
        void Set10bAlignmentSymbol(JBert10bAlignmentSymbolE symbol);
        void SetAnalyserSweepDelay(double delay);
        void SetAnalyserVoltageTreshold(double threshold);
        void SetAnalyzerCdrBitrate(double targetBitRate);
        void SetAnalyzerClockEdge(JBertClockEdgeE edge);
        /// <summary>
        /// Single-bit error location; SetAnalyzerErrorBlockLocation is the ranged form, and
        /// SetAnalyzerErrorLocationMode chooses between them.
        /// </summary>
        void SetAnalyzerErrorBitLocation(uint location);
        /// <summary>
        /// Start and length are unsigned, so a negative position cannot be expressed.
        /// </summary>
        void SetAnalyzerErrorBlockLocation(uint start, uint length);
        void SetAnalyzerErrorLocationMode(JBertErrorLocationModeE mode);
        /// <summary>
        /// Supplies pattern data, a name and a format in one call; the single-argument overload
        /// passes only a name and so refers to a pattern that already exists.
        /// </summary>
        void SetAnalyzerPattern(string pattern, string patternName, PatternFormatE format);
        void SetAnalyzerPattern(string patternName);
        void SetAnalyzerPolarity(JBertPolarityE polarity);
        void SetAnalyzerPrbs(int prbs);
        void SetAnalyzerTracPatternState(bool state);
        void SetAutoAlignBerThreshold(JBertAlignmentBerThresholdE threshold);
        void SetAuxDataMode(JBertAuxDataModeE mode);
        void SetAUXSequence(string sequence);
        void SetBoundedUncorrelatedJitter(double jitterValuePeakPeak);
        void SetBoundedUncorrelatedJitterPRBS(JBertBUjPRBSTypeE prbsType);
        void SetBoundedUncorrelatedJitterPRBSDataRate(JBertBUjPRBSDataRateE prbsDataRate);
        void SetCalculatedBerMode(JBertErrorRatioModeE mode);
        void SetCdrFineAdjust(double fineAdjust);
        void SetCdrLoopBandwidth(double loopbandWidth);
        void SetCdrPeaking(double peaking);
        void SetCdrSscDeviation(double deviation);
        void SetCdrSscDeviationType(JBertSscTypeE sscType);
        void SetCdrThreshold(double threshold);
        void SetCdrTransitionDensity(double transitionDensity);
        /// <summary>
        /// Coupling, delay, termination and levels take a JBertGeneratorOutputE, so each generator
        /// output is configured on its own.
        /// </summary>
        void SetCoupling(JBertGeneratorOutputE output, JBertCouplingE coupling);
        void SetDataInputCoupling(JBertCouplingE coupling);
        void SetDataInputTerminationVoltage(double voltage);
        /// <summary>
        /// Amplitude and offset go together in one call, so the pair is applied as one setting
        /// rather than through two separate steps.
        /// </summary>
        void SetDataOutputAmplitudeAndOffset(double amplitude, double offset);
        void SetDataOutputCouling(JBertCouplingE coupling);
        void SetDataOutputTerminationVoltage(double voltage);
        /// <summary>
        /// Each de-emphasis and pre-shoot setting comes in plain, dB and percent forms, each with
        /// and without an output argument. They are alternative units for one quantity, so only one
        /// form should be used per setting.
        /// </summary>
        void SetDeEmphasis2Value(double value);
        /// <summary>
        /// The overloads without an output argument name no channel; SetDefaultDeEmphasisChannel is
        /// the member in this contract that names one.
        /// </summary>
        void SetDeEmphasis2Value(double value, JBertDeemphasisOutputE output);
        void SetDeEmphasis2ValueDB(double value);
        void SetDeEmphasis2ValueDB(double value, JBertDeemphasisOutputE output);
        void SetDeEmphasis2ValuePercent(double value);
        void SetDeEmphasis2ValuePercent(double value, JBertDeemphasisOutputE output);
        void SetDeEmphasisClockEdge(JBertPolarityE edge);
        void SetDeEmphasisInputFrequency(double frequency);
        void SetDeEmphasisMode(JBertDeModeE mode);
        void SetDeEmphasisMode(JBertDeModeE mode, JBertDeemphasisOutputE output);
        void SetDeEmphasisValue(double value);
        void SetDeEmphasisValue(double value, JBertDeemphasisOutputE output);
        void SetDeEmphasisValueDB(double value);
        void SetDeEmphasisValueDB(double value, JBertDeemphasisOutputE output);
        void SetDeEmphasisValuePercent(double value);
        void SetDeEmphasisValuePercent(double value, JBertDeemphasisOutputE output);
        /// <summary>
        /// Choose the channel before calling any output-less de-emphasis overload.
        /// </summary>
        void SetDefaultDeEmphasisChannel(JBertDeemphasisOutputE channel);
        void SetDelay(JBertGeneratorOutputE output, double delay);
        void SetErrorAdditionChannel(JBertErrorAdditionChannelE channel);
        void SetErrorAdditionSource(JBertErrorAdditionSourceE source);
        void SetErrorAdditionState(bool enable);
        void SetErrorRatioMode(JBertErrorRatioModeE mode);
        /// <summary>
        /// The reference clock input and the clock output are given together with the mode.
        /// </summary>
        void SetExternalClockmultiplierMode(JBertExtClkMultMode mode, double refClkIn, double clkOut);
        /// <summary>
        /// Integer dividers and multipliers: fractional ratios cannot be requested through these
        /// calls.
        /// </summary>
        void SetExternalGeneratorClockDivider(int divider);
        void SetExternalGeneratorClockPllDivider(int divider);
        void SetExternalGeneratorClockPllMultiplier(int multiplier);
        void SetEyeCrossoverPoint(double crossoverPoint);
        void SetFillerSymbols(string fillerSymbols);
        void SetGeneratorBitrate(double bitRate);
        void SetGeneratorClockSource(JBertGenClockSourceE clockSource);
        void SetGeneratorPrbs(int prbs);
        void SetInputMode(JBertInputModeE mode);
        void SetInputState(bool state);
        void SetInterferenceState(bool state);
        void SetJitterDistributionMode(JBertJitterDistributionModeE mode);
        /// <summary>
        /// Three pattern overloads: without a format, with a format, and with two pattern strings
        /// that share one name and one format.
        /// </summary>
        void SetPattern(string pattern, string patternName);
        void SetPattern(string pattern, string patternName, PatternFormatE format);
        void SetPattern(string patternA, string patternB, string patternName, PatternFormatE format);
        /// <summary>
        /// Periodic jitter has plain and UI forms. Only the UI form names its unit, so do not
        /// assume the plain form uses UI.
        /// </summary>
        void SetPeriodicJitter(double jitterValuePeakPeak, double frequency);
        void SetPeriodicJitter2(double jitterValuePeakPeak, double frequency);
        void SetPeriodicJitter2Frequency(double frequency);
        void SetPeriodicJitter2Function(PjShapeE function);
        /// <summary>
        /// Each frequency pairs with the level at the same index, so both arrays are read element
        /// by element together.
        /// </summary>
        void SetPeriodicJitter2SweepData(double[] frequencies, double[] levels);
        void SetPeriodicJitter2SweepLevel(JitterSweepLevelE level);
        void SetPeriodicJitter2SweepNoSteps(int steps);
        void SetPeriodicJitter2SweepStandard(JitterSweepStandardE stand);
        void SetPeriodicJitter2SweepStartFrequency(double frequency);
        void SetPeriodicJitter2SweepStepDistance(JitterSweepDistE dist);
        void SetPeriodicJitter2SweepStopFrequency(double frequency);
        void SetPeriodicJitter2SweepTime(double time);
        void SetPeriodicJitter2UI(double jitterValuePeakPeak, double frequency);
        void SetPeriodicJitterFrequency(double frequency);
        void SetPeriodicJitterFunction(PjShapeE function);
        void SetPeriodicJitterUI(double jitterValuePeakPeak, double frequency);
        void SetPJDelayLine(JBertDelayLineE delayLine);
        void SetPolarity(JBertPolarityE polarity);
        void SetPreShootValue(double value);
        void SetPreShootValue(double value, JBertDeemphasisOutputE output);
        void SetPreShootValueDB(double value);
        void SetPreShootValueDB(double value, JBertDeemphasisOutputE output);
        void SetPreShootValuePercent(double value);
        void SetPreShootValuePercent(double value, JBertDeemphasisOutputE output);
        /// <summary>
        /// Peak-to-peak value; the RMS alternative follows.
        /// </summary>
        void SetRandomJitter(double jitterValuePeakPeak);
        /// <summary>
        /// Allow setting RMS jitter value instead of peak - peak value (works only on JBERTB)
        /// </summary>
        /// <param name="jitterValueRMS">RMS jitter value </param>
        void SetRandomJitterRMS(double jitterValueRMS);
        void SetRandomJitterHighPassState(bool state);
        void SetRandomJitterLowPassFreq(JBertRjLowPassE frequency);
        void SetRandomJitterLowPassState(bool state);
        /// <summary>
        /// The amplitude here is named in UI peak-to-peak, unlike most other jitter setters.
        /// </summary>
        void SetResidualSsc(double jitterValuePeakPeakUI, double frequency);
        void SetResidualSscDistributionMode(JBertJitterDistributionModeE mode);
        void SetResultDisplayMode(JBertErrorRatioModeE mode);
        void SetSequence(string sequence);
        /// <summary>
        /// Unsigned, so a negative conversion factor cannot be passed; it applies according to the
        /// mode set by SetSerBerConversionFactorMode.
        /// </summary>
        void SetSerBerConversionFactor(uint factor);
        void SetSerBerConversionFactorMode(JBertSerBerConversionFactorMode mode);
        void SetSinInterferenceFrequency(double frequency);
        void SetSinInterferenceMode(JBertSinInterferenceModeE mode);
        void SetSinInterferenceState(bool state);
        void SetSinInterferenceVoltage(double voltage);
        void SetSinusoidalJitter(double jitterValuePeakPeak, double Frequency);
        void SetSJandSscDistribution(JBertJitterDistributionModeE mode);

        /// <summary>
        /// Sets sinusoidal jitter to best precision source (SJ when amplitude &gt; 10UI, PJ1 when amplitude &lt; 20UI, otherwise PJ2). 
        /// Ensure that spectral jitter and random jitter values are set to 0.
        /// </summary>
        /// <param name="jitterAmplitude">Jitter amplitude in [UI].</param>
        /// <param name="jitterFrequency">Modulation frequency in [Hz].</param>
        /// <returns>True: sinusoidal jitter source could be set. False: Required amplitude not possible using available sinusoidal jitter source.</returns>
        bool SetSinusoidalJitterToBestSource(double jitterAmplitude, double jitterFrequency);

        /// <summary>
        /// LF and HF amplitudes are set together in one call.
        /// </summary>
        void SetSpectralJitter(double amplitudeLF, double amplitudeHF);
        void SetSSCArbitraryShape(string sscShapeFilePath);
        void SetSSCDeviation(double deviationPerCent);
        void SetSSCDeviationType(JBertSscTypeE deviationType);
        void SetSSCFrequency(double frequency);
        void SetSSCProfile(JBertSscProfileE profile);
        void SetSubrateClockDivider(int divider);
        void SetSymbolPreset(JBertSymbolFramePresetE preset);
        void SetSynchronizationThreshold(double threshold);
        void SetTerminationVoltage(JBertGeneratorOutputE output, double voltage);
        /// <summary>
        /// Low and high input thresholds are given as a pair.
        /// </summary>
        void SetTriggerLevels(double vil, double vih);
        void SetTriggerOutput(int divider);
        /// <summary>
        /// Integer position within the pattern.
        /// </summary>
        void SetTriggerPosition(int positionInPattern);
        void SetTriggerSequence();
        /// <summary>
        /// Sets the sequence and the analyzer pattern path in one call.
        /// </summary>
        void SetupSequenceAndPattern(string sequence, string analyzerPatternPath);
        void SetVoltageAmplitudeAndOffset(JBertGeneratorOutputE output, double amplitude, double offset);
        /// <summary>
        /// Drives the chosen output to its lowest amplitude and offset, with no values passed by
        /// the caller.
        /// </summary>
        void SetVoltageAmplitudeAndOffsetToMinimum(JBertGeneratorOutputE output);
        /// <summary>
        /// Query counterpart of the matching Enable call; the other ...Enabled methods pair the
        /// same way.
        /// </summary>
        bool SinusoidalJitterEnabled();
        bool SSCEnabled();
        void Start();
        void Stop();
        void Synchronize();
        /// <summary>
        /// Takes only a name, whereas LoadPatternFromFile takes a file path.
        /// </summary>
        void UsePatternFromFile(string patternName);
        #endregion PrimaryInterfaces

        /// <summary>
        /// Enable/disable pairs take a bool, so one method switches the feature both on and off.
        /// </summary>
        void EnableBitRecoveryMode();
        void EnableBoundedUncorrelatedJitter(bool enable);
        void EnableBoundedUncorrelatedJitterLowPass(JBertBUjLowPassE lowPassType);
        void EnableCDR(bool enable);
        void EnableCdrSscTracking(bool enable);
        void EnableCdrThresholdAutoTracking(bool enable);
        void EnableDeEmphasis(bool enable);
        void EnableDeEmphasis(bool enable, JBertDeemphasisOutputE output);
        void EnableEIDL(JBertGeneratorOutputE output, bool enable);
        void EnableErrorCounter(bool enable);
        void EnableExternalJitter(bool enable);
        void EnableJitter(bool enable);
        void EnableOutput(bool enable);
        void EnablePeriodicJitter(bool enable);
        void EnablePeriodicJitter2(bool enable);
        void EnablePeriodicJitter2Sweep(bool enable);
        void EnableRandomJitter(bool enable);
        /// <summary>
        /// Filter choice and state are given together; SetRandomJitterLowPassFreq and
        /// SetRandomJitterLowPassState set them separately.
        /// </summary>
        void EnableRandomJitterLowPass(JBertRjLowPassE lowPassType, bool enable);
        void EnableResidualSsc(bool enable);
        void EnableSinusoidalJitter(bool enable);
        void EnableSpectralJitter(bool enable);
        void EnableSpectralJitterLowPassFilter(bool enable);
        void EnableSSC(bool enable);
        void EnableSynchronizationAutoMode(bool enable);
        void ErrorAdd();
        bool ExternalJitterEnabled();
        /// <summary>
        /// Accumulated ratios cover the whole count since the counters were last reset; the
        /// Current... getters are the separate short-term readings.
        /// </summary>
        double GetAccumulatedBER();
        double GetAccumulatedFER();
        double GetAccumulatedSER();
        JBertAutoAlignStateE GetAlignState(AlignType alignType);
        JBertClockEdgeE GetAnalyserClockEdge();
        double GetAnalyserSweepDelay();
        double GetAnalyserVoltageThreshold();
        double GetAnalyzerCdrBitrate();
        double GetAnalyzerInternalBitrate();
        string GetAutoAlignMessage();
        JBertAuxDataModeE GetAuxDataMode();
        double GetBoundedUncorrelatedJitter();
        bool GetBoundedUncorrelatedJitterState();
        double GetCdrSscDeviation();
        bool GetCdrSscTrackingState();
        double GetCdrThreshold();
        double GetCurrentBer();
        double GetCurrentFer();
        double GetCurrentSer();
        string GetDeEmphasisBoxIDN();
        string GetDeEmphasisBoxIDN(JBertDeemphasisOutputE output);
        JBertDeModeE GetDeEmphasisMode();
        JBertDeModeE GetDeEmphasisMode(JBertDeemphasisOutputE output);
        bool GetDeEmphasisState();
        bool GetDeEmphasisState(JBertDeemphasisOutputE output);
        double GetDeEmphasisValueDB();
        double GetDeEmphasisValueDB(JBertDeemphasisOutputE output);
        double GetDeEmphasisValuePercent();
        double GetDeEmphasisValuePercent(JBertDeemphasisOutputE output);
        int GetEDPatternLength();
        string GetEDPatternName();
        /// <summary>
        /// Counts are doubles, so they are not limited to a 32-bit range. Ratio = errorBits /
        /// receivedBits, for example 3 / 1e12 = 3e-12.
        /// </summary>
        void GetErrorCounters(out double receivedBits, out double errorBits);
        /// <summary>
        /// Frame and symbol counters follow the same out-pair shape as GetErrorCounters.
        /// </summary>
        void GetFrameCounters(out double receivedFrames, out double errorFrames);
        double GetGeneratorBitrate();
        JBertGenClockSourceE GetGeneratorClockSource();
        double GetLongDelayLineLength();
        /// <summary>
        /// These Max/Min getters bound the matching jitter setters. SetSinusoidalJitterToBestSource
        /// chooses between the SJ, PJ1 and PJ2 sources by amplitude.
        /// </summary>
        double GetMaxSinusoidalJitterUI();
        double GetMinSinusoidalJitterFrequency();
        double GetMaxSinusoidalJitterFrequency();
        double GetMaxPeriodicJitterUI();
        double GetMinPeriodicJitterFrequency();
        double GetMaxPeriodicJitterFrequency();
        double GetMaxPeriodicJitter2UI();
        double GetMinPeriodicJitter2Frequency();
        double GetMaxPeriodicJitter2Frequency();
        double GetMaxRandomJitterUI();
        double GetMaxBoundedUncorrelatedJitterUI();
        /// <summary>
        /// GetPattern and GetRawPatternData take the same arguments but are separate members, so
        /// their results should not be treated as interchangeable.
        /// </summary>
        string GetPattern(string patternName, PatternFormatE format);
        /// <summary>
        /// Takes a file path, while GetEDPatternLength reports the analyzer's current pattern.
        /// </summary>
        int GetPatternLength(string filePath);
        PjShapeE GetPeriodicJitter2Function();
        JitterSweepLevelE GetPeriodicJitter2SweepLevel();
        int GetPeriodicJitter2SweepNoSteps();
        JitterSweepStandardE GetPeriodicJitter2SweepStandard();
        double GetPeriodicJitter2SweepStartFrequency();
        JitterSweepDistE GetPeriodicJitter2SweepStepDistance();
        double GetPeriodicJitter2SweepStopFrequency();
        double GetPeriodicJitter2SweepTime();
        PjShapeE GetPeriodicJitterFunction();
        JBertDelayLineE GetPJDelayLine();
        double GetRandomJitter();
        bool GetRandomJitterHighPassState();
        JBertRjLowPassE GetRandomJitterLowPassFreq();
        bool GetRandomJitterLowPassState();
        bool GetRandomJitterState();
        string GetRawPatternData(string patternName, PatternFormatE format);
        double GetResidualSscAmplitude();
        string GetSequence();
        /// <summary>
        /// Integer state, advanced by NextSequenceState and cleared by ResetSequenceState.
        /// </summary>
        int GetSequenceState();
        double GetShortDelayLineLength();
        double GetSinusoidalJitterAmplitude();
        JBertJitterDistributionModeE GetSinusoidalJitterDistribution();
        string GetSSCArbitraryShape();
        double GetSSCDeviation();
        JBertSscTypeE GetSSCDeviationType();
        JBertJitterDistributionModeE GetSSCDistributuionMode();
        double GetSSCFrequency();
        JBertSscProfileE GetSSCProfile();
        /// <summary>
        /// One bool per JBertStatusE flag, so read each status item with its own call.
        /// </summary>
        bool GetStatus(JBertStatusE status);
        int GetStatusClockLoss();
        void GetSymbolCounters(out double receivedSymbols, out double errorSymbols);
        VFVersion GetVersion();
        /// <summary>
        /// Per-output read-back of the values written by SetVoltageAmplitudeAndOffset.
        /// </summary>
        double GetVoltageAmplitude(JBertGeneratorOutputE output);
        double GetVoltageOffset(JBertGeneratorOutputE output);
        bool IsDeEmphasisInverted();
        bool IsDeEmphasisInverted(JBertDeemphasisOutputE output);
        /// <summary>
        /// Check this before using features that depend on an installed option, such as the delay
        /// lines.
        /// </summary>
        bool IsOptionInstalled(JBertOptionE option);
        bool JitterEnabled();
        void LoadPatternFromFile(string filePath);
        double MeasureCdrInputDcLevel();
        double MeasureCdrThreshold();
        double MeasureCdrTransitionDensity();

        /// <summary>
        /// Returns maximum amplitude in UI. Does not depend on AnaValues, but needs to know the data rate and the
        /// bypass setting of the DelayLine200ps options
        /// </summary>
        /// <param name="dataRate">The data rate.</param>
        /// <param name="modulationFreq">The modulation frequency.</param>
        /// <returns>Max amplitude in UI.</returns>
        double ModulatedClockMaxAmplitude(double dataRate, double modulationFreq);
        /// <summary>
        /// Moves the sequence forward one state; GetSequenceState reads the result.
        /// </summary>
        void NextSequenceState();

        /// <summary>
        /// Automatically aligns the analyzer to match the signal from the Data output of JBert, 
        /// with the specified options..
        /// 
        /// The alignment types supported are:
        ///  - CenterThreshold: 
        ///        Center.<br/>
        ///        This function is used to optimize the  system phase setting. The selected pattern used 
        ///        for optimization must not be displayed.<br/>
        ///        - Set clock divider for selected pattern<br/>
        ///        - Use alignment pattern ON<br/>
        ///        - Activate Analyzer pattern trigger output.<br/>
        ///        - Scope display must not show the selected pattern.<br/>
        ///        - The Analyzer generator always sends with fixed phase and fixed CDR clock.<br/>
        /// <br/>
        ///  - CenterTimeThreshold: 
        ///        CSP: Alignment type to find the optimum Analyzer threshold and sample point phase.<br/>
        ///        This function is used to optimize the signal of a selected pattern. The pattern must be displayed.<br/>
        ///        A sequence must not be loaded. <br/>
        ///        - The pattern is loaded as alignment pattern into the Analyzer.<br/>
        ///        - Amplitude, threshold, sweep delay are set to partial eye opening.<br/>
        ///        - The Analyzer generator always sends with fix phase and fix clock. <br/> 
        /// <br/>
        ///  - CenterTime: 
        ///        Time center.<br/>
        ///        This function is used to optimize the Analyzer sample point phase of a displayed eye.<br/>  
        ///        Hint: For optimum setting of the Generator use the Clock shmoo on screen absolute setting. The CDR must be off.<br/>
        ///        - CDR rate setting is not allowed to change during the align function<br/>
        ///        - The displayed eye generated by the Analyzer generator.<br/>
        /// <br/>
        ///  - CenterVoltage: 
        ///        Threshold center.<br/>
        ///        This function is used to optimize the Analyzer threshold voltage of a displayed eye or pattern.<br/>
        ///        Hint: For optimum setting of the Generator use the Vamp shmoo on screen absolute setting.<br/>
        ///        -  A sequence must not be loaded.<br/>
        ///        -  The displayed eye generated by the Analyzer generator with
        ///        the full voltage amplitude.<br/>
        /// <br/>
        ///  - Eye: Eye optimization.<br/>
        ///        This function is used to optimize the system phase (using time center align) together
        ///        with the sample point setting (threshold center align) for the whole channel including
        ///        the DUT. The DUT must not have a short circuit at the data input (AC coupling preferred).
        ///        - The physical clock expected at the Analyzer clock input.
        ///        - The user can select Single, Round Robin, continous.
        ///        Speed: Slow, Mean, Fast.
        ///        .
        /// <br/>
        ///  - CDRCoarse: CDR coarse threshold align.<br/> 
        ///        This function is used to optimize the CDR threshold (TTL). The driving data is
        ///        the clock pattern from the Analyzer clock input. The pattern will
        ///        NOT be displayed.<br/>
        ///        - Use the pattern 1010... (clock pattern) as external modulation of the Analyzer
        ///        generator.<br/>
        ///        - Loop the Analyzer generator output through to the external clock input.<br/>
        ///        Activate the Analyzer clock output.<br/>
        ///        - Scope display must not show the clock pattern.<br/>
        ///        .
        /// <br/>
        ///  - CDRFine: CDR fine threshold align.<br/>
        ///        This function is used to optimize the CDR threshold (TTL). The driving data is
        ///        an incoming sine wave at the Analyzer clock input. The sine wave needs to have only
        ///        single edges per period and needs to have a constant amplitude and DC offset as
        ///        no memory is used to store the amplitude.<br/> 
        ///        - CDR must be on.<br/>
        ///        - Analyzer generator output must be in AC coupling mode.<br/>
        ///        - Loop the Analyzer generator output to the Analyzer clock input.<br/>
        ///        - The fine align uses the rise edge and the CDR clock is fixed according to the signal.
        /// <br/>
        /// </summary>
        /// <param name="timeout">The method returns when this timeout has passed</param>
        /// <param name="alignType">The type of alignment to perform</param>
        /// <param name="abort">Pass a lambda function to abort. Abort will be checked every 200ms.</param>
        /// <returns>Returns JBertAutoAlignStateE.PassedWithLimits or JBertAutoAlignStateE.failed</returns>
        JBertAutoAlignStateE Align(TimeSpan timeout, VFFunc<bool> abort, AlignType alignType);

        /// <summary>
        /// Called from Align and should not be used directly. 
        /// Runs the auto align of the JBert and returns any error or
        /// special case. Does not set the VF Error state or error messages in UI.
        /// It is NOT required to call StartAlign before AutoAlign
        /// </summary>
        /// <param name="timeout">The method returns when this timeout has passed</param>
        /// <param name="abort">Pass a lambda function to abort. Abort will be checked every 200ms.</param>
        /// <returns>Any error returns immediatly.</returns>
        JBertAutoAlignStateE AutoAlign(TimeSpan timeout, VFFunc<bool> abort = null);

        /// <summary>
        /// Capture specified number of bits from analyzer.
        /// </summary>
        /// <param name="filename">The LIF format based file in which captured data is stored.</param>
        /// <param name="patternLength">The number of pattern bits to be captured from analyzer.</param>
        void CapturePattern(string filename, int patternLength);

        /// <summary>
        /// Connects the jbert to the specified de emphasis signal converter.
        /// </summary>
        /// <param name="address">VISA address of de emphasis signal converter. </param>
        /// <param name="timeOut">Time out in milli seconds for VISA connection.</param>
        /// <param name="queryIdentity">Flag to identify whether the connected device is deEmphasis loaded or not.</param>
        /// <param name="performReset">Flag to indicate whether a reset of the instrument is necessary.</param>
        void ConnectDeEmphasisSignalConverter(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);

        /// <summary>
        /// Creates the IVFAgEyeDiagram eye diagram measurement and connects it to the Jbert.
        /// This method exists because if other options such as errorCounter, 
        /// jitter, jitter + errorCounter are set then the state of this interface must be 
        /// changed so that the eye diagram image can be rendered correctly.
        /// </summary>
        /// <returns></returns>
        IVFAgEyeDiagram CreateEyeDiagramMeasurement();

        /// <summary>
        /// Returns an int handle, as an alternative to the object returned by
        /// CreateEyeDiagramMeasurement.
        /// </summary>
        int CreateEyeDiagramMeasurementHandle();

        /// <summary>
        /// Measures the delay line 200 p s maximum amplitude.
        /// </summary>
        /// <param name="dataRate">The data rate.</param>
        /// <param name="modulationFreq">The modulation frequency.</param>
        /// <returns></returns>
        double DelayLine200psMaxAmplitude(double dataRate, double modulationFreq);
        /// <summary>
        /// The 500ps counterpart of DelayLine200psMaxAmplitude, with the same inputs.
        /// </summary>
        double DelayLine500psMaxAmplitude(double dataRate, double modulationFreq);
        /// <summary>
        /// Pairs with ConnectDeEmphasisSignalConverter.
        /// </summary>
        void DisconnectDeEmphasisSignalConverter();

        /// <summary>
        /// Finds the optimum delay line.
        ///	Selects the delay unit dependent on the data rate and the external signal frequency.
        ///  - Auto:S elects the optimum delay unit dependent on the generator data rate and modulation
        ///     frequency. If the value is set with PJDelayLine(Auto) the delay unit will
        ///     change each time the data rate will change.
        ///
        ///  - Short delay line :   Selects the 200ps Delay Line option. Cut off frequency is for
        ///     data rates up to 22Gb/s and external signal frequencies up to 200MHz.
        ///
        ///  - Long delay line: Selects the 500ps Delay Line option. Cut off frequency is for
        ///     data rates up to 6.25Gb/s and external signal frequencies up to 30MHz.
        ///
        ///  Query PJDelayLine() returns current selected delay unit setting.
        /// </summary>
        /// <param name="dataRate">Generator data rate [Hz].</param>
        /// <param name="modulationFreq">External signal frequency [Hz].</param>
        /// <returns></returns>
        JBertDelayLineE FindOptimumDelayLine(double dataRate, double modulationFreq);

        /// <summary>
        /// Loads the specified pattern into the local PatternList and loads a 
        /// sequence into the analyzer and generator.
        /// 
        /// Note: Before loading any sequences you must call "SetPatternFilePaths"
        /// with the four different path strings as this is where sequencePatterns 
        /// are loaded from
        /// </summary>
        /// <param name="fileName">The name of the sequenceFile to load.</param>
        /// <param name="patternPath1">PatternPath1 contains the pattern in the parent directory</param>
        /// <param name="patternPath2">PatternPath2 contains the pattern in a sub directory</param>
        /// <param name="patternPath3">PatternPath3 contains the pattern in a sub directory</param>
        /// <param name="patternPath4">PatternPath4 contains the pattern in a sub directory</param>
        void LoadSequenceFromFile(string fileName, string patternPath1, string patternPath2, string patternPath3,
            string patternPath4);

        /// <summary>
        /// Loads the sequence from file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="patternPathList">The pattern path list.</param>
        void LoadSequenceFromFile(string fileName, string[] patternPathList);
        /// <summary>
        /// State queries for the matching Enable calls.
        /// </summary>
        bool PeriodicJitter2Enabled();
        bool PeriodicJitter2SweepEnabled();
        bool PeriodicJitterEnabled();
        /// <summary>
        /// Parameterless, so it carries no per-output selection.
        /// </summary>
        void Preset();
        bool RandomJitterEnabled();
        /// <summary>
        /// Clears the counters that the Accumulated... getters are based on.
        /// </summary>
        void ResetErrorCounter();
        void ResetSequenceState();
        bool ResidualSscEnabled();
        void SelectInterSymbolInterferenceTrace(JBertIsiTraceE trace);
        void SequenceEvent(JBertSequenceEventE value);
        /// <summary>
        /// Start and stop take the same AlignType, so a stop is meant to match a start. AutoAlign
        /// does not require StartAlign first.
        /// </summary>
        void StartAlign(AlignType alignType);
        void StopAlign(AlignType alignType);
        /// <summary>
        /// Same timeout and optional abort as AutoAlign; a null abort is the default.
        /// </summary>
        JBertAutoAlignStateE TimeCenter(TimeSpan timeout, VFFunc<bool> abort = null);
        JBertAutoAlignStateE VoltageThresholdCenter(TimeSpan timeout, VFFunc<bool> abort = null);
        /// <summary>
        /// Timeout is a plain int; its unit is not stated in this contract.
        /// </summary>
        bool WaitForOperationComplete(int timeout);
    }
}
