/*
 * Represents one product under test: it owns a list of procedure sets, specifications and report
 * settings, and ties them to the family and station above it in the component tree. The product's
 * children are its procedure sets, and one of them, chosen by a stored index, is the current set
 * that most operations act on: tree building, durations, result lookups and report printing.
 * Specifications are kept in two name-keyed lists that can be saved to and merged from an XML data
 * set file. Report printing gathers station, instrument and result data into a header shared by
 * all products, asks the operator to confirm it in a dialog, then hands everything to a report
 * creator loaded from a separate assembly on first use.
 */
namespace TelbeRen.ValiFrame.Sequence
{
    using TelbeRen.ValiFrame.Base;
    using TelbeRen.ValiFrame.Instruments;
    using TelbeRen.ValiFrame.Log2;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;

    public class VFProduct : VFSequenceTargetComponentClass, IVFProduct, IVFProductConfigurator
    {
        /// <summary>
        /// Only stored and exposed through AutoConfigure; nothing in this class reads it.
        /// </summary>
        private bool m_AutoConfigure;
        private bool m_ProcedureHistoriesAlreadyRetrieved;
        protected bool m_SerialNumberTextBoxEnabledInStandardConfigureDialog;
        /// <summary>
        /// Decides in SetOwnPropertiesToDefault whether read-only and hidden properties are also
        /// reset.
        /// </summary>
        protected VFBoolean m_ComplianceMode = new VFBoolean("Compliance Mode", true);
        protected List<VFSpecification> m_Specs = new List<VFSpecification>();
        protected List<VFUserDefinedSpecification> m_UserSpecs = new List<VFUserDefinedSpecification>();
        private Form m_ConfigDialog;
        private bool m_FirstConfigureRequest = true;
        private Form m_FinalizeDialog;
        private VFBoolean m_ShowConfigDialog = new VFBoolean("Show Config Dialog", true);
        private string m_SerialNumberPrefix = "";
        private VFObjectList m_ProductSpecials = new VFObjectList("Product Specials");
        private bool m_FirstPreInit = true;
        /// <summary>
        /// Static, so every product fills and prints from the same header; values set for one
        /// product, such as the operator name, remain for the next.
        /// </summary>
        private static VFReportHeaderData m_ReportHeader = new VFReportHeaderData();
        private static IVFReportCreator m_ReportCreator = null;
        /// <summary>
        /// Cleared on the first ReportCreator access whether or not loading succeeds, so a failed
        /// load is never retried.
        /// </summary>
        private static bool m_FirstReportCreatorAccess = true;
        private int m_AccountedResultHistoryInDays = -1;
        private VFProductInfo m_ProductInfo;
        private bool m_Configurable = true;
        private bool m_Finalizable = true;
        private bool m_Offline;
        private bool m_Configured;
        private bool m_Finalized;
        /// <summary>
        /// Index into ProcedureSets that selects the set returned by CurrentProcedureSet.
        /// </summary>
        private VFInteger m_CurrentProcedureSetIndex = new VFInteger("Current Procedure Set Index", 0);
        private VFFamily m_Family;
        private VFStation m_Station;
        private int m_LoopCount = -1;

        /// <summary>
        /// Registers the hidden parameters in Properties, which is what lets
        /// SetOwnPropertiesToDefault reset them and GetProductProperty find them by name.
        /// </summary>
        public VFProduct(string name) : base(name)
        {
            this.m_CurrentProcedureSetIndex.Visibility = VFVisibilityE.NotVisible;
            base.Properties.Add(this.m_CurrentProcedureSetIndex);
            this.m_Repetitions.Visibility = VFVisibilityE.NotVisible;
            base.Properties.Add(this.m_Repetitions);
            this.m_ShowConfigDialog.Visibility = VFVisibilityE.NotVisible;
            base.Properties.Add(this.m_ShowConfigDialog);
            this.m_ComplianceMode.Category = "Global";
            this.m_ComplianceMode.Visibility = VFVisibilityE.NotVisible;
            base.Properties.Add(this.m_ComplianceMode);
        }

        public override string SequenceTargetType =>
            "Product";

        public bool AutoConfigure
        {
            get => 
                this.m_AutoConfigure;
            set => 
                this.m_AutoConfigure = value;
        }

