using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum NumberOfAwgsType
    {
        [UINameAttribute("1 AWG")]
        AWG1 = 1,
        [UINameAttribute("2 AWGs")]
        AWG2 = 2,
        [UINameAttribute("3 AWGs")]
        AWG3 = 3
    }
}
