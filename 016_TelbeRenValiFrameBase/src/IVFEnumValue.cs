/*
 * Lets an enumerated value convert to and from text or VFGenericEnum, list all of its choices and
 * the visible ones, and raise ValueChanged.
 */
#region Usings
using System;
#endregion

namespace TelbeRen.ValiFrame.Base
{
	public interface IVFEnumValue
	{
		event EventHandler ValueChanged;
		string[] GetEnumValues();
		new string ToString();

        string GetDefaultValue();
		VFGenericEnum ToVFGenericEnum();
		void ParseStringValue(string value);
		bool FromString(string str);
		bool FromVFGenericEnum(VFGenericEnum genEnum);
		string[] GetVisibleEnumValues();
	}
}
