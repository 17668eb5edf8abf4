/*
 * Shows a dialog of up to three buttons for a VFDialogInformation and writes the chosen
 * DialogResult onto its Dialog. Initiated sets the title and text, fills in the button captions
 * and raises the closed-by-X flag. Each button handler writes its result, clears the flag and
 * closes the interaction context. OnClosed runs when the interaction ends and maps any close that
 * did not come through a button to Abort.
 */
using Agilent.SeriesM80XX.Api.Presentation;
using TelbeRen.ValiFrame.ValiFrameRemote;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
    [ViewExport("TelbeRen.ConformanceTestsPlugInFramework.UserInterface." + "SynchronizedUserDecisionForm", Location = ViewLocation.Tool)]
    public partial class SynchronizedUserDecisionForm : UserControl, IUserInteractionAware, ITitledContent, INotifyPropertyChanged, IInteractionCloseAware
    {
        private string m_Title;
        private IUserInteractionContext m_Context;

        public event PropertyChangedEventHandler PropertyChanged = delegate { };


        /// <summary>
        /// Write-only, and it touches the button directly, so it must be set on the UI thread.
        /// </summary>
        public bool AbortEnabled
        {
            set { AbortButton.IsEnabled = value; }
        }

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

        /// <summary>
        /// True from the end of Initiated until a button handler clears it. If it is still true in
        /// OnClosed, the window was closed without a button.
        /// </summary>
        private bool m_WasXButtonPressed;



        public SynchronizedUserDecisionForm()
        {
            InitializeComponent();
        }

        public void Initiated(IUserInteractionContext context, object parameter)
        {
            m_Context = context;

            m_DialogInformation = (VFDialogInformation)parameter;

            m_Title = m_DialogInformation.Dialog.Text;
            RaisePropertyChanged("Title");
            ContentLabel.Text = m_DialogInformation.DialogText;
            SetButtonsText();
            // Raised last, so any close that does not pass through a button handler counts as an X
            // close.
            m_WasXButtonPressed = true;
        }

        private void SetButtonsText()
        {
            // With no captions, all three buttons keep the content defined in the markup.
            if (m_DialogInformation.ButtonText == null)
            {
                return;
            }

            // Captions fill the buttons in order OK, NotOk, Abort, and buttons without a caption
            // keep their markup content. For example, {"&Yes", "&No"} gives OK "Yes" and NotOk
            // "No", and Abort is left unchanged. Arrays of length 0 or more than 3 change no
            // button. Each "&" is removed, since it is a Windows Forms access-key marker.
            if (m_DialogInformation.ButtonText.Length == 1)
            {
                OkButton.Content = m_DialogInformation.ButtonText[0].Replace("&", "");
            }
            else if (m_DialogInformation.ButtonText.Length == 2)
            {
                OkButton.Content = m_DialogInformation.ButtonText[0].Replace("&", "");
                NotOkButton.Content = m_DialogInformation.ButtonText[1].Replace("&", "");
            }
            else if (m_DialogInformation.ButtonText.Length == 3)
            {
                OkButton.Content = m_DialogInformation.ButtonText[0].Replace("&", "");
                NotOkButton.Content = m_DialogInformation.ButtonText[1].Replace("&", "");
                AbortButton.Content = m_DialogInformation.ButtonText[2].Replace("&", "");
            }
        }

        // Note: This helper may be used by views but should normally not be used by view models
        public void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        private void NotOkButton_Click(object sender, System.EventArgs e)
        {
            m_DialogInformation.Dialog.DialogResult = System.Windows.Forms.DialogResult.No;
            m_WasXButtonPressed = false;
            m_Context.Close();
        }

        private void AbortButton_Click(object sender, System.EventArgs e)
        {
            m_DialogInformation.Dialog.DialogResult = System.Windows.Forms.DialogResult.Abort;
            m_WasXButtonPressed = false;
            m_Context.Close();
        }

        private void OkButton_Click(object sender, System.EventArgs e)
        {
            m_DialogInformation.Dialog.DialogResult = System.Windows.Forms.DialogResult.OK;
            m_WasXButtonPressed = false;
            m_Context.Close();
        }

        public void OnClosed(System.EventArgs e)
        {
            if (this.m_WasXButtonPressed)
            {
                // For example, closing via the window's X leaves the flag true, so the caller
                // receives Abort just as if Abort had been clicked.
                this.m_DialogInformation.Dialog.DialogResult = System.Windows.Forms.DialogResult.Abort;
            }
        }

        /// <summary>
        /// Leaves e untouched, so closing is never cancelled here.
        /// </summary>
        public void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            
        }
    }
}
