using System;
using System.Threading;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyApplyDelayCommandScpi : BaseClass,
      IGroupHandlerBehaviorProvider<ICommandActionHandler>,
      IAbortableCommandActionBehavior
   {
      private ICommandActionHandler m_Handler;

      /// <summary>
      /// This delay wrapper holds the skew inner command, so ApplyDelay runs the same installed
      /// action as ApplySkew.
      /// </summary>
      private DPhyIscApplySkewCommandScpi m_IscApplySkewCommandScpi;

      #region IAbortableCommandActionBehavior implementation

      /// <summary>
      /// Gets the abortion command type.
      /// </summary>
      public Type CancelType
      {
         get
         {
            // Throws if read before Initialize has created the inner command.
            return m_IscApplySkewCommandScpi.GetType();
         }
      }

      #endregion IAbortableCommandActionBehavior implementation

      #region IBehaviorProvider implementation

      /// <summary>
      /// See <see cref="IBehaviorProvider"/> for description of this method.
      /// </summary>
      /// <param name="containingHandler">Containing handler for command.</param>
      /// <param name="definingElement">Defining XML element for this command.</param>
      /// <param name="xmlNamespace">The namespace used by XML elements in this module.</param>
      /// <returns>Execution results of initialization (always successful).</returns>
      public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         // Ensure parameters are valid.
         if (containingHandler == null)
         {
            throw new ArgumentNullException("containingHandler");
         }

         // Store the handler.
         m_Handler = containingHandler;
         // Attaching happens before the inner command is built, so if that constructor throws the
         // handler is already attached.
         m_Handler.AttachToProperty(m_Handler.Location, "Delay", "ApplyDelay");

         // Retrieve this command's properties.
         m_IscApplySkewCommandScpi = new DPhyIscApplySkewCommandScpi(containingHandler);

         return ratc;
      }

      #endregion IBehaviorProvider implementation

      #region Go Implementation

      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public IExecutionState Go()
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         // Before Initialize runs the field is null and Go returns Ok without doing anything.
         if (m_IscApplySkewCommandScpi != null)
         {
            ratc.Append(m_Handler.ExecuteCommand(m_IscApplySkewCommandScpi));
         }

         return ratc;
      }

      #endregion Go Implementation

      #region IAbortableCommandActionBehavior Method
      /// <summary>
      /// Cancel an execution.
      /// </summary>
      public void Cancel()
      {
         // Cancel only marks the inner command cancelled; it does not stop an action that is
         // already running.
         if (m_IscApplySkewCommandScpi != null)
         {
            m_IscApplySkewCommandScpi.Cancel();
         }
      }

      #endregion IAbortableCommandActionBehavior Method
   }
   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyIscApplyDelayCommandScpi : CustomCommandBase, IOverlappedCommand
   {
      private ICommandActionHandler m_Handler = null;
      private DPhyModuleAbstractionLayer m_Mal;

      private OverlappedCommandState m_Status;

      /// <summary>
      /// Get execution status.
      /// </summary>
      public OverlappedCommandState Status
      {
         get { return m_Status; }
      }

      private Mutex m_LockGoMethod = new Mutex();
      private object m_LockStatusFlag = new object();

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="containingHandler">The handler for origin of the command.</param>
      public DPhyIscApplyDelayCommandScpi(ICommandActionHandler containingHandler)
      {
         m_Handler = containingHandler;
         m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
      }

      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public override IExecutionState Go()
      {
         var ratc = ExecutionState.Ok();

         m_Status = OverlappedCommandState.Running;

         System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

         // The mutex serialises concurrent Go calls on this instance so the installed action never
         // runs twice at once on it.
         using (new AccessLock(m_LockGoMethod))
         {
            ratc.Append(ExecuteApply());
         }

         lock (m_LockStatusFlag)
         {
            if (m_Status != OverlappedCommandState.Cancelled)
               m_Status = OverlappedCommandState.Complete;
         }
         return ratc;
      }

      /// <summary>
      /// The action is looked up by name in the Inventory on each call, so it can be installed or
      /// replaced after construction.
      /// </summary>
      private IExecutionState ExecuteApply()
      {
         // With no action installed this returns Ok and nothing happens on the instrument.
         if (m_Mal.Inventory.ContainsKey("ApplySkewExecutionLambda"))
         {
            // The stored value is invoked through dynamic binding, so it must be callable with no
            // arguments; any exception it throws passes out of Go uncaught.
            dynamic methodToInvoke = m_Mal.Inventory["ApplySkewExecutionLambda"];
            methodToInvoke();
         }

         return ExecutionState.Ok();
      }

      /// <summary>
      /// Assert a command execution cancellation.
      /// </summary>
      public void Cancel()
      {
         // Only the flag changes; Go keeps it when its action finishes.
         lock (m_LockStatusFlag)
            m_Status = OverlappedCommandState.Cancelled;
      }
   };




   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyApplySkewCommandScpi : BaseClass,
      IGroupHandlerBehaviorProvider<ICommandActionHandler>,
      IAbortableCommandActionBehavior
   {
      private ICommandActionHandler m_Handler;

      private DPhyIscApplySkewCommandScpi m_IscApplySkewCommandScpi;

      #region IAbortableCommandActionBehavior implementation

      /// <summary>
      /// Gets the abortion command type.
      /// </summary>
      public Type CancelType
      {
         get
         {
            return m_IscApplySkewCommandScpi.GetType();
         }
      }

      #endregion IAbortableCommandActionBehavior implementation

      #region IBehaviorProvider implementation

      /// <summary>
      /// See <see cref="IBehaviorProvider"/> for description of this method.
      /// </summary>
      /// <param name="containingHandler">Containing handler for command.</param>
      /// <param name="definingElement">Defining XML element for this command.</param>
      /// <param name="xmlNamespace">The namespace used by XML elements in this module.</param>
      /// <returns>Execution results of initialization (always successful).</returns>
      public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         // Ensure parameters are valid.
         if (containingHandler == null)
         {
            throw new ArgumentNullException("containingHandler");
         }

         // Store the handler.
         m_Handler = containingHandler;
         // ApplySkew and ApplyDelay are attached by separate wrappers but both drive the same skew
         // inner command type.
         m_Handler.AttachToProperty(m_Handler.Location, "Skew", "ApplySkew");

         // Retrieve this command's properties.
         m_IscApplySkewCommandScpi = new DPhyIscApplySkewCommandScpi(containingHandler);

         return ratc;
      }

      #endregion IBehaviorProvider implementation

      #region Go Implementation

      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public IExecutionState Go()
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         if (m_IscApplySkewCommandScpi != null)
         {
            ratc.Append(m_Handler.ExecuteCommand(m_IscApplySkewCommandScpi));
         }

         return ratc;
      }

      #endregion Go Implementation

      #region IAbortableCommandActionBehavior Method
      /// <summary>
      /// Cancel an execution.
      /// </summary>
      public void Cancel()
      {
         if (m_IscApplySkewCommandScpi != null)
         {
            m_IscApplySkewCommandScpi.Cancel();
         }
      }

      #endregion IAbortableCommandActionBehavior Method
   }
   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyIscApplySkewCommandScpi : CustomCommandBase, IOverlappedCommand
   {
      private ICommandActionHandler m_Handler = null;
      private DPhyModuleAbstractionLayer m_Mal;

      private OverlappedCommandState m_Status;

      /// <summary>
      /// Get execution status.
      /// </summary>
      public OverlappedCommandState Status
      {
         get { return m_Status; }
      }

      private Mutex m_LockGoMethod = new Mutex();
      private object m_LockStatusFlag = new object();

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="containingHandler">The handler for origin of the command.</param>
      public DPhyIscApplySkewCommandScpi(ICommandActionHandler containingHandler)
      {
         m_Handler = containingHandler;
         m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
      }

      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public override IExecutionState Go()
      {
         var ratc = ExecutionState.Ok();

         m_Status = OverlappedCommandState.Running;

         System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

         // The mutex serialises concurrent Go calls on this instance so the installed action never
         // runs twice at once on it.
         using (new AccessLock(m_LockGoMethod))
         {
            ratc.Append(ExecuteApply());
         }

         lock (m_LockStatusFlag)
         {
            if (m_Status != OverlappedCommandState.Cancelled)
               m_Status = OverlappedCommandState.Complete;
         }
         return ratc;
      }

      /// <summary>
      /// The action is looked up by name on each call, so it can be installed or replaced after
      /// construction; without it this returns Ok and does nothing.
      /// </summary>
      private IExecutionState ExecuteApply()
      {
         if (m_Mal.Inventory.ContainsKey("ApplySkewExecutionLambda"))
         {
            // Invoked through dynamic binding with no arguments; an exception from it is not
            // caught here and leaves Status at Running.
            dynamic methodToInvoke = m_Mal.Inventory["ApplySkewExecutionLambda"];
            methodToInvoke();
         }

         return ExecutionState.Ok();
      }

      /// <summary>
      /// Assert a command execution cancellation.
      /// </summary>
      public void Cancel()
      {
         // Only the flag changes; a running action is not stopped, and Go keeps this when it
         // ends.
         lock (m_LockStatusFlag)
            m_Status = OverlappedCommandState.Cancelled;
      }
   };
}
