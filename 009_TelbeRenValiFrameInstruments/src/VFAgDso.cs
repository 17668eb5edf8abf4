/*
 * Drives a SCPI oscilloscope by building command strings, sending them with SendCommand and
 * parsing the replies with QueryString, QueryDouble, QueryInt or QueryBool. Most methods first
 * check Offline and return a fixed neutral value without touching the instrument, so callers can
 * run without hardware. Four input-channel objects and four math-function objects are built once
 * in the constructor and handed out by 1-based number. Measurements follow one pattern: apply the
 * measurement setup, add the measurement, sleep for the integration time, read the mean through
 * GetResult, and treat a huge mean as "no valid signal". The "Repeated" variants only clear the
 * display, wait and read again, so they need the matching measurement to have been added by an
 * earlier call. Connect is serialized through a shared lock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveForm, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        /// <summary>
        /// Input channels 1 to 4, stored at indexes 0 to 3; built once in InitChannels and shared
        /// by GetChannel, ResetAllChannels and AutoscaleVertical.
        /// </summary>
        private VFAgDsoChannel[] m_Channels;
        /// <summary>
        /// Math functions 1 to 4, numbered the same way as the channels but built with the flag set
        /// to true.
        /// </summary>
        private VFAgDsoChannel[] m_Functions;
        private bool m_Abort;
        /// <summary>
        /// Cached result of parsing InstrumentRevision; null until InstrumentRevisionObject is
        /// first read.
        /// </summary>
        private Version m_Version;
        private HistogramAxisE m_HistogramAxis;
        private HistogramModeE m_HistogramMode;
        private HistogramSourceE m_HistogramSource;
        private VFSeparatedJitterData m_SeparatedJitterData = default(VFSeparatedJitterData);
        private int m_HistogramSourceNumber = 1;

        /// <summary>
        /// Runs before any connection exists, so the *OPT? query below happens at construction
        /// time; Connect queries the options again once the link is up.
        /// </summary>
        public VFAgDso()
            : base("Agilent DSO")
        {
            m_offline.Value = false;
            // Channel objects must exist before anything calls GetChannel or GetFunction.
            InitChannels();
            m_model.Value = "DSO Infiniium Series";
            m_company.Value = "Agilent Technologies";
            m_Options = QueryString("*OPT?");
            // SYST:ERR? is the SCPI error-queue query; the STR argument is kept as it stands.
            this.ErrorQueryString = "SYST:ERR? STR";
        }

        public bool Abort
        {
            set
            {
                m_Abort = value;
            }
        }

        /// <summary>
        /// Takes m_ConnectLocker with the same timeout as the connection, so two threads never
        /// connect at once; if the lock is not free within timeOut it throws TimeoutException
        /// before any connection attempt.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // Records whether the lock was really acquired, so the finally block releases only a
            // lock this call owns.
            bool lockTaken = false;
            try
            {
                lockTaken = Monitor.TryEnter(m_ConnectLocker, timeOut);
                if (!lockTaken)
                {
                    throw new TimeoutException("DSO: Timeout while waiting for scope connection lock.");
                }

                base.Connect(address, timeOut, queryIdentity, performReset);

                // The vendor is read from Company only after base.Connect has filled in the
                // identity; if neither substring matches, Name keeps its previous value.
                if (this.Company.Contains("Agilent"))
                {
                    this.Name = "Agilent DSO";
                }
                else if (this.Company.Contains("Keysight"))
                {
                    this.Name = "Keysight DSO";
                }

                // Options are re-read only on a successful connection and replace the value read
                // in the constructor.
                if (m_Connected)
                {
                    m_Options = QueryString("*OPT?");
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_ConnectLocker);
                }
            }
        }

        /// <summary>
        /// Offline it reports success without contacting the instrument; online it clears the error
        /// queue first, so the base reset starts from an empty queue.
        /// </summary>
        public override bool Reset()
        {
            if (this.Offline)
            {
                return true;
            }

            this.ClearErrorQueue();
            if (!base.Reset())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets skew to 0 and turns off external scaling on all four channels; an exception on one
        /// channel is swallowed so the remaining channels are still reset, and no failure is
        /// reported.
        /// </summary>
        public void ResetAllChannels()
        {
            foreach (VFAgDsoChannel channel in m_Channels)
            {
                try
                {
                    channel.SetSkew(0.0);
                    channel.DisableExternalScaling();
                }
                catch
                {
                    // Continue with the next channel
                }
            }
        }

        /// <summary>
        /// Parsed once and cached. A revision containing "Unknown" falls back to 5.50, which makes
        /// the Major &gt;= 5 test in SetColorGrade true. Otherwise System.Version needs two to four
        /// numeric parts, so "6.10" parses but "6" alone throws.
        /// </summary>
        public Version InstrumentRevisionObject
        {
            get
            {
                if (m_Version == null)
                {
                    if (this.InstrumentRevision.Contains("Unknown"))
                    {
                        m_Version = new Version(5, 50);
                    }
                    else
                    {
                        m_Version = new Version(this.InstrumentRevision);
                    }
                }
                return m_Version;
            }
        }

        public VFDsoSeriesE DsoSeries
        {
            get
            {
                return GetDsoSeries(this.Model);
            }
        }

        /// <summary>
        /// The patterns are not anchored, so each one matches anywhere in the model string, and the
        /// first match wins, which makes the order matter. For "DSOX93204A" the 5, 8 and Q9 tests
        /// fail and X9\d{4} matches, giving X90000; if the plain 9\d{4} test came earlier the same
        /// model would become 90000. "DSO91304A" falls through to the 9\d{4} test and gives 90000.
        /// </summary>
        public static VFDsoSeriesE GetDsoSeries(string model)
        {
            if (Regex.IsMatch(model, @"\w*[5]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._50000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[8]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._80000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[Q]{1}[9]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._Q90000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[X]{1}[9]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._X90000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[V]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._V_Series;
            }
            if (Regex.IsMatch(model, @"\w*[Z]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._Z_Series;
            }
            // Tested after every lettered family and before the four-digit 9 pattern, so only
            // models that match no prefix end up here.
            if (Regex.IsMatch(model, @"\w*[9]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._90000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[9]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._9000_Series;
            }
            return VFDsoSeriesE.unknown;
        }

        /// <summary>
        /// True for the 90000, X90000, Q90000, V and Z series and false for 50000, 80000, 9000 and
        /// unknown; each comparison re-reads DsoSeries, which runs the regex checks on Model again.
        /// </summary>
        public bool Is90kScope
        {
            get
            {
                return DsoSeries == VFDsoSeriesE._90000_Series || DsoSeries == VFDsoSeriesE._X90000_Series || DsoSeries == VFDsoSeriesE._Q90000_Series || DsoSeries == VFDsoSeriesE._V_Series || DsoSeries == VFDsoSeriesE._Z_Series;
            }
        }

        /// <summary>
        /// The 90000-style families use :DISK:SAVE:SET and all other models use :DISK:STOR SET; the
        /// filename is placed between double quotes as given.
        /// </summary>
        public void SaveSetting(string filename)
        {
            if (this.Is90kScope)
            {
                this.SendCommand(":DISK:SAVE:SET \"" + filename + "\"");
            }
            else
            {
                this.SendCommand(":DISK:STOR SET, \"" + filename + "\"");
            }
        }

        /// <summary>
        /// The enum name of source is sent as the SCPI source token, followed by the BIN,ON
        /// arguments.
        /// </summary>
        public void SaveWaveformBin(ScopeSourceE source, string fileName)
        {
            this.SendCommand(string.Format(@":DISK:SAVE:WAVeform {0},""{1}"",BIN,ON", source.ToString(), fileName));
        }

        /// <summary>
        /// Adds ".set" unless the name already ends with it, ignoring case: "a.SET" is sent
        /// unchanged and "a" becomes "a.set".
        /// </summary>
        public void LoadSetting(string filename)
        {
            if (filename.ToLower().EndsWith(".set"))
            {
                SendCommand(":DISK:LOAD \"" + filename + "\"");
            }
            else
            {
                SendCommand(":DISK:LOAD \"" + filename + ".set\"");
            }
        }

        /// <summary>
        /// The third constructor argument tells input channels (false) apart from math functions
        /// (true).
        /// </summary>
        private void InitChannels()
        {
            m_Channels = new VFAgDsoChannel[]
            {
                new VFAgDsoChannel(this, 1, false),
                new VFAgDsoChannel(this, 2, false),
                new VFAgDsoChannel(this, 3, false),
                new VFAgDsoChannel(this, 4, false)
            };

            m_Functions = new VFAgDsoChannel[]
            {
                new VFAgDsoChannel(this, 1, true),
                new VFAgDsoChannel(this, 2, true),
                new VFAgDsoChannel(this, 3, true),
                new VFAgDsoChannel(this, 4, true)
            };
        }

        /// <summary>
        /// Accepts 1 to 4 and maps n to index n-1; 0, negative numbers or 5 and above throw
        /// ApplicationException.
        /// </summary>
        public IVFAgDsoChannel GetChannel(int channelNo)
        {
            if (channelNo > 0 && channelNo <= 4)
            {
                return m_Channels[channelNo - 1];
            }

            throw new ApplicationException("DSO Channel " + channelNo + " not existing.");
        }

        public IVFAgDsoChannel GetFunction(int functionNo)
        {
            if (functionNo > 0 && functionNo <= 4)
            {
                return m_Functions[functionNo - 1];
            }

            throw new ApplicationException("DSO Function " + functionNo + " not existing.");
        }

        /// <summary>
        /// Checks Connected rather than Offline, so a call while disconnected is silently ignored.
        /// The invariant culture keeps a decimal point in the number, and 16e9 is sent as
        /// "16000000000".
        /// </summary>
        [InstrumentOption("Enhanced Bandwidth or Noise Reduction options")]
        public void SetBandwidth(double bandwidth)
        {
            if (!Connected)
            {
                return;
            }

            SendCommand(":ACQuire:BANDwidth " + bandwidth.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// While disconnected it returns the fixed default of 32e9 without querying the instrument.
        /// </summary>
        public double GetCurrentBandwidth()
        {
            double currentBandWidth = 32e9;
            if (Connected)
            {
                currentBandWidth = this.QueryDouble("Get current bandwidth", ":ACQuire:BANDwidth?");
            }
            return currentBandWidth;
        }

        /// <summary>
        /// Finds the maximum by saving the current bandwidth, selecting MAX, reading it back and
        /// then restoring the saved value. If the restore fails it is only logged as critical, and
        /// the scope stays at its maximum bandwidth.
        /// </summary>
        public double GetMaxBandwidth()
        {
            double bandwidth = 32e9;
            if (Connected)
            {
                double currentBandWidth = this.QueryDouble("Get current bandwidth", ":ACQuire:BANDwidth?");
                SendCommand(":ACQuire:BANDwidth MAX");
                bandwidth = this.QueryDouble("Get maximum bandwidth", ":ACQuire:BANDwidth?");
                try
                {
                    SendCommand(":ACQuire:BANDwidth " + currentBandWidth.ToString(CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, string.Format("Could not restore scope BW of {0} Hz", currentBandWidth));
                }
            }
            return bandwidth;
        }

        // Needs to have the following order: memdepth, sample rate, bandwidth
        public void SetPreferredScopeAcquireSettings(VFAgDso.PreferredScopeAcquireSettings[] perferredScopeSettings)
        {
            double bandwidth = this.GetMaxBandwidth();
            bool doesSet = false;

            for (int i = 0; i < perferredScopeSettings.Length; i++)
            {
                if (perferredScopeSettings[i].bandwidth <= bandwidth)
                {
                    this.SetBandwidth(perferredScopeSettings[i].bandwidth);
                    this.SetSampling(perferredScopeSettings[i].noOfSamples, perferredScopeSettings[i].sampleRate);
                    doesSet = true;
                    break;
                }
            }

            if(!doesSet)
            {
                throw new NotSupportedException("SetPreferedScopeAcquireSettings failed! Maximum bandwidth of DSO is to low. maxBandWidth=" + bandwidth);
            }
        }

        /// <summary>
        /// Reports failure by returning false instead of throwing; offline it returns true.
        /// </summary>
        public bool ClearDisplay()
        {
            if (this.Offline)
            {
                return true;
            }

            try
            {
                this.SendCommand(":CDIS");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same pattern as ClearDisplay: true offline, false when sending :RUN throws.
        /// </summary>
        public bool Run()
        {
            if (this.Offline)
            {
                return true;
            }

            try
            {
                this.SendCommand(":RUN");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends memory depth and sample rate together, then reads both back and compares them with
        /// VFMath.AlmostEqual. If the instrument substitutes a nearby value, the call throws.
        /// Offline it returns before any check.
        /// </summary>
        public void SetSampling(double noOfPoints, double sampleRate)
        {
            if (this.Offline)
            {
                return;
            }

            // Rounds up so the requested depth is whole and never below what was asked, so 1000.2
            // becomes 1001.
            noOfPoints = Math.Ceiling(noOfPoints);

            // Set inputs
            this.SendCommand(":ACQ:POIN " + noOfPoints.ToString(CultureInfo.InvariantCulture) + ";:ACQ:SRAT " + sampleRate.ToString(CultureInfo.InvariantCulture));

            // Control Points
            double noOfPointsRead = this.GetPoints();

            bool failPoints = false;
            if (!VFMath.AlmostEqual(noOfPoints, noOfPointsRead))
            {
                failPoints = true;
            }

            bool failSampleRate = false;
            double sampleRateRead = this.GetSampleRate();
            if (!VFMath.AlmostEqual(sampleRate, sampleRateRead))
            {
                failSampleRate = true;
            }

            // When both values differ, the combined message is thrown first, so the two
            // single-value messages below appear only when exactly one value differs.
            if (failPoints)
            {
                if (failSampleRate)
                {
                    throw new Exception("Setting the memory depth and the sample rate on the scope did not work. Tried to set memory depth: " + noOfPoints + "; currently active: " + noOfPointsRead + "; tried to set sample rate: " + sampleRate + "; currently active: " + sampleRateRead);
                }
            }
            if (failPoints)
            {
                throw new Exception("Setting the memory depth on the scope did not work. Tried to set: " + noOfPoints + "; currently active: " + noOfPointsRead);
            }
            else
            {
                if (failSampleRate)
                {
                    throw new Exception("Setting the sample rate on the scope did not work. Tried to set: " + sampleRate + "; currently active: " + sampleRateRead);
                }
            }
        }

        public double GetSampleRate()
        {
            return this.QueryDouble("Get Sample Rate", ":ACQ:SRAT?");
        }

        /// <summary>
        /// A count of 1 or less, including 0 and negative numbers, turns averaging off. A larger
        /// count sets the count and then enables averaging in one semicolon-joined command.
        /// </summary>
        public void SetAveraging(int averageCount)
        {
            if (this.Offline)
            {
                return;
            }

            if (averageCount > 1)
            {
                SendCommand(":ACQuire:AVERage:COUNt " + averageCount + ";:ACQuire:AVERage ON");
            }
            else
            {
                SendCommand(":ACQuire:AVERage OFF");
            }
        }

        /// <summary>
        /// Returns 0 offline.
        /// </summary>
        public int GetPoints()
        {
            if (this.Offline)
            {
                return 0;
            }

            return this.QueryInt("No of Sample Points", ":ACQ:POIN?");
        }

        public void SetPoints(int numberOfPoints)
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommand(":ACQ:POIN " + numberOfPoints);
        }

        /// <summary>
        /// Offline it returns true.
        /// </summary>
        public bool GetInterpolate()
        {
            if (this.Offline)
            {
                return true;
            }

            return this.QueryBool("Interpolate", ":ACQ:INTerpolate?");
        }

        public void SetInterpolate(bool interpolate)
        {
            if (this.Offline)
            {
                return;
            }

            if (interpolate)
            {
                this.SendCommand(":ACQ:INTerpolate 1");
            }
            else
            {
                this.SendCommand(":ACQ:INTerpolate 0");
            }
        }

        public bool GetColorGrade()
        {
            if (this.Offline)
            {
                return true;
            }

            return QueryBool("ColorGrade", ":DISP:CGRade?");
        }

        /// <summary>
        /// ALL sends no channel argument; any other source appends " ," plus its enum name. On
        /// 90000-family scopes whose firmware major is 5 or more (this includes the
        /// unknown-revision fallback), the main display is switched the opposite way to color
        /// grade. The graticule count is also lowered by one when it is above 1, so repeated calls
        /// step it down to 1, for example from 2 to 1. Graticule errors are ignored.
        /// </summary>
        public void SetColorGrade(bool colorGrade, ScopeSourceE channel = ScopeSourceE.ALL)
        {
            if (this.Offline)
            {
                return;
            }

            string channelParameter = "";
            if (channel != ScopeSourceE.ALL)
            {
                channelParameter = " ," + channel;
            }

            if (colorGrade)
            {
                // Command: "Enable color grade display"
                this.SendCommand(":DISP:CGRade 1" + channelParameter);
            }
            else
            {
                // Command: "Disable color grade display"
                this.SendCommand(":DISP:CGRade 0" + channelParameter);
            }

            if (this.InstrumentRevisionObject.Major >= 5 && this.Is90kScope)
            {
                if ((colorGrade))
                {
                    this.SendCommand(":DISP:MAIN OFF");
                }
                else
                {
                    this.SendCommand(":DISP:MAIN ON");
                }

                try
                {
                    int grCount3 = this.GetNumberOfGraticule();
                    if (grCount3 > 1)
                    {
                        SetNumberOfGraticule(grCount3 - 1);
                    }
                }
                catch
                {
                    // Continue anyway
                }
            }
        }

        /// <summary>
        /// Any reply containing "INF" counts as infinite persistence; offline it returns true.
        /// </summary>
        public bool GetInfinitePersistence()
        {
            if (this.Offline)
            {
                return true;
            }

            string returnString = QueryString(":DISP:PERSistence?");

            if (returnString.Contains("INF"))
            {
                return true;
            }
            return false;
        }

        public void SetNumberOfGraticule(int numberOfGraticule)
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommand(":DISPlay:GRATicule:NUMBer " + numberOfGraticule);
        }

        /// <summary>
        /// Returns 1 offline.
        /// </summary>
        public int GetNumberOfGraticule()
        {
            if (this.Offline)
            {
                return 1;
            }

            int graticule = QueryInt("Number of graticule", ":DISPlay:GRATicule:NUMBer?");
            return graticule;
        }

        /// <summary>
        /// Turning persistence off selects MINimum.
        /// </summary>
        public void SetInfinitePersistence(bool state)
        {
            if (this.Offline)
            {
                return;
            }

            if (state)
            {
                this.SendCommand(":DISP:PERSistence INFinite");
            }
            else
            {
                this.SendCommand(":DISP:PERSistence MINimum");
            }
        }

        public void StopAcquiring()
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommand(":STOP");
        }

        public void StartAcquiring()
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommand(":RUN");
        }

        /// <summary>
        /// Sends :DIG through SendCommand.
        /// </summary>
        public void AcquireOnce()
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommand(":DIG");
        }

        /// <summary>
        /// Differs from AcquireOnce only in the send method, SendCommandWithoutErrorQuery.
        /// </summary>
        public void AcquireOnceNoWait()
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommandWithoutErrorQuery(":DIG");
        }

        public void ClearStatus()
        {
            if (this.Offline)
            {
                return;
            }

            this.SendCommand("*CLS");
        }

        public void SingleAcquisition()
        {
            if (this.Offline)
            {
                return;
            }

            SendCommand(":SING");
        }

        /// <summary>
        /// Has no Offline guard. Enum.Parse is case-sensitive on the reply, so a reply that is not
        /// exactly an AcquisitionStateE member name throws ArgumentException.
        /// </summary>
        public AcquisitionStateE GetAcquisitionState()
        {
            string res = this.QueryString(":AST?");

            return (AcquisitionStateE)Enum.Parse(typeof(AcquisitionStateE), res);
        }

        /// <summary>
        /// Only a reply exactly equal to "+1" counts as complete; any other text, including "1",
        /// gives false.
        /// </summary>
        public bool GetProcessingComplete()
        {
            string returnval = this.QueryString(":PDER?");
            if (returnval == "+1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same exact "+1" comparison as GetProcessingComplete.
        /// </summary>
        public bool GetAcquisitionComplete()
        {
            string returnval = this.QueryString(":ADER?");
            if (returnval == "+1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares with "1" exactly, unlike the "+1" checks in the two methods above.
        /// </summary>
        public bool WaitOperationComplete()
        {
            string ret = this.QueryString("*OPC?");
            if (ret.Equals("1"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the two-source operations to their SCPI keywords. SUBT gives
        /// ":&lt;function&gt;:SUBTract &lt;sourceA&gt;,&lt;sourceB&gt;". An operation not listed
        /// leaves the keyword empty, and the command is then sent with no operation part.
        /// </summary>
        public void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE sourceA, ScopeSourceE sourceB)
        {
            if (this.Offline)
            {
                return;
            }

            string operationCommand = "";
            if (operation == DsoMathFunctionE.SUBT)
            {
                operationCommand = ":SUBTract";
            }
            else if (operation == DsoMathFunctionE.ADD)
            {
                operationCommand = ":ADD";
            }
            else if (operation == DsoMathFunctionE.MULT)
            {
                operationCommand = ":MULTiply";
            }
            else if (operation == DsoMathFunctionE.DIV)
            {
                operationCommand = ":DIVide";
            }
            else if (operation == DsoMathFunctionE.COMM)
            {
                operationCommand = ":COMM";
            }
            else if (operation == DsoMathFunctionE.VERS)
            {
                operationCommand = ":VERS";
            }

            this.SendCommand(":" + function.ToString() + operationCommand + " " + sourceA + "," + sourceB);
        }

        /// <summary>
        /// Only the unary operations listed are accepted, and each enum name is used directly as
        /// the SCPI keyword; any other operation throws ApplicationException before anything is
        /// sent.
        /// </summary>
        public void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE source)
        {
            if (this.Offline)
            {
                return;
            }

            string operationCommand;
            switch (operation)
            {
                case DsoMathFunctionE.ABS:
                case DsoMathFunctionE.INV:
                case DsoMathFunctionE.DIFF:
                case DsoMathFunctionE.FFTM:
                case DsoMathFunctionE.FFTP:
                case DsoMathFunctionE.INT:
                case DsoMathFunctionE.MAGN:
                case DsoMathFunctionE.SQRT:
                case DsoMathFunctionE.SQU:
                    operationCommand = ":" + operation.ToString();
                    break;
                default:
                    throw new ApplicationException("Funtion " + operation.ToString() + " is not supported");
            }

            this.SendCommand(":" + function.ToString() + operationCommand + " " + source);
        }

        /// <summary>
        /// Handles the operations that take one source plus a number, including HIGH and LOWP. For
        /// example, ADD with val 0.5 ends in "&lt;source&gt;,0.5".
        /// </summary>
        public void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE source, double val)
        {
            if (this.Offline)
            {
                return;
            }

            string operationCommand;
            switch (operation)
            {
                case DsoMathFunctionE.ADD:
                case DsoMathFunctionE.SUBT:
                case DsoMathFunctionE.MULT:
                case DsoMathFunctionE.DIV:
                case DsoMathFunctionE.COMM:
                case DsoMathFunctionE.HIGH:
                case DsoMathFunctionE.LOWP:
                    operationCommand = ":" + operation.ToString();
                    break;
                default:
                    throw new ApplicationException("Funtion " + operation.ToString() + " is not supported");
            }

            // The value is written in the invariant culture, with a decimal point.
            this.SendCommand(":" + function.ToString() + operationCommand + " " + source + "," + val.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Always throws, whatever the argument.
        /// </summary>
        public void SetUserFunction(string function)
        {
            throw new Exception("The user defined math function is not an option for this instrument");
        }

        /// <summary>
        /// CTLE is a processing stage rather than a source node, so its display goes through the
        /// :SPRocessing:CTLequalizer path. Every other source uses its enum name as the command
        /// prefix.
        /// </summary>
        public void DisplaySource(ScopeSourceE source, bool value)
        {
            if (this.Offline)
            {
                return;
            }

            string state = value ? "ON" : "OFF";
            if (source == ScopeSourceE.CTLE)
            {
                this.SendCommand(":SPRocessing:CTLequalizer:DISPlay " + state);
            }
            else
            {
                this.SendCommand(":" + source.ToString() + ":DISPlay " + state);
            }
        }

        /// <summary>
        /// The image is saved by the instrument itself, to a path on the instrument's own file
        /// system.
        /// </summary>
        public void MakeScreenshot(string path)
        {
            this.SendCommand(":DISK:SIMage \"" + path + "\"");
        }

        /// <summary>
        /// Reads the display as PNG bytes through a binary query and writes them to a local file.
        /// Any exception, from the query or from file access, is logged as a warning and reported
        /// by returning false.
        /// </summary>
        public bool GetScreenshot(string imageCompletePath)
        {
            byte[] bytes;
            int length;

            try
            {
                bytes = this.QueryUInt8Array("Get scope screenshot", ":DISPlay:DATA? PNG");
                length = bytes.Length;

                FileStream stream = System.IO.File.Open(imageCompletePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                stream.Write(bytes, 0, length);
                stream.Close();

                this.Log(VFLogSeverityTypeE.Info, "Screen image ({0} bytes) written to {1}", length, imageCompletePath);
            }
            catch (Exception)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Could not save scope screenshot to {0}", imageCompletePath);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports driver version 1.1 together with the build time from GetBuildDateTime.
        /// </summary>
        public override VFVersion GetVersion()
        {
            return new VFVersion(1u, 1u, this.GetBuildDateTime(), "");
        }

        /// <summary>
        /// dcVoltage is appended only in DC mode and ignored in every other mode, so DC with 0.25
        /// sends ":CALibrate:OUTPut DC,0.25".
        /// </summary>
        public void SetAuxOutput(AuxOutputModeE mode, double dcVoltage)
        {
            string cmd = ":CALibrate:OUTPut " + mode.ToString();
            if (mode == AuxOutputModeE.DC)
            {
                cmd = cmd + "," + dcVoltage.ToString(CultureInfo.InvariantCulture);
            }

            this.SendCommand(cmd);
        }

        /// <summary>
        /// Has no Offline guard, and a reply that does not match an AuxOutputModeE name throws.
        /// </summary>
        public AuxOutputModeE GetAuxOutput()
        {
            string res = this.QueryString(":CALibrate:OUTPut?");

            return (AuxOutputModeE)Enum.Parse(typeof(AuxOutputModeE), res);
        }

        /// <summary>
        /// Hides all channels and shows only the test channel, then builds a vertical histogram
        /// over the visible time window. It polls the histogram minimum and maximum, centres the
        /// offset at their midpoint, sets the scale to the span divided by 5, and measures the
        /// upper and lower halves separately. The result is the average of the two half-window
        /// readings.
        /// </summary>
        protected double AutoscaleVertical(int channelNo, double initialVerticalScale)
        {
            double scopeAmplitudeMeasurement = 0.0;

            double scopeTimePosition = this.GetTimeBasePosition();
            double scopeTimeScale = this.GetTimeBaseScale();
            // The window spans ±5 divisions around the time position; a position of 0 with a scale
            // of 100 ps gives -500 ps to +500 ps.
            double lowerLimit = scopeTimePosition - 5.0 * scopeTimeScale;
            double upperLimit = scopeTimePosition + 5.0 * scopeTimeScale;

            ClearDisplay();
            // The display states are captured before the try block so the finally block can
            // restore every channel.
            bool[] displayStates = new bool[this.m_Channels.Length];
            for (int i = 0; i < m_Channels.Length; ++i)
            {
                displayStates[i] = m_Channels[i].GetDisplay();
                m_Channels[i].SetDisplay(false);
            }

            try
            {
                IVFAgDsoChannel testChannel = GetChannel(channelNo);
                testChannel.SetDisplay(true);
                testChannel.SetScale(initialVerticalScale);

                this.SetHistogramSource(HistogramSourceE.CHANnel, channelNo);
                this.SetHistogramAxis(HistogramAxisE.VERTical);
                // In every call in this method the first argument is the larger limit; an initial
                // scale of 0.1 gives +0.5 and -0.5.
                this.SetHistogramVerticalLimits(initialVerticalScale * 5.0, -initialVerticalScale * 5);
                this.SetHistogramHorizontalLimits(lowerLimit, upperLimit);

                this.ClearDisplay();
                this.Run();
                this.SetHistogramDisplay(true);

                double amplMin;
                double amplMax;

                // Reads every 2 s until both values are below 10, which this code treats as a
                // valid reading. The counter allows 11 reads, about 22 s, before it throws.
                int counter = 0;
                while (true)
                {
                    Thread.Sleep((int)(2000));
                    amplMin = GetHistogramMin();
                    amplMax = GetHistogramMax();
                    if (amplMin < 10 && amplMax < 10)
                    {
                        break;
                    }
                    else if (counter >= 10)
                    {
                        throw new Exception("Could not measure amplitude of signal.");
                    }
                    counter++;
                }

                // With a minimum of -0.2 and a maximum of 0.3, the offset becomes 0.05 and the
                // scale becomes 0.1.
                double initialOffset = (amplMax + amplMin) / 2;

                testChannel.SetScale((amplMax - amplMin) / 5);
                testChannel.SetOffset(initialOffset);

                counter = 0;
                double amplDataMax;
                double amplDataMin;
                while (true)
                {
                    // The upper window runs from the midpoint to 0.01 above the first maximum, so
                    // only the high part of the signal is counted.
                    SetHistogramVerticalLimits(amplMax + 0.01, initialOffset);

                    counter = 0;
                    while (true)
                    {
                        Thread.Sleep((int)(1000));
                        amplDataMax = GetHistogramMax();
                        if (amplDataMax < 10)
                        {
                            break;
                        }
                        else if (counter >= 10)
                        {
                            throw new Exception("Could not measure amplitude of Data signal.");
                        }
                        counter++;
                    }

                    // The lower window runs from the midpoint to 0.01 below the first minimum.
                    this.SetHistogramVerticalLimits(initialOffset, amplMin - 0.010);

                    counter = 0;
                    while (true)
                    {
                        Thread.Sleep((int)(1000));
                        amplDataMin = GetHistogramMin();
                        if (amplDataMin < 10)
                        {
                            break;
                        }
                        else if (counter >= 10)
                        {
                            throw new Exception("Could not measure amplitude of Data signal.");
                        }
                        counter++;
                    }

                    scopeAmplitudeMeasurement = (amplDataMax + amplDataMin) / 2;
                    break;
                }
            }

            catch (Exception e)
            {
                throw e;
            }

            finally
            {
                // Restores each channel's original display state, whether the measurement
                // succeeded or threw.
                for (int i = 0; i < m_Channels.Length; ++i)
                {
                    m_Channels[i].SetDisplay(displayStates[i]);
                }
            }

            return scopeAmplitudeMeasurement;
        }

        /// <summary>
        /// Waits three times the integration time, so 0.5 s gives 1500 ms; the cast to int
        /// truncates fractions of a millisecond. A mean above 1e9 is treated as "no valid signal":
        /// it is logged and thrown.
        /// </summary>
        public double MeasureVAmplitude(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            SendCommand(":MEAS:VAMP " + source);

            Thread.Sleep((int)(integrationTimeInSeconds * 1000 * 3));

            double readout = 0.0;

            // Mean of 1st result is taken even if it was out of limits
            readout = this.GetResult("V amptd", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+9)
            {
                this.Log(VFLogSeverityTypeE.Warning, "V amptd measurement failed. No valid signals were found.");
                throw new ApplicationException("V amptd measurement failed. No valid signals were found.");
            }

            return readout;
        }

        /// <summary>
        /// Adds no measurement, so it reads the "V amptd" result added by an earlier
        /// MeasureVAmplitude call. It clears the display and waits one integration time before
        /// reading.
        /// </summary>
        public double MeasureVAmplitudeRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            //Data for one eye can be partially garbled after the change in the signal switch.
            //Hence we wait until the success.
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double readout = 0.0;

            // Mean of 1st result is taken even if it was out of limits
            readout = this.GetResult("V amptd", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+9)
            {
                this.Log(VFLogSeverityTypeE.Warning, "V amptd measurement failed. No valid signals were found.");
                throw new ApplicationException("V amptd measurement failed. No valid signals were found.");
            }

            return readout;
        }

        /// <summary>
        /// When sourceB is NONE, the delta measurement is sent with one source. A mean above 1e9,
        /// or a standard deviation at or above maxStdDev, triggers one fallback direct :MEAS:DELT?
        /// query before the method gives up.
        /// </summary>
        public double MeasureSkew(ScopeSourceE sourceA, ScopeSourceE sourceB, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds, double maxStdDev)
        {
            SetMeasurementParameter(measurementSetup);

            if (sourceB == ScopeSourceE.NONE)
            {
                SendCommand(":MEAS:DELT " + sourceA);
            }
            else
            {
                SendCommand(":MEAS:DELT " + sourceA + ", " + sourceB);
            }

            Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            double skew = 0.0;
            ScopeMeasResult result = this.GetResult("Time", sourceA, sourceB);
            skew = result.Mean;

            if (skew > 1e+9 || result.StdDev >= maxStdDev)
            {
                skew = this.QueryDouble("Skew", ":MEAS:DELT? " + sourceA + ", " + sourceB);
                if (skew > 1e+9 || result.StdDev >= maxStdDev)
                {
                    throw new ApplicationException("Skew measurement failed. No valid signals were found.");
                }
            }

            return skew;
        }

        /// <summary>
        /// Passes 1e9 as maxStdDev, so only the mean test normally decides failure.
        /// </summary>
        public double MeasureSkew(ScopeSourceE sourceA, ScopeSourceE sourceB, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            return MeasureSkew(sourceA, sourceB, measurementSetup, integrationTimeInSeconds, 1e+9);
        }

        /// <summary>
        /// Reuses the delta measurement added by an earlier MeasureSkew call. It clears the
        /// display, waits and reads, with no fallback query and no standard-deviation check.
        /// </summary>
        public double MeasureSkewRepeated(ScopeSourceE sourceA, ScopeSourceE sourceB, double integrationTimeInSeconds)
        {
            ClearDisplay();

            Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            double skew = 0.0;
            skew = this.GetResult("Time", sourceA, sourceB).Mean;

            if (skew > 1e+9)
            {
                throw new ApplicationException("Skew measurement failed. No valid signals were found.");
            }

            return skew;
        }

        /// <summary>
        /// Unlike MeasureFallTime, it adds the measurement without clearing the display first.
        /// </summary>
        public double MeasureRiseTime(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            SendCommand(":MEAS:RIS " + source);

            Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            double readout = 0.0;
            readout = this.GetResult("Rise time", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+9)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Rise time measurement failed. No valid signals were found.");
                throw new ApplicationException("Rise time measurement failed. No valid signals were found.");
            }

            return readout;
        }

        /// <summary>
        /// Clears the display after applying the setup, so the statistics start with this
        /// measurement.
        /// </summary>
        public double MeasureFallTime(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            ClearDisplay();

            SendCommand(":MEAS:FALL " + source);

            Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            double readout = 0.0;
            readout = this.GetResult("Fall time", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+9)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Fall time measurement failed. No valid signals were found.");
                throw new ApplicationException("Fall time measurement failed. No valid signals were found.");
            }

            return readout;
        }

        /// <summary>
        /// Rejects only means above 1e20, because real frequencies can be above 1e9: a 2.5 GHz
        /// signal reads as 2.5e9, which the 1e9 test used by the other measurements would reject.
        /// </summary>
        public double MeasureFrequency(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            SendCommand(":MEASure:FREQuency " + source.ToString() + "," + direction.ToString());

            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double readout = 0.0;
            readout = this.GetResult("Frequency", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+20)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Frequency measurement failed. No valid signals were found.");
                throw new ApplicationException("Frequency measurement failed. No valid signals were found.");
            }

            return readout;
        }

        /// <summary>
        /// Reads the frequency measurement added by an earlier MeasureFrequency call. The direction
        /// argument is not used here.
        /// </summary>
        public double MeasureFrequencyRepeated(ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds)
        {
            ClearDisplay();

            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double readout = 0.0;
            readout = this.GetResult("Frequency", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+20)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Frequency measurement failed. No valid signals were found.");
                throw new ApplicationException("Frequency measurement failed. No valid signals were found.");
            }

            return readout;
        }

        /// <summary>
        /// direction selects the edge sent with the period command. Means above 1e9 are rejected,
        /// the same limit the time-based measurements use.
        /// </summary>
        public double MeasurePeriod(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            SendCommand(":MEASure:PERiod " + source.ToString() + "," + direction.ToString());

            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double readout = 0.0;
            readout = this.GetResult("Period", source, ScopeSourceE.NONE).Mean;

            if (readout > 1e+9)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Period measurement failed. No valid signals were found.");
                throw new ApplicationException("Period measurement failed. No valid signals were found.");
            }

            return readout;
        }
    }
}
