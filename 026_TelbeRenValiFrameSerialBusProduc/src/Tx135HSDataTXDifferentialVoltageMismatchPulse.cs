/*
 * Test 1.3.5, differential voltage mismatch between the two pulse states on the data lane; the
 * constructor hands the ID and test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx135HSDataTXDifferentialVoltageMismatchPulse : MipiDvdFrameworkProcedure
	{
		public Tx135HSDataTXDifferentialVoltageMismatchPulse(int procedureID)
			: base(procedureID, MipiTestInfoE._135_HS_Data_TX_Differential_Voltage_Mismatch_Pulse)
		{
			Name = "1.3.5 HS Data TX Differential Voltage Mismatch (Pulse)";
			Description = "VOD mismatch when output is Differential-1 or Differential-0.";

			TableName = @"135DiffeVoltaMismaPulse";

			// Reported as a voltage with exponent 1.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
