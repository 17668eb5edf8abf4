/*
 * Holds the shared behavior of every node in the sequence tree. Each node owns a child list, and
 * that list is the node's Parent for its children, so upward navigation always goes through
 * Parent.Parent. The class combines child results into its own state, walks checked children with
 * a cursor, collects procedures, and answers first, last and repeated run questions using its
 * ancestors. It also shows a countdown before start, loads and saves registry settings through
 * Properties, and reports Init, CleanUp and Complete events to one static sequencer, which must be
 * set before those handlers run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
  public abstract class VFSequenceTarget : VFPropertyOwner
  {

    public VFSequenceTarget(string name)
      : base (name)
    {

      // The child list is registered as an owned item as well as being kept in the field.
      m_Children = new VFBidirectionalLinkedList("Children");
      Add (m_Children);

    }

    protected VFBidirectionalLinkedList m_Children;
    #region Access m_Children

    public VFBidirectionalLinkedList Children
    {

      get { return m_Children; }

    }

    #endregion

    /// <summary>
    /// Static: all targets share one sequencer, and OnInit, OnCleanUp and OnComplete dereference it
    /// directly.
    /// </summary>
    private static VFSequencer m_Sequencer;

    #region Access m_Sequencer

    public static VFSequencer Sequencer
    {

      get
      {

        return m_Sequencer;

      }

      set
      {

        m_Sequencer = value;

      }

    }

    #endregion

    private VFTreeNodeState m_TreeNodeState;

    public abstract string SequenceTargetType { get; }

    #region Properties

    public VFTreeNodeState TreeNodeState
    {

      get { return m_TreeNodeState; }
      set { m_TreeNodeState = value; }

    }

    private SequenceTargetStateE m_State = SequenceTargetStateE.NotRun;
    #region Access property State

    public virtual SequenceTargetStateE State
    {

      get { return m_State; }

      set { m_State = value; }

    }

    #endregion

    private VFTimeSpan m_PauseFirstStart = new VFTimeSpan ("Pause before first Start", TimeSpan.FromSeconds (0));
    #region Access property PauseFirstStart

    public TimeSpan PauseFirstStart
    {

      get { return m_PauseFirstStart.Value; }
      set { m_PauseFirstStart.Value = value; }

    }

    private VFTimeSpan m_PauseFurtherStarts = new VFTimeSpan ("Pause before further Starts", TimeSpan.FromSeconds (0));
    #endregion    

    #region Access property PauseFurtherStarts

    public TimeSpan PauseFurtherStarts
    {

      get { return m_PauseFurtherStarts.Value; }
      set { m_PauseFurtherStarts.Value = value; }

    }

    #endregion

    #endregion

    public virtual bool OnCreate ()
    {

      return true;

    }

    public virtual bool OnDispose ()
    {

      return true;

    }

    protected virtual bool Init ()
    {
      // The static skip flag suppresses the countdown for all targets, but properties are still
      // logged.
      if (!m_SkipPauseBeforeStart)
      {
        DoPauseBeforeStart();
      }

      List<string> nonDefaultProperties = new List<string>();
      foreach (IVFParameter param in Properties)
      {
        if (!param.IsDefaultValue)
        {
          // Produces entries like 'Name', 'Value', which are then joined with "; ".
          nonDefaultProperties.Add("'" + param.Name + "', '" + param.StringValue + "'");
        }
      }

      if (nonDefaultProperties.Count > 0)
      {
        Log(VFLogSeverityTypeE.Info, "Non-default properties: " + String.Join("; ", nonDefaultProperties.ToArray()));
      }

      return true;
    }

    /// <summary>
    /// A global switch with no getter; it only decides whether Init calls DoPauseBeforeStart.
    /// </summary>
    static bool m_SkipPauseBeforeStart = false;

    public static bool SkipPauseBeforeStart
    {
      set { m_SkipPauseBeforeStart = value; }
    }

    private void DoPauseBeforeStart()
    {
      // Each instance uses PauseFirstStart on its first countdown and PauseFurtherStarts on every
      // later one.
      TimeSpan pause = m_PauseFurtherStarts.Value;

      if (m_FirstStart)
      {
        m_FirstStart = false;
        pause = m_PauseFirstStart.Value;
      }

      // A zero or negative pause shows no progress bar.
      if (pause.TotalSeconds > 0)
      {
        long countDownPB = VFProgressBar.Show("Countdown");
        DateTime ts = DateTime.Now;
        TimeSpan elapsed;

        // Polls every 200 ms; example with a 10 s pause at 2.4 s elapsed: 24 percent and title
        // "Countdown 8s"; the loop ends when the pause has elapsed or the bar is no longer active.
        do
        {
          System.Threading.Thread.Sleep(200);
          elapsed = DateTime.Now - ts;

          int complPercentage = (int)(100 * (elapsed.TotalSeconds / pause.TotalSeconds));
          string Title = String.Format("Countdown {0}s", (int)pause.TotalSeconds - (int)elapsed.TotalSeconds);
          VFProgressBar.UpdateProgress(countDownPB, Title, complPercentage);
        } while (VFProgressBar.IsActive(countDownPB) && (elapsed < pause));

        VFProgressBar.Hide(countDownPB);
      }
    }
   
    protected virtual bool CleanUp (bool sequenceComplete)
    {

      return true;

    }

    public virtual bool Checked
    {

      get
      {

        // A node without tree state counts as checked.
        if (TreeNodeState == null)
        {

          return true;

        }

        return TreeNodeState.Checked;

      }

    }



    public virtual void CompileState (bool keepRunning = false)
    {

      // A node with no children keeps the State it already has.
      if (Children.Count == 0)
      {

        return;

      }



      int passed = 0;
      int passedHistory = 0;
      int tooOld = 0;



      foreach (VFSequenceTarget V in Children)
      {

        // Children are compiled first, so the switch below sees states that are already up to
        // date.
        V.CompileState (keepRunning);



        switch (V.State)
        {

          case SequenceTargetStateE.Passed:
          case SequenceTargetStateE.PassedHistory:
            {

              passed++;

              break;

            }

          case SequenceTargetStateE.PassedButUncertainHistory:
          case SequenceTargetStateE.PassedButIncompleteHistory:
          case SequenceTargetStateE.PassedButFailedHistory:
          case SequenceTargetStateE.LastRunPassedButUncertainHistory:
          case SequenceTargetStateE.LastRunPassedButIncompleteHistory:
          case SequenceTargetStateE.LastRunPassedButFailedHistory:
            {

              passedHistory++;

              break;

            }

          case SequenceTargetStateE.NotRun:
          case SequenceTargetStateE.PassedButTooOld:
          case SequenceTargetStateE.FailedButTooOld:
          case SequenceTargetStateE.IncompleteButTooOld:
            {

              tooOld++;

              break;

            }

          // Running, Failed and Incomplete add to no counter, so they push the parent into the
          // final Incomplete branch.
          case SequenceTargetStateE.Running:
          case SequenceTargetStateE.Failed:
          case SequenceTargetStateE.Incomplete:
            {

              break;

            }

        }

      }



      int total = Children.Count;



      // Example with three children: Passed, PassedButFailedHistory, Passed gives passed 2 and
      // passedHistory 1, so the result is PassedButUncertainHistory. A child that is Failed makes
      // the result Incomplete, never Failed.
      if (passed == total)
      {

        State = SequenceTargetStateE.Passed;

      }

      else if ((passed + passedHistory) == total)
      {

        State = SequenceTargetStateE.PassedButUncertainHistory;

      }

      else if (tooOld == total)
      {

        State = SequenceTargetStateE.NotRun;

      }

      else
      {

        State = SequenceTargetStateE.Incomplete;

      }

    }

    /// <summary>
    /// Searches depth-first and stops at the first node, itself or a descendant, that is Running.
    /// </summary>
    public virtual bool IsAnyRunning ()
    {

      if ( State == SequenceTargetStateE.Running )
      {

        return true;

      }



      foreach( VFSequenceTarget V in Children )
      {

        if ( V.IsAnyRunning() )
        {

          return true;

        }

      }



      return false;

    }

    #region Childhandling

    /// <summary>
    /// Cursor for GetFirstChecked and GetNextChecked; -1 means before the first child.
    /// </summary>
    private int m_CurrentIndex = -1;

    public VFSequenceTarget GetFirstChecked()
    {
      m_CurrentIndex = -1;
      return GetNextChecked();
    }

    public VFSequenceTarget GetNextChecked()
    {
      m_CurrentIndex++;

      // Example: with children [A unchecked, B checked, C checked], the calls return B, then C,
      // then null. After null the cursor stays at Count until GetFirstChecked resets it.
      for (int i = m_CurrentIndex; i < m_Children.Count; i++)
      {
        VFSequenceTarget S = m_Children[i] as VFSequenceTarget;
        if (S.Checked)
        {
          m_CurrentIndex = i;
          return S;
        }
      }
      m_CurrentIndex = m_Children.Count;
      return null;
    }

    public IEnumerable<VFProcedure> Procedures
    {
      get
      {
        foreach (VFSequenceTarget Target in Children)
        {
          // A procedure is returned without looking inside it; any other target is searched
          // recursively, depth-first and in child order.
          if (Target is VFProcedure)
          {
            yield return Target as VFProcedure;
          }
          else
          {
            foreach (VFProcedure Procedure in Target.Procedures)
            {
              yield return Procedure;

            }
          }
        }
        yield break;
      }
    }

    #endregion

    #region Preparing of Sequence

    /// <summary>
    /// -1 means not yet run; 0 is the first run.
    /// </summary>
    private int m_RepeatCount = -1;

    public int RepeatCount
    {
      get { return m_RepeatCount; }
      set { m_RepeatCount = value; }
    }

    protected VFInteger m_Repetitions = new VFInteger("Repetitions", 0);
    #region Access property Repetitions

    public int Repetitions
    {

      get { return m_Repetitions.Value; }
      set { m_Repetitions.Value = value; }

    }

    #endregion


    public virtual bool IsRepeatedRun
    {

      // True if this node or any ancestor is past its first repetition.
      get { return m_RepeatCount > 0 || SequenceParent != null && SequenceParent.IsRepeatedRun; }

    }

    public virtual bool IsFirstRun
    {

      get { return m_RepeatCount == 0 && (SequenceParent == null || SequenceParent.IsFirstRun); }

    }

    public virtual bool IsLastRun
    {

      // Last only when RepeatCount has reached Repetitions here and in every ancestor; for
      // example, Repetitions 2 needs RepeatCount 2.
      get { return m_RepeatCount == m_Repetitions.Value && ( SequenceParent == null || SequenceParent.IsLastRun ); }

    }

    protected int m_Position = int.MaxValue;
    #region Access property Position

    public int Position
    {

      get { return m_Position; }
      set { m_Position = value; }

    }

    #endregion

    public VFSequenceTarget SequenceParent
    {

      get
      {

        if (Parent == null)
        {

          return null;

        }

        // Null when the node is in no list or the list's owner is not a sequence target.
        return Parent.Parent as VFSequenceTarget;

      }

    }

    public IVFComponentClass ParentComponent
    {

      get
      {

        Object loop = this;



        // Climbs owner by owner and returns the first one that implements IVFComponentClass,
        // beginning with the parent's owner, never this node. It returns null when the chain ends,
        // or when an owner is neither a component nor a sequence target.
        while (loop != null)
        {

          if (((VFSequenceTarget)loop).Parent == null)
          {

            return null;

          }



          VFObjectList O = ((VFSequenceTarget)loop).Parent.Parent;



          if (O == null)
          {

            return null;

          }



          IVFComponentClass C = O as IVFComponentClass;



          if (C != null)
          {

            return C;

          }



          loop = O as VFSequenceTarget;

        }



        return null;

      }

    }


    #endregion

    private bool m_FirstStart = true;

    #region Events

    protected internal virtual bool OnInit (VFSequenceStepInfo stepInfo)
    {
      m_Sequencer.FireStatusChanged(new VFSequenceEventArgs(stepInfo, this, ChangeType.Init));

      return true;


    }

    protected internal virtual bool OnCleanUp (VFSequenceStepInfo stepInfo)
    {
      m_Sequencer.FireStatusChanged(new VFSequenceEventArgs(stepInfo, this, ChangeType.CleanUp));

      return true;

    }

    protected internal virtual void OnComplete (VFSequenceStepInfo stepInfo)
    {
      m_Sequencer.FireStatusChanged(new VFSequenceEventArgs(stepInfo, this, ChangeType.Complete));
    }

    protected void FireAbortRequest ()
    {

      Sequencer.RequestAbort();

    }

    #endregion    

    #region Settings

    public virtual bool GetSettings (string parent)
    {

      // parent is the registry key path the properties are loaded from.
      if (!Properties.Load(parent))
      {

        Log(VFLogSeverityTypeE.Critical, "Could not load properties at \"{0}\" from registry", parent);

        return false;

      }

      return true;

    }

    public virtual bool StoreSettings (string parent)
    {

      // List properties are saved as strings; the success path and the catch set the mode back to
      // All.
      Properties.ListStorageMode = ListStorageModeType.AllAsString;

      try
      {

        if (!Properties.Save(parent))
        {

          Log(VFLogSeverityTypeE.Critical, "Could not save properties to \"{0}\" in the registry", parent);

          return false;

        }

      }

      catch (Exception ex)
      {

        Log(ex);

        Properties.ListStorageMode = ListStorageModeType.All;

        Log(VFLogSeverityTypeE.Critical, "Could not store settings in registry");

        return false;

      }

      Properties.ListStorageMode = ListStorageModeType.All;

      return true;

    }

    #endregion

    public virtual TimeSpan Duration
    {

      get
      {

        TimeSpan length = new TimeSpan (0);

        // Reads owned item 1 as the child list rather than m_Children.
        VFObjectList children = this[1] as VFObjectList;



        // Sums the children recursively, so a node with no children reports zero unless a subclass
        // overrides this.
        foreach (VFSequenceTarget VFST in children)
        {

          length += VFST.Duration;

        }



        return length;

      }

    }

    public virtual TimeSpan TotalDuration
    {

      get
      {

        TimeSpan length = new TimeSpan(0);

        VFObjectList children = this[1] as VFObjectList;

        foreach (VFSequenceTarget VFST in children)
        {

          // Same recursive sum as Duration, but it uses each child's TotalDuration.
          length += VFST.TotalDuration;

        }

        return length;

      }

    }

  }

}
