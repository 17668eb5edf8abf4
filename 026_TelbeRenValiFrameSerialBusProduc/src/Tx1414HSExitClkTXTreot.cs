/*
 * Test 1.4.14, clock TREOT; the constructor hands the ID and test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1414HSExitClkTXTreot : MipiDvdFrameworkProcedure
	{
		public Tx1414HSExitClkTXTreot(int procedureID)
			: base(procedureID, MipiTestInfoE._1414_HS_Exit_CLK_TX_TREOT)
		{
			Name = "1.4.14 HS Exit: CLK TX TREOT";
			Description = "30%-85% rise time and fall time";

			TableName = @"1414TREOT";

			// Time unit.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
