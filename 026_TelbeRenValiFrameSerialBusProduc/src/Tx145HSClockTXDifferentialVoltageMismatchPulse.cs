/*
 * Test 1.4.5, clock-lane differential voltage mismatch; the constructor hands the ID and test
 * value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx145HSClockTXDifferentialVoltageMismatchPulse : MipiDvdFrameworkProcedure
	{
		public Tx145HSClockTXDifferentialVoltageMismatchPulse(int procedureID)
			: base(procedureID, MipiTestInfoE._145_HS_Clock_TX_Differential_Voltage_Mismatch_Pulse)
		{
			Name = "1.4.5 HS Clock TX Differential Voltage Mismatch (Pulse)";
			Description = "VOD mismatch when output is Differential-1 or Differential-0.";

			// Same table name text as the data-lane 1.3.5 test, apart from the number prefix.
			TableName = @"145DiffeVoltaMismaPulse";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
