/*
 * Test 1.4.10, clock-lane common-level variation above 450 MHz; the constructor hands the ID and
 * test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1410HSClockTXCommonLevelVariationsAbove450mhzVcmtxHF : MipiDvdFrameworkProcedure
	{
		public Tx1410HSClockTXCommonLevelVariationsAbove450mhzVcmtxHF(int procedureID)
			: base(procedureID, MipiTestInfoE._1410_HS_Clock_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF)
		{
			Name = "1.4.10 HS Clock TX Common-Level Variations Above 450MHz (VCMTX(HF))";
			Description = "Common-level variations above 450MHz.";

			// HF counterpart of the 50-450 MHz table names.
			TableName = @"1410ComLevVarAbo450VCMTXHF";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
