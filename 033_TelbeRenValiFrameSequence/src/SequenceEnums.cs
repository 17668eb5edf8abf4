using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>
    /// Defines set of sequence node icon types.
    /// </summary>    
    public enum SequenceIconType
    {
        /// <summary>The latest procedure run on the target passed</summary>
        ProcedurePassed
        ,
        /// <summary>Some procedure runs within the history timespan passed</summary>
        ProcedurePassedHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were uncertain</summary>
        ProcedurePassedButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were incomplete</summary>
        ProcedurePassedButIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but failed</summary>
        ProcedurePassedButFailedHistory
        ,
        /// <summary>The latest procedure run on the target passed but were uncertain</summary>
        ProcedureLastRunPassedButUncertainHistory
        ,
        /// <summary>The latest procedure run on the target passed but were incomplete</summary>
        ProcedureLastRunPassedButIncompleteHistory
        ,
        /// <summary>The latest procedure run on the target passed but were failed</summary>
        ProcedureLastRunPassedButFailedHistory
        ,
        /// <summary>The latest procedure run on the target failed</summary>
        ProcedureFailed
        ,
        /// <summary>Some procedure runs within the history timespan failed</summary>
        ProcedureFailedHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but were uncertain</summary>
        ProcedureFailedButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but were incomplete</summary>
        ProcedureFailedButIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but passed</summary>
        ProcedureFailedButPassedHistory
        ,
        /// <summary>The latest procedure run on the target failed but were uncertain</summary>
        ProcedureLastRunFailedButUncertainHistory
        ,
        /// <summary>The latest procedure run on the target failed but were incomplete</summary>
        ProcedureLastRunFailedButIncompleteHistory
        ,
        /// <summary>The latest procedure run on the target failed but passed</summary>
        ProcedureLastRunFailedButPassedHistory
        ,
        /// <summary>The latest procedure run on the target was incomplete</summary>
        ProcedureIncomplete
        ,
        /// <summary>Some procedure runs within the history timespan were incomplete</summary>
        ProcedureIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan were incomplete but were uncertain</summary>
        ProcedureIncompleteButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan were incomplete but failed</summary>
        ProcedureIncompleteButFailedHistory
        ,
        /// <summary>Some procedure runs within the history timespan were incomplete but passed</summary>
        ProcedureIncompleteButPassedHistory
        ,
        /// <summary>The latest procedure run on the target was incomplete but were uncertain</summary>
        ProcedureLastRunIncompleteButUncertainHistory
        ,
        /// <summary>The latest procedure run on the target was incomplete but failed</summary>
        ProcedureLastRunIncompleteButFailedHistory
        ,
        /// <summary>The latest procedure run on the target was incomplete but passed</summary>
        ProcedureLastRunIncompleteButPassedHistory
        ,
        /// <summary>The procedure has not been run, either on the whole target or on one or more procedure targets</summary>
        ProcedureNotRun
        ,
        /// <summary>Product not configured</summary>
        ProductNotConfigured
        ,
        /// <summary>Product has not been run on one or more targets</summary>
        ProductNotRun
        ,
        /// <summary>Product has been run on all targets, all passed</summary>
        ProductPassed
        ,
        /// <summary>Product has been run on all targets, some incomplete</summary>
        ProductIncomplete
        ,
        /// <summary>One or more steps in the procedure subset has not been run on the target</summary>
        ProcedureSubsetNotRun
        ,
        /// <summary>One or more steps in the procedure subset has been run and are all PASSED on the target</summary>
        ProcedureSubsetPassed
        ,
        /// <summary>One or more steps in the procedure subset has been run and are all PASSED and one or more INCOMPLETE</summary>
        ProcedureSubsetIncomplete
        ,
        /// <summary>
        /// One or more steps in the procedure subset that are PASSED but are uncertain
        /// </summary>
        ProcedureSubsetPassedButUncertainHistory
        ,
        /// <summary>
        /// A procedure is running on the target
        /// </summary>
        ProcedureRunning
        ,
        /// <summary>Icon for generic procedure, browser context menu, arrow up</summary>
        Procedure
        ,
        /// <summary>Some procedure runs within the history timespan passed, but the runs were too old to count</summary>
        ProcedurePassedButTooOld
        ,
        /// <summary>Some procedure runs within the history timespan failed, but the runs were too old to count</summary>
        ProcedureFailedButTooOld
        ,
        /// <summary>Some procedure runs within the history timespan are incomplete, but the runs were too old to count</summary>
        ProcedureIncompleteButTooOld
        ,
        /// <summary>Icon that represents a white area in the tree.</summary>
        White,
        /// <summary>Some procedure runs within the history timespan passed, but the runs are offline runs</summary>
        ProcedurePassedOfflineHistory
    }

    /// <summary>
    /// Defines sequence target states
    /// </summary>
    public enum SequenceTargetStateE
    {
        /// <summary>The selected sequence target has passed (the latest result is passed)</summary>
        Passed
        ,
        /// <summary>The selected sequence target has failed (the latest result is failed)</summary>
        Failed
        ,
        /// <summary>The selected sequence target is incomplete (the latest result is incomplete)</summary>
        Incomplete
        ,
        /// <summary>The selected sequence target has not been run</summary>
        NotRun
        ,
        /// <summary>Some procedure runs within the history timespan passed</summary>
        PassedHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were uncertain</summary>
        PassedButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were incomplete</summary>
        PassedButIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but failed</summary>
        PassedButFailedHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were uncertain</summary>
        LastRunPassedButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were incomplete</summary>
        LastRunPassedButIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed but were failed</summary>
        LastRunPassedButFailedHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed</summary>        
        FailedHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but were uncertain</summary>
        FailedButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but were incomplete</summary>
        FailedButIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but passed</summary>
        FailedButPassedHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but were uncertain</summary>
        LastRunFailedButUncertainHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but were incomplete</summary>
        LastRunFailedButIncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan failed but passed</summary>
        LastRunFailedButPassedHistory
        ,
        /// <summary>Some procedure runs within the history timespan were incomplete</summary>
        IncompleteHistory
        ,
        /// <summary>Some procedure runs within the history timespan were incomplete but were uncertain</summary>
        IncompleteButUncertainHistory
        ,
        ///<summary>Some procedure runs within the history timespan were incomplete but failed</summary>
        IncompleteButFailedHistory
        ,
        ///<summary>Some procedure runs within the history timespan were incomplete but passed</summary>
        IncompleteButPassedHistory
        ,
        /// <summary>The latest procedure was incomplete but were uncertain</summary>
        LastRunIncompleteButUncertainHistory
        ,
        ///<summary>The latest procedure was incomplete but failed</summary>
        LastRunIncompleteButFailedHistory
        ,
        ///<summary>The latest procedure was incomplete but passed</summary>
        LastRunIncompleteButPassedHistory
        ,
        /// <summary>Some procedure runs within the history timespan passed, but the runs were too old to count</summary>
        PassedButTooOld,
        /// <summary>Some procedure runs within the history timespan failed, but the runs were too old to count</summary>
        FailedButTooOld,
        /// <summary>Some procedure runs within the history timespan are incomplete, but the runs were too old to count</summary>
        IncompleteButTooOld
        ,Running,
        /// <summary>
        /// Some procedures were run in offline mode within the history timespan
        /// </summary>
        PassedOfflineHistory
    }

    /// <summary>
    /// Defines if a certificate is associated with the procedure certificate node and type of certificate.
    /// </summary>
    public enum TypeOfCertificate
    {
        /// <summary>Procedure certificate node is associated with no certificate</summary>
        NoCertificate
        ,
        /// <summary>Procedure certificate node is associated with one or more CoC</summary>
        COC
        ,
        /// <summary>Procedure certificate node is associated with an FTC</summary>
        FTC
    }

    /// <summary>
    /// Defines step parameters.
    /// </summary>
    public enum StepParameterE
    {
        /// <summary>Defines number of steps in step node.</summary>
        NumberOfSteps,
        /// <summary>Defines step size in step node.</summary>
        StepSizeOrFactor
    }

    /// <summary>
    /// Defines station node delegate.
    /// </summary>
    /// <param name="station">Station to which delegate relates.</param>
    public delegate void StationDelegate(VFStation station);
}
