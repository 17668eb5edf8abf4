/*
 * Test 1.4.6, clock-lane single-ended output high voltage from the pulse; the constructor hands
 * the ID and test value on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx146HSClockTXSingleEndedOutputHighVoltageVohhsPulse : MipiDvdFrameworkProcedure
	{
		public Tx146HSClockTXSingleEndedOutputHighVoltageVohhsPulse(int procedureID)
			: base(procedureID, MipiTestInfoE._146_HS_Clock_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse)
		{
			Name = "1.4.6 HS Clock TX Single Ended Output High Voltage(VOHHS Pulse)";
			Description = "HS Single Ended output high voltage.";

			// Abbreviated table name with the 146 prefix.
			TableName = @"146SinEndOutHigVolVOHHSPul";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
