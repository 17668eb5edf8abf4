/*
 * Test 1.3.2, THS-PREPARE on the data lane; the constructor hands the ID and test value on and
 * sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx132HSEntryDataTXThsPrepare : MipiDvdFrameworkProcedure
	{
		public Tx132HSEntryDataTXThsPrepare(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._132_HS_Entry_DATA_TX_THS_PREPARE)
		{
			Name = "1.3.2 HS Entry: DATA TX THS-PREPARE";
			// The limits exist only as text; at a UI of 1 ns the stated minimum and maximum are 44
			// ns and 91 ns.
			Description = "Time to drive LP-00 to prepare for HS Transmission. ComplianceTimingMin is based on 40ns+4*UI. ComplianceTimingMax is based on 85ns+6*UI.";

			TableName = @"132THSPREPARE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
