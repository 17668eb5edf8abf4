using System;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Thrown when a request of the automation interface cannot be carried out.
	/// </summary>
	public class VFAutomationException : VFException
	{
		public VFAutomationException(string message) : base(message)
		{
		}

		public VFAutomationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
