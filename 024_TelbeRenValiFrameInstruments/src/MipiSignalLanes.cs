namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Lane selections of the D-PHY editor; DPhyEditor sends the names as they are.
    /// </summary>
    public enum MipiSignalLanes
    {
        dphLaneAll,
        dphLaneAllData,
        dphLaneClock,
        dphLaneData0,
        dphLaneData1,
        dphLaneData2,
        dphLaneData3
    }
}
