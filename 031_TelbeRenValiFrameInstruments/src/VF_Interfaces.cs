using System.Diagnostics.CodeAnalysis;
using System.Collections;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Steps through parameter values one at a time. SetNextValue reports through its bool whether
    /// a value was set, which lets a caller loop until it returns false.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IVFLoopControl
    {
        /// <summary>
        /// List and values are separate arrays; position in one array corresponds to position in
        /// the other.
        /// </summary>
        string[] GetParameterList();
        string[] GetParameterValues();
        bool SetNextValue();
        /// <summary>
        /// Returns the loop to its default values.
        /// </summary>
        void SetToDefault();
    }

    /// <summary>
    /// IVFLevelLimits
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public interface IVFLevelLimits
    {
        /// <summary>
        /// Min/max pairs for level, amplitude, offset, HIL and LOL, each returned as a VFValue.
        /// </summary>
        VFValue MinLevel { get; }
        VFValue MaxLevel { get; }
        VFValue MinAmplitude { get; }
        VFValue MaxAmplitude { get; }
        VFValue MinOffset { get; }
        VFValue MaxOffset { get; }
        VFValue MinHIL { get; }
        VFValue MaxHIL { get; }
        VFValue MinLOL { get; }
        VFValue MaxLOL { get; }
    }

    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public interface IVFNoise : IVFInstrument
    {
        /// <summary>
        /// Initialise first; the amplitude and crest-factor setters follow.
        /// </summary>
        void InitNoise();
        /// <summary>
        /// Returns a double instead of void, so callers read back the value reported here rather
        /// than assuming the request was applied exactly.
        /// </summary>
        double SetNoiseAmplitude(double amplitude);
        void SetNoiseCrestFactor(VFCrestFactorE crestFactor);
    }

    /// <summary>
    /// Interface for VF_Measurement classes which provide measurement functionality.
    /// This interface defines measurements, which are neither related to the optical
    /// power nor to the level.<br>
    /// <br>
    /// Important concept: Measurement methods where the output file name is optional 
    /// are accepting a setting or not. If a value must be set, which is unknown or
    /// undefined for the instrument, a fault shall returned. If several parameters 
    /// must be set, which are supported but mutually exclude each other, a fault 
    /// shall be returned.  
    /// Terminology: A measurement is said to be setup, if the measurement type is set 
    /// as well as the units. Any reference value may be setup later but prior 
    /// calling a Measurement method. Note: The active reference state is reset by
    /// Setup operations rather than by methods preluding an access to an instrument's
    /// sources or channels.
    /// </summary>
    public interface IVFMeasurement : IVFEzjitPlus, IVFPatternSearch
    {
        //*****************************************
        // Amplitude
        //*****************************************
        /// <summary>
        /// Repeated measurement of amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVAmplitude"/>
        double MeasureVAmplitudeRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Scope source where the amplitude will be measured.</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of the measured amplitude.</returns>
        double MeasureVAmplitude (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of skew of latest acquired scope waveform.
        /// </summary>
        /// <param name="sourceA">scope source</param>
        /// <param name="sourceB">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureSkew"/>
        double MeasureSkewRepeated (ScopeSourceE sourceA, ScopeSourceE sourceB, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of skew of 2 sources which must be related to a clock.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the selected source signal, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="sourceA">Source on which skew will be measured (scope source).</param>
        /// <param name="sourceB">Source on which skew will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of the measured skew.</returns>
        double MeasureSkew (ScopeSourceE sourceA, ScopeSourceE sourceB, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of data to clock time interval error from the latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureDataTimeIntError"/>
        double MeasureDataTimeIntErrorRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of data to clock time interval error of a source. 
        /// The clock is determined using the preset clock setting of 'SetClockMethod'
        /// This method switches on the statistical parameter function of the scope
        /// for the selected source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which time interval error will be measured.</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="clockMethod">scope clock method.</param>
        /// <param name="clockMethodSetup">scope clock method setup</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of the measured Data to clock bias amplitude.</returns>
        /// <seealso cref="MeasureDataTimeIntErrorRepeated"/>
        double MeasureDataTimeIntError (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Sets the measurement parameters on their own, outside the per-call measurementSetup
        /// argument.
        /// </summary>
        void SetMeasurementParameter(VFScopeMeasurementSetup measurementSetup);

        /// <summary>
        /// The clock setting that MeasureDataTimeIntError and MeasureUnitInterval are documented to
        /// use.
        /// </summary>
        void SetClockMethod(DsoClockMethodE clkMethType, VFScopeClockMethodSetup clockSetup);

        /// <summary>
        /// Repeated measurement of unit interval of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureUnitInterval"/>The average of
        double MeasureUnitIntervalRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of unit interval of source.
        /// The clock is determined using the preset clock setting of 'SetClockMethod'.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which unit interval will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="clockMethod">scope clock method.</param>
        /// <param name="clockMethodSetup">scope clock method setup</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The measured average unit interval</returns>
        double MeasureUnitInterval (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of mean amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVLower"/>The average of
        /// mean value measurements.
        double MeasureVAverageRepeated (ScopeSourceE source, AvergaeMeasE averageSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of mean amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which mean amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="averageSetup">average setup</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of mean amplitude measurements.</returns>
        double MeasureVAverage (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of base amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        ///<returns>The average of base amplitude measurements.
        /// <seealso cref="MeasureVBase"/>The average of
        double MeasureVBaseRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of base amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which base amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of base amplitude measurements.</returns>
        double MeasureVBase (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of lower amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVLower"/>The average of
        /// lower amplitude measurement.
        double MeasureVLowerRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of lower amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which lower amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of lower amplitude measurements.</returns>
        double MeasureVLower (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of max amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVMax"/>The average of
        /// max amplitude measurement.
        double MeasureVMaxRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of max amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which max amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of max amplitude amplitude measurements.</returns>
        double MeasureVMax (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of middle amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVLower"/>The average of
        /// middle amplitude measurement.
        double MeasureVMiddleRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of middle amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which middle amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of middle amplitude amplitude measurements.</returns>
        double MeasureVMiddle (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of min amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVMin"/>
        double MeasureVMinRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of min amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which max amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of minimum amplitude amplitude measurements.</returns>
        double MeasureVMin (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of peak to peak amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVPP"/>
        double MeasureVPPRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of peak to peak amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which max amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of peak to peak amplitude amplitude measurements.</returns>
        double MeasureVPP (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of Vrms amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="averageSetup">average setup</param>
        /// <param name="option">vrms setup</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVRMS"/>
        double MeasureVRMSRepeated (ScopeSourceE source, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of Vrms.<br>
        /// This method switches on the statistical parameter function of the scope
        /// for the specified source, performs a single acquisition measures the 
        /// corresponding parameter on the waveform and switches off the statistical
        /// parameter function.<br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.<br>
        /// It is expected that in most cases a suitable result can be achieved already
        /// with low precision number of mean values, i.e. the integration time set 
        /// before is not too long.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which VRMS will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="averageSetup">If DOUBLE_MEAS and dataSamples not 0, the measurement will calculate the average of the waveform and then reacquire the waveform, subtract off the the average, and output this waveform for measurement.</param>
        /// <param name="option">vrms setup</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        double MeasureVRMS (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated time @ level measurement of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="time">desired time</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVTime"/>
        double MeasureVTimeRepeated (ScopeSourceE source, double time, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of time @ level.<br>
        /// This method switches on the statistical parameter function of the scope
        /// and performs a statistical measurement of the specificed parameter. <br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which v time will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="time">desired time</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average timme at level measurements.</returns>
        double MeasureVTime (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double time, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of top amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVTop"/>
        double MeasureVTopRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of top amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// and performs a statistical measurement of the specificed parameter. <br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which top amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average top amplitude measurements.</returns>
        double MeasureVTop (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of upper amplitude of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureVUpper"/>
        double MeasureVUpperRepeated (ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of upper amplitude.<br>
        /// This method switches on the statistical parameter function of the scope
        /// and performs a statistical measurement of the specificed parameter. <br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which upper amplitude will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average upper amplitude measurements.</returns>
        double MeasureVUpper (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of frequency of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="direction">rise or fall</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasureFrequency"/>The
        double MeasureFrequencyRepeated (ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of frequency.<br>
        /// This method switches on the statistical parameter function of the scope
        /// and performs a statistical measurement of the specificed parameter. <br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which frequency will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="direction">Measure on pulse (rise) or on space(fall).</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <returns>The average of repeated measurements.</returns>
        double MeasureFrequency (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds);

        /// <summary>
        /// Repeated measurement of period of latest acquired scope waveform.
        /// </summary>
        /// <param name="source">scope source</param>
        /// <param name="direction">rise or fall</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        /// <seealso cref="MeasurePeriod"/>
        double MeasurePeriodRepeated (ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds);

        /// <summary>
        /// Statistical measurement of period.<br>
        /// This method switches on the statistical parameter function of the scope
        /// and performs a statistical measurement of the specificed parameter. <br>
        /// This method performs multiple acquisition and measurements to calculate and 
        /// return the statistical parameter of interest.
        /// This method will work with or without the ReferenceState activated.
        /// </summary>
        /// <param name="source">Source on which period will be measured (scope source).</param>
        /// <param name="measurementSetup">Scope measurement setup.</param>
        /// <param name="direction">Measure on pulse (rise) or on space(fall).</param>
        /// <param name="integrationTimeInSeconds">sleep time before each measurement in repeat loop.</param>
        double MeasurePeriod (ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds);
    }

    /// <summary>
    /// Interface for VF DC level and DC power measurements.
    /// </summary>
    public interface IVFMeasDCLevel : IVFLevelLimits
    {
        /// <summary>
        /// Measures the DC Level
        /// </summary>
        /// <param name="expectedLevel">The expected level</param>
        /// <param name="level">The actual measured level</param>
        bool MeasDCLevel(VFUncertainValue expectedLevel, out VFMeasurementResult level);
    }

    /// <summary>
    /// DC power counterpart of IVFMeasDCLevel; the limits come from IVFPowerLimits.
    /// </summary>
    public interface IVFMeasDCPower : IVFPowerLimits
    {
        /// <summary>
        /// Submit a DC Power measurement.
        /// </summary>
        /// <param name="expectedPower">The expected power</param>
        /// <param name="power">The actual measured power</param>
        bool MeasDCPower(VFUncertainValue expectedPower, out VFMeasurementResult power);
    }

    /// <summary>
    /// Interface for VF_Measurement classes which provide measurement functionality on VF_Level functions.
    /// This interface defines measurements, which are not related to timing and are 
    /// neither related to the optical power…
    /// Note: consider to use the IMeasLevelComplete interface, as it also provides the 
    /// IMeasLevelBasic.
    /// 
    /// Terminology: A measurement is said to be setup, if the measurement type is set 
    /// as well as the units. Any reference value may be setup later but all Measurement 
    /// methods fault if any setup fault status is stored.
    /// 
    /// Note: Tolerance check functions are not required to be implemented.
    /// </summary>
    public interface IVFMeasLevel : IVFLevelLimits, IVFPowerLimits
    {
        /// <summary>
        /// IVFMeasTiming declares the same signature. IVFMeasWaveForm inherits both, so one
        /// implicit implementation satisfies both unless one is implemented explicitly.
        /// </summary>
        bool SetupMeasurement(VFTimeDomainMeasurementSetup measurementSetup);
        /// <summary>
        /// The bool reports success. The out result is always assigned before a normal return,
        /// since C# requires it, so check the bool before trusting the value.
        /// </summary>
        bool MeasLevel(LevelType levelType, out VFMeasurementResult level);
        bool MeasAmplitude(out VFMeasurementResult amplitude);
        /// <summary>
        /// Amplitude and offset come from a single call as two out values.
        /// </summary>
        bool MeasAmplitudeOffset(out VFMeasurementResult amplitude, out VFMeasurementResult offset);
        /// <summary>
        /// HIL and LOL come from one call, matching the HIL/LOL bounds in IVFLevelLimits.
        /// </summary>
        bool MeasHILLOL(out VFMeasurementResult HIL, out VFMeasurementResult LOL);
        bool MeasPeakPeakAmplitude(out VFMeasurementResult peakPeakAmplitude);
        bool MeasOverShoot(TransitionType transition, out VFMeasurementResult overShoot);
        bool MeasPreShoot(TransitionType transition, out VFMeasurementResult preShoot);
        bool MeasRinging(LevelType levelType, out VFMeasurementResult ringing);
        bool MeasNoise(LevelType levelType, out VFMeasurementResult noise);
        bool MeasDroop(LevelType levelType, out VFMeasurementResult droop);
        bool MeasExtinctionRatio(out VFMeasurementResult extinctionRatio);
        bool MeasSignalToNoiseRatio(out VFMeasurementResult signalToNoiseRatio);
    }

    /// <summary>
    /// Interface for VF_Measurement classes which provide measurement functionality on VF_Timing functions.
    /// This interface defines measurements, which are related to timing.
    /// 
    /// Note: Tolerance check functions are not required to be implemented.
    /// </summary>
    public interface IVFMeasTiming : IVFDelayLimits, IVFTimeBaseLimits, IVFFrequencyLimits
    {
        bool SetupMeasurement(VFTimeDomainMeasurementSetup measurementSetup);
        bool MeasTransitionTime(TransitionType transition, out VFMeasurementResult transitionTime);
        bool MeasEdgePosition(TransitionType transition, out VFMeasurementResult edgePosition);
        /// <summary>
        /// Untyped ArrayList, so elements must be cast by the caller.
        /// </summary>
        bool MeasEdgePositions(TransitionType transition, out ArrayList edgePosition);
        bool MeasPeriod(out VFMeasurementResult period);
        bool MeasWidth(out VFMeasurementResult width);
        bool MeasDutyCycle(out VFMeasurementResult dutyCycle);
        /// <summary>
        /// One call fills edge position, RMS jitter and peak-to-peak jitter.
        /// </summary>
        bool MeasJitter(TransitionType transition, out VFMeasurementResult edgePosition, out VFMeasurementResult rmsJitter,
            out VFMeasurementResult ppJitter);
    }

    /// <summary>
    /// Interface for VF_Measurement classes which provide measurement functionality on VF_Level functions.
    /// This interface defines measurements, which are related to signal wave forms..
    /// This interface is implemented by level and power sensitive arbitrary instruments, like
    /// Oscilloscopes.
    /// 
    /// Note: Tolerance check functions are not required to be implemented.
    /// </summary>
    public interface IVFMeasWaveForm : IVFMeasLevel, IVFMeasTiming
    {
        /// <summary>
        /// Passed by ref, so the caller must initialise parameters; the method may read them and
        /// overwrite them.
        /// </summary>
        bool MeasWaveFormParameters(ref VFWaveFormParameters parameters);
    }

    public interface IVFMeasNRZEyePattern : IVFMeasWaveForm
    {
        bool MeasCrossingPoint(out VFMeasurementResult crossingPoint);
        bool MeasEyeWidth(out VFMeasurementResult eyeWidth);
        bool MeasEyeHeight(out VFMeasurementResult eyeHeight);
        bool MeasDutyCycleDistortion(out VFMeasurementResult dutyCycleDistortion);
        /// <summary>
        /// ref, like MeasWaveFormParameters.
        /// </summary>
        bool MeasNRZEyePatternParameters(ref VFNRZEyePatternParameters parameters);
    }

    public interface IVFMeasRZEyePattern : IVFMeasNRZEyePattern
    {
        bool MeasOpeningFactor(out VFMeasurementResult openingFactor);
        bool MeasContrastRatio(out VFMeasurementResult contrastRatio);
        /// <summary>
        /// RZ counterpart of MeasNRZEyePatternParameters, also passed by ref.
        /// </summary>
        bool MeasRZEyePatternParameters(ref VFRZEyePatternParameters parameters);
    }

    public interface IVFNRZEyePattern : IVFDisplaySignal, IVFMeasNRZEyePattern
    {
        /// <summary>
        /// Bool result with out data, like the Meas... members.
        /// </summary>
        bool GetHistogram(out VFHistogramData histogram);
        bool GetData(out VFColorGradeData colorGrade);
        /// <summary>
        /// Takes the same type that GetData returns, so color-grade data can be read back and
        /// written again.
        /// </summary>
        bool SetData(VFColorGradeData colorGrade);
    }

    public interface IVFMaskTest
    {
        void MaskAlign();
        /// <summary>
        /// Plain int timeout for MaskAlign; the unit is not stated here.
        /// </summary>
        int GetMaskAlignTimeout();
        void SetMaskAlignTimeout(int timeout);
        void MaskSave(string filename);
        void MaskLoad(string filename);

        /// <summary>
        /// Gets the currently set the unit for this mask.
        /// </summary>
        /// <returns></returns>
        MaskUnitE GetMaskUnit();

        /// <summary>
        /// Sets what unit the mask should be defined in.
        /// Some scopes require a re-postion of the mask after changing this value as
        /// the scope will likley change scaling when units are changed.
        /// </summary>
        /// <param name="unit"></param>
        void SetMaskUnit(MaskUnitE unit);

        /// <summary>
        /// Sets the mask tolerance in both the horizontal or vertical direction
        /// </summary>
        /// <returns></returns>
        void SetMaskTolerance(double deltaX, double deltaY);

        /// <summary>
        /// Sets whether or not a scope should average the waveform before running a mask test.
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="count">The number of waveforms to average</param>
        void SetMaskAverage(bool enable, int count);
        /// <summary>
        /// Returned as a double. Valid regions are bounded by GetMaskRegions.
        /// </summary>
        double GetMaskFailureCount(int region);
        int GetMaskFailureWaveformCount();
        int GetMaskWaveformCount();
        void MaskDelete();
        bool GetMaskEnable();
        void SetMaskEnable(bool enable);
        bool GetMaskEyeFolding();
        /// <summary>
        /// Defaults to ScopeSourceE.ALL when no channel is passed.
        /// </summary>
        void SetMaskEyeFolding(bool enable, ScopeSourceE channel = ScopeSourceE.ALL);
        double GetMaskEyeHorizontalPosition();
        double GetMaskEyeHorizontalScale();
        void SetMaskEyeHorizontalPosition(double position);
        void SetMaskEyeHorizontalScale(double scale);
        double GetMaskMaxAmplitude();
        void SetMaskMaxAmplitude(double maxAmplitude);
        double GetMaskMinAmplitude();
        void SetMaskMinAmplitude(double minAmplitude);
        bool GetMaskInvert();
        void SetMaskInvert(bool invert);
        int GetMaskRegions();
        /// <summary>
        /// The meaning of units depends on runMode; GetMaskRunMode returns the same pair.
        /// </summary>
        void SetMaskRunMode(MaskRunModeE runMode, double units);
        bool GetMaskStopOnFailure();
        void SetMaskStopOnFailure(bool stop);
        bool GetMaskScaleBind();
        void SetMaskScaleBind(bool bind);
        double GetMaskScaleX1();
        void SetMaskScaleX1(double x1);
        double GetMaskScaleXDelta();
        void SetMaskScaleXDelta(double xDelta);
        double GetMaskScaleY1();
        void SetMaskScaleY1(double y1);
        double GetMaskScaleY2();
        void SetMaskScaleY2(double y2);
        /// <summary>
        /// Source type and number are set as a pair. GetMaskSource returns them through out
        /// parameters with no bool, unlike GetAMaskSource.
        /// </summary>
        void SetMaskSource(MaskSourceE source, int number);
        void GetMaskSource(out MaskSourceE source, out int number);
        void MaskTestStart();
        void MaskTestStop();
        string GetMaskTitle();
        ScopeSourceE GetMaskTriggerSource();
        void SetMaskTriggerSource(ScopeSourceE source);
        /// <summary>
        /// center selects the margin mode, and frontRegion and backRegion pick the mask regions
        /// used.
        /// </summary>
        double MeasureVerticalMaskMargin(bool center, int frontRegion, int backRegion);
        void MaskCreate();
        void SetAMasksouce(MaskSourceE source, int number);
        bool GetAMaskSource(out MaskSourceE source, out int number);
        void SaveAMaskFile(string fileName);
        void SetAMaskXDelta(double xDelta);
        double GetAMaskXDelta();
        void SetAMaskYDelta(double yDelta);
        double GetAMaskYDelta();
        void SetMaskAuto(bool enable);
        bool GetMaskAuto();
        /// <summary>
        /// The setter takes a source, but the getter returns only the folding bit, reported through
        /// a bool.
        /// </summary>
        void SetMaskFoldingBit(MaskFoldingTypeE foldingBit, ScopeSourceE source);
        bool GetMaskFoldingBit(out MaskFoldingTypeE foldingBit);
        void SetMaskImpedance(MaskImpedanceE maskImpedance);
        bool GetMaskImpedance(out MaskImpedanceE impedance);
        bool GetMaskRunMode(out MaskRunModeE runMode, out double units);
    }
}
