namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Function type that maps (index + f(index)) to a value
    /// </summary>
    public delegate double ShiftedIndex(double index);
}
