/*
 * Test 1.4.1, clock-lane TLPX; same description as the data-lane 1.3.1 test, but with its own test
 * value and table.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx141HSEntryClkTXTlpx : MipiDvdFrameworkProcedure
	{
		public Tx141HSEntryClkTXTlpx(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._141_HS_Entry_CLK_TX_TLPX)
		{
			Name = "1.4.1 HS Entry: CLK TX TLPX";
			Description = "Length of any Low-Power state period.";

			TableName = @"141TLPX";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
