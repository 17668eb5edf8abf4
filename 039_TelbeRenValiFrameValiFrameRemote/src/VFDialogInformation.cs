/*
 * Event data describing a dialog to show (text, image, type, buttons, labels, default result)
 * together with its Form. DialogResult passes straight through to that Form.
 */
using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.ValiFrameRemote
{
    public class VFDialogInformation : EventArgs
    {

        // Message text
        public string DialogText = "";
        public string DialogImage = "";
        public VFDialogE DialogType;
        public MessageBoxButtons Buttons;
        public System.Windows.Forms.Form Dialog;
        public DialogResult DefaultDialogResult = System.Windows.Forms.DialogResult.OK;
        public string[] ButtonText = new string[] { "Ok" };

        /// <summary>
        /// Reads and writes go to Dialog, so assigning Dialog first is required; while it is null,
        /// either accessor throws NullReferenceException.
        /// </summary>
        public DialogResult DialogResult
        {
            
            get
            {
                return Dialog.DialogResult;
            }
            set
            {
                Dialog.DialogResult = value;
            }
        }


    }
}
