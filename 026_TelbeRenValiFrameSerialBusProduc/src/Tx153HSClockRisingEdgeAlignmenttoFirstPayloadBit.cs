/*
 * Test 1.5.3, clock rising edge aligned to the first payload bit; the constructor hands the ID and
 * test value on and sets fixed fields.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class Tx153HSClockRisingEdgeAlignmenttoFirstPayloadBit : MipiDvdFrameworkProcedure
	{
		public Tx153HSClockRisingEdgeAlignmenttoFirstPayloadBit(int procedureID)
			: base(procedureID, MipiTestInfoE._153_HS_Clock_Rising_Edge_Alignment_to_First_Payload_Bit)
		{
			Name = "1.5.3 HS Clock Rising Edge Alignment to First Payload Bit";
			// By this text, 0 is the passing value, and anything else means no rising edge was
			// seen in the first payload bit.
			Description = "Test will pass when there is a rising edge during the first payload bit. 'First Payload Bit Alignment' will be set to '0' ONLY when a rising edge is detected during the first payload bit.";

			TableName = @"153RisiEdgeAligtoFirsPaylBit";

			// No unit, because the result is a flag and not a time or voltage.
			Unit = UnitType.NoUnit;
			Exponent = 1;
		}
	}
}
