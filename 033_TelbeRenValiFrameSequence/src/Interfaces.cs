using System;
using System.Collections.Generic;
using Microsoft.Win32;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>
    /// Implemented outside the station and used by GetConnection to build a connection setup for a
    /// name not yet in its list.
    /// </summary>
    public interface IVFConnectionProvider
    {
        /// <summary>
        /// Creates a connection setup object for the given link
        /// </summary>
        /// <param name="connection">The connection name.</param>
        /// <returns>The new connection setup.</returns>
        VFConnectionSetup CreateConnectionSetup(string connection);
    }

    public interface IVFProductInfo
    {
        /// <summary>
        /// Gets the list of assembies which are part of this product.
        /// </summary>
        /// <value>The list of assemblies.</value>
        VFObjectList AssyList { get; }

        /// <summary>
        /// Gets the list of bungee product numbers associated to this product.
        /// </summary>
        /// <value>The list of bungee product numbers.</value>
        VFStringArray1D BungeeProductNumberList { get; }

        /// <summary>
        /// Gets the type of the certificate which is issued at the end of the product test.
        /// </summary>
        /// <value>Type of the certificate.</value>
        TypeOfCertificate CertificateType { get; }

        /// <summary>
        /// Gets/sets some additional comment for this product.
        /// </summary>
        /// <value>The comment.</value>
        string Comment { get; set; }
        /// <summary>
        /// Gets/sets the contract manufacturer id.
        /// </summary>
        /// <value>The contract manufacturer id.</value>
        string ContractManufacturerID { get; set; }

        /// <summary>
        /// Gets the creation date.
        /// </summary>
        /// <value>The creation date.</value>
        DateTime CreationDate { get; }
        /// <summary>
        /// Gets the date of the last change.
        /// </summary>
        /// <value>The date of the last change.</value>
        DateTime LastChangeDate { get; }
        /// <summary>
        /// Gets the final production date.
        /// </summary>
        /// <value>The final production date.</value>
        DateTime FinalProductionDate { get; }
        /// <summary>
        /// Gets the initial issue date.
        /// </summary>
        /// <value>The initial issue date.</value>
        DateTime IssueDate { get; }
        /// <summary>
        /// Gets the documentation reference of the product.
        /// </summary>
        /// <value>The documentation reference.</value>
        string DocumentationReference { get; }
        /// <summary>
        /// Gets the options of the product.
        /// </summary>
        /// <value>The options of the produc.</value>
        VFStringArray1D Option { get; }

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        /// <value>The product name.</value>
        string ProductDescription { get; }

        /// <summary>
        /// Gets the serial number of the product name.
        /// </summary>
        /// <value>The serial number of the product name.</value>
        int ProductID { get; }

        /// <summary>
        /// Gets the production id associated to this product.
        /// </summary>
        /// <value>The production id.</value>
        int ProductionID { get; }

        /// <summary>
        /// Gets/sets the number of the product.
        /// </summary>
        /// <value>The number of the product.</value>
        string ProductNumber { get; set; }

        /// <summary>
        /// Gets/sets the serial number of the product
        /// </summary>
        /// <value>The serial number of the product.</value>
        string SerialNumber { get; set; }

        /// <summary>
        /// Gets the list of key/value pairs of custom properties.
        /// </summary>
        /// <value>List of key/value pairs of custom properties.</value>
        System.Collections.Hashtable ProductProperties { get; }

        /// <summary>
        /// Gets/sets the software version.
        /// </summary>
        /// <value>The software version.</value>
        string SoftwareVersion { get; set; }

        /// <summary>
        /// Gets the control mask.
        /// The control mask is a bit mask with following bits:
        ///   0: 1 = Final control
        /// </summary>
        /// <value>The control mask.</value>
        int ControlMask { get; }            
    }

    /// <summary>
    /// The core interface of ValiFrame. It provides access for the adding of procedures to <see cref="VFProduct"/> objects once a test sequence is configured
    /// by ValiFrame.
    /// In principle, ValiFrame creates at start up a <see cref="VFProduct"/> object that is used for the complete test process. Now <see cref="VFProduct"/>
    /// objects have a structure of their own. In order to have the infrastructure to setup a complete test sequence a <see cref="VFProduct"/> objects are build of
    /// <see cref="VFProductProcedureSubset"/> objects that themselves can contain two <see cref="VFProcedure"/> instances: The main procedure and a fail procedure. At 
    /// test time the main procedure is executed. Whether a test entity has passed the main procedure or not determines if also the fail procedure needs to be executed.
    /// For this purpose has the class <see cref="VFProduct"/> a property <see cref="VFProduct.CurrentProcedureSetIndex"/> which simply determines which procedure is
    /// currently handled by <see cref="VFSequencer"/>.
    /// Let us consider a small example how a product looks like internally:
    /// Assume <see cref="IVFProduct"/> myProduct is a pointer to a <see cref="VFProduct"/> object that is handled by ValiFrame.
    /// What is stored in myProduct is represented by the following statements:
    /// myProduct.CurrentProcedureSetIndex = 0
    /// myProduct[0][0].Name = VFCheckIn
    /// myProduct[0][0].FailProcedure.Name = VFCheckInFailProcedure
    /// 
    /// myProduct.CurrentProcedureSetIndex = 1
    /// myProduct[1][0].Name = VFCheckTemperature
    /// myProduct[1][0].FailProcedure.Name = VFCheckTemperatureFailProcedure
    /// 
    /// myProduct.CurrentProcedureSetIndex = 2
    /// myProduct[0][0].Name = VFMeasureVoltage1
    /// myProduct[0][0].FailProcedure.Name = VFMeasureVoltage1FailProcedure
    /// myProduct[1][0].Name = VFMeasureVoltage2
    /// myProduct[1][0].FailProcedure.Name = VFMeasureVoltage2FailProcedure
    /// myProduct[2][0].Name = VFMeasureVoltage3
    /// myProduct[2][0].FailProcedure.Name = VFMeasureVoltage3FailProcedure
    /// 
    /// myProduct.CurrentProcedureSetIndex = 3
    /// myProduct[3][0].Name = VFCheckOut
    /// myProduct[3][0].FailProcedure.Name = VFCheckOutFailProcedure
    /// 
    /// The sequence you have seen is as follows when testing a product:
    /// 1) myProduct is connected to VFSequencer and VFSequencer is started
    /// 2) VFSequencer starts at myProduct.CurrentProcedureSetIndex = 0 to run procedure myProduct[0][0] called VFCheckIn
    /// 3) If the test procedure is successful ("passes") the property myProduct[0][0].Result is set to ProcedureResultType.Passed and VFSequencer proceeds with
    ///    myProduct.CurrentProcedureSetIndex = 1 
    ///    Otherwise myProduct[0][0].Result is set to ProcedureResultType.Failed and myProduct[0][0].FailProcedure is executed.
    /// 4) Step 2 and 3 are repeated until VFSequencer has run through the entire procedure chain of myProduct. This finally means that procedure passed!
    /// 
    /// Important notice: Whenever a procedure passes or fails, the <see cref="VFProductProcedureSubset"/> which contains the procedures is directly connected
    /// to the result stored in the <see cref="VFProductInfo"/> object that <see cref="VFSequencer"/> creates during the test of a product which typically is
    /// stored in a database table or file. That is why the entire product test is recorded, even in case of aborted test sequences.
    /// Note that a product procedure subset can only change the result once during a sequence! It is allowed that a procedure is executed more than once during
    /// a test by <see cref="VFSequencer"/>. This is the case if e.g. if repetitions are used. In such a case it is e.g. possible that the first execution of a
    /// procedure passes and the last execution fails. Already during the first execution the product procedure subset passes due to the passed procedure and does not
    /// react on a failed execution during the last iteration.
    /// </summary>
    public interface IVFProduct
    {
        /// <summary>
        /// Adds a new procedure set to this product.
        /// </summary>
        /// <param name="name">Name of the new procedure set.</param>
        /// <returns>The newly added procedure subset.</returns>
        VFProcedureSubset AddProcedureSet(string name);

        /// <summary>
        /// Gets the procedure sets added to this product.
        /// </summary>
        /// <value>The procedure sets added to this product.</value>
        VFBidirectionalLinkedList ProcedureSets { get; }

        /// <summary>
        /// Gets product information like creation date, product description, product identification or other technical details of the product.
        /// </summary>
        /// <value>Product information object.</value>
        VFProductInfo ProductInfo { get; }
        /// <summary>
        /// Gets/sets the current procedure set index.
        /// </summary>
        /// <value>The current procedure set index.</value>
        int CurrentProcedureSetIndex { get; set; }          

        /// <summary>
        /// Gets/sets the serial number of the product.
        /// </summary>
        /// <value>The serial number of the product.</value>
        string ProductNumber { get; set; }
    }

    public interface IVFProductConfigurator
    {
        /// <summary>
        /// Adds a procedure to the named tree; the overload with a position places it at that
        /// index.
        /// </summary>
        bool AddProcedure(VFProcedure procedure, string tree);
        bool AddProcedure(VFProcedure procedure, string tree, int pos);
        bool CreateTree(string tree, int pos);
        string GetProductProperty(string name);
    }

    public interface IVFSequenceInfo
    {
        /// <summary>
        /// Identifier of a sequence run, used to group procedure results.
        /// </summary>
        int SequenceID { get; set; }

        /// <summary>
        /// Gets/sets the current label.
        /// </summary>
        /// <value>User Label.</value>
        string UserLabel { get; set; }

        VFRuntimeInfo RuntimeInfo { get; set; }

        /// <summary>
        /// Name/value pairs such as the climate-chamber parameters that
        /// UpdateTemperatureAndHumidity builds.
        /// </summary>
        VFString[] UserParameter { get; set; }

    }

    public interface IVFAssyInfo
    {
        int AssyID { get; set; }
        /// <summary>
        /// Marks an assembly record that stands for no physical part.
        /// </summary>
        bool VirtualAssy { get; set; }
        string AssyNumber { get; set; }
        string AssySerialNumber { get; set; }
        string Comment { get; set; }
    }

    public interface IVFRuntimeInfo
    {
        int RuntimeID { get; set; }
        int StationID { get; set; }
        string UserName { get; set; }
        string TestSoftwareVersion { get; set; }
    }

    public interface IVFReportCreator
    {
        bool ShowReportPrintPreview(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader);
        bool PrintReport(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader);
    }

    public interface IVFProcedure
    {
        int ProcedureID { get; }
        string Name { get; set; }
    }

    public interface IVFProcedureResult
    {
        int ProcedureResultID { get; }

        VFProductInfo ProductInfo { get; set; }
        int ProcedureID { get; set; }
        string ProcedureName { get; set; }

        /// <summary>
        /// A result takes one of Passed, Failed or Incomplete.
        /// </summary>
        ProcedureResultType Value { get; set; }

        DateTime StartTime { get; set; }
        TimeSpan Duration { get; set; }
        VFSequenceInfo SequenceInfo { get; set; }
        string Comment { get; set; }

        void AddLogEntry(VFLogSeverityTypeE logSeverity, string logText);
        VFObjectList ResultData { get; }
    }

    /// <summary>
    /// The action performed with the produc during sequencing.
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// Function with one argument.
    /// </summary>
    public delegate TResult Func<in T, out TResult>(T arg);

    /// <summary>
    /// Function with two arguments.
    /// </summary>
    public delegate TResult Func<in T1, in T2, out TResult>(T1 arg1, T2 arg2);

    public enum AlgorithmE
    {
        LinearUp,
        LinearUp2Layer,
        LinearUpHysteresis,
        LogarithmicUp
    }

    public enum ChangeType
    {
        /// <summary>
        /// Start of the sequence.
        /// </summary>
        Start,
        /// <summary>
        /// Abort of the sequence.
        /// </summary>
        Abort,
        /// <summary>
        /// Initialization of the sequence engine.
        /// </summary>
        Init,
        /// <summary>
        /// Start of a new iteration.
        /// </summary>
        Start_Iteration,
        /// <summary>
        /// End of the iteration.
        /// </summary>
        Conclude_Iteration,
        /// <summary>
        /// Step our of a procedure set.
        /// </summary>
        Step,
        /// <summary>
        /// Pause of the sequence.
        /// </summary>
        Pause,
        /// <summary>
        /// Continuation of a paused sequence.
        /// </summary>
        Continue,
        /// <summary>
        /// Clean up of the sequence engine.
        /// </summary>
        CleanUp,
        /// <summary>
        /// Completion of the sequence.
        /// </summary>
        Complete,
        /// <summary>
        /// Raised when the offline status changes, not as a step of the sequence flow.
        /// </summary>
        OfflineStatusChanged
    }

    /// <summary>
    /// Chooses whether a problem skips to the next procedure or ends the whole sequence.
    /// </summary>
    public enum ProblemBehavior
    {
        Proceed_With_Next_Procedure,
        Abort_Sequence
    }

    /// <summary>
    /// Sums up repeated results for one procedure; the "But" values pair an overall verdict with a
    /// different most recent entry, for example PassedButLastEntryFailed.
    /// </summary>
    public enum ProcedureResultHistoryType
    {
        NoHistory,
        Passed,
        Failed,
        Incomplete,
        UncertainButLastEntryPassed,
        UncertainButLastEntryFailed,
        UncertainButLastEntryIncomplete,
        PassedButLastEntryFailed,
        PassedButLastEntryIncomplete,
        FailedButLastEntryPassed,
        FailedButLastEntryIncomplete,
        IncompleteButLastEntryPassed,
        IncompleteButLastEntryFailed,
        /// <summary>
        /// A pass recorded while offline, kept apart from an ordinary pass.
        /// </summary>
        PassedOffline
    }

    /// <summary>
    /// The declared order sets the values: Passed is 0, Failed is 1 and Incomplete is 2, so a new
    /// result variable defaults to Passed.
    /// </summary>
    public enum ProcedureResultType
    {
        Passed,
        Failed,
        Incomplete
    }
}
