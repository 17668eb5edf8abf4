namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
using System;
using System.Windows.Forms;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
#region Class MipiDvdFrameworkProcedure

/// <summary>
/// Base class for test procedures using <see cref="DvdFramework"/> 
/// features. 
/// </summary>
public class MipiDvdFrameworkProcedure : DvdFrameworkProcedure
{
    #region Protected Data Members
    #region Top Level
    /// <summary>
    /// Scope sampling rate - Top Level
    /// </summary>
    protected VFEnum<ScopeSampleRateE> m_ScopeSampleRateTopLevel =
        new VFEnum<ScopeSampleRateE>("Scope Sampling Rate - Top Level", ScopeSampleRateE._10GSapersecond);

    /// <summary>
    /// Signal scaling mode - Top Level
    /// </summary>
    protected VFEnum<SignalScalingModeE> m_SignalScalingModeTopLevel = 
        new VFEnum<SignalScalingModeE>("Signal Scaling Mode - Top Level", SignalScalingModeE.Manual);

    /// <summary>
    /// Max voltage level setting - Top Level
    /// </summary>
    protected VFValue m_ManualVertMaxVoltageTopLevel =
        new VFValue("Manual Max voltage level - Top Level", 1.5, 0.0, 2.0, UnitType.Voltage);

    /// <summary>
    /// Min voltage level setting - Top Level
    /// </summary>
    protected VFValue m_ManualVertMinVoltageTopLevel =
        new VFValue("Manual Min voltage level - Top Level", -0.4, -2.0, 0.0, UnitType.Voltage);

    /// <summary>
    /// LP trigger threshold - Top Level
    /// </summary>
    protected VFValue m_LpTriggerThresholdTopLevel =
        new VFValue("LP Trigger Threshold - Top Level", 0.65, 0.55, 0.88, UnitType.Voltage);

    /// <summary>
    /// Single-Ended HS trigger threshold - Top Level
    /// </summary>
    protected VFValue m_SingleEndedHsThresholdTopLevel =
        new VFValue("Single-Ended HS Threshold Level - Top Level", 0.20, 0.00, 0.65, UnitType.Voltage);

    /// <summary>
    /// THSprepareStart threshold - Top Level
    /// </summary>
    protected VFValue m_THsPrepStartThreshTopLevel =
        new VFValue("THSprepareStart Threshold - Top Level", 0.55, UnitType.Voltage);

    /// <summary>
    /// THSBurstStart threshold - Top Level
    /// </summary>
    protected VFValue m_THsBurstStartThreshTopLevel =
        new VFValue("THSBurstStart Threshold - Top Level", 0.08, UnitType.Voltage);

    /// <summary>
    /// Trigger method - Top Level
    /// </summary>
    protected VFEnum<TriggerMethodE> m_TriggerMethodTopLevel =
        new VFEnum<TriggerMethodE>("Trigger Method - Top Level", TriggerMethodE.Window);

    /// <summary>
    /// Minimum valid HS length - Top Level
    /// </summary>
    protected VFValue m_MinValidHsLengthTopLevel =
        new VFValue("Minimum Valid HS Length - Top Level", 1.5e-6, 0.0, 1.0, UnitType.Time);

    /// <summary>
    /// High trigger level - Top Level
    /// </summary>
    protected VFValue m_HighThresholdTopLevel =
        new VFValue("High Threshold - Top Level", 0.6, UnitType.NoUnit);

    /// <summary>
    /// Low trigger level - Top Level
    /// </summary>
    protected VFValue m_LowThresholdTopLevel =
        new VFValue("Low Threshold - Top Level", -0.1, UnitType.NoUnit);

    /// <summary>
    /// Tskew Histogram window - Top Level
    /// </summary>
    protected VFEnum<TSkewHistogramE> m_TskewHistogramTopLevel =
        new VFEnum<TSkewHistogramE>("Tskew Histogram Window - Top Level", TSkewHistogramE._20mV);

    /// <summary>
    /// Export tested waveform data - Top Level
    /// </summary>
    protected VFEnum<ExportWaveformDataE> m_ExportWaveformDataTopLevel =
        new VFEnum<ExportWaveformDataE>("Export Tested Waveform Data - Top Level", ExportWaveformDataE.Wfm_Only);

    /// <summary>
    /// HS data rate check - Top Level
    /// </summary>
    protected VFEnum<HsDataRateCheckE> m_HsDataRateCheckTopLevel =
        new VFEnum<HsDataRateCheckE>("HS Data Rate Check - Top Level", HsDataRateCheckE.Enable);

    /// <summary>
    /// Hysteresis range - Top Level
    /// </summary>
    protected VFValue m_HysteresisRangeTopLevel =
        new VFValue("Hysteresis Range - Top Level", 0.05, UnitType.Voltage);

    /// <summary>
    /// Hysteresis level - Top Level
    /// </summary>
    protected VFValue m_HysteresisLevelTopLevel =
        new VFValue("Hysteresis Level - Top Level", 0.0, UnitType.NoUnit);

    /// <summary>
    /// Scope sampling rate
    /// </summary>
    protected VFEnum<ScopeSampleRateE> m_ScopeSampleRate =
        new VFEnum<ScopeSampleRateE>("Scope Sampling Rate", ScopeSampleRateE._10GSapersecond);

    /// <summary>
    /// Signal scaling mode
    /// </summary>
    protected VFEnum<SignalScalingModeE> m_SignalScalingMode = 
        new VFEnum<SignalScalingModeE>("Signal Scaling Mode", SignalScalingModeE.Manual);

    /// <summary>
    /// Max voltage level setting
    /// </summary>
    protected VFValue m_ManualVertMaxVoltage =
        new VFValue("Manual Max voltage level", 1.5, 0.0, 2.0, UnitType.Voltage);

    /// <summary>
    /// Min voltage level setting
    /// </summary>
    protected VFValue m_ManualVertMinVoltage =
        new VFValue("Manual Min voltage level", -0.4, -2.0, 0.0, UnitType.Voltage);

    /// <summary>
    /// LP trigger threshold
    /// </summary>
    protected VFValue m_LpTriggerThreshold =
        new VFValue("LP Trigger Threshold", 0.65, 0.55, 0.88, UnitType.Voltage);

    /// <summary>
    /// Single-Ended HS trigger threshold
    /// </summary>
    protected VFValue m_SingleEndedHsThreshold =
        new VFValue("Single-Ended HS Threshold Level", 0.20, 0.00, 0.65, UnitType.Voltage);

    /// <summary>
    /// THSprepareStart threshold
    /// </summary>
    protected VFValue m_THsPrepStartThresh =
        new VFValue("THSprepareStart Threshold", 0.55, UnitType.Voltage);

    /// <summary>
    /// THSBurstStart threshold
    /// </summary>
    protected VFValue m_THsBurstStartThresh =
        new VFValue("THSBurstStart Threshold", 0.08, UnitType.Voltage);

    /// <summary>
    /// Trigger method
    /// </summary>
    protected VFEnum<TriggerMethodE> m_TriggerMethod =
        new VFEnum<TriggerMethodE>("Trigger Method", TriggerMethodE.Window);

    /// <summary>
    /// Minimum valid HS length
    /// </summary>
    protected VFValue m_MinValidHsLength =
        new VFValue("Minimum Valid HS Length", 1.5e-6, 0, 1.0, UnitType.Time);

    /// <summary>
    /// High trigger level
    /// </summary>
    protected VFValue m_HighThreshold =
        new VFValue("High Threshold", 0.6, UnitType.NoUnit);

    /// <summary>
    /// Low trigger level
    /// </summary>
    protected VFValue m_LowThreshold =
        new VFValue("Low Threshold", -0.1, UnitType.NoUnit);

    /// <summary>
    /// Tskew Histogram window
    /// </summary>
    protected VFEnum<TSkewHistogramE> m_TskewHistogram =
        new VFEnum<TSkewHistogramE>("Tskew Histogram Window", TSkewHistogramE._20mV);

    /// <summary>
    /// Export tested waveform data
    /// </summary>
    protected VFEnum<ExportWaveformDataE> m_ExportWaveformData =
        new VFEnum<ExportWaveformDataE>("Export Tested Waveform Data", ExportWaveformDataE.Wfm_Only);

    /// <summary>
    /// HS data rate check
    /// </summary>
    protected VFEnum<HsDataRateCheckE> m_HsDataRateCheck =
        new VFEnum<HsDataRateCheckE>("HS Data Rate Check", HsDataRateCheckE.Enable);

    /// <summary>
    /// Hysteresis range
    /// </summary>
    protected VFValue m_HysteresisRange =
        new VFValue("Hysteresis Range", 0.05, UnitType.Voltage);
    
    /// <summary>
    /// Hysteresis level
    /// </summary>
    protected VFValue m_HysteresisLevel =
        new VFValue("Hysteresis Level", 0.0, UnitType.NoUnit);

    /// <summary>
    /// HS Full dynamic range - Top Level
    /// </summary>
    protected VFEnum<HsFullDynamicRangeE> m_HsFullDynamicRangeTopLevel =
        new VFEnum<HsFullDynamicRangeE>("HS Full Dynamic Range - Top Level", HsFullDynamicRangeE.No);

    /// <summary>
    /// Transition Time Upper Threshold - Top Level
    /// </summary>
    protected VFValue m_TransitionTimeUpperThresholdTopLevel =
        new VFValue("Transition Time Upper Threshold - Top Level", 80, 70, 100, UnitType.Percentage);

    /// <summary>
    /// Transition Time Lower Threshold - Top Level
    /// </summary>
    protected VFValue m_TransitionTimeLowerThresholdTopLevel =
        new VFValue("Transition Time Lower Threshold - Top Level", 20, UnitType.Percentage);

    /// <summary>
    /// HS Full dynamic range
    /// </summary>
    protected VFEnum<HsFullDynamicRangeE> m_HsFullDynamicRange =
        new VFEnum<HsFullDynamicRangeE>("HS Full Dynamic Range", HsFullDynamicRangeE.No);

    /// <summary>
    /// Transition Time Upper Threshold
    /// </summary>
    protected VFValue m_TransitionTimeUpperThreshold =
        new VFValue("Transition Time Upper Threshold", 80, UnitType.Percentage);

