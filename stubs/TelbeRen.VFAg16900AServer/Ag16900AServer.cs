// Stands in for the 16900A logic analyser server program (runs on the analyser PC, not in any part).
// Published as "VFAg16900AServer" on a TCP remoting channel on 127.0.0.1 (or used in-process). It
// keeps what it is sent and answers from it: the identity given at creation, the open setup, the
// generator file and run state per module, the acquisition run state, the N4219B data rate and
// sample point per port. Counters and raw data are the capture state: there is no signal here, so
// they stay zero and empty unless Capture reports what was counted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace TelbeRen.VFAg16900AServer
{
    public class Ag16900AServer : MarshalByRefObject, IVFAg16900AServer
    {
        private readonly string m_Idn;
        private readonly string m_Rev;
        private readonly Dictionary<string, byte[]> m_SentConfigs = new Dictionary<string, byte[]>();
        private readonly Dictionary<int, string> m_GeneratorFiles = new Dictionary<int, string>();
        private readonly Dictionary<int, RunModeE> m_RunningGenerators = new Dictionary<int, RunModeE>();
        private readonly Dictionary<int, SataSpeedE> m_DataRates = new Dictionary<int, SataSpeedE>();
        private readonly Dictionary<string, double> m_SamplePoints = new Dictionary<string, double>();
        private readonly int[] m_Counters = new int[4];
        private TcpServerChannel m_Channel;

        public Ag16900AServer(string idn, string rev)
        {
            m_Idn = idn;
            m_Rev = rev;
        }

        /// <summary>The open setup: a sent file name or an analyser-side path; null when closed.</summary>
        public string Configuration { get; private set; }

        public bool Running { get; private set; }

        /// <summary>Serves this object at tcp://127.0.0.1:port/VFAg16900AServer.</summary>
        public void Publish(int port)
        {
            IDictionary properties = new Hashtable { { "name", "VFAg16900AServer" }, { "port", port }, { "bindTo", "127.0.0.1" } };
            m_Channel = new TcpServerChannel(properties, new BinaryServerFormatterSinkProvider());
            ChannelServices.RegisterChannel(m_Channel, false);
            RemotingServices.Marshal(this, "VFAg16900AServer");
        }

        public void Unpublish()
        {
            RemotingServices.Disconnect(this);
            ChannelServices.UnregisterChannel(m_Channel);
        }

        /// <summary>What the analyser counted in its capture: counter 1 bits, counter 2 errors.</summary>
        public void Capture(int bits, int errors)
        {
            m_Counters[0] = bits;
            m_Counters[1] = errors;
        }

        public string GetGeneratorFile(int module)
        {
            string file;
            return m_GeneratorFiles.TryGetValue(module, out file) ? file : null;
        }

        /// <summary>The run mode of a running generator module; null when it is stopped.</summary>
        public RunModeE? GetGeneratorRunMode(int module)
        {
            RunModeE mode;
            return m_RunningGenerators.TryGetValue(module, out mode) ? mode : (RunModeE?)null;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void GetIdn(out string idn, out string rev)
        {
            idn = m_Idn;
            rev = m_Rev;
        }

        public void CloseConfig()
        {
            Configuration = null;
        }

        public void SendConfig(string fileName, byte[] content)
        {
            m_SentConfigs[fileName] = content;
        }

        public void OpenConfig(string fileName)
        {
            if (!m_SentConfigs.ContainsKey(fileName))
                throw new FileNotFoundException("Setup file not found on the analyser.", fileName);
            Configuration = fileName;
        }

        public void LoadConfigFromLA(string path)
        {
            Configuration = path;
        }

        public void LoadGeneratorFile(string file, int module)
        {
            m_GeneratorFiles[module] = file;
        }

        public byte[] GetRawData(int module, int start, int end, out int bytesPerRow, out int rows)
        {
            bytesPerRow = 0;
            rows = 0;
            return new byte[0];
        }

        public void Run()
        {
            Running = true;
        }

        /// <summary>Stops the acquisition and halts the pattern generators.</summary>
        public void Stop()
        {
            Running = false;
            m_RunningGenerators.Clear();
        }

        /// <summary>Runs every generator module that has a file loaded.</summary>
        public void RunGenerator(RunModeE runMode)
        {
            foreach (int module in m_GeneratorFiles.Keys)
                m_RunningGenerators[module] = runMode;
        }

        public void RunGenerator(int module, RunModeE runMode)
        {
            m_RunningGenerators[module] = runMode;
        }

        public void StopGenerator()
        {
            m_RunningGenerators.Clear();
        }

        public void StopGenerator(int module)
        {
            m_RunningGenerators.Remove(module);
        }

        public void WaitComplete(int seconds)
        {
        }

        public int GetCounter(string moduleName, CounterE counter)
        {
            return m_Counters[(int)counter - 1];
        }

        public void GetCounters(out int[] counters)
        {
            counters = new int[] { m_Counters[0], m_Counters[1] };
        }

        public void SetN4219BDataRate(int port, SataSpeedE dataRate)
        {
            m_DataRates[port] = dataRate;
        }

        public SataSpeedE GetN4219BDataRate(int port)
        {
            SataSpeedE dataRate;
            m_DataRates.TryGetValue(port, out dataRate);
            return dataRate;
        }

        public void SetN4219BSamplePoint(int port, SataTypeE deviceType, double samplePointUI)
        {
            m_SamplePoints[port + " " + deviceType] = samplePointUI;
        }

        public double GetN4219BSamplePoint(int port, SataTypeE deviceType)
        {
            double samplePoint;
            m_SamplePoints.TryGetValue(port + " " + deviceType, out samplePoint);
            return samplePoint;
        }
    }
}
