using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using System.Collections;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Base class for spectrum analyzers
    /// </summary>
    public class VFSpectrumAnalyzer : VFBaseInstrument, IVFSpectrum, IVFFrequency, IVFFrequencyLimits, IVFPowerLimits
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VFSpectrumAnalyzer()
            : base("Spectrum Analyzer")
        {
            // Every instrument created from this base starts in offline mode, so it can be used
            // without hardware attached.
            m_instrumentType = InstrumentType.SpectrumAnalyzer;
            m_offline.Value = true;
        }

        /// <summary>
        /// Gets the instrument/plugin version
        /// </summary>
        /// <returns></returns>
        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        protected VFSignal m_signal = new VFSignal("Expected Signal");

        /// <summary>
        /// Defines the signal to expect from the spectrum analyzer.
        /// The signal is used for information about the frequencies to expect
        /// and to define what calculations a spectrum analyzer should do in connection
        /// with displaying the signal.
        /// The signal can be any signal type, even with modulation.
        /// </summary>
        /// <param name="signal"></param>
        public virtual void DefineSignal(VFSignal signal)
        {
            // The caller's signal is copied into m_signal, so later changes to the caller's object
            // do not reach this analyzer.
            signal.CopyTo(m_signal);
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        protected VFFrequencyDomainSetup m_setup = new VFFrequencyDomainSetup("Spectrum Analyzer Setup");

        /// <summary>
        /// Setup the spectrum analyzer
        /// </summary>
        /// <param name="setup"></param>
        /// <returns></returns>
        public virtual bool Setup(VFFrequencyDomainSetup setup)
        {
            // The setup is copied, not referenced, so the caller can reuse its object. The base
            // class always accepts the setup.
            setup.CopyTo(m_setup);
            return true;
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        protected VFFrequencyDomainMeasSetup m_measurementSetup = new VFFrequencyDomainMeasSetup("Spectrum Analyzer Measurement Setup");

        /// <summary>
        /// Setup spectrum analyzer measurements
        /// </summary>
        /// <param name="measurementSetup"></param>
        /// <returns></returns>
        public virtual bool SetupMeasurement(VFFrequencyDomainMeasSetup measurementSetup)
        {
            // The measurement setup is copied in the same way, and the base class always reports
            // success.
            measurementSetup.CopyTo(m_measurementSetup);
            return true;
        }

        /// <summary>
        /// Measure the carrier peak frequency based on the signal defined
        /// and the setup defined.
        /// Returns the frequency in Hz
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public bool MeasFrequency(out VFMeasurementResult frequency)
        {
            VFMeasurementResult power;
            // Harmonic 0 is the carrier, so this is MeasHarmonic with the power result thrown
            // away.
            if (!MeasHarmonic(0, out frequency, out power)) return false;
            return true;
        }

        /// <summary>
        /// Plot the spectrum of the expected signal using the
        /// setup and display settings defined.
        /// </summary>
        /// <returns></returns>
        public bool Display()
        {
            // The view starts at 1 Hz and ends midway between harmonics 4 and 5. With a 1 ms
            // period that is 1 to 5500 Hz, so harmonics 0 to 4 are shown.
            m_displayWindow.StartFrequency.Value = 1;
            m_displayWindow.EndFrequency.Value = (CalculateFrequency(4) + CalculateFrequency(5)) / 2;
            m_displayWindow.MaxPower.Value = m_setup.ReferenceLevel;
            // The view covers a fixed 200 units below the reference level. Display(window) then
            // clamps this to MinPower and MaxPower.
            m_displayWindow.MinPower.Value = m_displayWindow.MaxPower.Value - 200;
            if(!Display(m_displayWindow)) return false;
            return true;
        }

        /// <summary>
        /// Plot the spectrum of the expected signal
        /// </summary>
        /// <param name="startFrequency"></param>
        /// <param name="endFrequency"></param>
        /// <returns></returns>
        public bool Display(VFValue startFrequency, VFValue endFrequency)
        {
            m_displayWindow.StartFrequency.Value = startFrequency.Value;
            m_displayWindow.EndFrequency.Value = endFrequency.Value;
            m_displayWindow.MaxPower.Value = m_setup.ReferenceLevel;
            m_displayWindow.MinPower.Value = m_displayWindow.MaxPower.Value - 200;
            if (!Display(m_displayWindow)) return false;
            return true;
        }

        /// <summary>
        /// Plot the spectrum of the expected signal from
        /// the lowest to the highest harmonic
        /// </summary>
        /// <param name="lowestHarmonic"></param>
        /// <param name="highestHarmonic"></param>
        /// <returns></returns>
        public bool Display(int lowestHarmonic, int highestHarmonic)
        {
            // The arguments are swapped when given in reverse, so the window is never inverted.
            if (highestHarmonic < lowestHarmonic)
            {
                int temp = lowestHarmonic;
                lowestHarmonic = highestHarmonic;
                highestHarmonic = temp;
            }
            // Each edge sits midway to the next harmonic outward. With a 1 ms period, Display(0,
            // 0) gives 750 to 1500 Hz around the 1000 Hz carrier.
            m_displayWindow.StartFrequency.Value = (CalculateFrequency(lowestHarmonic) + CalculateFrequency(lowestHarmonic - 1)) / 2;
            m_displayWindow.EndFrequency.Value = (CalculateFrequency(highestHarmonic) + CalculateFrequency(highestHarmonic + 1)) / 2;
            m_displayWindow.MaxPower.Value = m_setup.ReferenceLevel;
            m_displayWindow.MinPower.Value = m_displayWindow.MaxPower.Value - 200;
            if (!Display(m_displayWindow)) return false;
            return true;
        }

        /// <summary>
        /// Calculates the frequency of a harmonic of the expected signal
        /// </summary>
        /// <param name="harmonic"></param>
        /// <returns>The harmonic frequency in Hz</returns>
        protected double CalculateFrequency(int harmonic)
        {
            // A zero or negative period would divide by zero or give negative frequencies. In that
            // case the error is logged and 0 Hz is returned.
            if (m_signal.Period.Value <= 0)
            {
                Log(VFLogSeverityTypeE.Critical, "Signal period {0}s is not valid.", m_signal.Period.Value);
                return 0;
            }
            double frequency;
            if (harmonic < 0)
            {
                // Harmonics below the carrier are reached by halving: -1 gives f/2 and -2 gives
                // f/4. With a 1 ms period, -1 is 500 Hz.
                frequency = Math.Pow(2, harmonic) / m_signal.Period.Value;
            }
            else
            {
                // Harmonics above the carrier are multiples: harmonic n gives (n+1)·f, so harmonic
                // 2 at a 1 ms period is 3000 Hz.
                frequency = (1 + harmonic) / m_signal.Period.Value;
            }
            return frequency;

        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFFrequencyDomainWindow m_displayWindow = new VFFrequencyDomainWindow("Display Window", 0, 1, 0, 1, UnitType.Power);
        /// <summary>
        /// m_displayWindow is a scratch window the helper overloads fill in. m_window holds the
        /// window actually in effect after Display(window) has clamped it.
        /// </summary>
        private VFFrequencyDomainWindow m_window = new VFFrequencyDomainWindow("Current Window", 0, 1, 0, 1, UnitType.Power);
        /// <summary>
        /// Defines the frequency span and the power level range
        /// to display the signal.
        /// E.g. is the magnitude in dB or in linear V^2 etc
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public virtual bool Display(VFFrequencyDomainWindow window)
        {
            // The window is copied first and then clamped, so the caller's window object is never
            // changed.
            window.CopyTo(m_window);
            // Normalize window to max/min
            if (Window.StartFrequency.Value < 0) Window.StartFrequency.Value = 0;
            // The view is limited to what the instrument can show. Only the start frequency is
            // clamped at 0; it is not raised to MinFrequency.
            if (Window.EndFrequency.Value > MaxFrequency.Value) Window.EndFrequency.Value = MaxFrequency.Value;
            if (Window.MaxPower.Value > MaxPower.Value) Window.MaxPower.Value = MaxPower.Value;
            if (Window.MinPower.Value < MinPower.Value) Window.MinPower.Value = MinPower.Value;
            return true;
        }

        /// <summary>
        /// Display window
        /// </summary>
        public VFFrequencyDomainWindow Window
        {
            get
            {
                return m_window;
            }
        }

        /// <summary>
        /// Gets the internal spectrum data held by the instrument
        /// </summary>
        /// <param name="spectrum"></param>
        /// <returns></returns>
        public virtual bool GetData(out VFSpectrumData spectrum)
        {
            // The base class always returns a new empty container, with no points and default
            // headers.
            spectrum = new VFSpectrumData("Spectrum Data");
            return true;
        }

        /// <summary>
        /// Sets data to analyzer instrument to allow offline analysis, e.g. zoom.
        /// </summary>
        /// <param name="spectrum"></param>
        /// <returns></returns>
        public virtual bool SetData(VFSpectrumData spectrum)
        {
            // The base class ignores the data and always reports success.
            return true;
        }

        /// <summary>
        /// Measure the highest peak in the currently displayed window
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        public virtual bool MeasPeak(out VFMeasurementResult frequency, out VFMeasurementResult power)
        {
            // These placeholder results are 1 Hz and 0 V^2. The base class neither updates nor
            // reads LastMeasPeakFrequency or LastMeasPeakPower.
            frequency = new VFMeasurementResult("Peak Frequency", 1, 0, UnitType.Frequency);
            power = new VFMeasurementResult("Peak Power", 0, 0, UnitType.Power);
            return true;
        }

        /// <summary>
        /// Internal vaiables
        /// </summary>
        private VFMeasurementResult m_lastMeasPeakFrequency = new VFMeasurementResult("Last Measured Peak Frequency", 0, 0, UnitType.Frequency);

        /// <summary>
        /// Returns the last measured peak frequency. 
        /// </summary>
        public virtual VFMeasurementResult LastMeasPeakFrequency
        {
            get
            {
                return m_lastMeasPeakFrequency;
            }
        }

        /// <summary>
        /// Internal vaiables
        /// </summary>
        private VFMeasurementResult m_lastMeasPeakPower = new VFMeasurementResult("Last Measured Peak Power", 0, 0, UnitType.Power);

        /// <summary>
        /// Returns the last measured peak power. 
        /// </summary>
        public virtual VFMeasurementResult LastMeasPeakPower
        {
            get
            {
                return m_lastMeasPeakPower;
            }
        }

        /// <summary>
        /// Measure all peaks within the current displayed frequency span
        /// </summary>
        /// <param name="frequency">Arraylist of VFMeasurementResult in Hz</param>
        /// <param name="power">Arraylist of VFMeasurementResult in V^2</param>
        /// <param name="zoomIntoPeaks">Zoom into the found peaks</param>
        /// <returns></returns>
        public virtual bool MeasPeaks(out ArrayList frequency, out ArrayList power, bool zoomIntoPeaks)
        {
            // The base class finds no peaks and returns two empty lists. zoomIntoPeaks is ignored.
            frequency = new ArrayList();
            power = new ArrayList();
            return true;
        }

        /// <summary>
        /// Measures the frequency and magnitude of a specific harmonic
        /// of the expected signal.
        /// Central harmonic has the harmonic number 0.
        /// harmonic 1, 2, ... are higher than the carrier frequency
        /// harmonic -1, -2, ... are lower than the carrier frequency
        /// </summary>
        /// <param name="harmonic"></param>
        /// <param name="frequency"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        public bool MeasHarmonic(int harmonic, out VFMeasurementResult frequency, out VFMeasurementResult power)
        {
            frequency = null;
            power = null;
            // Display the part of the spectrum where we expect the harmonic
            if (harmonic == 0)
            {
                // Harmonic 0 reuses the midpoint window of Display(int, int) instead of the narrow
                // ±0.5% span used below.
                if (!Display(0, 0)) return false;
            }
            else
            {
                // Calculate the expected harmonic frequency in Hz
                double harmonicFrequency = CalculateFrequency(harmonic);
                // The span is ±0.5% of the expected frequency. At 3000 Hz that is 2985 to 3015 Hz.
                // A zero from CalculateFrequency gives an empty span at 0 Hz.
                double window = harmonicFrequency / 200;
                m_displayWindow.StartFrequency.Value = harmonicFrequency - window;
                m_displayWindow.EndFrequency.Value = harmonicFrequency + window;
                m_displayWindow.MaxPower.Value = m_setup.ReferenceLevel;
                m_displayWindow.MinPower.Value = m_displayWindow.MaxPower.Value - 200;
                if (!Display(m_displayWindow)) return false;
            }

            // The peak is measured in whatever window is in effect, so this must come after the
            // Display call above.
            if (!MeasPeak(out frequency, out power)) return false;
            return true;
        }

        /// <summary>
        /// Measures the frequencies and magnitudes of a specific harmonics
        /// of the expected signal.
        /// Central harmonic has the harmonic number 0.
        /// harmonic 1, 2, ... are higher than the carrier frequency
        /// harmonic -1, -2, ... are lower than the carrier frequency
        /// </summary>
        /// <param name="lowestHarmonic"></param>
        /// <param name="highestHarmonic"></param>
        /// <param name="frequency">Arraylist of VFMeasurementResult in Hz</param>
        /// <param name="power">Arraylist of VFMeasurementResult in V^2</param>
        /// <returns></returns>
        public bool MeasHarmonics(int lowestHarmonic, int highestHarmonic, out ArrayList frequency, out ArrayList power)
        {
            frequency = new ArrayList();
            power = new ArrayList();
            // Each harmonic re-displays the window, which leaves the last harmonic's window in
            // effect. If lowestHarmonic > highestHarmonic, both lists come back empty.
            for (int i = lowestHarmonic; i <= highestHarmonic; i++)
            {
                VFMeasurementResult f, p;
                // The first failure stops the loop and returns false. Results gathered up to that
                // point stay in the out lists.
                if (!MeasHarmonic(i, out f, out p)) return false;
                frequency.Add(f);
                power.Add(p);
            }
            return true;
        }

        /// <summary>
        /// Gets the phase noise on a specific frequency distance from the
        /// carrier frequency
        /// </summary>
        /// <param name="frequencyDistanceToCarrier"></param>
        /// <param name="phaseNoise"></param>
        /// <returns></returns>
        public virtual bool MeasPhaseNoise(VFValue frequencyDistanceToCarrier, out VFMeasurementResult phaseNoise)
        {
            phaseNoise = null;
            VFMeasurementResult[] pn;
            // The single distance is wrapped in a one-element array, so an override of the plot
            // method also serves this call.
            if(!MeasPhaseNoisePlot(new double[] {frequencyDistanceToCarrier.Value}, out pn))
                return false;
            phaseNoise = pn[0];
            return true;
        }

        /// <summary>
        /// Gets the phase noise on a specific frequency distance from the
        /// carrier frequency
        /// </summary>
        /// <param name="frequencyDistanceToCarrier"></param>
        /// <param name="phaseNoise"></param>
        /// <returns></returns>
        public virtual bool MeasPhaseNoisePlot(double[] frequencyDistanceToCarrier, out VFMeasurementResult[] phaseNoise)
        {
            phaseNoise = new VFMeasurementResult[frequencyDistanceToCarrier.Length];
            for (int i = 0; i < frequencyDistanceToCarrier.Length; i++)
            {
                // Each result is named by its offset in E6 notation, for example "Phase Noise at
                // 1.000000E+004Hz". The base value is 0 dBc/Hz.
                phaseNoise[i] = new VFMeasurementResult(String.Format("Phase Noise at {0}Hz", frequencyDistanceToCarrier[i].ToString("E6")), 0, 0, UnitType.PhaseNoise);
            }
            return true;
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minFrequency = new VFValue("Min Frequency", 0, UnitType.Frequency);
        /// <summary>
        /// Return the minimum frequency possible on the instrument
        /// </summary>
        public virtual VFValue MinFrequency
        {
            get
            {
                return m_minFrequency;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxFrequency = new VFValue("Max Frequency", 50000000000.0, UnitType.Frequency);
        /// <summary>
        /// Return the maximum frequency possible on the instrument
        /// </summary>
        public virtual VFValue MaxFrequency
        {
            get
            {
                return m_maxFrequency;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minPeriod = new VFValue("Min Period", 0, UnitType.Time);
        /// <summary>
        /// Return the minimum period possible on the instrument
        /// </summary>
        public virtual VFValue MinPeriod
        {
            get
            {
                // The 0.01 Hz floor prevents division by zero and caps the period at 100 s. The
                // value is recomputed on every read from the possibly overridden MaxFrequency.
                m_minPeriod.Value = 1 / Math.Max(MaxFrequency.Value, 0.01);
                return m_minPeriod;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxPeriod = new VFValue("Max Period", 1, UnitType.Time);
        /// <summary>
        /// Return the maximum period possible on the instrument
        /// </summary>
        public virtual VFValue MaxPeriod
        {
            get
            {
                // MinFrequency is 0 by default, so the floor gives a MaxPeriod of 100 s and not
                // infinity.
                m_maxPeriod.Value = 1 / Math.Max(MinFrequency.Value, 0.01);
                return m_maxPeriod;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_minPower = new VFValue("Min Power", 0, UnitType.Power);
        /// <summary>
        /// Return the minimum power possible on the instrument
        /// </summary>
        public virtual VFValue MinPower
        {
            get
            {
                return m_minPower;
            }
        }

        /// <summary>
        /// Internal variable
        /// </summary>
        private VFValue m_maxPower = new VFValue("Max Power", 1, UnitType.Power);
        /// <summary>
        /// Return the maximum power possible on the instrument
        /// </summary>
        public virtual VFValue MaxPower
        {
            get
            {
                return m_maxPower;
            }
        }
    }

}
