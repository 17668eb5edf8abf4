namespace TelbeRen.ValiFrame.Errors
{
    /// <summary>
    /// Detail codes of the ValiFrame drivers, appended to an execution state as its second code.
    /// </summary>
    public enum ValiFrameDriverErrors
    {
        GenericImplementationDetail = 59000
    }
}
