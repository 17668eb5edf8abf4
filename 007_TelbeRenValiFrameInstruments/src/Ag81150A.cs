using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.VisaInstrument;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Factory the suite uses to obtain the VFAg81150A driver, either connected or offline.
    /// </summary>
    class VFInstanceCreator : VFComponent
    {
        public VFInstanceCreator()
        {
        }

        /// <summary>
        /// Always reports success; a failure inside construction or OnCreate surfaces as an
        /// exception rather than a false return.
        /// </summary>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            // Online creation calls OnCreate before registering the version; the offline path
            // skips OnCreate, so an offline instance is registered without that initialisation.
            instance = new VFAg81150A();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }

        /// <summary>
        /// Builds an instance without calling OnCreate, for use when no instrument session is
        /// wanted.
        /// </summary>
        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            instance = new VFAg81150A();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
    }

    /// <summary>
    /// Commands for the pattern option of the VFAg81150A generator, covering pattern data, bit
    /// shapes, triggering, levels, burst, modulation and amplifier settings.
    /// </summary>
    public interface IVFAg81150APatternOption
    {
        void SetPatternModeState(bool state);
        bool GetPatternModeState();
        void SetUpdateMode(VFAg81150AUpdateModeE mode);
        VFAg81150AUpdateModeE GetUpdateMode();
        void SetBitShapeMode(VFAg81150ABitShapeE mode);
        VFAg81150ABitShapeE GetBitShapeMode();
        /// <summary>
        /// The polynomial is passed as a plain int, so the caller must supply a value the
        /// instrument accepts.
        /// </summary>
        void SetPrbsPattern(int polynomial);
        void SetClockPattern(int multiplier);
        /// <summary>
        /// Writes the volatile pattern only; CopyVolatilePatternToMemory is what stores it under a
        /// name.
        /// </summary>
        void SetVolatilePattern(string data);
        void SetPatternFormat(int format);
        void SelectPattern(string name);
        void CopyVolatilePatternToMemory(string name);
        void DeletePattern(string name);
        int GetNumberOfFreePatternSlots();
        int GetPatternLength(string name);
        void SetNumberOfPatternLevels(int number);
        int GetNumberOfPatternLevels();
        void SetLoopIndex(int index);
        /// <summary>
        /// Replaces the volatile user bit shape; CopyVolatileBitShapeToMemory stores it under a
        /// name.
        /// </summary>
        void SetUserBitShape(double[] values);
        void SelectBitShape(string name);
        void CopyVolatileBitShapeToMemory(string name);
        void DeleteBitShape(string name);
        void SetTriggerType(VFAg81150ATriggerTypeE state);
        void SetPatternSourceInternalState(bool state);
        void SetExternalPatternRange5V(bool state);
        void SetExternalPatternImpedance(int ohm);
        /// <summary>
        /// Lower comes before upper, so callers must pass the bounds in that order.
        /// </summary>
        void SetExternalPatternThresholds(double lower, double upper);
        void SetExtenalSamplingAutomaticState(bool state);
        void LoadPattern(string filename);
        void LoadBitShape(string filename);
        void StorePattern(string filename);
        void StoreBitShape(string filename);
        void SetBitShapInterPolationState(bool state);

        void SetFrequency(double frequency);

        /// <summary>
        /// Sets amplitude and offset together in one call.
        /// </summary>
        void SetLevels(double amplitude, double offset);

        void SetHighLevel(double voltage);

        void SetLowLevel(double voltage);

        void SetOffset(double offset);

        void SetOutputNormal(bool enable);

        void SetOutputComplement(bool enable);

        void SetBurstCycles(int cycles);

        void SetBurstModeState(bool state);

        void SetDelay(double seconds);

        void SelectTriggerMode(VFAg81150ATriggerModeE mode);

        void SetCouplingState(bool state);

        void SetLeadingEdgeTime(double time);

        void SetTrailingEdgeTime(double time);

        /// <summary>
        /// Set frequency modulation state
        /// </summary>
        /// <param name="state"> true = FM-State </param>
        void SetFmState(bool state);

        /// <summary>
        /// Sets frequency modulation shape to the carrier frequency
        /// </summary>
        /// <param name="shape"> carrier shape</param>
        void SetFmShape(VFAg81150AFmCarrierShapeE shape);

        /// <summary>
        /// Sets frequency modulation shape to the deviation frequency
        /// </summary>
        /// <param name="frequency"> shape frequency</param>
        void SetFmDeviationFrequency(double frequency);

        /// <summary>
        /// Sets frequency modulation shape to the modulation frequency
        /// </summary>
        /// <param name="frequency"> shape frequency</param>
        void SetFmFrequency(double frequency);


        /// <summary>
        /// Set phase modulation state
        /// </summary>
        /// <param name="state"> true = PM</param>
        void SetPmState(bool state);

        /// <summary>
        /// Sets phase modulation shape to the carrier frequency
        /// </summary>
        /// <param name="shape"> carrier shape </param>
        void SetPmShape(VFAg81150AFmCarrierShapeE shape);

        /// <summary>
        /// Sets phase modulation shape to the Modulation frequency
        /// </summary>
        /// <param name="freq"> shape frequency</param>
        void SetPmFrequency(double freq);


        /// <summary>
        /// Sets phase modulation shape to the deviation frequency
        /// </summary>
        /// <param name="deviation"> shape frequency</param>
        void SetPmDeviation(double deviation);

        /// <summary>
        /// Set amplifier modus
        /// </summary>
        /// <param name="mode"> set amplifier gain</param>
        void SetAmplifierMode(ArbChAmplifierModeE mode);

        /// <summary>
        /// Set trailing edge mode
        /// </summary>
        /// <param name="mode">set trailing edge mode</param>
        void SetTrailingEdgeAutoMode(VFag81150ATrailingEdgeAutoModeE mode);
    }

    /// <summary>
    /// Trigger granularity choices accepted by SetTriggerType.
    /// </summary>
    public enum VFAg81150ATriggerTypeE
    {
        Block,
        Bit,
        Block2
    }

    public enum VFAg81150ABitShapeE
    {
        NRZ,
        RZ,
        User
    }

    /// <summary>
    /// Choices accepted by SetUpdateMode; Once differs from On in applying a single time.
    /// </summary>
    public enum VFAg81150AUpdateModeE
    {
        On,
        Off,
        Once
    }

    /// <summary>
    /// Shared by SetFmShape and SetPmShape, so any change here affects both frequency and phase
    /// modulation.
    /// </summary>
    public enum VFAg81150AFmCarrierShapeE
    {
        Sine,
        Square,
        Ramp,
        NegativeRamp,
        Triangle,
        Noise,
        Arbitrary
    }

    public enum VFAg81150ATriggerModeE
    {
        Immediate,
        Internal2,
        External,
        Manual
    }

    /// <summary>
    /// The explicit zero pins OFF as the default value of this enum, which makes an unset field
    /// read as OFF.
    /// </summary>
    public enum VFag81150ATrailingEdgeAutoModeE
    {
        OFF = 0,
        ON,
        ONCE
    }
}
