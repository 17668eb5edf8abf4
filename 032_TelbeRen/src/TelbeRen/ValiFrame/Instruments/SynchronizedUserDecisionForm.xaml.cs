/*
 * Shows a modal three-way decision dialog and reports the user's choice through a callback taken
 * from the parameter object passed to Initiated. OK reports Green, Not OK reports Red, and Abort
 * reports Cancel; each then closes the dialog. A flag is set when the dialog starts and cleared by
 * each button. If the dialog closes with the flag still set, as when it is closed without any
 * button, OnClosed reports Cancel. Each button clears the flag before closing, so OnClosed sends
 * no second answer.
 */
namespace TelbeRen.ValiFrame.Instruments {
	using System;
	using System.ComponentModel;
	using System.Windows.Controls;
	using Agilent.SeriesM80XX.Api.Presentation;

	[ViewExport("TelbeRen.ValiFrame.Instruments.SynchronizedUserDecisionForm", Location = ViewLocation.ModalDialog)]
	public partial class SynchronizedUserDecisionForm : UserControl, IUserInteractionAware, ITitledContent, INotifyPropertyChanged, IInteractionCloseAware {
		private DialogButtonEvent m_ActionEvent;
		private string m_Title;
		private IUserInteractionContext m_Context;
		/// <summary>
		/// Set true by Initiated and cleared by each button handler; OnClosed reads it.
		/// </summary>
		private bool m_WasXButtonPressed;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Write-only; it changes the control directly, so it must be set on the UI thread.
		/// </summary>
		public bool AbortEnabled {
			set {
				this.AbortButton.IsEnabled = value;
			}
		}
		public string FormattedTitle {
			get {
				return this.m_Title;
			}
		}
		public bool HasUnsavedData {
			get {
				return false;
			}
		}
		public bool ShowUnsavedIndicator {
			get {
				return false;
			}
		}
		public string Title {
			get {
				return this.m_Title;
			}
			set {
				this.m_Title = value;
			}
		}
		public SynchronizedUserDecisionForm() {
			this.InitializeComponent();
		}
		public void Initiated(IUserInteractionContext context, object parameter) {
			this.m_Context = context;
			SynchronizedUserDecisionFormData synchronizedUserDecisionFormData = (SynchronizedUserDecisionFormData)parameter;
			this.m_Title = synchronizedUserDecisionFormData.Title;
			this.RaisePropertyChanged("Title");
			this.ContentLabel.Text = synchronizedUserDecisionFormData.ContentLabelText;
			this.OkButton.Content = synchronizedUserDecisionFormData.OkButtonText;
			this.NotOkButton.Content = synchronizedUserDecisionFormData.NotOkButtonText;
			this.AbortButton.Content = synchronizedUserDecisionFormData.AbortButtonText;
			this.m_ActionEvent = synchronizedUserDecisionFormData.ActionEvent;
			// The dialog is treated as closed without a button until a handler clears this.
			this.m_WasXButtonPressed = true;
		}
		public void RaisePropertyChanged(string propertyName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		private void NotOkButton_Click(object sender, EventArgs e) {
			if (this.m_ActionEvent != null) {
				// The callback runs before Close, while the dialog is still open.
				this.m_ActionEvent(ButtonE.Red);
			}
			// Cleared before Close so that OnClosed, if it runs afterwards, does not also report
			// Cancel.
			this.m_WasXButtonPressed = false;
			this.m_Context.Close();
		}
		private void AbortButton_Click(object sender, EventArgs e) {
			if (this.m_ActionEvent != null) {
				// Same value as a close without a button, so the callback cannot tell the two
				// apart.
				this.m_ActionEvent(ButtonE.Cancel);
			}
			this.m_WasXButtonPressed = false;
			this.m_Context.Close();
		}
		private void OkButton_Click(object sender, EventArgs e) {
			if (this.m_ActionEvent != null) {
				this.m_ActionEvent(ButtonE.Green);
			}
			this.m_WasXButtonPressed = false;
			this.m_Context.Close();
		}
		/// <summary>
		/// Reports Cancel only when no button handler has run since Initiated.
		/// </summary>
		public void OnClosed(EventArgs e) {
			if (this.m_WasXButtonPressed && this.m_ActionEvent != null) {
				this.m_ActionEvent(ButtonE.Cancel);
			}
		}
		/// <summary>
		/// Left empty, so closing is never cancelled here.
		/// </summary>
		public void OnClosing(CancelEventArgs e) {
		}
	}
}
