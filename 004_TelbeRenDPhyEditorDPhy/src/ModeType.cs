namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum ModeType
    {
        /// <summary>
        /// Low power mode.
        /// </summary>
        [UINameAttribute("Low Power"),
         UserDescriptionAttribute("Low power mode.")]
        LPower = 0x0000,
        
        /// <summary>
        /// High speed mode.
        /// </summary>
        [UINameAttribute("High Speed"),
         UserDescriptionAttribute("High speed mode.")]
        HSpeed = 0x0001,
        
        /// <summary>
        /// Low power and high speed mode.
        /// </summary>
        [UINameAttribute("Both"),
         UserDescriptionAttribute("Low power and high speed mode.")]
        BOTH = 0x0002,
    }
}
