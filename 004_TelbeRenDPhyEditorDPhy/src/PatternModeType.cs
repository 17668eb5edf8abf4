namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum PatternModeType
    {
        /// <summary>
        /// Data in Burst mode
        /// </summary>
        [UINameAttribute("Burst"),
         UserDescriptionAttribute("Data in Burst mode")] 
        Burst = 0x0000, 
        
        /// <summary>
        /// Data in Burst mode, continuous HS Clock.
        /// </summary>
        [UINameAttribute("Burst, Continuous HS Clock"),
         UserDescriptionAttribute("Data in Burst mode, continuous HS Clock.")] 
        BCHClock = 0x0001, 
        
        /// <summary>
        /// Data in Pure HS mode.
        /// </summary>
        [UINameAttribute("Pure HS"),
        UserDescriptionAttribute("Data in Pure HS mode.")]
        PUREhs = 0x0002, 
        
        /// <summary>
        /// Data in Frames mode.
        /// </summary>
        [UINameAttribute("Frames"),
        UserDescriptionAttribute("Data in Frames mode.")]
        Frames = 0x0003, 
        
        /// <summary>
        /// Data in Frames mode, continuous HS Clock.
        /// </summary>
        [UINameAttribute("Frames, Continuous HS Clock"),
         UserDescriptionAttribute("Data in Frames mode, continuous HS Clock.")] 
        FCHCLock = 0x0004, 
    }
}
