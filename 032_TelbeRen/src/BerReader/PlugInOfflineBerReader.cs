/*
 * Acts as a bit-error-rate reader without talking to hardware: each IBerReader step that needs the
 * device opens a dialog through the shell and waits for the user instead. Init, ResetDut and Stop
 * first move onto the WPF dispatcher thread. They then set the shared prompt text, open the
 * one-button action form and wait on m_UserClickedEvent, which that form signals. GetCounter opens
 * a three-button decision form whose callback stores the pressed button and sets
 * m_UserDecidedEvent, then turns that answer into fixed counter values. WaitForUserEvent lets both
 * kinds of wait run on the dispatcher thread without freezing the dialogs.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace BerReader
{
    public class PlugInOfflineBerReader : VFComponentClass, IBerReader
    {
        #region private attributes
        // Return value of the button in the form
        protected ButtonE m_PressedButton;

        // Text displayed in the form
        protected string m_SyncActionFormText = "Press Button";

        // Title dispalyed in the top-level window bar of the form
        protected string m_SyncActionFormTitle = "MIPI Offline BER Reader";

        // Button text of the form
        protected string m_SyncActionFormButtonText = "Ok";

        // Global helper variable
        protected AutoResetEvent m_UserClickedEvent = new AutoResetEvent(false);

        // Signalled when a button of the decision dialog is pressed
        protected AutoResetEvent m_UserDecidedEvent = new AutoResetEvent(false);

        // Bits per frame as indicated in the test parameter plugin
        protected double m_BitsPerFrame = -1;
        // Counted Bits per frame from the low level hardware
        protected double m_CountedBitsPerFrame = -1;
        #endregion //private attributes

        public PlugInOfflineBerReader() : base("PlugInOfflineBerReader")
        {
        }

        #region private methodes
        /// <summary>
        /// Thread entry for the non-modal path; it only opens the dialog and does not wait for the
        /// click.
        /// </summary>
        private void ShowForm()
        {
            ShowUserActionDialog();
        }

        /// <summary>
        /// Shows a form in a WPF manner
        /// </summary>
        /// <param name="modal">Should the window be shown in a modal way?</param>
        protected void ShowSynchronizedUserActionForm(bool modal)
        {
            if (modal)
            {
                // Clear any signal left from an earlier click, or WaitForUserEvent could return
                // before the new form is answered.
                m_UserClickedEvent.Reset();
                ShowUserActionDialog();
                WaitForUserEvent(m_UserClickedEvent);
            }
            else
            {
                // Non-modal path: a separate STA thread opens the form, and the caller returns at
                // once without waiting for the click.
                Thread task = new Thread(ShowForm);
                task.SetApartmentState(ApartmentState.STA);
                task.Start();
            }
        }

        /// <summary>
        /// Shows a dialog so the user action can sync us
        /// </summary>
        private void ShowUserActionDialog()
        {
            // Off the dispatcher thread, re-run this method on it through Dispatcher.Invoke with a
            // three-second timeout and return, so the form is created on the UI thread.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() => { ShowUserActionDialog(); }),
                    TimeSpan.FromSeconds(3),
                    new object[0]);
                return;
            }

            // The text comes from the fields, so callers must set m_SyncActionFormText before
            // getting here, as Init, ResetDut and Stop do.
            SynchronizedUserActionFormData commutationFormData = new SynchronizedUserActionFormData();

            commutationFormData.Title = m_SyncActionFormTitle;
            commutationFormData.ContentLabelText = m_SyncActionFormText;
            commutationFormData.ActionButtonText = m_SyncActionFormButtonText;
            // The button on the form signals this event; the modal path waits on it.
            commutationFormData.ActionEvent = m_UserClickedEvent;

            // The shell opens the form by this type name and hands it the data, including the
            // event to signal.
            Agilent.SeriesM80XX.Api.Presentation.Service.Shell.OpenInteraction("TelbeRen.ValiFrame.Instruments.SynchronizedUserActionForm", commutationFormData);
        }

        /// <summary>
        /// Shows a dialog so the user can decide whether the data was received without errors
        /// </summary>
        private void ShowUserDecisionDialog()
        {
            // Same dispatcher hop as in ShowUserActionDialog.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() => { ShowUserDecisionDialog(); }),
                    TimeSpan.FromSeconds(3),
                    new object[0]);
                return;
            }

            SynchronizedUserDecisionFormData commutationFormData = new SynchronizedUserDecisionFormData();

            commutationFormData.Title = "MIPI Offline BER Reader";
            commutationFormData.OkButtonText = "Yes";
            commutationFormData.NotOkButtonText = "No";
            commutationFormData.AbortButtonText = "Abort";
            commutationFormData.ContentLabelText = "Was the test data received without errors?";
            // Unlike the action form, this form reports through a callback that records which
            // button was pressed.
            commutationFormData.ActionEvent = new DialogButtonEvent(this.SynchronizedUserDecisionDialog_ButtonPressed);

            Agilent.SeriesM80XX.Api.Presentation.Service.Shell.OpenInteraction("TelbeRen.ValiFrame.Instruments.SynchronizedUserDecisionForm", commutationFormData);
        }

        /// <summary>
        /// A button of the decision dialog is pressed
        /// </summary>
        protected void SynchronizedUserDecisionDialog_ButtonPressed(ButtonE button)
        {
            // The callback and GetCounter may run on different threads, so the write is locked.
            // The event is set only after the value is stored, so a woken GetCounter reads the new
            // button.
            lock(this)
            {
                m_PressedButton = button;
            }
            m_UserDecidedEvent.Set();
        }

        /// <summary>
        /// Waits until the handle is signalled; on the UI thread the dispatcher keeps running meanwhile
        /// </summary>
        private void WaitForUserEvent(WaitHandle handle)
        {
            // Off the UI thread a plain blocking wait is enough.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                handle.WaitOne();
                return;
            }
            // On the UI thread, blocking would freeze the very dialog being waited for. A nested
            // dispatcher frame keeps pumping messages instead, and a one-shot thread-pool wait on
            // the handle ends the frame once the handle is signalled.
            DispatcherFrame frame = new DispatcherFrame();
            ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => { frame.Continue = false; }, null, Timeout.Infinite, true);
            Dispatcher.PushFrame(frame);
        }
        #endregion //private methodes





// IBerReader implementation

        public void Connect(string address)
        {
        }

        public void Disconnect()
        {
        }

        public void Init(string mode)
        {
            // Runs itself on the dispatcher thread, so the prompt update and the modal wait happen
            // there, and the wait uses the nested frame in WaitForUserEvent.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() => { Init(mode); }),
                    TimeSpan.FromSeconds(3),
                    new object[0]);
                return;
            }
            m_SyncActionFormText = "Initalize your device to run a test with mode '" + mode + "'";
            ShowSynchronizedUserActionForm(true);
        }

        public void ResetDut()
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() => { ResetDut(); }),
                    TimeSpan.FromSeconds(3),
                    new object[0]);
                return;
            }
            m_SyncActionFormText = "Prepare your DUT for a BER measurement!";
            ShowSynchronizedUserActionForm(true);
        }

        public void Start()
        {
        }

        public void Stop()
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() => { Stop(); }),
                    TimeSpan.FromSeconds(3),
                    new object[0]);
                return;
            }
            m_SyncActionFormText = "Stop error measurement!";
            ShowSynchronizedUserActionForm(true);
        }

        public void GetCounter(out double bitCounter, out double errorCounter)
        {
            // Reset before opening the dialog so a decision from an earlier call cannot satisfy
            // this wait.
            m_UserDecidedEvent.Reset();
            ShowUserDecisionDialog();
            // GetCounter is not moved to the dispatcher thread; called from another thread, this
            // blocks until a button is pressed.
            WaitForUserEvent(m_UserDecidedEvent);
            ButtonE pressedButton;
            lock(this)
            {
                pressedButton = m_PressedButton;
            }
            // Answer mapping: Green gives 100 bits and 0 errors, and Cancel gives 100 bits and
            // Double.MaxValue errors. Red, Back or any other value keeps 100 bits and 100 errors,
            // an error ratio of 1.
            bitCounter = 100;
            errorCounter = 100;
            if (pressedButton == ButtonE.Green)
            {
                bitCounter = 100;
                errorCounter = 0;
            }
            else if (pressedButton == ButtonE.Cancel)
            {
                errorCounter = Double.MaxValue;
            }
        }

        /// <summary>
        /// Only stores the value; reads -1 until a caller assigns one.
        /// </summary>
        public double BitsPerFrame
        {
            get { return m_BitsPerFrame; }
            set { m_BitsPerFrame = value; }
        }

        public double CountedBitsPerFrame
        {
            get { return m_CountedBitsPerFrame; }
            set { m_CountedBitsPerFrame = value; }
        }

        public bool GetReadCounterWithoutStopSupported()
        {
            return true;
        }
    }

    public class VFInstanceCreator : VFComponent
    {
        /// <summary>
        /// Creates the reader, adds it to the shared VFVersions module list and reports success;
        /// each call adds a new instance.
        /// </summary>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new PlugInOfflineBerReader();

            VFVersions.GetInstance().Modules.Add(instance);

            return true;
        }
    }
}
