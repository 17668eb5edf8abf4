/*
 * Marks a method as a macro for MacroInvoker; a null MacroName makes the method's own name the
 * macro name.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	
	[AttributeUsage(AttributeTargets.Method)]
	public class MacroAttribute : Attribute
	{
		public string MacroName = null;
	
		public MacroAttribute(string macroName)
		{
		    MacroName = macroName;
		}
		public MacroAttribute()
		{
		    MacroName = null;
		}
	}
}
