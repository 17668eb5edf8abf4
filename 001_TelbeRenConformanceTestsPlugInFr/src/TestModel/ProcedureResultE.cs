using LeCroy.ValiFrame;
using TelbeRen.ConformanceTestsPlugInFramework.UserInterface;
using System.Windows.Forms;
using LeCroy.ValiFrame.ProcessTest;
using Microsoft.Practices.Prism.Commands;
using TelbeRenPlugInData.AppSettings;
using TelbeRenPlugInData;
using TelbeRenPlugInData.Serialize;
using TelbeRenPlugInData.Datalog;
using static TelbeRenPlugInData.PlugInData;

namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel
{
    /// <summary>
    /// Outcomes of a test procedure. Passes and failures are each split into an offline and an
    /// online variant; NotRun is the default value of the type.
    /// </summary>
    public enum ProcedureResultE { NotRun,Incomplete,PassedOffline,PassedOnline,FailOffline,FailOnline};
}