    /// <summary>
    /// Transition Time Lower Threshold
    /// </summary>
    protected VFValue m_TransitionTimeLowerThreshold =
        new VFValue("Transition Time Lower Threshold", 20, UnitType.Percentage);

    /// <summary>
    /// PSearch Low Threshold
    /// </summary>
    protected VFValue m_PSearchLowThresh =
        new VFValue("PSearch Low Threshold", 0.15, UnitType.NoUnit);

    /// <summary>
    /// PSearch High Threshold
    /// </summary>
    protected VFValue m_PSearchHighThresh =
        new VFValue("PSearch High Threshold", 0.25, UnitType.NoUnit);

    /// <summary>
    /// Pattern Check
    /// </summary>
    protected VFEnum<PatternCheckE> m_PatternCheck =
        new VFEnum<PatternCheckE>("Pattern Check", PatternCheckE.Enable);
    
    /// <summary>
    /// Number of ULPS Slew Edge
    /// </summary>
    protected VFValue m_UlpsSlewEdge =
        new VFValue("Number of ULPS Slew Edge", 10.0, UnitType.NoUnit);

    /// <summary>
    /// LP Observations - Top Level
    /// </summary>
    protected VFInteger m_LpObservationsTopLevel =
        new VFInteger("LP Observations - Top Level", 10, 1, 100);

    /// <summary>
    /// LP Escape Mode Timeout - Top Level
    /// </summary>
    protected VFValue m_LpEscapeModeTimeoutTopLevel =
        new VFValue("LP Escape Mode Timeout - Top Level", 0.0, 0.0, 60.0, UnitType.Time);

    /// <summary>
    /// LP Escape User Prompt - Top Level
    /// </summary>
    protected VFEnum<LpEscapeUserPromptE> m_LpEscapeUserPromptTopLevel = 
        new VFEnum<LpEscapeUserPromptE>("LP Escape User Prompt - Top Level", LpEscapeUserPromptE.Enable);

    /// <summary>
    /// Measurement Time Range - Top Level
    /// </summary>
    protected VFValue m_MeasurementTimeRangeTopLevel =
        new VFValue("Measurement Time Range - Top Level", 160.0e-9, UnitType.Time);

    /// <summary>
    /// LP Observations
    /// </summary>
    protected VFInteger m_LpObservations =
        new VFInteger("LP Observations", 10, 1, 100);

    /// <summary>
    /// LP Escape Mode Timeout
    /// </summary>
    protected VFValue m_LpEscapeModeTimeout =
        new VFValue("LP Escape Mode Timeout", 0.0, 0.0, 60.0, UnitType.Time);

    /// <summary>
    /// LP Escape User Prompt
    /// </summary>
    protected VFEnum<LpEscapeUserPromptE> m_LpEscapeUserPrompt =
        new VFEnum<LpEscapeUserPromptE>("LP Escape User Prompt", LpEscapeUserPromptE.Enable);

    /// <summary>
    /// Measurement Time Range
    /// </summary>
    protected VFValue m_MeasurementTimeRange =
        new VFValue("Measurement Time Range", 160.0E-9, UnitType.Time);

    /// <summary>
    /// Histogram Result
    /// </summary>
    protected VFEnum<HistogramResultE> m_UseHistogramMode =
        new VFEnum<HistogramResultE>("Histogram Result", HistogramResultE.Mode);

    /// <summary>
    /// Slew rate test CLoad [pF] - Top Level
    /// </summary>
    protected VFValue m_SlewRateCloadTopLevel =
        new VFValue("Slew rate test CLaod [pF] - Top Level", 70.0, UnitType.NoUnit);

    /// <summary>
    /// Slew rate test CLoad [pF]
    /// </summary>
    protected VFValue m_SlewRateCload =
        new VFValue("Slew rate test CLaod [pF]", 70.0, UnitType.NoUnit);
    
    /// <summary>
    /// Save ULPS Waveform
    /// </summary>
    protected VFEnum<SaveUlpsWfmE> m_SaveUlpsWfm =
        new VFEnum<SaveUlpsWfmE>("Save ULPS Waveform", SaveUlpsWfmE.Disable);
    
    /// <summary>
    /// VIL(max) - Top Level
    /// </summary>
    protected VFValue m_VilTopLevel =
        new VFValue("VIL(max) - Top Level", 0.55, 0.100, 0.900, UnitType.Voltage);

    /// <summary>
    /// VIH(min) - Top Level
    /// </summary>
    protected VFValue m_VihTopLevel =
        new VFValue("VIH(min) - Top Level", 0.880, 0.500, 1.200, UnitType.Voltage);
    
    /// <summary>
    /// VIDTH(max) - Top Level
    /// </summary>
    protected VFValue m_VidthTopLevel =
        new VFValue("VIDTH(max)- Top Level", 0.070, 0.010, 0.200, UnitType.Voltage);

    /// <summary>
    /// VIL(max)
    /// </summary>
    protected VFValue m_Vil =
        new VFValue("VIL(max)", 0.55, 0.100, 0.900, UnitType.Voltage);

    /// <summary>
    /// VIH(min)
    /// </summary>
    protected VFValue m_Vih =
        new VFValue("VIH(min)", 0.880, 0.500, 1.200, UnitType.Voltage);

    /// <summary>
    /// VIDTH(max)
    /// </summary>
    protected VFValue m_Vidth =
        new VFValue("VIDTH(max)", 0.070, 0.010, 0.200, UnitType.Voltage);

    /// <summary>
    /// UIinst Min - Top Level
    /// </summary>
    protected VFInteger m_UIinstMinTopLevel =
        new VFInteger("UIinst Min - Top Level", 0);

    /// <summary>
    /// UIinst Min
    /// </summary>
    protected VFInteger m_UIinstMin =
        new VFInteger("UIinst Min", 0);
    #endregion

