namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Icons of VFBaseIconCollection. The order is the image index in IconsAsImageList.
	/// </summary>
	public enum BaseIconType
	{
		/// <summary>
		/// Symbol of the ValiFrame windows.
		/// </summary>
		Eye
	}
}
