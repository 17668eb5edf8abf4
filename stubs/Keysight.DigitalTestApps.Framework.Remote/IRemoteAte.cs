// Stands in for the remote API of the scope compliance application (Keysight
// DigitalTestApps.Framework.Remote, and the identical older Agilent Infiniium.AppFW.Remote; not
// served): the automation interface the application serves over .NET Remoting. Only the members
// ValiFrame's VFDvdFramework calls. Compiled once per namespace: AGILENT selects the Agilent names.
using System;
using System.IO;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    public interface IRemoteAte
    {
        string ApplicationName { get; }
        Version ApplicationVersion { get; }
        CustomPromptAction ConnectionPromptAction { get; set; }
        bool DebugMode { get; set; }
        bool SuppressMessages { get; set; }
        bool SuppressSimpleMessages { get; set; }
        bool SuppressDataInputMessages { get; set; }
        int[] SelectedTests { get; set; }
        bool Running { get; }
        bool SwitchMatrixOn { get; set; }
#if AGILENT
        TestInfo[] AvailableTests { get; }
        ConfigInfo[] ConfigsInfo { get; }
#else
        /// <summary>"Worst" keeps the worst result of each test, anything else its last one.</summary>
        string StoreMode { get; set; }
        /// <summary>"ConfigsInfo" gives ConfigInfo[], "TestsInfo" TestInfo[].</summary>
        object GetAllOptions(string name);
        object GetCurrentOptions(string name);
#endif
        void ExecuteArsl(string command);
        void SetConfig(string variable, string value);
        string GetConfig(string variable);
        void ClearAllResults();
        void SetInfiniiSimSettings(int channel, InfiniiSimOptions options);
        void NewProject(bool discardUnsaved);
        void NewProjectCustom(NewProjectOptions options);
        void OpenProject(string fullPath);
        void OpenProjectCustom(OpenProjectOptions options);
        void SaveProject(string fullPath);
        void SaveProjectCustom(SaveProjectOptions options);
        /// <summary>Runs the selected tests; returns when they are done.</summary>
        void Run();
        void Stop();
        ResultContainer GetResults();
        ResultContainer GetResultsCustom(ResultOptions options);
        FileStream GetRemoteFile(string fullPath);
        SwitchMatrixNormalizationMode SwitchMatrixGetPathNormMode(string port1, string port2);
        PrecisionProbeOptions SwitchMatrixGetPathPrecisionProbe(string port1, string port2);
        InfiniiSimOptions SwitchMatrixGetPathInfiniiSim(string port1, string port2);
        void SwitchMatrixSelectModeAuto(string model);
        void SwitchMatrixConnectToInstrument(int slot, string address);
    }

    public enum CustomPromptAction
    {
        PromptManually
    }

    public enum SwitchMatrixNormalizationMode
    {
        None,
        InfiniiSim,
        PrecisionProbe
    }
}