    #endregion
    #region Constructors and Destructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MipiDvdFrameworkProcedure"/> class.
    /// </summary>
    /// <param name="procedureID">The procedure id.</param>
    public MipiDvdFrameworkProcedure(int procedureID,
                MipiTestInfoE testInfoEnum)
        : base(procedureID)
    {
        // The test-info table supplies the display name, id and description. Name must be set
        // here, before OnCreate or Init run, because AddPropertiesToSubsets and WriteDvdConfigs
        // choose every branch by prefix and substring tests on it. A name that matches none of
        // those tests gets no procedure-specific settings and sends no procedure-specific
        // configuration.
        VFTestInfo testInfo = this.GetTestInfo(testInfoEnum);
        this.Name = testInfo.Name;
        this.TestID = testInfo.Id;
        this.Description = testInfo.Description;
    }
    #endregion
    #region Protected Methods
    /// <summary>
    /// Called on create.
    /// </summary>
    /// <returns></returns>
    public override bool OnCreate()
    {
        // Base creation runs first. If it fails, this returns false straight away: no settings are
        // registered, no change handlers are attached and none of the description texts below are
        // assigned.
        if (!base.OnCreate()) return false;

        // Use a function to add properties to subsets.
        this.AddPropertiesToSubsets();

        // The description texts are assigned after registration and event wiring. Each lower-level
        // field and its Top Level twin get word-for-word the same text, so a change to one text
        // needs the same change in its twin further down.
        m_ScopeSampleRate.Description =
@"The scope sampling rate whose default value is 10GSa/s.";

        // The Auto and Manual choices in this text match the two values GetDvdChanStringFromEnum
        // turns into "AUTO" and "MANUAL" for the SignalScalingMode configuration entry.
        m_SignalScalingMode.Description =
@"Set signal scaling to AUTO or MANUAL mode.

AUTO: Use the scope autoscale to determine the vertical range of each channel. Only for signals with LP and HS intervals less than 60ms.

MANUAL: Set the vertical range for each channel based on the manual vertical max and min voltage level settings.";

        // WriteDvdConfigs sends MaxVoltageLevel and MinVoltageLevel only when the scaling mode's
        // StringValue is "Manual". With the defaults, 1.5 and -0.4 are sent.
        // ScalingModeValueChanged hides these two fields in any other mode.
        m_ManualVertMaxVoltage.Description =
@"Determine the max voltage level for each channel. This value will be observed only when Signal Scaling Mode is MANUAL.

The D-PHY specification for VOH recommends 1.10 - 1.30V. This value should be greater than VOH to allow some headroom. Default value is 1.50V.";

        // The field allows -2.0 to 0.0 and defaults to -0.4, the value quoted in this text. Its
        // Top Level twin has the same range and default.
        m_ManualVertMinVoltage.Description =
@"Determine the min voltage level for each channel. This value will be observed only when Signal Scaling Mode is MANUAL.

The D-PHY specification for VOL recommends -0.05 - 0.05V. This value should be greater than VOL to allow some headroom. Default value is -0.40V.";

        // The field's declared range is 0.55 to 0.88 with a default of 0.65. The value is sent
        // unscaled under LPTriggerThreshold for HS data and HS clock procedures.
        m_LpTriggerThreshold.Description =
@"Trigger level for LP edges, set it such that it will not trigger wrongly on HS. Possible values are between 0.200 and 0.880. The D-PHY specification recommends 0.550-0.880.";

        // Declared range 0.0 to 0.65, default 0.20. It is sent as HSSETriggerThreshold in the same
        // HS branch as the LP trigger threshold.
        m_SingleEndedHsThreshold.Description =
@"Trigger level for Single-Ended HS edges. This is the voltage level that will be used by the application to determine edges of single-ended HS signal. Possible values are between 0 and 0.650.";

        // This field is registered and written only when the product is not in compliance mode.
        // Its burst-start companion below also needs a framework version string that does not
        // start with "2".
        m_THsPrepStartThresh.Description =
@"Threshold value used to determine the starting location of the THSprepare parameter. The D-PHY specification define thisvalue to use the VIL(max) which is 0.550V. When using the default 0.550V as the threshold, the app will not support data signals that are not terminated properly as the differential data level may not cross this voltage level. For debugging purposes, this value can be set to 0.080V to support testing with improper terminated data signals.";

        m_THsBurstStartThresh.Description =
@"Threshold value used to determine the starting location of the HS burst data.";

        // The trigger method decides whether the window thresholds are sent: WriteDvdConfigs
        // writes WindowTriggerHighThreshold and WindowTriggerLowThreshold only when its
        // StringValue equals "Window", the default.
        m_TriggerMethod.Description =
@"Set the signal triggering method to find burst data.";

        // The value is held in seconds, default 1.5e-6 within 0 to 1.0. It is sent as the plain
        // Value string with no scaling, unlike the measurement time range.
        m_MinValidHsLength.Description =
@"Set this value to avoid extremely short HS stream, default value is 1.5µs. Set value to 0 to disable this feature.";

        // TriggerMethodChanged makes this field and the low threshold editable only while the
        // trigger method is "Window", and hides both otherwise. This matches when WriteDvdConfigs
        // sends them.
        m_HighThreshold.Description =
@"High trigger level used when the 'Trigger Method' option is set to 'Window'.";

        m_LowThreshold.Description =
@"Low trigger level used when the 'Trigger Method' option is set to 'Window'.";

        // The three window choices map to "0", "0.020" and "0.070" in GetDvdChanStringFromEnum.
        // The default _20mV is sent as "0.020".
        m_TskewHistogram.Description =
@"Increase the Tskew histogram window for short HS stream that may not have enough data points for histogram measurement. Default value is ±20mV.";

        // The four export choices map to "non", "all", "bin" and "wfm". The default Wfm_Only is
        // sent as "wfm" under RawDataExport.
        m_ExportWaveformData.Description =
@"Specifies whether to export waveform data that used in the test. Selecting to export will cause the tests take slightly longer time to complete.";

        // This setting and the two hysteresis settings are registered and sent only when the
        // framework version string does not start with "2". Enable is sent as "1" and Disable as
        // "0".
        m_HsDataRateCheck.Description =
@"Enable this setting to perform HS Data Rate verification when running the HS tests. Select 'Disable' to skip the HS data rate verification process. This option only affects HS tests.";

        m_HysteresisRange.Description =
@"Specify the value of the hysteresis range used in setting the measurement thresholds. By default, this value is set to +/-50mV.";

        m_HysteresisLevel.Description =
@"Specify the value of the hysteresis level voltages used in setting the measurement thresholds. By default, this value is set to 0V.";

        // Yes and No map to "YES" and "NO" under HSFullDynamicRange. This entry is always sent for
        // HS data and clock procedures, whatever the framework version.
        m_HsFullDynamicRange.Description =
@"To enable/disable the use of full dynamic range when measuring HS data electrical characteristic. LP trigger threshold will be changed when this feature is turned on.";

        // The lower-level upper threshold has no declared range, unlike its Top Level twin, which
        // is limited to 70 to 100. Both default to 80 and are sent unscaled as HSACUpperThreshold.
        m_TransitionTimeUpperThreshold.Description =
@"Specifies in percentage the upper measurement threshold for transition time measurement.";

        m_TransitionTimeLowerThreshold.Description =
@"Specifies in percentage the lower measurement threshold for transition time measurement.";

        // The two pattern-search thresholds are added and sent only for names containing "VOHHS",
        // and only when the framework version does not start with "2".
        m_PSearchLowThresh.Description =
"Low threshold used in the serial pattern search performed in the VOHHS test. The search is to identify and locate the conformant pattern of \u0093011111\u0094 within the data burst as part of the test procedure. The serial pattern search requires the Low Threshold and High Threshold to be set properly in order to work.";

        m_PSearchHighThresh.Description =
"High threshold used in the serial pattern search performed in the VOHHS test. The search is to identify and locate the conformant pattern of \u0093011111\u0094 within the data burst as part of the test procedure. The serial pattern search requires the Low Threshold and High Threshold to be set properly in order to work.";

        // Pattern check has a further condition: it is left out in compliance mode. Names with
        // "VOD" but without "VOHHS" get this setting and not the pattern-search thresholds.
        m_PatternCheck.Description =
@"Enable or disable the pattern check '011111' and '100000' for VOHHS and VOD tests only.";
        
        // This is registered and sent as ULPSSlewEdge only for names containing "ULPSMODE" when
        // the framework version does not start with "2". The Value is a double (default 10.0) and
        // is sent as its string form.
        m_UlpsSlewEdge.Description =
@"Set this value to get number of ULPS slew edge. This value will only affect ULPS Clock Tx Slew Rate test.

This value will affect the number of rising/falling edge when performing the measurement.

For example: If the default value is set to 10.
	 *ClockP risng will digitize 10 time and get the average value.
	 *ClockP falling will digitize 10 time and get the average value.
	 *ClockN risng will digitize 10 time and get the average value.
	 *ClockN falling will digitize 10 time and get the average value.";

        // The declared range is 1 to 100, default 10, sent as NumLPElectricalTestObservation. This
        // is the only pair of settings held as VFInteger except the UIinst limit, which
        // PropertyValueChanged handles in its VFInteger branch.
        m_LpObservations.Description =
@"Number of LP measurement instances to be observed.";

        // Declared range 0 to 60 seconds, default 0. It is sent unscaled as LPEscapeTimeOut.
        m_LpEscapeModeTimeout.Description =
@"Time in seconds the application will wait for the LP Escape signal to appear in each observation. Select 0 if the DUT is capable of outputting LP escape mode continuously. This option only affects LP tests that need LP Escape signal.";

        m_LpEscapeUserPrompt.Description =
@"Enable this setting to prompt user to set the DUT to Escape Mode before the tests are run. Select 'Disable' if the DUT is capable of outputting LP escape mode continuously. This option only affects LP tests that need LP Escape signal.";

        // The field holds seconds (default 160.0e-9). WriteDvdConfigs multiplies by 1e9 before
        // sending LPMeasurementTimeRangeInns, so the default goes out as about 160.
        m_MeasurementTimeRange.Description =
@"Specifies the time range in nanoseconds the application will be using when measuring DC and transition time of LP signal. Set it such that only one transition is visible when measuring.";

        // Sent as HistogramMeasResult ("MODE" or "MEAN") only for names containing "LP" together
        // with "VOL" or "VOH". This field has no Top Level twin and no propagation.
        m_UseHistogramMode.Description =
@"Select the histogram statistical result to be used in VOL and VOH tests.";

        // The field has UnitType.NoUnit and default 70.0, sent unscaled as SlewrateCLoad. The
        // display name's spelling "CLaod" must match the string tested in
        // SetTxLowerLevelParameters.
        m_SlewRateCload.Description =
@"Load capacitance to determine the LP Slew Rate min and max values.";

        m_SaveUlpsWfm.Description =
@"Save the waveform when running ULPS mode.";

        // VIL, VIH and VIDTH apply only to names containing "HS Entry" or "HS Exit" under the 1.3,
        // 1.4, 1.5.1 and 1.5.2 prefixes. They are sent as VILMax, VIHMin and VIDTHMax.
        m_Vil.Description =
@"VIL(max) is used to determine the starting point for TLPX and THS-PREPARE. Please see D-Phy specification 0.9 section 8.2.2 Table 22 for the allowable value.";

        m_Vih.Description =
@"VIH(min) is used to determine the ending point for CLK TX TEOT. Please see D-Phy specification 0.9 section 8.2.2 Table 22 for the allowable value.";

        // The Top Level twin's display name lacks a space before the dash ("VIDTH(max)- Top
        // Level"), and SetTxLowerLevelParameters compares against exactly that text.
        m_Vidth.Description =
@"VIDTH(max) is used to determine the stop point for THS-PREPARE. Please see D-Phy specification 0.9 section 8.2.1 Table 20 for the allowable value.";

        // Used for 1.5.3 and 1.5.4 names only, and skipped when the framework version starts with
        // "2.41". It is sent as UIinst_Min_limit.
        m_UIinstMin.Description =
@"Specifies the limit for the UIinst min value define by the DUT.";

        // Top Level
        m_ScopeSampleRateTopLevel.Description =
    @"The scope sampling rate whose default value is 10GSa/s.";

        // The Top Level texts repeat the lower-level ones. Unlike the lower-level field, the Top
        // Level scaling mode's visibility effect is handled inside PropertyValueChanged.
        m_SignalScalingModeTopLevel.Description =
@"Set signal scaling to AUTO or MANUAL mode.

AUTO: Use the scope autoscale to determine the vertical range of each channel. Only for signals with LP and HS intervals less than 60ms.

MANUAL: Set the vertical range for each channel based on the manual vertical max and min voltage level settings.";

        m_ManualVertMaxVoltageTopLevel.Description =
@"Determine the max voltage level for each channel. This value will be observed only when Signal Scaling Mode is MANUAL.

The D-PHY specification for VOH recommends 1.10 - 1.30V. This value should be greater than VOH to allow some headroom. Default value is 1.50V.";

        m_ManualVertMinVoltageTopLevel.Description =
@"Determine the min voltage level for each channel. This value will be observed only when Signal Scaling Mode is MANUAL.

The D-PHY specification for VOL recommends -0.05 - 0.05V. This value should be greater than VOL to allow some headroom. Default value is -0.40V.";

        m_LpTriggerThresholdTopLevel.Description =
@"Trigger level for LP edges, set it such that it will not trigger wrongly on HS. Possible values are between 0.200 and 0.880. The D-PHY specification recommends 0.550-0.880.";

        m_SingleEndedHsThresholdTopLevel.Description =
@"Trigger level for Single-Ended HS edges. This is the voltage level that will be used by the application to determine edges of single-ended HS signal. Possible values are between 0 and 0.650.";

        m_THsPrepStartThreshTopLevel.Description =
@"Threshold value used to determine the starting location of the THSprepare parameter. The D-PHY specification define thisvalue to use the VIL(max) which is 0.550V. When using the default 0.550V as the threshold, the app will not support data signals that are not terminated properly as the differential data level may not cross this voltage level. For debugging purposes, this value can be set to 0.080V to support testing with improper terminated data signals.";

        m_THsBurstStartThreshTopLevel.Description =
@"Threshold value used to determine the starting location of the HS burst data.";

        m_TriggerMethodTopLevel.Description =
@"Set the signal triggering method to find burst data.";

        m_MinValidHsLengthTopLevel.Description =
@"Set this value to avoid extremely short HS stream, default value is 1.5µs. Set value to 0 to disable this feature.";

        m_HighThresholdTopLevel.Description =
@"High trigger level used when the 'Trigger Method' option is set to 'Window'.";

        m_LowThresholdTopLevel.Description =
@"Low trigger level used when the 'Trigger Method' option is set to 'Window'.";

        m_TskewHistogramTopLevel.Description =
@"Increase the Tskew histogram window for short HS stream that may not have enough data points for histogram measurement. Default value is ±20mV.";

        m_ExportWaveformDataTopLevel.Description =
@"Specifies whether to export waveform data that used in the test. Selecting to export will cause the tests take slightly longer time to complete.";

        m_HsDataRateCheckTopLevel.Description =
@"Enable this setting to perform HS Data Rate verification when running the HS tests. Select 'Disable' to skip the HS data rate verification process. This option only affects HS tests.";

        m_HysteresisRangeTopLevel.Description =
@"Specify the value of the hysteresis range used in setting the measurement thresholds. By default, this value is set to +/-50mV.";

        m_HysteresisLevelTopLevel.Description =
@"Specify the value of the hysteresis level voltages used in setting the measurement thresholds. By default, this value is set to 0V.";

        m_HsFullDynamicRangeTopLevel.Description =
@"To enable/disable the use of full dynamic range when measuring HS data electrical characteristic. LP trigger threshold will be changed when this feature is turned on.";

        m_TransitionTimeUpperThresholdTopLevel.Description =
@"Specifies in percentage the upper measurement threshold for transition time measurement.";

        m_TransitionTimeLowerThresholdTopLevel.Description =
@"Specifies in percentage the lower measurement threshold for transition time measurement.";

        // This is the Top Level field whose value PropertyValueChanged reads through its VFInteger
        // branch rather than the VFValue fallback.
        m_LpObservationsTopLevel.Description =
@"Number of LP measurement instances to be observed.";

        m_LpEscapeModeTimeoutTopLevel.Description =
@"Time in seconds the application will wait for the LP Escape signal to appear in each observation. Select 0 if the DUT is capable of outputting LP escape mode continuously. This option only affects LP tests that need LP Escape signal.";

        m_LpEscapeUserPromptTopLevel.Description =
@"Enable this setting to prompt user to set the DUT to Escape Mode before the tests are run. Select 'Disable' if the DUT is capable of outputting LP escape mode continuously. This option only affects LP tests that need LP Escape signal.";

        m_MeasurementTimeRangeTopLevel.Description =
@"Specifies the time range in nanoseconds the application will be using when measuring DC and transition time of LP signal. Set it such that only one transition is visible when measuring.";

        m_SlewRateCloadTopLevel.Description =
@"Load capacitance to determine the LP Slew Rate min and max values.";

        m_VilTopLevel.Description =
@"VIL(max) is used to determine the starting point for TLPX and THS-PREPARE. Please see D-Phy specification 0.9 section 8.2.2 Table 22 for the allowable value.";

        m_VihTopLevel.Description =
@"VIH(min) is used to determine the ending point for CLK TX TEOT. Please see D-Phy specification 0.9 section 8.2.2 Table 22 for the allowable value.";

        m_VidthTopLevel.Description =
@"VIDTH(max) is used to determine the stop point for THS-PREPARE. Please see D-Phy specification 0.9 section 8.2.1 Table 20 for the allowable value.";

        m_UIinstMinTopLevel.Description =
@"Specifies the limit for the UIinst min value define by the DUT.";

        // Returning true lets creation continue. No checks on the entered values are made here;
        // ranges come only from the field constructors.
        return true;
    }

