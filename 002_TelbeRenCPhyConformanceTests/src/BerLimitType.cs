using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum BerLimitType
    {
        [UINameAttribute("10e-6")]
        [UserDescriptionAttribute("")]
        _1_06 = 0,
        [UINameAttribute("10e-7")]
        [UserDescriptionAttribute("")]
        _1_07 = 1,
        [UINameAttribute("10e-8")]
        [UserDescriptionAttribute("")]
        _1_08 = 2,
        [UINameAttribute("10e-9")]
        [UserDescriptionAttribute("")]
        _1_09 = 3,
        [UINameAttribute("10e-10")]
        [UserDescriptionAttribute("")]
        _1_10 = 4,
        [UINameAttribute("10e-11")]
        [UserDescriptionAttribute("")]
        _1_11 = 5,
        [UINameAttribute("10e-12")]
        [UserDescriptionAttribute("")]
        _1_12 = 6
    }
}
