/*
 * Runs one measurement procedure inside a sequencer and turns its measurements into table and
 * graph data, a result object and a pass/fail state. The sequencer drives a fixed chain of OnInit,
 * OnStartIteration, OnStep, OnConcludeIteration, OnCleanUp and OnComplete; each wraps an
 * overridable hook, and a false return or an exception marks the result Incomplete and applies the
 * error-case behavior. Derived procedures fill tables through helpers such as AddXY, AddY and
 * AddEntry, which find tables by name in two hashtables filled by the InitTableData overloads. At
 * cleanup the tables are copied into the result, the state is derived from the result and the
 * result history, and result and graph files are written under the Temp directory. Calibration
 * tables can also be loaded back into a graph table to rebuild a result without a run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;



namespace TelbeRen.ValiFrame.Sequence
{
	/// <summary>
	/// This is the main class to inherit from. Note that it is generally used together with
	/// the VFSequencer class and the implementation here assumes this also.
	/// </summary>
	public class VFProcedure : VFSequenceTarget, IVFProcedure
	{
		/// <summary>
		/// Registers the result, history, state, ID and table list as child objects in this order,
		/// then the sequencer properties, the repetition count and the Offline flag as properties.
		/// The name becomes "Procedure" plus the ID, so ID 7 gives "Procedure7". The result field
		/// is still null here; InitResults and AddProcedureResult later put the real result into
		/// its child slot.
		/// </summary>
		public VFProcedure(Int32 procedureID) :
			base(string.Format("Procedure{0}",procedureID) )
		{
            m_ProcedureID.Value = procedureID;

            m_RequiredInstruments = new List<IVFInstrument>();

            this.Add(m_Result);
            this.Add(m_ResultHistory);
            this.Add(m_State);

            this.Add(m_ProcedureID);
            this.Add(m_TableDataList);

            // Both behavior properties are hidden from the user and grouped under "Sequencer";
            // HandleError reads the error one when a phase hook fails and HandleFailed reads the
            // failed one when the final result is Failed.
            m_ErrorCaseBehavior.Description = "Instruction for sequencer in error cases";
            m_ErrorCaseBehavior.Visibility = VFVisibilityE.NotVisible;
            m_ErrorCaseBehavior.Category = "Sequencer";
            this.Properties.Add(m_ErrorCaseBehavior);

            m_FailedCaseBehavior.Name = "Procedure Failed Case Behavior";
            m_FailedCaseBehavior.Description = "Instruction for sequencer in procedure fail case";
            m_FailedCaseBehavior.Category = "Sequencer";
            m_FailedCaseBehavior.Visibility = VFVisibilityE.NotVisible;
            this.Properties.Add(m_FailedCaseBehavior);

            m_Repetitions.Category = "Sequencer";
            m_Repetitions.Visibility = VFVisibilityE.NotVisible;
            this.Properties.Add(m_Repetitions);

            // Offline is shown but cannot be edited; its value is recomputed from the required
            // instruments each time the Offline property is read.
            this.Properties.Add(m_Offline);
            m_Offline.Visibility = VFVisibilityE.ReadOnly;

            // Restricting the history to VFProcedureResult objects lets EvaluateResultHistoryType
            // cast every entry directly to that type.
            ResultHistory.AllowedObjectTypes.Add(typeof(VFProcedureResult));
		}

        public override string SequenceTargetType
        {
            get { return "Procedure"; }
        }

        /// <summary>
        /// Read-only here; derived classes set m_AppendDateToName, which makes CleanUp record the
        /// current time as calibration date and write it into the procedure name.
        /// </summary>
        public bool AppendDateToName
        {
            get { return m_AppendDateToName; }
        }

        /// <summary>
        /// Recomputes the flag on every read, so the stored m_Offline value is only as fresh as the
        /// last read or the last change to the instrument list.
        /// </summary>
        public bool Offline
        {
            get
            {
                UpdateOfflineStatus();
                return m_Offline.Value;
            }
        }

        /// <summary>
        /// The procedure counts as offline when it has no required instruments or when any of them
        /// reports offline; it is online only if the list is non-empty and every instrument is
        /// online. Example: two instruments with one offline gives true; two online instruments
        /// give false.
        /// </summary>
        private void UpdateOfflineStatus()
        {
            this.m_Offline.Value = true;

            // An empty list keeps the true value set just above.
            if (m_RequiredInstruments.Count == 0)
            {
                return;
            }

            foreach (IVFInstrument req in m_RequiredInstruments)
            {
                if (req.Offline)
                {
                    return;
                }
            }

            // Reached only when the loop found no offline instrument.
            this.m_Offline.Value = false;
        }

        /// <summary>
        /// Returns the same value as Offline and logs an info message when it is true, so a derived
        /// step can branch around instrument access with one call.
        /// </summary>
        public bool CheckOffline()
        {
            if (Offline)
            {
                Log(VFLogSeverityTypeE.Info, "Procedure is running offline");
                return true;
            }
            return false;
        }

        public VFDateTime LastCalibrationDate
        {
            get { return m_LastCalibrationDate; }
        }

        public VFSpecification Specification
        {
            get { return m_Spec; }
            set { m_Spec = value; }
        }

        public VFObjectList TableDataList
        {
            get { return m_TableDataList; }
        }

        public bool PrintProcedureResultInProductReport
        {
            get
            {
                return m_PrintProcedureResultInProductReport;
            }
        }

        /// <summary>
        /// Replaces the whole list, so instruments from earlier calls are dropped; called with no
        /// arguments it empties the list and the procedure becomes offline.
        /// </summary>
        public void SetRequiredInstruments(params IVFInstrument[] instruments)
        {
            m_RequiredInstruments.Clear();
            m_RequiredInstruments.AddRange(instruments);
            UpdateOfflineStatus();
        }

        /// <summary>
        /// Appends without a duplicate check and recomputes the offline flag immediately.
        /// </summary>
        public void AddRequiredInstrument(IVFInstrument instrument)
        {
            m_RequiredInstruments.Add(instrument);
            UpdateOfflineStatus();
        }

		/// <summary>
		/// Resets properties by visibility: Internal ones always, Editable and NotVisible ones only
		/// when the product is not in compliance mode, and ReadOnly ones never. Product is read for
		/// every non-Internal property, so this must run after OnCreate has resolved the product.
		/// </summary>
		public void SetPropertiesToDefault()
		{
			foreach ( IVFParameter param in this.Properties )
			{
                if ( param.Visibility == VFVisibilityE.Internal )
                {
				    param.SetToDefault();
                }
                else if (!Product.ComplianceMode)
                {
                    if (param.Visibility == VFVisibilityE.Editable || param.Visibility == VFVisibilityE.NotVisible)
                    {
                        param.SetToDefault();
                    }
                }
			}
		}

		/// <summary>
		/// Resolves the owning subset from the grandparent node, then walks to product, family and
		/// station, stopping the chain at the first null. Table lists and the viewer factory are
		/// reset, and a failing temperature and humidity update on the station makes creation fail.
		/// </summary>
		public override bool OnCreate()
		{
			if (! base.OnCreate())
			{
				return false;
			}

			// An explicit cast, so a grandparent of another type throws InvalidCastException
			// instead of yielding null.
			m_ProcedureSet = (VFProcedureSubset) this.Parent.Parent;
            m_Product = m_ProcedureSet.Product;
            
            if ( null != m_Product ) 
            { 
                // Family is read through the Product property, which returns the field set on the
                // line above.
                m_Family = Product.Family; 
            }
            
            if ( null != m_Family ) 
            { 
                m_Station = m_Family.Station; 
            }

            InitTableAndViewer();

            // Without a station the climate update is skipped and creation succeeds.
            if ( null != m_Station )
            {
                if ( ! m_Station.UpdateTemperatureAndHumidity() )
                {
                    return false;
                }
            }
            
			return true;
		}

        /// <summary>
        /// Derives the state from the stored history alone and ignores the current Result;
        /// CompileState is the variant that also weighs the current result. History kinds without a
        /// case here, such as PassedOffline, return early and leave the state unchanged.
        /// </summary>
        public void CompileStateFromHistory()
        {
            ProcedureResultHistoryType resultHistoryType;
            EvaluateResultHistoryType(out resultHistoryType);

            switch (resultHistoryType)
            {
                case ProcedureResultHistoryType.NoHistory:
                    m_State.Value = SequenceTargetStateE.NotRun;
                    break;

                case ProcedureResultHistoryType.Passed:
                    m_State.Value = SequenceTargetStateE.PassedHistory;
                    break;

                case ProcedureResultHistoryType.Failed:
                    m_State.Value = SequenceTargetStateE.FailedHistory;
                    break;

                case ProcedureResultHistoryType.Incomplete:
                    m_State.Value = SequenceTargetStateE.IncompleteHistory;
                    break;

                case ProcedureResultHistoryType.UncertainButLastEntryPassed:
                    m_State.Value = SequenceTargetStateE.LastRunPassedButUncertainHistory;
                    break;

                case ProcedureResultHistoryType.UncertainButLastEntryFailed:
                    m_State.Value = SequenceTargetStateE.LastRunFailedButUncertainHistory;
                    break;

                case ProcedureResultHistoryType.UncertainButLastEntryIncomplete:
                    m_State.Value = SequenceTargetStateE.LastRunIncompleteButUncertainHistory;
                    break;

                case ProcedureResultHistoryType.PassedButLastEntryFailed:
                    m_State.Value = SequenceTargetStateE.LastRunFailedButPassedHistory;
                    break;

                case ProcedureResultHistoryType.PassedButLastEntryIncomplete:
                    m_State.Value = SequenceTargetStateE.LastRunIncompleteButPassedHistory;
                    break;

                case ProcedureResultHistoryType.FailedButLastEntryPassed:
                    m_State.Value = SequenceTargetStateE.LastRunPassedButFailedHistory;
                    break;

                case ProcedureResultHistoryType.FailedButLastEntryIncomplete:
                    m_State.Value = SequenceTargetStateE.LastRunIncompleteButFailedHistory;
                    break;

                case ProcedureResultHistoryType.IncompleteButLastEntryPassed:
                    m_State.Value = SequenceTargetStateE.LastRunPassedButIncompleteHistory;
                    break;

                case ProcedureResultHistoryType.IncompleteButLastEntryFailed:
                    m_State.Value = SequenceTargetStateE.LastRunFailedButIncompleteHistory;
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Overridable connection names for derived procedures; the base supplies a fixed default
        /// connection name and an empty switch connection name.
        /// </summary>
        public virtual string GetConnectionName()
        {
            return "DefaultConnection";
        }

        public virtual string GetSwitchConnectionName()
        {
            return "";
        }

        /// <summary>
        /// Runs after the base Init: moves the previous result into the history and creates a fresh
        /// one, sets the log context, refreshes the tree node, clears the tables and refreshes
        /// station climate data. A false return makes OnInit mark the result Incomplete and apply
        /// the error-case behavior.
        /// </summary>
        protected override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            InitResults();

            // The log context is the result name up to its first ';' plus the name's final
            // character. Example: a result named "Skew; cal 4" gives "Skew4"; a name without ';'
            // gives the whole name with its last character repeated.
            VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length-1]);

            // When the procedure has a tree node of the procedure kind, it is initialized again
            // with this procedure and its tree view.
            if (this.TreeNodeState != null)
            {
                VFProcedureTreeNode procTreeNode = this.TreeNodeState.Node as VFProcedureTreeNode;

                if (procTreeNode != null)
                {
                    procTreeNode.Init(this, procTreeNode.SequenceTreeView);
                }
            }

            // Clearing happens after InitResults, so tables from the previous run leave this
            // procedure; the old result keeps whatever was added to its ResultData in
            // CompileResult.
            InitTableAndViewer();

            // A failed climate update fails Init even though the result and tables are already
            // reset.
            if ( null != Station )
            {
                if ( ! Station.UpdateTemperatureAndHumidity() )
                {
                    return false;
                }
            }
           
            return true;
        }

        /// <summary>
        /// The first result added becomes the current one and takes child slot 2; later ones go to
        /// the front of the history with the new history size appended to their name, so with two
        /// history entries a result named "Run" becomes "Run3". Either way the result is linked
        /// back to this procedure.
        /// </summary>
        public void AddProcedureResult(VFProcedureResult result)
        {
            if (this.Result == null)
            {
                // Going through the Result setter copies the naming data from the procedure and
                // sets State from the result's value.
                this.Result = result;
                this[2] = this.Result;
            }
            else
            {
                result.Name = result.Name + (this.ResultHistory.Count + 1).ToString();
                this.ResultHistory.Insert(0, result);

                // HistoryCount is updated on the current result, not on the result just inserted.
                Result.HistoryCount = ResultHistory.Count;
            }
            result.Procedure = this;
        }

        /// <summary>
        /// Called at the start of every run: the previous result, if any, is appended to the end of
        /// the history before a new empty one replaces it. Example: at the start of the second run
        /// the first result moves to the history and the new result's HistoryCount becomes 1.
        /// </summary>
        protected void InitResults()
        {
            if (this.Result != null)
            {
                ResultHistory.Add(this.Result);
            }

            // ResetResult is virtual, so a derived class can supply its own result type; it must
            // leave m_Result non-null because the next line reads it.
            ResetResult();

			Result.HistoryCount = ResultHistory.Count;
			// Slot 2 is the result's: the base classes add Properties and Children before it.
			this[2] = m_Result;
        }

        /// <summary>
        /// The new result is named from the procedure name and the history size, e.g. "Procedure7
        /// 2" with two history entries. It is assigned to the field directly, bypassing the Result
        /// setter, so State is not changed here.
        /// </summary>
        protected virtual void ResetResult()
        {
            m_Result = new VFProcedureResult(string.Format("{0} {1}", this.Name, ResultHistory.Count));
            m_Result.Procedure = this;
        }

		/// <summary>
		/// Hooks for derived procedures, called through OnStartIteration, OnStep and
		/// OnConcludeIteration. Returning false or throwing marks the result Incomplete and
		/// triggers the error-case behavior; these defaults do nothing and succeed.
		/// </summary>
		protected virtual bool StartIteration(VFSequenceStepInfo sequenceStepInfo)
		{
			return true;
		}

		protected virtual bool Step(VFSequenceStepInfo sequenceStepInfo)
		{
			return true;
		}

		protected virtual bool ConcludeIteration(VFSequenceStepInfo sequenceStepInfo)
		{
			return true;
		}

        /// <summary>
        /// Finishes a run in a fixed order: record the calibration date, turn raw result details
        /// into tables, run the base cleanup, copy tables into the result, derive the state, save
        /// the result and graph files, refresh climate data and end the log context.
        /// sequenceComplete is false when the sequencer is aborting, which CompileResult turns into
        /// an Incomplete result.
        /// </summary>
        protected override bool CleanUp(Boolean sequenceComplete)
        {
            if (AppendDateToName)
            {
                UpdateLastCalibrationDate(DateTime.Now);
            }

            // Details are converted before the base cleanup and cleared right after, so each
            // object in ResultDetails produces its table only once.
            ConvertResultDetailsToTableData();
            ResultDetails.Clear();

            if (!base.CleanUp(sequenceComplete))
            {
                return false;
            }

            // A failing compile sets the state straight to Incomplete and skips the saving steps,
            // the climate update and the end of the log context.
            if (!CompileResult(sequenceComplete))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not compile procedure result");
                m_State.Value = SequenceTargetStateE.Incomplete;
                return false;
            }

            // CompileState must follow CompileResult, because it reads the result value that was
            // just finalized.
            CompileState();

            // The result is stored only in Run settings mode. The file name joins product number,
            // serial number, procedure ID and the date as year, month and day written without zero
            // padding.
            if (SettingsMode == SettingsModeE.Run)
            {
                DateTime time = DateTime.Now;
                string path = String.Concat(VFDirectories.GetDirectory("Temp"),
                                            String.Format("\\ValiFrame_{0}_{1}_{2}_{3}{4}{5}",
                                            Product.ProductNumber, Product.ProductInfo.SerialNumber, ProcedureID, time.Year, time.Month, time.Day));
                // A failed save only logs a warning; cleanup continues.
                if (!Result.SaveTo(path))
                {
                    Log(VFLogSeverityTypeE.Warning, "Procedure result {0} will not be reloadable since it could not be stored as \"{1}\"", new object[] { Result.Name, path });
                }
            }

            // assemble graph result file and save ... 
            try
            {
                // The worksheet is written only when at least one graph description was registered
                // through InitTableData(VFGraphTable); tables registered through the VFTableData
                // overload alone do not trigger it.
                if (this.m_GraphTableHashTable.Count > 0)
                {
                    // AttachViewer also shows the viewer; with no factory present it succeeds
                    // without creating one, and SaveToWorksheet then builds a temporary viewer
                    // itself.
                    if (m_Viewer == null)
                    {
                        AttachViewer(false);
                    }

                    // The path nests the station's string form under Temp\Results and ends with
                    // the sanitized Excel file name, an underscore and the product number.
                    string path = VFDirectories.GetDirectory("Temp") + "\\Results\\" + Station + "\\" +
                                    ExcelFileNameWithoutSpecialCharacters + "_" + Product.ProductNumber;

                    SaveToWorksheet(path);
                }
            }
            catch (Exception ex)
            {
                // Any exception from viewer creation or saving is logged and does not fail the
                // cleanup.
                Log(ex);
            }

			// A failed climate update after all saving still makes CleanUp return false, which
			// OnCleanUp turns into an Incomplete result.
			if ( null != Station )
			{
				if ( ! Station.UpdateTemperatureAndHumidity() )
				{
					return false;
				}
			}

            // Pairs with SetLogContext in Init.
            VFLog2.Instance.EndLogContext();

            return true;
        }

        /// <summary>
        /// Uses the procedure name when no Excel file name is set, then replaces special characters
        /// via VFObject.ReplaceSpecialCharacters.
        /// </summary>
        public string ExcelFileNameWithoutSpecialCharacters
        {
            get
            {
                if (ExcelFileName == "")
                    return VFObject.ReplaceSpecialCharacters(Name);
                else
                    return VFObject.ReplaceSpecialCharacters(ExcelFileName);
            }
        }

        /// <summary>
        /// Stores the date and, when date appending is on, rewrites the name as the part before the
        /// first ';' plus "; " and the date, so repeated calls replace the suffix instead of
        /// stacking it. The procedure tree node, if any, is initialized again with the renamed
        /// procedure.
        /// </summary>
        protected void UpdateLastCalibrationDate(DateTime lastCalibrationDate)
        {
            m_LastCalibrationDate.Value = lastCalibrationDate;
            if (m_AppendDateToName)
            {
                this.Name = this.Name.Split(';')[0] + "; " + m_LastCalibrationDate;

                if (this.TreeNodeState != null)
                {
                    VFProcedureTreeNode procTreeNode = this.TreeNodeState.Node as VFProcedureTreeNode;

                    if (procTreeNode != null)
                    {
                        procTreeNode.Init(this, procTreeNode.SequenceTreeView);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the attached viewer when one exists; otherwise builds a temporary viewer from the
        /// station's factory, attaches every table with column export on, saves, and detaches it
        /// again. The target directory is created when missing.
        /// </summary>
        public void SaveToWorksheet(string path)
        {
            bool clorupViewer = false;
            if (m_Viewer == null)
            {
                if (m_ViewerFactory == null)
                {
                    // The factory is created once and cached in m_ViewerFactory for later calls.
                    m_ViewerFactory = Station.CreateViewerFactory();
                }

                m_Viewer = m_ViewerFactory.CreateViewer();

                if (m_Viewer == null)
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                    return;
                }

                IVFGraphTableView view;
                foreach (VFTableData tbl in TableDataList)
                {
                    // A failed attach logs and returns before anything is saved.
                    if (!tbl.AttachViewer(m_Viewer, true, out view))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not attach graph/table viewer to table data \"{0}\"", tbl.Name);
                        return;
                    }
                }
                // Marks the viewer as temporary so it is detached after saving.
                clorupViewer = true;
            }

            System.IO.FileInfo fi = new System.IO.FileInfo(path);
            if (!fi.Directory.Exists) System.IO.Directory.CreateDirectory(fi.Directory.FullName);
            // Only a successful save is logged; a false return is silent.
            if (m_Viewer.SaveTo(path)) Log(VFLogSeverityTypeE.Info, "Test result saved to " + path);

            if (clorupViewer)
            {
                DetachViewer();
            }
        }

        /// <summary>
        /// Turns each waveform and color-grade object in ResultDetails into a graph table, renaming
        /// it by kind and position. The counters start at -1, so the first waveform becomes
        /// "Waveform 0" and the second "Waveform 1", counted apart from color grades. Objects of
        /// other types are skipped, and the return values of InitTableData are not checked.
        /// </summary>
        protected virtual void ConvertResultDetailsToTableData()
        {
            Int32 floopWaveformCounter = -1;
            Int32 floopColorgradeCounter = -1;
            foreach (Object result in this.ResultDetails)
            {
                VFWaveFormData floopWaveForm = result as VFWaveFormData;

                if (null != floopWaveForm)
                {
                    floopWaveformCounter++;

                    floopWaveForm.Name = string.Format("Waveform {0}", floopWaveformCounter);
                    InitTableData(floopWaveForm);
                }

                VFColorGradeData floopColorGrade = result as VFColorGradeData;

                if (null != floopColorGrade)
                {
                    floopColorgradeCounter++;

                    floopColorGrade.Name = string.Format("Color Grade {0}", floopColorgradeCounter);
                    InitTableData(floopColorGrade);
                }
            }
        }

        /// <summary>
        /// Builds an XY graph of BER against absolute delay, where each delay is the point's
        /// relative X plus XStart. The BER axis is fixed on a logarithmic scale from 1e-10 to 1
        /// whatever the data holds, and points are drawn as squares without a connecting line.
        /// </summary>
        protected bool InitTableData(VFBERBathtubData bathTub)
        {
            VFGraphTable graphTable = new VFGraphTable(bathTub.Name);

            // Starting values lie outside any real delay, so the first point sets both bounds.
            Double floopLowestDelay = 1e+30;
            Double floopHighestDelay = -1e+30;

            for (int bathTubPointIndex = 0; bathTubPointIndex < bathTub.BER.Count; bathTubPointIndex++)
            {
                Double floopAbsoluteX = bathTub.RelativeX[bathTubPointIndex] + bathTub.XStart.Value;

                if (floopLowestDelay > floopAbsoluteX)
                {
                    floopLowestDelay = floopAbsoluteX;
                }

                if (floopHighestDelay < floopAbsoluteX)
                {
                    floopHighestDelay = floopAbsoluteX;
                }
            }

            Double floopLowestBer = 1e-10;
            Double floopHighestBer = 1e0;

            // With fewer than two points the span would be empty, so the upper bound is set 1e-9
            // above the lower one. Example: a single point at 3e-10 gives an axis from 3e-10 to
            // 1.3e-9 before the 1e-15 margins.
            if (bathTub.BER.Count < 2)
            {
                floopHighestDelay = floopLowestDelay + 1e-9;
            }

            graphTable.Caption = bathTub.Name;
            graphTable.Title = bathTub.Name;
            graphTable.SubTitle = "BER Bathtub";

            // The fourth argument is an exponent that is a multiple of three, one step below the
            // magnitude of the larger bound: 3 * truncate(log10(max)/3 - 1). Example: max 2e-9
            // gives -8.7, then -2.9, -3.9, truncated to -3, so -9; max 2e9 gives 9.3, 3.1, 2.1,
            // truncated to 2, so 6.
            graphTable.DefineXAxis("Delay",
                                   new VFValue(floopLowestDelay - 1e-15, UnitType.Time),
                                   new VFValue(floopHighestDelay + 1e-15, UnitType.Time),
                                   3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestDelay), Math.Abs(floopHighestDelay))) / 3 - 1),
                                   ScaleType.Linear);

            graphTable.DefineY1Axis("BER",
                                    new VFValue(floopLowestBer, UnitType.NoUnit),
                                    new VFValue(floopHighestBer, UnitType.NoUnit),
                                    0,
                                    ScaleType.Logarithmic);

            graphTable.AddXY1Plot("Delay",
                                  6,
                                  15,
                                  "BER",
                                  6,
                                  15, false);

            // The "Result Details" parameter makes ShowResults put this table into the separate
            // result-details viewer.
            graphTable.AddParameter("Result Details", "Bathtub Data");

            // Registering the description creates the VFTableData under the same name, which the
            // next lines and AddXY look up.
            if (!InitTableData(graphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", graphTable.Name);
                return false;
            }

            ((m_TableDataHashTable[bathTub.Name] as VFTableData).Graph.Y1PlotList[0] as VFPlotData).LineStyle =
                LineStyleType.NoLine;
            ((m_TableDataHashTable[bathTub.Name] as VFTableData).Graph.Y1PlotList[0] as VFPlotData).Marker =
                MarkerType.Square;

            // The two VFValue objects are reused for every point, with only their Value changed
            // before each AddXY call.
            VFValue floopX = new VFValue("X", 0, UnitType.Time);
            VFValue floopY = new VFValue("Y", 0, UnitType.NoUnit);

            for (int bathTubPointIndex = 0; bathTubPointIndex < bathTub.BER.Count; bathTubPointIndex++)
            {
                floopX.Value = bathTub.RelativeX[bathTubPointIndex] + bathTub.XStart.Value;
                floopY.Value = bathTub.BER[bathTubPointIndex];

                if (!AddXY(bathTub.Name, "BER", floopX, floopY))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds an XY graph of power against frequency, sample i sitting at StartFrequency + i *
        /// DeltaFrequency. The power axis bounds come from the spectrum's stored minimum and
        /// maximum power, not from the samples, and the table's "Main" column bunch is cleared
        /// after all points are added.
        /// </summary>
        protected bool InitTableData(VFSpectrumData spectrum)
        {
            VFGraphTable graphTable = new VFGraphTable(spectrum.Name);

            double floopLowestFrequency = spectrum.StartFrequency.Value;
            double floopLowestPower = spectrum.MinPower.Value;

            // The upper bound is one step past the last sample: 100 samples from 1e9 in steps of
            // 1e6 give 1.1e9.
            double floopHighestFrequency = spectrum.StartFrequency.Value + spectrum.DeltaFrequency.Value * spectrum.Data.Count;
            double floopHighestPower = spectrum.MaxPower.Value;

            // An empty spectrum would give equal bounds, so the span is widened to 1e9.
            if (spectrum.Data.Count == 0)
            {
                floopHighestFrequency = floopLowestFrequency + 1e9;
            }

            graphTable.Caption = spectrum.Name;
            graphTable.Title = spectrum.Name;
            graphTable.SubTitle = "Spectrum Analyzer Screendump";

            graphTable.DefineXAxis("Frequency",
                                   new VFValue(floopLowestFrequency - 1e-15, UnitType.Frequency),
                                   new VFValue(floopHighestFrequency + 1e-15, UnitType.Frequency),
                                   3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestFrequency), Math.Abs(floopHighestFrequency))) / 3 - 1),
                                   ScaleType.Linear);

            // Both power bounds are built with MinPower's unit.
            graphTable.DefineY1Axis("Power",
                                    new VFValue(floopLowestPower - 1e-15, spectrum.MinPower.Unit),
                                    new VFValue(floopHighestPower + 1e-15, spectrum.MinPower.Unit),
                                    3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestPower), Math.Abs(floopHighestPower))) / 3 - 1),
                                    ScaleType.Linear);

            graphTable.AddXY1Plot("Frequency",
                                  6,
                                  15,
                                  "Spectrum Data",
                                  6,
                                  15, false);

            graphTable.AddParameter("Result Details", "Spectrum Data");

            if (!InitTableData(graphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", graphTable.Name);
                return false;
            }

            ((m_TableDataHashTable[spectrum.Name]
              as VFTableData).Graph.Y1PlotList[0]
              as VFPlotData).Marker =
                MarkerType.Circle;

            VFValue floopFrequency = new VFValue("X", 0, UnitType.Frequency);
            VFValue floopPower = new VFValue("Y", 0, spectrum.MinPower.Unit);

            for (int powerIndex = 0; powerIndex < spectrum.Data.Count; powerIndex++)
            {
                double floopNewFrequency = spectrum.StartFrequency.Value + powerIndex * spectrum.DeltaFrequency.Value;
                double floopNewPower = spectrum.Data.Get(powerIndex);

                floopFrequency.Value = floopNewFrequency;
                floopPower.Value = floopNewPower;

                if (!AddXY(spectrum.Name, "Spectrum Data", floopFrequency, floopPower))
                {
                    return false;
                }
            }

            ((m_TableDataHashTable[spectrum.Name]
              as VFTableData).ColumnsBunchHashTable["Main"]
              as VFColumnsBunchData).Clear();

            return true;
        }

        /// <summary>
        /// Builds an XY graph of level against time for oscilloscope samples, sample i at StartTime
        /// + i * DeltaTime; the level axis uses the stored minimum and maximum level, and points
        /// are squares without lines. The "Main" column bunch is cleared after plotting.
        /// </summary>
        protected bool InitTableData(VFWaveFormData waveForm)
        {
            VFGraphTable graphTable = new VFGraphTable(waveForm.Name);

            double floopLowestTime = waveForm.StartTime.Value;
            double floopLowestLevel = waveForm.MinLevel.Value;

            // As for the spectrum, the upper bound lies one step past the last sample: 1000
            // samples from 0 in steps of 1e-12 end at 1e-9.
            double floopHighestTime = waveForm.StartTime.Value + waveForm.DeltaTime.Value * waveForm.Data.Count;
            double floopHighestLevel = waveForm.MaxLevel.Value;

            // An empty waveform gets a 1e-9 span so the time axis does not have zero width.
            if (waveForm.Data.Count == 0)
            {
                floopHighestTime = floopLowestTime + 1e-9;
            }

            graphTable.Caption = waveForm.Name;
            graphTable.Title = waveForm.Name;
            graphTable.SubTitle = "Oscilloscope Screendump";

            graphTable.DefineXAxis("Time",
                                   new VFValue(floopLowestTime - 1e-15, UnitType.Time),
                                   new VFValue(floopHighestTime + 1e-15, UnitType.Time),
                                   3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestTime), Math.Abs(floopHighestTime))) / 3 - 1),
                                   ScaleType.Linear);

            graphTable.DefineY1Axis("Level",
                                    new VFValue(floopLowestLevel - 1e-15, waveForm.MinLevel.Unit),
                                    new VFValue(floopHighestLevel + 1e-15, waveForm.MinLevel.Unit),
                                    3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestLevel), Math.Abs(floopHighestLevel))) / 3 - 1), ScaleType.Linear);

            graphTable.AddXY1Plot("Time",
                                  6,
                                  15,
                                  "Waveform Data",
                                  6,
                                  15, false);

            graphTable.AddParameter("Result Details", "Waveform Data");

            if (!InitTableData(graphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", graphTable.Name);
                return false;
            }

            ((m_TableDataHashTable[waveForm.Name] as VFTableData).Graph.Y1PlotList[0] as VFPlotData).LineStyle =
                LineStyleType.NoLine;
            ((m_TableDataHashTable[waveForm.Name] as VFTableData).Graph.Y1PlotList[0] as VFPlotData).Marker =
                MarkerType.Square;

            VFValue floopX = new VFValue("X", 0, UnitType.Time);
            VFValue floopY = new VFValue("Y", 0, waveForm.MinLevel.Unit);

            for (int floopXIndex = 0; floopXIndex < waveForm.Data.Count; floopXIndex++)
            {
                // Levels are plotted as stored, in MinLevel's unit.
                double floopNewX = waveForm.StartTime.Value + floopXIndex * waveForm.DeltaTime.Value;
                double floopNewY = waveForm.Data.Get(floopXIndex);

                floopX.Value = floopNewX;
                floopY.Value = floopNewY;

                if (!AddXY(waveForm.Name, "Waveform Data", floopX, floopY))
                {
                    return false;
                }
            }

            ((m_TableDataHashTable[waveForm.Name]
              as VFTableData).ColumnsBunchHashTable["Main"]
              as VFColumnsBunchData).Clear();

            return true;
        }

        /// <summary>
        /// Splits a color-grade hit matrix into plots by hit count in power-of-two bins named 1, 2,
        /// 3-4, 5-8 and so on, each in its own color, and adds one point per cell at its time
        /// (column) and level (row). The number of bins follows from the largest count found; cells
        /// whose count rounds below 1 are not plotted.
        /// </summary>
        protected bool InitTableData(VFColorGradeData colorGrade)
        {
            VFGraphTable graphTable = new VFGraphTable(colorGrade.Name);

            Double floopLowestTime = colorGrade.StartTime.Value;
            Double floopLowestLevel = colorGrade.StartLevel.Value;

            Double floopHighestTime = colorGrade.StartTime.Value + colorGrade.DeltaTime.Value * colorGrade.Data.NumberOfColumns;
            Double floopHighestLevel = colorGrade.StartLevel.Value + colorGrade.DeltaLevel.Value * colorGrade.Data.NumberOfRows;

            Double floopMaxValue = 0;
            // Scans every cell for the largest count; an empty or all-zero matrix leaves it at 0,
            // which still yields one bin.
            for (Int32 floopRowIndex = 0; floopRowIndex < colorGrade.Data.NumberOfRows; floopRowIndex++)
            {
                for (Int32 floopColumnIndex = 0; floopColumnIndex < colorGrade.Data.NumberOfColumns; floopColumnIndex++)
                {
                    if (floopMaxValue < colorGrade.Data.Get(floopRowIndex, floopColumnIndex))
                    {
                        floopMaxValue = colorGrade.Data.Get(floopRowIndex, floopColumnIndex);
                    }
                }
            }

            // Missing columns or rows would give a zero-width axis, so fixed spans of 1e-9 in time
            // and 1e-3 in level are used instead.
            if (colorGrade.Data.NumberOfColumns == 0)
            {
                floopHighestTime = floopLowestTime + 1e-9;
            }

            if (colorGrade.Data.NumberOfRows == 0)
            {
                floopHighestLevel = floopLowestLevel + 1e-3;
            }

            Int32 floopNeededBunches = 1;
            Int32 floopValueInBin = 1;

            // Doubles the bin ceiling until it covers the largest count, adding one bin each time.
            // Example: max 5 gives ceilings 1, 2, 4, 8 and so 4 bins, named "1", "2", "3-4" and
            // "5-8". Adding 0.1 before truncating makes 4.95 count as 5.
            while ((Int32)(floopMaxValue + 0.1) > floopValueInBin)
            {
                floopNeededBunches += 1;

                floopValueInBin *= 2;
            }

            graphTable.Caption = colorGrade.Name;
            graphTable.Title = colorGrade.Name;
            graphTable.SubTitle = "Oscilloscope Screendump";

            graphTable.DefineXAxis("Time",
                                   new VFValue(floopLowestTime - 1e-15, UnitType.Time),
                                   new VFValue(floopHighestTime + 1e-15, UnitType.Time),
                                   3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestTime), Math.Abs(floopHighestTime))) / 3 - 1),
                                   ScaleType.Linear);

            graphTable.DefineY1Axis("Level",
                                    new VFValue(floopLowestLevel - 1e-15, colorGrade.StartLevel.Unit),
                                    new VFValue(floopHighestLevel + 1e-15, colorGrade.StartLevel.Unit),
                                    3 * (int)(Math.Log10(Math.Max(Math.Abs(floopLowestLevel), Math.Abs(floopHighestLevel))) / 3 - 1),
                                    ScaleType.Linear);

            // Creates one plot per bin in bin order; the style and color loops below rely on that
            // order through Y1PlotList[bin].
            for (Int32 floopCurrentBin = 0; floopCurrentBin < floopNeededBunches; floopCurrentBin++)
            {
                String floopBinInStr;

                if (floopCurrentBin == 0)
                {
                    floopBinInStr = "1";
                }
                else if (floopCurrentBin == 1)
                {
                    floopBinInStr = "2";
                }
                else
                {
                    // For bin n of 2 or more the range is 2^(n-1)+1 to 2^n, so bin 3 covers 5-8.
                    // This overwrites floopValueInBin, the ceiling left from the counting loop.
                    floopValueInBin = (Int32) (Math.Pow(2, floopCurrentBin) + 0.1);

                    Int32 floopValueLowerBound = floopValueInBin / 2 + 1;
                    
                    floopBinInStr = string.Format("{0}-{1}", floopValueLowerBound, floopValueInBin);
                }

                graphTable.AddXY1Plot(string.Format("Time {0}", floopBinInStr), 6, 15, string.Format("Color Grade Data {0}", floopBinInStr),
                                      6, 15, false);
            }

            graphTable.AddParameter("Result Details", "Color Grade Data");

            if (!InitTableData(graphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", graphTable.Name);
                return false;
            }

            // Style changes are made on the registered table data after InitTableData, so the
            // plots must already exist there.
            for (Int32 floopCurrentBin = 0; floopCurrentBin < floopNeededBunches; floopCurrentBin++)
            {
                ((m_TableDataHashTable[colorGrade.Name] as VFTableData).Graph.Y1PlotList[floopCurrentBin] as VFPlotData).LineStyle =
                    LineStyleType.NoLine;
            }
            for (Int32 floopCurrentBin = 0; floopCurrentBin < floopNeededBunches; floopCurrentBin++)
            {
                ((m_TableDataHashTable[colorGrade.Name] as VFTableData).Graph.Y1PlotList[floopCurrentBin] as VFPlotData).Marker =
                  MarkerType.Square;
            }

            // Bins 0 to 7 get distinct fixed colors; every bin from 8 on shares the last color.
            for (Int32 floopCurrentBin = 0; floopCurrentBin < floopNeededBunches; floopCurrentBin++)
            {
                System.Drawing.Color floopColor;
                if (floopCurrentBin == 0)
                {
                    floopColor = System.Drawing.Color.FromArgb(0, 255, 0);
                }
                else if (floopCurrentBin == 1)
                {
                    floopColor = System.Drawing.Color.FromArgb(0, 0, 255);
                }
                else if (floopCurrentBin == 2)
                {
                    floopColor = System.Drawing.Color.FromArgb(255, 0, 255);
                }
                else if (floopCurrentBin == 3)
                {
                    floopColor = System.Drawing.Color.FromArgb(153,51,0);
                }
                else if (floopCurrentBin == 4)
                {
                    floopColor = System.Drawing.Color.FromArgb(255,0,0);
                }
                else if (floopCurrentBin == 5)
                {
                    floopColor = System.Drawing.Color.FromArgb(255, 153, 0);
                }
                else if (floopCurrentBin == 6)
                {
                    floopColor = System.Drawing.Color.FromArgb(255,204,0);
                }
                else if (floopCurrentBin == 7)
                {
                    floopColor = System.Drawing.Color.FromArgb(255,255,0);
                }
                else 
                {
                    floopColor = System.Drawing.Color.FromArgb(255,255,153);
                }

                ((m_TableDataHashTable[colorGrade.Name] as VFTableData).Graph.Y1PlotList[floopCurrentBin] as VFPlotData).PlotColor = floopColor;
            }

            VFValue floopTime = new VFValue("X", 0, UnitType.Time);
            VFValue floopLevel = new VFValue("Y", 0, colorGrade.StartLevel.Unit);

            for (int floopRowIndex = 0; floopRowIndex < colorGrade.Data.NumberOfRows; floopRowIndex++)
            {
                for (int floopColumnIndex = 0; floopColumnIndex < colorGrade.Data.NumberOfColumns; floopColumnIndex++)
                {
                    Double floopCurrentTime = colorGrade.StartTime.Value + floopColumnIndex * colorGrade.DeltaTime.Value;
                    Double floopCurrentLevel = colorGrade.StartLevel.Value + floopRowIndex * colorGrade.DeltaLevel.Value;
                    // The count is truncated after adding 0.1, so 2.95 counts as 3 and 0.5 as 0.
                    Int32 floopIntResult = (Int32)(colorGrade.Data.Get(floopRowIndex, floopColumnIndex) + 0.1);

                    floopTime.Value = floopCurrentTime;
                    floopLevel.Value = floopCurrentLevel;

                    Int32 floopBin = -1;
                    String floopResultInStr = "";
                    // Finds the bin the same way the plots were named: counts 1 and 2 have their
                    // own bins, larger counts step through ceilings 4, 8, 16 until one covers the
                    // count. Example: count 6 tries bin 2 (3-4), then bin 3 (5-8), and goes to
                    // plot "Color Grade Data 5-8". A count of 0 leaves floopBin at -1 and adds
                    // nothing.
                    if (floopIntResult == 1)
                    {
                        floopBin = 0;

                        floopResultInStr = "1";
                    }
                    else if (floopIntResult == 2)
                    {
                        floopBin = 1;

                        floopResultInStr = "2";
                    }
                    else if (floopIntResult > 2)
                    {
                        floopBin = 1;
                        do
                        {
                            floopBin += 1;

                            floopValueInBin = (int)(Math.Pow(2, floopBin) + 0.1);

                            Int32 floopValueLowerBound = floopValueInBin / 2 + 1;

                            floopResultInStr = string.Format("{0}-{1}", floopValueLowerBound, floopValueInBin);
                        } while (floopIntResult > floopValueInBin);
                    }

                    if (floopBin >= 0)
                    {
                        // The plot is found by its name string, so the text built here must match
                        // the one used when the plots were created.
                        if (!AddXY(colorGrade.Name, string.Format("Color Grade Data {0}", floopResultInStr), floopTime, floopLevel))
                        {
                            return false;
                        }
                    }
                }
            }

            ((m_TableDataHashTable[colorGrade.Name]
              as VFTableData).ColumnsBunchHashTable["Main"]
              as VFColumnsBunchData).Clear();

            return true;
        }

        /// <summary>
        /// Opens up to two viewers for the current result: one for ordinary tables and one for
        /// tables carrying the "Result Details" parameter. Header and footer parameters are first
        /// added to any table lacking them. Returns true without showing anything when there is no
        /// result, no station or no result data.
        /// </summary>
        protected virtual bool ShowResults()
        {
            if (this.Result != null)
            {
                // ReloadResults is a virtual hook; a false return stops before any viewer is
                // created.
                if (!ReloadResults())
                {
                    return false;
                }
                VFStation floopStation = Station;

                if (floopStation != null)
                {
                    if (Result.ResultData.Count > 0)
                    {
                        IVFGraphTableViewerFactory floopViewerFactory = floopStation.CreateViewerFactory();

                        if (floopViewerFactory == null)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                            return false;
                        }

                        Log("Showing results");

                        IVFGraphTableViewer floopViewer = floopViewerFactory.CreateViewer();

                        if (floopViewer == null)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");

                            return false;
                        }

                        foreach (VFTableData tbl in Result.ResultData)
                        {
                            if (tbl.ParameterHashTable["<Header>"] == null)
                            {
                                tbl.AddParameter("<Header>", GetHeader());
                            }

                            if (tbl.ParameterHashTable["<Footer>"] == null)
                            {
                                tbl.AddParameter("<Footer>", GetFooter());
                            }
                        }

                        // The first loop sorts tables into the two groups: ordinary tables get
                        // their view at once, detail tables are only flagged for the second
                        // viewer.
                        Boolean floopShowResultViewer = false;
                        Boolean floopShowResultDetailsViewer = false;

                        foreach (VFTableData tbl in Result.ResultData)
                        {
                            if (tbl.ParameterHashTable["Result Details"] == null)
                            {
                                IVFGraphTableView view;

                                if (!tbl.CreateView(floopViewer, out view))
                                {
                                    Log(VFLogSeverityTypeE.Critical, "Could not create graph/table view for table data \"{0}\"", tbl.Name);
                                    return false;
                                }

                                floopShowResultViewer = true;
                            }
                            else
                            {
                                floopShowResultDetailsViewer = true;
                            }
                        }

                        // When every table is a detail table, the first factory is closed instead
                        // of showing an empty viewer.
                        if (floopShowResultViewer)
                        {
                            floopViewer.Show();
                        }
                        else
                        {
                            floopViewerFactory.Close();
                        }

                        if (floopShowResultDetailsViewer)
                        {
                            // A second factory is created so the detail tables appear in a viewer
                            // of their own.
                            floopViewerFactory = floopStation.CreateViewerFactory();

                            if (floopViewerFactory == null)
                            {
                                Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                                return false;
                            }

                            Log("Showing result details");

                            floopViewer = floopViewerFactory.CreateViewer();

                            if (floopViewer == null)
                            {
                                Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");

                                return false;
                            }

                            foreach (VFTableData tbl in Result.ResultData)
                            {
                                IVFGraphTableView view;

                                if (tbl.ParameterHashTable["Result Details"] != null)
                                {
                                    if (!tbl.CreateView(floopViewer, out view))
                                    {
                                        Log(VFLogSeverityTypeE.Critical, "Could not create graph/table view for table data \"{0}\"", tbl.Name);
                                        return false;
                                    }
                                }
                            }
                            floopViewer.Show();
                        }
                    }
                }
            }        
            return true;
        }

        /// <summary>
        /// Completes a graph description with parameters and turns it into registered table data.
        /// Parameters come from properties of this procedure and its sequence parents, then header,
        /// station label and user parameters, then footer. The table data is appended to
        /// TableDataList and stored by name in TableDataHashTable, and the description in
        /// m_GraphTableHashTable, which the typed Add helpers need.
        /// </summary>
        protected bool InitTableData(VFGraphTable graphTable)
        {
            ArrayList keys;
            ArrayList entries;
            ArrayList descriptions;

            graphTable.GetParameters(out keys, out entries, out descriptions);

            foreach (VFObject floopProperty in GetRelatedProperties())
            {
                // Internal and ReadOnly properties are always written, Editable ones only outside
                // compliance mode, NotVisible ones never. Names already present on the description
                // are left as they are.
                if ((!Product.ComplianceMode && floopProperty.Visibility == VFVisibilityE.Editable) ||
                     (floopProperty.Visibility == VFVisibilityE.Internal || floopProperty.Visibility == VFVisibilityE.ReadOnly))
                {
                    if (!keys.Contains(floopProperty.Name))
                    {
                        // Each value gets a leading apostrophe and has '|' replaced by ';', so
                        // "a|b" is stored as "'a;b".
                        string str = floopProperty.ToString();
                        str = str.Replace("|", ";");
                        graphTable.AddParameter(floopProperty.Name,"'" + str);
                    }
                }
            }

            graphTable.AddParameter("<Header>",GetHeader());
            
            // Station is read without a null check, so this overload needs a resolved station.
            if (Station.UserLabel != "")
			{
				string label = string.Format("{0}",Station.UserLabel);
				graphTable.AddParameter("Label",label);
			}

			if (Station.UserParameter != null)
			{
			   foreach(VFString param in Station.UserParameter)
				graphTable.AddParameter(param.Name,param.Value);
			}

            graphTable.AddParameter("<Footer>", GetFooter());

            VFTableData tableData;

            // The shared static factory builds the VFTableData; both a false return and a null
            // result count as failure.
            if (!m_TableDataFactory.CreateTableData(graphTable, out tableData))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not create table data object");
                return false;
            }

            if (tableData == null)
            {
                Log(VFLogSeverityTypeE.Critical, "Table data object not properly created");
                return false;
            }

            this.TableDataList.Add(tableData);

            // Remove before Add because Hashtable.Add throws on a duplicate key; a second table
            // with the same name replaces the first in the lookup, while TableDataList receives
            // another entry.
            this.TableDataHashTable.Remove(tableData.Name);
            this.TableDataHashTable.Add(tableData.Name, tableData);

            this.m_GraphTableHashTable.Remove(graphTable.Name);
            this.m_GraphTableHashTable.Add(graphTable.Name, graphTable);

            return true;
        }

        /// <summary>
        /// Registers ready-made table data without a graph description, adding header, label, user
        /// parameters and footer. Such tables have no entry in m_GraphTableHashTable, so SetX,
        /// AddY, AddXY and the AddResult helpers reject them, while AddEntry and SetParameter work.
        /// </summary>
        protected bool InitTableData(VFTableData tableData)
        {
            if (tableData == null)
            {
                Log(VFLogSeverityTypeE.Critical, "Table data object not properly created");
                return false;
            }

            tableData.AddParameter("<Header>", GetHeader());

            if (Station.UserLabel != "")
            {
                // Unlike the graph-table overload, the label here is prefixed with "Label: ".
                string label = string.Format("Label: {0}", Station.UserLabel);
                tableData.AddParameter("Label", label);
            }

            if (Station.UserParameter != null)
            {
                foreach (VFString param in Station.UserParameter)
                    tableData.AddParameter(param.Name, param.Value);
            }

            tableData.AddParameter("<Footer>", GetFooter());

            this.TableDataList.Add(tableData);

            this.TableDataHashTable.Remove(tableData.Name);
            this.TableDataHashTable.Add(tableData.Name, tableData);

            return true;
        }

        /// <summary>
        /// Example: product number P1, serial S2 and station name St give "Product Number: P1
        /// SN: S2  St"; with an empty serial the SN part is dropped, leaving "Product Number: P1
        /// St". The four spaces come from the separator placed both after the product number and
        /// before the next part.
        /// </summary>
        public string GetHeader()
        {
            string floopSeparator = "  ";
            string floopResult = string.Format("Product Number: {0}{1}", Product.ProductInfo.ProductNumber, floopSeparator);
            if (Product.ProductInfo.SerialNumber != "")
            {
                floopResult += string.Format("{0}SN: {1}", floopSeparator, Product.ProductInfo.SerialNumber);
            }
            floopResult += string.Format("{0}{1}", floopSeparator, Station.StationName);

            return floopResult;
        }

        /// <summary>
        /// Joins user name and time stamp with two-space separators and ends with one. The current
        /// result's time stamp is used when a result exists; otherwise the procedure's own
        /// TimeStamp.
        /// </summary>
        public string GetFooter()
        {
            string floopSeparator = "  ";
            string floopResult;

            if (Result != null)
            {
                floopResult = string.Format("{0}{1}{2}{3}", Station.UserName, floopSeparator, Result.TimeStamp, floopSeparator);
            }
            else
            {
                floopResult = string.Format("{0}{1}{2}{3}", Station.UserName, floopSeparator, TimeStamp, floopSeparator);
            }
            return floopResult;
        }

        public System.Collections.Hashtable TableDataHashTable
        {
            get
            {
                return this.m_TableDataHashTable;
            }
        }

        /// <summary>
        /// Finalizes the current result after a run: an aborted run forces Incomplete, otherwise
        /// the value set during the run is kept. It copies naming data, sequence info and the time
        /// elapsed since StartTime, then appends every table in TableDataList to ResultData. It is
        /// virtual; a false return makes CleanUp log and set the state to Incomplete.
        /// </summary>
        protected virtual bool CompileResult(bool sequenceComplete)
		{
			if (!sequenceComplete)
			{
				// Only the aborted case is set here; a passed or failed value must already be on
				// the result.
				Result.Value = ProcedureResultType.Incomplete;
			}

			Result.GeneratedInCurrentRunTime = true;
            Result.ProcedureName = this.Name;
            Result.ProcedureSetName = this.ProcedureSet.Name;
            Result.ProcedureSubsetName = this.ProcedureSet.Name;
			Result.ProductName = this.Product.Name;
			Result.FamilyName = this.Family.Name;
			Result.StationName = this.Station.Name;
			Result.ProcedureID = this.ProcedureID;
			Result.ProductInfo = this.Product.ProductInfo;
            Result.SequenceInfo = Sequencer.SequenceInfo;

            Result.Duration = DateTime.Now - Result.StartTime;

            foreach (VFTableData floopTableData in this.TableDataList)
            {
                Result.ResultData.Add(floopTableData);
            }

            if (Result != null)
            {
                Result.ViewerFactory = ViewerFactory;
            }

            return true;
        }

		/// <summary>
		/// Detaches any old viewer, creates a new one from the cached factory, attaches every table
		/// and shows it. A missing factory is only a warning and returns true with no viewer; a
		/// null viewer or a failed attach returns false.
		/// </summary>
		public bool AttachViewer(Boolean exportColumnData)
		{
			DetachViewer();

			if (m_ViewerFactory == null)
			{
				Log(VFLogSeverityTypeE.Warning, "No graph/table viewer factory present");
				return true;
			}

			m_Viewer = m_ViewerFactory.CreateViewer();

			if (m_Viewer == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
				return false;
			}

			foreach (VFTableData tableData in TableDataList)
			{
				IVFGraphTableView view;

				if (! tableData.AttachViewer(m_Viewer, exportColumnData, out view))
				{
					Log(VFLogSeverityTypeE.Critical, "Could not attach graph/table viewer to table data \"{0}\"", tableData.Name);
					return false;
				}
			}

			m_Viewer.Show();

			return true;
		}


		/// <summary>
		/// Closes the viewer and detaches every table; an exception is logged and reported as
		/// false.
		/// </summary>
		public bool DetachViewer()
		{
			try
			{
				if (m_Viewer != null)
				{
					m_Viewer.Close();
				}

				foreach (VFTableData tableData in TableDataList)
				{
					tableData.DetachViewer();
				}

				m_Viewer = null;
			}
			catch (Exception exc)
			{
				Log(exc);
				return false;
			}

			return true;
		}

		public IVFGraphTableViewerFactory ViewerFactory
		{
			get { return m_ViewerFactory; }
		}

		public IVFGraphTableViewer Viewer
		{
			get { return m_Viewer; }
		}

		/// <summary>
		/// Appends a text entry to a named column of a registered table; an unknown table name or a
		/// rejected entry logs a critical message and returns false. Works for tables from either
		/// InitTableData overload.
		/// </summary>
		protected bool AddEntry(string tableName, string columnName, string entry)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}
 
			if (!tableData.AddEntry(columnName,entry))
			{
				Log(VFLogSeverityTypeE.Critical, "Could not add string entry to column \"{0}\" in table \"{1}\"",columnName, tableData.Name);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Same as the text overload, with an RGB color passed through to the table.
		/// </summary>
		protected bool AddEntry(string tableName, string columnName, string entry, Int32 Red, Int32 Green, Int32 Blue)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			if (!tableData.AddEntry(columnName, entry, Red, Green, Blue))
			{
                Log(VFLogSeverityTypeE.Critical, "Could not add string entry to column \"{0}\" in table \"{1}\"", columnName, tableData.Name);
				return false;
			}

			return true;
		}

		protected bool AddEntry(string tableName, string columnName, VFValue entry)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			if (!tableData.AddEntry(columnName, entry))
			{
				Log(VFLogSeverityTypeE.Critical, "Could not add number entry to column \"{0}\" in table \"{1}\"", columnName, tableData.Name);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Plain numbers are wrapped as unitless values.
		/// </summary>
		protected bool AddEntry(string tableName, string columnName, double entry)
		{
			return AddEntry(tableName, columnName, new VFValue(entry, UnitType.NoUnit));
		}

        /// <summary>
        /// A rejected parameter returns false without logging, unlike the other helpers.
        /// </summary>
        protected bool SetParameter(string tableName, string parameterName, string parameterValue)
        {
            VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

            if (tableData == null)
            {
                Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
                return false;
            }

            if (!tableData.SetParameter(parameterName,parameterValue))
                return false;

            return true;
        }

		/// <summary>
		/// Unitless convenience overload.
		/// </summary>
		protected bool SetX(string tableName, double x)
		{
			return SetX(tableName, new VFValue(x, UnitType.NoUnit));
		}

		/// <summary>
		/// Sets the shared x value of a one-x, multiple-y table. The checks run in order: the table
		/// exists, a description with the same name exists, its type is OneXMultipleY, and the
		/// table has a graph named "Main"; the first failure logs and returns false.
		/// </summary>
		protected bool SetX(string tableName, VFValue x)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description with name \"{0}\" does not exist", tableData.Name);
				return false;
			}

			if (graphTableDescription.Type != GraphTableType.OneXMultipleY)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description for table \"{0}\" says that this table does not support SetX(...) calls", tableData.Name);
				return false;
			}

            VFGraphData graphData = tableData.GraphHashTable[m_MainStr] as VFGraphData;

			if (graphData == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph with name \"{0}\" does not exist in table \"{1}\"", m_MainStr, tableData.Name);
				return false;
			}

			if (!graphData.SetX(x))
			{
                Log(VFLogSeverityTypeE.Critical, "Could not set x value in table \"{0}\"", tableData.Name);
                return false;
			}

			return true;
		}


		protected bool AddY(string tableName, string plotName, double y)
		{
			return AddY(tableName, plotName, new VFValue(y, UnitType.NoUnit));
		}

		/// <summary>
		/// Adds a y value to the named plot of the "Main" graph in a OneXMultipleY table, after the
		/// same four checks as SetX.
		/// </summary>
		protected bool AddY(string tableName, string plotName, VFValue y)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description with name \"{0}\" does not exist", tableData.Name);
				return false;
			}

			if (graphTableDescription.Type != GraphTableType.OneXMultipleY)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description for table \"{0}\" says that this table does not support AddY(...) calls", tableData.Name);
				return false;
			}

            VFGraphData graphData = tableData.GraphHashTable[m_MainStr] as VFGraphData;

			if (graphData == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph with name \"{0}\" does not exist in table \"{1}\"", m_MainStr, tableData.Name);
				return false;
			}

			if (!graphData.AddY(plotName,y))
			{
                Log(VFLogSeverityTypeE.Critical, "Could not add y value to plot \"{0}\" in table \"{1}\"", plotName, tableData.Name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Like AddY, with an uncertain value passed to the graph's AddYdY.
		/// </summary>
		protected bool AddYdY(string tableName, string plotName, VFUncertainValue y)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description with name \"{0}\" does not exist", tableData.Name);
				return false;
			}

			if (graphTableDescription.Type != GraphTableType.OneXMultipleY)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description for table \"{0}\" says that this table does not support AddYdY(...) calls", tableData.Name);
				return false;
			}

            VFGraphData graphData = tableData.GraphHashTable[m_MainStr] as VFGraphData;

			if (graphData == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph with name \"{0}\" does not exist in table \"{1}\"", m_MainStr, tableData.Name);
				return false;
			}

			if (!graphData.AddYdY(plotName, y))
			{
                Log(VFLogSeverityTypeE.Critical, "Could not add y value to plot \"{0}\" in table \"{1}\"", plotName, tableData.Name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds an (x, y) pair to a named plot; only tables described as XYPairs accept it. The
		/// bathtub, spectrum, waveform and color-grade builders add their points through this
		/// helper.
		/// </summary>
		protected bool AddXY(string tableName, string plotName, VFValue x, VFValue y)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description with name \"{0}\" does not exist", tableData.Name);
				return false;
			}

			if (graphTableDescription.Type != GraphTableType.XYPairs)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description for table \"{0}\" says that this table does not support AddXY(...) calls", tableData.Name);
				return false;
			}

            VFGraphData graphData = tableData.GraphHashTable[m_MainStr] as VFGraphData;

			if (graphData == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph with name \"{0}\" does not exist in table \"{1}\"", m_MainStr, tableData.Name);
				return false;
			}

			if (!graphData.AddXY(plotName, x, y))
			{
                Log(VFLogSeverityTypeE.Critical, "Could not add (x,y) pair to plot \"{0}\" in table \"{1}\"", plotName, tableData.Name);
				return false;
			}

			return true;
		}

		/// <summary>
		/// XYPairs variant taking an uncertain y value.
		/// </summary>
		protected bool AddXYdY(string tableName, string plotName, VFValue x, VFUncertainValue y)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log(VFLogSeverityTypeE.Critical, "Table with name \"{0}\" does not exist", tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description with name \"{0}\" does not exist", tableData.Name);
				return false;
			}

			if (graphTableDescription.Type != GraphTableType.XYPairs)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph/table description for table \"{0}\" says that this table does not support AddXYdY(...) calls", tableData.Name);
				return false;
			}

            VFGraphData graphData = tableData.GraphHashTable[m_MainStr] as VFGraphData;

			if (graphData == null)
			{
                Log(VFLogSeverityTypeE.Critical, "Graph with name \"{0}\" does not exist in table \"{1}\"", m_MainStr, tableData.Name);
				return false;
			}

			if (!graphData.AddXYdY(plotName, x, y))
			{
                Log(VFLogSeverityTypeE.Critical, "Could not add (x,uncertain y) pair to plot \"{0}\" in table \"{1}\"", plotName, tableData.Name);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes "pass" or "*** FAIL ***" into the "Result" column; refused when the description
		/// declares no pass/fail column.
		/// </summary>
		protected bool AddResult(string tableName, bool result)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log( VFLogSeverityTypeE.Critical,"Table with name \"{0}\" does not exist",tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
				Log( VFLogSeverityTypeE.Critical,"Graph/table description with name \"{0}\" does not exist",tableData.Name);
				return false;
			}

            if (graphTableDescription.PassFailColumn == PassFailColumnType.NoPassFailColumn)
			{
				Log( VFLogSeverityTypeE.Critical,"Graph/table description for table \"{0}\" says that this table does not support AddResult(...) calls",tableData.Name);
				return false;
			}

            if (!tableData.AddEntry("Result", result ? m_PassStr : m_FailStr))
			{
				Log( VFLogSeverityTypeE.Critical,"Cannot add result entry to table");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The Y1 and Y2 variants write into "Result 1" or "Result 2" and require the
		/// OneForAllYPlusOneForAllY1PlusOneForAllY2 layout.
		/// </summary>
		protected bool AddY1Result(string tableName, bool result)
		{
			return AddYResult(tableName, result, true);
		}

		protected bool AddY2Result(string tableName, bool result)
		{
			return AddYResult(tableName, result, false);
		}

		private bool AddYResult(string tableName, bool result, bool addY1Result)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log( VFLogSeverityTypeE.Critical,"Table with name \"{0}\" does not exist",tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
				Log( VFLogSeverityTypeE.Critical,"Graph/table description with name \"{0}\" does not exist",tableData.Name);
				return false;
			}

            if (graphTableDescription.PassFailColumn != PassFailColumnType.OneForAllYPlusOneForAllY1PlusOneForAllY2)
			{
				Log( VFLogSeverityTypeE.Critical,"Graph/table description for table \"{0}\" says that this table does not support AddY1Result(...) or AddY2Result(...) calls", tableData.Name);
				return false;
			}

			string columnName;
			
			if ( addY1Result )
			{
				columnName = "Result 1";
			}
			else
			{
				columnName = "Result 2";
			}

            if (!tableData.AddEntry(columnName, result ? m_PassStr : m_FailStr))
			{
				Log( VFLogSeverityTypeE.Critical,"Cannot add result entry to table");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Per-plot variant: the column is "Result " plus the plot name, so plot "Gain" writes to
		/// "Result Gain"; only the OneForAllYPlusOneForEachY layout accepts it.
		/// </summary>
		protected bool AddResult(string tableName, string plotName, bool result)
		{
			VFTableData tableData = m_TableDataHashTable[tableName] as VFTableData;

			if (tableData == null)
			{
				Log( VFLogSeverityTypeE.Critical,"Table with name \"{0}\" does not exist",tableName);
				return false;
			}

			VFGraphTable graphTableDescription = m_GraphTableHashTable[tableData.Name] as VFGraphTable;

			if (graphTableDescription == null)
			{
				Log( VFLogSeverityTypeE.Critical,"Graph/table description with name \"{0}\" does not exist",tableData.Name);
				return false;
			}

            if (graphTableDescription.PassFailColumn != PassFailColumnType.OneForAllYPlusOneForEachY)
			{
				Log( VFLogSeverityTypeE.Critical,"Graph/table description for table \"{0}\" says that this table does not support AddResult(...) calls",tableData.Name);
				return false;
			}

			string columnName = "Result " + plotName;

            if (!tableData.AddEntry(columnName, result ? m_PassStr : m_FailStr))
			{
				Log( VFLogSeverityTypeE.Critical,"Cannot add result entry to table");
				return false;
			}

			return true;
		}

        /// <summary>
        /// Adds internal lower and upper limits as y values of the plots named "Internal Min Spec"
        /// and "Internal Max Spec"; a null bound is skipped, so either may be given alone. The
        /// table must pass AddY's checks.
        /// </summary>
        protected bool AddY1Spec(string tableName, VFValue lowerSpec, VFValue upperSpec)
        {

            if (lowerSpec != null)
            {
                if (!AddY(tableName, m_LowerSpecY1Str, lowerSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add lower spec for y1 plots");
                    return false;
                }
            }

            if (upperSpec != null)
            {
                if (!AddY(tableName, m_UpperSpecY1Str, upperSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add upper spec for y1 plots");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Customer variant writing to the plots "Min Spec" and "Max Spec".
        /// </summary>
        protected bool AddCustomerY1Spec(string tableName, VFValue lowerSpec, VFValue upperSpec)
        {
            

            if (lowerSpec != null)
            {
                if (!AddY(tableName, m_CustomerLowerSpecY1Str, lowerSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add customer lower spec for y1 plots");
                    return false;
                }
            }

            if (upperSpec != null)
            {
                if (!AddY(tableName, m_CustomerUpperSpecY1Str, upperSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add customer upper spec for y1 plots");
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Second y-axis variant writing to "Internal Min Spec 2" and "Internal Max Spec 2".
		/// </summary>
		protected bool AddY2Spec(string tableName, VFValue lowerSpec, VFValue upperSpec)
		{
			
			if (lowerSpec != null)
			{
				if (!AddY(tableName,m_LowerSpecY2Str,lowerSpec))
				{
					Log( VFLogSeverityTypeE.Critical,"Could not add lower spec for y2 plots");
					return false;
				}
			}

			if (upperSpec != null)
			{
                if (!AddY(tableName, m_UpperSpecY2Str, upperSpec))
                {
					Log( VFLogSeverityTypeE.Critical,"Could not add upper spec for y2 plots");
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// XY form for XYPairs tables, adding each non-null bound at the given x.
        /// </summary>
        protected bool AddXY1Spec(string tableName, VFValue x, VFValue lowerSpec, VFValue upperSpec)
        {
            if (lowerSpec != null)
            {
                if (!AddXY(tableName, m_LowerSpecY1Str, x, lowerSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add lower spec for xy1 plots");
                    return false;
                }
            }

            if (upperSpec != null)
            {
                if (!AddXY(tableName, m_UpperSpecY1Str, x, upperSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add upper spec for xy1 plots");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Customer XY form, writing to "Min Spec" and "Max Spec" at the given x.
        /// </summary>
        protected bool AddCustomerXY1Spec(string tableName, VFValue x, VFValue lowerSpec, VFValue upperSpec)
        {


            if (lowerSpec != null)
            {
                if (!AddXY(tableName, m_CustomerLowerSpecY1Str, x, lowerSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add customer lower spec for xy1 plots");
                    return false;
                }
            }

            if (upperSpec != null)
            {
                if (!AddXY(tableName, m_CustomerUpperSpecY1Str, x, upperSpec))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add customer upper spec for xy1 plots");
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// XY form for the second y-axis limit plots.
		/// </summary>
		protected bool AddXY2Spec(string tableName, VFValue x, VFValue lowerSpec, VFValue upperSpec)
		{
			
			if (lowerSpec != null)
			{
				if (!AddXY(tableName,m_LowerSpecY2Str,x,lowerSpec))
				{
					Log( VFLogSeverityTypeE.Critical,"Could not add lower spec for xy1 plots");
					return false;
				}
			}

			if (upperSpec != null)
			{
                if (!AddXY(tableName, m_UpperSpecY2Str, x, upperSpec))
                {
					Log( VFLogSeverityTypeE.Critical,"Could not add upper spec for xy1 plots");
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Created on first read and again after null is assigned, so a read always returns a list;
		/// CleanUp converts the waveform and color-grade objects placed here during a run.
		/// </summary>
		protected ArrayList ResultDetails
		{
			get
			{
				if (m_ResultDetails == null)
				{
					m_ResultDetails = new ArrayList();
				}
				return m_ResultDetails;
			}
			set
			{
				m_ResultDetails = value;
			}
		}

        /// <summary>
        /// Assigning a result stamps it with the procedure's names, ID and product info, marks it
        /// as from the current run, and sets State from its value: Passed and Failed map across,
        /// anything else becomes Incomplete. ProcedureSet, Product, Family and Station are read, so
        /// this works only after OnCreate. Assigning null only clears the field.
        /// </summary>
        public virtual VFProcedureResult Result
        {
            get { return m_Result; }
            set
            {
                m_Result = value;

                if (m_Result != null)
                {
                    m_Result.GeneratedInCurrentRunTime = true;
                    m_Result.ProcedureName = this.Name;
                    m_Result.ProcedureSubsetName = this.ProcedureSet.Name;
                    m_Result.ProcedureSetName = this.ProcedureSet.Name;
                    m_Result.ProductName = this.Product.Name;
                    m_Result.FamilyName = this.Family.Name;
                    m_Result.StationName = this.Station.Name;
                    m_Result.ProcedureID = this.ProcedureID;
                    m_Result.ProductInfo = this.Product.ProductInfo;

                    if (m_Result.Value == ProcedureResultType.Passed)
                    {
                        State = SequenceTargetStateE.Passed;
                    }
                    else if (m_Result.Value == ProcedureResultType.Failed)
                    {
                        State = SequenceTargetStateE.Failed;
                    }
                    else
                    {
                        State = SequenceTargetStateE.Incomplete;
                    }

                    m_Result.ViewerFactory = ViewerFactory;
                }
            }
        }

        /// <summary>
        /// Loads an existing result as history-style data: it is not marked as from the current
        /// run, and the procedure's table list and lookup are replaced by the result's tables.
        /// State is not touched, and m_GraphTableHashTable is not filled, so the typed Add helpers
        /// reject these tables. Duplicate table names make Hashtable.Add throw.
        /// </summary>
        public virtual void SetResult(VFProcedureResult result)
        {
            m_Result = result;
            m_Result.Procedure = this;

            m_Result.GeneratedInCurrentRunTime = false;
            m_TableDataList.Clear();
            m_TableDataHashTable.Clear();

            foreach (VFTableData tableData in m_Result.TableDataList)
            {
                m_TableDataList.Add(tableData);
                m_TableDataHashTable.Add(tableData.Name, tableData);
            }

            m_Result.ViewerFactory = ViewerFactory;
        }

        /// <summary>
        /// Copies every calibration parameter onto the graph table and returns false when there are
        /// none. When no parameter is named "Offline", one is added with the value "'False"; the
        /// flag noOfflineParam is true when such a parameter was found.
        /// </summary>
        protected bool LoadCalParamToGraphTable(VFCalTable calTable, VFGraphTable graphTable)
        {
            List<VFString> parameters;
            calTable.GetParameters(out parameters);

            if (null == parameters || parameters.Count == 0)
                return false;

            bool noOfflineParam = false;

            foreach (VFString s in parameters)
            {
                graphTable.AddParameter(s.Name, s.Value);

                if (s.Name == "Offline")
                    noOfflineParam = true;
            }

            if (!noOfflineParam)
                graphTable.AddParameter("Offline", "'False");

            return true;
        }

        /// <summary>
        /// Replaces the calibration table's parameters with the graph description's keys and
        /// entries, pairing them by index; it returns false only when no key list comes back. Both
        /// keys and entries are cast to string.
        /// </summary>
        protected bool LoadGraphTableParamToCalParam(VFGraphTable graphTable, VFCalTable calTable)
        {
            ArrayList keys = null;
            ArrayList entries = null;
            ArrayList descriptions = null;

            graphTable.GetParameters(out keys, out entries, out descriptions);

            if (keys == null)
                return false;

            calTable.ClearParameters();
            for (int i = 0; i < keys.Count; i++)
            {
                calTable.AddParameter((string)keys[i], (string)entries[i]);
            }
            return true;
        }

        /// <summary>
        /// Prepares a fresh result for restoring calibration data: the previous result moves to the
        /// history, the new one takes the calibration time stamp, and tables are cleared. Call this
        /// before registering the graph description with InitTableData, since InitTableAndViewer
        /// empties the table lists.
        /// </summary>
        protected void InitCaldataToGraphTable(VFCalTable calTable)
        {
                InitResults();
                
                Result.TimeStamp = calTable.TimeStamp;

                InitTableAndViewer();
        }

        /// <summary>
        /// Rebuilds a result from one or more calibration tables. With several tables it first
        /// checks that all share the first table's kind and size, warning on a mismatch. A
        /// description without Y1 plots is filled as a plain table through AddEntry; one with plots
        /// is filled row by row through SetX and AddY. The result is then stamped, marked restored
        /// and given the matching table. The description must already be registered.
        /// </summary>
        protected bool LoadCaldataToGraphTable(List<VFCalTable> calTable, VFGraphTable graphTable)
        {
            if (calTable.Count > 1)
            {
                bool appendingMismatched = false;
                CalTableBasicType tableBasicType = calTable[0].TableBasicType;
                int tableCount = 0;
                foreach (var c in calTable)
                {
                    if (tableBasicType != c.TableBasicType)
                        appendingMismatched = true;
                }
                // The size compared depends on the kind: value count for 0-dim, initial count for
                // 1-dim, initial Y count for 2-dim; an unknown kind counts as a mismatch.
                switch (tableBasicType)
                {
                    case CalTableBasicType.CalTable0dim:
                        tableCount = ((VFCalTable0dim)calTable[0]).Count;
                        foreach (var c in calTable)
                        {
                            var c0dim = c as VFCalTable0dim;
                            if (tableCount != c0dim.Count)
                                appendingMismatched = true;
                        }
                        break;
                    case CalTableBasicType.CalTable1dim:
                        tableCount = ((VFCalTable1dim)calTable[0]).CountInitial;
                        foreach (var c in calTable)
                        {
                            var c1dim = c as VFCalTable1dim;
                            if (tableCount != c1dim.CountInitial)
                                appendingMismatched = true;
                        }
                        break;
                    case CalTableBasicType.CalTable2dim:
                        tableCount = ((VFCalTable2dim)calTable[0]).CountInitialY;
                        foreach (var c in calTable)
                        {
                            var c2dim = c as VFCalTable2dim;
                            if (tableCount != c2dim.CountInitialY)
                                appendingMismatched = true;
                        }
                        break;
                    default:
                        appendingMismatched = true;
                        break;
                }

                if (appendingMismatched)
                    Log(VFLogSeverityTypeE.Warning, "Either type or count between calTables in list does not match");
            }

            // No Y1 plots means table mode: values go into the named further columns instead of
            // plots.
            if (graphTable.Y1PlotCount == 0)
            {
                if (calTable[0].TableBasicType == CalTableBasicType.CalTable0dim)
                {
                    ArrayList furtherColumn_name = new ArrayList();
                    ArrayList furtherColumn_index = new ArrayList();
                    ArrayList furtherColumn_unit = new ArrayList();
                    ArrayList furtherColumn_direction = new ArrayList();
                    ArrayList furtherColumn_pass_fail = new ArrayList();
                    ArrayList furtherColumn_bias_check = new ArrayList();
                    ArrayList furtherColumn_data_type = new ArrayList();

                    graphTable.GetFurtherColumns(out furtherColumn_name, out furtherColumn_index, out furtherColumn_unit, out furtherColumn_direction, out furtherColumn_pass_fail, out furtherColumn_bias_check, out furtherColumn_data_type);

                    int additionalColumns = furtherColumn_name.Count;
                    int calCount = 0;
                    foreach (var calTableItem in calTable)
                    {
                        var c0dim = calTableItem as VFCalTable0dim;
                        calCount += c0dim.Count;
                    }

                    // The number of columns is capped at the total calibration value count. Values
                    // are read across the calibration tables in list order, by column position.
                    if (additionalColumns > calCount)
                    {
                        Log(VFLogSeverityTypeE.Warning, "graphTable has more columns than caltable");
                        additionalColumns = calCount;
                    }

                    double value = 0;
                    for (int i = 0; i < additionalColumns; i++)
                    {
                        // Example: with tables of 3 and 2 values, column i = 4 skips the first
                        // table (4 - 3 = 1) and reads index 1 of the second.
                        int calIdx = 0;
                        int localIdx = i;
                        while (localIdx >= (calTable[calIdx] as VFCalTable0dim).Count)
                        {
                            localIdx -= (calTable[calIdx] as VFCalTable0dim).Count;
                            calIdx++;
                        }
                        (calTable[calIdx] as VFCalTable0dim).Get(localIdx, out value);
                        AddEntry(graphTable.Name, (string)furtherColumn_name[i], value);
                    }
                }
                else if (calTable[0].TableBasicType == CalTableBasicType.CalTable1dim || calTable[0].TableBasicType == CalTableBasicType.CalTable2dim)
                {
                    ArrayList alongXArray = new ArrayList();
                    ArrayList overYArray = new ArrayList();
                    ArrayList overYunitArray = new ArrayList();
                    ArrayList overYdirectionArray = new ArrayList();
                    ArrayList furtherColumns_index = new ArrayList();
                    ArrayList furtherColumns_unit = new ArrayList();
                    ArrayList furtherColumns_direction = new ArrayList();


                    // Two GetFurtherColumns overloads are read: alongXArray and
                    // furtherColumns_index come from the seven-list form, fColNameArray and
                    // fColIndexArray from the five-list form.
                    graphTable.GetFurtherColumns(out alongXArray, out overYArray, out overYunitArray, out overYdirectionArray, out furtherColumns_unit, out furtherColumns_direction, out furtherColumns_index);

                    ArrayList fColNameArray = new ArrayList();
                    ArrayList fColUnitArray = new ArrayList();
                    ArrayList fColDirectionArray = new ArrayList();
                    ArrayList fColIndexArray = new ArrayList();
                    ArrayList fColPFarsArray = new ArrayList();

                    graphTable.GetFurtherColumns(out fColNameArray, out fColUnitArray, out fColDirectionArray, out fColIndexArray, out fColPFarsArray);

                    if (calTable[0] is VFCalTable1dim)
                    {
                        int initialCountSum = 0;
                        foreach (var c1dim in calTable)
                        {
                            initialCountSum += (c1dim as VFCalTable1dim).CountInitial;
                        }
                        // Too many columns only logs a warning here; the loop below still runs
                        // over every table.
                        if (graphTable.FurtherColumnsCount > initialCountSum)
                        {
                            Log(VFLogSeverityTypeE.Warning, "graphTable has more columns than caltable");
                        }

                        // When index 0 appears among the further-column indexes, X owns the first
                        // further column and each table's value column shifts by one in that list.
                        bool overXPresent = furtherColumns_index.Contains(0);

                        for (int cal1dimIndex = 0; cal1dimIndex < calTable.Count; cal1dimIndex++)
                        {
                            // For table k, further columns index alongXArray at k+1 when X is
                            // there and k otherwise; plain columns index fColNameArray at k when X
                            // is a further column and k+1 otherwise, since X then occupies
                            // fColNameArray[0]. Example: X present and table 0 listed as further
                            // column 1 gives alongXArray[1].
                            bool valueisinfurthercolumn = furtherColumns_index.Contains(cal1dimIndex + 1);
                            string column_name;
                            if (valueisinfurthercolumn && !overXPresent)
                                column_name = (string)alongXArray[cal1dimIndex];
                            else if (valueisinfurthercolumn && overXPresent == true)
                                column_name = (string)alongXArray[cal1dimIndex + 1];
                            else if (!valueisinfurthercolumn && overXPresent == true)
                                column_name = (string)fColNameArray[cal1dimIndex];
                            else
                                column_name = (string)fColNameArray[cal1dimIndex + 1];

                            var c1df = calTable[cal1dimIndex] as VFCalTable1dim;
                            for (int i = 0; i < c1df.CountInitial; i++)
                            {
                                double x, y;
                                c1df.GetInitial(i, out x, out y);

                                // X values are written only from the first table; later tables
                                // contribute only their y values.
                                if (cal1dimIndex == 0)
                                {
                                    if (overXPresent)
                                    {
                                        AddEntry(graphTable.Name, (string)alongXArray[0], x);
                                    }
                                    else
                                    {
                                        AddEntry(graphTable.Name, (string)fColNameArray[0], x.ToString());
                                    }
                                }

                                // Further columns receive numeric entries, plain columns receive
                                // the value as text.
                                if (valueisinfurthercolumn)
                                {
                                    AddEntry(graphTable.Name, column_name, y);
                                }
                                else
                                {
                                    AddEntry(graphTable.Name, column_name, y.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // The sum and minimum of per-table Y counts decide the row count: rows
                        // beyond the smallest table are dropped only when the description has more
                        // columns than all tables together supply.
                        int minCal2dimyCount = int.MaxValue;
                        int allFurtherColumnsCount = 0;
                        for (int calIndex = 0; calIndex < calTable.Count; calIndex++)
                        {

                            int srccalTableyCount = (calTable[calIndex] as VFCalTable2dim).CountInitialY;
                            allFurtherColumnsCount += srccalTableyCount;
                            if (srccalTableyCount < minCal2dimyCount)
                            {
                                minCal2dimyCount = srccalTableyCount;
                            }
                        }

                        int numberOfRows = (calTable[0] as VFCalTable2dim).CountInitialY;
                        if (graphTable.FurtherColumnsCount > allFurtherColumnsCount)
                        {
                            Log(VFLogSeverityTypeE.Warning, "graphTable has more columns than caltable");
                            numberOfRows = minCal2dimyCount;
                        }
                        double valueZ = 0;

                        // Iterates X positions of the first table, then each table, then each Y
                        // row; every Z value goes to each column whose listed index equals the
                        // row. Example: a column listed with index 2 receives the row-2 Z of every
                        // table at each X.
                        for (int alongXindex = 0; alongXindex < (calTable[0] as VFCalTable2dim).CountInitialX; alongXindex++)
                        {
                            for (int calIndex = 0; calIndex < calTable.Count; calIndex++)
                            {
                                for (int overYindex = 0; overYindex < numberOfRows; overYindex++)
                                {
                                    double valueX, valueY;
                                    (calTable[calIndex] as VFCalTable2dim).Get(alongXindex, overYindex, out valueX, out valueY, out valueZ);

                                    for (int floopOverXIdx = 0; floopOverXIdx < furtherColumns_index.Count; floopOverXIdx++)
                                    {
                                        if ((int)furtherColumns_index[floopOverXIdx] == overYindex)
                                        {
                                            AddEntry(graphTable.Name, (string)alongXArray[floopOverXIdx], valueZ);
                                        }
                                    }

                                    for (int floopFurtherColIdx = 0; floopFurtherColIdx < fColIndexArray.Count; floopFurtherColIdx++)
                                    {
                                        if ((int)fColIndexArray[floopFurtherColIdx] == overYindex)
                                        {
                                            AddEntry(graphTable.Name, (string)fColNameArray[floopFurtherColIdx], valueZ.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (calTable[0].TableBasicType == CalTableBasicType.CalTable1dim || calTable[0].TableBasicType == CalTableBasicType.CalTable2dim)
            {
                    // Plot mode: the row count comes from the first table (initial count for
                    // 1-dim, X count for 2-dim), X values come from that table, and the Y1 plots
                    // are split into equal chunks, one per calibration table.
                    int initialCountDim = 0;
                    if (calTable[0].TableBasicType == CalTableBasicType.CalTable1dim)
                        initialCountDim = (calTable[0] as VFCalTable1dim).CountInitial;
                    if (calTable[0].TableBasicType == CalTableBasicType.CalTable2dim)
                        initialCountDim = (calTable[0] as VFCalTable2dim).CountInitialX;


                    string xColName = "";
                    int xColUnitIndex = 0;
                    int xColDataDirectionIndex = 0;
                    ArrayList floatValueList = new ArrayList();
                    ArrayList floatDescriptionList = new ArrayList();
                    ArrayList floatUnitIndexList = new ArrayList();
                    ArrayList floatSignalDirectionList = new ArrayList();
                    ArrayList dataType = new ArrayList();


                    graphTable.GetXColumn(out xColName, out xColUnitIndex, out xColDataDirectionIndex);
                    graphTable.GetY1Plots(out floatValueList, out floatDescriptionList, out floatUnitIndexList, out floatSignalDirectionList, out dataType);

                    // Example: 6 Y1 plots and 2 tables give a chunk size of 3; plot 4 maps to
                    // table 4 / 3 = 1 and, for 2-dim tables, to Y column 4 % 3 = 1, since
                    // columnIndexCount rises with each plot.
                    int floatValueChunkSize = floatValueList.Count / calTable.Count;

                    for (int calTable1dimCount = 0; calTable1dimCount < initialCountDim; calTable1dimCount++)
                    {
                        int columnIndexCount = 0;
                        // NoPlots descriptions skip every row.
                        if (graphTable.Type != GraphTableType.NoPlots)
                        {
                            double x = 0;
                            double y = 0;
                            double z = 0;

                            if (calTable[0].TableBasicType == CalTableBasicType.CalTable1dim)
                            {
                                (calTable[0] as VFCalTable1dim).GetInitial(calTable1dimCount, out x, out y);
                                SetX(graphTable.Name, x);
                            }

                            if (calTable[0].TableBasicType == CalTableBasicType.CalTable2dim)
                            {
                                (calTable[0] as VFCalTable2dim).GetInitial(calTable1dimCount, 0, out x, out y, out z);
                                SetX(graphTable.Name, x);
                            }

                            for (int floatValueIndex = 0; floatValueIndex < floatValueList.Count; floatValueIndex++)
                            {
                                int calIndexInChunk = (int)Math.Floor((double)(floatValueIndex / floatValueChunkSize));

                                if (calTable[calIndexInChunk].TableBasicType == CalTableBasicType.CalTable1dim)
                                {
                                    (calTable[calIndexInChunk] as VFCalTable1dim).GetInitial(calTable1dimCount, out x, out y);
                                    AddY(graphTable.Name, (string)floatValueList[floatValueIndex], y);
                                }

                                if (calTable[calIndexInChunk].TableBasicType == CalTableBasicType.CalTable2dim)
                                {
                                    (calTable[calIndexInChunk] as VFCalTable2dim).GetInitial(calTable1dimCount, columnIndexCount % floatValueChunkSize, out x, out y, out z);
                                    AddY(graphTable.Name, (string)floatValueList[floatValueIndex], z);
                                }
                                columnIndexCount++;
                            }
                        }
                    }
            }

            // Clears the raw result details collected so far.
            ResultDetails.Clear();

            // The result value is taken from a history state: PassedHistory and
            // PassedOfflineHistory give Passed, FailedHistory gives Failed, and any other state
            // leaves the value as it was.
            if (State == SequenceTargetStateE.PassedHistory)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else if (State == SequenceTargetStateE.FailedHistory)
            {
                Result.Value = ProcedureResultType.Failed;
            }
            else if (State == SequenceTargetStateE.PassedOfflineHistory)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            
            // Marked as not from the current run, so CompileState treats it as history.
            Result.GeneratedInCurrentRunTime = false;
            Result.ProcedureName = this.Name;
            Result.ProcedureSetName = this.ProcedureSet.Name;
            Result.ProcedureSubsetName = this.ProcedureSet.Name;
            Result.ProductName = this.Product.Name;
            Result.FamilyName = this.Family.Name;
            Result.StationName = this.Station.Name;
            Result.ProcedureID = this.ProcedureID;
            Result.ProductInfo = this.Product.ProductInfo;

            Result.Duration = DateTime.Now - Result.StartTime;
            Result.StartTime = calTable[0].TimeStamp;

            // Result, description and every table data object share the first calibration table's
            // time stamp.
            Result.TimeStamp = calTable[0].TimeStamp;
            graphTable.TimeStamp = calTable[0].TimeStamp;

            Result.IsRestoredCalTable = true;

            // Every table gets the time stamp, but only the one named like the description joins
            // the result data.
            foreach (VFTableData floopTableData in this.TableDataList)
            {
                Result.ResultData.TimeStamp = calTable[0].TimeStamp;
                floopTableData.TimeStamp = calTable[0].TimeStamp;

                if (floopTableData.Name == graphTable.Name)
                {
                    Result.ResultData.Add(floopTableData);
                }
            }

            if (Result != null)
            {
                Result.ViewerFactory = ViewerFactory;
            }

            return true;
        }

        /// <summary>
        /// Single-table convenience form.
        /// </summary>
        protected bool LoadCaldataToGraphTable(VFCalTable calTable, VFGraphTable graphTable)
        {
            return LoadCaldataToGraphTable(new List<VFCalTable>() { calTable }, graphTable);
        }

		/// <summary>
		/// Takes the viewer factory from the station, or null without one, and empties the table
		/// list, table lookup and result details. m_GraphTableHashTable is not cleared here, so
		/// descriptions from earlier runs stay until replaced by name.
		/// </summary>
		private void InitTableAndViewer()
		{
			if (Station != null)
			{
				m_ViewerFactory = Station.ViewerFactory;
			}
			else
			{
				m_ViewerFactory = null;
			}
			TableDataList.Clear();
			TableDataHashTable.Clear();
			ResultDetails.Clear();
		}

        public virtual Int32 ProcedureID
        {
            get { return m_ProcedureID.Value; }
        }

        /// <summary>
        /// Collects properties from this procedure up through its sequence parents, stopping before
        /// the first VFFamily or at the top. A name seen earlier wins, so a procedure property
        /// hides a same-named one further up. Example: procedure and parent both define "Rate";
        /// only the procedure's is returned.
        /// </summary>
        public VFObject[] GetRelatedProperties()
        {
            VFObjectList floopPropertyList = new VFObjectList();

            VFSequenceTarget floopTarget = this;

            while (null != floopTarget && !(floopTarget is VFFamily))
            {
                List<VFObject> floopNewPropertiesToAdd = new List<VFObject>();

                foreach (VFObject floopNewPropery in floopTarget.Properties)
                {
                    if (!Array.Exists(floopPropertyList.ToArray(), storedProperty => (storedProperty.Name == floopNewPropery.Name)))
                    {
                        floopNewPropertiesToAdd.Add(floopNewPropery);
                    }
                }

                floopPropertyList.AddRange(floopNewPropertiesToAdd.ToArray());

                floopTarget = floopTarget.SequenceParent;
            }

            return floopPropertyList.ToArray();
        }

        /// <summary>
        /// Combines the current result with the history summary into one state. With no history the
        /// state follows the result alone, split by whether it came from this run. With history, a
        /// passed or failed result is compared with it, an incomplete one is labelled by the last
        /// history entry, and a missing result maps the history directly. keepRunning leaves a
        /// Running state untouched.
        /// </summary>
        public override void CompileState(bool keepRunning = false)
        {
            if (keepRunning)
            {
                if (m_State.Value == SequenceTargetStateE.Running)
                {
                    return;
                }
            }

            ProcedureResultHistoryType resultHistoryType;
            EvaluateResultHistoryType(out resultHistoryType);

            if (resultHistoryType == ProcedureResultHistoryType.NoHistory)
            {
                // No result and no history keeps the current state.
                if (Result == null)
                {
                    return;
                }
                switch (Result.Value)
                {
                    case ProcedureResultType.Passed:
                        if (Result.GeneratedInCurrentRunTime)
                        {
                            m_State.Value = SequenceTargetStateE.Passed;
                        }
                        else
                        {
                            // A PassedOfflineHistory state is kept rather than replaced by
                            // PassedHistory.
                            if (m_State.Value == SequenceTargetStateE.PassedOfflineHistory)
                                return;
                            m_State.Value = SequenceTargetStateE.PassedHistory;
                        }
                        break;

                    case ProcedureResultType.Failed:
                        if (Result.GeneratedInCurrentRunTime)
                        {
                            m_State.Value = SequenceTargetStateE.Failed;
                        }
                        else
                        {
                            m_State.Value = SequenceTargetStateE.FailedHistory;
                        }
                        break;

                    case ProcedureResultType.Incomplete:
                        if (Result.GeneratedInCurrentRunTime)
                        {
                            m_State.Value = SequenceTargetStateE.Incomplete;
                        }
                        else
                        {
                            m_State.Value = SequenceTargetStateE.IncompleteHistory;
                        }
                        break;

                    default:
                        m_State.Value = SequenceTargetStateE.Incomplete;
                        break;
                }
            }
            else if (Result != null && Result.Value == ProcedureResultType.Passed)
            {
                switch (resultHistoryType)
                {
                    case ProcedureResultHistoryType.Passed:
                        if (Result.GeneratedInCurrentRunTime)
                        {
                            m_State.Value = SequenceTargetStateE.Passed;
                        }
                        else
                        {
                            m_State.Value = SequenceTargetStateE.PassedHistory;
                        }
                        break;

                    // Example: a passed result over an all-failed history gives
                    // PassedButFailedHistory; mixed histories give PassedButUncertainHistory.
                    case ProcedureResultHistoryType.Failed:
                        m_State.Value = SequenceTargetStateE.PassedButFailedHistory;
                        break;

                    case ProcedureResultHistoryType.Incomplete:
                        m_State.Value = SequenceTargetStateE.PassedButIncompleteHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.PassedButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.PassedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.FailedButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    // FailedButLastEntryIncomplete and IncompleteButLastEntryFailed count as a
                    // failed history here.
                    case ProcedureResultHistoryType.FailedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.PassedButFailedHistory;
                        break;

                    case ProcedureResultHistoryType.IncompleteButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.PassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.IncompleteButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.PassedButFailedHistory;
                        break;

                    case ProcedureResultHistoryType.PassedOffline:
                        m_State.Value = SequenceTargetStateE.PassedOfflineHistory;
                        break;
                    // History kinds not listed, such as NoHistory, keep the previous state.
                    default:
                        break;
                }
            }
            else if (Result != null && Result.Value == ProcedureResultType.Failed)
            {
                switch (resultHistoryType)
                {
                    case ProcedureResultHistoryType.Passed:
                        m_State.Value = SequenceTargetStateE.FailedButPassedHistory;
                        break;

                    // A failed result over a failed history is plain Failed.
                    case ProcedureResultHistoryType.Failed:
                        m_State.Value = SequenceTargetStateE.Failed;
                        break;

                    case ProcedureResultHistoryType.Incomplete:
                        m_State.Value = SequenceTargetStateE.FailedButIncompleteHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.PassedButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.PassedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.FailedButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.FailedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.Failed;
                        break;

                    case ProcedureResultHistoryType.IncompleteButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.FailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.IncompleteButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.Failed;
                        break;

                    default:
                        break;
                }
            }
            else if (this.Result != null && Result.Value == ProcedureResultType.Incomplete)
            {
                // An incomplete result is labelled by the last history entry being passed, failed
                // or incomplete; other kinds such as PassedOffline leave the state unchanged.
                switch (resultHistoryType)
                {
                    case ProcedureResultHistoryType.Passed:
                    case ProcedureResultHistoryType.UncertainButLastEntryPassed:
                    case ProcedureResultHistoryType.FailedButLastEntryPassed:
                    case ProcedureResultHistoryType.IncompleteButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.IncompleteButPassedHistory;
                        break;

                    case ProcedureResultHistoryType.Failed:
                    case ProcedureResultHistoryType.UncertainButLastEntryFailed:
                    case ProcedureResultHistoryType.PassedButLastEntryFailed:
                    case ProcedureResultHistoryType.IncompleteButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.IncompleteButFailedHistory;
                        break;

                    case ProcedureResultHistoryType.Incomplete:
                    case ProcedureResultHistoryType.UncertainButLastEntryIncomplete:
                    case ProcedureResultHistoryType.PassedButLastEntryIncomplete:
                    case ProcedureResultHistoryType.FailedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.Incomplete;
                        break;
                }
            }
            else if (this.Result == null)
            {
                // Without a current result the history kinds map one to one onto history states,
                // as in CompileStateFromHistory, except that UncertainButLastEntryIncomplete gives
                // IncompleteButUncertainHistory.
                switch (resultHistoryType)
                {
                    case ProcedureResultHistoryType.Passed:
                        m_State.Value = SequenceTargetStateE.PassedHistory;
                        break;

                    case ProcedureResultHistoryType.Failed:
                        m_State.Value = SequenceTargetStateE.FailedHistory;
                        break;

                    case ProcedureResultHistoryType.Incomplete:
                        m_State.Value = SequenceTargetStateE.IncompleteHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.LastRunPassedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.LastRunFailedButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.UncertainButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.IncompleteButUncertainHistory;
                        break;

                    case ProcedureResultHistoryType.PassedButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.LastRunFailedButPassedHistory;
                        break;

                    case ProcedureResultHistoryType.PassedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.LastRunIncompleteButPassedHistory;
                        break;

                    case ProcedureResultHistoryType.FailedButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.LastRunPassedButFailedHistory;
                        break;

                    case ProcedureResultHistoryType.FailedButLastEntryIncomplete:
                        m_State.Value = SequenceTargetStateE.LastRunIncompleteButFailedHistory;
                        break;

                    case ProcedureResultHistoryType.IncompleteButLastEntryPassed:
                        m_State.Value = SequenceTargetStateE.LastRunPassedButIncompleteHistory;
                        break;

                    case ProcedureResultHistoryType.IncompleteButLastEntryFailed:
                        m_State.Value = SequenceTargetStateE.LastRunFailedButIncompleteHistory;
                        break;

                    default:
                        break;
                }

            }
            else
            {
                // Reached only with history present and a result value other than Passed, Failed
                // or Incomplete.
                throw new VFAutomationException("Error in VFProcedure.CompileState(), unexpected ResultState! (" + Result.Value + ")");
            }
        }

        /// <summary>
        /// Summarizes ResultHistory into one kind. An empty history gives NoHistory and one entry
        /// maps directly. For more entries it counts values and inspects the entry at the last
        /// index: when that is Passed, all passed gives Passed, all others incomplete gives
        /// IncompleteButLastEntryPassed, all others failed or incomplete gives
        /// FailedButLastEntryPassed, and anything else Uncertain. Example: Failed, Incomplete,
        /// Passed gives FailedButLastEntryPassed.
        /// </summary>
        private void EvaluateResultHistoryType(out ProcedureResultHistoryType resultHistoryType)
        {
            resultHistoryType = ProcedureResultHistoryType.NoHistory;

            // A single entry with a value other than the three listed stays NoHistory.
            if (this.ResultHistory.Count == 1)
            {
                switch (((VFProcedureResult)this.ResultHistory[0]).Value)
                {
                    case ProcedureResultType.Passed:
                        resultHistoryType = ProcedureResultHistoryType.Passed;
                        break;

                    case ProcedureResultType.Failed:
                        resultHistoryType = ProcedureResultHistoryType.Failed;
                        break;

                    case ProcedureResultType.Incomplete:
                        resultHistoryType = ProcedureResultHistoryType.Incomplete;
                        break;
                }
            }
            else if (this.ResultHistory.Count > 1)
            {
                Int32 floopPassedEntries = 0;
                Int32 floopFailedEntries = 0;
                Int32 floopIncompleteEntries = 0;

                foreach (VFProcedureResult floopHistoryResult in this.ResultHistory)
                {
                    switch (floopHistoryResult.Value)
                    {
                        case ProcedureResultType.Passed:
                            floopPassedEntries += 1;
                            break;

                        case ProcedureResultType.Failed:
                            floopFailedEntries += 1;
                            break;

                        case ProcedureResultType.Incomplete:
                            floopIncompleteEntries += 1;
                            break;
                    }
                }

                Int32 floopAllEntries = this.ResultHistory.Count;
                // AddProcedureResult inserts at index 0 while InitResults appends at the end, so
                // which run sits at the last index depends on how the entries were added.
                ProcedureResultType floopLastEntry = ((VFProcedureResult)this.ResultHistory[floopAllEntries - 1]).Value;

                if (floopLastEntry == ProcedureResultType.Passed)
                {
                    if (floopPassedEntries == floopAllEntries)
                    {
                        resultHistoryType = ProcedureResultHistoryType.Passed;
                    }
                    else if (floopIncompleteEntries == floopAllEntries - 1)
                    {
                        resultHistoryType = ProcedureResultHistoryType.IncompleteButLastEntryPassed;
                    }
                    else if (floopFailedEntries + floopIncompleteEntries == floopAllEntries - 1)
                    {
                        resultHistoryType = ProcedureResultHistoryType.FailedButLastEntryPassed;
                    }
                    else
                    {
                        resultHistoryType = ProcedureResultHistoryType.UncertainButLastEntryPassed;
                    }
                }
                else if (floopLastEntry == ProcedureResultType.Failed)
                {
                    // With a failed last entry, plain Failed needs at least two failed entries and
                    // none passed. Examples: Incomplete, Failed gives
                    // IncompleteButLastEntryFailed; Failed, Failed gives Failed; Passed, Failed
                    // gives UncertainButLastEntryFailed.
                    if (floopIncompleteEntries == floopAllEntries - 1)
                    {
                        resultHistoryType = ProcedureResultHistoryType.IncompleteButLastEntryFailed;
                    }
                    else if (floopFailedEntries + floopIncompleteEntries == floopAllEntries && floopFailedEntries > 1)
                    {
                        resultHistoryType = ProcedureResultHistoryType.Failed;
                    }
                    else
                    {
                        resultHistoryType = ProcedureResultHistoryType.UncertainButLastEntryFailed;
                    }
                }
                else
                {
                    // Any other last value is handled as Incomplete. Examples: Passed, Incomplete
                    // gives PassedButLastEntryIncomplete; Failed, Incomplete gives
                    // FailedButLastEntryIncomplete; Passed, Failed, Incomplete gives
                    // UncertainButLastEntryIncomplete.
                    if (floopIncompleteEntries == floopAllEntries)
                    {
                        resultHistoryType = ProcedureResultHistoryType.Incomplete;
                    }
                    else if (floopPassedEntries == floopAllEntries - 1)
                    {
                        resultHistoryType = ProcedureResultHistoryType.PassedButLastEntryIncomplete;
                    }
                    else if (floopFailedEntries + floopIncompleteEntries == floopAllEntries)
                    {
                        resultHistoryType = ProcedureResultHistoryType.FailedButLastEntryIncomplete;
                    }
                    else
                    {
                        resultHistoryType = ProcedureResultHistoryType.UncertainButLastEntryIncomplete;
                    }
                }
            }
        }

        public VFBidirectionalLinkedList ResultHistory
        {
            get { return m_ResultHistory; }
        }

        /// <summary>
        /// Without a product the state reads as Incomplete. When the product limits accounted
        /// history to N days, there is no current result and the entry at the last history index is
        /// older than N days, the state reads as PassedButTooOld, FailedButTooOld or
        /// IncompleteButTooOld. Example: N = 30 allows 30 * 24 * 60 = 43200 minutes. The setter
        /// writes the stored state without these checks.
        /// </summary>
        public override SequenceTargetStateE State
        {
            get
            {
                if (Product == null)
                    return SequenceTargetStateE.Incomplete;

                if (Product.AccountedResultHistoryInDays > 0 && Result == null && ResultHistory.Count > 0)
                {
                    VFProcedureResult result = ResultHistory[ResultHistory.Count - 1] as VFProcedureResult;
                    if (result != null)
                    {
                        if ((DateTime.Now - result.StartTime).TotalMinutes > Product.AccountedResultHistoryInDays * 24 * 60)
                        {
                            switch (result.Value)
                            {

                                case ProcedureResultType.Passed:
                                    return SequenceTargetStateE.PassedButTooOld;

                                case ProcedureResultType.Failed:
                                    return SequenceTargetStateE.FailedButTooOld;

                                default:
                                    return SequenceTargetStateE.IncompleteButTooOld;
                            }
                        }
                    }
                }

                return m_State.Value;
            }
            set { m_State.Value = value; }
        }

		public VFProcedureSubset ProcedureSet
		{
			get { return m_ProcedureSet; }
		}

		public VFProduct Product
		{
			get { return m_Product; }
		}

		public VFFamily Family
		{
			get { return m_Family; }
		}

		public virtual VFStation Station
		{
			get { return m_Station; }
		}

		/// <summary>
		/// Sequencer abort handler, subscribed in OnInit and removed in OnCleanUp; derived step
		/// code can poll Abort to stop early.
		/// </summary>
		public virtual void OnSequencerAbort(object sender, VFSequenceEventArgs e)
		{
			m_Abort = true;
		}

		public virtual Boolean Abort
		{
			get { return m_Abort; }
            protected set { m_Abort = value; }
		}

        /// <summary>
        /// When non-empty, OnStep adds this text to the step log line.
        /// </summary>
        protected internal string StepMessage
        {
            get { return m_StepMessage; }
            set { m_StepMessage = value; }
        }
		
        /// <summary>
        /// Subscribes to the sequencer's Abort event and resets the flag, then runs Init. A false
        /// return or an exception logs, marks any existing result Incomplete and applies the
        /// error-case behavior, which either requests a sequence abort or a procedure skip.
        /// </summary>
        protected internal override bool OnInit(VFSequenceStepInfo stepInfo)
		{
			if (!base.OnInit(stepInfo))
			{
				return false;
			}

			Log(this.Name + " started");
			Log(VFLogSeverityTypeE.Internal, "Init");

			m_Abort = false;
			Sequencer.Abort += OnSequencerAbort;

			bool floopFailed = false;
			try
			{
				if (!Init())
				{
					floopFailed = true;
				}
			}
			catch (Exception exc)
			{
				Log(exc);
				floopFailed = true;
			}
			
			if (floopFailed)
			{
				Log(VFLogSeverityTypeE.Critical, "Init of procedure failed");

				if (Result != null)
				{
					Result.Value = ProcedureResultType.Incomplete;
				}

				HandleError(this.ErrorCaseBehavior);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Notifies the sequencer of the phase change, then runs StartIteration under the same
		/// error handling as OnInit.
		/// </summary>
		public bool OnStartIteration(VFSequenceStepInfo stepInfo)
		{
            Sequencer.FireStatusChanged(new VFSequenceEventArgs(stepInfo, this, ChangeType.Start_Iteration));

			Log(VFLogSeverityTypeE.Internal, "Iteration {0}",stepInfo.IterationCount);
			Log(VFLogSeverityTypeE.Internal, "Start");

			bool floopFailed = false;
			try
			{
				if (!StartIteration(stepInfo))
				{
					floopFailed = true;
				}
			}
			catch (Exception exc)
			{
				Log(exc);
				floopFailed = true;
			}

			if (floopFailed)
			{
				Log(VFLogSeverityTypeE.Critical, "Start iteration of iteration {0} failed",stepInfo.IterationCount);

				if (Result != null )
				{
					Result.Value = ProcedureResultType.Incomplete;
				}

				HandleError(this.ErrorCaseBehavior);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Notifies the sequencer, logs the step, then runs Step under the same error handling as
		/// OnInit.
		/// </summary>
		public bool OnStep(VFSequenceStepInfo stepInfo)
		{
            Sequencer.FireStatusChanged(new VFSequenceEventArgs(stepInfo, this, ChangeType.Step));

            if (StepMessage != "")
            {
                // The format places the step count at {2} and the message at {1}, so "Settle" at
                // step 3 logs "Procedure7: Step 3 - Settle".
                Log(VFLogSeverityTypeE.Info, string.Format("{0}: Step {2} - {1}", Name, m_StepMessage, stepInfo.StepCount));
            }
            else
            {
                Log(VFLogSeverityTypeE.Info, string.Format("{0}: Step {1}", Name, stepInfo.StepCount));
            }

			bool floopFailed = false;
			try
			{
				if (!Step(stepInfo))
				{
					floopFailed = true;
				}
			}
			catch (Exception exc)
			{
				Log(exc);
				floopFailed = true;
			}

			if (floopFailed)
			{
                Log(VFLogSeverityTypeE.Critical, "Step {0} failed", stepInfo.StepCount);

				if (Result != null )
				{
					Result.Value = ProcedureResultType.Incomplete;
				}

				HandleError(this.ErrorCaseBehavior);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Notifies the sequencer, then runs ConcludeIteration under the same error handling as
		/// OnInit.
		/// </summary>
		public bool OnConcludeIteration(VFSequenceStepInfo stepInfo)
		{
            Sequencer.FireStatusChanged(new VFSequenceEventArgs(stepInfo, this, ChangeType.Conclude_Iteration));

			Log(VFLogSeverityTypeE.Internal, "Conclusion");

			bool floopFailed = false;
			try
			{
				if (!ConcludeIteration(stepInfo))
				{
					floopFailed = true;
				}
			}
			catch (Exception exc)
			{
				Log(exc);
				floopFailed = true;
			}

			if (floopFailed)
			{
				Log(VFLogSeverityTypeE.Critical, "Conclude iteration of iteration {0} failed", stepInfo.IterationCount);

				if (Result != null)
				{
					Result.Value = ProcedureResultType.Incomplete;
				}

				HandleError(this.ErrorCaseBehavior);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Removes the Abort handler once the base cleanup has succeeded, then runs CleanUp with
		/// sequenceComplete set to the opposite of AbortInProgress, so an aborted run compiles an
		/// Incomplete result. Failure is handled like the other phases.
		/// </summary>
		protected internal override bool OnCleanUp(VFSequenceStepInfo stepInfo)
		{
			if (! base.OnCleanUp(stepInfo))
			{
				return false;
			}

			Sequencer.Abort -= OnSequencerAbort;


			Log(VFLogSeverityTypeE.Internal, "Cleanup");

			bool floopFailed = false;
			try
			{
				if (!CleanUp(!stepInfo.AbortInProgress))
				{
						floopFailed = true;
				}
			}
			catch (Exception exc)
			{
				Log(exc);
				floopFailed = true;
			}

			if (floopFailed)
			{
				Log(VFLogSeverityTypeE.Critical, "Cleanup of procedure failed");
				if (Result != null)
				{
					Result.Value = ProcedureResultType.Incomplete;
				}
				HandleError(this.ErrorCaseBehavior);
				return false;
			}

			// Reached only on success; a result must exist here, as it is read without a check.
			Result.ErrorLogText = "";

			return true;
		}

        /// <summary>
        /// Hides all progress bars, then applies the failed-case behavior only when the final
        /// result value is Failed; a missing result only logs a warning.
        /// </summary>
        protected internal override void OnComplete(VFSequenceStepInfo stepInfo)
        {
            base.OnComplete(stepInfo);

            VFProgressBar.HideAll();

            if (Result != null)
            {
                if (this.Result.Value == ProcedureResultType.Failed)
                {
                    HandleFailed(this.FailedCaseBehavior);
                }
            }
            else
            {
                Log(VFLogSeverityTypeE.Warning, "No Result is defined, check OnComplete");
            }
        }

        /// <summary>
        /// For a failed result, Abort_Sequence requests an abort and Proceed_With_Next_Procedure
        /// does nothing; other values are ignored.
        /// </summary>
        private void HandleFailed(ProblemBehavior behavior)
        {
            switch (behavior)
            {
                case ProblemBehavior.Abort_Sequence:
                    Log(VFLogSeverityTypeE.Critical, "Aborting sequence, because current procedure failed");
                    Sequencer.RequestAbort();
                    break;

                case ProblemBehavior.Proceed_With_Next_Procedure:
                    break;
            }
        }

        /// <summary>
        /// For a phase error, Abort_Sequence requests an abort and Proceed_With_Next_Procedure
        /// requests a procedure skip from the sequencer.
        /// </summary>
        private void HandleError(ProblemBehavior behavior)
        {
            switch (behavior)
            {
                case ProblemBehavior.Abort_Sequence:
                    Log(VFLogSeverityTypeE.Critical,  "Aborting sequence (initiated by current procedure)");
                    Sequencer.RequestAbort();
                    break;

                case ProblemBehavior.Proceed_With_Next_Procedure:
                    Log(VFLogSeverityTypeE.Warning,"Skipping procedure");
                    Sequencer.RequestSkipProcedure();
                    break;
            }
        }

        /// <summary>
        /// Both behaviors are held in hidden properties and default to Proceed_With_Next_Procedure.
        /// </summary>
        internal ProblemBehavior ErrorCaseBehavior
        {
            get { return m_ErrorCaseBehavior.Value; }
            set { m_ErrorCaseBehavior.Value = value; }
        }

        internal ProblemBehavior FailedCaseBehavior
        {
            get { return m_FailedCaseBehavior.Value; }
            set { m_FailedCaseBehavior.Value = value; }
        }

   
                
        /// <summary>
        /// Shows the current result through ShowResults, or, when there is none, passes the request
        /// to the entry at the last history index. Exceptions are logged, not rethrown.
        /// </summary>
        public void OnProcedureShowResults(Object sender, EventArgs e)
        {
            try
            {
                if (Result != null)
                {
                    if (!ShowResults())
                    {
                        MessageBox.Show("Could not show results.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (ResultHistory.Count > 0)
                    {
                        VFProcedureResult result = ResultHistory[ResultHistory.Count - 1] as VFProcedureResult;

                        if (result != null)
                        {
                            result.OnProcedureResultShowResults(this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log(exc);
            }
        }

        /// <summary>
        /// Hook called by ShowResults before any viewer is built; the default succeeds.
        /// </summary>
        public virtual bool ReloadResults()
        {
            return true;
        }

        /// <summary>
        /// Prints through PrintResults for a current result, or passes the request to the last
        /// history entry when there is none.
        /// </summary>
        public void OnProcedurePrintResults(Object sender, EventArgs e)
        {
            if (Result != null)
            {
                if (!PrintResults())
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not print procedure results");
                    return;
                }
            }
            else
            {
                if (ResultHistory.Count > 0)
                {
                    VFProcedureResult result = ResultHistory[ResultHistory.Count - 1] as VFProcedureResult;

                    if (result != null)
                    {
                        result.OnProcedureResultPrintResults(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected virtual bool PrintResults()
        {
            return true;
        }

        /// <summary>
        /// Forwards to the sequencer so derived steps can request the next step or iteration.
        /// </summary>
        protected void FireNextStepRequest()
        {
            Sequencer.RequestNextProcedureStep();
        }

        protected void FireNextIterationRequest()
        {
            Sequencer.RequestNextProcedureIteration();
        }

        /// <summary>
        /// Unlike the two requests above, this checks for a missing sequencer first.
        /// </summary>
        protected void FireOfflineChanged()
        {
            if (Sequencer != null)
            {
                Sequencer.RequestOfflineUpdate(this);
            }
        }       

        /// <summary>
        /// Covers only the current result; TotalDuration falls back to the last history entry when
        /// there is none.
        /// </summary>
        public override TimeSpan Duration
        {
            get
            {
                if (Result != null)
                {
                    return Result.Duration;
                }
                else
                {
                    return new TimeSpan();
                }
            }
        }

        public override TimeSpan TotalDuration
        {
            get
            {
                if (Result != null)
                {
                    return Result.Duration;
                }
                else if (ResultHistory.Count > 0)
                {
                    VFProcedureResult result = ResultHistory[ResultHistory.Count - 1] as VFProcedureResult;

                    if (result != null)
                    {
                        return result.Duration;
                    }
                }

                return new TimeSpan();
            }
        }

        /// <summary>
        /// Set by derived classes; when true, CleanUp records the current time as calibration date
        /// and UpdateLastCalibrationDate writes it into the name.
        /// </summary>
        protected Boolean m_AppendDateToName;
        /// <summary>
        /// Keeps the fixed initial date given here until UpdateLastCalibrationDate runs.
        /// </summary>
        protected VFDateTime m_LastCalibrationDate = new VFDateTime("Last Calibration", new DateTime(1900, 1, 1));
        protected VFSpecification m_Spec;
        /// <summary>
        /// Empty means ExcelFileNameWithoutSpecialCharacters uses the procedure name.
        /// </summary>
        protected string ExcelFileName = "";
        protected VFUserDefinedSpecification m_UserSpec;
        protected VFBoolean m_Offline = new VFBoolean("Offline", false);
        /// <summary>
        /// Static, so one factory builds table data for every procedure instance.
        /// </summary>
        protected static VFTableDataFactory m_TableDataFactory = new VFTableDataFactory();


        protected List<IVFInstrument> m_RequiredInstruments;

        /// <summary>
        /// Name of the graph inside each table that SetX, AddY and AddXY write to.
        /// </summary>
        private static string m_MainStr = "Main";
        /// <summary>
        /// Texts written into result columns by the AddResult helpers.
        /// </summary>
        private static string m_PassStr = "pass";
        private static string m_FailStr = "*** FAIL ***";
        /// <summary>
        /// Plot names the spec helpers write limits to.
        /// </summary>
        private static string m_LowerSpecY1Str = "Internal Min Spec";
        private static string m_UpperSpecY1Str = "Internal Max Spec";
        private static string m_CustomerLowerSpecY1Str = "Min Spec";
        private static string m_CustomerUpperSpecY1Str = "Max Spec";
        private static string m_LowerSpecY2Str = "Internal Min Spec 2";
        private static string m_UpperSpecY2Str = "Internal Max Spec 2";

        /// <summary>
        /// The factory is refreshed from the station by InitTableAndViewer; the viewer is set only
        /// while attached.
        /// </summary>
        private IVFGraphTableViewerFactory m_ViewerFactory;
        private IVFGraphTableViewer m_Viewer;
        private VFObjectList m_TableDataList = new VFObjectList("Table Data List");

        /// <summary>
        /// Created on demand by ResultDetails.
        /// </summary>
        private ArrayList m_ResultDetails;

        protected VFProcedureResult m_Result;
        protected Boolean m_PrintProcedureResultInProductReport = true;
 
        private VFProcedureSubset m_ProcedureSet;
        protected VFProduct m_Product;
        private VFFamily m_Family ;
        private VFStation m_Station;

        private Boolean m_Abort;

        /// <summary>
        /// Graph descriptions by name, filled only by InitTableData(VFGraphTable); the typed Add
        /// helpers read the table type and pass/fail layout from here.
        /// </summary>
        private Hashtable m_GraphTableHashTable = new Hashtable();
        /// <summary>
        /// Table data by name, used by every Add and Set helper.
        /// </summary>
        private Hashtable m_TableDataHashTable = new Hashtable();

        protected Int64 m_InitMessageWindowID = -1;
        protected Int64 m_StepMessageWindowID = -1;

        private VFInteger m_ProcedureID = new VFInteger("Procedure ID", 0);

        private VFBidirectionalLinkedList m_ResultHistory = new VFBidirectionalLinkedList("Procedure Result History");

        /// <summary>
        /// Starts as NotRun; written by CompileState, CompileStateFromHistory, the Result and State
        /// setters and CleanUp.
        /// </summary>
        private VFSequenceTargetState m_State = new VFSequenceTargetState(SequenceTargetStateE.NotRun);

        private string m_StepMessage = "";

        /// <summary>
        /// Both behaviors default to Proceed_With_Next_Procedure.
        /// </summary>
        protected VFEnum<ProblemBehavior> m_ErrorCaseBehavior = new VFEnum<ProblemBehavior>("Procedure Error Case Behavior", ProblemBehavior.Proceed_With_Next_Procedure);
        protected VFEnum<ProblemBehavior> m_FailedCaseBehavior = new VFEnum<ProblemBehavior>("Procedure Failed Case Behavior", ProblemBehavior.Proceed_With_Next_Procedure);
    }
}
