/*
 * Test 1.3.16, THS-EXIT on the data lane; the constructor passes its ID and test value to the base
 * class and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1316HSExitDataTXThsExit : MipiDvdFrameworkProcedure
	{
		public Tx1316HSExitDataTXThsExit(int procedureID)
			: base(procedureID, MipiTestInfoE._1316_HS_Exit_DATA_TX_THS_EXIT)
		{
			Name = "1.3.16 HS Exit: DATA TX THS-EXIT";
			Description = "Time to drive LP-11 after HS burst.";

			TableName = @"1316THSEXIT";

			// Time unit with exponent 1.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
