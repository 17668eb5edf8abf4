namespace TelbeRen.DPhyConformanceTests
{
    using Agilent.SeriesM80XX.Api;
    using System.CodeDom.Compiler;
    using System.Reflection;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public enum SpecVersionType
    {
        [UINameAttribute("1.00")]
        [UserDescriptionAttribute("Specification version 1.00")]
        v1_00 = 0,
        [UINameAttribute("1.10")]
        [UserDescriptionAttribute("Specification version 1.10")]
        v1_10 = 1,
        [UINameAttribute("1.20")]
        [UserDescriptionAttribute("Specification version 1.20")]
        v1_20 = 2
    }
}
