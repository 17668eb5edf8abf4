/*
 * Keeps an ordered list of procedures and nested subsets under a product, and works out a single
 * state for them. OnCreate finds the owning product, family and station by climbing the parent
 * chain. Until OnCreate has run, Product is null and procedure-ID checks are skipped. Each add
 * path first puts the child into Children, then runs InitChild, which calls the child's OnCreate
 * and, for a nested subset, also initialises that subset's children. CompileState recompiles every
 * child first, then folds the procedures' states into this subset's state. The tree-node base
 * class at the end ties a node to its target through Tag and refreshes icons down the tree.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
	public class VFProcedureSubset : VFSequenceTarget
	{
		private VFProduct m_Product;
		private VFFamily m_Family;
		private VFStation m_Station;

		public VFProcedureSubset(string name)
		  : base(name)
		{
		  // only for representation, but not accessible for the user
		  m_Repetitions.Visibility = VFVisibilityE.NotVisible;
		  Properties.Add(m_Repetitions);
		}

		public override string SequenceTargetType
		{
			get { return "ProcedureSubset"; }
		}

		public override bool OnCreate()
		{
		  if (!base.OnCreate()) return false;

		  // The search starts at the grandparent and climbs two Parent links per step. It stops at
		  // a VFProduct or where no parent is left; if none is found, Product, Family and Station
		  // stay null.
		  VFObjectList node = ((VFObject)Parent).Parent as VFObjectList;
		  while (!(node is VFProduct) && node.Parent != null) node = node.Parent.Parent;
		  m_Product = node as VFProduct;

		  if (m_Product != null && m_Product.Parent != null)
		  { 
			// The family is taken as the product's grandparent and the station as the family's
			// grandparent, using the same two-link step.
			m_Family = (VFFamily)m_Product.Parent.Parent;}
		  if (m_Family != null) 
		  { m_Station = (VFStation)m_Family.Parent.Parent;}

		  return true;
	}

	public override bool OnDispose()
	{
	  // Children are disposed before the subset itself.
	  foreach (VFSequenceTarget target in Children) target.OnDispose();
	  return base.OnDispose();
	}

	public bool AddChild (VFSequenceTarget child)
	{
	// if member is a procedure, then check for unique procedure id
	  if (child is VFProcedure)
	{
	  // A duplicate ID throws before the child is added, so a rejected procedure never enters
	  // Children.
	  EnsureUniqueProcedureId((VFProcedure)child);
	}
		  	Children.Add(child);
		  	return InitChild(child);
	}

	public bool AddChild(VFSequenceTarget child, int pos)
	{
	  // The position is clamped into 0..Count: with 3 children, 7 becomes 3 (append) and -2
	  // becomes 0.
	  if (pos >= Children.Count)
		pos = Children.Count;
	  if (pos < 0)
		pos = 0;
	  // if member is a procedure, then check for unique procedure id
	  if (child is VFProcedure)
		EnsureUniqueProcedureId((VFProcedure)child);
	  Children.Insert(pos, child);
	  return InitChild(child);
	}

	public bool AddProcedure(VFProcedure procedure)
	{
		return AddChild(procedure);
	}

	public bool AddProcedure(VFProcedure procedure, int pos)
	{
		return AddChild(procedure, pos);
	}

	public VFProcedureSubset AddProcedureSubset(string name)
	{
	  VFProcedureSubset childSubset = new VFProcedureSubset(name);
	  // The result of AddChild is not checked, so the new subset is returned even when its
	  // initialisation failed.
	  AddChild(childSubset);

	  return childSubset;
	}

	public VFProcedureSubset AddProcedureSubset(string name, int pos)
    {
	  VFProcedureSubset childSubset = new VFProcedureSubset(name);
	  AddChild(childSubset, pos);
	  return childSubset;
	}

	public void AddProcedureSubset (VFProcedureSubset newProcedureSubset)
	{
		AddChild(newProcedureSubset);
	}

	/// <summary>
	/// For each child of the given subset, a nested subset with a matching name is merged
	/// recursively into that one. Any other child is inserted at its stored position: beyond the
	/// end it is appended, a negative position inserts it at 0. Only the AddChild path checks procedure IDs.
	/// </summary>
	public void MergeProcedureSubset(VFProcedureSubset newProcedureSubset)
	{
	  foreach (VFSequenceTarget oChild in newProcedureSubset.Children)
	  {
		bool merged = false;
		if (oChild is VFProcedureSubset)
		{
		  foreach (VFSequenceTarget oExistingChild in this.Children)
		  {
			VFProcedureSubset childExistingSubset = oExistingChild as VFProcedureSubset;
			if (childExistingSubset != null)
            {
			  // Names are compared exactly and the first matching subset wins. That subset
			  // receives the nested children, and the incoming subset itself is not added.
			  if (childExistingSubset.Name == oChild.Name)
			  {
					childExistingSubset.MergeProcedureSubset ((VFProcedureSubset)oChild);
					merged = true;
					break;
			  }
			}
		  }
		}
		if (merged)
			continue;
		// With 4 children, a stored position of 6 appends, 4 inserts at the end and -1 inserts at
		// the front.
		if (oChild.Position > Children.Count)
			{
				AddChild(oChild);
			}
		else if (oChild.Position >= 0)
			{
				InsertChild(oChild.Position, oChild);
			}
		else
			{
				InsertChild(0, oChild);
			}
		}
	}

	private void EnsureUniqueProcedureId (VFProcedure procedure)
	{
		// Without a product (OnCreate not yet run, or no product above) no check is made.
		if (Product == null)
			return;

		// get list of procedures
		foreach (VFProcedure oTestProcedure in Product.Procedures)
		{
			if (oTestProcedure.ProcedureID == procedure.ProcedureID)
				throw new VFAutomationException("Could not add procedure " + procedure.Name + " to procedure subset, because a procedure with the same Procedure ID already exists!");
		}
	}

	public bool InsertChild(int position, VFSequenceTarget child)
	{
	  Children.Insert(position, child);
	  return InitChild(child);
	}

	public bool InitChild(VFSequenceTarget child)
	{
	  // Procedure
	  if (child is VFProcedure)
	  {
		Log(VFLogSeverityTypeE.Internal, "Create procedure {0}", ((VFProcedure)child).Name);
		// Until this subset has found its family, a procedure's OnCreate is skipped and the add
		// counts as success.
		if (Family == null)
		{
		  return true;
		}
		else
		{
		  try
		  {
			// Exceptions from the procedure's OnCreate are logged and turned into false; the child
			// stays in Children either way.
			return child.OnCreate();
		  }
		  catch(Exception e)
		  {
			Log(VFLogSeverityTypeE.Critical, "On Create of " + ((VFProcedure)child).Name + " failed. " + e.Message);
			return false;
		  }
		}
	  }
	  // Procedure Subset
	  else if (child is VFProcedureSubset)
	  {
		VFProcedureSubset subset = ((VFProcedureSubset)child);
		Log(VFLogSeverityTypeE.Internal, "Create procedure subset {0}", subset.Name);
		// Exceptions from a nested subset's OnCreate are not caught here.
		if (!child.OnCreate())
		{
		  return false;
		}

		foreach(VFSequenceTarget subChild in subset.Children)
		{
		  // Grandchildren go through this subset's InitChild, so the Family check above uses this
		  // subset's family, not the nested one's.
		  if (!(InitChild(subChild)))
		  {
			Log(VFLogSeverityTypeE.Critical, "OnCreate of {0} failed. Aborting.", subChild.Name);
			return false;
		  }
		}
		// The nested subset's OnCreate runs a second time once its children are done, and that
		// result is returned.
		return child.OnCreate();
	  }
	  else
		return false;
	}

	/// <summary>
	/// Sets the Properties to default, including those of the children
	/// </summary>
	public void SetPropertiesToDefault()
	{
		// This subset's own properties are reset first, then each nested subset and procedure in
		// turn; other child types are skipped.
		SetOwnPropertiesToDefault();

		foreach(object o in Children)
		{
			if (o is VFProcedureSubset)
				((VFProcedureSubset) o).SetPropertiesToDefault();
			if (o is VFProcedure)
				((VFProcedure) o).SetPropertiesToDefault();
		}
	}

	// Setting the properties to factory defaults
	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
	private void SetOwnPropertiesToDefault()
	{
		foreach (IVFParameter parameter in Properties)
		{
			// Expert-mode parameters are always reset. Editable and NotVisible ones are reset only
			// outside compliance mode, and any other visibility is left alone. Reaching the else
			// branch needs Product to be set.
			if (parameter.Visibility == VFVisibilityE.EditableInExpertMode)
			{
				parameter.SetToDefault();
			}
			else if (!Product.ComplianceMode)
			{
				if (parameter.Visibility == VFVisibilityE.Editable || parameter.Visibility == VFVisibilityE.NotVisible)
				{
					parameter.SetToDefault();
				}
			}
		}
	}

	#region Properties

	public VFProduct Product
	{
		get { return m_Product; }
	}

	public VFFamily Family
	{
		get { return m_Family; }
	}

	public VFStation Station
	{
	  get { return m_Station; }
	}
	#endregion

 		#region VFSequenceTarget Members

		protected internal override bool OnInit(VFSequenceStepInfo stepInfo)
		{
			// Base initialisation must succeed before this subset's own Init runs.
			if (!base.OnInit(stepInfo)) return false;

			Log(VFLogSeverityTypeE.Internal, Name + " Init");

			if (!Init())
			{
				Log(VFLogSeverityTypeE.Critical, "Init of procedure subset failed");
				return false;
			}
			return true;
		}

		protected internal override bool OnCleanUp(VFSequenceStepInfo stepInfo)
		{
			if (!base.OnCleanUp(stepInfo)) return false;

			Log(VFLogSeverityTypeE.Internal, "{0} Cleanup", Name);
			
			// CleanUp gets true when no abort is in progress and false during an abort.
			if (!CleanUp(!stepInfo.AbortInProgress))
			{
				Log(VFLogSeverityTypeE.Critical, "Cleanup of procedure subset failed");
				return false;
			}
			return true;
		}

		public override void CompileState(bool keepRunning = false)
		{
			int nrOfProcedures = 0;
			int nrOfProceduresPassed = 0;
			int nrOfProceduresPassedHistory = 0;
			int nrOfProceduresNotRun = 0;
			bool childRunning = false;
				
			// Children are recompiled first, so the procedure states counted below are current.
			foreach (VFSequenceTarget child in Children)
			{
				child.CompileState(keepRunning);
			}

			// Only the VFProcedure items in Procedures are counted. States missing from the
			// switch, such as FailedHistory, count nowhere and so lead to Incomplete.
			foreach(VFProcedure procedure in Procedures)
			{
				nrOfProcedures++;

				switch(procedure.State)
				{
					case SequenceTargetStateE.Passed:
					case SequenceTargetStateE.PassedHistory:
						nrOfProceduresPassed++;
						break;
						
					case SequenceTargetStateE.PassedButUncertainHistory:
					case SequenceTargetStateE.PassedButIncompleteHistory:
					case SequenceTargetStateE.PassedButFailedHistory:
					case SequenceTargetStateE.LastRunPassedButUncertainHistory:
					case SequenceTargetStateE.LastRunPassedButIncompleteHistory:
					case SequenceTargetStateE.LastRunPassedButFailedHistory:
					case SequenceTargetStateE.PassedOfflineHistory:
						nrOfProceduresPassedHistory++;
						break;
					
					case SequenceTargetStateE.NotRun:
					case SequenceTargetStateE.PassedButTooOld:
					case SequenceTargetStateE.FailedButTooOld:
					case SequenceTargetStateE.IncompleteButTooOld:
						nrOfProceduresNotRun++;
						break;

					case SequenceTargetStateE.Running:
						childRunning = true;					
						break;

					case SequenceTargetStateE.Failed:
					case SequenceTargetStateE.Incomplete:
						// to be handdled by default
						break;
				}
			}

			// The checks run in order of precedence. With three procedures, two Passed and one
			// PassedOfflineHistory give 2 + 1 = 3, so the state is PassedButUncertainHistory. With
			// no procedures, 0 == 0 gives Passed.
			if (childRunning)
			{
				State = SequenceTargetStateE.Running;
			}
			else if (nrOfProceduresPassed == nrOfProcedures)
			{
				State = SequenceTargetStateE.Passed;
			}
			else if (nrOfProceduresPassed + nrOfProceduresPassedHistory == nrOfProcedures)
			{
				State = SequenceTargetStateE.PassedButUncertainHistory;
			}
			else if (nrOfProceduresNotRun == nrOfProcedures)
			{
				State = SequenceTargetStateE.NotRun;
			}
			else
			{
				State = SequenceTargetStateE.Incomplete;
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Base class for sequence tree nodes: the node's target lives in Tag, and each kind of node
	/// supplies its own SetIcon.
	/// </summary>
	public abstract class VFSequenceTargetTreeNode : VFTreeNode
	{
		private VFSequenceTreeView m_sequenceTreeView = null;

		public VFSequenceTargetTreeNode()
		{
		}

		public abstract void SetIcon();

		public VFSequenceTreeView SequenceTreeView
		{
			get { return m_sequenceTreeView; }
			set { m_sequenceTreeView = value; }
		}

		public VFSequenceTarget SequenceTarget
		{
			// Returns null when Tag holds something other than a sequence target.
			get { return Tag as VFSequenceTarget; }
			set { Tag = value; }
		}

		public virtual void UpdateState()
		{
		  // Each node's icon is set before those of its children, down the whole subtree.
		  SetIcon();

		  foreach (VFSequenceTargetTreeNode node in Nodes)
			node.UpdateState();
		}
	}
}
