using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Routes every dialog that procedures, stations and drivers open. When a host subscribes to
	/// ShowDialogEvent, the host takes the dialog. Otherwise the dialog is shown on the UI thread,
	/// the thread of the main window, also when it is requested from the sequencer thread.
	/// </summary>
	public class VFDialogManager
	{
		#region Fields
		private static VFDialogManager m_Instance = null;
		private static object m_InstanceLock = new object();
		#endregion

		#region Events
		/// <summary>
		/// Raised instead of showing the dialog. modal is true for ShowDialog, false for Show. The
		/// subscriber answers a modal dialog by setting its DialogResult.
		/// </summary>
		public event VFDialogHandler ShowDialogEvent;
		#endregion

		private VFDialogManager()
		{
		}

		public static VFDialogManager GetInstance()
		{
			lock (m_InstanceLock)
			{
				if (m_Instance == null)
				{
					m_Instance = new VFDialogManager();
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Shows the dialog modally and returns its result. The dialog is a Form reference here, so
		/// the base Form.ShowDialog runs and not the ShowDialog that dialog classes hide with new.
		/// </summary>
		public DialogResult ShowDialog(Form dialog)
		{
			VFDialogHandler handler = ShowDialogEvent;
			if (handler != null)
			{
				handler(this, dialog, true);
				return dialog.DialogResult;
			}
			Control uiThreadControl = UIThreadControl;
			if (uiThreadControl != null)
			{
				return (DialogResult)uiThreadControl.Invoke(new DialogResultDelegate(dialog.ShowDialog));
			}
			return dialog.ShowDialog();
		}

		/// <summary>
		/// Shows the dialog without waiting for it.
		/// </summary>
		public void Show(Form dialog)
		{
			VFDialogHandler handler = ShowDialogEvent;
			if (handler != null)
			{
				handler(this, dialog, false);
				return;
			}
			Control uiThreadControl = UIThreadControl;
			if (uiThreadControl != null)
			{
				uiThreadControl.Invoke(new VoidDelegate(dialog.Show));
				return;
			}
			dialog.Show();
		}

		/// <summary>
		/// The first open form (the main window) when the caller runs on another thread; null when
		/// the caller is on that thread or no form is open, and the dialog is shown right here.
		/// </summary>
		private Control UIThreadControl
		{
			get
			{
				FormCollection forms = Application.OpenForms;
				if (forms.Count == 0 || !forms[0].InvokeRequired)
				{
					return null;
				}
				return forms[0];
			}
		}
	}
}
