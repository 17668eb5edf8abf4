/*
 * Test 1.4.7, clock-lane static common-mode voltage; the constructor hands the ID and test value
 * on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx147HSClockTXStaticCommonModeVoltageVcmtx : MipiDvdFrameworkProcedure
	{
		public Tx147HSClockTXStaticCommonModeVoltageVcmtx(int procedureID)
			: base(procedureID, MipiTestInfoE._147_HS_Clock_TX_Static_Common_Mode_Voltage_Vcmtx)
		{
			Name = "1.4.7 HS Clock TX Static Common Mode Voltage(Vcmtx)";
			Description = "HS transmit static common-mode voltage for Clock.";

			// The table name matches 1.3.7 except for the number prefix.
			TableName = @"147StatiCommoModeVoltaVcmtx";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