        /// <summary>
        /// Runs PreInit only on the first call; every later call returns true without checking
        /// anything, so a failed first call is not repeated.
        /// </summary>
        public virtual bool Configure()
        {
            if (this.m_FirstConfigureRequest)
            {
                this.m_FirstConfigureRequest = false;
                if (!this.PreInit())
                {
                    base.Log(VFLogSeverityTypeE.Critical, "Could not create procedure sets of product {0}", new object[] { base.Name });
                    return false;
                }
            }
            if (!this.m_ProcedureHistoriesAlreadyRetrieved)
            {
                this.m_ProcedureHistoriesAlreadyRetrieved = true;
            }
            return true;
        }

        public virtual bool FinalizeProduct()
        {
            return (this.FinalizeDialog.ShowDialog() == DialogResult.OK);
        }

        public VFProcedureSubset CurrentProcedureSet =>
            (VFProcedureSubset) this.ProcedureSets[this.CurrentProcedureSetIndex];

        /// <summary>
        /// Reads false while the product is offline, whatever value was stored through the setter.
        /// </summary>
        public virtual bool ShowConfigDialog
        {
            get => 
                (((VFParameter<bool>) this.m_ShowConfigDialog).Value && !this.Offline);
            set => 
                ((VFParameter<bool>) this.m_ShowConfigDialog).Value = value;
        }

        protected virtual string SerialNumberPrefix
        {
            get => 
                this.m_SerialNumberPrefix;
            set => 
                this.m_SerialNumberPrefix = value;
        }

        public bool ComplianceMode
        {
            get => 
                ((VFParameter<bool>) this.m_ComplianceMode).Value;
            set => 
                ((VFParameter<bool>) this.m_ComplianceMode).Value = value;
        }

        public VFObjectList ProductSpecials =>
            this.m_ProductSpecials;

        /// <summary>
        /// Linear search by exact name, returning the first match; an unknown name throws
        /// ApplicationException rather than returning null.
        /// </summary>
        public VFSpecification GetSpec(string name)
        {
            foreach (VFSpecification specification in this.m_Specs)
            {
                if (specification.Name == name)
                {
                    return specification;
                }
            }
            throw new ApplicationException("Spec with name " + name + " was requested, but it does not exist.");
        }

        /// <summary>
        /// Unlike GetSpec, logs a critical entry before throwing, and throws a plain Exception.
        /// </summary>
        public VFUserDefinedSpecification GetUserSpec(string name)
        {
            foreach (VFUserDefinedSpecification specification in this.m_UserSpecs)
            {
                if (specification.Name == name)
                {
                    return specification;
                }
            }
            base.Log(VFLogSeverityTypeE.Critical, "Spec with name \"{0}\" does not exist", new object[] { name });
            throw new Exception("Spec with name " + name + " was requested, but it does not exist.");
        }

        /// <summary>
        /// Writes both specification lists as two tables of one data set named "Specifications";
        /// File.Create replaces any existing file.
        /// </summary>
        public void SaveSpec(string filename)
        {
            FileStream stream = File.Create(filename);
            DataSet dataSet = new DataSet("Specifications");
            DataTable table = VFSpecification.GetNewDataTable();
            if (this.m_Specs != null)
            {
                foreach (VFSpecification item in this.m_Specs)
                {
                    item.SaveToDataTable(table);
                }
            }
            dataSet.Tables.Add(table);
            DataTable dataTable = VFUserDefinedSpecification.GetNewDataTable();
            if (this.m_UserSpecs != null)
            {
                foreach (VFUserDefinedSpecification item2 in this.m_UserSpecs)
                {
                    item2.SaveToDataTable(dataTable);
                }
            }
            dataSet.Tables.Add(dataTable);
            dataSet.WriteXml(stream);
            stream.Close();
        }

