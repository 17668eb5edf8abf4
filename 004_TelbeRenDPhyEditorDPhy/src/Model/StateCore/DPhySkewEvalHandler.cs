/*
 * Decides which per-channel skew settings can be edited, based on the AWG model, the lane count
 * and the clock-separated option. Initialize reads those three link-wide settings from the fixed
 * DPHY1.Link location and the twelve skew entries, three modules of four channels, from the
 * handler's own location. Go reads the model on every call and sends it to one of two helpers.
 * Each helper writes all twelve editable flags, so the result depends only on the current
 * settings, not on earlier runs.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming",Exclude = true)]
    class DPhySkewEvalHandler :
        IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        private DPhyModuleAbstractionLayer m_Mal;
        private XElement m_XAwgModel;
        private XElement m_XNumberOfLanes;
        private XElement m_XClockSeparateMod;
        /// <summary>
        /// Skew entries named by module (1 to 3) and channel (1 to 4); the code only changes
        /// whether they can be edited, never reads or writes their values.
        /// </summary>
        private XElement m_XAwgMod1Channel1;
        private XElement m_XAwgMod1Channel2;
        private XElement m_XAwgMod1Channel3;
        private XElement m_XAwgMod1Channel4;
        private XElement m_XAwgMod2Channel1;
        private XElement m_XAwgMod2Channel2;
        private XElement m_XAwgMod2Channel3;
        private XElement m_XAwgMod2Channel4;
        private XElement m_XAwgMod3Channel1;
        private XElement m_XAwgMod3Channel2;
        private XElement m_XAwgMod3Channel3;
        private XElement m_XAwgMod3Channel4;

        /// <summary>
        /// Resolver stored by Initialize; every method after that reads through it, so Go must not
        /// run before Initialize.
        /// </summary>
        protected IDependencyResolver Handler { get; private set; }

        public IExecutionState Initialize(IDependencyResolver containingHandler,
            XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState es = ExecutionState.Ok();

            // Null arguments throw ArgumentNullException; definingElement and xmlNamespace are
            // checked but not used after that.
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }
            if (definingElement == null)
            {
                throw new ArgumentNullException("definingElement");
            }
            if (xmlNamespace == null)
            {
                throw new ArgumentNullException("xmlNamespace");
            }

            Handler = containingHandler;

            m_Mal = Handler.GetModuleAbstractionLayerData(Handler.Location) as DPhyModuleAbstractionLayer;

            // These three settings come from the AWG Setup group at the literal location
            // DPHY1.Link rather than Handler.Location, so every instance reads the same link
            // settings.
            m_XAwgModel = Handler.AttachToProperty("DPHY1.Link","AWG Setup","AwgModel");
            m_XNumberOfLanes = Handler.AttachToProperty("DPHY1.Link", "AWG Setup", "Lanes");
            m_XClockSeparateMod = Handler.AttachToProperty("DPHY1.Link", "AWG Setup", "ClockSeparated");

            // The twelve skew elements are all taken from the Skew group at this handler's own
            // location.
            m_XAwgMod1Channel1 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod1Channel1");
            m_XAwgMod1Channel2 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod1Channel2");
            m_XAwgMod1Channel3 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod1Channel3");
            m_XAwgMod1Channel4 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod1Channel4");

            m_XAwgMod2Channel1 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod2Channel1");
            m_XAwgMod2Channel2 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod2Channel2");
            m_XAwgMod2Channel3 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod2Channel3");
            m_XAwgMod2Channel4 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod2Channel4");

            m_XAwgMod3Channel1 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod3Channel1");
            m_XAwgMod3Channel2 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod3Channel2");
            m_XAwgMod3Channel3 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod3Channel3");
            m_XAwgMod3Channel4 = Handler.GetProperty(Handler.Location, "Skew", "AwgMod3Channel4");

            return (es);
        }


        public IExecutionState Go()
        {
            IExecutionState es = ExecutionState.Ok();

            // Unlike the jitter handlers, there is no change check here, so the layout is
            // recomputed from the current model on every run.
            AwgModelType awgModel = Handler.GetPropertyValue(m_XAwgModel);

            // A model other than M8190 or M8195 matches no case, so the skew entries keep their
            // previous editability.
            switch (awgModel)
            {
                case AwgModelType.M8190:

                    EditableM8190AModules();

                    break;
                case AwgModelType.M8195:

                    EditableM8195AModules();
                    
                    break;
            }

            return (es);
        }

        /// <summary>
        /// The M8190 layout ignores the lane count and the clock setting: channels 1 and 2 of
        /// modules 1 and 2 are editable, giving four of twelve entries, and module 3 is fully
        /// locked.
        /// </summary>
        private void EditableM8190AModules()
        {
            Handler.SetEditable(m_XAwgMod1Channel1, true);
            Handler.SetEditable(m_XAwgMod1Channel2, true);
            Handler.SetEditable(m_XAwgMod1Channel3, false);
            Handler.SetEditable(m_XAwgMod1Channel4, false);

            Handler.SetEditable(m_XAwgMod2Channel1, true);
            Handler.SetEditable(m_XAwgMod2Channel2, true);
            Handler.SetEditable(m_XAwgMod2Channel3, false);
            Handler.SetEditable(m_XAwgMod2Channel4, false);

            Handler.SetEditable(m_XAwgMod3Channel1, false);
            Handler.SetEditable(m_XAwgMod3Channel2, false);
            Handler.SetEditable(m_XAwgMod3Channel3, false);
            Handler.SetEditable(m_XAwgMod3Channel4, false);
        }

        /// <summary>
        /// Chooses the M8195 layout from the lane count and, for one or three lanes, the
        /// clock-separated flag; every branch sets all twelve entries.
        /// </summary>
        private void EditableM8195AModules()
        {
            // The value is cast to int before the switch; any count other than 1 to 4 goes to the
            // default branch.
            int numberOfLanes = (int) Handler.GetPropertyValue(m_XNumberOfLanes);
            bool clockSeparated = Handler.GetPropertyValue(m_XClockSeparateMod);

            switch (numberOfLanes)
            {
                // With one lane and a separate clock, channels 1 and 2 of modules 1 and 2 are
                // editable, four entries; without it, all four channels of module 1 are editable
                // instead, also four entries.
                case  1:

                    if (clockSeparated)
                    {
                        Handler.SetEditable(m_XAwgMod1Channel1, true);
                        Handler.SetEditable(m_XAwgMod1Channel2, true);
                        Handler.SetEditable(m_XAwgMod1Channel3, false);
                        Handler.SetEditable(m_XAwgMod1Channel4, false);

                        Handler.SetEditable(m_XAwgMod2Channel1, true);
                        Handler.SetEditable(m_XAwgMod2Channel2, true);
                        Handler.SetEditable(m_XAwgMod2Channel3, false);
                        Handler.SetEditable(m_XAwgMod2Channel4, false);

                        Handler.SetEditable(m_XAwgMod3Channel1, false);
                        Handler.SetEditable(m_XAwgMod3Channel2, false);
                        Handler.SetEditable(m_XAwgMod3Channel3, false);
                        Handler.SetEditable(m_XAwgMod3Channel4, false);
                    }
                    else
                    {
                        Handler.SetEditable(m_XAwgMod1Channel1, true);
                        Handler.SetEditable(m_XAwgMod1Channel2, true);
                        Handler.SetEditable(m_XAwgMod1Channel3, true);
                        Handler.SetEditable(m_XAwgMod1Channel4, true);

                        Handler.SetEditable(m_XAwgMod2Channel1, false);
                        Handler.SetEditable(m_XAwgMod2Channel2, false);
                        Handler.SetEditable(m_XAwgMod2Channel3, false);
                        Handler.SetEditable(m_XAwgMod2Channel4, false);

                        Handler.SetEditable(m_XAwgMod3Channel1, false);
                        Handler.SetEditable(m_XAwgMod3Channel2, false);
                        Handler.SetEditable(m_XAwgMod3Channel3, false);
                        Handler.SetEditable(m_XAwgMod3Channel4, false);
                    }

                    break;
                // Two lanes ignore the clock flag: module 1 channels 1 and 2 plus all four
                // channels of module 2, six editable entries, with module 3 locked.
                case 2:

                    Handler.SetEditable(m_XAwgMod1Channel1, true);
                    Handler.SetEditable(m_XAwgMod1Channel2, true);
                    Handler.SetEditable(m_XAwgMod1Channel3, false);
                    Handler.SetEditable(m_XAwgMod1Channel4, false);

                    Handler.SetEditable(m_XAwgMod2Channel1, true);
                    Handler.SetEditable(m_XAwgMod2Channel2, true);
                    Handler.SetEditable(m_XAwgMod2Channel3, true);
                    Handler.SetEditable(m_XAwgMod2Channel4, true);

                    Handler.SetEditable(m_XAwgMod3Channel1, false);
                    Handler.SetEditable(m_XAwgMod3Channel2, false);
                    Handler.SetEditable(m_XAwgMod3Channel3, false);
                    Handler.SetEditable(m_XAwgMod3Channel4, false);

                    break;
                // With three lanes and a separate clock, module 1 channels 1 and 2, all of module
                // 2 and module 3 channels 1 and 2 are editable, eight entries. Without a separate
                // clock, all of modules 1 and 2 are editable, also eight.
                case 3:

                    if (clockSeparated)
                    {
                        Handler.SetEditable(m_XAwgMod1Channel1, true);
                        Handler.SetEditable(m_XAwgMod1Channel2, true);
                        Handler.SetEditable(m_XAwgMod1Channel3, false);
                        Handler.SetEditable(m_XAwgMod1Channel4, false);

                        Handler.SetEditable(m_XAwgMod2Channel1, true);
                        Handler.SetEditable(m_XAwgMod2Channel2, true);
                        Handler.SetEditable(m_XAwgMod2Channel3, true);
                        Handler.SetEditable(m_XAwgMod2Channel4, true);

                        Handler.SetEditable(m_XAwgMod3Channel1, true);
                        Handler.SetEditable(m_XAwgMod3Channel2, true);
                        Handler.SetEditable(m_XAwgMod3Channel3, false);
                        Handler.SetEditable(m_XAwgMod3Channel4, false);
                    }
                    else
                    {
                        Handler.SetEditable(m_XAwgMod1Channel1, true);
                        Handler.SetEditable(m_XAwgMod1Channel2, true);
                        Handler.SetEditable(m_XAwgMod1Channel3, true);
                        Handler.SetEditable(m_XAwgMod1Channel4, true);

                        Handler.SetEditable(m_XAwgMod2Channel1, true);
                        Handler.SetEditable(m_XAwgMod2Channel2, true);
                        Handler.SetEditable(m_XAwgMod2Channel3, true);
                        Handler.SetEditable(m_XAwgMod2Channel4, true);

                        Handler.SetEditable(m_XAwgMod3Channel1, false);
                        Handler.SetEditable(m_XAwgMod3Channel2, false);
                        Handler.SetEditable(m_XAwgMod3Channel3, false);
                        Handler.SetEditable(m_XAwgMod3Channel4, false);
                    }

                    break;
                // Four lanes ignore the clock flag: module 1 channels 1 and 2 plus all channels of
                // modules 2 and 3, ten editable entries.
                case 4:

                    Handler.SetEditable(m_XAwgMod1Channel1, true);
                    Handler.SetEditable(m_XAwgMod1Channel2, true);
                    Handler.SetEditable(m_XAwgMod1Channel3, false);
                    Handler.SetEditable(m_XAwgMod1Channel4, false);

                    Handler.SetEditable(m_XAwgMod2Channel1, true);
                    Handler.SetEditable(m_XAwgMod2Channel2, true);
                    Handler.SetEditable(m_XAwgMod2Channel3, true);
                    Handler.SetEditable(m_XAwgMod2Channel4, true);

                    Handler.SetEditable(m_XAwgMod3Channel1, true);
                    Handler.SetEditable(m_XAwgMod3Channel2, true);
                    Handler.SetEditable(m_XAwgMod3Channel3, true);
                    Handler.SetEditable(m_XAwgMod3Channel4, true);

                    break;
                // Any other lane count, for example 0 or 5, gets the same ten-entry layout as four
                // lanes.
                default:
                    Handler.SetEditable(m_XAwgMod1Channel1, true);
                    Handler.SetEditable(m_XAwgMod1Channel2, true);
                    Handler.SetEditable(m_XAwgMod1Channel3, false);
                    Handler.SetEditable(m_XAwgMod1Channel4, false);

                    Handler.SetEditable(m_XAwgMod2Channel1, true);
                    Handler.SetEditable(m_XAwgMod2Channel2, true);
                    Handler.SetEditable(m_XAwgMod2Channel3, true);
                    Handler.SetEditable(m_XAwgMod2Channel4, true);

                    Handler.SetEditable(m_XAwgMod3Channel1, true);
                    Handler.SetEditable(m_XAwgMod3Channel2, true);
                    Handler.SetEditable(m_XAwgMod3Channel3, true);
                    Handler.SetEditable(m_XAwgMod3Channel4, true);
                    break;
            }
        }
    }
}
