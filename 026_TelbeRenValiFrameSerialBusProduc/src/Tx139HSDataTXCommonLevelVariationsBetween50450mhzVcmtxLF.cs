/*
 * Test 1.3.9, common-level variation between 50 and 450 MHz on the data lane; the constructor
 * hands the ID and test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx139HSDataTXCommonLevelVariationsBetween50450mhzVcmtxLF : MipiDvdFrameworkProcedure
	{
		public Tx139HSDataTXCommonLevelVariationsBetween50450mhzVcmtxLF(int procedureID)
			: base(procedureID, MipiTestInfoE._139_HS_Data_TX_Common_Level_Variations_Between_50_450MHz_VCMTX_LF)
		{
			Name = "1.3.9 HS Data TX Common-Level Variations Between 50-450MHz (VCMTX(LF))";
			Description = "Common-level variation between 50-450MHz.";

			// The abbreviated table name keeps the 50-450 band and the LF suffix.
			TableName = @"139ComLevVarBet50450VCMTXLF";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
