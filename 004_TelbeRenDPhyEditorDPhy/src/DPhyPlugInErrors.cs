namespace TelbeRen.ValiFrame.DPhy
{
    /// <summary>
    /// Error codes of the D-PHY plug-in, appended to an execution state as its first (SCPI style) code.
    /// </summary>
    public enum DPhyPlugInErrors
    {
        EN_ERR_DPHY_MODULE_CONFIGURE = -300
    }
}
