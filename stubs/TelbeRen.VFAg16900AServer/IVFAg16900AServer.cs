// Stands in for the remoting contract of the 16900A logic analyser server (a program on the analyser
// PC, not in any part): the calls the VFAg16900A driver makes on "tcp://<host>:9000/VFAg16900AServer".
namespace TelbeRen.VFAg16900AServer
{
    public interface IVFAg16900AServer
    {
        void GetIdn(out string idn, out string rev);
        void CloseConfig();
        void OpenConfig(string fileName);
        void SendConfig(string fileName, byte[] content);
        void LoadConfigFromLA(string path);
        void LoadGeneratorFile(string file, int module);
        byte[] GetRawData(int module, int start, int end, out int bytesPerRow, out int rows);
        void Run();
        void Stop();
        void RunGenerator(RunModeE runMode);
        void RunGenerator(int module, RunModeE runMode);
        void StopGenerator();
        void StopGenerator(int module);
        void WaitComplete(int seconds);
        int GetCounter(string moduleName, CounterE counter);
        void GetCounters(out int[] counters);
        void SetN4219BDataRate(int port, SataSpeedE dataRate);
        SataSpeedE GetN4219BDataRate(int port);
        void SetN4219BSamplePoint(int port, SataTypeE deviceType, double samplePointUI);
        double GetN4219BSamplePoint(int port, SataTypeE deviceType);
    }
}
