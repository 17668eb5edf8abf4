/*
 * Shows a single-button dialog for a VFDialogInformation and records an OK result when its button
 * is pressed. Initiated fills in the title, text and button caption, and subscribes to the main
 * window's Closing event. The form then closes either through the action button or when the main
 * window closes. Both paths unsubscribe from Closing and close the interaction context under a
 * lock on the form. Other threads can enable or disable the button through SetButtonEnableState.
 */
using Agilent.SeriesM80XX.Api.Presentation;
using TelbeRen.ValiFrame.ValiFrameRemote;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
    [ViewExport("TelbeRen.ConformanceTestsPlugInFramework.UserInterface." + "SynchronizedUserActionForm", Location = ViewLocation.Tool)]
    public partial class SynchronizedUserActionForm : UserControl, IUserInteractionAware, ITitledContent, INotifyPropertyChanged
    {

        /// <summary>
        /// Set in Initiated; both close paths call Close on it, so Initiated must run before either
        /// can fire.
        /// </summary>
        private IUserInteractionContext m_Context;
        private string m_Title;
        private delegate void BoolDelegate(bool state);
        private delegate void StringDelegate(string text);

        public event PropertyChangedEventHandler PropertyChanged = delegate { };


        public string FormattedTitle
        {
            get { return this.m_Title; }
        }

        public bool HasUnsavedData
        {
            get { return false; }
        }

        public bool ShowUnsavedIndicator
        {
            get { return false; }
        }

        public string Title
        {
            get
            {
                return this.m_Title;
            }

            set
            {
                this.m_Title = value;
            }
        }

        private VFDialogInformation m_DialogInformation;
        public SynchronizedUserActionForm()
        {
            InitializeComponent();
        }

        private void SynchronizedUserActionForm_Closing(object sender, System.EventArgs e)
        {
            lock (this)
            {
                // Unsubscribing first keeps the main window from holding the form through its
                // event after this close. No result is written on this path, so DialogResult keeps
                // whatever value it had.
                System.Windows.Application.Current.MainWindow.Closing -= this.SynchronizedUserActionForm_Closing;
                m_Context.Close();
            }
        }

        public void Initiated(IUserInteractionContext context, object parameter)
        {
            m_Context = context;
            // The parameter must be a VFDialogInformation, or the cast throws. Its ButtonText must
            // hold at least one entry, which the action button shows.
            m_DialogInformation = (VFDialogInformation)parameter;

            m_Title = m_DialogInformation.Dialog.Text;
            RaisePropertyChanged("Title");
            ContentLabel.Text = m_DialogInformation.DialogText;
            ActionButton.Content = m_DialogInformation.ButtonText[0];
            // Lets the form close its context when the main window closes, even if the button is
            // never pressed.
            System.Windows.Application.Current.MainWindow.Closing += this.SynchronizedUserActionForm_Closing;
        }

        // Note: This helper may be used by views but should normally not be used by view models
        public void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void PerformActionButtonClick()
        {
            // Lets code trigger the button's close path directly. It runs on the calling thread,
            // not through the dispatcher.
            this.ActionButton_Click(this, new EventArgs());
        }

        private void ActionButton_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                System.Windows.Application.Current.MainWindow.Closing -= this.SynchronizedUserActionForm_Closing;
                // Sets the result on the information object itself rather than on its Dialog,
                // unlike the decision form.
                m_DialogInformation.DialogResult = System.Windows.Forms.DialogResult.OK;
                m_Context.Close();
            }
        }

        public void SetButtonEnableState(bool state)
        {
            // A call from a non-UI thread is re-posted to the dispatcher with BeginInvoke. It
            // therefore returns before the button state actually changes.
            if (!this.Dispatcher.CheckAccess())
            {
                BoolDelegate objAsync = new BoolDelegate(SetButtonEnableState);
                this.Dispatcher.BeginInvoke(objAsync, state);
            }
            else
            {
                this.ActionButton.IsEnabled = state;
            }
        }
    }
}
