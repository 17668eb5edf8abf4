/*
 * Test 1.5.2, clock TCLK-POST after the data lanes return to LP; the constructor hands the ID and
 * test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx152HSExitClkTXTclkPost : MipiDvdFrameworkProcedure
	{
		public Tx152HSExitClkTXTclkPost(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._152_HS_Exit_CLK_TX_TCLK_POST)
		{
			Name = "1.5.2 HS Exit: CLK TX TCLK-POST";
			// The limit is text only; at a UI of 1 ns, 60 ns plus 52 UI is 112 ns.
			Description = "Time that the transmitter shall continue sending HS clock after the last associated Data Lane has transitioned to LP mode. ComplianceTimingMin is based on 60ns+52*UI.";

			TableName = @"152TCLKPOST";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
