/*
 * Declares the handler signature for name-change notifications, taking a sender and EventArgs.
 */
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public delegate void NameChangedEventHandler(object sender, EventArgs e);
}
