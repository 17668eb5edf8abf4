// Stands in for the compliance application's remote API (not served): a prompt of the application
// (message box or data input) as the client receives it; the client sets Response (and Data).
using System;
using System.Windows.Forms;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    [Serializable]
    public class MessageEventArgs : EventArgs
    {
        public string Caption { get; set; }
        public string Message { get; set; }
        public string Url { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxDefaultButton DefaultButton { get; set; }
        public MessageBoxIcon Icon { get; set; }
        /// <summary>True for a data input prompt, answered in Data.</summary>
        public bool DataRequired { get; set; }
        public string Data { get; set; }
        public DialogResult Response { get; set; }
    }
}
