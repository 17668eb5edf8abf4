/*
 * Test 1.4.15, clock TEOT; the constructor hands the ID and test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1415HSExitClkTXTeot : MipiDvdFrameworkProcedure
	{
		public Tx1415HSExitClkTXTeot(int procedureID)
			: base(procedureID, MipiTestInfoE._1415_HS_Exit_CLK_TX_TEOT)
		{
			Name = "1.4.15 HS Exit: CLK TX TEOT";
			// The maximum formula exists only as text here; nothing computes it.
			Description = "Time from start of TCLK-TRAIL period to start of LP-11 state. ComplianceTimingMax is based on 105ns+n*12*UI.";

			TableName = @"1415TEOT";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
