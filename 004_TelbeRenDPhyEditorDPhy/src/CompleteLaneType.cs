namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum CompleteLaneType
    {
        /// <summary>
        /// All lanes.
        /// </summary>
        [UINameAttribute("All"),
         UserDescriptionAttribute("All lanes.")]
        ALL = 0x0000,
        
        /// <summary>
        /// Clock lane.
        /// </summary>
        [UINameAttribute("Clock"),
         UserDescriptionAttribute("Clock lane.")]
        CLOCK = 0x0001,
        
        /// <summary>
        /// Data lanes.
        /// </summary>
        [UINameAttribute("All Data"),
         UserDescriptionAttribute("Data lanes.")]
        ALLData = 0x0002,
        
        /// <summary>
        /// Data0 lane.
        /// </summary>
        [UINameAttribute("Data0"),
         UserDescriptionAttribute("Data0 lane.")]
        DATA0 = 0x0003,
        
        /// <summary>
        /// Data1 lane.
        /// </summary>
        [UINameAttribute("Data1"),
         UserDescriptionAttribute("Data1 lane.")]
        DATA1 = 0x0004,
        
        /// <summary>
        /// Data2 lane.
        /// </summary>
        [UINameAttribute("Data2"),
         UserDescriptionAttribute("Data2 lane.")]
        DATA2 = 0x0005,
        
        /// <summary>
        /// Data3 lane.
        /// </summary>
        [UINameAttribute("Data3"),
         UserDescriptionAttribute("Data3 lane.")]
        DATA3 = 0x0006,
    }
}
