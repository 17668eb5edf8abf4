using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum TestModeType
    {
        [UINameAttribute("Compliance")]
        [UserDescriptionAttribute("All Parameters are fixed")]
        COMpliance = 0,
        [UINameAttribute("Expert Mode")]
        [UserDescriptionAttribute("Parameters can be freely edited")]
        EXPert = 1
    }
}
