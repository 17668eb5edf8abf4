/*
 * Test 1.3.4, VOD of the one pulse on the data lane; it shares the plain VOD description but has
 * its own test value.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx134HSDataTXDifferentialVoltageVod1Pulse : MipiDvdFrameworkProcedure
	{
		public Tx134HSDataTXDifferentialVoltageVod1Pulse(int procedureID)
			: base(procedureID, MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD1_Pulse)
		{
			Name = "1.3.4 HS Data TX Differential Voltage(VOD1 Pulse)";
			Description = "HS transmit differential voltage.";

			// Its own table, apart from the zero-pulse table.
			TableName = @"134DiffeVoltaVOD1Pulse";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
