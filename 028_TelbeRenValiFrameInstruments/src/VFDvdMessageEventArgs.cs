/*
 * Abstract event data for a message-box style prompt. It carries the text, caption, buttons and
 * icon, returns the user's response, and can also request or return a data string and carry a URL.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Instruments
{
    public abstract class VFDvdMessageEventArgs : System.EventArgs
    {
        public abstract string Message { get; set; }
        public abstract DialogResult Response { get; set; }
        public abstract string Caption { get; set; }
        /// <summary>
        /// When true, the handler is expected to fill Data as well as Response.
        /// </summary>
        public abstract bool DataRequired { get; set; }
        public abstract string Data { get; set; }
        public abstract MessageBoxButtons Buttons { get; set; }
        public abstract MessageBoxDefaultButton DefaultButton { get; set; }
        public abstract MessageBoxIcon Icon { get; set; }
        public abstract string Url { get; set; }
    }
}
