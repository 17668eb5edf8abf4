/*
 * Test 1.3.6, single-ended HS output high voltage from the pulse measurement on the data lane; the
 * constructor hands the ID and test value on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx136HSDataTXSingleEndedOutputHighVoltageVohhsPulse : MipiDvdFrameworkProcedure
	{
		public Tx136HSDataTXSingleEndedOutputHighVoltageVohhsPulse(int procedureID)
			: base(procedureID, MipiTestInfoE._136_HS_Data_TX_Single_Ended_Output_High_Voltage_VOHHS_Pulse)
		{
			Name = "1.3.6 HS Data TX Single Ended Output High Voltage(VOHHS Pulse)";
			Description = "HS Single Ended output high voltage.";

			// The table name is an abbreviated form of the test title.
			TableName = @"136SinEndOutHigVolVOHHSPul";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
