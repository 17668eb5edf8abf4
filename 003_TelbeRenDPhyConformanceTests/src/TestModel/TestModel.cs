/*
 * Sets the D-PHY plug-in kind and assembly name on the framework test model and changes nothing
 * else.
 */
#region Using directives
#endregion

namespace TelbeRen.DPhyConformanceTests.TestModel
{
    public class TestModel : ConformanceTestsPlugInFramework.TestModel.TestModel
    {
        public TestModel() : base()
        {
            m_PlugInKind   = "MIPI D-PHY CTS";
            m_AssemblyName = "TelbeRen.DPhyConformanceTests";
        }

    }
}
