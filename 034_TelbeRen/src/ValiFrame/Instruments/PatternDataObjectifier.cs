/*
 * Defines the object tree that a pattern description is turned into. Container types hold ordered
 * lists of PatternBlockDescription, and leaf types carry raw bits, symbols, names, file and block
 * references, macros, hardware PRBS and link-training steps. RepetitionDescription and
 * MultiblockChannelsDescription are both entries and containers, so the tree can nest to any
 * depth. MultiblockContainerDescription groups such channel sets. Raw bit data goes through a
 * PatternStorage owned by each RawdataDescription, and macros carry their script position plus a
 * MacroInvocationInfo that starts out empty and not valid.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Root of a description tree. The list is created once with the object and has only a getter,
    /// so callers fill it by adding to Descriptions directly rather than replacing it.
    /// </summary>
    public class PatternDescriptionContainer
        : IPatternDescriptionContainer
    {
        public virtual List<PatternBlockDescription> Descriptions
        {
            get { return m_Descriptions;  }
        }
        
        private List<PatternBlockDescription> m_Descriptions = new List<PatternBlockDescription>();
    }
    
    /// <summary>
    /// The protected constructor means only derived description types can be created; the base
    /// carries no data and serves as the common element type of every description list.
    /// </summary>
    public abstract class PatternBlockDescription
    {
        protected PatternBlockDescription() {}
    }

    public class MacroDescription
        : PatternBlockDescription, IScriptTokenPosition
    {
        /// <summary>
        /// Script line and column of the macro token, both 0 until a caller sets them through the
        /// IScriptTokenPosition properties.
        /// </summary>
        int m_TokenLine = 0;
        int m_TokenCol = 0;
        
        public int TokenCol
        {
            get { return m_TokenCol; }
            set { m_TokenCol = value; }
        }

        public int TokenLine
        {
            get { return m_TokenLine; }
            set { m_TokenLine = value; }
        }

        /// <summary>
        /// Calling this with only a name gives an empty Arguments list, because params then passes
        /// an empty array to AddRange.
        /// </summary>
        public MacroDescription(string macroName, params MacroArgumentDescription[] arguments)
        {
            MacroName = macroName;
            Arguments.AddRange(arguments);
        }

        /// <summary>
        /// Arguments are copied into the owned list in enumeration order; a null sequence makes
        /// AddRange throw ArgumentNullException.
        /// </summary>
        public MacroDescription(string macroName, IEnumerable<MacroArgumentDescription> arguments)
        {
            MacroName = macroName;
            Arguments.AddRange(arguments);
        }

        private List<MacroArgumentDescription> m_Arguments = new List<MacroArgumentDescription>();

        public List<MacroArgumentDescription> Arguments
        {
            get { return m_Arguments;  }
        }

        public string MacroName;
        
        /// <summary>
        /// Created per macro with Valid false, no target, no method and an empty argument array, so
        /// the description exists before any resolution has been done.
        /// </summary>
        public MacroInvocationInfo InvocationInfo = new MacroInvocationInfo();
    }
    
    /// <summary>
    /// Pairs an attribute type with a required boolean state; MacroInvocationInfo keeps a list of
    /// these, null by default.
    /// </summary>
    public class MacroGateAttributeDefinition
    {
        public Type AttributeType;
        public bool RequiredState;
    }
    
    /// <summary>
    /// Holds a target object, a MethodInfo and an argument array, the pieces a reflection call
    /// needs; Valid stays false until some caller fills them in.
    /// </summary>
    public class MacroInvocationInfo
    {
        public bool Valid = false;
        public object Object = null;
        public MethodInfo Method = null;
        public object[] Arguments = new object[0];
        public List<MacroGateAttributeDefinition> GateAttributeDefinitions = null;
    }
    
    public class MacroArgumentDescription
    {
        public string ArgumentName;
        public string ArgumentValue;

        /// <summary>
        /// A positional argument: the name is set to an empty string so that ArgumentName is never
        /// null for arguments built this way.
        /// </summary>
        public MacroArgumentDescription(string argValue)
        {
            ArgumentName = "";
            ArgumentValue = argValue;
        }

        public MacroArgumentDescription(string argName, string argValue)
        {
            ArgumentName = argName;
            ArgumentValue = argValue;
        }
    }

    public class RepetitionDescription
        : PatternBlockDescription,
        IPatternDescriptionContainer
    {
        /// <summary>
        /// The default of 1 is overwritten by the only constructor, so it never survives
        /// construction.
        /// </summary>
        public int Repetitions = 1;

        private List<PatternBlockDescription> m_Descriptions;
        public virtual List<PatternBlockDescription> Descriptions
        {
            get { return m_Descriptions; }
        }

        public RepetitionDescription(
            int repeitions, IEnumerable<PatternBlockDescription> descriptions)
        {
            // The list must exist before the AddRange below, because the Descriptions getter just
            // returns this field and would be null otherwise.
            m_Descriptions = new List<PatternBlockDescription>();
            Repetitions = repeitions;
            Descriptions.AddRange(descriptions);
        }
    }

    public class RawdataDescription
        : PatternBlockDescription,
        IScriptTokenPosition
    {
        int m_TokenLine = 0;
        int m_TokenCol = 0;
        
        public int Repetitions;
        public bool Simultaneous;
        
        /// <summary>
        /// Owns the bit data; every Set and Get method and LengthInBits below forward to this
        /// storage.
        /// </summary>
        protected PatternStorage m_PatternStorage;

        public int TokenCol
        {
            get { return m_TokenCol; }
            set { m_TokenCol = value; }
        }

        public int TokenLine
        {
            get { return m_TokenLine; }
            set { m_TokenLine = value; }
        }

        /// <summary>
        /// Without arguments the data is empty, played once and not simultaneous.
        /// </summary>
        public RawdataDescription()
        {
            Repetitions = 1;
            Simultaneous = false;
            m_PatternStorage = new PatternStorage();
        }

        public RawdataDescription(string data, bool isHex, int repetitions, bool simultaneous)
        {
            Repetitions = repetitions;
            Simultaneous = simultaneous;

            m_PatternStorage = new PatternStorage();

            // isHex picks which PatternStorage parser reads the string; a bin string given with
            // isHex true goes to the hex parser.
            if (isHex)
            {
                SetHexData(data);
            }
            else
            {
                SetBinData(data);
            }
        }
        
        public void SetBinData(string binString)
        {
            m_PatternStorage.SetBinData(binString);
        }
        
        public void SetHexData(string hexString)
        {
            m_PatternStorage.SetHexData(hexString);
        }
        
        public string GetBinData()
        {
            return m_PatternStorage.GetBinData();
        }

        public string GetHexData()
        {
            return m_PatternStorage.GetHexData();
        }
        
        public int LengthInBits
        {
            get { return m_PatternStorage.LengthInBits; }
        }
    }

    public class SymbolDescription
        : PatternBlockDescription
    {
        public int Repetitions;
        public bool Simultaneous;
        public string SymbolName;
        /// <summary>
        /// Signed disparity value, 0 unless a constructor argument sets it.
        /// </summary>
        public sbyte Disparity;

        public SymbolDescription()
        {
            SymbolName = "";
            Repetitions = 1;
            Simultaneous = false;
            Disparity = 0;
        }

        public SymbolDescription(
            string symbolName, int repetitions = 1, bool simultaneous = false, sbyte disparity = 0)
        {
            SymbolName = symbolName;
            Repetitions = repetitions;
            Simultaneous = simultaneous;
            Disparity = disparity;
        }
        
        /// <summary>
        /// The byte is used as an index into Base.CodingTable8b10b.DCodeNames, so the description
        /// stores the symbol's name rather than the number, the same form the string constructor
        /// takes.
        /// </summary>
        public SymbolDescription(
            byte dSymbolValue, int repetitions = 1, bool simultaneous = false, sbyte disparity = 0)
        {
            SymbolName = Base.CodingTable8b10b.DCodeNames[dSymbolValue];
            Repetitions = repetitions;
            Simultaneous = simultaneous;
            Disparity = disparity;
        }
    }

    public class NameDescription
        : PatternBlockDescription
    {
        public string Name;

        public NameDescription(string name)
        {
            Name = name;
        }
    }

    public class FileReferenceDescription
        : PatternBlockDescription
    {
        public string Filename;

        public FileReferenceDescription(string filename)
        {
            Filename = filename;
        }
    }

    public class BlockReferenceDescription
        : PatternBlockDescription
    {
        /// <summary>
        /// The empty-string initializer is replaced by the constructor argument, so it only shows
        /// before construction completes.
        /// </summary>
        public string ReferencedBlockName = "";
          
        public BlockReferenceDescription(string referencedBlockName)
        {
            ReferencedBlockName = referencedBlockName;
        }
    }

    /// <summary>
    /// Groups channel sets; unlike MultiblockChannelsDescription it does not implement
    /// IPatternDescriptionContainer, so its content is reached through Channels.
    /// </summary>
    public class MultiblockContainerDescription
        : PatternBlockDescription
    {
        private List<MultiblockChannelsDescription> m_Channels;
        
        public List<MultiblockChannelsDescription> Channels
        {
            get { return m_Channels; }
        }

        public MultiblockContainerDescription()
        {
            m_Channels = new List<MultiblockChannelsDescription>();
        }
    }
    
    /// <summary>
    /// One channel set: the channel indices it applies to and the descriptions played on them, both
    /// lists created empty by the constructor.
    /// </summary>
    public class MultiblockChannelsDescription
        : PatternBlockDescription,
        IPatternDescriptionContainer
    {
        public List<int> ChannelIndices
        {
            get { return m_ChannelIndices; }
        }

        private List<int> m_ChannelIndices;

        private List<PatternBlockDescription> m_Descriptions;
        
        public virtual  List<PatternBlockDescription> Descriptions
        {
            get { return m_Descriptions; }
        }

        public MultiblockChannelsDescription()
        {
            m_ChannelIndices = new List<int>();
            m_Descriptions = new List<PatternBlockDescription>();
        }
    }

    public class HardwarePrbsDescription 
        : PatternBlockDescription
    {
        public int Order;
        public int Length;

        /// <summary>
        /// Order and Length are stored exactly as given, without range checks.
        /// </summary>
        public HardwarePrbsDescription(int order, int length)
        {
            Order = order;
            Length = length;
        }
    }
    
    public class ILTDescription
        : PatternBlockDescription
    {
        public int Length;
        
        public LinkTrainingDirectionE Direction;
        
        public LinkTrainingBranchSourceE Source;

        public ILTDescription(LinkTrainingDirectionE direction, LinkTrainingBranchSourceE source)
        {
            // Length is fixed at 130 here rather than taken from an argument; as a public field it
            // can be overwritten afterwards.
            Length = 130;

            Direction = direction;
            Source = source;
        }

        /// <summary>
        /// Explicit values keep the numeric form of each member stable if members are reordered.
        /// </summary>
        public enum LinkTrainingDirectionE
        {
            Up = 0,
            Down = 1,
        }

        public enum LinkTrainingBranchSourceE
        {
            DetectState = 0,
            TargetState = 1,
            Error = 2,
            RemoteCRCCorrect = 3,
        }
    }
}
