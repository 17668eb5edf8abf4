using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum SpecVersionType
    {
        [UINameAttribute("1.00")]
        [UserDescriptionAttribute("Specification version 1.00")]
        v1_00 = 0
    }
}
