using System;

namespace TelbeRen.ValiFrame.Log2
{
	/// <summary>
	/// This enumeration represents the severity level of log messages
	/// </summary>
	public enum VFLogSeverityTypeE
	{
		/// <summary>A standard info message.</summary>
		Info = 0,
		/// <summary>Progress info.</summary>
		Progress,
		/// <summary>A warning.</summary>
		Warning,
		/// <summary>A critical error that leads to a failure.</summary>
		Critical,
		/// <summary>An exception.</summary>
		Exception,
		/// <summary>Internal messages (debugging only).</summary>
		Internal
	}

	/// <summary>
	/// Defines the columns that were defined for list views and logs
	/// </summary>
	public enum VFLog2ColumnE
	{
		/// <summary>
		/// Explicit 0, so the members double as column indexes.
		/// </summary>
		Severity = 0,
        Message,
        Date,
        Details
    }
}
