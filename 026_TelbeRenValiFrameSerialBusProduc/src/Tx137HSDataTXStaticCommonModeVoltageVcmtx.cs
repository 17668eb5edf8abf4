/*
 * Test 1.3.7, static common-mode voltage on the data lane; the constructor passes the ID and test
 * value on and sets fixed name, table and unit.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx137HSDataTXStaticCommonModeVoltageVcmtx : MipiDvdFrameworkProcedure
	{
		public Tx137HSDataTXStaticCommonModeVoltageVcmtx(int procedureID)
			: base(procedureID, MipiTestInfoE._137_HS_Data_TX_Static_Common_Mode_Voltage_Vcmtx)
		{
			Name = "1.3.7 HS Data TX Static Common Mode Voltage(Vcmtx)";
			Description = "HS transmit static common-mode voltage.";

			TableName = @"137StatiCommoModeVoltaVcmtx";

			// Voltage unit with exponent 1.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
