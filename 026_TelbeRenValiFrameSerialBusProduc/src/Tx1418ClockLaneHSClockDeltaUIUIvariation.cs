/*
 * Test 1.4.18, clock-lane delta UI; the constructor hands the ID and test value on and sets fixed
 * fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1418ClockLaneHSClockDeltaUIUIvariation : MipiDvdFrameworkProcedure
	{
		public Tx1418ClockLaneHSClockDeltaUIUIvariation(int procedureID)
			: base(procedureID, MipiTestInfoE._1418_Clock_Lane_HS_Clock_Delta_UI_UI_variation)
		{
			Name = "1.4.18 Clock Lane HS Clock Delta UI (UI variation)";
			Description = "Clock Lane HS Clock Delta UI";

			TableName = @"1418LaneDeltaUIUIvariation";

			// Reported as a time with exponent 1.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
