namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum NumberOfLanesType
    {
        /// <summary>
        /// Clock and one data lane.
        /// </summary>
        [UINameAttribute("1 Lane"),
         UserDescriptionAttribute("Clock and one data lane.")]
        LANE1 = 0x0001,
        
        /// <summary>
        /// Clock and two data lanes.
        /// </summary>
        [UINameAttribute("2 Lanes"),
         UserDescriptionAttribute("Clock and two data lanes.")]
        LANE2 = 0x0002,
        
        /// <summary>
        /// Clock and three data lanes.
        /// </summary>
        [UINameAttribute("3 Lanes"),
         UserDescriptionAttribute("Clock and three data lanes.")]
        LANE3 = 0x0003,
        
        /// <summary>
        /// Clock and four data lanes.
        /// </summary>
        [UINameAttribute("4 Lanes"),
         UserDescriptionAttribute("Clock and four data lanes.")]
        LANE4 = 0x0004,
    }
}
