using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Settings of a time-domain measurement.
    /// </summary>
    public class VFTimeDomainMeasurementSetup : VFPropertyOwner
    {
        public VFTimeDomainMeasurementSetup(string name)
            : base(name)
        {
        }
    }
}
