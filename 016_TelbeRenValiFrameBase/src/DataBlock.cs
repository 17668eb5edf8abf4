namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// A named block of a DataSequence with its descriptions and lengths.
	/// </summary>
	public struct DataBlock
	{
		public string Name;
		public int TotalLength;
		public int OriginalLength;
		public DataBlockDescription[] Descriptions;
	}
}
