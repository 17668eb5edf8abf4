/*
 * Test 1.4.12, clock fall time; unlike its neighbours, the display name depends on the framework
 * version passed in.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx1412HSClockTX2080FallTimetF : MipiDvdFrameworkProcedure
	{
		/// <summary>
		/// A null frameworkVersion throws at StartsWith before any field is set. For "3.9.2" the
		/// name reads 80%-20%, and for "4.0" it reads 20%-80%. The description and table stay the
		/// same for both names.
		/// </summary>
		public Tx1412HSClockTX2080FallTimetF(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._1412_HS_Clock_TX_20_80_Fall_Time_tF)
		{
			// A framework version beginning with "3.9" shows the fall time as "80%-20%", like
			// Tx1312HSDataTX2080FallTimetF.
			if (!frameworkVersion.StartsWith("3.9"))
				Name = "1.4.12 HS Clock TX 20%-80% Fall Time (tF)";
			else
				Name = "1.4.12 HS Clock TX 80%-20% Fall Time (tF)";
			Description = "20%-80% fall time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps.";

			TableName = @"14122080FallTimetF";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
