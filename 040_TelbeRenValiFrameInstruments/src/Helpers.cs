/*
 * Defines a three-value binary type enum and an instrument record of five strings.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public enum IEEEBinaryType { BinaryType_UI1, BinaryType_I1, BinaryType_I2 };

    /// <summary>
    /// Being a struct, assignments copy all fields rather than sharing one object.
    /// </summary>
    public struct Instrument
    {
        public string VisaAddress;
        public string Model;
        public string Company;
        public string SerialNumber;
        public string Firmware;
    }
}
