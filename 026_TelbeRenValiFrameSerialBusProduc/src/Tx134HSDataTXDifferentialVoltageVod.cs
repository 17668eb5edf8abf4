/*
 * Test 1.3.4, HS differential voltage VOD on the data lane; the constructor hands the ID and test
 * value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx134HSDataTXDifferentialVoltageVod : MipiDvdFrameworkProcedure
	{
		public Tx134HSDataTXDifferentialVoltageVod(int procedureID)
			: base(procedureID, MipiTestInfoE._134_HS_Data_TX_Differential_Voltage_VOD)
		{
			Name = "1.3.4 HS Data TX Differential Voltage(VOD)";
			Description = "HS transmit differential voltage.";

			TableName = @"134DifferentialVoltageVOD";

			// Voltage unit, unlike the timing tests.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
