using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Separated jitter values measured by the oscilloscope.
    /// </summary>
    public struct VFSeparatedJitterData
    {
        /// <summary>
        /// A struct's default value holds the first member of VFSeparatedJitterErrorCodeE, not
        /// No_Data; only the constructor that takes initValue sets No_Data.
        /// </summary>
        public VFSeparatedJitterErrorCodeE ErrorCode;   // Error code

        public bool ContainsMeasuredValues;     // Does the structure contains measured values?
        public double TotalJitter;              // Total value for jitter according to ITU-T.O.572 [UIpp]
        public double TotalJitterBitErrorRate;  // Total value of jitter expected in <BER> only [UIpp]
        public double RandomJitterRootMeanSquare;// Total random jitter (RJ) [UIrms]
        public double DeterministicJitterDualDiracDelta; // Total deterministic jitter (DJ) [UIpp]
        public double PeriodicJitterRootMeanSquare;   // Total periodic jitter (PJ) [UIrms]
        public double PeriodicJitterDualDiracDelta; // Total periodic jitter (PJ) [UIpp]
        public double BoundedUncorrelatedJitterDualDiracDelta;// Total bounded uncorrelated jitter (BUJ) [UIpp]
        public double DataDependentJitterPeakToPeak;  // Total data-dependent jitter (DDJ) [UIpp]
        public double DutyCycleDistortion;            // Total duty cycle distortion (DCD) [UIpp]
        public double InterSymbolInterferencePeakToPeak;    // Total intersymbol interference (ISI) [UIpp]

        /// <summary>
        /// Stays 0 until a measurement fills it in, and is not set from initValue.
        /// </summary>
        public int Transitions;                       // The number of transitions used for calculations.

        /// <summary>
        /// Oscilloscope's random jitter contribution.
        /// </summary>
        public double ScopeRJrms;

        /// <summary>
        /// Initialize all values with specified value.
        /// </summary>
        /// <param name="initValue">Initialize value for entries in structure.</param>
        public VFSeparatedJitterData(double initValue)
        {
            // Every jitter value takes initValue, but Transitions, ScopeRJrms and the error state
            // are fixed, so a fresh instance always reads as holding no data whatever initValue is
            // given.
            ContainsMeasuredValues = false; // No measured values as default.
            TotalJitter = initValue;
            TotalJitterBitErrorRate = initValue;
            RandomJitterRootMeanSquare = initValue;
            DeterministicJitterDualDiracDelta = initValue;
            PeriodicJitterRootMeanSquare = initValue;
            PeriodicJitterDualDiracDelta = initValue;
            BoundedUncorrelatedJitterDualDiracDelta = initValue;
            DataDependentJitterPeakToPeak = initValue;
            DutyCycleDistortion = initValue;
            InterSymbolInterferencePeakToPeak = initValue;
            Transitions = 0;                            // Default to 0 transitions measured.
            // No_Data together with ContainsMeasuredValues false marks an unfilled result; code
            // that fills in measured values is expected to change both.
            ErrorCode = VFSeparatedJitterErrorCodeE.No_Data;      // Error code is No_Data as default.
            // The scope's own random jitter starts at 0.0 rather than initValue, so a plain
            // constructed instance subtracts nothing from RJ if that contribution is later
            // removed.
            ScopeRJrms = 0.0;
        }
    }

    /// <summary>
    /// Start, stop, measurement window, threshold settings, and switching methods for the Oscilloscope.
    /// </summary>
    public class VFScopeMeasurementSetup : VFPropertyOwner
    {
        /// <summary>
        /// The array reference is stored as given, so changes the caller later makes to the array
        /// appear here too, and a null list stays null.
        /// </summary>
        private DsoMeasParTypeE[] m_ParameterList;           // List of parameters to return, e.g. DSOMeasurementSetup delta time.                

        // ----- Transitions.

        private VFTransition m_StartEdgeDirection =
            new VFTransition("Start Edge Direction", TransitionType.Rising);    // Start edge direction.
        private VFTransition m_StopEdgeDirection =
            new VFTransition("Stop Edge Direction", TransitionType.Rising);     // Stop edge direction.

        private VFInteger m_StartEdgeNumber = new VFInteger("Start Edge Number", 1);        // Number of starting transition.
        private VFInteger m_StopEdgeNumber = new VFInteger("Stop Edge Number", 1);          // Number of stopping transition.

        // ----- Horizontal parameters.

        private VFInteger m_HorizontalStartingPoint =
            new VFInteger("Horizontal Starting Point", 40);                             // Horizontal starting point of the window.
        private VFInteger m_HorizontalStoppingPoint =
            new VFInteger("Horizontal Stopping Point", 60);                             // Horizontal stopping point of the window.

        /// <summary>
        /// Defaults to 1, so the measurement starts on the first hit.
        /// </summary>
        private VFInteger m_NumberOfHitsBeforeStart =
            new VFInteger("Number of Hits before Start", 1);                          // Number of hits necessary before starting measurement.

        // ----- Vertical parameters.

        private VFValue m_ThresholdUpperVoltage =
            new VFValue("Threshold Upper Voltage", 0.0, UnitType.Voltage);                 // Upper voltage threshold.
        private VFValue m_ThresholdMiddleVoltage =
            new VFValue("Threshold Middle Voltage", 0.0, UnitType.Voltage);                 // Middle voltage threshold.
        private VFValue m_ThresholdLowerVoltage =
            new VFValue("Threshold Lower Voltage", 0.0, UnitType.Voltage);                 // Lower voltage threshold.

        private VFEnum<ScopeSourceE> m_Source =
            new VFEnum<ScopeSourceE>("Source", ScopeSourceE.CHANnel1);             // Measurement source.

        // ----- Relative vertical parameters.

        private VFInteger m_ThresholdUpperPercentage = 
            new VFInteger("Threshold Upper Percentage", 60);             // Upper voltage threshold percentage.
        private VFInteger m_ThresholdMiddlePercentage =
            new VFInteger("Threshold Middle Percentage", 50);             // Middle voltage threshold percentage.
        private VFInteger m_ThresholdLowerPercentage =
            new VFInteger("Threshold Lower Percentage", 40);             // Lower voltage threshold percentage.

        private VFBoolean m_ThresholdRelative =
            new VFBoolean("Threshold Relative", true);                                  // Set thresholds to base and top of source pulse.

        private VFEnum<ThresholdMethodE> m_ThresholdMethod =
            new VFEnum<ThresholdMethodE>("Threshold Method", ThresholdMethodE.Standard); // Standard or Hysteresis threshold method.
        /// <summary>
        /// Default range is 0.1 V around a level of 0.0 V, which gives a band from -0.05 V to +0.05
        /// V if the range is read as the full width centred on the level.
        /// </summary>
        private VFValue m_ThresholdHysteresisRange =
            new VFValue("Threshold Hysteresis Range", 0.1, UnitType.Voltage);              // Hysteresis value in Volt (threshold method hysteresis).
        private VFValue m_ThresholdHysteresisLevel =
            new VFValue("Threshold Hysteresis level", 0.0, UnitType.Voltage);              // Hysteresis center value in Volt (threshold method hysteresis).


        #region Constructor

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        /// <param name="name">Name of this ValiFrame object.</param>
        /// <param name="parameterList">List of parameters returned when instructed to measure all parameters.</param>
        public VFScopeMeasurementSetup(string name, DsoMeasParTypeE[] parameterList)
            : base(name)
        {
            // Kept apart from the Properties list, so this list is not listed or saved with the
            // other settings.
            m_ParameterList = parameterList;            // Save the list of parameters to measure.

            // The order of these Add calls decides the order in which the properties are listed,
            // so reordering them changes what users see.
            Properties.Add(m_StartEdgeDirection);
            Properties.Add(m_StopEdgeDirection);
            Properties.Add(m_StartEdgeNumber);
            Properties.Add(m_StopEdgeNumber);

            Properties.Add(m_HorizontalStartingPoint);
            Properties.Add(m_HorizontalStoppingPoint);
            Properties.Add(m_NumberOfHitsBeforeStart);

            Properties.Add(m_ThresholdUpperVoltage);
            Properties.Add(m_ThresholdMiddleVoltage);
            Properties.Add(m_ThresholdLowerVoltage);

            Properties.Add(m_ThresholdUpperPercentage);
            Properties.Add(m_ThresholdMiddlePercentage);
            Properties.Add(m_ThresholdLowerPercentage);
            Properties.Add(m_ThresholdRelative);

            // Source is added after the percentage group, not next to the voltage thresholds, so
            // it appears at that place in the property order.
            Properties.Add(m_Source);

            Properties.Add(m_ThresholdMethod);
            Properties.Add(m_ThresholdHysteresisRange);
            Properties.Add(m_ThresholdHysteresisLevel);
        }

        #endregion

        /// <summary>
        /// Returns the stored array itself, not a copy, so callers can change its elements.
        /// </summary>
        public DsoMeasParTypeE[] ParameterList { get { return m_ParameterList; } }             // List of parameters for measuring.

        /// <summary>
        /// Set transitions for oscilloscope measurement.
        /// </summary>
        /// <param name="startEdgeDirection">Type of transition on which to start measurement, e.g. TransitionType.Rising.</param>
        /// <param name="stopEdgeDirection">Type of transition on which to stop measurement, e.g. TransitionType.Rising.</param>
        /// <param name="startNumber">Number of start transition.</param>
        /// <param name="stopNumber">Number of stop transition.</param>
        public void SetTransitions(TransitionType startEdgeDirection, TransitionType stopEdgeDirection,
            int startNumber, int stopNumber)
        {
            // The values are stored one after another with no checks; edge numbers are not checked
            // against zero or negative values, and start is not checked against stop.
            StartEdgeDirection = startEdgeDirection;
            StopEdgeDirection = stopEdgeDirection;
            StartEdgeNumber = startNumber;
            StopEdgeNumber = stopNumber;
        }

        /// <summary>
        /// Gets or sets which direction the measurement should start on.
        /// </summary>
        public TransitionType StartEdgeDirection
        { get { return m_StartEdgeDirection.Value; } set { m_StartEdgeDirection.Value = value; } }
        /// <summary>
        /// Gets or sets which direction the measurement should stop on.
        /// </summary>
        public TransitionType StopEdgeDirection
        { get { return m_StopEdgeDirection.Value; } set { m_StopEdgeDirection.Value = value; } }
        /// <summary>
        /// Gets or sets the number to count before taking a sample in a measurement start.
        /// </summary>
        public int StartEdgeNumber
        { get { return m_StartEdgeNumber.Value; } set { m_StartEdgeNumber.Value = value; } }
        /// <summary>
        /// Gets or sets the number to count before taking a sample in a measurement stop.
        /// </summary>
        public int StopEdgeNumber
        { get { return m_StopEdgeNumber.Value; } set { m_StopEdgeNumber.Value = value; } }

        /// <summary>
        /// Get SCPI string of transition.
        /// </summary>
        /// <param name="transititon">VFTransition type to convert to SCPI string.</param>
        /// <returns>SCPI string converted transition.</returns>
        public string GetSCPIforTransitions(TransitionType transititon)
        {
            // Maps the edge type to the short SCPI slope keyword that the scope command expects.
            switch (transititon)
            {
                case TransitionType.Rising:
                    return "RIS";
                case TransitionType.Falling:
                    return "FALL";
                case TransitionType.CrossOver:
                    return "EITH";
                // Any transition type not listed here is sent as rising, so a new TransitionType
                // member is measured on rising edges until a case is added for it.
                default:
                    return "RIS";
            }
        }

        /// <summary>
        /// Set horizontal window for oscilloscope measurement.
        /// </summary>
        /// <param name="horizontalStartingPoint">Horizontal starting point in % of window (0-100%), e.g. 40.</param>
        /// <param name="horizontalStoppingPoint">Horizontal stopping point in % of window (0-100%), e.g. 60.</param>
        public void SetHorizontalWindow(int horizontalStartingPoint, int horizontalStoppingPoint)
        {
            // Start is not checked to be below stop, and neither value is limited to 0 to 100.
            HorizontalStartingPoint = horizontalStartingPoint;
            HorizontalStoppingPoint = horizontalStoppingPoint;
        }

        /// <summary>
        /// Horizontal starting point in % of window (0-100%), e.g. 40.
        /// </summary>
        public int HorizontalStartingPoint 
        { get { return m_HorizontalStartingPoint.Value; } set { m_HorizontalStartingPoint.Value = value; } }
        /// <summary>
        /// Horizontal stopping point in % of window (0-100%), e.g. 60.
        /// </summary>
        public int HorizontalStoppingPoint 
        { get { return m_HorizontalStoppingPoint.Value; } set { m_HorizontalStoppingPoint.Value = value; } }

        /// <summary>
        /// Number of hits before measurement starts.
        /// </summary>
        public int NumberOfHitsBeforeStart 
        { get { return m_NumberOfHitsBeforeStart.Value; } set { m_NumberOfHitsBeforeStart.Value = value; } }

        /// <summary>
        /// Set voltage thresholds for oscilloscope measurement.
        /// </summary>
        /// <param name="source">Source signal for this measurement, e.g. ScopeSourceE.CHANnel1.</param>
        /// <param name="upperVoltage">Upper voltage threshold on which to measure.</param>
        /// <param name="middleVoltage">Middle voltage threshold on which to measure.</param>
        /// <param name="lowerVoltage">Lower voltage threshold on which to measure.</param>
        public void SetVoltageThreshold(ScopeSourceE source, double upperVoltage, double middleVoltage, double lowerVoltage)
        {
            // Choosing absolute voltages turns the relative mode off; the percentage values stay
            // stored but are no longer used while this flag is false.
            ThresholdRelative = false;
            ThresholdUpperVoltage = upperVoltage;
            ThresholdMiddleVoltage = middleVoltage;
            ThresholdLowerVoltage = lowerVoltage;
            Source = source;
            // This overload always resets the method to Standard, so a hysteresis method chosen
            // before is lost unless the overload that takes a method is used.
            ThresholdMethod = ThresholdMethodE.Standard;
        }

        /// <summary>
        /// Set voltage thresholds for oscilloscope measurement.
        /// </summary>
        /// <param name="source">Source signal for this measurement, e.g. ScopeSourceE.CHANnel1.</param>
        /// <param name="upperVoltage">Upper voltage threshold on which to measure.</param>
        /// <param name="middleVoltage">Middle voltage threshold on which to measure.</param>
        /// <param name="lowerVoltage">Lower voltage threshold on which to measure.</param>
        /// <param name="method">Threshold method to use for voltage threshold, e.g. ThresholdMethodE.Standard.</param>
        public void SetVoltageThreshold(ScopeSourceE source, double upperVoltage, double middleVoltage, double 
            lowerVoltage, ThresholdMethodE method)
        {
            // Same as the other overload, except that the threshold method is taken from the
            // caller.
            ThresholdRelative = false;
            ThresholdUpperVoltage = upperVoltage;
            ThresholdMiddleVoltage = middleVoltage;
            ThresholdLowerVoltage = lowerVoltage;
            Source = source;
            ThresholdMethod = method;
        }

        /// <summary>
        /// Absolute thresholds in volts; they are used only while ThresholdRelative is false. All
        /// three default to 0 V.
        /// </summary>
        public double ThresholdUpperVoltage
        { get { return m_ThresholdUpperVoltage.Value; } set { m_ThresholdUpperVoltage.Value = value; } }
        public double ThresholdMiddleVoltage
        { get { return m_ThresholdMiddleVoltage.Value; } set { m_ThresholdMiddleVoltage.Value = value; } }
        public double ThresholdLowerVoltage
        { get { return m_ThresholdLowerVoltage.Value; } set { m_ThresholdLowerVoltage.Value = value; } }

        /// <summary>
        /// Selects whether the percentage thresholds (true) or the voltage thresholds (false)
        /// apply. The default is true, so the 60/50/40 percentages are used unless voltages are
        /// set.
        /// </summary>
        public bool ThresholdRelative 
        { get { return m_ThresholdRelative.Value; } set { m_ThresholdRelative.Value = value; } }

        public ScopeSourceE Source
        { get { return m_Source.Value; } set { m_Source.Value = value; } }

        /// <summary>
        /// Set relative thresholds for oscilloscope measurement.
        /// </summary>
        /// <param name="source">Source signal for this measurement, e.g. ScopeSourceE.CHANnel1.</param>
        /// <param name="upperPercentage">Upper relative threshold in % on which to measure.</param>
        /// <param name="middlePercentage">Middle relative threshold in % on which to measure.</param>
        /// <param name="lowerPercentage">Lower relative threshold in % on which to measure.</param>
        public void SetRelativeThreshold(ScopeSourceE source, int upperPercentage, int middlePercentage, int lowerPercentage)
        {
            // Choosing percentages turns the relative mode on; the stored voltage thresholds are
            // kept but not used.
            ThresholdRelative = true;
            ThresholdUpperPercentage = upperPercentage;
            ThresholdMiddlePercentage = middlePercentage;
            ThresholdLowerPercentage = lowerPercentage;
            Source = source;
            // As with voltages, this overload resets the method to Standard.
            ThresholdMethod = ThresholdMethodE.Standard;
        }

        /// <summary>
        /// Set relative thresholds for oscilloscope measurement.
        /// </summary>
        /// <param name="source">Source signal for this measurement, e.g. ScopeSourceE.CHANnel1.</param>
        /// <param name="upperPercentage">Upper relative threshold in % on which to measure.</param>
        /// <param name="middlePercentage">Middle relative threshold in % on which to measure.</param>
        /// <param name="lowerPercentage">Lower relative threshold in % on which to measure.</param>
        /// <param name="method">Threshold method to use for relative threshold, e.g. ThresholdMethodE.Standard.</param>
        public void SetRelativeThreshold(ScopeSourceE source, int upperPercentage, int middlePercentage, 
            int lowerPercentage, ThresholdMethodE method)
        {
            ThresholdRelative = true;
            ThresholdUpperPercentage = upperPercentage;
            ThresholdMiddlePercentage = middlePercentage;
            ThresholdLowerPercentage = lowerPercentage;
            Source = source;
            ThresholdMethod = method;
        }

        /// <summary>
        /// Standard or Hysteresis. Only the SetVoltageThreshold and SetRelativeThreshold overloads
        /// that take a method can set Hysteresis through a Set method.
        /// </summary>
        public ThresholdMethodE ThresholdMethod
        { get { return m_ThresholdMethod.Value; } set { m_ThresholdMethod.Value = value; } }

        /// <summary>
        /// Percent of the range between base and top of the pulse; the defaults are upper 60,
        /// middle 50 and lower 40. No check is made that upper is above middle and middle above
        /// lower.
        /// </summary>
        public int ThresholdUpperPercentage
        { get { return m_ThresholdUpperPercentage.Value; } set { m_ThresholdUpperPercentage.Value = value; } }
        public int ThresholdMiddlePercentage
        { get { return m_ThresholdMiddlePercentage.Value; } set { m_ThresholdMiddlePercentage.Value = value; } }
        public int ThresholdLowerPercentage
        { get { return m_ThresholdLowerPercentage.Value; } set { m_ThresholdLowerPercentage.Value = value; } }

        /// <summary>
        /// Set hysteresis range for oscilloscope measurement.
        /// </summary>
        /// <param name="source">Source signal for this measurement, e.g. ScopeSourceE.CHANnel1.</param>
        /// <param name="range">Hysteresis range.</param>
        /// <param name="level">Hysteresis level.</param>
        public void SetHysteresisThreshold(ScopeSourceE source, double range, double level)
        {
            // Leaves ThresholdMethod and ThresholdRelative unchanged, so the range and level have
            // no effect unless the Hysteresis method was chosen through a threshold setter.
            ThresholdHysteresisRange = range;
            ThresholdHysteresisLevel = level;
            Source = source;
        }

        /// <summary>
        /// Set hysteresis range in volt for threshold measurements.
        /// </summary>
        public double ThresholdHysteresisRange
        { get { return m_ThresholdHysteresisRange.Value; } set { m_ThresholdHysteresisRange.Value = value; } }
        /// <summary>
        /// Set hysteresis level in volt for threshold measurements.
        /// </summary>
        public double ThresholdHysteresisLevel
        { get { return m_ThresholdHysteresisLevel.Value; } set { m_ThresholdHysteresisLevel.Value = value; } }
    }

    public enum AlignType
    {
        Full,
        Time,
        Voltage
    }

    public enum ArbChAmplifierModeE
    {
        HIVoltage,
        HIBandwidth
    }

    public enum ArmOperationE
    {
        SYNChronous,
        ASYNchronous
    }

    public enum ArmSlopeE
    {
        POSitive,
        NEGative,
        EITHer
    }

    public enum ArmSourceE
    {
        IMMediate,
        MANual,
        EXTernal,
        BusLocal
    }

    public enum AuxOutputModeE
    {
        AC,
        TRIGOUT,
        DC
    }

    public enum AvergaeMeasE
    {
        CYCLe,
        DISPlay
    }

    public enum BertClockSourceE
    {
        Internal,
        VxiInternal,
        External1MHz,
        External2MHz,
        External5MHz,
        External10MHz,
        External,
        ExternalDirect
    }

    /// <summary>
    /// Describes one BERT connector: which module it is on and which clock group it belongs to.
    /// </summary>
    public struct BertConnectorInfo
    {
        public string ModelNo;
        public BertConnectorTypeE Type;
        public BertSpeedClassE SpeedClass;
        public string ConnectorString;
        public int ClockGroupNo;
        public int ModuleNo;
        public int ConnectorOfModule;
    }

    public enum BertConnectorTypeE
    {
        Generator,
        Analyzer
    }

    public enum BertSpeedClassE
    {
        M660,
        G2_7,
        G3,
        G7,
        G13,
        G40,
        Unknown,
        HighSpeed,
        HighSpeed3,
        ED,
        ET,
        P16GHz,
        P17GHz,
        P70GHz,
        P83GHz
    }

    public enum BertStartModeE
    {
        Immediately,
        Started,
        MACR,
        STAR_Amp
    }

    public enum BertSystemStateE
    {
        PROGram,
        RUNNing,
        HALTed,
        FINished,
        SABorted,
        SYNChronizing
    }

    public enum ByteOrderE
    {
        MSBFirst,
        LSBFirst
    }

    /// <summary>
    /// Enumerator for what kind of BERT configuration is used.
    /// </summary>
    public enum CPhyConfigE
    {
        /// <summary>
        /// AWG Configuration
        /// </summary>
        M8190A,
        /// <summary>
        /// AWG Configuration
        /// </summary>
        M8195A
    };

    public enum CPhyDeskewModeE { NORM, COMP };

    public enum CPhyESpikeModeE { HLEV, LLEV, BLEV, OFF };

    public enum CPhyIsiPortModeE { TWOPort, SIXPort };

    public enum CPhyLineE { All, A, B, C };

    public enum CPhyPatternLoopE { P9, P11, P18, PATT };

    public enum CPhyStartModeE { IMM, TRIG };

    public enum CPhyStartTriggerE { LPL, LPH };

    public enum CPhyTermVoltageE { R50, OPEN };

    public enum CalTableBasicType
    {
        /// <summary>
        /// Each value is the number of table dimensions; NotDefined is set to 4 apart from these.
        /// </summary>
        CalTable0dim = 0,
        CalTable1dim = 1,
        CalTable2dim = 2,
        String = 3,
        NotDefined = 4
    }

    public enum CalTableType
    {
        DAC_CAL1,
        DAC_CAL2,
        FLOAT_CAL1,
        INT_VALUES,
        FLOAT_VALUES,
        HEADER,
        FLOAT_CAL2,
        DAC_CAL2_NEW,
        DAC_CAL1_UINT16,
        DAC_CAL1_UINT32,
        DAC_CAL2_UINT16,
        DAC_CAL2_UINT32,
        NotDefined
    }

    public enum CaptureModeE
    {
        Immediate,
        OnError,
        OnTriggerA,
        OnTriggerB,
        OnPattern
    }

    public enum ClockSourceE
    {
        INTernal,
        EXTernal,
        AUTO
    }

    /// <summary>
    /// The numeric values are given explicitly because they are the raw codes of a pattern;
    /// changing them changes which pattern a code means.
    /// </summary>
    public enum DPAuxLinkQualityPatternE :  uint
    {
        Link_Quality_Pattern_not_transmitted = 0x00000000,
        D10_2_Test_Pattern = 0x00000001,
        Symbol_Error_Rate_Pattern = 0x00000002,
        PRBS7 = 0x00000003
    }

    /// <summary>
    /// DisplayPort AUX mode LQ Pattern enumeration (M8020A and later).
    /// </summary>
    public enum DPAuxLinkQualityPattern12E : uint
    {
        Link_Quality_Pattern_not_transmitted = 0x00000000,
        D10_2_Test_Pattern = 0x00000001,
        Symbol_Error_Rate_Pattern = 0x00000002,
        PRBS7 = 0x00000003,
        _80_bit_Custom_Pattern = 0x00000004,
        Hbr2_Compliance_Eye_Pattern = 0x00000005
    }

    /// <summary>
    /// DisplayPort AUX mode AUX rate enumeration (M8020A and later).
    /// </summary>
    public enum DPAuxDataRateE
    {
        /// <summary>
        /// Only RBR is given a value (0); the others count up from it, so HBR is 3 and HBR2 is 6.
        /// Adding or reordering members moves these numbers.
        /// </summary>
        RBR = 0,
        Rate_2,
        Rate_3,
        HBR,
        Rate_5,
        Rate_6,
        HBR2
    }

    /// <summary>
    /// The codes 0 to 3 are fixed explicitly; 0 means no training is running.
    /// </summary>
    public enum DPAuxTrainingPatternE : uint
    {
        Training_not_in_progress = 0x00000000,
        Training_Pattern_1_Frequency_Lock = 0x00000001,
        Training_Pattern_2_Symbol_Lock = 0x00000002,
        Training_Pattern_3 = 0x00000003
    }

    public struct DPAuxSinkCapability
    {
        public string MaxDataRate;
        public int MaxLaneCount;
        public string MaxDownSpread;
        public string DpcdRevision;
        public bool TrainingPatternSequnece3Supported;
    }
    
    public enum DPhyESpikeModeE
    {
        HLEV,
        LLEV,
        OFF
    }

    public enum DPhyModeE
    {
        BOTH,
        LPower,
        HSpeed
    }

    public enum DPhyRunStateE
    {
        Stopped,
        Running,
        Calculating,
        Halted
    }

    public enum DPhyStartModeE
    {
        IMM,
        TRIG
    }

    public enum DPhyStartTriggerE
    {
        LPLO,
        LPHI
    }

    public enum DSOFunctionE
    {
        FUNCtion1,
        FUNCtion2,
        FUNCtion3,
        FUNCtion4
    }

    public enum DacResolutionE
    {
        _8Bit,
        _10Bit,
        _12Bit,
        _14Bit,
        _16Bit
    }


    public enum DelayReferenceE
    {
        LEFT,
        CENTer,
        RIGHt
    }


    /// <summary>Type of channel Digital Channel</summary>
    public enum DigitalChannelType
    {
        /// <summary>
        /// The numbers start at 1, so 0 is not a valid channel type.
        /// </summary>
        Temperature = 1,
        Humidity = 2
    }

    public enum DsoClockMethodE
    {
        FOPLL,
        SOPLL,
        EXPFOPLL,
        EXPSOPLL,
        EXPlicit,
        FIXed
    }

    public enum DsoMathFunctionE
    {
        ADD,
        SUBT,
        ABS,
        MULT,
        DIV,
        USER,
        AVER,
        COMM,
        DIFF,
        DISP,
        HIGH,
        INT,
        INV,
        LOWP,
        MAGN,
        MAX,
        MIN,
        SMO,
        VERS,
        FFTM,
        FFTP,
        SQRT,
        SQU
    }

    /// <summary>
    /// Enumerator for specifying the individual parameter to measure (or return new value) in an oscilloscope measurement.
    /// </summary>
    public enum DsoMeasE
    {
        /// <summary>Middle vertical of histogram</summary>
        V_middle,
        /// <summary>Time between two transitions/edges</summary>
        DeltaTime,
        /// <summary>Rise time</summary>
        RiseTime,
        /// <summary>Fall time</summary>
        FallTime,
        /// <summary>Total jitter on traces (worst case)</summary>
        DataTIE,        // Same as MeasType.DataTIE.
        /// <summary>Peak difference of current traces</summary>
        Vp_p,
        /// <summary>Difference between the vertical values below and above the most likely values</summary>
        V_amptd,
        /// <summary>Measure on time deviation of pulse width between each two adjacent pulses in the specified direction</summary>
        DDPWS
    }

    /// <summary>
    /// Enumerator for specifying a group of parameters to measure in an oscilloscope measurement.
    /// </summary>
    public enum DsoMeasParTypeE
    {
        /// <summary>
        /// Returns the following parameter(s):
        /// - Delta Time.
        /// </summary>
        DELTatime,
        /// <summary>
        /// Returns the following parameter(s):
        /// - Eye Width.
        /// </summary>
        EWINdow,
        /// <summary>
        /// Returns the following parameter(s):
        /// - V_middle,
        /// - V_amptd.
        /// </summary>
        THResholds,
        /// <summary>
        /// Returns the following parameter(s):
        /// - V_amptd,
        /// - V_middle,
        /// - V_high,
        /// - V_low,
        /// - V_top,
        /// - V_base.
        /// </summary>
        TOPBase,
        /// <summary>
        /// Returns the following parameter(s):
        /// - V_high,
        /// - V_low.
        /// </summary>
        HYSTeresis,
        /// <summary>
        /// Returns the following parameter(s):
        /// - Delta Time,
        /// - Eye width,
        /// - V_middle,
        /// - V_amptd,
        /// - V_high,
        /// - V_low,
        /// - V_top,
        /// - V_base.
        /// </summary>
        All
    }

    /// <summary>One-bit pattern element used in trigger pattern settings.</summary>
    public enum DsoPatternE
    {
        /// <summary>Logic High >= Mid level</summary>
        HIGH,
        /// <summary>Logic Low &lt; Mid level</summary>
        LOW,
        /// <summary>Don't care</summary>
        DONT,
        /// <summary>Rising edge</summary>
        RIS,
        /// <summary>Falling edge</summary>
        FALL
    }

    /// <summary>GLITch pattern trigger mode.</summary>
    public enum DsoPatternGTModeE
    {
        PEXits,
        TIMeout
    }

    /// <summary>DSO trigger wave form encoding.</summary>
    public enum DsoTriggerCommWaveFormEncodingE
    {
        RZ,
        NRZ
    }

    public enum DsoTriggerHysteresisE
    {
        NORMal,
        HSENsitivity
    }


    public enum DsoTriggerModeE
    {
        EDGE,
        GLIT,
        ADV,
        SEQ
    }

    public enum DsoTriggerPWViolationDirE
    {
        GTHan,
        LTHan
    }

    public enum DsoTriggerPatternCondition
    {
        ENTered,
        EXITed,
        GT,
        LT,
        RANGe
    }

    public enum DsoTriggerPolarityE
    {
        POSitive,
        NEGative
    }

    public enum DsoTriggerSTVFieldE
    {
        one,
        two
    }

    public enum DsoTriggerSTVModedE
    {
        L525,
        L626
    }

    public enum DsoTriggerSetupViolationModeE
    {
        SETup,
        HOLD,
        SHOLd
    }

    /// <summary>
    /// Enumerator for the DSO SCPI parameter for trigger transition edges.
    /// </summary>
    public enum DsoTriggerSlopeE
    {
        /// <summary>Positive slope (in SEQ mode)</summary>
        POSitive,
        /// <summary>Negative slope (in SEQ mode)</summary>
        NEGative,
        /// <summary>Either slope (in SEQ mode).</summary>
        EITHer
    }

    public enum DsoTriggerSourceE
    {
        /// <summary>
        /// The numbers start at 1, so CHANnel1 is 1 and each channel's value equals its number; AUX
        /// follows as 5.
        /// </summary>
        CHANnel1 = 1,
        CHANnel2,
        CHANnel3,
        CHANnel4,
        AUX
    }

    public enum DsoTriggerStateLTypeE
    {
        AND,
        NAND
    }

    public enum DsoTriggerSweepE
    {
        AUTO,
        TRIG,
        SING
    }

    public enum DsoTriggerTransitionviolationTypeE
    {
        RISetime,
        FALLtime
    }


    public enum DsoTriggerViolationEdgeE
    {
        RISing,
        FALLing
    }

    public enum DsoTriggerViolationModeE
    {
        PWIDth,
        SETup,
        TRANsition
    }

    public enum EdgeDirectionE
    {
        RISing,
        FALLing
    }

    /// <summary>
    /// The numbers start at 6, so each member's value is the exponent; E12 is 12, which can stand
    /// for a BER of 1e-12.
    /// </summary>
    public enum EzJitBerE
    {
        E6 = 6,
        E7,
        E8,
        E9,
        E10,
        E11,
        E12,
        E13,
        E14,
        E15,
        E16,
        E17,
        E18
    }

    public enum EzJitDataLengthModeE
    {
        Auto,
        Arbitrary,
        FixedLength
    }

    public enum EzJitRjDjBandwidthE
    {
        NARRow,
        WIDE
    }

    public enum EzJitRjDjMethodE
    {
        SPECtral,
        TAILfit,
        BOTH
    }

    public enum FilterTypeE
    {
        BANDpass,
        LOWPass,
        HIGHpass
    }

    public enum FixedModeE
    {
        AUTO,
        SEMI,
        MAN
    }

    public enum FunctionE
    {
        PATTern,
        BURSt,
        RBURSt
    }

    public enum FunctionModeE
    {
        PULSe,
        SQUare,
        DATa,
        PRBS
    }

    public enum FunctionShapeE
    {
        PATTern,
        BURSt,
        RBURSt
    }

    public enum HeacCecModeE
    {
        HEC_Mode,
        ARC_Common_Mode,
        ARC_Single_Mode
    }

    /// <summary>
    /// Enumerator for what kind of BERT configuration is used.
    /// Note that the numeric values does not reflect anything in the hardware
    /// and should be changed if the underlying hardware directory structure changes.
    /// </summary>
    public enum GenericSystemConfigE
    {
        /// <summary>
        /// 10G Setup
        /// </summary>
        _JBERT,
        /// <summary>
        /// 7G Setup with 2 Channels / 2 HM Modules
        /// </summary>
        _7G_Setup,
        /// <summary>
        /// 3G Setup with 2 Channels / 3 HM Modules
        /// </summary>
        _3G_Setup,
        /// <summary>
        /// M8020A setup with upions of 1 to 32 channels.
        /// </summary>
        M8020A,
        /// <summary>
        /// 7G and 3G Setup ith 2 channels / 2 HM Modules
        /// </summary>
        _7G_3G_Setup,
        /// <summary>
        /// AWG Configuration
        /// </summary>
        M8190A,
        /// <summary>
        /// AWG Configuration
        /// </summary>
        M8195A,
        /// <summary>
        /// Bit3K 7G setup
        /// </summary>
        Bit3000
    };
    
    public enum HistogramAxisE
    {
        VERTical,
        HORizontal
    }

    public enum HistogramModeE
    {
        OFF,
        MEASurement,
        WAVeforms
    }

    public enum HistogramSourceE
    {
        CHANnel,
        FUNCtion,
        WMEMory
    }

    /// <summary>
    /// _M8190A is set to -2 so that it stays apart from the counting values 0, 1 and 2 used for the
    /// hardware setups.
    /// </summary>
    public enum HdmiParBERTConfigE
    {
        /// <summary>
        /// 7G Setup
        /// </summary>
        _7G_Setup = 0,
        /// <summary>
        /// 3G Setup
        /// </summary>
        _3G_Setup,
        /// <summary>
        /// 7G and 3G Setup
        /// </summary>
        _7G_3G_Setup,
        /// <summary>
        /// AWG Configuration
        /// </summary>
        _M8190A = -2,
    };

    /// <summary>
    /// De-emphasis signal converter control.
    /// </summary>
    public interface IAgN4916B
    {
        /// <summary>
        /// Connects over the given address; queryIdentity and performReset choose whether an
        /// identity query and a reset are sent while connecting.
        /// </summary>
        void ConnectDeEmphasisSignalConverter(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);
        void DisconnectDeEmphasisSignalConverter();
        void SetDeEmphasisValueDB(double value);
        void SetDeEmphasisValuePercent(double value);
        void SetDeEmphasis2ValueDB(double value);
        void SetDeEmphasis2ValuePercent(double value);
        void SetPreShootValueDB(double value);
        void SetPreShootValuePercent(double value);
        /// <summary>
        /// Amplitude and offset are set in one call, so the two values are applied together.
        /// </summary>
        void SetDataOutputAmplitudeAndOffset(double amplitude, double offset);
        void SetDeEmphasisClockEdge(JBertPolarityE edge);
        void SetDeEmphasisInputFrequency(double frequency);
        /// <summary>
        /// Sets the coupling of the data output.
        /// </summary>
        void SetDataOutputCouling(JBertCouplingE coupling);
        void SetDataOutputTerminationVoltage(double voltage);
    }

    /// <summary>
    /// Kind of instrument a driver reports through IVFInstrument.Type.
    /// </summary>
    public enum InstrumentType
    {
        ArbitraryWaveGenerator,
        ClimateChamber,
        Counter,
        DigitalMultiMeter,
        DvdFramework,
        IOPlatform,
        SpectrumAnalyzer,
        Sweeper,
        SweeperGenerator
    }

    public enum JBert10bAlignmentModeE
    {
        Off,
        On
    }

    public enum JBert10bAlignmentSymbolE
    {
        K28_5,
        K28_1
    }

    public enum JBertAlignmentBerThresholdE
    {
        Threshold1E01,
        Threshold1E02,
        Threshold1E03,
        Threshold1E04,
        Threshold1E05,
        Threshold1E06,
        Threshold1E07,
        Threshold1E08,
        Threshold1E09
    }

    public enum JBertAutoAlignStateE
    {
        OK,
        Running,
        Failed,
        Aborted,
        PassedWithLimits
    }

    public enum JBertAuxDataModeE
    {
        Complement,
        DataRate2,
        Interference,
        PassThrough
    }

    public enum JBertBUjLowPassE
    {
        BUJ_LP_50,
        BUJ_LP_100,
        BUJ_LP_200
    }

    public enum JBertBUjPRBSDataRateE
    {
        Rate625,
        Rate2500
    }

    public enum JBertBUjPRBSTypeE
    {
        PRBS7,
        PRBS8,
        PRBS9,
        PRBS10,
        PRBS11,
        PRBS15,
        PRBS23,
        PRBS31
    }

    public enum JBertClockEdgeE
    {
        Rising,
        Falling
    }

    public enum JBertCouplingE
    {
        AC,
        DC
    }

    public enum JBertDeModeE
    {
        DB,
        Percentage
    }

    public enum JBertDeemphasisOutputE
    {
        Output1
    }

    public enum JBertDelayLineE
    {
        LongDelay
    }

    public enum JBertErrorAdditionChannelE
    {
        Ch1,
        Ch2
    }

    public enum JBertErrorAdditionSourceE
    {
        Internal,
        External
    }

    public enum JBertErrorLocationModeE
    {
        Off,
        On
    }

    public enum JBertErrorRatioModeE
    {
        Bit,
        Symbol
    }

    public enum JBertExtClkMultMode
    {
        Pll,
        PllRef,
        FbkAxx2500,
        FbkAxx5000,
        FbkAxx8000
    }

    public enum JBertGenClockSourceE
    {
        Internal,
        Carrier,
        Direct,
        Div2,
        ExternalClkMultiplier,
        ExternalPllRef10MHz
    }

    public enum JBertGeneratorOutputE
    {
        Output1,
        Output2,
        Clock,
        Trigger
    }

    public enum JBertInputModeE
    {
        Differential,
        SingleNormal,
        SingleComplement
    }

    public enum JBertIsiTraceE
    {
        Trace1,
        Trace2
    }

    public enum JBertJitterDistributionModeE
    {
        OnClkOut,
        OnDataOut,
        OnDataAndClkOut
    }

    public enum JBertOptionE
    {
        BitErrorRatioTest,
        Generator1Gbps,
        Generator8Gbps,
        Generator16Gbps,
        Generator32Gbps,
        InterferenceModulation,
        JitterGeneration,
        JitterGeneration5G,
        SecondGeneratorChannel
    }

    public enum JBertPolarityE
    {
        Normal,
        Inverted
    }

    public enum JBertRjLowPassE
    {
        RJ_LP_100,
        RJ_LP_500
    }

    public enum JBertSequenceEventE
    {
        Start
    }

    public enum JBertSerBerConversionFactorMode
    {
        Auto,
        Manual
    }

    public enum JBertSinInterferenceModeE
    {
        CMI,
        DMI,
        DMCMI,
        DMFMI
    }

    public enum JBertSscProfileE
    {
        Triangle,
        ArbitraryShape
    }

    public enum JBertSscTypeE
    {
        Up,
        Down,
        Center
    }

    public enum JBertStatusE
    {
        IN1clockLoss,
        IN1dataLoss,
        IN1syncLoss,
        labRunning
    }

    public enum JBertSymbolFramePresetE
    {
        None,
        Option_10GBaseKR,
        Option_SAS,
        Option_SAS1X,
        Option_SATA,
        Option_USB3AndPCIeGen2Gen3_Pattern_Only,
        Option_USB3AndPCIeGen2Gen3_Symbol_Framing,
        Option_USB3_0_Symbol_Framing,
        Option_XAUI
    }

    public enum JitterSweepDistE
    {
        Automatic,
        Equidistant
    }

    public enum JitterSweepLevelE
    {
        Constant
    }

    public enum JitterSweepStandardE
    {
        Constant
    }

    public enum LevelType
    {
        Top,
        High,
        Middle,
        Low,
        Base
    }

    /// <summary>
    /// Sent by name as the SCPI marker mode.
    /// </summary>
    public enum MarkerModeE
    {
        OFF,
        MANUAL,
        MEASUREMENT,
        WAVEFORM,
        XONLY
    }

    /// <summary>
    /// Sent by name as the SCPI marker source.
    /// </summary>
    public enum MarkerSourceE
    {
        CHANNEL1,
        CHANNEL2,
        CHANNEL3,
        CHANNEL4,
        FUNCTION1,
        FUNCTION2,
        FUNCTION3,
        FUNCTION4,
        WMEMORY1,
        WMEMORY2,
        WMEMORY3,
        WMEMORY4
    }

    public enum MaskFoldingTypeE
    {
        BYTE,
        TRIPLET,
        UNIT_INTERVAL
    }

    public enum MaskImpedanceE
    {
        NONE,
        IMP50,
        IMP75,
        IMP100,
        IMP110
    }

    public enum MaskRunModeE
    {
        FOREVER,
        TIME,
        WAVEFORMS
    }

    public enum MaskSourceE
    {
        CHANNEL,
        FUNCTION
    }

    public enum MaskUnitE
    {
        CURRENT,
        DIVISIONS
    }

    /// <summary>
    /// Pattern mode of a MIPI signal source. Names are passed on as text (COMpliance, PROtocol, ...),
    /// so each mode has one spelling.
    /// </summary>
    public enum MipiModeE
    {
        Alt8B8B,
        BBF_Burst,
        BBF_Burst_Scaled,
        BitstreamHs,
        Burst,
        BurstClock,
        BurstHS,
        COMpliance,
        CUSTOM,
        Calibration,
        Clk,
        Clock,
        ClockCont,
        ContHs,
        Continuous,
        ContinuousBurst,
        ContinuousClock,
        CsiBurst,
        DPhy,
        DataClk,
        DataLane,
        Default,
        Forced_Init,
        Frame,
        FrameContinuousClock,
        Frames,
        FreeRun,
        HSLock,
        HSTA,
        HighSpeed,
        HighSpeedOnly,
        Hs,
        HsBurst,
        HsLp,
        HsTrain,
        LP,
        LST,
        LSTA,
        LSTAP,
        LpmDpsi,
        MIPI,
        NRZ,
        NoBurst,
        Off,
        PACKETLINKCPHY,
        PROtocol,
        PROtocol_continuous,
        Pattern,
        PureBurst,
        SINGLELANE,
        SKEW,
        SPG,
        SPG_BP,
        SSC_DSC,
        SYNC_HS,
        SchemeFile,
        SequenceFile,
        SoftPrbs15,
        SoftPrbs7,
        SymbolClocks,
        SymbolFrames,
        dphBurst,
        dphBurstContinuous,
        dphBurstSyncStartStreaming,
        dphFrame,
        dphFrameContinuous,
        dphPureClock
    }

    /// <summary>
    /// Hardware set-up of a MIPI signal source. M8190A and M8195A are the two AWG configurations:
    /// their names minus the last character give the AWG model ("M8190", "M8195").
    /// </summary>
    public enum MipiParBERTConfigE
    {
        M8190A,
        M8195A,
        AbacusParBERT,
        Awg,
        BiDirectional,
        ClockDataAwgDelay,
        ConstClockConstDataAwgDelayLP,
        D035yt,
        DoubleHs,
        Dual,
        EsgClockAwgData,
        EyeMask,
        J721E,
        Lane_1,
        Lane_4,
        Lane_6,
        Lane_8,
        LowDataRate,
        MIPICB320,
        MipiParBERTConfig1Dim,
        MipiParBERTConfig2Dim,
        MipiParBERTConfig4Dim,
        MipiTx,
        NoParBERT,
        ParBERT4Lanes,
        ReceiverLongTransp,
        Single,
        Split,
        _2G5,
        _3G
    }

    public enum MipiSignalType
    {
        COMMON,
        DIFFERENTIAL,
        HS_SIGNAL,
        INVERTED,
        Off,
        SinusComplementary,
        SinusOrdinary,
        VoltageAmplitudeDifferential,
        dphSTDifferential
    }

    public enum PatternFormatE
    {
        BINary,
        HEXadecimal,
        Dual
    }

    public enum PjShapeE
    {
        Sinusoidal
    }

    /// <summary>
    /// Oscilloscope sources. The names are sent as SCPI mnemonics (":" + source + ":DISPlay"), so
    /// they must stay the instrument's words. CHANnel1..4 are 1..4 and FUNCtion1..4 follow on, as
    /// channel and function numbers are computed from the values.
    /// </summary>
    public enum ScopeSourceE
    {
        NONE = 0,
        CHANnel1 = 1,
        CHANnel2 = 2,
        CHANnel3 = 3,
        CHANnel4 = 4,
        FUNCtion1,
        FUNCtion2,
        FUNCtion3,
        FUNCtion4,
        CHANnel1A,
        CHANnel2A,
        CHANnel3A,
        CHANnel4A,
        DPORt3,
        DPORt4,
        Math,
        CTLE,
        CtleVirtualChan,
        EQ,
        ALL,
        AUX,
        Unknown
    }

    public enum SequenceStartBlockE
    {
        Init,
        Lp00,
        Lp11,
        LpMode,
        Hs10,
        InitialSkewCal,
        Pause_25us,
        SerialStart,
        Trigger,
        Wakeup,
        OwenStartTrigger
    }

    public enum SequencerStateIndicatorColorType
    {
        Green,
        Orange,
        Red,
        AllColors
    }

    /// <summary>
    /// Sent by name as the SCPI coupling of the FM input.
    /// </summary>
    public enum SgAnFMCouplingE
    {
        AC,
        DC
    }

    /// <summary>
    /// Sent by name as the SCPI FM source.
    /// </summary>
    public enum SgAnFMSource
    {
        EXTernal,
        INTernal
    }

    public enum SgTriggerModeE
    {
        FreeRun,
        SingleGatedTTL,
        Closed
    }

    /// <summary>
    /// Sent by name to the ParBERT driver as its signal format.
    /// </summary>
    public enum SignalFormatE
    {
        NRZ,
        RZ,
        R1
    }

    public enum SignalFunctionE
    {
        Sine,
        Square,
        Pulse,
        Ramp,
        Noise,
        DC,
        User,
        Modulated
    }

    public enum TerminationModeE
    {
        Open,
        Middle,
        Ground
    }

    public enum ThresholdMethodE
    {
        Standard,
        Absolute,
        HistogramOnly,
        Min,
        Statistics
    }

    public enum TimeViewE
    {
        MAIN,
        WINDOW
    }

    public enum TransitionType
    {
        Rising,
        Falling,
        CrossOver
    }

    /// <summary>
    /// Gated starts output on a gate; it is not Triggered, which some generators refuse.
    /// </summary>
    public enum TriggerModeE
    {
        Continuous,
        Triggered,
        Gated
    }

    /// <summary>
    /// Sent by name as the SCPI arm trigger source.
    /// </summary>
    public enum TriggerSourceE
    {
        TRIGger,
        INTernal,
        TRIGger3
    }
}
