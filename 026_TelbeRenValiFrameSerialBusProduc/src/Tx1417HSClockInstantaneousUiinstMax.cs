/*
 * Test 1.4.17, maximum instantaneous UI of the HS clock; the constructor hands the ID and test
 * value on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1417HSClockInstantaneousUiinstMax : MipiDvdFrameworkProcedure
	{
		public Tx1417HSClockInstantaneousUiinstMax(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._1417_HS_Clock_Instantaneous_UIinst_Max)
		{
			Name = "1.4.17 HS Clock Instantaneous (UIinst)(Max)";
			Description = "Maximum UI instantaneous of HS Clock.";

			// Paired with the Min variant, each with its own table.
			TableName = @"1417InstantaneousUIinstMax";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
