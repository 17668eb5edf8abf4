using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum NumberOfDataLanesType
    {
        [UINameAttribute("1 Lane")]
        LANE1 = 1,
        [UINameAttribute("2 Lanes")]
        LANE2 = 2,
        [UINameAttribute("3 Lanes")]
        LANE3 = 3,
        [UINameAttribute("4 Lanes")]
        LANE4 = 4
    }
}
