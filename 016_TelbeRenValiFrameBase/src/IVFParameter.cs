/*
 * Lets callers get and set a parameter's value as text, compare it with its default or reset it,
 * and read its allowed values and visibility.
 */
#region Usings
#endregion

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Interface definition for ValiFrame parameter objects.
	/// </summary>

	public interface IVFParameter
	{
		#region Properties

		string Name { get; set; }
		string StringValue { get; set; }
		string Description { get; }
		string Category { get; }

		bool IsDefaultValue { get; }
		string StringDefault { get; }
		void SetToDefault();
		string[] AllowedValues { get; }
		VFVisibilityE Visibility { get; }

        #endregion Properties
    }
}
