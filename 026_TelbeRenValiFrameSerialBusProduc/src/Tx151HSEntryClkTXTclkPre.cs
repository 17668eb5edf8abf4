/*
 * Test 1.5.1, clock TCLK-PRE before the data lanes switch; the constructor hands the ID and test
 * value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx151HSEntryClkTXTclkPre : MipiDvdFrameworkProcedure
	{
		public Tx151HSEntryClkTXTclkPre(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._151_HS_Entry_CLK_TX_TCLK_PRE)
		{
			Name = "1.5.1 HS Entry: CLK TX TCLK-PRE";
			// The limit is text only; at a UI of 1 ns, 8 UI is 8 ns.
			Description = "Time that the HS clock shall be driven prior to any associated Data Lane beginning the transition time from LP to HS mode. ComplianceTimingMin is based on 8*UI.";

			TableName = @"151TCLKPRE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
