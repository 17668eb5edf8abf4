/*
 * Test 1.4.2, clock TCLK-PREPARE; the constructor hands the ID and test value on and sets fixed
 * fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx142HSEntryClkTXTclkPrepare : MipiDvdFrameworkProcedure
	{
		public Tx142HSEntryClkTXTclkPrepare(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._142_HS_Entry_CLK_TX_TCLK_PREPARE)
		{
			Name = "1.4.2 HS Entry: CLK TX TCLK-PREPARE";
			Description = "Time to drive LP-00 to prepare for HS clock transmission.";

			TableName = @"142TCLKPREPARE";

			// Time unit with exponent 1.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
