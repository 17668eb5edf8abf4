using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// Holds product name and version information.
	/// </summary>
	public static class VFProductInformation {
		// Product name
		public const string ProductName = "N5990A Test Automation Software Platform";
		/// <summary>
		/// This short name is a compile-time constant, so other assemblies embed the value itself.
		/// </summary>
		public const string ShortProductName = "ValiFrame";
		/// <summary>
		/// Latest ValiFrame Version, use this in your program by calling VFProductInformation.ValiFrameVersion
		/// </summary>
		public static VFVersion ValiFrameVersion = new VFVersion(2,23,System.DateTime.Now,"");
	}
}
