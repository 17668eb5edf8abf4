/*
 * Marks a macro method that ListMacros leaves out of its table.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	
	[AttributeUsage(AttributeTargets.Method)]
	public class NoDocAttribute : Attribute
	{
		public NoDocAttribute()
		{
		}
	}
}
