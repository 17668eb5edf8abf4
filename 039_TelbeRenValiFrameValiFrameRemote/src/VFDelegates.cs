using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.ValiFrameRemote;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.ValiFrameRemote
{
    /// <summary>
    /// Delegated by RemoteAccess when connection mode is required
    /// </summary>
    public delegate void ConnectionChangeRequiredEventHandler(VFConnectionSetup connection);

    /// <summary>
    /// Delegated by RemoteAccess when user ask the UI to display a dialog
    /// </summary>
    public delegate void DialogShowEventHandler(object sender, VFDialogInformation dialogInformation);

    /// <summary>
    /// Delegated by RemoteAccess when new lines of log is available
    /// </summary>
    public delegate void LogChangedEventHandler(string logEntry);

    /// <summary>
    /// Delegated by RemoteAccess when new log entry is available
    /// </summary>
    public delegate void LogEntryChangedEventHandler(VFLogEntry logEntry);

    /// <summary>
    /// Delegated by RemoteAccess when a procedure is completed
    /// </summary>
    public delegate void ProcedureCompletedEventHandler(int procedureId, string xmlResult);

    /// <summary>
    /// Result format versions; declared as int with Version1 pinned to 0, so the numeric values are
    /// 0 and 1.
    /// </summary>
    public enum ResultFormatE : int
    {
        Version1 = 0,
        /// <summary>
        /// Takes the value 1 implicitly; inserting a member above it would shift its number.
        /// </summary>
        Version2
    }

    /// <summary>
    /// Delegated by RemoteAccess when a status message is available
    /// </summary>
    public delegate void StatusChangedEventHandler(object sender, string description);

    /// <summary>
    /// Kinds of dialog a remote caller can ask the UI to show; values run from 0 to 5 in
    /// declaration order.
    /// </summary>
    public enum VFDialogE : int
    {
        Form = 0,
        /// <summary>
        /// Members after Form are numbered implicitly, so reordering them changes their integer
        /// values.
        /// </summary>
        MessageBox,
        ConnectionDialog,
        UserInformationDialog,
        UserDecisionDialog,
        InfoDialog
    }
}
