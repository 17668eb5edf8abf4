using System;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// This exception is thrown by the property grid or the user interface to indicate
	/// that a limit was violated.
	/// </summary>
	public class VFOutOfRangeException: VFException {
		/// <summary>
		/// Create an exception with a default message
		/// </summary>
		public VFOutOfRangeException() : base("Out of Range Exception"){
		}
		/// <summary>
		/// Create an exception with message
		/// </summary>
		/// <param name="message"></param>
		public VFOutOfRangeException(string message):base(message) {
		}
		/// <summary>
		/// Creates an exception with a message string and an inner exception
		/// </summary>
		/// <param name="message">message string</param>
		/// <param name="innerException">innerException</param>
		public VFOutOfRangeException(string message,Exception innerException) : base(message,innerException){ 
		}
	}
}
