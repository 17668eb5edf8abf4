/*
 * Declares shared contracts for the script tooling: a token's line and column, any holder of a
 * pattern description list, and enums for loop kinds, electrical idle methods and macro units.
 */
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments {
    public interface IScriptTokenPosition {
        int TokenLine { get; }
        int TokenCol { get; }
    }

    /// <summary>
    /// Counted starts at 1, so the default value 0 matches no member.
    /// </summary>
    public enum SequenceStepLoopE {
        Counted = 1,
        Triggered,
        Manual,
        /// <summary>
        /// For a pattern step the script maker throws on Infinite; for a loop step it writes LoopTo
        /// with no loop suffix.
        /// </summary>
        Infinite
    }

    public interface IPatternDescriptionContainer {
        List<PatternBlockDescription> Descriptions { get; }
    }

    public enum ElectricalIdleMethodE {
        StaticOne,
        StaticZero,
        RepeatLastBit,
        HalfRateClock,
        DualHalfRateClock,
        GateOne,
        GateZero,
        ChannelAdd,
        ChannelAddCrossover,
        M8000Idle
    }

    public enum MacroUnitTypeE {
        duration,
        datarate,
        frequency,
        UI,
        SI
    }
}
