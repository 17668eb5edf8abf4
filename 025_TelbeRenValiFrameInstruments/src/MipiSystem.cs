/*
 * Groups the instruments of one test setup and connects them in one of two modes, chosen by the
 * connection info passed to Connect. In AWG mode an array of waveform generators is reached
 * through HiSLIP addresses on one IP address. Otherwise the clock, high-speed data and low-power
 * data systems are connected, along with the optional arb, variable ISI and signal generators. The
 * DSO is connected in either mode. Connect stores the connection info, and Disconnect, BusLayout
 * and SetBusLayout read it later; it can also be saved to and loaded from a SOAP file.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Runtime.Serialization;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    public class MipiSystem
    {
        MipiParBERTConfigE m_ParBERTConfig;
        VFAg81200 m_ClockSystem;
        VFAg81200 m_HsDataSystem;
        VFAg81200 m_LpDataSystem;
        IVFSignalGenerator m_ClockSignalGenerator;
        IVFSignalGenerator m_DataSignalGenerator;
        IVFArb m_Arb;
        MipiSystemConnectionInfo m_ConnectionInfo;
        /// <summary>
        /// Stays null until Connect runs in AWG mode, so the Awg property returns null before that.
        /// </summary>
        IVFArb[] m_Awg = null;
        VFMiritroVariableIsi m_variableISI;
        VFAgDso m_Dso;
        bool m_Connected;

        public VFAg81200 ClockSystem
        {
            get { return m_ClockSystem; }
        }

        public VFAg81200 HsDataSystem
        {
            get { return m_HsDataSystem; }
        }

        public VFAg81200 LpDataSystem
        {
            get { return m_LpDataSystem; }
        }

        public IVFArb[] Awg
        {
            get
            {
                return m_Awg;
            }
        }

        public IVFArb Arb
        {
            get { return m_Arb; }
        }

        public IVFSignalGenerator ClockSignalGenerator
        {
            get { return m_ClockSignalGenerator; }
        }

        public IVFSignalGenerator DataSignalGenerator
        {
            get { return m_DataSignalGenerator; }
        }

        public VFMiritroVariableIsi VariableISI
        {
            get { return m_variableISI; }
        }

        public VFAgDso DSO
        {
            get { return m_Dso; }
        }

        public MipiSystemConnectionInfo ConnectionInfo
        {
            get { return m_ConnectionInfo; }
            set { m_ConnectionInfo = value; }
        }

        public MipiParBERTConfigE ParBERTConfig
        {
            get { return m_ParBERTConfig; }
            set { m_ParBERTConfig = value; }
        }

        public MipiBusLayout BusLayout
        {
            // Builds a new layout on each read. Without MultiBus it describes a single active bus
            // whose lane count is Channels; for example, Channels = 4 gives Active {true} and
            // NumberOfLanes {4}.
            get
            {
                if (m_ConnectionInfo.MultiBus)
                {
                    MipiBusLayout busLayout = new MipiBusLayout();
                    busLayout.Parse(m_ConnectionInfo.BusLayout);
                    return busLayout;
                }
                else
                {
                    MipiBusLayout busLayout = new MipiBusLayout();
                    busLayout.Active = new bool[] { true };
                    busLayout.NumberOfLanes = new int[] { m_ConnectionInfo.Channels };
                    return busLayout;
                }
            }
        }

        public void SetBusLayout(string busLayout)
        {
            // Changes only the stored string; the next BusLayout read parses it if MultiBus is
            // set.
            m_ConnectionInfo.BusLayout = busLayout;
        }

        /// <summary>
        /// Creates default instrument objects so the properties are not null before Connect.
        /// ParBERT-mode Connect replaces the three systems and the signal generators with new
        /// objects, but it keeps m_Arb, m_variableISI and m_Dso.
        /// </summary>
        public MipiSystem()
        {
            m_ClockSystem = new VFAg81200();
            m_HsDataSystem = new VFAg81200();
            m_LpDataSystem = new VFAg81200();
            m_ClockSignalGenerator = new VFAgE4438C();
            m_DataSignalGenerator = new VFAgE4438C();
            m_Arb = new VFAg81150A();
            m_variableISI = new VFMiritroVariableIsi();
            m_Dso = new VFAgDso();
        }

        public bool Connected
        {
            get { return m_Connected; }
        }

        public void Connect(MipiSystemConnectionInfo msci)
        {
            // While connected, a second call is ignored and its connection info is not stored, so
            // Disconnect must run before connecting with new settings.
            if (m_Connected) return;
            m_ConnectionInfo = msci;

            if (m_ConnectionInfo.AwgMode)
            {
                // nmax is how many leading slots of m_Awg are tried. The default of 2 survives
                // only when Channels is outside 1 to 4 in the non-M8190A branch.
                int nmax = 2;
                if (m_ConnectionInfo.ParBERTConfig == MipiParBERTConfigE.M8190A)
                {
                    m_Awg = new IVFArb[5];
                    m_Awg[0] = new VFAgM8190A();
                    m_Awg[1] = new VFAgM8190A();
                    m_Awg[2] = new VFAgM8190A();
                    m_Awg[3] = new VFAgM8190A();
                    m_Awg[4] = new VFAgM8190A();
                    // One slot per channel plus one; for example, Channels = 4 gives nmax = 5,
                    // which covers all five slots.
                    nmax = m_ConnectionInfo.Channels + 1;
                }
                else
                {
                    m_Awg = new IVFArb[4];
                    // Slot 0 takes a different model when more than one channel is used or the
                    // clock is kept separate.
                    if (m_ConnectionInfo.Channels > 1 || m_ConnectionInfo.KeepClockSepatarted)
                    {
                        m_Awg[0] = new VFAgM8197A();
                    }
                    else
                    {
                        m_Awg[0] = new VFAgM8195A();
                    }
                    m_Awg[1] = new VFAgM8195A();
                    m_Awg[2] = new VFAgM8195A();
                    m_Awg[3] = new VFAgM8195A();
                    // For example, Channels = 3 with KeepClockSepatarted gives 4 slots; without
                    // it, 3 slots.
                    switch (m_ConnectionInfo.Channels)
                    {
                        case 1:
                            nmax = m_ConnectionInfo.KeepClockSepatarted ? 3 : 1;
                            break;
                        case 2:
                            nmax = 3;
                            break;
                        case 3:
                            nmax = m_ConnectionInfo.KeepClockSepatarted ? 4 : 3;
                            break;
                        case 4:
                            nmax = 4;
                            break;
                    }
                }

                for (int n = 0; n < nmax; n++)
                {
                    // A slot is connected only if a non-empty HiSLIP entry exists at its index.
                    // Missing entries are skipped without error, so the system still ends up
                    // marked connected.
                    if (m_ConnectionInfo.AwgHiSlip != null && m_ConnectionInfo.AwgHiSlip.Length > n
                        && !String.IsNullOrEmpty(m_ConnectionInfo.AwgHiSlip[n]))
                    {
                        // Builds a VISA TCPIP resource string from the shared IP address and this
                        // slot's HiSLIP name; each connect waits up to 15 seconds.
                        string address = "TCPIP0::" + m_ConnectionInfo.AwgIpAddress + "::" + m_ConnectionInfo.AwgHiSlip[n] + "::INSTR";
                        m_Awg[n].Connect(address, new TimeSpan(0, 0, 15), false, false);
                    }
                }
            }
            else
            {
                // Init Parbert
                m_ClockSystem = new VFAg81200();
                // All three systems use the same ParBERT host and differ only by system name.
                m_ClockSystem.SystemName = msci.ClockBertSystem;
                m_ClockSystem.ServerName = msci.ParBertHost;
                m_ParBERTConfig = msci.ParBERTConfig;
                m_ClockSystem.Connect();

                if (m_ConnectionInfo.DataSameAsClock)
                {
                    // Both fields then refer to the same object, so changes made through
                    // HsDataSystem also apply to ClockSystem.
                    m_HsDataSystem = m_ClockSystem;
                }
                else
                {
                    m_HsDataSystem = new VFAg81200();
                    m_HsDataSystem.SystemName = msci.HsDataBertSystem;
                    m_HsDataSystem.ServerName = msci.ParBertHost;
                    m_HsDataSystem.Connect();
                }

                m_LpDataSystem = new VFAg81200();
                m_LpDataSystem.SystemName = msci.LpDataBertSystem;
                m_LpDataSystem.ServerName = msci.ParBertHost;
                m_LpDataSystem.Connect();

                // Connect Arb
                if (msci.ArbAvailable)
                {
                    // Uses the arb object created in the constructor rather than a new one, with a
                    // 2-second timeout.
                    m_Arb.Connect(msci.ArbGenerator, new TimeSpan(0, 0, 2), false, false);
                }

                // Connect Variable ISI
                if (msci.UseVariableISI)
                {
                    m_variableISI.Offline = false;
                    m_variableISI.Connect(msci.VariableISI, new TimeSpan(0, 0, 2), false, false);
                }
                // Connect Clock Generator
                if (msci.ClockSignalGeneratorAvailable)
                {
                    m_ClockSignalGenerator = new VFAgE4438C();
                    m_ClockSignalGenerator.Address = msci.ClockSignalGenerator;
                    m_ClockSignalGenerator.Connect(msci.ClockSignalGenerator, new TimeSpan(0, 0, 5), false, true);
                }
                // Connect Data Generator
                if (msci.DataSignalGeneratorAvailable && m_ConnectionInfo.ParBERTConfig != MipiParBERTConfigE.NoParBERT)
                {
                    m_DataSignalGenerator = new VFAgE4438C();
                    m_DataSignalGenerator.Address = msci.DataSignalGenerator;
                    m_DataSignalGenerator.Connect(msci.DataSignalGenerator, new TimeSpan(0, 0, 5), false, true);
                }
            }

            // Connect DSO
            if (msci.DsoAvailable)
            {
                // The DSO is connected in both modes, with a longer 30-second timeout.
                m_Dso.Connect(msci.Dso, new TimeSpan(0, 0, 30), false, false);
            }

            // Set only if every connect above returned. A failure partway leaves the earlier
            // instruments connected while Connected stays false.
            m_Connected = true;
        }

        public void Disconnect()
        {
            // Only NullReferenceException and ApplicationException are swallowed, and the
            // instruments after the failing one are not disconnected.
            if (m_Connected)
            {
                try
                {
                    if (m_ConnectionInfo.AwgMode)
                    {
                        if (m_Dso != null && m_Dso.Connected)
                            m_Dso.Disconnect();

                        // Loops Channels + 1 slots of the current connection info rather than the
                        // nmax used in Connect, so bounds and null checks guard each slot.
                        for (int n = 0; n < m_ConnectionInfo.Channels + 1; n++)
                        {
                            if (m_Awg.Length > n && m_Awg[n] != null && m_Awg[n].Connected)
                                m_Awg[n].Disconnect();
                        }
                    }
                    else
                    {
                        if (m_ClockSystem != null && m_ClockSystem.Connected)
                            m_ClockSystem.Disconnect();
                        if (m_HsDataSystem != null && m_HsDataSystem.Connected)
                            m_HsDataSystem.Disconnect();
                        if (m_LpDataSystem != null && m_LpDataSystem.Connected)
                            m_LpDataSystem.Disconnect();

                        // The optional instruments are chosen by their Available flags, not by a
                        // Connected check, unlike the systems above.
                        if (m_ConnectionInfo.ArbAvailable)
                            m_Arb.Disconnect();
                        if (m_ConnectionInfo.ClockSignalGeneratorAvailable)
                            m_ClockSignalGenerator.Disconnect();
                        if (m_ConnectionInfo.DataSignalGeneratorAvailable)
                            m_DataSignalGenerator.Disconnect();
                        if (m_ConnectionInfo.ArbAvailable)
                            m_Arb.Disconnect();
                    }
                }
                catch (System.NullReferenceException)
                {
                }
                catch (ApplicationException)
                {
                }
            }
            // Reset even when a caught exception cut the disconnection short, so a later Connect
            // runs in full again.
            m_Connected = false;
        }

        public void SaveConnectionInfo(string filename)
        {
            try
            {
                // Creates the target directory if it is missing, so a new path can be saved to
                // directly.
                if (!Directory.Exists(new FileInfo(filename).DirectoryName))
                {
                    Directory.CreateDirectory(new FileInfo(filename).DirectoryName);
                }

                SoapFormatter formatter = new SoapFormatter();
                // FileMode.Create overwrites an existing file.
                FileStream stream = new FileStream(filename, FileMode.Create);
                try
                {
                    formatter.Serialize(stream, m_ConnectionInfo);
                }
                catch (SerializationException e)
                {
                    Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                    // Serialization errors are logged and rethrown. File errors are IOExceptions,
                    // which the outer catch swallows, so they fail without notice.
                    throw;
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
            }
        }

        public void LoadConnectionInfo(string filename)
        {
            try
            {
                // A missing file raises an IOException, which is swallowed, so m_ConnectionInfo
                // keeps its previous value.
                FileStream stream = new FileStream(filename, FileMode.Open);
                try
                {
                    SoapFormatter formatter = new SoapFormatter();
                    // The selector is built from the types that are expected in the file: the
                    // connection info itself and its enum, string, string array, double, int and
                    // bool members.
                    formatter.SurrogateSelector = new SettingTypeFilter(typeof(MipiSystemConnectionInfo), typeof(MipiParBERTConfigE), typeof(string[]), typeof(string), typeof(double), typeof(int), typeof(bool));
                    // Replaces the whole connection info but does not reconnect; instruments
                    // already connected keep their old settings until Disconnect and Connect.
                    m_ConnectionInfo = (MipiSystemConnectionInfo)formatter.Deserialize(stream);
                }
                catch (SerializationException e)
                {
                    Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    throw;
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
