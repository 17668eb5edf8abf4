namespace TelbeRen.DPhyEditor.DPhy
{
    using System.CodeDom.Compiler;
    using System.Reflection;
    using Agilent.SeriesM80XX.Api;

    [GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0"),
     Obfuscation(Exclude=true, Feature="renaming")]
    public enum SequenceStartBlockType
    {
        /// <summary>
        /// LP00 state.
        /// </summary>
        [UINameAttribute("LP00"),
         UserDescriptionAttribute("LP00 state.")] 
        LP00 = 0x0000, 
        
        /// <summary>
        /// LP11 state.
        /// </summary>
        [UINameAttribute("LP11"),
         UserDescriptionAttribute("LP11 state.")] 
        LP11 = 0x0001, 
        
        /// <summary>
        /// HS10 state.
        /// </summary>
        [UINameAttribute("HS10"),
        UserDescriptionAttribute("HS10 state.")]
        HS10 = 0x0002, 
    }
}
