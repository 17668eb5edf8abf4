using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum AwgModelType
    {
        [UINameAttribute("M8190A")]
        [UserDescriptionAttribute("M8190A AWG Model")]
        M8190 = 0,
        [UINameAttribute("M8195A")]
        [UserDescriptionAttribute("M8195A AWG Model")]
        M8195 = 1
    }
}
