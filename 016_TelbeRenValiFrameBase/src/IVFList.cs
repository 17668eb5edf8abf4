/*
 * Lets a list value convert to and from text or VFGenericList, report its default and raise
 * ValueChanged.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	public interface IVFList
	{
		event EventHandler ValueChanged;

		new string ToString();

        string GetDefaultValue();
		VFGenericList ToVFGenericList();
		bool FromString(string str);
		bool FromVFGenericList(VFGenericList genList);
	}
}
