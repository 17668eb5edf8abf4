/*
 * Lets the DPhy instrument state apply and save calibration tables through two behavior and
 * command pairs. In each pair, the behavior's Initialize builds its inner command and attaches to
 * a property at the handler's location, and its Go runs that command through the handler. Each
 * inner command finds its property elements in its constructor. Its Go then reads their current
 * values in one batched get, parses the table text into VFCalTable objects chosen by the parsed
 * basic type, and passes them to the frame generator of the module abstraction layer. Exceptions
 * in that work are reported in the returned execution state rather than thrown.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;
using TelbeRen.ValiFrame.Instruments;
using Microsoft.CSharp.RuntimeBinder;
using Base = TelbeRen.ValiFrame.Base;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// Behavior bound to the SetCalibrationTable property. Initialize must run before Go or
    /// CancelType, since both rely on the inner command it creates.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhySetCalibrationTableCommand
        : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Members

        /// <summary>
        /// Handler supplied to Initialize; it is used both to register the property attachment and
        /// to execute the inner command.
        /// </summary>
        private ICommandActionHandler m_Handler;
        /// <summary>
        /// Created once in Initialize and reused for every Go; it is disposed together with this
        /// behavior.
        /// </summary>
        private DPhyIscSetCalibrationTableCommand m_IscSetCalibrationTableCommand;

        #endregion

        /// <summary>
        ///   Gets the command to abort.
        /// </summary>
        /// <value>The command to abort.</value>
        public Type CancelType
        {
            // Reads the inner command's type, so it throws if Initialize has not yet set the
            // command.
            get { return m_IscSetCalibrationTableCommand.GetType(); }
        }

        /// <summary>
        ///   Initializes the behavior instance using the element specified in the xml instrument (*.iss) file
        /// </summary>
        /// <param name="containingHandler"> Handler object that contains the behavior object to be initialized. </param>
        /// <param name="definingElement"> The behavior instance's element. </param>
        /// <param name="xmlNamespace"> An XNamespace object representing the namespace of the element. </param>
        /// <returns> ExecutionState. </returns>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement,
                                          XNamespace xmlNamespace)
        {
            IExecutionState retVal = ExecutionState.Ok();

            // A null handler is rejected before any field is set, which leaves the behavior
            // uninitialized.
            if (containingHandler == null)
            {
                throw (new ArgumentNullException("containingHandler"));
            }

            m_Handler = containingHandler;


            // The inner command looks up its property elements in its own constructor, so it is
            // built only after m_Handler is assigned.
            m_IscSetCalibrationTableCommand = new DPhyIscSetCalibrationTableCommand(m_Handler);

            // Registers this behavior on the SetCalibrationTable property of the Calibration group
            // at the handler's location.
            m_Handler.AttachToProperty(m_Handler.Location, "Calibration", "SetCalibrationTable");

            return retVal;
        }

        /// <summary>
        ///   Performs the behavior.
        /// </summary>
        /// <returns> ExecutionState. </returns>
        public IExecutionState Go()
        {
            IExecutionState retVal = ExecutionState.Ok();

            // Before Initialize the command is null, so Go returns an Ok state without doing
            // anything.
            if (m_IscSetCalibrationTableCommand != null)
            {
                // The inner command's state, including any error it recorded, is merged into this
                // behavior's result.
                retVal.Append(m_Handler.ExecuteCommand(m_IscSetCalibrationTableCommand));
            }

            return retVal;
        }

        /// <summary>
        ///   Cancels the current command.
        /// </summary>
        public void Cancel()
        {

        }

        /// <summary>
        ///   Dispose.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            // Only the inner command is released, and only on explicit disposal; the handler is
            // not owned here and is left alone.
            if (disposeManagedResources)
            {
                if (m_IscSetCalibrationTableCommand != null)
                {
                    m_IscSetCalibrationTableCommand.Dispose();
                }
            }

            // Base cleanup runs after the inner command has been released.
            base.Dispose(disposeManagedResources);
            return;
        }
    }


    /// <summary>
    /// Command that reads the channel, calibration type and table content properties and applies
    /// the parsed tables to the frame generator. Status reports Complete because Go finishes all
    /// its work before returning.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscSetCalibrationTableCommand : CustomCommandBase, IOverlappedCommand
    {
        #region Members

        /// <summary>
        /// Null when the layer at the handler's location is not a DPhyModuleAbstractionLayer; Go
        /// then fails inside its try and reports the failure instead of throwing.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;
        private ICommandActionHandler m_Handler;

        /// <summary>
        /// Property elements are resolved once at construction, while their values are read fresh
        /// on every Go.
        /// </summary>
        private XElement m_XChannel;
        private XElement m_XType;
        private XElement m_XContent;

        /// <summary>
        /// Set by Dispose so that repeated calls do nothing after the first.
        /// </summary>
        private bool m_Disposed;

        #endregion

        public OverlappedCommandState Status
        {
            get { return OverlappedCommandState.Complete; }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DPhyIscSetCalibrationTableCommand" /> class.
        /// </summary>
        /// <param name="containingHandler"> Handler object that contains the behavior object to be initialized. </param>
        public DPhyIscSetCalibrationTableCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw (new ArgumentNullException("containingHandler"));
            }

            m_Handler = containingHandler;

            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

            m_XChannel = m_Handler.GetProperty(m_Handler.Location, "Calibration", "Channel");
            m_XType = m_Handler.GetProperty(m_Handler.Location, "Calibration", "Type");
            m_XContent = m_Handler.GetProperty(m_Handler.Location, "Calibration", "Content");
        }

        /// <summary>
        ///   Performs the command.
        /// </summary>
        /// <returns> ExecutionState. </returns>
        public override IExecutionState Go()
        {
            var retVal = ExecutionState.Ok();

            #region Calibration

            // The invariant culture is set on the calling thread before the values are read and
            // the table text is parsed, so culture-sensitive conversions in these steps do not
            // depend on the user's locale. The setting remains on the thread after Go returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // One get command carries all three queries, so the values come back in a single
                // round trip. The queries must be added before the command is posted, and the
                // values are read only after PostCommandAndWait returns.
                var get = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XChannel);
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XType);
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XContent);
                m_Handler.PostCommandAndWait(get);

                string ch = PropertiesHelper.GetQuerySetValue(get, m_XChannel);
                MipiCalibrationTypeE type = PropertiesHelper.GetQuerySetValue(get, m_XType);
                string content = PropertiesHelper.GetQuerySetValue(get, m_XContent);

                // With no channel there is nothing to apply: Go returns an Ok state without
                // touching the frame generator.
                if (string.IsNullOrEmpty(ch))
                {
                    return retVal;
                }

                // Each non-empty '$'-separated segment becomes one table, so "a$b" yields two
                // tables; empty segments, such as from a trailing '$', are skipped.
                string[] strTables = content.Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                // Content made only of separators, such as $$, splits into no tables and also ends
                // with an Ok state.
                if (strTables.Length == 0)
                {
                    return retVal;
                }
                // One slot per segment, filled in order; for example, three segments give a
                // three-element array that is passed whole in a single SetCalibrationTable call.
                var vlfCalTables = new VFCalTable[strTables.Length];

                for (int i = 0; i < strTables.Length; i++)
                {
                    // Empty segments are removed by the split, so this check does not end the
                    // command for content such as "a$$b".
                    if (strTables[i] == "")
                    {
                        return retVal;
                    }

                    CalTableType nType;
                    CalTableBasicType cType;
                    // The basic type parsed from the segment's text picks which table class is
                    // created, and the same text is then loaded into it.
                    VFCalTable.GetTypeFromCalTableString(strTables[i], out nType, out cType);
                    switch (cType)
                    {
                        case CalTableBasicType.CalTable0dim:
                            vlfCalTables[i] = new VFCalTable0dim("TempName");
                            break;

                        case CalTableBasicType.CalTable1dim:
                            // Monotony for both the X and Y axes is set to None before FromString
                            // loads the data.
                            vlfCalTables[i] = new VFCalTable1dim("TempName");

                            ((VFCalTable1dim) vlfCalTables[i]).MonotonyX = Base.MonotonyType.None;
                            ((VFCalTable1dim) vlfCalTables[i]).MonotonyY = Base.MonotonyType.None;
                            break;

                        case CalTableBasicType.CalTable2dim:
                            // Two-dimensional tables get None for X, Y and both Z monotony
                            // settings before loading.
                            vlfCalTables[i] = new VFCalTable2dim("TempName");
                            ((VFCalTable2dim) vlfCalTables[i]).MonotonyX = Base.MonotonyType.None;
                            ((VFCalTable2dim) vlfCalTables[i]).MonotonyY = Base.MonotonyType.None;
                            ((VFCalTable2dim) vlfCalTables[i]).MonotonyZAlongXAxis = Base.MonotonyType.None;
                            ((VFCalTable2dim) vlfCalTables[i]).MonotonyZAlongYAxis = Base.MonotonyType.None;
                            break;
                        // A String basic type is held in a zero-dimensional table, the same class
                        // as CalTable0dim.
                        case CalTableBasicType.String:
                            vlfCalTables[i] = new VFCalTable0dim("TempName");
                            break;
                    }

                    // Loads the full segment text into the table chosen above.
                    vlfCalTables[i].FromString(strTables[i]);
                }

                // All tables for the channel go to the frame generator together, along with the
                // calibration type read in the same query.
                m_Mal.DPhyFrameGenerator.SetCalibrationTable(ch, type, vlfCalTables);
            }

            catch (Exception ex)
            {
                // Any exception from reading, parsing or applying becomes an entry in the returned
                // state instead of propagating. The text is the fixed first line followed by the
                // exception message, each on its own line.
                var tmpStrBuilder = new StringBuilder();
                tmpStrBuilder.AppendLine("Failed to save the calibration file!");
                tmpStrBuilder.AppendLine(ex.Message);

                retVal.Append(-233, 58034, tmpStrBuilder.ToString());
            }

            #endregion

            return retVal;
        }

        /// <summary>
        ///   Cancels the current command.
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with disposing or freeing resources.
        /// </summary>
        public void Dispose()
        {
            // Locks on the instance so that concurrent Dispose calls set the flag only once;
            // nothing else is released.
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }


    /// <summary>
    /// Behavior bound to the SaveCalibration property of the Save Calibration group. As with the
    /// set behavior, Initialize must run before Go or CancelType.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhySaveCalibrationCommand
     : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Members

        private ICommandActionHandler m_Handler;
        private DPhyIscSaveCalibrationCommand m_IscSaveCalibrationCommand;

        #endregion

        /// <summary>
        /// Gets the command to abort.
        /// </summary>
        /// <value>The command to abort.</value>
        public Type CancelType
        {
            // Throws if called before Initialize creates the inner command.
            get { return m_IscSaveCalibrationCommand.GetType(); }
        }

        /// <summary>
        ///   Initializes the behavior instance using the element specified in the xml instrument (*.iss) file
        /// </summary>
        /// <param name="containingHandler"> Handler object that contains the behavior object to be initialized. </param>
        /// <param name="definingElement"> The behavior instance's element. </param>
        /// <param name="xmlNamespace"> An XNamespace object representing the namespace of the element. </param>
        /// <returns> ExecutionState. </returns>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement,
                                          XNamespace xmlNamespace)
        {
            IExecutionState retVal = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw (new ArgumentNullException("containingHandler"));
            }

            m_Handler = containingHandler;


            // Built after m_Handler is set, because the inner constructor resolves its property
            // elements through the handler.
            m_IscSaveCalibrationCommand = new DPhyIscSaveCalibrationCommand(m_Handler);

            m_Handler.AttachToProperty(m_Handler.Location, "Save Calibration", "SaveCalibration");

            return retVal;
        }

        /// <summary>
        ///   Performs the behavior.
        /// </summary>
        /// <returns> ExecutionState. </returns>
        public IExecutionState Go()
        {
            IExecutionState retVal = ExecutionState.Ok();

            // The command is null before Initialize, in which case Go returns Ok without executing
            // anything.
            if (m_IscSaveCalibrationCommand != null)
            {
                retVal.Append(m_Handler.ExecuteCommand(m_IscSaveCalibrationCommand));
            }

            return retVal;
        }

        /// <summary>
        ///   Cancels the current command.
        /// </summary>
        public void Cancel()
        {
            
        }

        /// <summary>
        ///   Dispose.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            // Only the inner command is disposed here; the handler is not owned by this behavior.
            if (disposeManagedResources)
            {
                if (m_IscSaveCalibrationCommand != null)
                {
                    m_IscSaveCalibrationCommand.Dispose();
                }
            }

            base.Dispose(disposeManagedResources);
        }
    }

    /// <summary>
    /// Command that reads one calibration table's text and a target path from properties, parses
    /// the text into a single table and has the frame generator save it to that path.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscSaveCalibrationCommand : CustomCommandBase, IOverlappedCommand
    {
        #region Members

        /// <summary>
        /// Null when the handler's layer data is of another type; the save call in Go then fails
        /// inside the try and is reported as an error.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;
        private ICommandActionHandler m_Handler;

        private XElement m_XCalTableContent;
        private XElement m_XCalTablePath;
        private XElement m_XOfflineMode;
        private XElement m_XOscilloscopeOfflineMode;

        private bool m_Disposed;

        #endregion

        public OverlappedCommandState Status
        {
            get { return OverlappedCommandState.Complete; }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DPhyIscSaveCalibrationCommand" /> class.
        /// </summary>
        /// <param name="containingHandler"> Handler object that contains the behavior object to be initialized. </param>
        public DPhyIscSaveCalibrationCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw (new ArgumentNullException("containingHandler"));
            }

            m_Handler = containingHandler;

            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

            // The four property elements come from three property groups and are resolved here
            // once; Go reads their current values.
            m_XCalTableContent = m_Handler.GetProperty(m_Handler.Location, "Save Calibration", "TableContent");
            m_XCalTablePath = m_Handler.GetProperty(m_Handler.Location, "Save Calibration", "TablePath");
            m_XOfflineMode = m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "OfflineMode");
            m_XOscilloscopeOfflineMode = m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeOfflineMode");
        }

        /// <summary>
        ///   Performs the command.
        /// </summary>
        /// <returns> ExecutionState. </returns>
        public override IExecutionState Go()
        {
            IExecutionState retVal = ExecutionState.Ok();

            #region Save Calibration

            // The invariant culture is set on the thread before the reads and parsing, and it
            // stays set after Go returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The four queries share one get command, which is posted once and awaited before
                // any value is read.
                var get = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XCalTableContent);
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XCalTablePath);
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XOfflineMode);
                PropertiesHelper.AddQueryGetPropertyValue(get, m_XOscilloscopeOfflineMode);
                m_Handler.PostCommandAndWait(get);

                string tableContent = PropertiesHelper.GetQuerySetValue(get, m_XCalTableContent);
                string tablePath = PropertiesHelper.GetQuerySetValue(get, m_XCalTablePath);
                bool offlineMode = PropertiesHelper.GetQuerySetValue(get, m_XOfflineMode);
                bool oscillosocopeOfflineMode = PropertiesHelper.GetQuerySetValue(get, m_XOscilloscopeOfflineMode);

                // Unlike the set command, empty content is an error here. The exception is caught
                // below, so the returned message reads Failed to save the calibration file!
                // followed by The calibration table is empty.
                if (string.IsNullOrEmpty(tableContent))
                {
                    throw new Exception("The calibration table is empty.");
                }
                VFCalTable table = null;

                CalTableType nType;
                CalTableBasicType cType;
                // Only one table is built, from the whole content; the text is not split on '$' as
                // in the set command.
                VFCalTable.GetTypeFromCalTableString(tableContent, out nType, out cType);
                switch (cType)
                {
                    case CalTableBasicType.CalTable0dim:
                        table = new VFCalTable0dim("TempName");
                        break;

                    // One-dimensional tables get None for X and Y monotony before loading.
                    case CalTableBasicType.CalTable1dim:
                        table = new VFCalTable1dim("TempName");

                        ((VFCalTable1dim) table).MonotonyX = Base.MonotonyType.None;
                        ((VFCalTable1dim) table).MonotonyY = Base.MonotonyType.None;
                        break;

                    case CalTableBasicType.CalTable2dim:
                        // Two-dimensional tables get None for all four monotony settings before
                        // loading.
                        table = new VFCalTable2dim("TempName");
                        ((VFCalTable2dim) table).MonotonyX = Base.MonotonyType.None;
                        ((VFCalTable2dim) table).MonotonyY = Base.MonotonyType.None;
                        ((VFCalTable2dim) table).MonotonyZAlongXAxis = Base.MonotonyType.None;
                        ((VFCalTable2dim) table).MonotonyZAlongYAxis = Base.MonotonyType.None;
                        break;
                    // String content is stored in a zero-dimensional table.
                    case CalTableBasicType.String:
                        table = new VFCalTable0dim("TempName");
                        break;
                }

                table.FromString(tableContent);

                // The parsed table and the path read in the same query are handed to the frame
                // generator, which performs the save.
                m_Mal.DPhyFrameGenerator.SaveCalibrationTable(table,
                                                              tablePath);
            }

            catch (Exception ex)
            {
                // Failures from any step are folded into the returned state with the fixed heading
                // and the exception message, so Go itself does not throw.
                var tmpStrBuilder = new StringBuilder();
                tmpStrBuilder.AppendLine("Failed to save the calibration file!");
                tmpStrBuilder.AppendLine(ex.Message);

                retVal.Append(-233, 58034, tmpStrBuilder.ToString());
            }

            #endregion

            return retVal;
        }

        /// <summary>
        ///   Cancels the current command.
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with disposing or freeing resources.
        /// </summary>
        public void Dispose()
        {
            // Uses the same one-time flag as the set command: later calls find m_Disposed already
            // set and return.
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }
}
