#region Usings
#endregion

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Interface definition for ValiFrame parameter objects.
	/// </summary>

	public interface IVFObject
	{
		#region Properties
        string Name { get; set; }
		#endregion

        /// <summary>
        /// Sets the object from text; the bool result reports whether the text was accepted.
        /// </summary>
        bool FromString(string str);
    }
}
