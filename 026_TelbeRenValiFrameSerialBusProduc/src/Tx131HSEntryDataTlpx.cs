/*
 * Test 1.3.1, TLPX on the data lane; the constructor hands the ID and test value on and fills in
 * fixed settings.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx131HSEntryDataTlpx : MipiDvdFrameworkProcedure
	{
		public Tx131HSEntryDataTlpx(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._131_HS_Entry_DATA_TLPX)
		{
			Name = "1.3.1 HS Entry: DATA TLPX";
			Description = "Length of any Low-Power state period.";

			// The table name starts with the test number, 131.
			TableName = @"131TLPX";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
