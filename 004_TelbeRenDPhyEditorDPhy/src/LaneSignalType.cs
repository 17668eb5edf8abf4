namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum LaneSignalType
    {
        /// <summary>
        /// Normal signal of the lane.
        /// </summary>
        [UINameAttribute("Normal"),
         UserDescriptionAttribute("Normal signal of the lane.")]
        NORMal = 0x0000,
        
        /// <summary>
        /// Complement signal of the lane.
        /// </summary>
        [UINameAttribute("Complement"),
         UserDescriptionAttribute("Complement signal of the lane.")]
        COMPlement = 0x0001,
        
        /// <summary>
        /// Normal and complement signal of the lane.
        /// </summary>
        [UINameAttribute("Both"),
         UserDescriptionAttribute("Normal and complement signal of the lane.")]
        BOTH = 0x0002,
    }
}
