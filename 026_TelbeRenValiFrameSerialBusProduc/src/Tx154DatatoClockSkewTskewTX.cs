/*
 * Test 1.5.4, data-to-clock skew at the transmitter; the constructor hands the ID and test value
 * on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx154DatatoClockSkewTskewTX : MipiDvdFrameworkProcedure
	{
		public Tx154DatatoClockSkewTskewTX(int procedureID)
			: base(procedureID, MipiTestInfoE._154_Data_to_Clock_Skew_TSKEW_TX)
		{
			Name = "1.5.4 Data-to-Clock Skew (TSKEW(TX))";
			Description = "Data to Clock Skew [measured at transmitter].";

			TableName = @"154toSkewTSKEW";

			// Time unit with exponent 1.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
