/*
 * Keeps a per-lane table of D-PHY signal voltage levels in sync with the "Signal Levels" property
 * group. Initialize attaches to the group's six properties and fills every table entry with the
 * current property values. Go then either copies edited level properties into the selected lane's
 * entry (StoreLevels) or copies that entry back into the properties (ShowLevels). The Signal
 * property selects whether the p fields, the n fields or both are written. Initialize must run
 * before Go, since Go relies on the fields it sets.
 */
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System;
using System.Reflection;
using System.Xml.Linq;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    class DPhySignalLevelsEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        /// <summary>
        /// Holds the per-lane VoltageLevels list, shared by every method here; entries are indexed
        /// by lane.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;
        /// <summary>
        /// Property selecting which lane's entry StoreLevels and ShowLevels use.
        /// </summary>
        private XElement m_XLane;
        /// <summary>
        /// Property selecting NORMal, COMPlement or BOTH, which decides whether the p fields, the n
        /// fields or both are read and written.
        /// </summary>
        private XElement m_XSignal;
        /// <summary>
        /// The four level properties below are the values edited by the user and mirrored into
        /// MipiLevels fields.
        /// </summary>
        private XElement m_XLowPowerHighLevel;
        private XElement m_XLowPowerLowLevel;
        private XElement m_XHighSpeedCommonLevel;
        private XElement m_XHighSpeedDifferentialSwing;

        /// <summary>
        /// Set once in Initialize and used by every later call to read, write and mark properties.
        /// </summary>
        protected IDependencyResolver Handler { get; private set; }

        #region IGroupHandlerBehaviorProvider Members
        /// <summary>
        /// Performs necessary setups before installing into handler ... 
        /// required parameters are provided here as arguments
        /// </summary>
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState retValResponse = ExecutionState.Ok();

            if (containingHandler == null)
                throw new ArgumentNullException("containingHandler");

            if (definingElement == null)
                throw new ArgumentNullException("definingElement");

            if (xmlNamespace == null)
                throw new ArgumentNullException("xmlNamespace");


            // Stored before any Handler call below, since those calls all go through this
            // property.
            Handler = containingHandler;

            // The as cast yields null if the location's data is another type, and the fill loop
            // below would then throw, so a DPhyModuleAbstractionLayer is a precondition.
            m_Mal = Handler.GetModuleAbstractionLayerData(Handler.Location) as DPhyModuleAbstractionLayer;

            #region Attach to XML Elements
            // All six properties belong to the "Signal Levels" group at the handler's location.
            m_XLane = Handler.AttachToProperty(Handler.Location, "Signal Levels", "Lane");
            m_XSignal = Handler.AttachToProperty(Handler.Location, "Signal Levels", "Signal");

            m_XLowPowerHighLevel = Handler.AttachToProperty(Handler.Location, "Signal Levels", "LowPowerHighLevel");
            m_XLowPowerLowLevel = Handler.AttachToProperty(Handler.Location, "Signal Levels", "LowPowerLowLevel");

            m_XHighSpeedCommonLevel = Handler.AttachToProperty(Handler.Location, "Signal Levels", "HighSpeedCommonLevel");
            m_XHighSpeedDifferentialSwing = Handler.AttachToProperty(Handler.Location, "Signal Levels", "HighSpeedDifferentialSwing");
            #endregion

            // Every lane starts with the levels the properties hold right now, so no entry is left
            // unset before Go first stores to it.
            FillVoltageLevelsListWithDefaultValues();

            return retValResponse;
        }

        /// <summary>
        /// Builds a fresh MipiLevels per entry; an empty VoltageLevels list leaves nothing to do.
        /// </summary>
        private void FillVoltageLevelsListWithDefaultValues()
        {
            for (int i = 0; i < m_Mal.VoltageLevels.Count; i++)
            {
                TelbeRen.ValiFrame.Instruments.MipiLevels levels = new ValiFrame.Instruments.MipiLevels();

                // Each level property feeds both its p and n field, so both sides of every lane
                // start out equal.
                levels.V_OHp = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                levels.V_OHn = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                levels.V_OLp = Handler.GetPropertyValue(m_XLowPowerLowLevel);
                levels.V_OLn = Handler.GetPropertyValue(m_XLowPowerLowLevel);

                levels.V_ODp = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);
                levels.V_ODn = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);

                levels.V_CMTXp = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                levels.V_CMTXn = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);

                m_Mal.VoltageLevels[i] = levels;
            }
        }

        /// <summary>
        /// Returns Ok unless a step throws, in which case the message is appended to the result
        /// instead of being rethrown.
        /// </summary>
        public IExecutionState Go()
        {
            IExecutionState retValResponse = ExecutionState.Ok();

            try
            {
                // If the client is running in "LoopBack" execution mode,
                // the show method needs to be invoked.
                if (Handler.ExecutionMode == StateCoreTransactionMode.Loopback)
                {
                    ShowLevels();
                }
                else
                {

                    // Change flags are all read before any write, so ShowLevels writing the level
                    // properties cannot affect this decision.
                    bool LaneChanged = Handler.IsPropertyChanged(m_XLane);
                    bool SignalChanged = Handler.IsPropertyChanged(m_XSignal);

                    bool LevelChanged = Handler.IsPropertyChanged(m_XHighSpeedCommonLevel) ||
                                        Handler.IsPropertyChanged(m_XHighSpeedDifferentialSwing) ||
                                        Handler.IsPropertyChanged(m_XLowPowerHighLevel) ||
                                        Handler.IsPropertyChanged(m_XLowPowerLowLevel);

                    // When only the lane or signal selection moved, the properties must show the
                    // stored levels of the new selection rather than overwrite them. Example:
                    // Signal goes from NORMal to COMPlement with no level edited, so ShowLevels
                    // fills the properties from V_OHn, V_OLn, V_ODn and V_CMTXn and Go returns.
                    if (LaneChanged || SignalChanged)
                    {
                        if (!LevelChanged)
                        {
                            ShowLevels();
                            return retValResponse;
                        }
                    }

                    // Reached when a level changed or nothing changed. Storing first means
                    // ShowLevels then reads the just-written entry; if the lane changed together
                    // with a level, the edited values land in the newly selected lane.
                    StoreLevels();
                    ShowLevels();
                }
            }
            catch (Exception e)
            {
                // The message starts with a fixed line followed by the exception text.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendLine("Failed to set the signal levels!");
                sb.AppendLine(e.Message);

                retValResponse.Append(-233, 58034, sb.ToString());
            }

            return retValResponse;
        }

        /// <summary>
        /// Reads the lane and signal selections, writes the current level properties into that
        /// lane's entry, and leaves the other side's fields untouched for NORMal or COMPlement.
        /// </summary>
        private void StoreLevels()
        {

            CompleteLaneType lane = Handler.GetPropertyValue(m_XLane);
            // Converts the lane selection to the list index shared with ShowLevels.
            int laneIndex = PropertiesHelper.GetLaneIndex(lane);

            LaneSignalType signal = Handler.GetPropertyValue(m_XSignal);

            TelbeRen.ValiFrame.Instruments.MipiLevels levels = m_Mal.VoltageLevels[laneIndex];

            switch (signal)
            {
                // BOTH copies each level property into both its p and n fields.
                case LaneSignalType.BOTH:
                    levels.V_OHp = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                    levels.V_OHn = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                    levels.V_OLp = Handler.GetPropertyValue(m_XLowPowerLowLevel);
                    levels.V_OLn = Handler.GetPropertyValue(m_XLowPowerLowLevel);

                    levels.V_ODp = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);
                    levels.V_ODn = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);

                    levels.V_CMTXp = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                    levels.V_CMTXn = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                    break;
                // NORMal updates only the p fields.
                case LaneSignalType.NORMal:
                    levels.V_OHp = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                    levels.V_OLp = Handler.GetPropertyValue(m_XLowPowerLowLevel);

                    levels.V_ODp = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);

                    levels.V_CMTXp = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                    break;
                // COMPlement updates only the n fields.
                case LaneSignalType.COMPlement:
                    levels.V_OHn = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                    levels.V_OLn = Handler.GetPropertyValue(m_XLowPowerLowLevel);

                    levels.V_ODn = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);

                    levels.V_CMTXn = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                    break;
                // Any other signal value is handled like BOTH.
                default:
                    levels.V_OHp = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                    levels.V_OHn = Handler.GetPropertyValue(m_XLowPowerHighLevel);
                    levels.V_OLp = Handler.GetPropertyValue(m_XLowPowerLowLevel);
                    levels.V_OLn = Handler.GetPropertyValue(m_XLowPowerLowLevel);

                    levels.V_ODp = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);
                    levels.V_ODn = Handler.GetPropertyValue(m_XHighSpeedDifferentialSwing);

                    levels.V_CMTXp = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                    levels.V_CMTXn = Handler.GetPropertyValue(m_XHighSpeedCommonLevel);
                    break;

            }

            // Assigning the entry back keeps the list updated whether MipiLevels is a class or a
            // struct.
            m_Mal.VoltageLevels[laneIndex] = levels;

        }

        /// <summary>
        /// Shows the selected lane's entry in the level properties, taking n fields for COMPlement
        /// and p fields in every other case, then marks them pending.
        /// </summary>
        private void ShowLevels()
        {
            CompleteLaneType lane = Handler.GetPropertyValue(m_XLane);
            int laneIndex = PropertiesHelper.GetLaneIndex(lane);

            LaneSignalType signal = Handler.GetPropertyValue(m_XSignal);

            TelbeRen.ValiFrame.Instruments.MipiLevels levels = m_Mal.VoltageLevels[laneIndex];

            switch (signal)
            {
                // BOTH shows the p fields; after a BOTH store they equal the n fields, but if the
                // sides were stored separately only the p side appears.
                case LaneSignalType.BOTH:
                    Handler.SetPropertyValue(m_XLowPowerHighLevel, levels.V_OHp);
                    Handler.SetPropertyValue(m_XLowPowerLowLevel, levels.V_OLp);

                    Handler.SetPropertyValue(m_XHighSpeedDifferentialSwing, levels.V_ODp);

                    Handler.SetPropertyValue(m_XHighSpeedCommonLevel, levels.V_CMTXp);
                    break;
                case LaneSignalType.NORMal:
                    Handler.SetPropertyValue(m_XLowPowerHighLevel, levels.V_OHp);
                    Handler.SetPropertyValue(m_XLowPowerLowLevel, levels.V_OLp);

                    Handler.SetPropertyValue(m_XHighSpeedDifferentialSwing, levels.V_ODp);

                    Handler.SetPropertyValue(m_XHighSpeedCommonLevel, levels.V_CMTXp);
                    break;
                case LaneSignalType.COMPlement:
                    Handler.SetPropertyValue(m_XLowPowerHighLevel, levels.V_OHn);
                    Handler.SetPropertyValue(m_XLowPowerLowLevel, levels.V_OLn);

                    Handler.SetPropertyValue(m_XHighSpeedDifferentialSwing, levels.V_ODn);

                    Handler.SetPropertyValue(m_XHighSpeedCommonLevel, levels.V_CMTXn);
                    break;
                default:
                    Handler.SetPropertyValue(m_XLowPowerHighLevel, levels.V_OHp);
                    Handler.SetPropertyValue(m_XLowPowerLowLevel, levels.V_OLp);

                    Handler.SetPropertyValue(m_XHighSpeedDifferentialSwing, levels.V_ODp);
                    
                    Handler.SetPropertyValue(m_XHighSpeedCommonLevel, levels.V_CMTXp);
                    break;

            }

            // All four level properties are marked pending regardless of which signal was shown.
            Handler.MakePropertyPending(m_XLowPowerHighLevel);
            Handler.MakePropertyPending(m_XLowPowerLowLevel);

            Handler.MakePropertyPending(m_XHighSpeedDifferentialSwing);
            Handler.MakePropertyPending(m_XHighSpeedCommonLevel);
        }
        #endregion
    }
}
