/*
 * Test 1.3.3, THS-PREPARE plus THS-ZERO on the data lane; the constructor hands the ID and test
 * value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx133HSEntryDataTXThsPrepareThsZero : MipiDvdFrameworkProcedure
	{
		public Tx133HSEntryDataTXThsPrepareThsZero(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._133_HS_Entry_DATA_TX_THS_PREPARE_THS_ZERO)
		{
			Name = "1.3.3 HS Entry: DATA TX THS-PREPARE+THS-ZERO";
			// The limit is text only; at a UI of 1 ns the stated minimum, 145 ns plus 10 UI, comes
			// to 155 ns.
			Description = "THS-PREPARE+Time to drive HS-0 before Sync sequence. ComplianceTimingMin is based on 145ns+10*UI.";

			TableName = @"133THSPREPARETHSZERO";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
