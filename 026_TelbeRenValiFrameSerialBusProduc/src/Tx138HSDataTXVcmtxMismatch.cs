/*
 * Test 1.3.8, common-mode voltage mismatch on the data lane; the constructor hands the ID and test
 * value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx138HSDataTXVcmtxMismatch : MipiDvdFrameworkProcedure
	{
		public Tx138HSDataTXVcmtxMismatch(int procedureID)
			: base(procedureID, MipiTestInfoE._138_HS_Data_TX_Vcmtx_Mismatch)
		{
			Name = "1.3.8 HS Data TX Vcmtx Mismatch";
			Description = "VCMTX mismatch when output is Differential-1 or Differential-0.";

			TableName = @"138VcmtxMismatch";

			// Reported as a voltage.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
