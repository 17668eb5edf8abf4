/*
 * Stands in for a bit-error-rate counter when no instrument reads the link: each setup step shows
 * a modal form asking the operator to act, and the counter read asks a yes/no question whose
 * answer becomes fixed bit and error counts. Init, ResetDut and Stop set the prompt text and then
 * block in ShowSynchronizedUserActionForm until the form closes, while Connect, Disconnect and
 * Start do nothing. The decision form reports the clicked button through a callback into
 * m_PressedButton, which GetCounter reads after its dialog returns.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{

    public class MipiOfflineBerReader : IBerReader
    {
        protected VFSynchronizedUserActionForm m_SynchronizedUserActionForm;
        protected VFSynchronizedUserDecisionForm m_SynchronizedUserDecisionForm;
        /// <summary>
        /// Written by the decision form's callback and read by GetCounter once the dialog closes;
        /// ButtonE.None stands for no answer.
        /// </summary>
        protected ButtonE m_PressedButton;
        protected String m_SyncActionFormText = "Press Button";
        protected String m_SyncActionFormTitle = "MIPI Offline BER Reader";
        protected String m_SyncActionFormButtonText = "Ok";
        /// <summary>
        /// Passed to each new action form; being an auto-reset event, each Set releases a single
        /// waiter and then clears itself.
        /// </summary>
        protected AutoResetEvent m_UserClickedEvent = new AutoResetEvent(false);


        protected double m_BitsPerFrame = -1;
        protected double m_CountedBitsPerFrame = -1;

        public MipiOfflineBerReader()
        {
            m_SynchronizedUserDecisionForm = new VFSynchronizedUserDecisionForm(SynchronizedUserDecisionDialog_ButtonPressed);
            m_SynchronizedUserDecisionForm.SetTitle("MIPI Offline BER Reader"); 
            m_SynchronizedUserDecisionForm.SetOkButtonText("&Yes");
            m_SynchronizedUserDecisionForm.SetNotOkButtonText("&No");
        }

        private void ShowForm()
        {
            if (!m_SynchronizedUserActionForm.Visible) m_SynchronizedUserActionForm.ShowDialog();
        }

        /// <summary>
        /// Builds a fresh form on each call from the current text fields, so callers set
        /// m_SyncActionFormText first; with modal true the caller blocks until the form closes,
        /// otherwise a new thread shows it and this method returns at once.
        /// </summary>
        protected void ShowSynchronizedUserActionForm(Boolean modal)
        {
            m_SynchronizedUserActionForm = new VFSynchronizedUserActionForm(m_UserClickedEvent);
            m_SynchronizedUserActionForm.SetButtonText(m_SyncActionFormButtonText);            
            m_SynchronizedUserActionForm.SetText(m_SyncActionFormText);
            m_SynchronizedUserActionForm.SetTitle(m_SyncActionFormTitle);
            if (modal)
            {
                m_SynchronizedUserActionForm.ShowDialog();
            }
            else
            {
                Thread thread = new Thread(ShowForm);
                thread.Start(); 
            }            
        }

        protected void SynchronizedUserDecisionDialog_ButtonPressed(ButtonE button)
        {
            lock (this)
            {
                m_PressedButton = button;
            }
        }

        #region IBerReader Members

        public void Connect(String address)
        {

        }

        public void Disconnect()
        {

        }

        public void Init(String mode)
        {
            m_SyncActionFormText = "Initalize your device to run a test with mode '" + mode + "'";
            ShowSynchronizedUserActionForm(true);
        }

        public void ResetDut()
        {
            m_SyncActionFormText = "Prepare your DUT for a BER measurement";
            ShowSynchronizedUserActionForm(true);
        }

        public void Start()
        {            
        }

        public void Stop()
        {
            m_SyncActionFormText = "Stop error measurement";
            ShowSynchronizedUserActionForm(true);            
        }


        /// <summary>
        /// Maps the answer to counts: Green gives 100 bits and 0 errors, a zero error ratio; Red
        /// gives 100 bits and Double.MaxValue errors; any other button, None included, leaves 100
        /// errors in 100 bits.
        /// </summary>
        public void GetCounter(out double bitCounter, out double errorCounter)
        {
            m_SynchronizedUserDecisionForm.SetText("Was the test data received without errors?");
            // Cleared first, so a form closed without an answer does not reuse an earlier one.
            m_PressedButton = ButtonE.None;
            m_SynchronizedUserDecisionForm.ShowDialog();
            bitCounter = 100;
            errorCounter = 100;
            if (m_PressedButton == ButtonE.Green)
            {
                bitCounter = 100;
                errorCounter = 0;
            }
            else if (m_PressedButton == ButtonE.Red)
            {
                errorCounter = Double.MaxValue;
            }            
        }

        public double BitsPerFrame
        {
            get
            {
                return m_BitsPerFrame;
            }
            set
            {
                m_BitsPerFrame = value;
            }
        }

        public double CountedBitsPerFrame
        {
            get
            {
                return m_CountedBitsPerFrame;
            }
            set
            {
                m_CountedBitsPerFrame = value;
            }
        }

        public Boolean GetReadCounterWithoutStopSupported()
        {
            return true;
        }

        #endregion
    }
}
