/*
 * Runs one numbered test on the station's DVD framework and turns the framework's XML report into
 * a ValiFrame result table with images. OnCreate gets the framework from the SerialBusStation and
 * checks or creates a specification. Init builds the table columns through InitGraphTable. Step
 * stops the framework, runs the test, reads the result XML through XmlReportReader, copies header
 * and parameter values, downloads the report images to the Temp directory and writes the name,
 * value, spec and result rows. The flags m_MultiTrialTestItem, m_MultiTestResultTestItem and
 * m_IsPassFailResult choose both the columns and the rows, so InitGraphTable and Step have to
 * agree.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.UserInterface;
using System.Threading;
using TelbeRen.ValiFrame.Log2;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
	// Additional type definitions
	public struct VFTestInfo
	{
		public string Description;
		public string Name;
		public int Id;

		/// <summary>
		/// The arguments come in the order name, id, description, which differs from the order of
		/// the fields.
		/// </summary>
		public VFTestInfo(string name, int id, string description)
		{
			this.Description = description;
			this.Name = name;
			this.Id = id;
		}
	}

	/// <summary>
	/// Holds one description/value pair of the kind XmlReportReader returns for test parameters.
	/// Step writes each pair as a GraphTable parameter line.
	/// </summary>
	public struct VFTestReference
	{
		public string Description;
		public string Value;

		public VFTestReference(string description, string value)
		{
			this.Description = description;
			this.Value = value;
		}
}
	/// <summary>
	/// Class for the procedures that write DPDM framework data to reports.
	/// </summary>
	public class DvdFrameworkProcedure : SerialBusProcedure
	{
		/// <summary>
		/// The test number that Step passes to m_Framework.RunTest. The single-argument constructor
		/// leaves it at 0.
		/// </summary>
		private int m_TestID;
		/// <summary>
		/// The value "default" marks that no specification is named. OnCreate then builds a
		/// temporary one instead of looking it up in the product.
		/// </summary>
		private string m_SpecName = "default";
		protected VFDvdFramework m_Framework;
		private int m_WaitMilliseconds = 200;
		/// <summary>
		/// Set as a side effect of the Unit setter, so it only keeps a separately assigned value if
		/// that value is set after Unit.
		/// </summary>
		private int m_Exponent;
		private UnitType m_Unit = UnitType.NoUnit;
		private int m_Precision = 2;
        /// <summary>
        /// Step sets this to true when RunTest returns no result object. Nothing here clears it, so
        /// later Steps of the same instance also take the placeholder path.
        /// </summary>
        private bool m_OfflineMode;
		private double m_Period = 0;
        protected VFSynchronizedUserActionForm m_SynchronizedUserActionForm;
        protected bool m_ConnectionScreensFromScope;
        protected ConnectionSetupDialog m_ConnectionSetupDialog;
        protected AutoResetEvent m_UserClickedEvent = new AutoResetEvent(false);
        protected string m_AdditionalDescription = "";
        /// <summary>
        /// The connection name passed to Station.SetActiveConnection by
        /// ShowValiFrameConnectionPrompt.
        /// </summary>
        protected string m_Connection = "No Connection";
        /// <summary>
        /// Step resets this to "No Message" before each run. Any other text found after a failed
        /// RunTest is logged as the reason for cancelling.
        /// </summary>
        protected string m_CancelingMessage;
        /// <summary>
        /// Used as the prefix of each row name in the multi-result modes, and passed to the reader
        /// to pick which results to fetch.
        /// </summary>
        protected string m_ColumnName = "";
        /// <summary>
        /// Passed on to RunTest. It is empty unless a derived procedure fills it.
        /// </summary>
        protected int[] m_ExpectedResultIds = new int[] { };

        private TxAppE m_TxApp;
        protected bool m_MultiTrialTestItem = false;
        protected bool m_MultiTestResultTestItem = false;

        /// <summary>
        /// When true, the table gets text value and "Pass Limits" columns instead of numeric value
        /// and Min/Max spec columns.
        /// </summary>
        protected bool m_IsPassFailResult = false;

		public double Period {
			get {
				return m_Period;
			}
			set {
				m_Period = value;
			}
		}
		public UnitType Unit {
			get {
				return m_Unit;
			}
			set {
				m_Unit = value;
				
				// Picks the display exponent from the unit: Time gives -12, Voltage gives -3,
				// anything else gives 0. For example, setting Unit to Time makes InitGraphTable
				// create value columns with exponent -12.
				if(m_Unit == UnitType.Time) {
					this.Exponent = -12;
				} else if(m_Unit == UnitType.Voltage) {
					this.Exponent = -3;
				} else {
					this.Exponent = 0;
				}
			}
		}
        private bool m_ReadRangeAsString = false;
        /// <summary>
        /// Chooses text columns and string spec getters for Min/Max instead of numeric ones.
        /// InitGraphTable, AddMinMaxSpecEntries and the offline branch of Step all follow this
        /// flag.
        /// </summary>
        protected bool ReadRangeAsString { get { return this.m_ReadRangeAsString; } set { m_ReadRangeAsString = value; } }
		
        /// <summary>
		/// CR305415 Exponent is only used to auto-scaling of the output value.
		/// </summary>
		public int Exponent {
			get {
				return m_Exponent;
			}
			set {
				m_Exponent = value;
			}
		}
		public int Precision {
			get {
				return m_Precision;
			}
			set {
				m_Precision = value;
			}
		}
		public TxAppE TxApp {
			get { return this.m_TxApp; }
			set { this.m_TxApp = value; }
		}

		/// <summary>
		/// Default constructor to define a C'tor for overridden procedures with an argument.
		/// </summary>
		/// <param name="procedureID">
		/// An ID value unique to all procedures within the same sequence.
		/// </param>
		public DvdFrameworkProcedure(int procedureID) : base(procedureID)
		{
			// This constructor keeps the default test ID 0 and the "default" specification.
			this.Name = "General Framework Procedure";
			this.Description = "Is used for direct access to the framework on the real time scope.";
		}

		/// <summary>
		/// Default constructor. 
		/// Calls SerialBusProcedure constructor and initializes internal attributes.
		/// And will use the default spec.
		/// </summary>
		/// <param name="procedureID">
		/// An ID value unique to all procedures within the same sequence.
		/// </param>
		/// <param name="testID">
		/// a numeric test number to be run by the framework
		/// </param>
		/// <param name="name">
		/// the name of the procedure to be displayed in the ValiFrame results screen.
		/// </param>
		/// <param name="description">
		/// a text description of the procedure to be recorded in the results.
		/// </param>
		public DvdFrameworkProcedure(int procedureID, int testID, string name, string description, string spec)
			: base(procedureID)
		{
			this.Name = name;
			this.Description = description;
			m_TestID = testID;
			m_SpecName = spec;
		}

		public override bool OnCreate()
		{
			if (!base.OnCreate()) return false;

			// This explicit cast throws InvalidCastException if the procedure runs on any station
			// other than a SerialBusStation.
			m_Framework = ((SerialBusStation)this.Station).DvdFramework;

			if(m_SpecName == "default")
			{
				// no specification set
				// create temporary specification which is automatically removed as soon as the procedure is destroyed
				this.Specification = new VFSpecification("Default Specification",
					new VFValue(0, this.Unit), new VFValue(0, UnitType.NoUnit));
			}
			else
			{
				try
				{
				// The call is made only as an existence check. An ApplicationException from the
				// lookup makes OnCreate fail.
				this.Product.GetSpec(m_SpecName);
				}
				catch (ApplicationException )
				{
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Access to the numeric test id to be run by the framework.
		/// </summary>
		/// <remarks>
		/// Here, the test ID can be set and get.
		/// </remarks>
		public virtual int TestID
		{
			get { return m_TestID; }
			set { m_TestID = value; }
		}

		protected int WaitMilliseconds
		{
			get { return m_WaitMilliseconds; }
			set { m_WaitMilliseconds = value; }
		}
		
		protected override Boolean Step(VFSequenceStepInfo sequenceStepInfo)
		{
			if (!base.Step(sequenceStepInfo)) return false;
			if(this.Abort) return false;			
			
			// A sentinel value, so the failure branch below can tell whether a cancel reason was
			// recorded during this run.
			this.m_CancelingMessage = "No Message";
            // A framework left running from an earlier step is stopped before the new test starts.
            if (m_Framework.Running)
				m_Framework.Stop();

            // In both multi-result modes, earlier results are cleared so the report read
            // afterwards only holds this run.
            if (m_MultiTrialTestItem)
                m_Framework.ClearAllResults();
            if (m_MultiTestResultTestItem)
                m_Framework.ClearAllResults();
            IVFDvdMeasurementResult result;
            if (!m_Framework.RunTest(m_TestID, m_AdditionalDescription, out result, m_ExpectedResultIds))
			{
				if (m_CancelingMessage != "No Message")
					Log(VFLogSeverityTypeE.Critical, "Test was Canceled: " + m_CancelingMessage);
                return false;
			}
            if (this.Abort) return false;

			// A null result means there is no scope connection. The procedure switches to offline
			// mode and writes placeholder rows instead.
			if(result == null)
			{
				m_OfflineMode = true;
			}

			if(!m_OfflineMode)
			{
                string resultDir = "";
                // The base directory is taken from the first image. It stays empty when the test
                // returned no images.
                if (result.ImageFiles.Length > 0)
                {
                    FileInfo f = new FileInfo(result.ImageFiles[0]);
                    resultDir = f.DirectoryName;
                }
                
                // All values below come from this reader, built over the framework's result XML.
                XmlReportReader v = new XmlReportReader(m_Framework.GetResultXml(), m_TxApp);
                List<VFTestReference> parameterReferences;
                if (m_MultiTestResultTestItem || m_MultiTrialTestItem)
                {
                    parameterReferences = v.GetMultiReferences();
                }
                else
                {
                    parameterReferences = v.GetReferences();
                }

                string[] pictureFilenames = result.ImageFiles;

                // fetch header data
                Hashtable headerData = v.GetHeaderData();

                // A value starting with "=" gets a leading apostrophe. For example, "=5" becomes
                // "'=5", so a spreadsheet shows it as text instead of evaluating it as a formula.
                foreach (DictionaryEntry d in headerData)
			    {
			        string strVal = (string) d.Value;
			        if(strVal.StartsWith("="))
		            {
		               strVal = "'" + strVal;
		            }
                    GraphTable.AddParameter((string)d.Key, strVal);
                }
                // add a blank line
                GraphTable.AddParameter("", "");
                // add the header for the actual test props
                GraphTable.AddParameter("Test Parameters:", "");

                // fetch measurement parameters
			    foreach(VFTestReference p in parameterReferences)
			    {
                    string strVal = p.Value;
                    if (strVal.StartsWith("="))
                    {
                        strVal = "'" + strVal;
                    }
                    GraphTable.AddParameter(p.Description, strVal);
			    }

            #region ValiFrame output
			
			// Called only after the header and parameter lines are on GraphTable. A false return
			// ends Step with a critical log entry.
			if (!InitTableData(GraphTable))
			{
				Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
				return false;
			}
			// The history count is used as a prefix on the temp image file names.
			int count = this.Result.HistoryCount;
			
            if (m_MultiTrialTestItem)
            {
                pictureFilenames = v.GetMultiTrialImageFiles();
                int i;
                for (i = 0; i < pictureFilenames.Length; i++)
                {
                    // The report's relative image paths are re-rooted on resultDir. For example,
                    // "report_files\p2.png" with resultDir "D:\out\img" becomes "D:\out\img" +
                    // "\p2.png".
                    pictureFilenames[i] = resultDir + pictureFilenames[i].Replace("report_files", "");
                }
            }
            if (m_MultiTestResultTestItem)
            {
                pictureFilenames = v.GetMultiTestResultsImageFiles();
                int i;
                for (i = 0; i < pictureFilenames.Length; i++)
                {
                    pictureFilenames[i] = resultDir + pictureFilenames[i].Replace("report_files", "");
                }
            }

            // generate images       
            foreach (string file in pictureFilenames)
            {
                // Only the file name part is kept locally. The full remote path is still used to
                // fetch the file.
                FileInfo a = new FileInfo(Path.GetFileName(file));
                string name = a.Name;
                Stream s = ((SerialBusStation)this.Station).DvdFramework.GetRemoteFile(file);
                Bitmap img = new Bitmap(s);

                // File names longer than 100 characters are cut to their first 100 characters and
                // the extension is added back. Each name is then prefixed with the current ticks,
                // and with count when saved, so repeated runs write distinct temp files named like
                // "<count><ticks><name>".
                if (name.Length > 100)
                {
                    name = DateTime.Now.Ticks.ToString() + a.Name.Remove(100) + a.Extension;
                }
                else
                {
                    name = DateTime.Now.Ticks.ToString() + a.Name;
                }
                img.Save(Path.Combine(VFDirectories.GetDirectory("Temp"), count + name));
                s.Close();
                ((VFTableData)TableDataList[TableDataList.CurrentIndex]).AddImageFilename(Path.Combine(VFDirectories.GetDirectory("Temp"), count + name));
            }

            if (m_MultiTrialTestItem)
            {
                string[,] results = v.GetMultiTrialTestResults(m_ColumnName);
                int i;
                // GetUpperBound(0) + 1 is the number of rows. For example, a 3×2 array has an
                // upper bound of 2, which gives 3 iterations.
                for (i = 0; i < results.GetUpperBound(0) + 1; i++)
                {
                    AddEntry(TableName, "name", m_ColumnName + ": " + results[i, 0]);
                    VFValue tempResult = new VFValue(0, m_Unit);
                    // Column 0 holds the row label. Column 1 holds the value text, which is parsed
                    // into a VFValue in the procedure's unit.
                    tempResult.FromString(results[i, 1]);
                    AddEntry(TableName, "value", tempResult);
                    AddMinMaxSpecEntries(v);
                    AddEntry(TableName, "Result", v.GetProcedureResult() ? "pass" : "**** FAILED ****");
                }
            }
            else if (m_MultiTestResultTestItem)
            {
                string[,] results = v.GetMultiTestResultsTestResults(m_ColumnName);
                int i;
                for (i = 0; i < results.GetUpperBound(0) + 1; i++)
                {
                    // XPath indexes start at 1, so row i reads Result[i+1] (i=0 gives Result[1]).
                    // This points the spec and pass/fail getters below at that row's result.
                    v.ResultRoot = "ComplianceReporter/TestResults/Result[" + (i + 1).ToString() + "]";
                    AddEntry(TableName, "name", m_ColumnName + ": " + results[i, 0]);
                    VFValue tempResult = new VFValue(0, m_Unit);
                    tempResult.FromString(results[i, 1]);
                    AddEntry(TableName, "value", tempResult);
                    AddMinMaxSpecEntries(v);
                    AddEntry(TableName, "Result", v.GetProcedureResult() ? "pass" : "**** FAILED ****");
                }
            }
            else if (m_IsPassFailResult)
            {
                // In pass/fail mode, the value column holds the same pass or failed text as the
                // Result column.
                AddEntry(TableName, "name", this.Result.ResultValue.Name);
                string pass = v.GetProcedureResult() ? "pass" : "**** FAILED ****";
                AddEntry(TableName, "value", pass);
                AddEntry(TableName, "Pass Limits", "Pass/Fail");
                AddEntry(TableName, "Result", pass);

            }
            else
            {
                AddEntry(TableName, "name", this.Result.ResultValue.Name);
                // The raw result is multiplied by the report's prefix factor before it is stored.
                AddEntry(TableName, "value", v.GetResultValue() * v.GetPrefixFactor());
                AddMinMaxSpecEntries(v);
                AddEntry(TableName, "Result", v.GetProcedureResult() ? "pass" : "**** FAILED ****");
            }
			// The procedure verdict comes from the reader after all rows have been written.
			if (v.GetProcedureResult())
			{
				this.Result.Value = ProcedureResultType.Passed;
			}
			else
			{
				this.Result.Value = ProcedureResultType.Failed;
			}
            #endregion
            }

			else
			{
                // If the user cancels the prompt, an abort request is fired, but Step still writes
                // the placeholder rows and returns true.
                ShowValiFrameConnectionPrompt();

                if (!InitTableData(GraphTable))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                    return false;
                }
                // Placeholder rows match the columns that InitGraphTable created for the same
                // flags, and the procedure is marked Passed.
                AddEntry(TableName, "name", "ParameterName");
                if (!m_IsPassFailResult)
                {
                    AddEntry(TableName, "value", 0d);
                    if (m_ReadRangeAsString)
                    {
                        AddEntry(TableName, "Min Spec", "0.0");
                        AddEntry(TableName, "Max Spec", "0.0");
                    }
                    else
                    {
                        AddEntry(TableName, "Min Spec", 0d);
                        AddEntry(TableName, "Max Spec", 0d);
                    }
                }
                else
                {
                    AddEntry(TableName, "value", "Pass");
                    AddEntry(TableName, "Pass Limits", "Pass/Fail");
                }
                AddEntry(TableName, "Result", "Pass");
                this.Result.Value = ProcedureResultType.Passed;
            }
            return true;
        }

        /// <summary>
        /// Writes the Min/Max Spec cells from the reader's current result, using string or double
        /// getters to match the column types chosen in InitGraphTable.
        /// </summary>
        private void AddMinMaxSpecEntries(XmlReportReader xmlRdr)
        {
            if (ReadRangeAsString)
            {
                string minSpec = xmlRdr.GetMinSpecString();
                string maxSpec = xmlRdr.GetMaxSpecString();
                AddEntry(TableName, "Min Spec", minSpec);
                AddEntry(TableName, "Max Spec", maxSpec);
            }
            else
            {
                double minSpec = xmlRdr.GetMinSpec();
                double maxSpec = xmlRdr.GetMaxSpec();
                AddEntry(TableName, "Min Spec", minSpec);
                AddEntry(TableName, "Max Spec", maxSpec);
            }
        }

		protected override bool Init()
		{
			if (!base.Init()) return false;

			VFMessageWindow.AppendText(m_InitMessageWindowID, "Initializing table\n");

			if (!InitGraphTable()) return false;

			return true;
		}
		/// <summary>
		/// Derived procedures that override this must still create every column name that Step
		/// passes to AddEntry. Columns are 25 wide for the name, 12 for numeric values with Unit,
		/// Exponent and Precision, and 15 for text.
		/// </summary>
		protected virtual bool InitGraphTable()
		{
            this.GraphTable = new VFGraphTable(TableName);
            // Unit, Exponent and Precision are read here, so they have to be set before Init runs.
            UnitType unit = this.Unit;

            this.GraphTable.Caption = Name;
            this.GraphTable.Title = this.Name;
            this.GraphTable.SubTitle = this.Description;

            this.GraphTable.AddFurtherColumn("name", 25, true);
            int dataWidth = 12;

            if (!m_IsPassFailResult)
            {
                GraphTable.AddFurtherColumn("value", unit, Exponent, Precision, dataWidth, true);
                if (ReadRangeAsString)
                {
                    GraphTable.AddFurtherColumn("Min Spec", 15, true);
                    GraphTable.AddFurtherColumn("Max Spec", 15, true);
                }
                else
                {
                    GraphTable.AddFurtherColumn("Min Spec", unit, Exponent, Precision, dataWidth, true);
                    GraphTable.AddFurtherColumn("Max Spec", unit, Exponent, Precision, dataWidth, true);
                }
            }
            else
            {
                GraphTable.AddFurtherColumn("value", 15, true);
                GraphTable.AddFurtherColumn("Pass Limits", 15, true);
            }
            GraphTable.AddFurtherColumn("Result", 15, true);

			return true;
		}
        protected void ShowSynchronizedUserActionForm()
        {
            // The dialog is shown modally on a new thread, so the calling thread is not blocked
            // while the form is open.
            Thread t = new Thread(new ThreadStart(ShowForm));
            t.Start();
        }
        private void ShowForm()
        {
            // The Visible check keeps a second ShowDialog from being called on a form that is
            // already showing.
            if (!m_SynchronizedUserActionForm.Visible)
            {
                m_SynchronizedUserActionForm.ShowDialog();
            }
            return;
        }
        protected void HideSynchronizedUserActionForm()
        {

            MethodInvoker methodInvoker = null;
            if (m_SynchronizedUserActionForm.Visible)
            {
                // The form belongs to the thread that called ShowDialog, so Hide is marshalled
                // there with Invoke. Nothing is done if the form is not visible.
                m_SynchronizedUserActionForm.Invoke(methodInvoker = delegate
                    {
                        m_SynchronizedUserActionForm.Hide();
                    });
            }
        }
        protected void ShowValiFrameConnectionPrompt()
        {
            // A null setup means there is nothing to confirm, and no dialog is shown.
            VFConnectionSetup ConnectionSetup = Station.SetActiveConnection(m_Connection);
            if (ConnectionSetup != null)
            {
                m_ConnectionSetupDialog = new ConnectionSetupDialog(ConnectionSetup, null);
                m_ConnectionSetupDialog.Text = "Connection Setup for " + Name;
                if (VFDialogManager.GetInstance().ShowDialog(this.m_ConnectionSetupDialog) == DialogResult.Cancel)
                {
                    Log(VFLogSeverityTypeE.Critical, "Procedure aborted by user.");
                    FireAbortRequest();
                }
            }
        }
	} // class DvdFrameworkProcedure
} // namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
