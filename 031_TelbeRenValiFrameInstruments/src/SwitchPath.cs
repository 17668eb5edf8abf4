namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// One switch setting of a switch matrix: the path of switch SwitchNo in slot SlotNo.
    /// </summary>
    public struct SwitchPath
    {
        public int SlotNo;
        public int SwitchNo;
        public int Path;
    }
}
