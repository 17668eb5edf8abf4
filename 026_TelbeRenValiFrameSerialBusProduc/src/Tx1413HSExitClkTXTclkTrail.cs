/*
 * Test 1.4.13, clock TCLK-TRAIL; the constructor hands the ID and test value on and sets fixed
 * fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1413HSExitClkTXTclkTrail : MipiDvdFrameworkProcedure
	{
		public Tx1413HSExitClkTXTclkTrail(int procedureID)
			: base(procedureID, MipiTestInfoE._1413_HS_Exit_CLK_TX_TCLK_TRAIL)
		{
			Name = "1.4.13 HS Exit: CLK TX TCLK-TRAIL";
			Description = "Time to drive HS differential state after last payload clock bit of HS transmission burst.";

			TableName = @"1413TCLKTRAIL";

			// Time unit with exponent 1.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
