/*
 * Declares what a MIPI pattern generator implementation must offer: instrument connection, timing
 * and per-channel levels, low-power and high-speed data or sequence files, low-power shaping,
 * triggered start, settings files, start and stop, and interference with calibration. It holds no
 * state and fixes no call order.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public interface IMipiPatternGenerator
    {
        void ConnectToInstruments();
        void SetMipiTiming(MipiTimings mt);
        void SetMipiLevels(string channel, MipiLevels levels);
        TelbeRen.ValiFrame.Instruments.InstrumentParameter GetInstrumentParameter();

        void AdjustAlignment(double hsDelay, double clockDataSkew);

        /// <summary>
        /// Data arrives as text, so each implementation must parse the hex string itself.
        /// </summary>
        void SetLpData(string hexBytes);
        void SetHsData(string hexBytes);

        void LoadSequenceFromFile(string filename, bool useFrequenceFromSequenceFile);
        void SyncByte(string hexByte);
        bool LsbFirst { get; set; }

        void SetLpSpikeMode(int number, int width);

        bool LpBalancing { get; set; }

        double LpPulseWidth { get; set; }

        MipiLpModeE LpMode { get; set; }

        bool SetTriggeredStart(bool triggeredStart);

        void SendTrigger();

        void LoadSetting(string filename);
        void SaveSetting(string filename);
        void ApplySettings();

        void Stop();
        void Start();

        void SetInterferenceChannel(string channel, int interferenceGenerator);
        void SetInterference(double frequency, double amplitude, bool useCalibration);
        void SetAndActivateCalibration(string path);
    }
}
