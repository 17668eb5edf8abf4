/*
 * Shows a modal dialog with a message and one button, and lets a thread waiting on an
 * AutoResetEvent go on once the user answers. Initiated takes the event, title and texts from the
 * parameter object passed in. Pressing the button sets the event and closes the dialog. Unloading
 * the view also sets the event, so the waiter is released even when the dialog goes away without a
 * press. SetButtonEnableState may be called from any thread.
 */
namespace TelbeRen.ValiFrame.Instruments {
	using System;
	using System.ComponentModel;
	using System.Windows.Controls;
	using Agilent.SeriesM80XX.Api.Presentation;

	[ViewExport("TelbeRen.ValiFrame.Instruments.SynchronizedUserActionForm", Location = ViewLocation.ModalDialog)]
	public partial class SynchronizedUserActionForm : UserControl, IUserInteractionAware, ITitledContent, INotifyPropertyChanged {
		/// <summary>
		/// Set at most once and then nulled, by whichever of button click or unload happens first.
		/// </summary>
		private System.Threading.AutoResetEvent m_ActionEvent;
		private IUserInteractionContext m_Context;
		private string m_Title;
		public event PropertyChangedEventHandler PropertyChanged;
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
		public SynchronizedUserActionForm() {
			this.InitializeComponent();
			this.Unloaded += this.SynchronizedUserActionForm_Unloaded;
		}
		private void SynchronizedUserActionForm_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
			// Locking and nulling the field make the later of click and unload skip the event, so
			// the waiting thread is signalled exactly once.
			lock (this) {
				if (this.m_ActionEvent != null) {
					this.m_ActionEvent.Set();
					this.m_ActionEvent = null;
				}
			}
		}
		public void Initiated(IUserInteractionContext context, object parameter) {
			this.m_Context = context;
			// A parameter of another type throws InvalidCastException here, and a null parameter
			// throws NullReferenceException on the next line.
			SynchronizedUserActionFormData synchronizedUserActionFormData = (SynchronizedUserActionFormData)parameter;
			this.m_Title = synchronizedUserActionFormData.Title;
			// Raised by hand because the field is written directly, so the Title setter's path is
			// not used.
			this.RaisePropertyChanged("Title");
			this.ContentLabel.Text = synchronizedUserActionFormData.ContentLabelText;
			this.ActionButton.Content = synchronizedUserActionFormData.ActionButtonText;
			this.m_ActionEvent = synchronizedUserActionFormData.ActionEvent;
		}
		public void RaisePropertyChanged(string propertyName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// Runs the same set-event-and-close path as a real click, for callers outside the view.
		/// </summary>
		public void PerformActionButtonClick() {
			this.ActionButton_Click(this, new EventArgs());
		}
		private void ActionButton_Click(object sender, EventArgs e) {
			lock (this) {
				if (this.m_ActionEvent != null) {
					this.m_ActionEvent.Set();
					this.m_ActionEvent = null;
				}
				// Close runs on every call, even when the event was already used up by an earlier
				// click or by unload.
				this.m_Context.Close();
			}
		}
		public void SetButtonEnableState(bool state) {
			// From a non-UI thread the call queues itself on the dispatcher without waiting and
			// returns before the button state changes.
			if (!this.Dispatcher.CheckAccess()) {
				SynchronizedUserActionForm.BoolDelegate method = new SynchronizedUserActionForm.BoolDelegate(this.SetButtonEnableState);
				this.Dispatcher.BeginInvoke(method, new object[]
				{
					state
				});
				return;
			}
			this.ActionButton.IsEnabled = state;
		}
		private delegate void BoolDelegate(bool state);
		private delegate void StringDelegate(string text);
	}
}
