/*
 * Reacts to changes of the pattern properties of one D-PHY location and pushes the resulting HS
 * data, LP data, sync byte, LP framing flag and sequence file into the frame generator of the
 * module abstraction layer. Initialize captures the property elements once and must run before Go.
 * Go then tests each attached property for a change, runs the matching private update and collects
 * every result into one execution state. Updates write derived values such as the bit counts back
 * to the state and mark them pending. The update methods that catch exceptions report them as
 * configure errors; for the sync word and the sequence file they also reset the property to its
 * last value.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Globalization;
using System.Reflection;

using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Utilities;

using TelbeRen.ValiFrame.Errors;
using TelbeRen.ValiFrame.DPhy;
using TelbeRen.ValiFrame.Instruments;


namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// This handler evaluates changes of the data pattern properties and passes the data to the frame generator.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyDataPatternEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        #region Member Variables

        /// <summary>
        /// Module data for this handler's location, resolved in Initialize. Its DPhyFrameGenerator
        /// receives every pattern update below. The `as` cast yields null when the data is of
        /// another type.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;
        // control variables
        private XElement m_XNumberOfLanes;
        /// <summary>
        /// Pattern mode. A change here forces skew calibration off, and its value decides whether a
        /// ManualLpFraming change also reloads the sequence.
        /// </summary>
        private XElement m_XPatternMode;
        /// <summary>
        /// Skew calibration flag. This handler only writes it, setting it to false, so it is
        /// fetched with GetProperty rather than attached.
        /// </summary>
        private XElement m_XSkewCalMode;

        // HS
        private XElement m_XHsDataFile;
        /// <summary>
        /// Inline HS pattern text. It takes priority over the file when both changed in the same
        /// pass, and it receives the file contents after a file load.
        /// </summary>
        private XElement m_XHsData;

        // LP
        private XElement m_XLpDataFile;
        private XElement m_XLpData;

        /// <summary>
        /// Derived bit counts, written after each data update and never tested for changes.
        /// </summary>
        private XElement m_XHsDataBits;
        private XElement m_XLpDataBits;

        // HS sync word
        private XElement m_XManualLpFraming;
        /// <summary>
        /// HS sync byte, held as a "0x"-prefixed hex string.
        /// </summary>
        private XElement m_XHsSyncWord;
        /// <summary>
        /// Bit-order flag. A change rewrites m_XHsSyncWord through UpdateSyncWord.
        /// </summary>
        private XElement m_XLsbFirst;
        private XElement m_XSequenceFileName;
        /// <summary>
        /// Connection flag, read from the "DPHY1.Link" location rather than this handler's own. A
        /// change to true resends both data patterns.
        /// </summary>
        private XElement m_XConnected;

        /// <summary>
        /// Containing resolver, set once in Initialize. Every property access goes through it.
        /// </summary>
        protected IDependencyResolver Handler
        {
            get;
            private set;
        }

        #endregion

        #region IGroupHandlerBehaviorProvider Members

        /// <summary>
        /// Throws ArgumentNullException for a null handler, element or namespace. definingElement
        /// and xmlNamespace are only checked and not otherwise used. The method always returns Ok.
        /// </summary>
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState es = ExecutionState.Ok();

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

            this.Handler = containingHandler;

            m_Mal = this.Handler.GetModuleAbstractionLayerData(this.Handler.Location) as DPhyModuleAbstractionLayer;

            // The properties taken with AttachToProperty are exactly the ten that Go tests with
            // IsPropertyChanged. Those taken with GetProperty further down are only read or
            // written.
            m_XPatternMode = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "PatternMode");

            // hs data pattern
            m_XHsDataFile = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "HsDataFile");
            m_XLpDataFile = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "LpDataFile");
            m_XHsData = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "HsData");
            m_XLpData = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "LpData");
            // hs sync word
            m_XHsSyncWord = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "HsSync");
            m_XLsbFirst = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "HsSyncLsbFirst");
            m_XManualLpFraming = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "ManualLpFraming");
            m_XSequenceFileName = this.Handler.AttachToProperty(this.Handler.Location, "Pattern", "SequenceFileName");
            // general
            m_XConnected = this.Handler.AttachToProperty("DPHY1.Link", "System", "Connected");

            // The lane count comes from the link location and sizes the PatternParser when a data
            // file is read.
            m_XNumberOfLanes = this.Handler.GetProperty("DPHY1.Link", "AWG Setup", "Lanes");
            m_XSkewCalMode = this.Handler.GetProperty(this.Handler.Location, "Pattern", "SkewCalMode");

            m_XHsDataBits = this.Handler.GetProperty(this.Handler.Location, "Pattern", "HsDataBits");
            m_XLpDataBits = this.Handler.GetProperty(this.Handler.Location, "Pattern", "LpDataBits");

            return es;
        }

        /// <summary>
        /// The checks run in a fixed order and each appends its result, so a failing update does
        /// not stop the later ones.
        /// </summary>
        public IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();

            // get changes
            bool isConnected = this.Handler.GetPropertyValue(m_XConnected);

            // only react on the bit order change if we're not loading.
            if (this.Handler.ExecutionMode != StateCoreTransactionMode.LoadingFromIni && this.Handler.IsPropertyChanged(m_XLsbFirst))
            {
                executionState.Append(this.UpdateSyncWord());
            }

            // A pattern mode change resets skew calibration before any data is resent in this
            // pass.
            if (this.Handler.IsPropertyChanged(m_XPatternMode))
            {
                executionState.Append(this.ForceDisableSkewPatternMode());
            }

            // Because && binds tighter than ||, a Connected change triggers the resend only when
            // the new value is true, while a file or inline data change triggers it regardless.
            // For example, Connected going from true to false with no data change skips this
            // block.
            if (this.Handler.IsPropertyChanged(m_XHsDataFile) || this.Handler.IsPropertyChanged(m_XHsData) ||
                this.Handler.IsPropertyChanged(m_XConnected) && isConnected == true)
            {
                executionState.Append(this.UpdateHsDataPattern());
            }

            if (this.Handler.IsPropertyChanged(m_XLpDataFile) || this.Handler.IsPropertyChanged(m_XLpData) ||
                 this.Handler.IsPropertyChanged(m_XConnected) && isConnected == true)
            {
                executionState.Append(this.UpdateLpDataPattern());
            }

            if (this.Handler.IsPropertyChanged(m_XHsSyncWord))
            {
                executionState.Append(this.UpdateHsSyncWord());
            }

            if (this.Handler.IsPropertyChanged(m_XManualLpFraming))
            {
                executionState.Append(this.UpdateManualLpFraming());
            }

            if (this.Handler.IsPropertyChanged(m_XSequenceFileName))
            {
                executionState.Append(this.UpdateSequenceFileName());
            }

            return executionState;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Called when the bit order flips outside INI loading. It strips "0x", parses the rest as
        /// one hex byte, passes it through Byte2Binary, RevertString and Binary2Byte, and stores
        /// the result as "0x" plus uppercase hex without zero padding. For example, a result of 5
        /// is stored as "0x5". An empty or null sync word is left unchanged. byte.Parse throws on
        /// text that is not a single hex byte, and this method does not catch that exception.
        /// </summary>
        private IExecutionState UpdateSyncWord()
        {
            IExecutionState executionState = ExecutionState.Ok();

            string syncWord = this.Handler.GetPropertyValue(this.m_XHsSyncWord);
            if (!string.IsNullOrEmpty(syncWord))
            {
                string syncHex = syncWord.Replace("0x", "");
                byte syncByte = byte.Parse(syncHex, NumberStyles.HexNumber);
                string binary = m_Mal.DPhyFrameGenerator.Byte2Binary(syncByte);
                string revert = m_Mal.DPhyFrameGenerator.RevertString(binary);
                uint newByte = m_Mal.DPhyFrameGenerator.Binary2Byte(revert);

                this.Handler.SetPropertyValue(this.m_XHsSyncWord, "0x" + newByte.ToString("X"));
                this.Handler.MakePropertyPending(this.m_XHsSyncWord);
            }

            return executionState;
        }

        /// <summary>
        /// Sets SkewCalMode to false and marks it pending on every pattern mode change, whatever
        /// the new mode is.
        /// </summary>
        private IExecutionState ForceDisableSkewPatternMode()
        {
            IExecutionState executionState = ExecutionState.Ok();

            executionState.Append(this.Handler.SetPropertyValue(this.m_XSkewCalMode, false));
            this.Handler.MakePropertyPending(this.m_XSkewCalMode);

            return executionState;
        }

        /// <summary>
        /// Chooses the data source in order: the inline data if it changed, else the file if its
        /// path changed, else the current inline value (the reconnect case). An empty path returns
        /// Ok without touching the generator. The chosen text goes to the generator and is written
        /// back to HsData, so a file load appears as inline text. HsDataBits is set to the length
        /// of HsData[0] times 8; a first entry of length 4, for example, gives 32.
        /// </summary>
        private IExecutionState UpdateHsDataPattern()
        {
            IExecutionState executionState = ExecutionState.Ok();

            bool fileChanged = this.Handler.IsPropertyChanged(m_XHsDataFile);
            bool patternChanged = this.Handler.IsPropertyChanged(m_XHsData);

            string dataValue = "";

            try
            {
                if (patternChanged)
                {
                    dataValue = (string)this.Handler.GetPropertyValue(m_XHsData);
                }
                else if (fileChanged)
                {
                    // read file
                    int nLanes = (int)this.Handler.GetPropertyValue(m_XNumberOfLanes);
                    PatternParser patternParser = new PatternParser(nLanes);
                    string pathValue = (string)this.Handler.GetPropertyValue(m_XHsDataFile);

                    if (pathValue == String.Empty)
                        return executionState;

                    dataValue = patternParser.ReadFile(pathValue);
                }
                else
                {
                    dataValue = (string)this.Handler.GetPropertyValue(m_XHsData);
                }

                // The framing flag is copied before SetHsData on every update, so the generator
                // holds the current flag when it receives the data.
                m_Mal.DPhyFrameGenerator.ManualLpFraming = this.Handler.GetPropertyValue(m_XManualLpFraming); // set manual lp frame flag
                m_Mal.DPhyFrameGenerator.SetHsData(dataValue);

                executionState.Append(this.Handler.SetPropertyValue(this.m_XHsData, dataValue));
                executionState.Append(this.Handler.SetPropertyValue(this.m_XHsDataBits, m_Mal.DPhyFrameGenerator.HsData[0].Length * 8));

                this.Handler.MakePropertyPending(m_XHsData);
                this.Handler.MakePropertyPending(m_XHsDataBits);
            }
            catch (Exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Invalid HS Data format! Use hexadecimal format and ',' to separate the bytes.");
                // The exception detail is dropped. Only the fixed message, with the configure
                // error code, is appended.
                executionState.Append((int)DPhyPlugInErrors.EN_ERR_DPHY_MODULE_CONFIGURE, (int)ValiFrameDriverErrors.GenericImplementationDetail, sb.ToString());
            }

            return executionState;
        }

        /// <summary>
        /// Uses the same source selection, early return on an empty path and error handling as
        /// UpdateHsDataPattern, applied to the LP properties.
        /// </summary>
        private IExecutionState UpdateLpDataPattern()
        {
            IExecutionState executionState = ExecutionState.Ok();

            bool fileChanged = this.Handler.IsPropertyChanged(m_XLpDataFile);
            bool patternChanged = this.Handler.IsPropertyChanged(m_XLpData);

            string dataValue = "";

            try
            {
                if (patternChanged)
                {
                    dataValue = (string)this.Handler.GetPropertyValue(m_XLpData);
                }
                else if (fileChanged)
                {
                    // read file
                    int nLanes = (int)this.Handler.GetPropertyValue(m_XNumberOfLanes);
                    PatternParser patternParser = new PatternParser(nLanes);
                    string pathValue = (string)this.Handler.GetPropertyValue(m_XLpDataFile);

                    if (pathValue == String.Empty)
                        return executionState;

                    dataValue = patternParser.ReadFile(pathValue);
                }
                else
                {
                    dataValue = (string)this.Handler.GetPropertyValue(m_XLpData);
                }

                m_Mal.DPhyFrameGenerator.ManualLpFraming = this.Handler.GetPropertyValue(m_XManualLpFraming); // set manual lp frame flag
                m_Mal.DPhyFrameGenerator.SetLpData(dataValue);

                executionState.Append(this.Handler.SetPropertyValue(this.m_XLpData, dataValue));
                // The bit count depends on framing. With manual framing it is LpRawData.Length /
                // 2, so a length of 16 gives 8. Otherwise it is the length of LpData[0] times 8.
                if (this.Handler.GetPropertyValue(m_XManualLpFraming))
                    executionState.Append(this.Handler.SetPropertyValue(this.m_XLpDataBits, m_Mal.DPhyFrameGenerator.LpRawData.Length / 2)); // raw LP data
                else
                    executionState.Append(this.Handler.SetPropertyValue(this.m_XLpDataBits, m_Mal.DPhyFrameGenerator.LpData[0].Length * 8));
                this.Handler.MakePropertyPending(m_XLpData);
                this.Handler.MakePropertyPending(m_XLpDataBits);

            }
            catch (Exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Invalid LP Data format! Use hexadecimal format and ',' to separate the bytes.");
                executionState.Append((int)DPhyPlugInErrors.EN_ERR_DPHY_MODULE_CONFIGURE, (int)ValiFrameDriverErrors.GenericImplementationDetail, sb.ToString());
            }

            return executionState;
        }

        /// <summary>
        /// Hands the sync text to SetSyncByte. If that throws, it reports the error, restores the
        /// property's last value and marks it pending, so the reverted text replaces the rejected
        /// one.
        /// </summary>
        private IExecutionState UpdateHsSyncWord()
        {
            IExecutionState executionState = ExecutionState.Ok();

            try
            {
                m_Mal.DPhyFrameGenerator.SetSyncByte(this.Handler.GetPropertyValue(m_XHsSyncWord));
            }
            catch (Exception)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("The HS Sync Word is not valid! Expecting a 8 bit hexadecimal (e.g. 0xFF). The value will be reverted to the last valid value!");
                executionState.Append((int)DPhyPlugInErrors.EN_ERR_DPHY_MODULE_CONFIGURE, (int)ValiFrameDriverErrors.GenericImplementationDetail, sb.ToString());

                string lastValue = this.Handler.GetPropertyLastValue(m_XHsSyncWord);
                this.Handler.SetPropertyValue(this.m_XHsSyncWord, lastValue);
                this.Handler.MakePropertyPending(this.m_XHsSyncWord);
            }

            return executionState;
        }

        /// <summary>
        /// Copies the new framing flag to the generator and feeds it the stored LpData again, so
        /// the data is set under the new flag. In Frames or FCHCLock mode the sequence file is
        /// reloaded with true as the second argument; other modes skip the reload. LpDataBits is
        /// then recalculated with the same rule as in UpdateLpDataPattern. Unlike the data
        /// handlers, this method includes the exception message in the report.
        /// </summary>
        private IExecutionState UpdateManualLpFraming()
        {
            IExecutionState executionState = ExecutionState.Ok();

            try
            {
                // get changes
                PatternModeType mode = this.Handler.GetPropertyValue(m_XPatternMode);
                // set the new manual lp framing mode
                m_Mal.DPhyFrameGenerator.ManualLpFraming = this.Handler.GetPropertyValue(m_XManualLpFraming); // set manual lp frame flag

                // read the last data
                string lpDataString = this.Handler.GetPropertyValue(m_XLpData);
                // This is the last stored LP text, not a file read, so a pending file path change
                // is not applied here.
                m_Mal.DPhyFrameGenerator.SetLpData(lpDataString);

                // only if we're running in frame mode!
                if (mode == PatternModeType.Frames || mode == PatternModeType.FCHCLock)
                    m_Mal.DPhyFrameGenerator.LoadSequenceFromFile(this.Handler.GetPropertyValue(m_XSequenceFileName), true);

                // update lp data bits
                if (this.Handler.GetPropertyValue(m_XManualLpFraming))
                    executionState.Append(this.Handler.SetPropertyValue(this.m_XLpDataBits, m_Mal.DPhyFrameGenerator.LpRawData.Length / 2)); // raw LP data
                else
                    executionState.Append(this.Handler.SetPropertyValue(this.m_XLpDataBits, m_Mal.DPhyFrameGenerator.LpData[0].Length * 8));
                this.Handler.MakePropertyPending(m_XLpDataBits);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Failed to the set the manual LP framing! " + e.Message);
                executionState.Append((int)DPhyPlugInErrors.EN_ERR_DPHY_MODULE_CONFIGURE, (int)ValiFrameDriverErrors.GenericImplementationDetail, sb.ToString());
            }

            return executionState;
        }

        /// <summary>
        /// Loads the sequence with false as the second argument, in contrast to the true passed
        /// after a framing change. On failure it reports the error together with its message and
        /// sets the property back to its last value.
        /// </summary>
        private IExecutionState UpdateSequenceFileName()
        {
            IExecutionState executionState = ExecutionState.Ok();

            try
            {
                m_Mal.DPhyFrameGenerator.LoadSequenceFromFile(this.Handler.GetPropertyValue(m_XSequenceFileName), false);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Could not load sequence! " + e.Message);
                executionState.Append((int)DPhyPlugInErrors.EN_ERR_DPHY_MODULE_CONFIGURE, (int)ValiFrameDriverErrors.GenericImplementationDetail, sb.ToString());

                // reset to last value!
                this.Handler.SetPropertyValue(this.m_XSequenceFileName, this.Handler.GetPropertyLastValue(m_XSequenceFileName));
            }

            return executionState;
        }

        #endregion
    }
}
