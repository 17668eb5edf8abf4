/*
 * Declares a callback signature that passes a sender and a text description of a status change.
 */
namespace TelbeRen.ValiFrame.UserInterface
{
    public delegate void StatusChangedHandler(object sender, string description);
}
