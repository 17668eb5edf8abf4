/*
 * Runs one ValiFrame procedure as a host measurement runnable, moving through Initialize, DoInit,
 * repeated DoStep, DoEnd and AfterEnd. DoInit takes the parent model's static lock, copies
 * driver-supplied XML settings into the procedure properties, hooks the remote's events and starts
 * the run. The event handlers then advance a shared progress value and signal completion, which
 * DoStep only reports. DoEnd waits for abort or completion, publishes the result to the matching
 * test model and releases the lock, and AfterEnd unhooks the events. User dialogs raised during
 * the run go to a static dialog host or take their default answer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors.Plugin;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Logging;
using TelbeRen.ConformanceTestsPlugInFramework.MainModel;
using TelbeRen.ConformanceTestsPlugInFramework.Utilities;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.ValiFrameRemote;

namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    public class TestModuleAbstractionLayer : PluginApplicationModuleAbstractionLayerRunnable
    {
        public const string ComponentDefinitionFileName = "TestComponentDefinitionConfiguration.xml";
        public const string ScpiDefinitionFileName = "ScpiNodes";
        public const string PhysicalLocation = "TP";
        public const string PhysicalLocation1 = "TP1";

        /// <summary>
        /// Selects which procedure runs and whose properties are loaded; the ParentModel setter
        /// treats 0 as not yet set.
        /// </summary>
        private int m_ProcedureID;
        private MainModel.MainModel m_ParentModel;
        /// <summary>
        /// Procedure properties taken from the parent model, reloaded by whichever of ProcedureID
        /// or ParentModel is set once both are known; SetValue writes into these objects.
        /// </summary>
        private VFObject[] m_Properties;

        /// <summary>
        /// Shared with the remote's event handlers: it grows by 0.05 per status change up to 0.95,
        /// and only completion or a non-aborted DoEnd sets it to 1.0.
        /// </summary>
        private double m_Progress;
        private ValiFrameRemote m_ValiFrameRemote;
        private ManualResetEvent m_AbortEvent;
        /// <summary>
        /// Signalled by the completion handler and polled by DoEnd; created in Initialize and reset
        /// at each DoInit, so Initialize must run first.
        /// </summary>
        private ManualResetEvent m_ProcedureCompletedEvent;
        private IList<XElement> m_XElementProperties;
        private IHardwareDriver m_HardwareDriver;
        private ILogger m_Logger;
        /// <summary>
        /// True only once StartRun has returned; DoEnd waits for completion only in that case.
        /// </summary>
        private bool m_IsTestRunning;

        /// <summary>
        /// Opens the procedure dialogs in the host; set by the WPF side (MainViewModel).
        /// </summary>
        public static IDialogHost DialogHost { get; set; }

        public ILogger Logger
        {
            set { m_Logger = value; }
        }

        public IHardwareDriver HardwareDriver
        {
            get { return m_HardwareDriver; }
            set { m_HardwareDriver = value; }
        }

        public IList<XElement> XElementProperties
        {
            get { return m_XElementProperties; }
            set { m_XElementProperties = value; }
        }


        public int ProcedureID
        {
            get { return m_ProcedureID; }
            set
            {
                m_ProcedureID = value;
                // Without a parent model nothing loads here; the ParentModel setter loads the
                // properties later.
                if (m_ParentModel != null)
                {
                    m_Properties = m_ParentModel.GetProcedureProperties(m_ProcedureID);
                }
            }
        }

        public MainModel.MainModel ParentModel
        {
            // Mirrors the ProcedureID setter so the two can be set in either order; a ProcedureID
            // of 0 skips loading.
            set { m_ParentModel = value; if (m_ProcedureID != 0) { m_Properties = m_ParentModel.GetProcedureProperties(m_ProcedureID); } }

        }

        public TestModuleAbstractionLayer()
        {
        }

        public void SetValue(string name, string value)
        {
            // With no properties loaded the value is silently dropped; with properties loaded an
            // unknown name throws.
            if (m_Properties == null) return;
            for (int i = 0; i < m_Properties.Length; i++)
            {
                // Matches on the XML-friendly form of the name, and only the first match is set.
                if (Helper.GetPropertiesXmlFriendlyName(m_Properties[i].Name) != name) continue;

                m_Properties[i].FromString(value);
                return;
            }
            throw new Exception("Property not found: " + name);
        }

        public string[] GetPropertyNames()
        {
            // Needs properties to be loaded; the names come out in the same form SetValue accepts.
            var arry = new string[m_Properties.Length];
            for (int i = 0; i < m_Properties.Length; i++)
            {
                arry[i] = Helper.GetPropertiesXmlFriendlyName(m_Properties[i].Name);
            }
            return arry;
        }

        public void ApplyTestProperties()
        {
            // Needed for double formatting
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Each element yields a name and value through the hardware driver; a name not among
            // the procedure properties makes SetValue throw, so the remaining elements are not
            // applied.
            foreach (var item in m_XElementProperties)
            {
                // The value is turned to text and parsed back by FromString on this thread, so
                // both sides use the invariant culture set above, e.g. 0.5 stays "0.5" rather than
                // "0,5".
                SetValue(m_HardwareDriver.GetPropertyName(item), m_HardwareDriver.GetPropertyValue(item).ToString());
            }
        }

        public override IExecutionState Initialize(IPluginEnvironment environment,
            Func<PluginModelInfo> getModelInfo, object configurationSettings)
        {
            IExecutionState retVal = base.Initialize(environment, getModelInfo, configurationSettings);

            // The completion event lives as long as this object; each run only resets it in
            // DoInit.
            m_ProcedureCompletedEvent = new ManualResetEvent(false);

            return retVal;
        }

        public override IExecutionState DoInit(out TimeSpan timeForNextCall, out bool again,
           ManualResetEvent abortEvent, IList<string> allPhysicalLocationsUsedByTheMeasurement)
        {
            var retVal = ExecutionState.Ok();
            m_AbortEvent = abortEvent;
            again = true;
            timeForNextCall = new TimeSpan();
            // Clears a signal left by an earlier run, otherwise DoEnd's wait would end at once.
            m_ProcedureCompletedEvent.Reset();

            m_ParentModel.RaiseTestStateChanged("IsTestRunning", true);
            m_ParentModel.RaiseStepMessageChanged("", "");

            // Another run holds the static lock: end with an invalid-operation state and again =
            // false, without taking the lock or starting anything.
            if (MainModel.MainModel.IsLocked)
            {
                again = false;
                retVal.Append(Measurement.InvalidRunnableOperation());
                return retVal;
            }

            MainModel.MainModel.AcquireLock();

            ApplyTestProperties();

            m_Progress = 0d;
            m_ValiFrameRemote = m_ParentModel.VFRemote;
            // Handlers are attached before StartRun so no status, dialog or completion event of
            // this run is missed; AfterEnd detaches them.
            m_ValiFrameRemote.StatusChanged += vfRemote_StatusChanged;
            m_ValiFrameRemote.DialogPopUp += vfRemote_DialogPopUp;
            m_ValiFrameRemote.ProcedureCompleted += vfRemote_ProcedureCompleted;
            m_ValiFrameRemote.SetExcelSuppressState(false);
            m_ValiFrameRemote.SelectProcedures(new[] { m_ProcedureID });

            // The flag turns true only after StartRun returns without throwing.
            m_IsTestRunning = false;
            m_ValiFrameRemote.StartRun();
            m_IsTestRunning = true;

            again = retVal.IsOk;

            return retVal;
        }

        public override IExecutionState DoStep(TimeSpan timestamp, out TimeSpan timeForNextCall, out bool again, out double progress)
        {
            again = true;
            // Polled every 5 seconds; a run that only raises status changes stays at most 0.95 and
            // keeps stepping until progress is exactly 1.0.
            timeForNextCall = TimeSpan.FromSeconds(5);
            progress = m_Progress;

            if (progress == 1.0d)
            {
                again = false;
            }

            return ExecutionState.Ok();
        }

        public override IExecutionState DoEnd()
        {
            var retVal = ExecutionState.Ok();

            // Waits up to 3 seconds for the host's abort event: if set, the remote run is aborted;
            // otherwise progress is forced to 1.0.
            if (m_AbortEvent.WaitOne(TimeSpan.FromSeconds(3)))
            {
                m_ValiFrameRemote.Abort();
                m_ValiFrameRemote.SetExcelSuppressState(true);
            }
            else
            {
                m_Progress = 1.0d;
            }

            if (m_IsTestRunning)
            {
                int max = 2*30;//2 minutes( 2 seconds every time)
                int count = 0;
                // The loop always runs 60 times and ignores the wait result; once the completion
                // event is set it stays set, so the remaining waits return at once, while without
                // completion it takes about 60 × 2 s = 120 s.
                do
                {
                    m_ProcedureCompletedEvent.WaitOne(TimeSpan.FromSeconds(2));
                    ++count;
                } while (count != max);
            }

            // The result is read after the wait, and the lock is released only after it has been
            // published.
            PrintTestFinalStatus();

            m_ParentModel.RaiseTestStateChanged("IsTestRunning", false);
            m_IsTestRunning = false;
            MainModel.MainModel.ReleaseLock();

            return retVal;
        }

        public override IExecutionState AfterEnd()
        {
            IExecutionState retVal = base.AfterEnd();

            // Removes the three handlers added in DoInit so a later run on the shared remote does
            // not also update this instance.
            m_ValiFrameRemote.StatusChanged -= vfRemote_StatusChanged;
            m_ValiFrameRemote.ProcedureCompleted -= vfRemote_ProcedureCompleted;
            m_ValiFrameRemote.DialogPopUp -= vfRemote_DialogPopUp;

            return retVal;
        }

        private void PrintTestFinalStatus()
        {
            string statusMessage = "";
            // A null result is reported as Incomplete, and no tables are copied.
            VFProcedureResult procedureResult = m_ValiFrameRemote.GetProcedureResult(m_ProcedureID);
            // The child test model whose IdName equals this layer's ModelIdName receives the
            // result state and tables.
            var

            testModel = m_ParentModel.Children.FirstOrDefault(model => model.IdName == ModelIdName);
            if (procedureResult == null)
            {
                statusMessage = "Test Incomplete";
                m_Logger.Warning(statusMessage);
                (testModel as TestModel).ResultState = ProcedureResultE.Incomplete;
                m_ParentModel.RaiseTestFinalStatusChanged(ProcedureResultE.Incomplete);
                m_ParentModel.RaiseStepMessageChanged("", statusMessage);
                return;
            }

            (testModel as TestModel).TableList.Clear();
            // Tables replace, rather than add to, those from an earlier run.
            foreach (var tableData in procedureResult.TableDataList)
            {
                (testModel as TestModel).TableList.Add(tableData);
            }

            // A state outside the five listed cases leaves the message empty but is still stored
            // and raised.
            var testState = TestModel.GetProcedureResultState(procedureResult);
            switch (testState)
            {
                case ProcedureResultE.FailOffline:
                    statusMessage = "Test Failed Offline";
                    m_Logger.Warning(statusMessage);
                    break;
                case ProcedureResultE.FailOnline:
                    statusMessage = "Test Failed Online";
                    m_Logger.Warning(statusMessage);
                    break;
                case ProcedureResultE.Incomplete:
                    statusMessage = "Test Incomplete";
                    m_Logger.Warning(statusMessage);
                    break;
                case ProcedureResultE.PassedOffline:
                    statusMessage = "Test Passed Offline";
                    m_Logger.Info(statusMessage);
                    break;
                case ProcedureResultE.PassedOnline:
                    statusMessage = "Test Passed Online";
                    m_Logger.Info(statusMessage);
                    break;
                default:
                    break;
            }

            (testModel as TestModel).ResultState = testState;
            m_ParentModel.RaiseTestFinalStatusChanged(testState);
            m_ParentModel.RaiseStepMessageChanged("", statusMessage);
        }

        private void vfRemote_DialogPopUp(object sender, VFDialogInformation dialogInformation) 
        {
            // Only information and decision dialogs are handled; any other dialog type is ignored.
            if (dialogInformation.DialogType == VFDialogE.UserInformationDialog)
            {
                ShowSynchronizedUserActionForm(dialogInformation);
                return;
            }

            if (dialogInformation.DialogType == VFDialogE.UserDecisionDialog)
            {
                ShowSynchronizedUserDecisionForm(dialogInformation);
            }
        }

        private void ShowSynchronizedUserActionForm(VFDialogInformation dialogInformation)
        {
            // Without a host the dialog takes its default answer so the run is not left waiting.
            if (DialogHost == null)
            {
                AnswerWithDefault(dialogInformation);
                return;
            }

            // The form is named by its full type name; the host opens it with the dialog
            // information.
            DialogHost.OpenInteraction("TelbeRen.ConformanceTestsPlugInFramework.UserInterface.SynchronizedUserActionForm",
                                  dialogInformation);
        }

        private void ShowSynchronizedUserDecisionForm(VFDialogInformation dialogInformation)
        {
            if (DialogHost == null)
            {
                AnswerWithDefault(dialogInformation);
                return;
            }

            DialogHost.OpenInteraction("TelbeRen.ConformanceTestsPlugInFramework.UserInterface.SynchronizedUserDecisionForm",
                                  dialogInformation);
        }

        /// <summary>
        /// Without a host view (no WPF) the dialog is logged and takes its default answer, so the run goes on.
        /// </summary>
        private void AnswerWithDefault(VFDialogInformation dialogInformation)
        {
            m_Logger.Info(dialogInformation.DialogText);
            dialogInformation.DialogResult = dialogInformation.DefaultDialogResult;
        }

        private void vfRemote_ProcedureCompleted(int procedureId, string xmlResult)
        {
            // Releases DoEnd's wait, and progress 1.0 makes the next DoStep stop and blocks
            // further status increments.
            m_ProcedureCompletedEvent.Set();
            m_Progress = 1.0d;
        }

        private void vfRemote_StatusChanged(object sender, string description)
        {
            // After completion progress stays at 1.0; otherwise each status event adds 0.05, so
            // about 19 events reach the 0.95 cap.
            if (m_Progress == 1.0d) return;

            m_Progress += 0.05d;
            if (m_Progress > 0.95d)
            {
                m_Progress = 0.95d;
            }
        }

        protected override void Dispose(bool disposeManagedResources)
        {
            base.Dispose(disposeManagedResources);
        }
    }

}
