namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// One entry of a DataBlock: a state or data type, how often it is repeated (Number) and its
	/// data (HS data or the PRBS seed).
	/// </summary>
	public struct DataBlockDescription
	{
		public CPhyDataTypeE DescriptionType;
		public int Number;
		public string Data;
	}
}
