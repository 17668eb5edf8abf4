/*
 * Defines the V_IDTL sensitivity procedure through its constructor only, so all sweep, level and
 * result behaviour is inherited from MipiVoltageMeasurementProcedure.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class HsVidtlSensitivityProcedure : MipiVoltageMeasurementProcedure
    {
        protected VFValue m_HsAmplitudeValue = new VFValue("V_OD", 0.14, -2.0, 2.0, UnitType.Voltage);

        public HsVidtlSensitivityProcedure(int procedureID, MipiChannelE testedChannel)
            : base(procedureID, testedChannel, "V_IDTL")
        {
            base.Name = "Test 2.2.3 V_IDTL Sensitivity";
            Description = "This procedure test the HS Differential Input Low Voltage Sensitivity.";
            // The table name is fixed at construction from the parameter and channel names.
            TableName = m_ParameterName + "_" + ChannelName;
        }
    }
}
