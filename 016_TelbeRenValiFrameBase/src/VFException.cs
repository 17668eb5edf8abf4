using System;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Base of the ValiFrame exceptions.
	/// </summary>
	public class VFException : Exception
	{
		public VFException(string message) : base(message)
		{
		}

		public VFException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
