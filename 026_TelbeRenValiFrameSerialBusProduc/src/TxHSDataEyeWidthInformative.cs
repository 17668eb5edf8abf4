/*
 * Informative HS data eye width, with no test number; the constructor hands the ID and test value
 * on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class TxHSDataEyeWidthInformative : MipiDvdFrameworkProcedure
	{
		public TxHSDataEyeWidthInformative(int procedureID)
			: base(procedureID, MipiTestInfoE.HS_Data_Eye_Width_Informative)
		{
			Name = "HS Data Eye Width (Informative)";
			Description = "HS Data Eye Width.";

			TableName = @"EyeWidthInformative";

			// Time, since the eye width is horizontal.
			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
