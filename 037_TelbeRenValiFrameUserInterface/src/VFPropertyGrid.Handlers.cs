using System;
using System.Reflection;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Subscription of the grid to the ValueChanged events of the shown parameters.
	/// </summary>
	public partial class VFPropertyGrid
	{
		#region Private methods

		/// <summary>
		/// Subscribes OnValueChanged to the ValueChanged event of every item that has one. The
		/// event is declared by each VFParameter type on its own, so it is found by name.
		/// </summary>
		private void AttachValueChangedHandlers(VFObjectListForPropertyGrid objectList)
		{
			foreach (object item in objectList)
			{
				EventInfo valueChanged = item.GetType().GetEvent("ValueChanged");
				if (valueChanged != null)
				{
					valueChanged.AddEventHandler(item, new EventHandler(OnValueChanged));
				}
			}
		}

		/// <summary>
		/// Removes the subscriptions made by AttachValueChangedHandlers.
		/// </summary>
		private void DetachValueChangedHandlers(VFObjectListForPropertyGrid objectList)
		{
			foreach (object item in objectList)
			{
				EventInfo valueChanged = item.GetType().GetEvent("ValueChanged");
				if (valueChanged != null)
				{
					valueChanged.RemoveEventHandler(item, new EventHandler(OnValueChanged));
				}
			}
		}

		#endregion
	}
}
