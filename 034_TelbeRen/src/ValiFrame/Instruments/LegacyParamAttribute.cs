/*
 * Marks a macro parameter that ListMacros leaves out of the listed signature.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	
	[AttributeUsage(AttributeTargets.Parameter)]
	public class LegacyParamAttribute : Attribute
	{
		public LegacyParamAttribute()
		{
		}
	}
}
