using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Activation;

using System.Security;
using System.Security.Permissions;

using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;

using TelbeRen.ValiFrame.Base;
using TelbeRen.VFAg16900AServer;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Class to create instances of the VFAg16900A Instrument.
    /// </summary>
    public class VFInstanceCreator : VFComponent
    {
        /// <summary>
        /// Create an instance of the VFAg16900A Instrument.
        /// </summary>
        /// <param name="instance">Return newly created instance by reference.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            // Nothing connects here; the instrument only talks to the server after Connect.
            instance = new VFAg16900A();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            instance.OnCreate();
            return true;
        }

        /// <summary>
        /// Create an instance of the VFAg16900A Instrument.
        /// </summary>
        /// <param name="instance">Return newly created instance by reference.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            // Builds exactly the same object as CreateInstance.
            instance = new VFAg16900A();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            instance.OnCreate();
            return true;
        }
    }

    /// <summary>
    /// The VFAg16900A Instrument. Normal .NET code, no COM needed.
    /// </summary>
    public class VFAg16900A : VFBaseInstrument
    {
        private IVFAg16900AServer m_Ag1600AServer = null;
        private TcpClientChannel m_Channel = null;

        /// <summary>
        /// Exposes the remote proxy without the Connected check the wrapper methods make. It is
        /// null until Connect reaches the proxy creation.
        /// </summary>
        public IVFAg16900AServer Ag1600AServer
        {
            get { return m_Ag1600AServer; }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public VFAg16900A() : base("Logic Analyzer")
        {
            m_model.Value = "16900A";
            m_company.Value = "Agilent Technologies";
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of the new instance.</param>
        public VFAg16900A(string name) : base(name)
        {
        }

        /// <summary>
        /// The version of the VFAg16900A instance.
        /// This is mostly used when saving the settings.
        /// </summary>
        /// <returns>The VFAg16900A version.</returns>
        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        /// <summary>
        /// Connect to the Logic Analyzer.
        /// </summary>
        /// <param name="address">Fully qualified address of the Logic Analyzer.</param>
        /// <param name="timeOut">TimeOut period for the instrument.</param>
        /// <param name="queryIdentity">Should the plugin instance query the identity before returning?</param>
        /// <param name="performReset">Reset the instrument before returning?</param>
        /// <exception cref="System.ApplicationException">Thrown when connection failed.</exception>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            try
            {
                // The channel name is fixed, so only one channel of this name can be registered in
                // the process at a time; Disconnect unregisters it so a later Connect can register
                // it again. Passing false registers it without channel security.
                m_Channel = new TcpClientChannel("VFAg16900AChannel", new BinaryClientFormatterSinkProvider());
                ChannelServices.RegisterChannel(m_Channel, false);

                string uri = "";
                if (address.Contains(":"))
                    uri = "tcp://" + address + "/VFAg16900AServer";
                else
                    uri = "tcp://" + address + ":9000/VFAg16900AServer";

                // GetObject only builds a proxy and does not contact the server, so a wrong
                // address or an unreachable server is not detected here.
                m_Ag1600AServer = (IVFAg16900AServer)Activator.GetObject(typeof(IVFAg16900AServer), uri);

                string idn = "";
                string rev = "";
                // This is the first real remote call, so it is where a failed connection actually
                // throws and reaches the catch below.
                m_Ag1600AServer.GetIdn(out idn, out rev);
                // Replaces the "16900A" set by the constructor with the identity string the
                // analyzer reports.
                m_model.Value = idn;
                m_instrumentRevision.Value = rev;

                // Set only after the identity query succeeded, so a failed Connect leaves the
                // instance disconnected.
                m_Connected = true;
            }
            catch (Exception e)
            {
                // Unregistering has its own try so that a failure there cannot hide the original
                // connection error thrown next.
                try
                {
                    ChannelServices.UnregisterChannel(m_Channel);
                }
                catch { };
                throw new ApplicationException("Could not connect to Logic Analyzer." + e.Message);
            }
        }

        /// <summary>
        /// Disconnect and release resources.
        /// </summary>
        /// <exception cref="System.ApplicationException">Thrown when disconnect failed.</exception>
        public override void Disconnect()
        {
            if (!Connected)
                return;

            // Cleared before unregistering, so even if unregistering throws, the instance stays
            // marked as disconnected and the wrapper methods below turn into no-ops.
            m_Connected = false;
            try
            {
                ChannelServices.UnregisterChannel(m_Channel);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Could not disconnect from Logic Analyzer.", e);
            }
        }

        /// <summary>
        /// Load the Configuration file
        /// </summary>
        /// <param name="configFile">Configuration file</param>
        public void LoadConfiguration(string configFile)
        {
            // Like the other wrappers, this does nothing when not connected instead of throwing.
            if (!Connected)
                return;

            // The current configuration is closed before the new one is sent and opened. If the
            // local file cannot be read, the exception comes after this close, leaving no
            // configuration open.
            Ag1600AServer.CloseConfig();
            // Only the file name is sent, with its directory removed, and the whole file is read
            // into memory. OpenConfig below uses the same bare name, so the two must stay in step.
            Ag1600AServer.SendConfig(Path.GetFileName(configFile), File.ReadAllBytes(configFile));
            Ag1600AServer.OpenConfig(Path.GetFileName(configFile));
        }

        /// <summary>
        /// Load the Configuration of the LA.
        /// </summary>
        /// <param name="filename">Configuration file</param>
        public void LoadConfigFromLA(string filename)
        {
            if (!Connected)
                return;

            Ag1600AServer.CloseConfig();
            // The file name is passed on as is, after the open configuration has been closed.
            Ag1600AServer.LoadConfigFromLA(filename);
        }

        /// <summary>
        /// Loads a (digital and/or analog) waveform into a pattern generator and/or analog generator/source module in the Logic Analyzer and configures the pattern generator timing.
        /// </summary>
        /// <param name="filename">Can specify any valid Windows file name.</param>
        /// <param name="number">The number (1, 2, ...) of the module.</param>
        /// <remarks>LA PROPERTIES: Logic Analyzer computer Properties: Second. Computer Name, Waveform directory. E3478A Timing/State Module Properties: Logical Number</remarks>
        public void LoadGeneratorFile(string filename, int number)
        {
            if (!Connected)
                return;

            Ag1600AServer.LoadGeneratorFile(filename, number);
        }

        /// <summary>
        /// Gets the data from the specified logic analyzer module in raw binary format supplied as a byte array
        /// </summary>
        /// <param name="laModuleNumber">The number (1, 2, ..	 ) of a timing/state analyzer module, from which data is to be fetched</param>
        /// <param name="startPos">The start position for the data (must be >= 0)</param>
        /// <param name="endPos">The End Position for the data (not to exceed the number of rows of the data set</param>
        /// <param name="numberBytesPerRow">The number of bytes in a chunk (byte[]) of data</param>
        /// <param name="numberRowsRet">The number of rows of data  returned</param>
        /// <returns>The raw data.</returns>
        /// <remarks>LA PROPERTIES: Logic Analyzer Configuration - Instruments and Displays</remarks>
        public byte[] GetRawData(int laModuleNumber, int startPos, int endPos, out int numberBytesPerRow, out int numberRowsRet)
        {
            // When not connected, both out values are zero and the data is null, so callers must
            // check for null before using the data.
            if (!Connected)
            {
                numberBytesPerRow = 0;
                numberRowsRet = 0;
                return null;
            }

            return Ag1600AServer.GetRawData(laModuleNumber, startPos, endPos, out numberBytesPerRow, out numberRowsRet);
        }

        /// <summary>
        /// Run the Logic Analyzer.
        /// </summary>
        public void Run()
        {
            if (!Connected)
                return;

            Ag1600AServer.Run();
        }

        /// <summary>
        /// Runs all digital pattern generator modules currently in the logic analyzer.
        /// </summary>
        /// <param name="runMode">Directs TestAndMeasurement.NET to run continuously or single-step through the pattern.</param>
        /// <remarks>PG PROPERTIES: Pattern Generator Properties.</remarks>
        public void RunGenerator(RunModeE runMode)
        {
            if (!Connected)
                return;

            // All generators are stopped first, so every module starts from the run below. The
            // single-module overload does not stop anything first.
            Ag1600AServer.StopGenerator();
            Ag1600AServer.RunGenerator(runMode);
        }

        /// <summary>
        /// Runs the designated digital pattern generator module currently in the logic analyzer.
        /// </summary>
        /// <param name="number">The number (1, 2, ...) of a pattern generator module.</param>
        /// <param name="runMode">Directs TestAndMeasurement.NET to run continuously or single-step through the pattern.</param>
        /// <remarks>PG PROPERTIES: Pattern Generator Properties.</remarks>
        public void RunGenerator(int number, RunModeE runMode)
        {
            if (!Connected)
                return;

            Ag1600AServer.RunGenerator(number, runMode);
        }

        /// <summary>
        /// Stops all the digital pattern generator modules installed in the logic analyzer.
        /// </summary>
        /// <remarks>PG PROPERTIES: Pattern Generator Properties.</remarks>
        public void StopGenerator()
        {
            if (!Connected)
                return;

            Ag1600AServer.StopGenerator();
        }

        /// <summary>
        /// Stops the specified digital pattern generator module.
        /// </summary>
        /// <param name="number">The number (1, 2, ...) of a pattern generator module.</param>
        /// <remarks>PG PROPERTIES: Pattern Generator Properties.</remarks>
        public void StopGenerator(int number)
        {
            if (!Connected)
                return;

            Ag1600AServer.StopGenerator(number);
        }

        /// <summary>
        /// Stops the logic analyzer acquisition and halts the pattern generator(s).
        /// </summary>
        public void Stop()
        {
            if (!Connected)
                return;

            Ag1600AServer.Stop();
        }

        /// <summary>
        /// Waits until a measurement completes or until the specified amount of time (provided in seconds) expires.
        /// </summary>
        /// <param name="seconds">The time, in seconds, to wait for confirmation from all instruments that their operations are complete.</param>
        public void WaitComplete(int seconds)
        {
            if (!Connected)
                return;

            Ag1600AServer.WaitComplete(seconds);
        }

        /// <summary>
        /// Gets one of four counters for the specified state or timing analyzer, and returns the value read at the time that the command is seen.
        /// </summary>
        /// <param name="moduleName">The modules logical-name (or alias).</param>
        /// <param name="counterNumber">The number of the counter (1, 2, 3, 4). </param>
        /// <returns>The counter value.</returns>
        public int GetCounter(string moduleName, CounterE counterNumber)
        {
            // Returns 0 when not connected, which cannot be told apart from a real counter value
            // of 0.
            if (!Connected)
                return 0;

            return Ag1600AServer.GetCounter(moduleName, counterNumber);
        }

        /// <summary>
        /// Gets all counters currently in the logic analyzer.
        /// </summary>
        /// <returns>The values of all the counters.</returns>
        public int[] GetCounters()
        {
            // Returns null when not connected, while GetCounter returns 0 in the same case.
            if (!Connected)
                return null;
           
            int[] counters;
            Ag1600AServer.GetCounters(out counters);

            return counters;
        }

        /// <summary>
        /// Sets the SATA product data rate. Note that if the conflicting data rate and device type are set to true the application will return the error "The product and device type are not compatible" and data will be garbage.
        /// </summary>
        /// <param name="port">The port of the N4219A module</param>
        /// <param name="dataRate">The SATA speed</param>
        public void SetN4219BDataRate(int port, SataSpeedE dataRate)
        {
            if (!Connected)
                return;

            Ag1600AServer.SetN4219BDataRate(port, dataRate);
        }

        /// <summary>
        /// Gets the SATA product data rate. Note that if the conflicting data rate and device type are set to true the application will return the error "The product and device type are not compatible" and data will be garbage.
        /// </summary>
        /// <param name="port">The port of the N4219A module</param>
        public SataSpeedE GetN4219BDataRate(int port)
        {
            // Returns the default enum value when not connected.
            if (!Connected)
                return default(SataSpeedE);

            return Ag1600AServer.GetN4219BDataRate(port);
        }

        /// <summary>
        /// Sets the SATA product sample point. <para/>
        /// A sample point is as a ratio of the data eye, i.e. a value of 0.5 represents 50% of the data eye and a good sampling position typically lies within 0.4 and 0.6. Note that if the conflicting data rate and device type are set to true the application will return the error "The product and device type are not compatible" and data will be garbage.
        /// </summary>
        /// <param name="port">The port of the N4219A module</param>
        /// <param name="deviceType">The sata type</param>
        /// <param name="samplePointUI">The sample point in UI</param>
        public void SetN4219BSamplePoint(int port, SataTypeE deviceType, double samplePointUI)
        {
            if (!Connected)
                return;

            Ag1600AServer.SetN4219BSamplePoint(port, deviceType, samplePointUI);
        }

        /// <summary>
        /// Gets the SATA product sample point. <para/>
        /// A sample point is as a ratio of the data eye, i.e. a value of 0.5 represents 50% of the data eye and a good sampling position typically lies within 0.4 and 0.6.
        /// </summary>
        /// <param name="port">The port of the N4219A module</param>
        /// <param name="deviceType">The sata type</param>
        public double SetN4219BSamplePoint(int port, SataTypeE deviceType)
        {
            // Returns 0.0 when not connected.
            if (!Connected)
                return 0.0;

            return Ag1600AServer.GetN4219BSamplePoint(port, deviceType);
        }
    }
}