    /// <summary>
    /// Adding properties to subsets.
    /// </summary>
    private void AddPropertiesToSubsets()
    {
        // The cast assumes the owning product is a MipiProduct. The subsets filled below belong to
        // that product, so every procedure of the product shares them. The framework version is
        // read once and tested by prefix throughout.
        MipiProduct t = (MipiProduct)this.Product;
        string frameworkVer = m_Framework.GetFrameworkVersion();

        #region Property to in the GUI
        //***********************************************************************************************
        // User's settings for the GUI
        //***********************************************************************************************
        // Clock Procedures
        if ((this.Name.StartsWith("1.4")) &&
            (!this.Name.Contains("HS Entry")) &&
            (!this.Name.Contains("HS Exit")))
        {
            // Every HS clock procedure reaches this test, but only the first to be created finds
            // the shared subset with fewer than two entries. It adds at least fifteen, so later
            // ones skip, and the subset keeps the first procedure's Top Level objects. Their
            // change handlers then push edits out to all procedures.
            if (t.HsClockProcedureSubset.Properties.Count < 2)
            {
                t.HsClockProcedureSubset.Properties.Add(m_ScopeSampleRateTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_SignalScalingModeTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_ManualVertMaxVoltageTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_ManualVertMinVoltageTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_LpTriggerThresholdTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_SingleEndedHsThresholdTopLevel);

                // Compliance mode leaves out both start thresholds. A framework version starting
                // with "2" leaves out only the burst-start one. For example, version "2.41"
                // outside compliance mode adds THSprepareStart but not THSBurstStart.
                if (!t.ComplianceMode)
                {
                    t.HsClockProcedureSubset.Properties.Add(m_THsPrepStartThreshTopLevel);

                    if (!frameworkVer.StartsWith("2"))
                    {
                        t.HsClockProcedureSubset.Properties.Add(m_THsBurstStartThreshTopLevel);
                    }
                }
                t.HsClockProcedureSubset.Properties.Add(m_TriggerMethodTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_HighThresholdTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_LowThresholdTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_MinValidHsLengthTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_TskewHistogramTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_ExportWaveformDataTopLevel);

                // This same version test gates the data-rate check and hysteresis entries in
                // WriteDvdConfigs, so the GUI never offers a setting that is not sent.
                if (!frameworkVer.StartsWith("2"))
                {
                    t.HsClockProcedureSubset.Properties.Add(m_HsDataRateCheckTopLevel);
                    t.HsClockProcedureSubset.Properties.Add(m_HysteresisRangeTopLevel);
                    t.HsClockProcedureSubset.Properties.Add(m_HysteresisLevelTopLevel);
                }
                t.HsClockProcedureSubset.Properties.Add(m_HsFullDynamicRangeTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_TransitionTimeUpperThresholdTopLevel);
                t.HsClockProcedureSubset.Properties.Add(m_TransitionTimeLowerThresholdTopLevel);
            }
        }
        // Data Procedures
        else if ((this.Name.StartsWith("1.3")) &&
            (!this.Name.Contains("HS Entry")) &&
            (!this.Name.Contains("HS Exit")))
        {
            // Same list and guards as the clock subset, for "1.3" names that are neither HS Entry
            // nor HS Exit. The first matching procedure fills HsDataProcedureSubset with its own
            // Top Level objects.
            if (t.HsDataProcedureSubset.Properties.Count < 2)
            {
                t.HsDataProcedureSubset.Properties.Add(m_ScopeSampleRateTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_SignalScalingModeTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_ManualVertMaxVoltageTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_ManualVertMinVoltageTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_LpTriggerThresholdTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_SingleEndedHsThresholdTopLevel);

                if (!t.ComplianceMode)
                {
                    t.HsDataProcedureSubset.Properties.Add(m_THsPrepStartThreshTopLevel);

                    if (!frameworkVer.StartsWith("2"))
                    {
                        t.HsDataProcedureSubset.Properties.Add(m_THsBurstStartThreshTopLevel);
                    }
                }
                t.HsDataProcedureSubset.Properties.Add(m_TriggerMethodTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_HighThresholdTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_LowThresholdTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_MinValidHsLengthTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_TskewHistogramTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_ExportWaveformDataTopLevel);

                if (!frameworkVer.StartsWith("2"))
                {
                    t.HsDataProcedureSubset.Properties.Add(m_HsDataRateCheckTopLevel);
                    t.HsDataProcedureSubset.Properties.Add(m_HysteresisRangeTopLevel);
                    t.HsDataProcedureSubset.Properties.Add(m_HysteresisLevelTopLevel);
                }
                t.HsDataProcedureSubset.Properties.Add(m_HsFullDynamicRangeTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_TransitionTimeUpperThresholdTopLevel);
                t.HsDataProcedureSubset.Properties.Add(m_TransitionTimeLowerThresholdTopLevel);
            }
        }
        // LP Data Procedure
        else if (this.Name.StartsWith("1.1"))
        {
            // The LP data subset is filled only when continuous data mode is off. Its five entries
            // keep the count at two or more, so later LP data procedures skip the block.
            if (!t.UseContinuousDataMode.Value && (t.LpDataProcedureSubset.Properties.Count < 2))
            {
                t.LpDataProcedureSubset.Properties.Add(m_LpObservationsTopLevel);
                t.LpDataProcedureSubset.Properties.Add(m_LpEscapeModeTimeoutTopLevel);
                t.LpDataProcedureSubset.Properties.Add(m_LpEscapeUserPromptTopLevel);
                t.LpDataProcedureSubset.Properties.Add(m_MeasurementTimeRangeTopLevel);
                t.LpDataProcedureSubset.Properties.Add(m_SlewRateCloadTopLevel);
            }
        }
        // LP Clock Procedure
        else if (this.Name.StartsWith("1.2"))
        {
            // The clock counterpart checks continuous clock mode instead, and fills the separate
            // LpClkProcedureSubset with the same five Top Level fields.
            if ((!t.UseContinuousClockMode.Value) && (t.LpClkProcedureSubset.Properties.Count < 2))
            {
                t.LpClkProcedureSubset.Properties.Add(m_LpObservationsTopLevel);
                t.LpClkProcedureSubset.Properties.Add(m_LpEscapeModeTimeoutTopLevel);
                t.LpClkProcedureSubset.Properties.Add(m_LpEscapeUserPromptTopLevel);
                t.LpClkProcedureSubset.Properties.Add(m_MeasurementTimeRangeTopLevel);
                t.LpClkProcedureSubset.Properties.Add(m_SlewRateCloadTopLevel);
            }
        }

        // Changing electrical parameter in GOP test.    
        else if (this.Name.StartsWith("1.3"))
        {
            // Any "1.3" name reaching this branch contains "HS Entry" or "HS Exit", because all
            // other "1.3" names took the HS data branch above. So only the continuous-data and
            // count tests decide here.
            if (this.Name.Contains("HS Entry") || this.Name.Contains("HS Exit"))
            {
                if (!t.UseContinuousDataMode.Value && t.GlobalOpDataProcedureSubset.Properties.Count < 2)
                {
                    t.GlobalOpDataProcedureSubset.Properties.Add(m_VilTopLevel);
                    t.GlobalOpDataProcedureSubset.Properties.Add(m_VihTopLevel);
                    t.GlobalOpDataProcedureSubset.Properties.Add(m_VidthTopLevel);
                }
            }
        }
        else if (this.Name.StartsWith("1.4") || this.Name.StartsWith("1.5.1") || this.Name.StartsWith("1.5.2"))
        {
            // For "1.4" names the Entry/Exit test is always true here, because other "1.4" names
            // took the HS clock branch. For "1.5.1" and "1.5.2" names it does filter, and names
            // without Entry or Exit add nothing.
            if (this.Name.Contains("HS Entry") || this.Name.Contains("HS Exit"))
            {
                if (!t.UseContinuousClockMode.Value && t.GlobalOpClkProcedureSubset.Properties.Count < 2)
                {
                    t.GlobalOpClkProcedureSubset.Properties.Add(m_VilTopLevel);
                    t.GlobalOpClkProcedureSubset.Properties.Add(m_VihTopLevel);
                    t.GlobalOpClkProcedureSubset.Properties.Add(m_VidthTopLevel);
                }
            }
        }
        else if (this.Name.StartsWith("1.5.3") || this.Name.StartsWith("1.5.4"))
        {
            // The version test uses the longer prefix "2.41", so, for example, "2.40" or "3.0"
            // still offers the UIinst limit while "2.41" does not.
            if (!frameworkVer.StartsWith("2.41"))
            {
                if (t.DataClkProcedureSubset.Properties.Count < 2)
                    t.DataClkProcedureSubset.Properties.Add(m_UIinstMinTopLevel);
            }
        }
        #endregion
        #region Property not in the GUI
        //***********************************************************************************************
        // User's settings that are not in the GUI
        //***********************************************************************************************
        // Data Procedures
        if ((this.Name.StartsWith("1.3")) &&
            (!this.Name.Contains("HS Entry")) &&
            (!this.Name.Contains("HS Exit")))
        {
            // The lower-level twins go into the procedure's own Properties; WriteDvdConfigs reads
            // these, not the Top Level ones. The branch order differs from the GUI section, but
            // the name tests are mutually exclusive, so no name can match two branches.
            this.Properties.Add(m_ScopeSampleRate);
            this.Properties.Add(m_SignalScalingMode);
            this.Properties.Add(m_ManualVertMaxVoltage);
            this.Properties.Add(m_ManualVertMinVoltage);
            this.Properties.Add(m_LpTriggerThreshold);
            this.Properties.Add(m_SingleEndedHsThreshold);

            // The same compliance and version gates as the subset lists, so each lower-level field
            // is registered exactly when its Top Level twin can appear in the subset.
            if (!t.ComplianceMode)
            {
                this.Properties.Add(m_THsPrepStartThresh);

                if (!frameworkVer.StartsWith("2"))
                {
                    this.Properties.Add(m_THsBurstStartThresh);
                }
            }
            this.Properties.Add(m_TriggerMethod);
            this.Properties.Add(m_HighThreshold);
            this.Properties.Add(m_LowThreshold);
            this.Properties.Add(m_MinValidHsLength);
            this.Properties.Add(m_TskewHistogram);
            this.Properties.Add(m_ExportWaveformData);

            if (!frameworkVer.StartsWith("2"))
            {
                this.Properties.Add(m_HsDataRateCheck);
                this.Properties.Add(m_HysteresisRange);
                this.Properties.Add(m_HysteresisLevel);
            }
            this.Properties.Add(m_HsFullDynamicRange);
            this.Properties.Add(m_TransitionTimeUpperThreshold);
            this.Properties.Add(m_TransitionTimeLowerThreshold);
        }
        // Clock Properties
        else if ((this.Name.StartsWith("1.4")) &&
            (!this.Name.Contains("HS Entry")) &&
            (!this.Name.Contains("HS Exit")))
        {
            // HS clock procedures register the same lower-level list as HS data procedures.
            // WriteDvdConfigs handles both prefixes in a single branch.
            this.Properties.Add(m_ScopeSampleRate);
            this.Properties.Add(m_SignalScalingMode);
            this.Properties.Add(m_ManualVertMaxVoltage);
            this.Properties.Add(m_ManualVertMinVoltage);
            this.Properties.Add(m_LpTriggerThreshold);
            this.Properties.Add(m_SingleEndedHsThreshold);

            if (!t.ComplianceMode)
            {
                this.Properties.Add(m_THsPrepStartThresh);

                if (!frameworkVer.StartsWith("2"))
                {
                    this.Properties.Add(m_THsBurstStartThresh);
                }
            }
            this.Properties.Add(m_TriggerMethod);
            this.Properties.Add(m_HighThreshold);
            this.Properties.Add(m_LowThreshold);
            this.Properties.Add(m_MinValidHsLength);
            this.Properties.Add(m_TskewHistogram);
            this.Properties.Add(m_ExportWaveformData);

            if (!frameworkVer.StartsWith("2"))
            {
                this.Properties.Add(m_HsDataRateCheck);
                this.Properties.Add(m_HysteresisRange);
                this.Properties.Add(m_HysteresisLevel);
            }
            this.Properties.Add(m_HsFullDynamicRange);
            this.Properties.Add(m_TransitionTimeUpperThreshold);
            this.Properties.Add(m_TransitionTimeLowerThreshold);
        }
        // LP Data Properties
        else if (this.Name.StartsWith("1.1"))
        {
            // Registration depends on continuous data mode only, not on the subset count, so every
            // LP data procedure registers its own copies.
            if (!t.UseContinuousDataMode.Value)
            {
                this.Properties.Add(m_LpObservations);
                this.Properties.Add(m_LpEscapeModeTimeout);
                this.Properties.Add(m_LpEscapeUserPrompt);
                this.Properties.Add(m_MeasurementTimeRange);
                this.Properties.Add(m_SlewRateCload);
            }
        }
        // LP Clock Properties
        else if (this.Name.StartsWith("1.2"))
        {
            // The clock version checks continuous clock mode. WriteDvdConfigs instead writes these
            // values when either continuous flag is off, whether the name starts with "1.1" or
            // "1.2".
            if ((!t.UseContinuousClockMode.Value))
            {
                this.Properties.Add(m_LpObservations);
                this.Properties.Add(m_LpEscapeModeTimeout);
                this.Properties.Add(m_LpEscapeUserPrompt);
                this.Properties.Add(m_MeasurementTimeRange);
                this.Properties.Add(m_SlewRateCload);
            }
        }
        // Changing electrical parameter in GOP test.    
        else if (this.Name.StartsWith("1.3"))
        {
            if (this.Name.Contains("HS Entry") || this.Name.Contains("HS Exit"))
            {
                // The HS data Entry/Exit properties depend on continuous data mode, the same
                // flag the shared subset for these procedures checks.
                if (!t.UseContinuousDataMode.Value)
                {
                    this.Properties.Add(m_Vil);
                    this.Properties.Add(m_Vih);
                    this.Properties.Add(m_Vidth);
                }
            }
        }
        else if (this.Name.StartsWith("1.4") || this.Name.StartsWith("1.5.1") || this.Name.StartsWith("1.5.2"))
        {
            if (this.Name.Contains("HS Entry") || this.Name.Contains("HS Exit"))
            {
                // Unlike the data branch, this one has no continuous-mode test. Clock HS
                // Entry/Exit procedures always register VIL, VIH and VIDTH, and WriteDvdConfigs
                // always sends them, while the shared GOP clock subset depends on continuous clock
                // mode.
                this.Properties.Add(m_Vil);
                this.Properties.Add(m_Vih);
                this.Properties.Add(m_Vidth);
            }
        }
        else if (this.Name.StartsWith("1.5.3") || this.Name.StartsWith("1.5.4"))
        {
            if (!frameworkVer.StartsWith("2.41"))
            {
                // The same "2.41" prefix test guards the UIinst_Min_limit entry in
                // WriteDvdConfigs.
                this.Properties.Add(m_UIinstMin);
            }
        }
        #endregion
        #region Visibility
        //***********************************************************************************************
        // Visibility settings
        //***********************************************************************************************
        // Scaling
        m_TriggerMethod.ValueChanged += new EventHandler(TriggerMethodChanged);
        // Only the lower-level trigger method and scaling mode get visibility handlers. The Top
        // Level visibility for these two is handled inside PropertyValueChanged when their Top
        // Level twins change.
        m_SignalScalingMode.ValueChanged += new EventHandler(ScalingModeValueChanged);

        // To get property changed event
        m_VilTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        // Every Top Level field subscribes to PropertyValueChanged, even those this procedure did
        // not put in any subset. The subscription happens on every procedure instance, and the
        // handler reads the sender's display name to find the lower-level field to update.
        m_VihTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_VidthTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_LpObservationsTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_LpEscapeModeTimeoutTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_MeasurementTimeRangeTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_SlewRateCloadTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_TransitionTimeUpperThresholdTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_TransitionTimeLowerThresholdTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_ManualVertMaxVoltageTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_ManualVertMinVoltageTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_LpTriggerThresholdTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_SingleEndedHsThresholdTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_THsPrepStartThreshTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        // THSBurstStart's Top Level field is subscribed even when the version or compliance gates
        // kept it out of the subset. In that case it has no visible effect, since its twin is not
        // registered or sent.
        m_THsBurstStartThreshTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_MinValidHsLengthTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_HighThresholdTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_LowThresholdTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_HysteresisRangeTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_HysteresisLevelTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        // UIinst Min is the one VFInteger among the subscribed fields besides LP Observations.
        // Both rely on the VFInteger branch in PropertyValueChanged.
        m_UIinstMinTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_ScopeSampleRateTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_SignalScalingModeTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_TriggerMethodTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_TskewHistogramTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_ExportWaveformDataTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_HsDataRateCheckTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_HsFullDynamicRangeTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);
        m_LpEscapeUserPromptTopLevel.ValueChanged += new System.EventHandler(PropertyValueChanged);

