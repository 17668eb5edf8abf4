/*
 * Test 1.4.8, clock-lane common-mode mismatch; the constructor hands the ID and test value on and
 * sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx148HSClockTXVcmtxMismatch : MipiDvdFrameworkProcedure
	{
		public Tx148HSClockTXVcmtxMismatch(int procedureID)
			: base(procedureID, MipiTestInfoE._148_HS_Clock_TX_Vcmtx_Mismatch)
		{
			Name = "1.4.8 HS Clock TX Vcmtx Mismatch";
			Description = "VCMTX mismatch when output is Differential-1 or Differential-0.";

			TableName = @"148VcmtxMismatch";

			// Reported as a voltage.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
