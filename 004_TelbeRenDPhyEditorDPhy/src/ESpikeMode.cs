namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum ESpikeMode
    {
        /// <summary>
        /// No e-spike.
        /// </summary>
        [UINameAttribute("Off"),
         UserDescriptionAttribute("No e-spike.")]
        OFF = 0x0000,
        
        /// <summary>
        /// E-spike at the high levels.
        /// </summary>
        [UINameAttribute("High Levels"),
         UserDescriptionAttribute("E-spike at the high levels.")]
        HLEVels = 0x0001,
        
        /// <summary>
        /// E-spike at the low levels.
        /// </summary>
        [UINameAttribute("Low Levels"),
         UserDescriptionAttribute("E-spike at the low levels.")]
        LLEVels = 0x0002,
    }
}