        // ULPS Procedures
        if (this.Name.Contains("ULPSMODE") && !frameworkVer.StartsWith("2"))
        {
            // ULPS settings are added without any name-prefix test, so they combine with whatever
            // the prefix branches registered above.
            this.Properties.Add(m_UlpsSlewEdge);
            if (!t.ComplianceMode)
            {
                // Saving the ULPS waveform is offered only outside compliance mode. In compliance
                // mode WriteDvdConfigs sends only ULPSSlewEdge.
                this.Properties.Add(m_SaveUlpsWfm);
            }
        }

        // Histogram mode
        if (this.Name.Contains("VOL") || this.Name.Contains("VOH"))
        {
            if (this.Name.Contains("LP"))
            {
                // Names must contain "LP" as well as "VOL" or "VOH". For example, a name
                // containing "VOHHS" but not "LP" gets no histogram setting, while an LP VOH name
                // does.
                this.Properties.Add(m_UseHistogramMode);
            }
        }

        // Pattern check 
        if (this.Name.Contains("VOHHS") || this.Name.Contains("VOD"))
        {
            // With a framework version starting with "2", names containing "VOHHS" or "VOD" get
            // neither the pattern-search thresholds nor the pattern check.
            if (!frameworkVer.StartsWith("2"))
            {
                if (this.Name.Contains("VOHHS"))
                {
                    this.Properties.Add(m_PSearchLowThresh);
                    this.Properties.Add(m_PSearchHighThresh);
                }
                if (!t.ComplianceMode)
                {
                    // The pattern check is skipped in compliance mode. WriteDvdConfigs then sends
                    // no Pattern_check entry, so the framework keeps whatever value it already
                    // holds.
                    this.Properties.Add(m_PatternCheck);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// DVD framework initialization is mainly overridden to provide
    /// specific initialization procedure for Mipi compliance testing.
    /// </summary>
    /// <returns>True if successful, else False</returns>
    protected override bool Init()
    {
        // The configuration is written before the base initialization runs, using the lower-level
        // values current at that moment.
        try
        {
            this.WriteDvdConfigs();
        }
        catch (System.Exception)
        {
            // Any exception from writing configuration is reduced to a warning, and initialization
            // goes on. Entries written before the failure stay set, and later ones are not sent.
            this.Log(VFLogSeverityTypeE.Warning, "Could not write all configuration parameters to the scope!");
        }

        // The result depends only on the base initialization; a failed configuration write never
        // makes Init return false.
        if (!base.Init()) return false;
        return true;
    }

    private void WriteDvdConfigs()
    {
        // The product cast and version read mirror AddPropertiesToSubsets, so the same name, flag
        // and version tests decide both what is registered and what is sent.
        MipiProduct t = (MipiProduct)this.Product;
        string frameworkVer = m_Framework.GetFrameworkVersion();

        // Debug mode is switched on only outside compliance mode. Nothing here switches it off in
        // compliance mode.
        if (!t.ComplianceMode) { m_Framework.SetDebugMode(true); }

        #region Top Level
        // HS data and HS clock procedures, other than HS Entry/Exit, share one list of
        // configuration entries. It mirrors the lists registered for both prefixes.
        if ((this.Name.StartsWith("1.3") || this.Name.StartsWith("1.4")) &&
            (!this.Name.Contains("HS Entry")) &&
            (!this.Name.Contains("HS Exit")))
        {
            // Enum settings pass through GetDvdChanStringFromEnum. For example, the default
            // _10GSapersecond becomes "10e9", and Manual scaling becomes "MANUAL".
            m_Framework.SetConfig("ScopeSampleRate", this.GetDvdChanStringFromEnum(m_ScopeSampleRate.Value));
            m_Framework.SetConfig("SignalScalingMode", this.GetDvdChanStringFromEnum(m_SignalScalingMode.Value));

            // The test uses the enum's StringValue. For example, "Auto" skips both voltage
            // entries, and the framework then uses its own vertical range.
            if(m_SignalScalingMode.StringValue == "Manual")
            {
                m_Framework.SetConfig("MaxVoltageLevel", m_ManualVertMaxVoltage.Value.ToString());
                m_Framework.SetConfig("MinVoltageLevel", m_ManualVertMinVoltage.Value.ToString());
            }

            // Numeric settings are sent as the Value's default string form with no unit
            // conversion. For example, the LP trigger default 0.65 goes out as that number in
            // volts.
            m_Framework.SetConfig("LPTriggerThreshold", m_LpTriggerThreshold.Value.ToString());
            m_Framework.SetConfig("HSSETriggerThreshold", m_SingleEndedHsThreshold.Value.ToString());

            if (!t.ComplianceMode)
            {
                m_Framework.SetConfig("THSprepareStartThreshold", m_THsPrepStartThresh.Value.ToString());

                if (!frameworkVer.StartsWith("2"))
                {
                    m_Framework.SetConfig("THSBurstStartThreshold", m_THsBurstStartThresh.Value.ToString());
                }
            }

            // Window maps to "1" and the other trigger choice to "0". Only "Window" also sends the
            // two window thresholds, 0.6 and -0.1 by default.
            m_Framework.SetConfig("TriggerMethod", this.GetDvdChanStringFromEnum(m_TriggerMethod.Value));

            if (m_TriggerMethod.StringValue.Equals("Window"))
            {
                m_Framework.SetConfig("WindowTriggerHighThreshold", m_HighThreshold.Value.ToString());
                m_Framework.SetConfig("WindowTriggerLowThreshold", m_LowThreshold.Value.ToString());
            }

            // Minimum valid HS length goes out in seconds, so the default is the string form of
            // 1.5e-6, not a microsecond count.
            m_Framework.SetConfig("MinValidHSLength", m_MinValidHsLength.Value.ToString());
            m_Framework.SetConfig("TskewHistogramWindow", this.GetDvdChanStringFromEnum(m_TskewHistogram.Value));
            m_Framework.SetConfig("RawDataExport", this.GetDvdChanStringFromEnum(m_ExportWaveformData.Value));

            // The data-rate check and the hysteresis pair are omitted for framework versions
            // starting with "2", matching the registration.
            if (!frameworkVer.StartsWith("2"))
            {
                m_Framework.SetConfig("HSDataRateCheck", this.GetDvdChanStringFromEnum(m_HsDataRateCheck.Value));
                m_Framework.SetConfig("Hysteresis_Range", m_HysteresisRange.Value.ToString());
                m_Framework.SetConfig("Hysteresis_Level", m_HysteresisLevel.Value.ToString());
            }
            m_Framework.SetConfig("HSFullDynamicRange", this.GetDvdChanStringFromEnum(m_HsFullDynamicRange.Value));
            m_Framework.SetConfig("HSACUpperThreshold", m_TransitionTimeUpperThreshold.Value.ToString());
            m_Framework.SetConfig("HSACLowerThreshold", m_TransitionTimeLowerThreshold.Value.ToString());
        }
        else if (this.Name.StartsWith("1.1") || this.Name.StartsWith("1.2"))
        {
            // The test passes when either continuous flag is off, for both "1.1" and "1.2" names.
            // So an LP data procedure writes these entries in continuous data mode too, as long as
            // continuous clock mode is off.
            if (!t.UseContinuousDataMode.Value || !t.UseContinuousClockMode.Value)
            {
                m_Framework.SetConfig("NumLPElectricalTestObservation", m_LpObservations.Value.ToString());
                m_Framework.SetConfig("LPEscapeTimeOut", m_LpEscapeModeTimeout.Value.ToString());
                m_Framework.SetConfig("LPUserPrompt", this.GetDvdChanStringFromEnum(m_LpEscapeUserPrompt.Value));
                // Scaled from seconds to nanoseconds to match the entry name: the default 160.0e-9
                // times 1e9 gives about 160.
                m_Framework.SetConfig("LPMeasurementTimeRangeInns", (m_MeasurementTimeRange.Value * 1e9).ToString());
                m_Framework.SetConfig("SlewrateCLoad", m_SlewRateCload.Value.ToString());
            }
        }
        else if (this.Name.StartsWith("1.3"))
        {
            // Data HS Entry/Exit procedures with continuous data mode on send none of the three
            // levels, and the framework keeps its own.
            if (this.Name.Contains("HS Entry") || this.Name.Contains("HS Exit"))
            {
                // This HS Entry/Exit branch for data procedures is gated on continuous data mode,
                // the same flag used when registering m_Vil, m_Vih and m_Vidth and when filling
                // the GUI subset.
                if (!t.UseContinuousDataMode.Value)
                {
                    m_Framework.SetConfig("VILMax", m_Vil.Value.ToString());
                    m_Framework.SetConfig("VIHMin", m_Vih.Value.ToString());
                    m_Framework.SetConfig("VIDTHMax", m_Vidth.Value.ToString());
                }
            }
        }
        else if (this.Name.StartsWith("1.4") || this.Name.StartsWith("1.5.1") || this.Name.StartsWith("1.5.2"))
        {
            if (this.Name.Contains("HS Entry") || this.Name.Contains("HS Exit"))
            {
                // Clock, 1.5.1 and 1.5.2 HS Entry/Exit procedures always send the three levels,
                // with defaults 0.55, 0.880 and 0.070.
                m_Framework.SetConfig("VILMax", m_Vil.Value.ToString());
                m_Framework.SetConfig("VIHMin", m_Vih.Value.ToString());
                m_Framework.SetConfig("VIDTHMax", m_Vidth.Value.ToString());
            }
        }
        else if (this.Name.StartsWith("1.5.3") || this.Name.StartsWith("1.5.4"))
        {
            if (!frameworkVer.StartsWith("2.41"))
            {
                // Sent as the integer's string form; the default is 0.
                m_Framework.SetConfig("UIinst_Min_limit", m_UIinstMin.Value.ToString());
            }
        }

        // The CTS version entry is sent only for framework versions starting with "2" or "3.0".
        // For any other version, for example "3.1", no CTSVersion is written.
        if ((frameworkVer.StartsWith("2") || frameworkVer.StartsWith("3.0")))
        {
            // The product's "Spec Version" property is looked up by name and cast to VFString. Any
            // value starting with "1" selects "v1.00", and everything else selects "v0.08".
            if (((VFString)t.ProductInfo.ProductProperties["Spec Version"]).Value.StartsWith("1"))
            {
                m_Framework.SetConfig("CTSVersion", "v1.00");
            }
            else
            {
                m_Framework.SetConfig("CTSVersion", "v0.08");
            }
        }

        // Uses the same name and version test as the ULPS registration, so the slew-edge count is
        // sent exactly when the field was registered.
        if (this.Name.Contains("ULPSMODE") && !frameworkVer.StartsWith("2"))
        {
            m_Framework.SetConfig("ULPSSlewEdge", m_UlpsSlewEdge.Value.ToString());
            if (!t.ComplianceMode)
            {
                m_Framework.SetConfig("SaveULPSWfm", this.GetDvdChanStringFromEnum(m_SaveUlpsWfm.Value));
            }
        }

        // Like the registration, this needs "LP" in the name. HistogramMeasResult is "MODE" by
        // default, or "MEAN".
        if (this.Name.Contains("VOL") || this.Name.Contains("VOH"))
        {
            if (this.Name.Contains("LP"))
            {
                m_Framework.SetConfig("HistogramMeasResult", this.GetDvdChanStringFromEnum(m_UseHistogramMode.Value));
            }
        }

        // The pattern-search thresholds (0.15 and 0.25 by default) go only to "VOHHS" names.
        // Pattern_check goes to both "VOHHS" and "VOD" names outside compliance mode, as "1" for
        // Enable.
        if (this.Name.Contains("VOHHS") || this.Name.Contains("VOD"))
        {
            if (!frameworkVer.StartsWith("2"))
            {
                if (this.Name.Contains("VOHHS"))
                {
                    m_Framework.SetConfig("VOHHS_LowThres", m_PSearchLowThresh.Value.ToString());
                    m_Framework.SetConfig("VOHHS_HighThres", m_PSearchHighThresh.Value.ToString());
                }
                if (!t.ComplianceMode)
                {
                    m_Framework.SetConfig("Pattern_check", this.GetDvdChanStringFromEnum(m_PatternCheck.Value));
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Override this to implement specific processing code for the instrument instance.
    /// </summary>
    /// <param name="sequenceStepInfo">The sequence step info.</param>
    /// <returns></returns>
    protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
    {
        // Adds no procedure-specific work; the result is whatever the base step returns.
        if (!base.Step(sequenceStepInfo)) return false;
        return true;
    }

    /// <summary>
    /// Gets the id of the test with the specified info id.
    /// </summary>
    /// <param name="id">The info id of the test to get the ID of.</param>
    /// <returns></returns>
    protected int GetTestId(MipiTestInfoE id)
    {
        // Looks the test up in the MipiTestInfos table and returns only its Id.
        return MipiTestInfos.GetTestInfo(id).Id;
    }

    /// <summary>
    /// Return the test info structure for the inpued MipiTestInfoE.
    /// </summary>
    /// <param name="id">The info id.</param>
    /// <returns></returns>
    protected VFTestInfo GetTestInfo(MipiTestInfoE id)
    {
        // Returns the whole test-info entry; the constructor uses it to fill Name, TestID and
        // Description.
        return MipiTestInfos.GetTestInfo(id);
    }

    /// <summary>
    /// This is used to format the MipiEnum to work with DVD-A
    /// </summary>
    /// <param name="data"></param>
    private string GetDvdChanStringFromEnum(object data)
    {
        // The argument is a boxed enum value, so GetType().ToString() gives its full type name and
        // EndsWith picks the branch by type name. The value is then unboxed to that enum for the
        // switch. For example, a boxed ScopeSampleRateE._20GSapersecond returns "20e9".
        if (data.GetType().ToString().EndsWith("LpEscapeUserPromptE"))
        {
            switch ((LpEscapeUserPromptE)data)
            {
                case LpEscapeUserPromptE.Disable: return ("DISABLE");
                case LpEscapeUserPromptE.Enable: return ("ENABLE");
            }
        }
        else if (data.GetType().ToString().EndsWith("TriggerMethodE"))
        {
            switch ((TriggerMethodE)data)
            {
                // Trigger tokens are numeric strings: the pattern-or-state choice is "0", Window
                // is "1".
                case TriggerMethodE.Pattern_or_Sate_with_Infiniiscan: return ("0");
                case TriggerMethodE.Window: return ("1");
            }
        }
        else if (data.GetType().ToString().EndsWith("ScopeSampleRateE"))
        {
            switch ((ScopeSampleRateE)data)
            {
                // The sample-rate token is written in exponent form, "10e9" or "20e9", not as a
                // rate with units.
                case ScopeSampleRateE._10GSapersecond: return ("10e9");
                case ScopeSampleRateE._20GSapersecond: return ("20e9");
            }
        }
        else if (data.GetType().ToString().EndsWith("ExportWaveformDataE"))
        {
            switch ((ExportWaveformDataE)data)
            {
                // Each export choice has a three-letter token. None becomes "non", and both
                // waveform and binary become "all".
                case ExportWaveformDataE.None: return ("non");
                case ExportWaveformDataE.Wfm_and_Bin: return ("all");
                case ExportWaveformDataE.Bin_Only: return ("bin");
                case ExportWaveformDataE.Wfm_Only: return ("wfm");
            }
        }
        else if (data.GetType().ToString().EndsWith("TSkewHistogramE"))
        {
            switch ((TSkewHistogramE)data)
            {
                // The histogram window tokens are voltage strings: "0", "0.020" and "0.070".
                case TSkewHistogramE._0: return ("0");
                case TSkewHistogramE._20mV: return ("0.020");
                case TSkewHistogramE._70mV: return ("0.070");
            }
        }
        else if (data.GetType().ToString().EndsWith("HistogramResultE"))
        {
            switch ((HistogramResultE)data)
            {
                // Histogram tokens are upper-case words, "MODE" or "MEAN".
                case HistogramResultE.Mode: return ("MODE");
                case HistogramResultE.Mean: return ("MEAN");
            }
        }
        else if (data.GetType().ToString().EndsWith("PatternCheckE"))
        {
            switch ((PatternCheckE)data)
            {
                // The pattern check, ULPS waveform and data-rate check all use "1" for the enabled
                // case and "0" for the disabled case.
                case PatternCheckE.Disable: return ("0");
                case PatternCheckE.Enable: return ("1");
            }
        }
        else if (data.GetType().ToString().EndsWith("SaveUlpsWfmE"))
        {
            switch ((SaveUlpsWfmE)data)
            {
                case SaveUlpsWfmE.Disable: return ("0");
                case SaveUlpsWfmE.Enable: return ("1");
            }
        }
        else if (data.GetType().ToString().EndsWith("HsFullDynamicRangeE"))
        {
            switch ((HsFullDynamicRangeE)data)
            {
                // Full dynamic range and scaling mode use upper-case words, not digits.
                case HsFullDynamicRangeE.Yes: return ("YES");
                case HsFullDynamicRangeE.No: return ("NO");
            }
        }
        else if (data.GetType().ToString().EndsWith("SignalScalingModeE"))
        {
            switch ((SignalScalingModeE)data)
            {
                case SignalScalingModeE.Auto: return ("AUTO");
                case SignalScalingModeE.Manual: return ("MANUAL");
            }
        }
        else if (data.GetType().ToString().EndsWith("HsDataRateCheckE"))
        {
            switch ((HsDataRateCheckE)data)
            {
                // The Enable case is listed first here, but the tokens follow the same "1" and "0"
                // rule as the other on/off settings.
                case HsDataRateCheckE.Enable: return ("1");
                case HsDataRateCheckE.Disable: return ("0");
            }
        }

        // Reached when the enum type is not one of those listed, or when its value matches no
        // case. The caller then passes null to SetConfig as the configuration value.
        return (null);
    }

    internal void TriggerMethodChanged(object sender, System.EventArgs e)
    {
        // Runs when the lower-level trigger method changes. Window makes both thresholds editable,
        // and any other choice hides them.
        if (m_TriggerMethod.StringValue.Equals("Window"))
        {
            m_HighThreshold.Visibility = VFVisibilityE.Editable;
            m_LowThreshold.Visibility = VFVisibilityE.Editable;
        }
        else
        {
            m_HighThreshold.Visibility = VFVisibilityE.NotVisible;
            m_LowThreshold.Visibility = VFVisibilityE.NotVisible;
        }
    }

    internal void ScalingModeValueChanged(object sender, System.EventArgs e)
    {
        // Same scheme for the lower-level manual voltage limits: editable only while the scaling
        // mode's StringValue is "Manual".
        if (m_SignalScalingMode.StringValue == "Manual")
        {
            m_ManualVertMaxVoltage.Visibility = VFVisibilityE.Editable;
            m_ManualVertMinVoltage.Visibility = VFVisibilityE.Editable;
        }
        else
        {
            m_ManualVertMaxVoltage.Visibility = VFVisibilityE.NotVisible;
            m_ManualVertMinVoltage.Visibility = VFVisibilityE.NotVisible;
        }
    }

    // Changes in the parameters are set in the class variables.
    // The loop goes through the procedures and applies the desired value in the tests.
    // This is so because in the class MipiDvdFrameworkProductDialog.cs, when ok button is clicked, the parameters
    // are applied to the parameters in the procedures sequentially and this result in some procedures not having the 
    // desired values. Ex: In the testplan, CLK TX TLPX Tp0 is having default value instead of the desired value.

    // Arrange changes where values being changed are set.
    internal void PropertyValueChanged(object sender, System.EventArgs e)
    {
        // Holds the sender's new value as text. Enum values become member names such as "_20mV",
        // and numbers become the Value's string form.
        string index;

        // Visits every procedure in the product, but updates only those in a procedure set with
        // the same name as this one. The sender and its value are the same for every iteration.
        foreach (VFProcedure procedure in this.Product.Procedures)
        {
            // Reset for each procedure and then recomputed from the sender, so each call to
            // SetTxLowerLevelParameters gets a value worked out fresh from the current sender.
            index = null;

            // ScopeSamplingRate
            if (sender.GetType().ToString().Contains("ScopeSampleRateE"))
            {
                // The sender's runtime type is a VFEnum over ScopeSampleRateE, and its type string
                // includes the generic argument's name, so Contains selects this branch. The
                // member name, such as "_10GSapersecond", is what SetTxLowerLevelParameters
                // compares against.
                index = ((VFEnum<ScopeSampleRateE>)sender).Value.ToString();
            }

            // SignalScalingMode
            else if (sender.GetType().ToString().Contains("SignalScalingModeE"))
            {
                index = ((VFEnum<SignalScalingModeE>)sender).Value.ToString();

                // Besides fetching the value, this updates the Top Level manual voltage limits'
                // visibility from this procedure's own Top Level scaling mode. The result is the
                // same on every loop iteration.
                if (m_SignalScalingModeTopLevel.StringValue == "Manual")
                {
                    m_ManualVertMaxVoltageTopLevel.Visibility = VFVisibilityE.Editable;
                    m_ManualVertMinVoltageTopLevel.Visibility = VFVisibilityE.Editable;
                }
                else
                {
                    m_ManualVertMaxVoltageTopLevel.Visibility = VFVisibilityE.NotVisible;
                    m_ManualVertMinVoltageTopLevel.Visibility = VFVisibilityE.NotVisible;
                }
            }

            // TriggerMethod
            else if (sender.GetType().ToString().Contains("TriggerMethodE"))
            {
                index = ((VFEnum<TriggerMethodE>)sender).Value.ToString();

                // Same visibility rule for the Top Level window thresholds. "Window" makes them
                // editable, and any other trigger method hides them.
                if (m_TriggerMethodTopLevel.StringValue.Equals("Window"))
                {
                    m_HighThresholdTopLevel.Visibility = VFVisibilityE.Editable;
                    m_LowThresholdTopLevel.Visibility = VFVisibilityE.Editable;
                }
                else
                {
                    m_HighThresholdTopLevel.Visibility = VFVisibilityE.NotVisible;
                    m_LowThresholdTopLevel.Visibility = VFVisibilityE.NotVisible;
                }
            }

            // TSkewHistogramWindow
            else if (sender.GetType().ToString().Contains("TSkewHistogramE"))
            {
                // Enum member names are passed unchanged. For example, "_70mV" reaches the final
                // else branch in SetTxLowerLevelParameters and selects _70mV.
                index = ((VFEnum<TSkewHistogramE>)sender).Value.ToString();
            }

            // ExportWaveformDataWindow
            else if (sender.GetType().ToString().Contains("ExportWaveformDataE"))
            {
                index = ((VFEnum<ExportWaveformDataE>)sender).Value.ToString();
            }

            // HsDataRateCheck
            else if (sender.GetType().ToString().Contains("HsDataRateCheckE"))
            {
                index = ((VFEnum<HsDataRateCheckE>)sender).Value.ToString();
            }

            // HsFullDynamicRange
            else if (sender.GetType().ToString().Contains("HsFullDynamicRangeE"))
            {
                index = ((VFEnum<HsFullDynamicRangeE>)sender).Value.ToString();
            }

            // LpEscapeMethod
            else if (sender.GetType().ToString().Contains("LpEscapeUserPromptE"))
            {
                // The value is "Enable" or "Disable"; SetTxLowerLevelParameters treats anything
                // but "Disable" as Enable.
                index = ((VFEnum<LpEscapeUserPromptE>)sender).Value.ToString();
            }

            else if (sender.GetType().ToString().Contains("VFInteger"))
            {
                // VFInteger senders (LP Observations and UIinst Min Top Level) are tested before
                // the fallback, which casts to VFValue.
                index = ((VFInteger)sender).Value.ToString();
            }

            else
            {
                // Every other subscribed Top Level field is a VFValue. Its numeric Value is turned
                // into text here and parsed back through StringValue on the receiving side.
                index = ((VFValue)sender).Value.ToString();
            }

            // Procedures in Procedure Dialog and the configuration XML file have to be the same.
            if (((VFObject)this.ProcedureSet).Name == ((VFObject)procedure.ProcedureSet).Name)
                ((MipiDvdFrameworkProcedure)procedure).SetTxLowerLevelParameters(((VFObject)sender).Name, index);
        }
    }

    /// <summary>
    /// Picks the lower-level field by the Top Level field's display name. Each string here must
    /// equal that name exactly, including "VIDTH(max)- Top Level" without a space and the "CLaod"
    /// spelling. A name with no match changes nothing.
    /// </summary>
    internal void SetTxLowerLevelParameters(string name, string value)
    {
        #region Top Level
        // VIL(max)
        if (name == "VIL(max) - Top Level")
        {
            // Numeric settings are assigned through StringValue, so converting the text back to a
            // number is left to the receiving field.
            m_Vil.StringValue = value;
        }

        // VIH(min)
        else if (name == "VIH(min) - Top Level")
        {
            m_Vih.StringValue = value;
        }

        // VIDTH(max)
        else if (name == "VIDTH(max)- Top Level")
        {
            m_Vidth.StringValue = value;
        }

        else if (name == "UIinst Min - Top Level")
        {
            // UIinst Min arrives through the VFInteger branch as an integer string and is written
            // back the same way.
            m_UIinstMin.StringValue = value;
        }

        else if (name == "LP Observations - Top Level")
        {
            m_LpObservations.StringValue = value;
        }

        else if (name == "LP Escape Mode Timeout - Top Level")
        {
            m_LpEscapeModeTimeout.StringValue = value;
        }

        else if (name == "Measurement Time Range - Top Level")
        {
            // The value is in seconds, the unit of the Top Level field. Scaling to nanoseconds
            // happens only later, when WriteDvdConfigs sends it.
            m_MeasurementTimeRange.StringValue = value;
        }

        else if (name == "Slew rate test CLaod [pF] - Top Level")
        {
            m_SlewRateCload.StringValue = value;
        }

        else if (name == "Transition Time Upper Threshold - Top Level")
        {
            m_TransitionTimeUpperThreshold.StringValue = value;
        }

        else if (name == "Transition Time Lower Threshold - Top Level")
        {
            m_TransitionTimeLowerThreshold.StringValue = value;
        }

        else if (name == "Manual Max voltage level - Top Level")
        {
            m_ManualVertMaxVoltage.StringValue = value;
        }

        else if (name == "Manual Min voltage level - Top Level")
        {
            m_ManualVertMinVoltage.StringValue = value;
        }

        else if (name == "LP Trigger Threshold - Top Level")
        {
            m_LpTriggerThreshold.StringValue = value;
        }

        else if (name == "Single-Ended HS Threshold Level - Top Level")
        {
            m_SingleEndedHsThreshold.StringValue = value;
        }

        else if (name == "THSprepareStart Threshold - Top Level")
        {
            // THSprepareStart is copied even when compliance mode kept it out of Properties; it is
            // simply not sent in that case.
            m_THsPrepStartThresh.StringValue = value;
        }

        else if (name == "THSBurstStart Threshold - Top Level")
        {
            m_THsBurstStartThresh.StringValue = value;
        }

        else if (name == "Minimum Valid HS Length - Top Level")
        {
            m_MinValidHsLength.StringValue = value;
        }

        else if (name == "High Threshold - Top Level")
        {
            m_HighThreshold.StringValue = value;
        }

        else if (name == "Low Threshold - Top Level")
        {
            m_LowThreshold.StringValue = value;
        }

        else if (name == "Hysteresis Range - Top Level")
        {
            m_HysteresisRange.StringValue = value;
        }

        else if (name == "Hysteresis Level - Top Level")
        {
            m_HysteresisLevel.StringValue = value;
        }

        // Scope Sampling Rate
        else if (name == "Scope Sampling Rate - Top Level")
        {
            // Only "_10GSapersecond" is matched; any other text, including an unexpected one,
            // selects _20GSapersecond.
            if (value == ("_10GSapersecond"))
                m_ScopeSampleRate.StringValue = ("_10GSapersecond");
            else
                m_ScopeSampleRate.StringValue = ("_20GSapersecond");
        }

        // Signal Scaling Mode
        else if (name == "Signal Scaling Mode - Top Level")
        {
            // "Auto" selects Auto, and everything else selects Manual, the default.
            if (value == ("Auto"))
                m_SignalScalingMode.StringValue = ("Auto");
            else
                m_SignalScalingMode.StringValue = ("Manual");
        }

        // Trigger Method
        else if (name == "Trigger Method - Top Level")
        {
            // Any value other than "Window" selects the pattern-or-state trigger method.
            if (value == ("Window"))
                m_TriggerMethod.StringValue = ("Window");
            else
                m_TriggerMethod.StringValue = ("Pattern_or_Sate_with_Infiniiscan");
        }

        // TSkew Histogram Window
        else if (name == "Tskew Histogram Window - Top Level")
        {
            // Three-way choice: "_0" and "_20mV" are matched, and anything else becomes _70mV.
            if (value == ("_0"))
                m_TskewHistogram.StringValue = ("_0");
            else if (value == ("_20mV"))
                m_TskewHistogram.StringValue = ("_20mV");
            else
                m_TskewHistogram.StringValue = ("_70mV");
        }

        // Export Waveform
        else if (name == "Export Tested Waveform Data - Top Level")
        {
            // Four-way choice for export: unmatched text falls back to Wfm_Only, the default.
            if (value == "None")
                m_ExportWaveformData.StringValue = ("None");
            else if (value == "Wfm_and_Bin")
                m_ExportWaveformData.StringValue = ("Wfm_and_Bin");
            else if (value == "Bin_Only")
                m_ExportWaveformData.StringValue = ("Bin_Only");
            else
                m_ExportWaveformData.StringValue = ("Wfm_Only");
        }

        // HS Data Rate Check
        else if (name == "HS Data Rate Check - Top Level")
        {
            // "Enable" is matched exactly, and any other text disables the data-rate check.
            if (value == "Enable")
                m_HsDataRateCheck.StringValue = ("Enable");
            else
                m_HsDataRateCheck.StringValue = ("Disable");
        }

        // HS Full Dynamic Range
        else if (name == "HS Full Dynamic Range - Top Level")
        {
            // Only "Yes" turns full dynamic range on; all other text leaves it at No.
            if (value == "Yes")
                m_HsFullDynamicRange.StringValue = ("Yes");
            else
                m_HsFullDynamicRange.StringValue = ("No");
        }

        // LP Escape User Prompt
        else if (name == "LP Escape User Prompt - Top Level")
        {
            // The default here runs the other way: only "Disable" turns the prompt off, and any
            // other text enables it.
            if (value == "Disable")
                m_LpEscapeUserPrompt.StringValue = ("Disable");
            else
                m_LpEscapeUserPrompt.StringValue = ("Enable");
        }
        #endregion
    }
    #endregion
}

#endregion
}
