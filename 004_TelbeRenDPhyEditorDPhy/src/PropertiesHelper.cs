using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Enums;
using System.Xml.Linq;
using System.Xml.XPath;
using Agilent.SeriesM80XX.Api.Errors;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.DPhyEditor.DPhy
{
    /// <summary>
    /// Static helpers that translate between the plug-in's settings, lane and generator-model enums
    /// and the property reading/setting objects carried by get/set commands.
    /// </summary>
    public class PropertiesHelper
    {
        /// <summary>
        /// Returns a dictionary that maps all property keys used in the D-PHY
        /// plugin to a keys that are used in the application layer.
        /// Add new entries here to make new properties accessible by the main view model.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, IProxy> GetPropertiesToBind()
        {
            // Every value starts as null; the dictionary only fixes the set of keys, and a key
            // missing here is not bound by whoever fills the proxies in.
            return new Dictionary<string, IProxy>
            {
                #region PropertiesEditable
                { "Link.Acquisition Parameters.PropertiesEditable", null },
                #endregion

                #region AWG Setup
                { "Link.AWG Setup.Lanes", null },
                { "Link.AWG Setup.OfflineMode", null },
                { "Link.AWG Setup.CalibratedValues", null },
                { "Link.AWG Setup.AwgModel", null },
                { "Link.AWG Setup.ClockSeparated", null },
                { "Link.AWG Setup.AwgIPAddress", null },
                { "Link.AWG Setup.AwgClockSyncHiSlip", null },
                { "Link.AWG Setup.AwgOneHiSlip", null },
                { "Link.AWG Setup.AwgTwoHiSlip", null },
                { "Link.AWG Setup.AwgThreeHiSlip", null },
                #endregion

                #region Oscilloscope Setup Property
                { "Link.Oscilloscope Setup.OscilloscopeOfflineMode", null},
                { "Link.Oscilloscope Setup.OscilloscopeVisaAddress", null},
                #endregion

                #region Low Power Mode
                { "Link.Low Power Mode.DataRate", null },
                { "Link.Low Power Mode.LpTtc", null },
                { "Link.Low Power Mode.LpDataRateCalculated", null },
                { "Link.Low Power Mode.LpDataRateEffective", null },
                { "Link.Low Power Mode.TLpX", null },
                #endregion

                #region High Speed Mode
                { "Link.High Speed Mode.DataRate", null },
                { "Link.High Speed Mode.HsTtc", null },
                { "Link.High Speed Mode.HsDataRateCalculated", null },
                { "Link.High Speed Mode.HsDataRateEffective", null },
                #endregion

                #region Pattern Generation
                { "Data.Pattern.PatternMode", null },
                { "Data.Pattern.ManualLpFraming", null },
                { "Data.Pattern.HsSync", null },
                { "Data.Pattern.HsSyncLsbFirst", null },
                { "Data.Pattern.HsData", null },
                { "Data.Pattern.HsDataFile", null },
                { "Data.Pattern.HsDataBits", null },
                { "Data.Pattern.LpData", null },
                { "Data.Pattern.LpDataFile", null },
                { "Data.Pattern.LpDataBits", null },
                { "Data.Pattern.TriggeredStart", null },
                { "Data.Pattern.SequenceStartBlock", null },
                { "Data.Pattern.SequenceFileName", null },
                #endregion

                #region Intersymbol Interference
                { "Lane.Intersymbol Interference.IsiEnabled", null },
                { "Lane.Intersymbol Interference.IsiSParameterFilePath", null },
                #endregion
            };
        }

        /// <summary>
        /// Converts the enum value to an index for property setting.
        /// </summary>
        /// <param name="lane"></param>
        /// <returns></returns>
        public static int GetLaneIndex(CompleteLaneType lane)
        {
            // Complete lane order is ALL=0, CLOCK=1, ALLData=2, DATA0..DATA3=3..6. Any value not
            // listed falls back to 0, the same index as ALL, so an unknown lane silently addresses
            // ALL.
            switch(lane)
            {
                // ALL and the default case both give 0; keep that in mind before adding lanes.
                case CompleteLaneType.ALL:
                    return 0;

                case CompleteLaneType.CLOCK:
                    return 1;

                case CompleteLaneType.ALLData:
                    return 2;

                case CompleteLaneType.DATA0:
                    return 3;

                case CompleteLaneType.DATA1:
                    return 4;

                case CompleteLaneType.DATA2:
                    return 5;

                case CompleteLaneType.DATA3:
                    return 6;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts the enum value to an index for property setting.
        /// </summary>
        /// <param name="lane"></param>
        /// <returns></returns>
        public static int GetLaneIndex(ReducedLaneType lane)
        {
            // Reduced lanes have no ALL entry, so every index is one lower than for the complete
            // enum: CLOCK is 0 here but 1 there, DATA3 is 5 here but 6 there. Never pass an index
            // from one overload to a property expecting the other.
            switch(lane)
            {
                // instrument link property relation... ALL is not available, that is why reduced enum.
                // ALL..0...ALLData..1...start is different (0).

                case ReducedLaneType.CLOCK:
                    // CLOCK shares index 0 with the default case, so an unmatched value is treated
                    // as CLOCK.
                    return 0;

                case ReducedLaneType.ALLData:
                    return 1;

                case ReducedLaneType.DATA0:
                    return 2;

                case ReducedLaneType.DATA1:
                    return 3;

                case ReducedLaneType.DATA2:
                    return 4;

                case ReducedLaneType.DATA3:
                    return 5;

                default:
                    return 0;
            }
        }



        /// <summary>
        /// Reads a Property and adds it to the Query Set of the command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="property">an element from e.g. PropertiesEditableLink class.</param>
        public static void AddQueryGetPropertyValue(ICommandGetProperty cmd, XElement property)
        {
            // Only queues the read; the value is available after the command has run and can be
            // picked up with GetQuerySetValue.
            cmd.QuerySet.Add(new PropertyReading(property, PropertyReadingType.Value));

        }

        /// <summary>
        /// Reads the default value of a property and adds it to the Query Set of the command.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="property"></param>
        public static void AddQueryGetPropertyDefaultValue(ICommandGetProperty cmd, XElement property)
        {
            // Queues a read of the default rather than the current value for the same property
            // element.
            cmd.QuerySet.Add(new PropertyReading(property, PropertyReadingType.Default));
        }


        /// <summary>
        /// Sets a property and adds the setting to the Query Set of the command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="property">an element from e.g. PropertiesEditableLink class. e.g. PropertiesEditableLink.EditableProperty</param>
        /// <param name="value">proper value for property</param>
        public static void AddQuerySetPropertyValue(ICommandSetProperty cmd, XElement property, dynamic value)
        {
            // dynamic is used to set different types

            cmd.ChangeSet.Add(new PropertySetting(property, value));
        }

        /// <summary>
        /// This function shall be used to read command set property values returned in the query set.
        /// </summary>
        /// <param name="cmd">the command which was send to the instrument</param>
        /// <param name="property">the element in the querySet which should be readout</param>
        /// <returns></returns>
        public static dynamic GetQuerySetValue(ICommandGetProperty cmd,XElement property)
        {
            // Every query set entry is cast to PropertySetting, and the match is by reference to
            // the same XElement that was queued. If no entry matches, FirstOrDefault returns null
            // and reading Value throws a NullReferenceException.
            return ((PropertySetting)cmd.QuerySet.FirstOrDefault(element => ((PropertySetting)element).PpnEntry == property)).Value;	
        }

        public static MipiParBERTConfigE ConvertAwgEnums(AwgModelType awgModel)
        {
            // M8190 is the result for any model other than the two handled, so an unmapped model
            // quietly becomes M8190.
            MipiParBERTConfigE ParBERT = MipiParBERTConfigE.M8190A;
            switch (awgModel)
            {
                case AwgModelType.M8190:
                    ParBERT = MipiParBERTConfigE.M8190A;
                    break;
                case AwgModelType.M8195:
                    ParBERT = MipiParBERTConfigE.M8195A;
                    break;
            }
            return ParBERT;
        }

        /// <summary>
        /// Reverse mapping of the overload above, again with M8190 as the fallback for any unlisted
        /// value.
        /// </summary>
        public static AwgModelType ConvertAwgEnums(MipiParBERTConfigE awgModel)
        {
            AwgModelType ParBERT = AwgModelType.M8190;
            switch (awgModel)
            {
                case MipiParBERTConfigE.M8190A:
                    ParBERT = AwgModelType.M8190;
                    break;
                case MipiParBERTConfigE.M8195A:
                    ParBERT = AwgModelType.M8195;
                    break;
            }
            return ParBERT;
        }
    }
}
