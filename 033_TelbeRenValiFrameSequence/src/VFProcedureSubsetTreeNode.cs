namespace TelbeRen.ValiFrame.Sequence
{
}
