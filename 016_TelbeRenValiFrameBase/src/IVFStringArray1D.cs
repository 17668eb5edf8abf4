/*
 * Defines a minimal one-dimensional string collection with Add returning a success flag, Count and
 * Clear.
 */
#region Usings
#endregion

namespace TelbeRen.ValiFrame.Base
{
	public interface IVFStringArray1D
	{
		bool Add(string str);
        int Count { get; }
        void Clear();
	}
}