        /// <summary>
        /// Merges the file into the existing lists by name instead of replacing them. Example: with
        /// specs A and B loaded, a file holding B and C leaves A untouched, replaces B and appends
        /// C. If the file has two rows with the same name, the later one wins because it replaces
        /// the one added just before.
        /// </summary>
        public virtual void LoadSpec(string filename)
        {
            FileStream stream = File.OpenRead(filename);
            DataSet dataSet = new DataSet();
            // DTD processing is prohibited and no resolver is given, so the file cannot pull in
            // external entities.
            dataSet.ReadXml(XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
            stream.Close();
            // A missing table yields null and that kind of specification is skipped.
            DataTable table = dataSet.Tables["VFSpecification"];
            DataTable table2 = dataSet.Tables["VF1DimSpecification"];
            if (table != null)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    int index = 0;
                    VFSpecification item = VFSpecification.LoadFromDataTable(table, i);
                    while (index < this.m_Specs.Count)
                    {
                        if (this.m_Specs[index].Name == item.Name)
                        {
                            this.m_Specs[index] = item;
                            break;
                        }
                        index++;
                    }
                    // The index only reaches Count when the inner search ended without a match, so
                    // this adds only names not already present.
                    if (index == this.m_Specs.Count)
                    {
                        this.m_Specs.Add(item);
                    }
                }
            }
            if (table2 != null)
            {
                for (int j = 0; j < table2.Rows.Count; j++)
                {
                    int index = 0;
                    VFUserDefinedSpecification item = VFUserDefinedSpecification.LoadFromDataTable(table2, j);
                    while (index < this.m_UserSpecs.Count)
                    {
                        if (this.m_UserSpecs[index].Name == item.Name)
                        {
                            this.m_UserSpecs[index] = item;
                            break;
                        }
                        index++;
                    }
                    if (index == this.m_UserSpecs.Count)
                    {
                        this.m_UserSpecs.Add(item);
                    }
                }
            }
        }

        public Form ConfigDialog
        {
            get => 
                this.m_ConfigDialog;
            set => 
                this.m_ConfigDialog = value;
        }

        public Form FinalizeDialog
        {
            get => 
                this.m_FinalizeDialog;
            set => 
                this.m_FinalizeDialog = value;
        }

        /// <summary>
        /// Default gives an empty serial number and false; derived products provide a real reader.
        /// </summary>
        public virtual bool ReadSerialNumber(out string serialNumber)
        {
            serialNumber = "";
            base.Log(VFLogSeverityTypeE.Critical, "Read serial number is not yet implemented");
            return false;
        }

