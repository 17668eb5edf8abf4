/*
 * Runs a station's sequence tree on a background thread. Begin stores the station and starts a
 * thread named "Sequence" that executes Run, which compiles run information, fires Start, walks
 * the tree and finally fires Complete. Each sequence target goes through OnInit, its checked
 * children, OnCleanUp and, after all repeat passes, OnComplete. Procedures add nested iteration
 * and step loops. Other threads steer the run only by setting boolean request fields (abort,
 * pause, continue, skip, next iteration, next step), which the worker polls between stages. Every
 * stage reports through StatusChanged with a VFSequenceStepInfo snapshot of those flags and
 * counters. In virtual run mode, outer levels stay initialized between runs until EndVirtualRun
 * cleans them up.
 */
using System;
using System.Globalization;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFSequencer : VFComponentClass
    {
        /// <summary>
        /// Set by StartVirtualRun and cleared by EndVirtualRun. It only takes effect in
        /// ProcessSequenceTarget together with m_FrameworkInitialized.
        /// </summary>
        protected bool m_VirtualRun = false;
        /// <summary>
        /// Set after any non-procedure child target finishes processing and cleared whenever a
        /// target is cleaned up through the normal path or by CleanupFrameWork.
        /// </summary>
        protected bool m_FrameworkInitialized = false;

        // Constructors
        public VFSequencer() : base("Sequencer")
        {
            // Add this module to version auto collection instance
            VFVersions.GetInstance().AddModuleVersion(this);
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate()) return false;
            
            return true;
        }

        /// <summary>
        /// Major 2, minor 1, with the build time supplied by the base class and an empty final
        /// argument.
        /// </summary>
        public override VFVersion GetVersion()
        {
            return new VFVersion(2, 1, GetBuildDateTime(), "");
        }

        public delegate void SequenceEventHandler(object sender, VFSequenceEventArgs e);

        // Status changed
        public event SequenceEventHandler StatusChanged;
        /// <summary>
        /// Every Fire method funnels through here, so StatusChanged subscribers see each kind of
        /// change. The null check covers the case where there are no subscribers.
        /// </summary>
        internal void FireStatusChanged(VFSequenceEventArgs e)
        {
            if (StatusChanged != null) StatusChanged(this, e);
        }

        // Start
        public event SequenceEventHandler Start;
        /// <summary>
        /// StatusChanged is raised before the dedicated Start event, so listeners to both see the
        /// general notice first.
        /// </summary>
        protected void FireStart(String description)
        {
            VFSequenceEventArgs e = SequenceEventArgs(description, null, ChangeType.Start);
            FireStatusChanged(e);
            if (Start != null) Start(this, e);
        }

        // Abort
        public event SequenceEventHandler Abort;
        /// <summary>
        /// Called from RequestAbort, so it runs on the requesting thread, not on the sequence
        /// thread.
        /// </summary>
        protected void FireAbort(String description)
        {
            VFSequenceEventArgs e = SequenceEventArgs(description, null, ChangeType.Abort);
            FireStatusChanged(e);
            if (Abort != null) Abort(this, e);
        }

        // Pause
        protected void FirePause(String description)
        {
            // Pause, Continue and Complete have no dedicated event and reach listeners only
            // through StatusChanged.
            FireStatusChanged(SequenceEventArgs(description, null, ChangeType.Pause));
        }

        // Continue
        protected void FireContinue(String description)
        {
            FireStatusChanged(SequenceEventArgs(description, null, ChangeType.Continue));
        }

        // Complete
        protected void FireComplete(String description)
        {
            FireStatusChanged(SequenceEventArgs(description, null, ChangeType.Complete));
        }

        // Begin
        public void Begin(VFStation station)
        {
            // The station is stored before the thread starts, because Run and CompileRuntimeInfo
            // read it through CurrentStation.
            m_CurrentStation = station;

            // The culture is set here and again inside Run, so number and date formatting on the
            // sequence thread follows en-US.
            Thread thread = new Thread(new ThreadStart(Run))
            {
                CurrentCulture = new CultureInfo("en-US", false),
                Name = "Sequence"
            };
            thread.Start();
        }

        // Continue
        public void OnContinueRequest(object sender, EventArgs e)
        {
            // Consumed by Pause, which leaves its wait loop and clears the flag, so one request
            // releases one pause.
            m_ContinueRequest = true;
        }

        // Abort
        public void RequestAbort()
        {
            // The flag is set before the event fires, so the worker stops at its next check even
            // if a handler throws. Handler exceptions are logged here and not passed back to the
            // caller.
            m_AbortRequest = true;
            try
            {
                FireAbort("Aborting sequence");
            }
            catch (Exception e)
            {
                this.Log(e);
            }
        }

        /// <summary>
        /// Reflects the request flag, which stays true until the next Run resets it.
        /// </summary>
        public bool AbortInProgress
        {
            get { return this.m_AbortRequest; }
        }

        // PauseOn
        public void OnPauseOnRequest(object sender, EventArgs e)
        {
            // Polled before each procedure step and before each procedure cleanup. When set, the
            // worker blocks in Pause.
            m_Pause = true;
        }

        public bool Paused
        {
            get { return m_Pause; }
        }

        // PauseOff
        public void OnPauseOffRequest(object sender, EventArgs e)
        {
            // Clearing the flag ends a wait in Pause. Unlike a continue request, it also stops
            // later pause points from pausing.
            m_Pause = false;
        }

        // Skip procedure
        public void RequestSkipProcedure()
        {
            // ProcessProcedure clears this flag on entry, so a request made between procedures is
            // discarded, and one made during a procedure skips only the rest of that procedure.
            m_SkipProcedureRequest = true;
        }

        // Next procedure iteration
        public void RequestNextProcedureIteration()
        {
            // ProcessProcedureIteration clears this flag after its step loop, so it must be set
            // again during each iteration to get one more iteration.
            m_NextProcedureIterationRequest = true;
        }

        // Next procedure step
        public void RequestNextProcedureStep()
        {
            // ProcessProcedureStep clears this flag before running the step, so it must be set
            // while a step runs, or while it is paused, to get one more step.
            m_NextProcedureStepRequest = true;
        }

        internal void RequestOfflineUpdate(VFProcedure procedure)
        {
            FireOfflineStatusUpdate(procedure);
        }

        // Notify listeners off line status has changed
        private void FireOfflineStatusUpdate(VFProcedure procedure)
        {
            // Carries the procedure as the event target, unlike the run-level events, which pass
            // null.
            VFSequenceEventArgs e = new VFSequenceEventArgs(SequenceStepInfo("Offline Status Changed"), procedure, ChangeType.OfflineStatusChanged);
            FireStatusChanged(e);
        }

        // Test execution thread
        private void Run()
        {
            // Make sure that the thread has the proper Culture
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);

            // The count starts at -1, so the first run makes it 0 and only that run builds the
            // runtime info. Later runs reuse the same runtime info.
            m_SequenceCount++;
            // Abort and continue requests are reset per run. Pause and skip flags carry over from
            // the previous run.
            m_AbortRequest = false;
            m_ContinueRequest = false;
            bool hasError = false;

            if (m_SequenceCount == 0)
            {
                CompileRuntimeInfo();
            }

            // compile sequence id
            CompileSequenceInfo();
			
            // Begin ...
            FireStart("Starting sequence");

            try
            {
                // Process sequence
                if (!m_AbortRequest && !ProcessSequenceTarget(CurrentStation))
                {
                    this.Log(VFLogSeverityTypeE.Critical, "Error occurred in station sequence");
                    hasError = true;
                }
            }
            catch (Exception e)
            {
                this.Log(e);
                hasError = true;
            }

            // end of sequence
            if (hasError)
            {
                this.Log(VFLogSeverityTypeE.Critical, "Error occurred in sequence");
            }

            // abort if thats whats happend
            if (m_AbortRequest)
            {
                this.Log(VFLogSeverityTypeE.Critical, "Aborting sequence");
            }

            // Complete fires after errors and aborts too, so listeners always see the run end.
            FireComplete("Ready");

            VFProgressBar.HideAll();
        }

        #region | V I R T U A L   R U N |

        /// <summary>
        /// Only sets the mode. The outer levels become initialized during the next run, when
        /// m_FrameworkInitialized gets set.
        /// </summary>
        public void StartVirtualRun()
        {
            m_VirtualRun = true;
        }

        public void EndVirtualRun()
        {
            if (this.m_VirtualRun)
            {
                this.m_VirtualRun = false;
                // Cleans up the levels that virtual mode left initialized. The flag is cleared
                // first, so later runs take the normal init and cleanup path.
                CleanupFrameWork();
                this.m_FrameworkInitialized = false;
            }
        }

        public bool VirtualRun
        {
            get { return m_VirtualRun; }
        }

        #endregion

        #region | C O M P I L E   I N F O |

        private void CompileRuntimeInfo()
        {
            // Runs only for the first sequence, so user name and station ID are captured once and
            // shared by later runs.
            this.m_RuntimeInfo = new VFRuntimeInfo();
            
            this.RuntimeInfo.UserName = CurrentStation.UserName;
            this.RuntimeInfo.StationID = CurrentStation.StationID;
        }

        public void CompileSequenceInfo()
        {
            // Named from the run count, e.g. "Sequence 0 Info" on the first run and "Sequence 1
            // Info" on the second.
            this.m_SequenceInfo = new VFSequenceInfo("Sequence " + this.m_SequenceCount + " Info");

            this.SequenceInfo.UserParameter = CurrentStation.UserParameter;
            this.SequenceInfo.UserLabel = CurrentStation.UserLabel;

            // Append runtime info
            this.SequenceInfo.RuntimeInfo = this.RuntimeInfo;
        }

        #endregion

        /// <summary>
        /// Stays -1 until the first Run, then counts runs starting at 0.
        /// </summary>
        private int m_SequenceCount = -1;
        public int SequenceCount { get { return m_SequenceCount; } }

        // Sequence run target
        private bool ProcessSequenceTarget(VFSequenceTarget target)
        {
            // The CurrentFamily, CurrentProduct and CurrentProcedureSet walks start from this
            // target. Nested calls overwrite it, so after a child returns it points at the last
            // processed descendant.
            m_CurrentSequenceTarget = target;

            // Starting at -1 makes the first pass 0. The loop runs while RepeatCount <
            // Repetitions, so Repetitions 2 gives passes 0, 1 and 2 (three passes), and 0 gives
            // one pass.
            target.RepeatCount = -1;
            bool hasError;
            do
            {
                // Reset on every pass, so the returned result reflects only the last pass.
                hasError = false;
                target.RepeatCount++;

                try
                {
                    // If in virtual execution environment then only initialize procedures and procedure sets
                    if (m_VirtualRun && m_FrameworkInitialized)
                    {
                        // With the virtual framework already initialized, only procedures and
                        // procedure sets run OnInit again. Station, family, product and other
                        // levels are logged as skipped.
                        if (target is VFProcedure || target is VFProcedureSubset)
                        {
                            if (!target.OnInit(SequenceStepInfo("Initializing " + target.SequenceTargetType + " " + target.Name)))
                            {
                                this.Log(VFLogSeverityTypeE.Critical, "Error occurred in " + target.Name + " init");
                                hasError = true;
                            }
                        }
                        else this.Log(VFLogSeverityTypeE.Info, "Skipping initialization of " + target.Name);
                    }
                    else
                    {
                        if (!target.OnInit(SequenceStepInfo("Initializing " + target.SequenceTargetType + " " + target.Name)))
                        {
                            this.Log(VFLogSeverityTypeE.Critical, "Error occurred in " + target.Name + " init");
                            hasError = true;
                        }
                    }

                    // Children run only after a successful init with no abort pending. The child
                    // loop also stops as soon as an abort is requested.
                    if (!hasError && !m_AbortRequest)
                    {
                        // Check targets
                        for (VFSequenceTarget child = target.GetFirstChecked(); child != null && !m_AbortRequest; child = target.GetNextChecked())
                        {
                            // Process target
                            if (child is VFProcedure)
                            {
                                // Procedures go through the iteration and step machinery, and
                                // every other child recurses into this method.
                                if (!ProcessProcedure((VFProcedure)child)) hasError = true;
                            }
                            else
                            {
                                if (!ProcessSequenceTarget(child)) hasError = true;
                                // Marks the framework initialized after the child finishes, so in
                                // virtual mode this target's own cleanup below takes the virtual
                                // branch and outer levels stay initialized.
                                this.m_FrameworkInitialized = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception in init or in a child is logged, and cleanup below is still
                    // attempted for this pass.
                    this.Log(e);
                    hasError = true;
                }

                try
                {
                    // If in virtual execution environment then only clean up procedures and procedure sets
                    if (m_VirtualRun && m_FrameworkInitialized)
                    {
                        // In virtual mode only procedures and procedure sets are cleaned up. Other
                        // levels are left for CleanupFrameWork.
                        if ((target is VFProcedure || target is VFProcedureSubset) && !target.OnCleanUp(SequenceStepInfo("Cleaning up " + target.SequenceTargetType + " " + target.Name)))
                        {
                            this.Log(VFLogSeverityTypeE.Critical, "Error occurred in " + target.SequenceTargetType + " " + target.Name + " cleanup");
                            hasError = true;
                        }
                    }
                    else
                    {
                        // Outside virtual mode, this branch always runs, so every target is
                        // cleaned up on each pass, even after a failed init.
                        if (!Cleanup(target)) hasError = true;
                        this.m_FrameworkInitialized = false;
                    }
                }
                catch (Exception e)
                {
                    this.Log(e);
                    hasError = true;
                }
            } while (target.RepeatCount < target.Repetitions && !m_AbortRequest);

            // abort if thats whats happend
            if (m_AbortRequest)
            {
                // OnComplete below runs once after all passes, whether the loop ended normally or
                // by abort.
                this.Log(VFLogSeverityTypeE.Critical, "Aborting sequencer execution at " + target.SequenceTargetType + " " + target.Name);
            }

            // Sequence complete flag
            target.OnComplete(SequenceStepInfo(target.SequenceTargetType + " " + target.Name + " complete"));

            return !hasError;
        }

        /// <summary>
        /// Returns false after logging when OnCleanUp reports failure. Exceptions from OnCleanUp
        /// propagate to the caller.
        /// </summary>
        private bool Cleanup(VFSequenceTarget target)
        {
            if (!target.OnCleanUp(SequenceStepInfo("Cleaning up " + target.SequenceTargetType + " " + target.Name)))
            {
                this.Log(VFLogSeverityTypeE.Critical, "Error occurred in " + target.SequenceTargetType + " " + target.Name + " cleanup");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cleans up from the inside out: the first checked grandchild of the station, then its
        /// first checked child, then the station itself. Returns true when any of these cleanups
        /// failed.
        /// </summary>
        private bool CleanupFrameWork()
        {
            // Without a stored station there is nothing to clean up.
            if (this.m_CurrentStation == null) return true;

            // End test series
            VFSequenceTarget leaf = this.m_CurrentStation.GetFirstChecked();
            // Only the first checked child at each level is cleaned up.
            VFSequenceTarget procedure = leaf != null ? leaf.GetFirstChecked() : null;

            bool hasError = false;
            if (procedure != null && !Cleanup(procedure)) hasError = true;
            if (leaf != null && !Cleanup(leaf)) hasError = true;
            if (!Cleanup(this.m_CurrentStation)) hasError = true;

            this.m_FrameworkInitialized = false;
            return hasError;
        }

        // Iteration process
        private int m_iterationCount = -1;

        // Step process
        private int m_totalStepCount = -1;
        /// <summary>
        /// The counters start at -1 and are incremented before use, so the first iteration and the
        /// first step are numbered 0. They are copied into every VFSequenceStepInfo.
        /// </summary>
        private int m_stepCount = -1;

        // Procedure run
        bool m_SkipProcedureRequest;
        bool m_NextProcedureIterationRequest;
        bool m_NextProcedureStepRequest;
        /// <summary>
        /// Runs a procedure in nested loops: repeat passes, then iterations within a pass, then
        /// steps within an iteration. Each pass runs OnInit, the iteration loop and OnCleanUp, and
        /// after all passes OnComplete runs.
        /// </summary>
        private bool ProcessProcedure(VFProcedure procedure)
        {
            m_CurrentSequenceTarget = procedure;

            // Skip procedure
            m_SkipProcedureRequest = false;

            //Initialize Iteration variable
            m_iterationCount = -1;
            // Reset once per procedure, not per repeat pass, so iteration and total step numbers
            // keep rising across passes. For example, two passes of one iteration each report
            // iterations 0 and 1.
            m_totalStepCount = -1;

            // Uses the same repeat scheme as ProcessSequenceTarget: Repetitions n gives n + 1
            // passes. The loop also stops on abort or skip.
            procedure.RepeatCount = -1;
            bool hasError;
            do
            {
                hasError = false;
                procedure.RepeatCount++;

                try
                {
                    procedure.State = SequenceTargetStateE.Running;

                    // Main test process
                    if (!procedure.OnInit(SequenceStepInfo("Initializing procedure")))
                    {
                        this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure init");
                        hasError = true;
                    }

                    // The iteration loop always runs once and repeats only while a next-iteration
                    // request was made during the previous iteration.
                    if (!hasError && !m_AbortRequest && !m_SkipProcedureRequest)
                    {                        
                        // Run all iterations of procedure
                        do
                        {
                            // Process procedure iteration sequence
                            if (!ProcessProcedureIteration(procedure))
                            {
                                this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure iteration sequence");
                                hasError = true;
                            }
                        } while (m_NextProcedureIterationRequest && !m_AbortRequest && !m_SkipProcedureRequest);
                    }

                }
                catch (Exception e)
                {
                    this.Log(e);
                    hasError = true;
                }

                // Pause point before cleanup. Cleanup below runs even when init failed or an
                // exception occurred.
                if (m_Pause) Pause("Pause before cleanup");

                try
                {
                    // Clean up sequence
                    if (!procedure.OnCleanUp(SequenceStepInfo("Cleaning up procedure")))
                    {
                        this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure cleanup");
                        hasError = true;
                    }
                }
                catch (Exception e)
                {
                    this.Log(e);
                    hasError = true;
                }
            } while (procedure.RepeatCount < procedure.Repetitions && !m_AbortRequest && !m_SkipProcedureRequest);

            // abort if thats whats happend
            if (m_AbortRequest)
            {
                this.Log(VFLogSeverityTypeE.Critical, "Aborting procedure sequence");
            }
            // After all passes, CurrentProduct walks up from this procedure to its product,
            // CompileState(false) is called on it, and the procedure's tree node icon is
            // refreshed.
            CurrentProduct.CompileState(false);
            ((VFProcedureTreeNode)procedure.TreeNodeState.Node).SetIcon();

            // Sequence complete flag
            procedure.OnComplete(SequenceStepInfo("Concluding procedure"));

            return !hasError;
        }

        // Process procedure iteration
        private bool ProcessProcedureIteration(VFProcedure procedure)
        {
            bool hasError = false;

            // Initialize step variable
            m_stepCount = -1;
            // The step counter restarts for each iteration, and the iteration counter continues
            // from the previous one.
            m_iterationCount++;

            // Start iteration sequence
            if (!procedure.OnStartIteration(SequenceStepInfo("Starting procedure iteration " + m_iterationCount)))
            {
                this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure start iteration");
                hasError = true;
            }

            // The step loop always runs once and repeats only while a next-step request was set
            // during the step.
            if (!hasError && !m_AbortRequest && !m_SkipProcedureRequest)
            {
                // Perform iteration step (while iteration)
                do
                {
                    // Process procedure step sequence
                    if (!ProcessProcedureStep(procedure))
                    {
                        this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure step sequence");
                        hasError = true;
                    }
                } while (m_NextProcedureStepRequest && !m_AbortRequest && !m_SkipProcedureRequest);
            }

            // abort if thats whats happend
            if (m_AbortRequest)
            {
                this.Log(VFLogSeverityTypeE.Critical, "Aborting procedure iteration sequence");
            }

            // Cancel "next procedure iteration request"    
            m_NextProcedureIterationRequest = false;

            // Conclude iteration sequence
            if (!hasError && !m_AbortRequest && !m_SkipProcedureRequest && !procedure.OnConcludeIteration(SequenceStepInfo("Concluding procedure iteration " + m_iterationCount)))
            {
                // Reached only when OnConcludeIteration itself returns false. The && chain means
                // it is not called at all after an earlier error, an abort or a skip.
                this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure conclude iteration");
                hasError = true;
            }

            return !hasError;
        }

        // Process procedure step
        private bool ProcessProcedureStep(VFProcedure procedure)
        {
            bool hasError = false;

            // Increment step counter
            m_totalStepCount++;
            // The total count spans all iterations of the procedure. For example, steps 0, 1 and 2
            // of iteration 0, followed by step 0 of iteration 1, report a total step count of 3.
            m_stepCount++;

            // Cancel "next procedure step request" if any
            m_NextProcedureStepRequest = false;

            // Pause before step
            if (m_Pause)
            {
                // A pause ended by a continue request leaves m_Pause set, so the next step pauses
                // again. With pause on, each continue request advances one step.
                Pause("Pause before step " + m_stepCount + " of iteration " + m_iterationCount + ", total step count is " + m_totalStepCount);
            }

            // Perform procedure step
            if(!m_AbortRequest)
                if (!procedure.OnStep(SequenceStepInfo("Performing procedure step " + m_stepCount + " of iteration " + m_iterationCount + ", total step count is " + m_totalStepCount)))
                {
                    // An abort requested during the pause skips OnStep, and the step then returns
                    // success.
                    this.Log(VFLogSeverityTypeE.Critical, "Error occurred in procedure step");
                    hasError = true;
                }

            // abort if thats whats happend
            if (m_AbortRequest)
            {
                this.Log(VFLogSeverityTypeE.Critical, "Aborting procedure step");
            }

            return !hasError;
        }

        // Pause
        public void Pause(string text)
        {
            // Blocks the calling thread, polling every 100 ms, until pause is switched off,
            // continue is requested or an abort arrives. Continue is fired whichever way the wait
            // ended, and the continue request is consumed.
            FirePause(text);
            do
            {
                Thread.Sleep(100);
            } while (m_Pause && !m_ContinueRequest && !m_AbortRequest);

            FireContinue("Continuing");
            m_ContinueRequest = false;
        }

        private VFSequenceEventArgs SequenceEventArgs(string description, VFSequenceTarget target, ChangeType changeType)
        {
            return new VFSequenceEventArgs(SequenceStepInfo(description), target, changeType);
        }

        /// <summary>
        /// Takes a snapshot of the request flags and counters at call time. Before any procedure
        /// step has run, the counters read -1.
        /// </summary>
        private VFSequenceStepInfo SequenceStepInfo(string description)
        {
            VFSequenceStepInfo info = new VFSequenceStepInfo
            {
                Description = description,
                AbortInProgress = m_AbortRequest,
                StepCount = m_stepCount,
                TotalStepCount = m_totalStepCount,
                IterationCount = m_iterationCount,
                Pause = m_Pause,
                SkipProcedureInProgress = m_SkipProcedureRequest
            };

            return info;
        }

        #region | P R O P E R T I E S |

        // Current Sequence target
        public VFSequenceTarget CurrentSequenceTarget { get { return m_CurrentSequenceTarget; } }

        // Current station
        public VFStation CurrentStation { get { return m_CurrentStation; } set { m_CurrentStation = value; } }

        // Current family
        public VFFamily CurrentFamily
        {
            get
            {
                // Walks up the SequenceParent chain from the current target and returns the first
                // VFFamily found, or null when the chain ends without one.
                if (m_CurrentSequenceTarget == null) return null;

                VFFamily family = null;
                VFSequenceTarget target = m_CurrentSequenceTarget;
                while (family == null && target != null)
                {
                    family = target as VFFamily;
                    target = target.SequenceParent;
                }
                return family;
            }
        }

        // Current product
        public VFProduct CurrentProduct
        {
            get
            {
                // Walks up from the current target the same way, so while a procedure runs this
                // returns its nearest enclosing product.
                VFProduct product = null;

                VFSequenceTarget target = m_CurrentSequenceTarget;
                if (target == null) return null;
                while (product == null && target != null)
                {
                    product = target as VFProduct;
                    target = target.SequenceParent;
                }
                return product;
            }
        }

        public VFProcedureSubset CurrentProcedureSet
        {
            get
            {
                // Returns the nearest enclosing procedure subset, or the current target itself
                // when it is one.
                VFProcedureSubset procedureSet = null;

                VFSequenceTarget target = m_CurrentSequenceTarget;
                if (target == null) return null;
                while (procedureSet == null && target != null)
                {
                    procedureSet = target as VFProcedureSubset;
                    target = target.SequenceParent;
                }
                return procedureSet;
            }
        }

        // Current procedure
        public VFProcedure CurrentProcedure { get { return m_CurrentSequenceTarget as VFProcedure; } }

        // Current sequence id
        public VFSequenceInfo SequenceInfo { get { return this.m_SequenceInfo; } set { this.m_SequenceInfo = value; } }

        // Current runtime info
        public VFRuntimeInfo RuntimeInfo { get { return this.m_RuntimeInfo; } }

        #endregion

        #region | I N T E R N A L |

        // Sequence requests
        private bool m_ContinueRequest = false;
        /// <summary>
        /// Written by the public request methods, which may be called from other threads, and
        /// polled by the sequence thread between stages.
        /// </summary>
        private bool m_AbortRequest;
        private bool m_Pause = false;

        // Current run info
        private VFSequenceTarget m_CurrentSequenceTarget;
        /// <summary>
        /// Set by Begin or by the CurrentStation setter, and read for runtime info, sequence info
        /// and CleanupFrameWork.
        /// </summary>
        private VFStation m_CurrentStation;

        // Sequence / run info
        private VFSequenceInfo m_SequenceInfo;
        /// <summary>
        /// Built once on the first run and attached to every later VFSequenceInfo.
        /// </summary>
        private VFRuntimeInfo m_RuntimeInfo;

        #endregion
    }

    // SequenceStepInfo, provided to all step OnEvent
    public class VFSequenceStepInfo : VFObject
    {
        /// <summary>
        /// Filled by VFSequencer.SequenceStepInfo with the sequencer's flags and counters at the
        /// time of the call.
        /// </summary>
        public VFSequenceStepInfo()
        {
            Name = "Sequence Step Information";
        }

        // Abort requested
        private bool m_abortInProgress;
        /// <summary>
        /// Copies the sequencer's abort request at snapshot time, so handlers can stop early.
        /// </summary>
        public bool AbortInProgress { get { return m_abortInProgress; } set { m_abortInProgress = value; } }

        // Skip current procedure
        private bool m_skipProcedureInProgress;
        /// <summary>
        /// True while a skip of the current procedure has been requested.
        /// </summary>
        public bool SkipProcedureInProgress { get { return m_skipProcedureInProgress; } set { m_skipProcedureInProgress = value; } }

        // Iteration count
        private int m_iterationCount;
        /// <summary>
        /// Iteration number within the current procedure, counting on across repeat passes. It is
        /// -1 before the first iteration.
        /// </summary>
        public int IterationCount { get { return m_iterationCount; } set { m_iterationCount = value; } }

        // Step count
        private int m_stepCount;
        /// <summary>
        /// Step number within the current iteration, starting at 0. It is -1 before the first step.
        /// </summary>
        public int StepCount { get { return m_stepCount; } set { m_stepCount = value; } }

        // Random access step count
        private int m_totalStepCount;
        /// <summary>
        /// Steps counted across all iterations of the current procedure since it started.
        /// </summary>
        public int TotalStepCount { get { return m_totalStepCount; } set { m_totalStepCount = value; } }

        // Paused
        private bool m_pause;
        /// <summary>
        /// Copies the sequencer's pause flag, which stays set while single-stepping with continue
        /// requests.
        /// </summary>
        public bool Pause { get { return m_pause; } set { m_pause = value; } }
    }
}
