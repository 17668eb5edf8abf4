using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Logging;
using System.ComponentModel.Composition;
using System.Runtime.Versioning;
using System.Text;
using TelbeRen.ValiFrame.Instruments;


namespace TelbeRen.DPhyEditor.DPhy.Model
{
    /// <summary>
    /// Holds the frame generator and system objects for the plug-in, and forwards generator
    /// progress to the plug-in model.
    /// </summary>
    public class DPhyModuleAbstractionLayer : PluginApplicationModuleAbstractionLayer, INotifyPropertyChanged
    {
        #region LOCAL VARIABLES

        /// <summary>
        /// Name of Component Definition File.
        /// Contains the ppn structure with things like property names and default values.
        /// </summary>
        public const string ComponentDefinitionFileName = "DPhyPluginComponentDefinition";
        /// <summary>
        /// A physical location is a physical instrument relation in an application.
        /// For generating real SW threads, DLLs, COM, TCP/IP instrument relations.
        /// </summary>
        public const string PhysicalLocation = "DPHY";

        /// <summary>
        /// Second physical location name next to PhysicalLocation.
        /// </summary>
        public const string PhysicalLocation1 = "DPHY1";
        /// <summary>
        /// Name of the SCPI definition file.
        /// Contains the definition of SCPI commands with links to corresponding property nodes.
        /// </summary>
        public const string ScpiDefinitionFileName = "DPhyScpiNodes";
        #endregion


        private TelbeRen.ValiFrame.Instruments.MipiPatternGenerator m_DPhyFrameGenerator;

        /// <summary>
        /// Provides a function to generate Frames according to D-PHY or M-PHY standards.
        /// </summary>
        public MipiPatternGenerator DPhyFrameGenerator
        {
            get { return m_DPhyFrameGenerator; }
        }

        private TelbeRen.ValiFrame.Instruments.MipiSystem m_DPhySystem;

        public MipiSystem DPhySystem
        {
            get { return m_DPhySystem; }
        }

        private List<MipiLevels> m_VoltageLevels;
        public List<MipiLevels> VoltageLevels
        {
            get { return m_VoltageLevels; }
            set { m_VoltageLevels = value; }
        }

        public DPhyPluginModel PluginModel { get; set; }



        /// <summary>
        /// Intialization function of the D-PHY plug-in
        /// </summary>
        /// <param name="environment">Plugin environment object</param>
        /// <param name="getModelInfo">Delegate to obtain runtime model information</param>
        /// <param name="configurationContext">Currently inactive</param>
        /// <returns>True if initialization is successful</returns>
        public override IExecutionState Initialize(
            IPluginEnvironment environment,
            Func<PluginModelInfo> getModelInfo,
            object configurationContext)
        {
            // The base state is returned even when the base reported an error; later failures are
            // appended to it rather than replacing it.
            IExecutionState executionState = base.Initialize(environment, getModelInfo, configurationContext);

            // Any exception while creating the generator, the system or the level list is turned
            // into an error entry instead of escaping Initialize.
            try
            {
                // Instantiate the frame generator and the system
                this.m_DPhyFrameGenerator = new MipiPatternGenerator();
                this.m_DPhySystem = new MipiSystem();

                // Must run before anything reads VoltageLevels, which is null until then.
                this.FillVoltageList();

                // Register frame generator events
                this.m_DPhyFrameGenerator.Progress += this.DPhyFrameGenerator_Progress;
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Failed to initialize the module abstraction layer!");
                stringBuilder.AppendLine(ex.Message);

                // ERR_DATA_REPO_INIT_FAILED
                executionState.Append(-241, 58080, stringBuilder.ToString());
            }

            return executionState;
        }

        private void FillVoltageList()
        {
            this.m_VoltageLevels = new List<MipiLevels>();

            // Seven default level sets, one per list index 0..6, the same count as the complete
            // lane indices.
            for (int i = 1; i <= 7; i++)
            {
                this.m_VoltageLevels.Add(new MipiLevels());
            }
        }

        /// <summary>
        /// Runs on whatever thread the generator raises Progress from, and needs PluginModel to be
        /// set beforehand or it throws.
        /// </summary>
        private void DPhyFrameGenerator_Progress(object sender, ProgressStatusArg status)
        {
            // A reported 1 (done) is held at 0.99, so the model never shows complete from this
            // event alone and something else must set the final value.
            if (status.Progress == 1)
            {
                PluginModel.Progress = 0.99;
            }
            else
            {
                PluginModel.Progress = status.Progress;
            }
            PluginModel.DetailedStatus = status.Status;

        }

        /// <summary>
        /// Disconnects the system and unsubscribes from the generator before base cleanup; both are
        /// null checked because Initialize may have failed before creating them.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            if (this.m_DPhySystem != null)
            {
                this.m_DPhySystem.Disconnect();
            }

            if (this.m_DPhyFrameGenerator != null)
            {
                this.m_DPhyFrameGenerator.Progress -= this.DPhyFrameGenerator_Progress;
            }

            base.Dispose(disposeManagedResources);
        }
    }
}
