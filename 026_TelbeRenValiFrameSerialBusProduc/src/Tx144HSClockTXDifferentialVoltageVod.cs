/*
 * Test 1.4.4, clock-lane differential voltage VOD; the constructor hands the ID and test value on
 * and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx144HSClockTXDifferentialVoltageVod : MipiDvdFrameworkProcedure
	{
		public Tx144HSClockTXDifferentialVoltageVod(int procedureID)
			: base(procedureID, MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD)
		{
			Name = "1.4.4 HS Clock TX Differential Voltage(VOD)";
			Description = "HS clock transmitter differential voltage.";

			TableName = @"144DifferentialVoltageVOD";

			// Voltage unit with exponent 1.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
