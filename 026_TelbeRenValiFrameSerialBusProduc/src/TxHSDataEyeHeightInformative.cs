/*
 * Informative HS data eye height, with no test number in its name; the constructor hands the ID
 * and test value on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class TxHSDataEyeHeightInformative : MipiDvdFrameworkProcedure
	{
		public TxHSDataEyeHeightInformative(int procedureID)
			: base(procedureID, MipiTestInfoE.HS_Data_Eye_Height_Informative)
		{
			Name = "HS Data Eye Height (Informative)";
			Description = "HS Data Eye Height";

			TableName = @"EyeHeightInformative";

			// Voltage, since the eye height is vertical.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}
}
