namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Symbol coding of the pattern data of a sequence. NORMal means no coding. The names reach
    /// the instrument in upper case.
    /// </summary>
    public enum PatternEncodingE
    {
        NORMal,
        ENC_8B10B,
        ENC_130B,
        ENC_130B_HYBRID
    }
}
