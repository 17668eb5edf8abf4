namespace TelbeRen.DPhyConformanceTests
{
    using Agilent.SeriesM80XX.Api;
    using System.CodeDom.Compiler;
    using System.Reflection;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public enum PatternModeType
    {
        [UINameAttribute("Compliance Pattern")]
        [UserDescriptionAttribute("Compliance Patter")]
        COMpliance = 0,
        [UINameAttribute("Frame (Sequence)")]
        [UserDescriptionAttribute("Frame (Sequence)")]
        FRAme = 1,
        [UINameAttribute("Frame, Continous Clock")]
        [UserDescriptionAttribute("Frame, Continous Clock")]
        FRContinous = 2
    }
}