        /// <summary>
        /// Returns true only the first time it is called; Configure relies on this to build
        /// procedure sets once.
        /// </summary>
        public virtual bool PreInit()
        {
            if (this.m_FirstPreInit)
            {
                this.m_FirstPreInit = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects the hierarchy station, x, family, x, product: the family is two parents up and
        /// the station two parents above the family, and the casts throw if the tree is shaped
        /// differently. Product info is compiled here so it exists before OnInit and reports use
        /// it.
        /// </summary>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }
            this.m_Family = (VFFamily) base.Parent.Parent;
            this.m_Station = (VFStation) this.Family.Parent.Parent;
            this.CompileProductInfo();
            return true;
        }

        public VFProcedureSubset AddProcedureSet(string name)
        {
            VFProcedureSubset procedureSet = new VFProcedureSubset(name);
            this.AddProcedureSet(procedureSet);
            return procedureSet;
        }

        /// <summary>
        /// The set is added to the children before it is initialised, so it stays in ProcedureSets
        /// even if initialisation fails and false is returned.
        /// </summary>
        public bool AddProcedureSet(VFProcedureSubset procedureSet)
        {
            this.Children.Add(procedureSet);
            return this.InitProcedureSet(procedureSet);
        }

        /// <summary>
        /// Initialises the set's children in order and stops at the first that fails, so OnCreate
        /// of the set runs only when all children succeeded.
        /// </summary>
        public bool InitProcedureSet(VFProcedureSubset procedureSet)
        {
            base.Log(VFLogSeverityTypeE.Internal, "Create procedure set " + procedureSet.Name);
            foreach (VFSequenceTarget target in procedureSet.Children)
            {
                if (!procedureSet.InitChild(target))
                {
                    return false;
                }
            }
            return procedureSet.OnCreate();
        }

        /// <summary>
        /// Each top-level subset of the incoming set is merged into the current set's child with
        /// the same name, or added as a new child when none matches. Both lists are cast to
        /// VFProcedureSubset, so they must contain only subsets.
        /// </summary>
        public void AppendProcedureSet(VFProcedureSubset newProcedureSubset)
        {
            foreach (VFProcedureSubset subset in newProcedureSubset.Children)
            {
                bool flag = false;
                foreach (VFProcedureSubset subset2 in this.CurrentProcedureSet.Children)
                {
                    if (subset.Name == subset2.Name)
                    {
                        subset2.MergeProcedureSubset(subset);
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    this.CurrentProcedureSet.AddProcedureSubset(subset);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: a subset's own name is tested before its descendants, so
        /// the first match in tree order is returned. Only subsets are descended into; null input
        /// returns null.
        /// </summary>
        public VFProcedureSubset FindProcedureSubset(VFBidirectionalLinkedList children, string name)
        {
            if (children == null)
            {
                return null;
            }
            foreach (VFSequenceTarget target in children)
            {
                if (target is VFProcedureSubset)
                {
                    if (target.Name == name)
                    {
                        return (VFProcedureSubset) target;
                    }
                    VFProcedureSubset subset = this.FindProcedureSubset(target.Children, name);
                    if (subset != null)
                    {
                        return subset;
                    }
                }
            }
            return null;
        }

        protected override bool Init()
        {
            // Resets the state so that a new run starts from NotRun before the base
            // initialisation.
            base.State = SequenceTargetStateE.NotRun;
            return base.Init();
        }

        /// <summary>
        /// Creates the info object once, with a label built from the product number at that moment;
        /// later calls only refresh the product number it holds.
        /// </summary>
        public void CompileProductInfo()
        {
            if (this.m_ProductInfo == null)
            {
                this.m_ProductInfo = new VFProductInfo(string.Format("Product {0} Info", this.ProductNumber));
            }
            this.ProductInfo.ProductNumber = this.ProductNumber;
        }

        /// <summary>
        /// Recomputes each set's state first, then derives the product state. Example: three sets
        /// with two Passed and one NotRun give Incomplete; three Passed (or
        /// PassedButUncertainHistory) give Passed; three NotRun give NotRun. Any other set state
        /// counts toward neither total, so it also yields Incomplete. With no sets the current
        /// state is left unchanged.
        /// </summary>
        public override void CompileState(bool keepRunning = false)
        {
            if (this.ProcedureSets.Count == 0)
            {
                return;
            }
            int num = 0;
            int num2 = 0;
            foreach (VFProcedureSubset subset in this.ProcedureSets)
            {
                subset.CompileState(keepRunning);
                switch (subset.State)
                {
                    case SequenceTargetStateE.Passed:
                    case SequenceTargetStateE.PassedButUncertainHistory:
                        num++;
                        break;

                    case SequenceTargetStateE.NotRun:
                        num2++;
                        break;
                }
            }
            if (num == this.ProcedureSets.Count)
            {
                base.State = SequenceTargetStateE.Passed;
            }
            else if (num2 == this.ProcedureSets.Count)
            {
                base.State = SequenceTargetStateE.NotRun;
            }
            else
            {
                base.State = SequenceTargetStateE.Incomplete;
            }
        }

        public int AccountedResultHistoryInDays
        {
            get => 
                this.m_AccountedResultHistoryInDays;
            set => 
                this.m_AccountedResultHistoryInDays = value;
        }

        public virtual VFProductInfo ProductInfo =>
            this.m_ProductInfo;

        public bool Offline
        {
            get => 
                this.m_Offline;
            set => 
                this.m_Offline = value;
        }

        public bool Configured
        {
            get => 
                this.m_Configured;
            set => 
                this.m_Configured = value;
        }

        protected bool Configurable
        {
            get => 
                this.m_Configurable;
            set => 
                this.m_Configurable = value;
        }

        public bool Finalized
        {
            get => 
                this.m_Finalized;
            set => 
                this.m_Finalized = value;
        }

        public bool Finalizable
        {
            get => 
                this.m_Finalizable;
            set => 
                this.m_Finalizable = value;
        }

        /// <summary>
        /// The same list as the product's children, so AddProcedureSet and ClearProcedureSets
        /// change what CurrentProcedureSet indexes into.
        /// </summary>
        public VFBidirectionalLinkedList ProcedureSets =>
            this.m_Children;

        public int CurrentProcedureSetIndex
        {
            get => 
                ((VFParameter<int>) this.m_CurrentProcedureSetIndex).Value;
            set => 
                ((VFParameter<int>) this.m_CurrentProcedureSetIndex).Value = value;
        }

        public VFFamily Family =>
            this.m_Family;

        public VFStation Station =>
            this.m_Station;

        /// <summary>
        /// Runs the base step first and stops on its failure, then this product's Init, then the
        /// property-name check, which throws rather than returning false.
        /// </summary>
        protected internal override bool OnInit(VFSequenceStepInfo stepInfo)
        {
            if (!base.OnInit(stepInfo))
            {
                return false;
            }
            base.Log(VFLogSeverityTypeE.Internal, "Product");
            base.Log(VFLogSeverityTypeE.Internal, "Product Init");
            if (!this.Init())
            {
                base.Log(VFLogSeverityTypeE.Critical, "Init of product failed");
                return false;
            }
            this.EnsurePropertyNamesAreUnique();
            VFSequenceTarget.Sequencer = VFSequenceTarget.Sequencer;
            return true;
        }

        /// <summary>
        /// Pools the product's properties and the product info properties into one list; any
        /// exception raised while adding is rethrown with a message about non-unique items, so the
        /// check depends on the list rejecting repeats.
        /// </summary>
        private void EnsurePropertyNamesAreUnique()
        {
            try
            {
                VFObjectList list = new VFObjectList("Application Properties");
                foreach (VFObject obj2 in base.Properties)
                {
                    list.Add(obj2);
                }
                foreach (VFObject obj3 in this.ProductInfo.ProductProperties.Values)
                {
                    list.Add(obj3);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Product properties and product info contain non-unique items. Please report this bug to TelbeRen.", exception);
            }
        }

        /// <summary>
        /// Cleanup is told to do its normal work only when no abort is in progress.
        /// </summary>
        protected internal override bool OnCleanUp(VFSequenceStepInfo stepInfo)
        {
            if (!base.OnCleanUp(stepInfo))
            {
                return false;
            }
            base.Log(VFLogSeverityTypeE.Internal, "Product Cleanup");
            if (!this.CleanUp(!stepInfo.AbortInProgress))
            {
                base.Log(VFLogSeverityTypeE.Critical, "Cleanup of product failed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Menu handler: reports failure in a message box; the base ExportSequence always succeeds,
        /// so nothing is shown unless an override returns false.
        /// </summary>
        public void OnProductExportSequence(object sender, EventArgs e)
        {
            if (!this.ExportSequence())
            {
                MessageBox.Show("Could not export sequence.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected virtual bool ExportSequence() => 
            true;

        public int LoopCount
        {
            get => 
                this.m_LoopCount;
            set => 
                this.m_LoopCount = value;
        }

        /// <summary>
        /// Both durations come from the current procedure set only, so other sets are not included.
        /// </summary>
        public override TimeSpan Duration
        {
            get
            {
                VFProcedureSubset currentProcedureSet = this.CurrentProcedureSet;
                return currentProcedureSet.Duration;
            }
        }

        public override TimeSpan TotalDuration =>
            this.CurrentProcedureSet.TotalDuration;

        /// <summary>
        /// The product number is the component name itself; setting it renames the product.
        /// </summary>
        public virtual string ProductNumber
        {
            get => 
                base.Name;
            set => 
                base.Name = value;
        }

        public void OnCleanUpBeforeFinalize(object sender, EventArgs e)
        {
            this.CleanUpBeforeFinalize();
        }

        protected virtual void CleanUpBeforeFinalize()
        {
        }

        public void OnProductPrintReport(object sender, EventArgs e)
        {
            if (!this.PrintReport(false))
            {
                base.Log(VFLogSeverityTypeE.Critical, "Could not print product report");
            }
        }

        public void OnProductShowReportPrintPreview(object sender, EventArgs e)
        {
            if (!this.PrintReport(true))
            {
                base.Log(VFLogSeverityTypeE.Critical, "Could not print product report");
            }
        }

        /// <summary>
        /// Writes the given result to a worksheet of the matching procedure by temporarily making
        /// it the procedure's result, then restores the previous result if there was one. If there
        /// was none, the new result stays set. Returns the worksheet path, built from the temp
        /// directory, station, file-safe procedure name and product number, or a plain message
        /// string when the result is null or no procedure ID matches.
        /// </summary>
        public string SetResult(VFProcedureResult result)
        {
            if (result == null)
            {
                return "Result did not have the right format";
            }
            foreach (VFProcedure procedure in this.Procedures)
            {
                if (result.ProcedureID == procedure.ProcedureID)
                {
                    VFProcedureResult result2 = procedure.Result;
                    procedure.SetResult(result);
                    string path = VFDirectories.GetDirectory("Temp") + @"\Results\" + this.Station + @"\" + procedure.ExcelFileNameWithoutSpecialCharacters + "_" + this.ProductNumber;
                    procedure.SaveToWorksheet(path);
                    if (result2 != null)
                    {
                        procedure.SetResult(result2);
                    }
                    return path;
                }
            }
            return "procedure not found";
        }

        /// <summary>
        /// Returns false when no report creator is available or nothing was selected, and true when
        /// the operator cancels the header dialog, so a cancel is not logged as a failure by the
        /// menu handlers.
        /// </summary>
        protected virtual bool PrintReport(bool printPreview)
        {
            if (ReportCreator == null)
            {
                return false;
            }
            if (VFComponent.SettingsMode == SettingsModeE.Verification)
            {
                this.ProductInfo.ProductNumber = this.ProductNumber;
            }
            if (this.Station != null)
            {
                // Takes the first run of digits and dots from the station's software version, for
                // example "Build 4.2.1 x" gives "4.2.1"; with no match the group is empty and an
                // empty string is stored.
                Match match = new Regex(@"([0-9\.]+)").Match(this.Station.SoftwareVersion);
                string str = match.Groups[1].ToString();
                m_ReportHeader.PlatformVersion = str;
                // The placeholder user name is not written, so the operator name from an earlier
                // report or the dialog is kept.
                if (this.Station.UserName != "Unknown User")
                {
                    m_ReportHeader.OperatorName = this.Station.UserName;
                }
                m_ReportHeader.UserLabel = this.Station.UserLabel;
                m_ReportHeader.UserParameters = this.Station.UserParameter;
                List<VFMeasurementInstrument> list = new List<VFMeasurementInstrument>();
                // Only instruments that are online are listed in the report header.
                foreach (VFBaseInstrument product in this.Station.InstrumentManager.InstrumentInUseList)
                {
                    if (!product.Offline)
                    {
                        VFMeasurementInstrument item = new VFMeasurementInstrument(product.Name) {
                            ProductNumber = product.Model,
                            Description = product.Description,
                            SerialNumber = product.SerialNumber,
                            Manufacturer = product.Company,
                            Revision = product.InstrumentRevision
                        };
                        list.Add(item);
                    }
                }
                m_ReportHeader.MeasurementInstrumentList = list.ToArray();
            }
            VFReportHeaderDialog dialog = new VFReportHeaderDialog(m_ReportHeader, this.ProductInfo);
            dialog.Text = dialog.Text + string.Format(" for {0}", this.ProductNumber);
            if (this.ProductInfo.SerialNumber.Length > 0)
            {
                dialog.Text = dialog.Text + string.Format(" SN {0}", this.ProductInfo.SerialNumber);
            }
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return true;
            }
            VFProcedureResult[] toPrint = null;
            // A failed settings save is logged but does not stop the report.
            if (!VFPropertyOwner.SaveSettingsFile())
            {
                base.Log(VFLogSeverityTypeE.Critical, "Failed to save settings file");
            }
            ArrayList list2 = new ArrayList();
            VFProcedureSubset currentProcedureSet = this.CurrentProcedureSet;
            // Three selection modes. All results: every procedure that has run and is marked for
            // the report, using its current result or else the newest history entry. Checked
            // procedures: the same, but only for procedures checked in the tree. Otherwise: only
            // procedures that have a current result, regardless of run state.
            if (dialog.RadioButtonAllResults.Checked)
            {
                foreach (VFProcedure procedure in currentProcedureSet.Procedures)
                {
                    if (procedure.State != SequenceTargetStateE.NotRun && procedure.PrintProcedureResultInProductReport)
                    {
                        if (procedure.Result != null)
                        {
                            // Reloading a result aborts the whole report on failure rather than
                            // skipping that procedure.
                            if (!procedure.ReloadResults())
                            {
                                return false;
                            }
                            // Results without data are left out except in Debug settings mode.
                            if ((procedure.Result.ResultData.Count > 0) || (VFComponent.SettingsMode == SettingsModeE.Debug))
                            {
                                list2.Add(procedure.Result);
                            }
                        }
                        else if (procedure.ResultHistory.Count > 0)
                        {
                            VFProcedureResult result2 = (VFProcedureResult) procedure.ResultHistory[procedure.ResultHistory.Count - 1];
                            if ((result2.ResultData.Count > 0) || (VFComponent.SettingsMode == SettingsModeE.Debug))
                            {
                                list2.Add(result2);
                            }
                        }
                    }
                }
            }
            else if (dialog.RadioButtonCheckedProceduresResults.Checked)
            {
                foreach (VFProcedure procedure2 in currentProcedureSet.Procedures)
                {
                    if (!procedure2.TreeNodeState.Checked)
                    {
                        continue;
                    }
                    if (procedure2.State == SequenceTargetStateE.NotRun)
                    {
                        continue;
                    }
                    if (!procedure2.PrintProcedureResultInProductReport)
                    {
                        continue;
                    }
                    if (procedure2.Result != null)
                    {
                        if (!procedure2.ReloadResults())
                        {
                            return false;
                        }
                        if ((procedure2.Result.ResultData.Count > 0) || (VFComponent.SettingsMode == SettingsModeE.Debug))
                        {
                            list2.Add(procedure2.Result);
                        }
                        continue;
                    }
                    if (procedure2.ResultHistory.Count <= 0)
                    {
                        continue;
                    }
                    VFProcedureResult result4 = (VFProcedureResult) procedure2.ResultHistory[procedure2.ResultHistory.Count - 1];
                    if ((result4.ResultData.Count <= 0) && (VFComponent.SettingsMode != SettingsModeE.Debug))
                    {
                        continue;
                    }
                    list2.Add(procedure2.ResultHistory[procedure2.ResultHistory.Count - 1]);
                }
            }
            else
            {
                foreach (VFProcedure procedure3 in currentProcedureSet.Procedures)
                {
                    if (!procedure3.PrintProcedureResultInProductReport || (procedure3.Result == null))
                    {
                        continue;
                    }
                    if (!procedure3.ReloadResults())
                    {
                        return false;
                    }
                    if ((procedure3.Result.ResultData.Count > 0) || (VFComponent.SettingsMode == SettingsModeE.Debug))
                    {
                        list2.Add(procedure3.Result);
                    }
                }
            }
            if (list2.Count == 0)
            {
                base.Log(VFLogSeverityTypeE.Warning, "No procedure results selected for product report.");
                return false;
            }
            // The summary is "In Specification" only if every selected result's value converts to
            // 0; one nonzero value makes it "Out of Specification".
            bool flag2 = true;
            foreach (VFProcedureResult result5 in list2)
            {
                if ((int) result5.Value != 0)
                {
                    flag2 = false;
                    break;
                }
            }
            m_ReportHeader.ReportSummary = flag2 ? "In Specification" : "Out of Specification";
            toPrint = (VFProcedureResult[]) list2.ToArray(typeof(VFProcedureResult));
            // The same collected results and header go either to a print preview or straight to
            // printing, depending on the caller.
            if (printPreview)
            {
                if (!ReportCreator.ShowReportPrintPreview(this.ProductInfo, toPrint, m_ReportHeader))
                {
                    base.Log(VFLogSeverityTypeE.Warning, "Failed to show report print preview");
                    return false;
                }
            }
            else if (!ReportCreator.PrintReport(this.ProductInfo, toPrint, m_ReportHeader))
            {
                base.Log(VFLogSeverityTypeE.Warning, "Failed to print report");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the report creator assembly and creates its instance on the first access only.
        /// Each failure step logs a warning and returns null; because the first-access flag is
        /// already cleared, every later access returns the stored field, which is null after any
        /// failure.
        /// </summary>
        private static IVFReportCreator ReportCreator
        {
            get
            {
                if (m_FirstReportCreatorAccess)
                {
                    m_FirstReportCreatorAccess = false;
                    VFComponentLoader loader = new VFComponentLoader();
                    if (!loader.Load("VFReportCreator.dll", out VFComponent component))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Failed to load \"VFReportCreator.dll\"");
                        return null;
                    }
                    if (!component.CreateInstance(out IVFComponentClass class2))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Failed to instantiate a report creator object");
                        return null;
                    }
                    m_ReportCreator = class2 as IVFReportCreator;
                    if (m_ReportCreator == null)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Instantiated report creator is not suitable");
                        return null;
                    }
                }
                return m_ReportCreator;
            }
        }

        /// <summary>
        /// Resets this product's own properties, then asks each direct child that is a procedure
        /// subset or a procedure to reset its properties; other children are skipped.
        /// </summary>
        public void SetPropertiesToDefault()
        {
            this.SetOwnPropertiesToDefault();
            foreach (object obj2 in this.Children)
            {
                if (obj2 is VFProcedureSubset)
                {
                    ((VFProcedureSubset) obj2).SetPropertiesToDefault();
                }
                if (obj2 is VFProcedure)
                {
                    ((VFProcedure) obj2).SetPropertiesToDefault();
                }
            }
        }

        /// <summary>
        /// Internal properties are always reset. Read-only and hidden ones are reset only when
        /// compliance mode is off; visible, editable properties are never touched here.
        /// </summary>
        private void SetOwnPropertiesToDefault()
        {
            foreach (IVFParameter parameter in base.Properties)
            {
                if (parameter.Visibility == VFVisibilityE.Internal)
                {
                    parameter.SetToDefault();
                }
                else if (!this.ComplianceMode && ((parameter.Visibility == VFVisibilityE.ReadOnly) || (parameter.Visibility == VFVisibilityE.NotVisible)))
                {
                    parameter.SetToDefault();
                }
            }
        }

        /// <summary>
        /// Disposes every set before emptying the list, leaving CurrentProcedureSet with nothing to
        /// index until new sets are added.
        /// </summary>
        public void ClearProcedureSets()
        {
            foreach (VFProcedureSubset subset in this.ProcedureSets)
            {
                subset.OnDispose();
            }
            this.ProcedureSets.Clear();
        }

        /// <summary>
        /// Looks in the product info properties first, then in this product's own properties by
        /// exact name; returns the value's string form, or null when neither holds the name.
        /// </summary>
        public string GetProductProperty(string name)
        {
            VFObject obj2 = (VFObject) this.ProductInfo.ProductProperties[name];
            if (obj2 == null)
            {
                foreach (VFObject obj3 in base.Properties)
                {
                    if (name == obj3.Name)
                    {
                        return obj3.ToString();
                    }
                }
                return null;
            }
            return obj2.ToString();
        }

        /// <summary>
        /// Builds the path in the current set and reports only whether a subset came back.
        /// </summary>
        public virtual bool CreateTree(string tree, int pos) => 
            (this.FindOrCreateTree(tree, pos) != null);

        /// <summary>
        /// Uses int.MaxValue as the position argument.
        /// </summary>
        public virtual bool AddProcedure(VFProcedure procedure, string tree) => 
            this.AddProcedure(procedure, tree, 0x7fffffff);

        public virtual bool AddProcedure(VFProcedure procedure, string tree, int pos)
        {
            VFProcedureSubset subset = this.FindOrCreateTree(tree, 0x7fffffff);
            return ((subset != null) && subset.AddProcedure(procedure, pos));
        }

        /// <summary>
        /// Splits a path such as "A-&gt;B-&gt;C" into names, follows existing children of the
        /// current set by name as far as they match, then creates the remaining names beneath the
        /// last match. Example: if A exists with child B, the path finds A and B and creates only C
        /// there. An empty path, or one made only of separators, returns the current set itself.
        /// </summary>
        private VFProcedureSubset FindOrCreateTree(string tree, int pos)
        {
            VFBidirectionalLinkedList children = this.CurrentProcedureSet.Children;
            string[] strArray = tree.Split(new string[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
            VFProcedureSubset currentProcedureSet = this.CurrentProcedureSet;
            int index = 0;
            for (; index < strArray.Length; index++)
            {
                bool flag = false;
                for (int i = 0; i < children.Count; i++)
                {
                    // A child whose name matches must be a procedure subset, because it is cast to
                    // one before descending.
                    if (((VFSequenceTarget) children[i]).Name == strArray[index])
                    {
                        currentProcedureSet = (VFProcedureSubset) children[i];
                        children = ((VFSequenceTarget) children[i]).Children;
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    break;
                }
            }
            // Continues from the index where matching stopped, so each created subset becomes the
            // parent of the next name.
            for (; index < strArray.Length; index++)
            {
                currentProcedureSet = currentProcedureSet.AddProcedureSubset(strArray[index], pos);
            }
            return currentProcedureSet;
        }
    }
}
