using TelbeRen.ValiFrame.ValiFrameRemote;

namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel
{
    /// <summary>
    /// Opens a procedure dialog as a view of the host shell. Keeps the WPF side out of
    /// TestModuleAbstractionLayer, so a run also works where no WPF is there.
    /// </summary>
    public interface IDialogHost
    {
        void OpenInteraction(string viewName, VFDialogInformation dialogInformation);
    }
}
