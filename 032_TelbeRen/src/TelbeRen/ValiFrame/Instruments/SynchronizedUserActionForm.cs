using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Parameterless callback type.
    /// </summary>
    public delegate void VoidDelegate();

    // Data struct to pass important information to the Ok-Form
    public struct SynchronizedUserActionFormData
    {
        // Top-level title of the window
        public string Title;
        // Text in the formular
        public string ContentLabelText;
        // Button text
        public string ActionButtonText;
        // Global helper variable
        public AutoResetEvent ActionEvent;
    }
    // Data struct to pass important information to the user decision form
    public struct SynchronizedUserDecisionFormData
    {
        // Top-level title of the window
        public string Title;
        // Text in the formular
        public string ContentLabelText;
        // Ok-Button Text
        public string OkButtonText;
        // Not ok-Button Text
        public string NotOkButtonText;
        // Abort-Button Text
        public string AbortButtonText;
        // Global helper variable
        public DialogButtonEvent ActionEvent;
    }
}
