/*
 * Declares the contract for a second waveform-editor control that, like the other editor contract,
 * extends IDisposable and carries its own Connected, Connect, Disconnect and Reset. Its settings
 * fall into groups: instrument addresses, pattern and sequence content, data rates and timings,
 * levels, and impairments such as sinusoidal and random jitter, ISI and interference. Most
 * impairments have their own enable switch. Apply and ApplyDelays return a bool. Calibration
 * tables can be read, replaced and saved per channel and type.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFDPhyEditor : IDisposable
    {
        void StartTransaction();
        void EndTransaction();

        Boolean Connected { get; }
        DPhyRunStateE State { get; }
        /// <summary>
        /// The current addresses come back through out parameters as an array of generator
        /// addresses and one scope address. SetInstruments also takes a sync-module address, which
        /// this getter does not return.
        /// </summary>
        void GetInstruments(out string[] awgAdresses, out string dsoAdress);
        void SetAWGSampleRate(double samplingValue);
        double SystemFrameGenerationProgress();
        /// <summary>
        /// The generators and the scope each have their own boolean offline switch.
        /// </summary>
        void SetAWGOfflineMode(Boolean awgOfflineMode);
        void SetNumberOfChannels(Int32 channelCount);
        void SetAWGModel(String model);
        void SetInstruments(String[] awgAdresses, String awgSyncModuleAddress, String dsoAdress);
        void SetDSOOffline(Boolean scopeOffline);
        void SetClockOnSeparateModule(Boolean separated);
        void SetSyncWord(String syncWord);
        void LSBFirst(Boolean lsbFirst);
        void SetPatternMode(MipiModeE mode);
        /// <summary>
        /// Burst data can be given inline or as a file, separately for HS and LP, through four
        /// distinct setters.
        /// </summary>
        void SetBurstHsData(String hsdata);
        void SetBurstLpData(String lpdata);
        void SetBurstHsDataFile(String hsdata);
        void SetBurstLpDataFile(String lpdata);
        void SetSequence(String sequence);
        void SetLPFraming(Boolean lpFraming);
        void SetTriggeredStart(Boolean trigStart);
        void BlockTriggeredStart(SequenceStartBlockE sequenceStartBlock);
        /// <summary>
        /// Block edits are addressed by block name and return a bool, unlike most setters here,
        /// which return nothing.
        /// </summary>
        Boolean ModifySequenceBlockLength(String blockName, Int32 blockLength);
        Boolean ModifyBlockPayload(String lane, String blockName, String blockPayLoad);
        void SetHsDataRate(Double hsDataRate);
        void SetHsTransitionTime(Double timeValue);
        void SetLpDataRate(Double lpDataRate);
        void SetLpTransitionTime(Double timeValue);
        void SetTimings(MipiTimings timings);
        void SetSignalLane(String signalLane);
        void SetSignalType(MipiSignalType signalType);
        /// <summary>
        /// The useCalibration flag is passed with each call, and EnableCalibratedLevels takes its
        /// own separate enable flag.
        /// </summary>
        void SetLevels(String channel, MipiLevels ml, Boolean useCalibration);
        void EnableCalibratedLevels(Boolean enable);
        /// <summary>
        /// SJ and RJ follow the same shape: an enable switch, a channel selector, a value setter
        /// and a calibrated-value switch.
        /// </summary>
        void EnableSJ(Boolean enable);
        void SetSJChannel(String channel);
        void SetSJ(Double amplitude, Double frequency);
        void EnableCalibratedSJ(Boolean enable);
        void EnableRJ(Boolean enable);
        void SetRJChannel(String channel);
        void SetRJRms(Double rmsValue);
        void EnableCalibratedRJ(Boolean enable);
        void SetIsiState(Boolean enable);
        void SetIsi(String file);
        void SetIsiScale(Double isiScale);
        void SetIsiAttn(Double attenuation);
        void SetESpikeArea(String line,DPhyESpikeModeE eSpikeMode,Double eSpikeArea, Double highThreshold,Double lowThreshold);
        void SetLpPulseWidth(Double value);
        void SetHsDisturbance(Boolean enabled, String lane, String initPattern, String exitPattern);
        void EnableSignalInterference(Boolean enable);
        void SetSignalInterference(String lane, MipiSignalType pair, DPhyModeE mode, Double amplitudePK, Double frequency, Boolean useCalibration);
        /// <summary>
        /// Skew is addressed by module and generator index, whereas SetDelayUI addresses a line by
        /// name and takes its value in UI.
        /// </summary>
        void SetSkew(Int32 module, Int32 generator, Double skew);
        void SetDelayUI(String line, Double valueUI);
        Boolean Connect();
        void Disconnect();
        Boolean Apply();
        Boolean ApplyDelays();
        void Start();
        void Stop();
        void Abort();
        Boolean Reset();
        void ResetParameters();
        Boolean DeskewAWG();
        void SendAWGTrigger();
        /// <summary>
        /// Calibration data is read and replaced as arrays keyed by channel and type strings.
        /// SaveCalibrationTable, by contrast, saves a single table and takes an offline flag and a
        /// path.
        /// </summary>
        VFCalTable[] GetCalibrationTable(String channel, String type);
        void SetCalibrationTable(String channel, String type, VFCalTable[] calData);
        void SaveCalibrationTable(VFCalTable table,Boolean offline,String calPath);
        void SetAmplifierValues(Int32 generatorNumber, Double amplitude, Double offset);
        void SaveSetting(String settingName);
    }
}
