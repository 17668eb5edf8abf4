/*
 * Test 1.4.4, clock-lane VOD of the zero pulse; it shares the plain VOD description but has its
 * own test value.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx144HSClockTXDifferentialVoltageVod0Pulse : MipiDvdFrameworkProcedure
	{
		public Tx144HSClockTXDifferentialVoltageVod0Pulse(int procedureID)
			: base(procedureID, MipiTestInfoE._144_HS_Clock_TX_Differential_Voltage_VOD0_Pulse)
		{
			Name = "1.4.4 HS Clock TX Differential Voltage(VOD0 Pulse)";
			Description = "HS clock transmitter differential voltage.";

			// Its own table beside the plain VOD table.
			TableName = @"144DiffeVoltaVOD0Pulse";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
