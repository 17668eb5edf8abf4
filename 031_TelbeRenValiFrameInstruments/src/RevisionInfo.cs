namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Instrument revisions a driver accepts for one model. An empty Model applies to any model.
    /// </summary>
    public class RevisionInfo
    {
        public string Model;
        public string[] SupportedRevisions;
    }
}
