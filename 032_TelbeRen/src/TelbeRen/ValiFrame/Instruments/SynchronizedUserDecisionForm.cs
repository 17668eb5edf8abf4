/*
 * Button identities a decision dialog reports through the DialogButtonEvent callback.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    // Represented buttons
    public enum ButtonE
    {
        Cancel = 0,
        Green = 1,
        Red = 2,
        Back = 3
    };

    public delegate void DialogButtonEvent(ButtonE button);
}
