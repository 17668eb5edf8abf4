/*
 * Holds one run's outcome of a procedure as a named list of child values: result type, IDs, names,
 * times, comment, error text and result tables. The base list's saving and copying go through
 * these children. Product info, sequence info, the owning procedure and the bool flags are plain
 * fields outside that child list. Binary saving writes product info, then sequence info, then the
 * child list, and loading reads them back in the same order, so the two methods must change
 * together. The copy constructor takes values through CopyTo, then shares the source's info
 * objects, tables and procedure instead of copying them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
	public class VFProcedureResult : VFObjectList, IVFProcedureResult
	{
		private VFTreeNodeState m_treeNodeState;
		private IVFGraphTableViewerFactory m_viewerFactory;

		private bool m_generatedInCurrentRunTime = false;

		/// <summary>
		/// Every new result starts as Incomplete until a value is set.
		/// </summary>
		private VFProcedureResultType m_procedureResult = new VFProcedureResultType(ProcedureResultType.Incomplete);
		private VFInteger m_historyCount = new VFInteger("History Count", 0);
		private VFString m_procedureName = new VFString("Procedure Name", "Unknown Procedure");
		private VFString m_comment = new VFString("Comment", "");
		private VFString m_errorLogText = new VFString("Error Log Text", "");
		private VFProcedure m_procedure = null;

		private VFString m_procedureSetName = new VFString("Procedure Set Name", "Unknown Procedure Set");
		private VFString m_procedureSubsetName = new VFString("Procedure Subset Name", "Unknown Procedure Subset");
		private VFString m_productName = new VFString("Product Name", "Unkown Product");
		private VFString m_familyName = new VFString("Family Name", "Unknown Family");
		private VFString m_stationName = new VFString("Station Name", "Unknown Station");
		private VFInteger m_procedureResultID = new VFInteger("Procedure Result ID", 0);
		private VFLongInteger m_procedureID = new VFLongInteger("Procedure ID", 0);

		private VFProductInfo m_productInfo = null;
		private VFSequenceInfo m_sequenceInfo = new VFSequenceInfo("Sequence Info");

		/// <summary>
		/// The start time defaults to the moment this object is constructed.
		/// </summary>
		private VFDateTime m_startTime = new VFDateTime("Start Time", DateTime.Now);
		private VFTimeSpan m_duration = new VFTimeSpan("Duration", TimeSpan.FromTicks(0));
		private VFObjectList m_resultData = new VFObjectList("Result Data");

		private bool m_IsRestoredCalTable = false;

		public VFProcedureResult(string name)
			: base(name)
		{
		  // These Add calls fix the order of the children; fields not added here stay out of the
		  // base list's saving and copying.
		  Add(m_procedureResult);
		  Add(m_procedureResultID);
		  Add(m_procedureID);
		  Add(m_procedureName);
		  Add(m_procedureSubsetName);
		  Add(m_procedureSetName);
		  Add(m_productName);
		  Add(m_familyName);
		  Add(m_stationName);

		  Add(m_startTime);
		  Add(m_duration);

		  Add(m_comment);

		  Add(m_historyCount);

		  Add(m_errorLogText);

		  Add(m_resultData);

		  // Items that the result-data list creates by name come from CreateTableData as
		  // VFTableData.
		  ResultData.CreateItem = CreateTableData;
		}

		public VFProcedureResult(VFProcedureResult procedureResult)
			: this("")
		{
			procedureResult.CopyTo(this);

			// The info objects are shared with the source, not copied, so later changes to them
			// show in both results.
			SequenceInfo = procedureResult.SequenceInfo;
			ProductInfo = procedureResult.ProductInfo;

			// CopyTo has filled the result data with copies; the source's tables are shared
			// instead.
			ResultData.Clear();
			foreach (VFTableData obj in procedureResult.ResultData)
			{
				ResultData.Add(obj);
			}

			ResultData.CreateItem = CreateTableData;

			// The name is the source's name plus its procedure's history count, so "Run" with 3
			// history entries gives "Run 3". The source must have a Procedure set, or this line
			// throws.
			Name = string.Format("{0} {1}", procedureResult.Name, procedureResult.Procedure.ResultHistory.Count);
			Procedure = procedureResult.Procedure;
			TimeStamp = procedureResult.TimeStamp;
		}

		private VFObject CreateTableData(string name)
		{
			return new VFTableData(name, false, false);
		}

		/// <summary>
		/// Event handler for showing results; a false return from ShowResults becomes an error
		/// message box.
		/// </summary>
		public void OnProcedureResultShowResults(object sender, EventArgs e)
		{
			if(!ShowResults())
			{
			  System.Windows.Forms.MessageBox.Show("Could not show results.", "Error", 
				System.Windows.Forms.MessageBoxButtons.OK, 
				System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		public VFObjectList TableDataList
		{
		  get { return ResultData; }
		  set { ResultData = value; }
		}

		public VFTreeNodeState TreeNodeState
		{
		  get 
		  { 
			return m_treeNodeState; 
		  }
		  set 
		  { 
			m_treeNodeState = value; 
		  }
		}

		/// <summary>
		/// The base version does nothing and reports success, so the message box above only appears
		/// for overrides that return false.
		/// </summary>
		public virtual bool ShowResults()
		{
		  return true;
		}

		public IVFGraphTableViewerFactory ViewerFactory
		{
		  get 
		  { 
			return m_viewerFactory; 
		  }
		  set 
		  { 
			m_viewerFactory = value; 
		  }
		}

		/// <summary>
		/// The base version reports success without importing anything; subclasses override it.
		/// </summary>
		public virtual bool ImportResults()
		{
			return true;
		}

		/// <summary>
		/// Unlike the show handler, a print failure is only logged as Critical and not shown to the
		/// user.
		/// </summary>
		public void OnProcedureResultPrintResults(object sender, EventArgs e)
		{
			if(!PrintResults())
			{
				Log(VFLogSeverityTypeE.Critical, "Could not print results");
			}
		}
		protected virtual bool PrintResults()
		{
			return true;
		}

		#region IVFProcedureResult Members

		public ProcedureResultType Value
		{
			get
			{
				return m_procedureResult.Value;
			}
			set
			{
				m_procedureResult.Value = value;
			}
		}

		/// <summary>
		/// The result value as its named child object ("Procedure Result").
		/// </summary>
		public VFProcedureResultType ResultValue
		{
			get { return m_procedureResult; }
		}

		public bool GeneratedInCurrentRunTime
		{
			get 
			{
				return m_generatedInCurrentRunTime;
			}
			set 
			{ 
				m_generatedInCurrentRunTime = value; 
			}
		}


		public int HistoryCount
		{
			get
			{
				return m_historyCount.Value;
			}

			set
			{
				m_historyCount.Value = value;
			}
		}

		public string ProcedureName
		{
			get
			{
				return m_procedureName.Value;
			}
			set
			{
				m_procedureName.Value = value;
			}
		}

		public virtual string Comment
		{
		  get { return m_comment.Value; }
		  set { m_comment.Value = value; }
		}

		/// <summary>
		/// The base version succeeds without doing anything.
		/// </summary>
		public virtual bool UpdateComment()
		{
			return true;
		}

		public string ErrorLogText
		{
			get
			{
				return m_errorLogText.Value;
			}
			set
			{
				m_errorLogText.Value = value;
			}
		}


		public VFProcedure Procedure
		{
			get
			{
				return m_procedure;
			}

			set
			{
				m_procedure = value;
			}
		}

		public string ProcedureSetName
		{
			get
			{
				return m_procedureSetName.Value;
			}
			set
			{
				m_procedureSetName.Value = value;
			}
		}

		public string ProcedureSubsetName
		{
			get
			{
				return m_procedureSubsetName.Value;
			}
			set
			{
				m_procedureSubsetName.Value = value;
			}
		}

		public string ProductName
		{
			get
			{
				return m_productName.Value;
			}
			set
			{
				m_productName.Value = value;
			}
		}

		public string FamilyName
		{
			get
			{
				return m_familyName.Value;
			}
			set
			{
				m_familyName.Value = value;
			}
		}

		public string StationName
		{
			get
			{
				return m_stationName.Value;
			}
			set
			{
				m_stationName.Value = value;
			}
		}

		public virtual int ProcedureResultID
		{
			get
			{
				return m_procedureResultID.Value;
			}

			set
			{
				m_procedureResultID.Value = value;
			}
		}

		public int ProcedureID
		{
			get
			{
				// The ID is stored as a long but read as an int. In the default unchecked context
				// the cast keeps only the low 32 bits, so a stored 4294967301 reads back as 5.
				return (int)m_procedureID.Value;
			}
			set
			{
				m_procedureID.Value = value;
			}
		}

		/// <summary>
		/// Null until set, so SaveBinaryTo needs it assigned first; LoadBinaryFrom replaces it with
		/// a new instance.
		/// </summary>
		public VFProductInfo ProductInfo
		{
			get { return m_productInfo; }
			set { m_productInfo = value; }
		}

		public VFSequenceInfo SequenceInfo
		{
			get { return m_sequenceInfo; }
			set { m_sequenceInfo = value; }
		}

		public DateTime StartTime
		{
			get
			{
				return m_startTime.Value;
			}
			set
			{
				m_startTime.Value = value;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return m_duration.Value;
			}

			set
			{
				m_duration.Value = value;
			}
		}

		public VFObjectList ResultData
		{
			get 
			{ 
				return m_resultData; 
			}
			set
			{
				// The new list takes the old one's place among the children, which saving and
				// copying go through.
				this[IndexOf(m_resultData)] = value;
				m_resultData = value;
			}
		}

		/// <summary>
		/// Forwards to the inherited Log so that callers using the interface can add entries.
		/// </summary>
		public void AddLogEntry(VFLogSeverityTypeE logSeverity, string logText)
		{
			Log(logSeverity, logText);
		}
		#endregion

		#region VFObject Members

		public override bool SaveBinaryTo(Stream stream)
		{
			// Product and sequence info are not children, so they are written by hand ahead of the
			// child list.
			ProductInfo.SaveBinaryTo(stream);
			SequenceInfo.SaveBinaryTo(stream);
			base.SaveBinaryTo(stream);

			return true;
		}

		public override bool LoadBinaryFrom(Stream stream)
		{
			// A fresh product info object is created because the field may be null; the sequence
			// info is loaded into its existing instance.
			ProductInfo = new VFProductInfo("");
			ProductInfo.LoadBinaryFrom(stream);
			SequenceInfo.LoadBinaryFrom(stream);
			base.LoadBinaryFrom(stream);

			return true;
		}
		#endregion

		public bool IsRestoredCalTable
		{
			get
			{
				return m_IsRestoredCalTable;
			}
			set
			{
				m_IsRestoredCalTable = value;
			}
		}

		public bool IsOffline()
		{
			// Requires Procedure to be set; a result built with the name-only constructor has
			// none.
			return m_procedure.Offline;
		}
	}

	#region Result Types

	/// <summary>
	/// Wraps a ProcedureResultType as a child object named "Procedure Result", with conversion to
	/// and from the enum's names.
	/// </summary>
	public class VFProcedureResultType : VFObject, IVFEnum
	{
		private ProcedureResultType m_value;

		public VFProcedureResultType(ProcedureResultType procedureResult)
		{
			Name = "Procedure Result";
			Value = procedureResult;
		}

		#region VFObject Members

		public override void CopyTo(VFObject obj)
		{
			// The target must be a VFProcedureResultType, or the cast below throws.
			base.CopyTo(obj);

			((VFProcedureResultType)obj).Value = Value;
		}

		public ProcedureResultType Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		/// <summary>
		/// Matches the exact, case-sensitive enum name, so "incomplete" does not match Incomplete.
		/// With no match the value stays unchanged and false is returned.
		/// </summary>
		public override bool FromString(string str)
		{
			foreach(ProcedureResultType procedureResult in Enum.GetValues(typeof(ProcedureResultType)))
			{
				if(str == procedureResult.ToString())
				{
					m_value = procedureResult;
					return true;
				}
			}

			return false;
		}
		#endregion

		/// <summary>
		/// Builds "Allowed values:" followed by each enum name on its own line, in the order
		/// Enum.GetValues returns them.
		/// </summary>
		public string AllowedValues
		{
			get
			{
				string s = "Allowed values:";
				foreach(ProcedureResultType type in Enum.GetValues(typeof(ProcedureResultType)))
				{
					s += "\n" + type.ToString();
				}

				return s;
			}
		}
	}
	#endregion
}
