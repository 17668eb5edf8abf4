/*
 * Connects two pattern operations, modifying a block payload and modifying a sequence block
 * length, to the instrument-state command framework, each in a SCPI form and a plain form. Each
 * outer behavior class is set up by Initialize, which attaches it to an "Execute…" property under
 * "Pattern" and builds an inner command that shares the same handler. The outer Go hands that
 * inner command to the handler, and the outer Cancel forwards to it. The SCPI inner commands run a
 * delegate stored in the module abstraction layer's Inventory under a fixed key, while the plain
 * payload command queries the "ModifyBlockPayload" property, splits it into three fields and
 * passes them to the frame generator. Initialize must run before Go, Cancel or CancelType are
 * used.
 */
#pragma warning disable 1591

using System;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    
    
    /// <summary>
    /// DPhyExecuteModifyBlockPayloadCommandScpi.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyExecuteModifyBlockPayloadCommandScpi : global::TelbeRen.DPhyEditor.Utilities.BaseClass, Agilent.SeriesM80XX.Api.InstrumentState.IGroupHandlerBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior {
        /// <summary>
        /// Assigned in Initialize before the inner command is created, so this is never null while
        /// m_IscExecuteModifyBlockPayloadCommandScpi is set, and Go relies on that.
        /// </summary>
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        /// <summary>
        /// Null until Initialize runs; until then Go returns a plain Ok and Cancel does nothing.
        /// </summary>
        private DPhyIscExecuteModifyBlockPayloadCommandScpi m_IscExecuteModifyBlockPayloadCommandScpi;
        /// <summary>
        /// Cancel is the internal command type.
        /// </summary>
        public System.Type CancelType {
            get {
                // Reads the inner command's runtime type, so before Initialize the field is null
                // and this getter throws a NullReferenceException.
                return this.m_IscExecuteModifyBlockPayloadCommandScpi.GetType();
            }
        }
        /// <summary>
        /// Initialize this custom command handler.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler, global::System.Xml.Linq.XElement definingElement, global::System.Xml.Linq.XNamespace xmlNamespace) {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((containingHandler == null)) {
                throw new System.ArgumentNullException("containingHandler");
            }
            this.m_Handler = containingHandler;
            // Registers this behavior on the "ExecuteModifyBlockPayload" property of the "Pattern"
            // group at the handler's own location; the plain payload class below attaches to the
            // same property name.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "Pattern", "ExecuteModifyBlockPayload");
            // The inner command is built from the same handler, so both resolve the same Location
            // and module abstraction layer.
            this.m_IscExecuteModifyBlockPayloadCommandScpi = new DPhyIscExecuteModifyBlockPayloadCommandScpi(containingHandler);
            return actionsResult;
        }
        /// <summary>
        /// Execute the command.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((this.m_IscExecuteModifyBlockPayloadCommandScpi != null)) {
                // The handler executes the inner command and its execution state is appended to
                // the Ok state, so any errors the inner command reports are returned from this Go.
                actionsResult.Append(this.m_Handler.ExecuteCommand(this.m_IscExecuteModifyBlockPayloadCommandScpi));
            }
            return actionsResult;
        }
        /// <summary>
        /// Cancel the command.
        /// </summary>
        public void Cancel() {
            if ((this.m_IscExecuteModifyBlockPayloadCommandScpi != null)) {
                // Only forwards the call; the inner command decides what cancelling does.
                this.m_IscExecuteModifyBlockPayloadCommandScpi.Cancel();
            }
        }
    }
    
    /// <summary>
    /// DPhyIscExecuteModifyBlockPayloadCommandScpi.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyIscExecuteModifyBlockPayloadCommandScpi : Agilent.SeriesM80XX.Api.InstrumentState.CustomCommandBase, Agilent.SeriesM80XX.Api.InstrumentState.IOverlappedCommand {
                
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        private DPhyModuleAbstractionLayer m_Mal;
        private Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState m_Status;
        /// <summary>
        /// Unnamed and not initially owned, so this mutex belongs to this instance alone and only
        /// serializes overlapping Go calls on it.
        /// </summary>
        private global::System.Threading.Mutex m_LockGoMethod = new global::System.Threading.Mutex(false, null);
        private object m_LockStatusFlag = new object();
        
        /// <summary>
        /// The status of the overlapped command
        /// </summary>
        public Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState Status {
            get {
                return this.m_Status;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="containingHandler"></param>
        public DPhyIscExecuteModifyBlockPayloadCommandScpi(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler) {
            this.m_Handler = containingHandler;
            // The as-cast yields null when the layer data at this location is not a
            // DPhyModuleAbstractionLayer; ExecuteModifyBlockPayload dereferences m_Mal, so Go
            // needs this cast to succeed.
            this.m_Mal = (this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer);
        }
        /// <summary>
        /// Execute the 'action' behavior.
        /// </summary>
        public override Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            // Set before waiting on the mutex, so a caller polling Status sees Running even while
            // a second Go call is still blocked behind the first.
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Running;
            // Makes number and date formatting inside the delegate independent of the machine's
            // culture; the setting stays on the calling thread after Go returns.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // The using block disposes the AccessLock even when the delegate throws, which keeps
            // the use of m_LockGoMethod scoped to this one call.
            using (new global::TelbeRen.DPhyEditor.Utilities.AccessLock(this.m_LockGoMethod)) {
                actionsResult.Append(this.ExecuteModifyBlockPayload());
            }
            // Written after the lock scope ends, and it overwrites any Cancelling set by Cancel in
            // the meantime; if the delegate throws, this line is skipped and Status stays Running.
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Complete;
            return actionsResult;
        }
        
        private Agilent.SeriesM80XX.Api.Errors.IExecutionState ExecuteModifyBlockPayload() {
            // When the key is missing, nothing runs and Ok is returned; this string key is the
            // only link between this command and the code that stores the delegate.
            if (this.m_Mal.Inventory.ContainsKey("ModifyBlockPayloadExecutionLambda")) {
                dynamic scpiCommandsLambda = this.m_Mal.Inventory["ModifyBlockPayloadExecutionLambda"];
                // Invoked through dynamic with no arguments, so the call is bound at run time and
                // a stored object that cannot be called this way throws a RuntimeBinderException
                // here. Any return value is discarded, and Ok is returned either way.
                scpiCommandsLambda();
            }
            return Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
        }
        
        /// <summary>
        /// This instantly aborts the execution of this command.
        /// </summary>
        public void Cancel() {
            // Only changes Status; nothing here reaches the running delegate or the mutex, and Go
            // sets Complete when it finishes.
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Cancelling;
        }
    }
    
    /// <summary>
    /// DPhyExecuteModifyBlockPayloadCommand.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyExecuteModifyBlockPayloadCommand : global::TelbeRen.DPhyEditor.Utilities.BaseClass, Agilent.SeriesM80XX.Api.InstrumentState.IGroupHandlerBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior {
        private DPhyModuleAbstractionLayer m_Mal;
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        /// <summary>
        /// Owned by this class: created in Initialize and disposed in Dispose(bool).
        /// </summary>
        private DPhyIscExecuteModifyBlockPayloadCommand m_IscExecuteModifyBlockPayloadCommand;
        /// <summary>
        /// Cancel is the internal command type.
        /// </summary>
        public System.Type CancelType {
            get {
                return this.m_IscExecuteModifyBlockPayloadCommand.GetType();
            }
        }
        /// <summary>
        /// Initialize this custom command handler.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler, global::System.Xml.Linq.XElement definingElement, global::System.Xml.Linq.XNamespace xmlNamespace) {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((containingHandler == null)) {
                throw new System.ArgumentNullException("containingHandler");
            }
            this.m_Handler = containingHandler;
            this.m_Mal = (this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer);
            // Attaches to the same property name as the SCPI payload class above.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "Pattern", "ExecuteModifyBlockPayload");
            // The inner constructor fetches the ModifyBlockPayload property element at this point,
            // so later changes to that element reference are not picked up.
            this.m_IscExecuteModifyBlockPayloadCommand = new DPhyIscExecuteModifyBlockPayloadCommand(containingHandler);
            return actionsResult;
        }
        /// <summary>
        /// Execute the command.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((this.m_IscExecuteModifyBlockPayloadCommand != null)) {
                // Errors from the inner command's run are merged into this result.
                actionsResult.Append(this.m_Handler.ExecuteCommand(this.m_IscExecuteModifyBlockPayloadCommand));
            }
            return actionsResult;
        }
        /// <summary>
        /// Cancel the command.
        /// </summary>
        public void Cancel() {
            if ((this.m_IscExecuteModifyBlockPayloadCommand != null)) {
                // The call reaches the inner Cancel, which aborts the frame generator and sets the
                // plugin's run status to Stopping.
                this.m_IscExecuteModifyBlockPayloadCommand.Cancel();
            }
        }
        /// <summary>
        /// BaseClass.Dispose calls this with true at most once; the finalizer calls it with false,
        /// and in that case the inner command is left alone.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources) {
            if ((disposeManagedResources && (this.m_IscExecuteModifyBlockPayloadCommand != null))) {
                this.m_IscExecuteModifyBlockPayloadCommand.Dispose();
            }
            base.Dispose(disposeManagedResources);
        }
    }
    
    /// <summary>
    /// DPhyIscExecuteModifyBlockPayloadCommand.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyIscExecuteModifyBlockPayloadCommand : Agilent.SeriesM80XX.Api.InstrumentState.CustomCommandBase, Agilent.SeriesM80XX.Api.InstrumentState.IOverlappedCommand {
                        
        private DPhyModuleAbstractionLayer m_Mal;
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        /// <summary>
        /// Guards Dispose so that its body runs only once.
        /// </summary>
        private bool m_Disposed;
        private Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState m_Status;
        /// <summary>
        /// Cached property element, read once in the constructor and reused by every Go to build
        /// the query.
        /// </summary>
        private global::System.Xml.Linq.XElement m_XModifyBlockPayload;
        /// <summary>
        /// The status of the overlapped command.
        /// </summary>
        public Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState Status {
            get {
                return this.m_Status;
            }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public DPhyIscExecuteModifyBlockPayloadCommand(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler) {
            if ((containingHandler == null)) {
                throw new System.ArgumentNullException("containingHandler");
            }
            this.m_Handler = containingHandler;
            // The as-cast yields null for any other layer type, and Go reads PluginModel through
            // m_Mal right away.
            this.m_Mal = (this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer);
            // Must run after m_Handler is assigned, because GetStateCoreProperties reads the
            // property through it.
            this.GetStateCoreProperties();
        }
        private void GetStateCoreProperties() {
            this.m_XModifyBlockPayload = this.m_Handler.GetProperty(this.m_Handler.Location, "Pattern", "ModifyBlockPayload");
        }
        /// <summary>
        /// Execute the 'action' behavior.
        /// </summary>
        public override Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Running;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // When disconnected, no query is sent; a not-connected error is appended and Status
            // still ends as Complete.
            if (this.m_Mal.PluginModel.IsConnected) {
                try {
                    // A fresh get-property command is made for each Go call and cast to the
                    // interface that PropertiesHelper works with.
                    var command = (Agilent.SeriesM80XX.Api.InstrumentState.ICommandGetProperty)(this.m_Handler.CommandFactory.GetCommand<Agilent.SeriesM80XX.Api.InstrumentState.ICommandGetProperty>());
                    PropertiesHelper.AddQueryGetPropertyValue(command, this.m_XModifyBlockPayload);
                    // Blocks until the posted query finishes; the value read on the next line is
                    // only available after this call returns.
                    this.m_Handler.PostCommandAndWait(command);
                    string payloadSettings = PropertiesHelper.GetQuerySetValue(command, this.m_XModifyBlockPayload);
                    // An empty or missing setting is treated as nothing to do and returns Ok; this
                    // early return sets Status to Complete.
                    if (string.IsNullOrEmpty(payloadSettings))
                    {
                        this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Complete;
                        return actionsResult;
                    }
                    // Splits on ';' and drops empty pieces, so "A;B;C", "A;;B;C" and "A;B;C;" all
                    // give three fields, while "A;B" gives two.
                    var settings = payloadSettings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Exactly three fields are required; any other count, such as four from
                    // "A;B;C;D", throws, and the catch below reports it.
                    if (settings.Length != 3)
                    {
                        throw new Exception($"Invalid settings!");
                    }
                    // The three fields are passed in the order they appear in the setting string.
                    m_Mal.DPhyFrameGenerator.ModifyBlockPayload(settings[0], settings[1], settings[2]);
                }
                catch (Exception e)
                {
                    // Any exception from the query, the parsing or the frame generator becomes an
                    // appended error made of a fixed heading line followed by the exception
                    // message; Go then continues and returns normally.
                    var stringBuilder = new global::System.Text.StringBuilder();
                    stringBuilder.AppendLine($"Could not modify the block payload!");
                    stringBuilder.AppendLine(e.Message);
                    actionsResult.Append(
                       
                        -233,
                        58034,
                        stringBuilder.ToString());
                }
            }
            else
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                stringBuilder.AppendLine(Properties.Resources.NotConnectedExceptionMessage);
                // The not-connected case uses its own code pair, separate from the one used for
                // failures while connected.
                actionsResult.Append(-241, 58080, stringBuilder.ToString());
            }
            // Reached on both the connected and the disconnected paths, and it overwrites any
            // Cancelling set by Cancel during the run.
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Complete;
            return actionsResult;
        }
        /// <summary>
        /// This instantly aborts the execution of this command.
        /// </summary>
        public void Cancel() {
            // The frame generator is aborted first, then Status and the plugin's RunStatus are
            // updated; Go later replaces this Status with Complete when it returns.
            this.m_Mal.DPhyFrameGenerator.Abort();
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Cancelling;
            this.m_Mal.PluginModel.RunStatus = Agilent.SeriesM80XX.Api.ApplicationPlugins.RunStatus.Stopping;
        }
        public void Dispose() {
            // Locks on the instance so that concurrent calls set the flag only once; nothing else
            // is released.
            lock(this) {
                if(!this.m_Disposed) {
                    this.m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }

    /// <summary>
    /// DPhyExecuteModifySequenceBlockLengthCommandScpi.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyExecuteModifySequenceBlockLengthCommandScpi : global::TelbeRen.DPhyEditor.Utilities.BaseClass, Agilent.SeriesM80XX.Api.InstrumentState.IGroupHandlerBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior {
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        /// <summary>
        /// Null until Initialize runs; Go and Cancel skip it while it is null, and CancelType
        /// throws.
        /// </summary>
        private DPhyIscExecuteModifySequenceBlockLengthCommandScpi m_IscExecuteModifySequenceBlockLengthCommandScpi;
        /// <summary>
        /// Cancel is the internal command type.
        /// </summary>
        public System.Type CancelType {
            get {
                return this.m_IscExecuteModifySequenceBlockLengthCommandScpi.GetType();
            }
        }
        /// <summary>
        /// Initialize this custom command handler.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler, global::System.Xml.Linq.XElement definingElement, global::System.Xml.Linq.XNamespace xmlNamespace) {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((containingHandler == null)) {
                throw new System.ArgumentNullException("containingHandler");
            }
            this.m_Handler = containingHandler;
            // Registers on "ExecuteModifySequenceBlockLength" under "Pattern", the same property
            // the plain length class attaches to.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "Pattern", "ExecuteModifySequenceBlockLength");
            this.m_IscExecuteModifySequenceBlockLengthCommandScpi = new DPhyIscExecuteModifySequenceBlockLengthCommandScpi(containingHandler);
            return actionsResult;
        }
        /// <summary>
        /// Execute the command.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((this.m_IscExecuteModifySequenceBlockLengthCommandScpi != null)) {
                // Errors from the inner command's run are merged into this result.
                actionsResult.Append(this.m_Handler.ExecuteCommand(this.m_IscExecuteModifySequenceBlockLengthCommandScpi));
            }
            return actionsResult;
        }
        /// <summary>
        /// Cancel the command.
        /// </summary>
        public void Cancel() {
            if ((this.m_IscExecuteModifySequenceBlockLengthCommandScpi != null)) {
                this.m_IscExecuteModifySequenceBlockLengthCommandScpi.Cancel();
            }
        }
    }
    
    /// <summary>
    /// DPhyIscExecuteModifySequenceBlockLengthCommandScpi.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyIscExecuteModifySequenceBlockLengthCommandScpi : Agilent.SeriesM80XX.Api.InstrumentState.CustomCommandBase, Agilent.SeriesM80XX.Api.InstrumentState.IOverlappedCommand {
        
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        private DPhyModuleAbstractionLayer m_Mal;
        private Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState m_Status;
        /// <summary>
        /// A per-instance mutex that serializes Go calls, as in the SCPI payload command.
        /// </summary>
        private global::System.Threading.Mutex m_LockGoMethod = new global::System.Threading.Mutex(false, null);
        private object m_LockStatusFlag = new object();
        
        /// <summary>
        /// The status of the overlapped command
        /// </summary>
        public Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState Status {
            get {
                return this.m_Status;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="containingHandler"></param>
        public DPhyIscExecuteModifySequenceBlockLengthCommandScpi(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler) {
            this.m_Handler = containingHandler;
            // The as-cast yields null for any other layer type, and ExecuteModifyBlockLength
            // dereferences m_Mal.
            this.m_Mal = (this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer);
        }
        /// <summary>
        /// Execute the 'action' behavior.
        /// </summary>
        public override Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Running;
            // The invariant culture stays set on the calling thread after Go returns.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            using (new global::TelbeRen.DPhyEditor.Utilities.AccessLock(this.m_LockGoMethod)) {
                actionsResult.Append(this.ExecuteModifyBlockLength());
            }
            // Overwrites any Cancelling set during the call, and is skipped if the delegate
            // throws.
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Complete;
            return actionsResult;
        }
        
        private Agilent.SeriesM80XX.Api.Errors.IExecutionState ExecuteModifyBlockLength() {
            // The Inventory key is "ModifyBlockLengthExecutionLambda", not the property name
            // "ExecuteModifySequenceBlockLength", so the code that stores the delegate must use
            // this exact key.
            if (this.m_Mal.Inventory.ContainsKey("ModifyBlockLengthExecutionLambda")) {
                dynamic scpiCommandsLambda = this.m_Mal.Inventory["ModifyBlockLengthExecutionLambda"];
                // Bound at run time with no arguments; any return value is ignored, and Ok is
                // returned.
                scpiCommandsLambda();
            }
            return Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
        }
        
        /// <summary>
        /// This instantly aborts the execution of this command.
        /// </summary>
        public void Cancel() {
            // Only changes Status; the delegate that is running is not touched.
            this.m_Status = Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState.Cancelling;
        }
    }
    
    /// <summary>
    /// DPhyExecuteModifySequenceBlockLengthCommand.
    /// </summary>
    [global::System.Reflection.ObfuscationAttribute(Feature="renaming", Exclude=true)]
    internal class DPhyExecuteModifySequenceBlockLengthCommand : global::TelbeRen.DPhyEditor.Utilities.BaseClass, Agilent.SeriesM80XX.Api.InstrumentState.IGroupHandlerBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IBehaviorProvider<Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler>, Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior {
        private DPhyModuleAbstractionLayer m_Mal;
        private Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler m_Handler;
        /// <summary>
        /// Owned by this class: created in Initialize and disposed in Dispose(bool).
        /// </summary>
        private DPhyIscExecuteModifySequenceBlockLengthCommand m_IscExecuteModifySequenceBlockLengthCommand;
        /// <summary>
        /// Cancel is the internal command type.
        /// </summary>
        public System.Type CancelType {
            get {
                return this.m_IscExecuteModifySequenceBlockLengthCommand.GetType();
            }
        }
        /// <summary>
        /// Initialize this custom command handler.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler, global::System.Xml.Linq.XElement definingElement, global::System.Xml.Linq.XNamespace xmlNamespace) {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((containingHandler == null)) {
                throw new System.ArgumentNullException("containingHandler");
            }
            this.m_Handler = containingHandler;
            this.m_Mal = (this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer);
            // Attaches to the same property as the SCPI length class.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "Pattern", "ExecuteModifySequenceBlockLength");
            this.m_IscExecuteModifySequenceBlockLengthCommand = new DPhyIscExecuteModifySequenceBlockLengthCommand(containingHandler);
            return actionsResult;
        }
        /// <summary>
        /// Execute the command.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go() {
            Agilent.SeriesM80XX.Api.Errors.IExecutionState actionsResult = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            if ((this.m_IscExecuteModifySequenceBlockLengthCommand != null)) {
                // Errors from the inner command's run are merged into this result.
                actionsResult.Append(this.m_Handler.ExecuteCommand(this.m_IscExecuteModifySequenceBlockLengthCommand));
            }
            return actionsResult;
        }
        /// <summary>
        /// Cancel the command.
        /// </summary>
        public void Cancel() {
            if ((this.m_IscExecuteModifySequenceBlockLengthCommand != null)) {
                this.m_IscExecuteModifySequenceBlockLengthCommand.Cancel();
            }
        }
        /// <summary>
        /// Disposes the inner command only on the explicit Dispose path, where the argument is
        /// true, and never from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources) {
            if ((disposeManagedResources && (this.m_IscExecuteModifySequenceBlockLengthCommand != null))) {
                this.m_IscExecuteModifySequenceBlockLengthCommand.Dispose();
            }
            base.Dispose(disposeManagedResources);
        }
    }
}
