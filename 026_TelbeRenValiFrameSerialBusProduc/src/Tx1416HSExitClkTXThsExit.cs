/*
 * Test 1.4.16, THS-EXIT on the clock lane; its description matches the data-lane test 1.3.16, but
 * its test value and table differ.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1416HSExitClkTXThsExit : MipiDvdFrameworkProcedure
	{
		public Tx1416HSExitClkTXThsExit(int procedureID)
			: base(procedureID, MipiTestInfoE._1416_HS_Exit_CLK_TX_THS_EXIT)
		{
			Name = "1.4.16 HS Exit: CLK TX THS-EXIT";
			Description = "Time to drive LP-11 after HS burst.";

			TableName = @"1416THSEXIT";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
