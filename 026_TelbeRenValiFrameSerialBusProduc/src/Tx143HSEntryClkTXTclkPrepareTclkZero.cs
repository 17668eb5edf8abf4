/*
 * Test 1.4.3, clock TCLK-PREPARE plus TCLK-ZERO; the constructor hands the ID and test value on
 * and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx143HSEntryClkTXTclkPrepareTclkZero : MipiDvdFrameworkProcedure
	{
		public Tx143HSEntryClkTXTclkPrepareTclkZero(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._143_HS_Entry_CLK_TX_TCLK_PREPARE_TCLK_ZERO)
		{
			Name = "1.4.3 HS Entry: CLK TX TCLK-PREPARE+TCLK-ZERO";
			Description = "TCLK-PREPARE + Time for lead HS-0 drive period before starting Clock.";

			// The table name joins both interval names.
			TableName = @"143TCLKPREPARETCLKZERO";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
