/*
 * Test 1.4.9, clock-lane common-level variation between 50 and 450 MHz; the constructor hands the
 * ID and test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx149HSClockTXCommonLevelVariationsBetween50450mhzVcmtxLF : MipiDvdFrameworkProcedure
	{
		public Tx149HSClockTXCommonLevelVariationsBetween50450mhzVcmtxLF(int procedureID)
			: base(procedureID, MipiTestInfoE._149_HS_Clock_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF)
		{
			Name = "1.4.9 HS Clock TX Common-Level Variations Between 50-450MHz (VCMTX(LF))";
			Description = "Common-level variation between 50-450MHz.";

			// Only the 149 prefix separates this table name from the data-lane one.
			TableName = @"149ComLevVarBet50450VCMTXLF";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
