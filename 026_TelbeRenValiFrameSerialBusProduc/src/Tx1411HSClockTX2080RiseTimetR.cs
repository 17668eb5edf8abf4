/*
 * Test 1.4.11, clock 20%-80% rise time; the constructor hands the ID and test value on and sets
 * fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1411HSClockTX2080RiseTimetR : MipiDvdFrameworkProcedure
	{
		public Tx1411HSClockTX2080RiseTimetR(int procedureID)
			: base(procedureID, MipiTestInfoE._1411_HS_Clock_TX_20_80_Rise_Time_tR)
		{
			Name = "1.4.11 HS Clock TX 20%-80% Rise Time (tR)";
			// The limit is text only; at 1 Gbps, where UI is 1 ns, 0.3 UI is 300 ps.
			Description = "20%-80% rise time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps.";

			TableName = @"14112080RiseTimetR";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
