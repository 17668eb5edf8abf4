/*
 * Enumerates procedure results, with pass and fail each split into offline and online variants.
 */
using TelbeRen.ConformanceTestsPlugInFramework.UserInterface;
using System.Windows.Forms;
using Microsoft.Practices.Prism.Commands;

namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel
{
    /// <summary>
    /// NotRun is zero, so it is the default value.
    /// </summary>
    public enum ProcedureResultE { NotRun,Incomplete,PassedOffline,PassedOnline,FailOffline,FailOnline};
}
