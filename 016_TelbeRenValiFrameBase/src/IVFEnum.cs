/*
 * Exposes the allowed values of an enumeration as a single string.
 */
#region Usings
#endregion

namespace TelbeRen.ValiFrame.Base
{
	public interface IVFEnum
    {
        string AllowedValues { get; }
    }
}
