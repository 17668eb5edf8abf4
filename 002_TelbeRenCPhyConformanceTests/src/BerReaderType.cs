using Agilent.SeriesM80XX.Api;
using System.CodeDom.Compiler;
using System.Reflection;

namespace TelbeRen.CPhyConformanceTests
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
    public enum BerReaderType
    {
        [UINameAttribute("Offline BER Reader")]
        [UserDescriptionAttribute("Offline BER reader interface")]
        OFFline = 0,
        [UINameAttribute("Custom BER Reader")]
        [UserDescriptionAttribute("Custom BER reader interface")]
        CUStom = 1
    }
}
