namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum AwgModelType
    {
        /// <summary>
        /// M8190A AWG.
        /// </summary>
        [UINameAttribute("M8190A"),
         UserDescriptionAttribute("M8190A AWG.")]
        M8190 = 0x0000,
        
        /// <summary>
        /// M8195A AWG.
        /// </summary>
        [UINameAttribute("M8195A"),
         UserDescriptionAttribute("M8195A AWG.")]
        M8195 = 0x0001,
        
        /// <summary>
        /// M8190A AWG, two channels per module used.
        /// </summary>
        [UINameAttribute("M8190A 2-Channel"),
         UserDescriptionAttribute("M8190A AWG, two channels per module used.")]
        M8190A = 0x0002,
        
        /// <summary>
        /// M9336A AWG.
        /// </summary>
        [UINameAttribute("M9336A"),
         UserDescriptionAttribute("M9336A AWG.")]
        M9336A = 0x0003,
    }
}
