namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Content of a C-PHY sequence block description: HS data, one of the eight LP wire states
	/// (wires A, B, C) or a PRBS loop. The names are parsed from pattern strings, so keep them.
	/// </summary>
	public enum CPhyDataTypeE
	{
		HS0,
		LP000,
		LP001,
		LP010,
		LP011,
		LP100,
		LP101,
		LP110,
		LP111,
		PRBS9,
		PRBS11,
		PRBS18,
	}
}
