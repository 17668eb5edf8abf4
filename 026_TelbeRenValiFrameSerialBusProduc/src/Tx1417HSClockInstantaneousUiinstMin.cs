/*
 * Test 1.4.17, minimum instantaneous UI of the HS clock; the constructor hands the ID and test
 * value on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1417HSClockInstantaneousUiinstMin : MipiDvdFrameworkProcedure
	{
		public Tx1417HSClockInstantaneousUiinstMin(int procedureID)
			: base(procedureID, MipiTestInfoE._1417_HS_Clock_Instantaneous_UIinst_Min)
		{
			Name = "1.4.17 HS Clock Instantaneous (UIinst)(Min)";
			Description = "Minimum UI instantaneous (Min) of HS Clock.";

			// Separate table from the Max variant.
			TableName = @"1417InstantaneousUIinstMin";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
