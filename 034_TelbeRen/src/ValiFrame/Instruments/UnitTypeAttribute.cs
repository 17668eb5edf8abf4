/*
 * Gives a double or decimal macro parameter a unit that is used when parsing and listing; the
 * parameterless form selects duration.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	
	[AttributeUsage(AttributeTargets.Parameter)]
	public class UnitTypeAttribute : Attribute
	{
		public MacroUnitTypeE UnitType;
	
		public UnitTypeAttribute(MacroUnitTypeE unitType)
		{
			UnitType = unitType;
		}
		public UnitTypeAttribute()
		{
		    UnitType = MacroUnitTypeE.duration;
		}
	}
}
