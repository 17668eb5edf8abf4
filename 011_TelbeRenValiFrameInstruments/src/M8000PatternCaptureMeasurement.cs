namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Captures the incoming data pattern into instrument memory and installs it as the error
    /// detector's compare pattern for the sequence named by EdSequenceName.
    /// </summary>
    public class M8000PatternCaptureMeasurement
    {

        private const string PatternRootPath = "current:N5990/";
        private const string EdSequenceName = "VFDataInSequence";
        private const string BlockStub = "###";

        private readonly VFAgM8000 m_M8020A;
        private readonly PatternCaptureConfig m_Config;

        public M8000PatternCaptureMeasurement(VFAgM8000 m8020a, PatternCaptureConfig config)
        {
            // Both limits sit below int.MaxValue, so the later (int) casts of HoldOff and
            // CaptureDepth in Run cannot overflow.
            if (config.HoldOff > 2147473648ul)
            {
                throw new ArgumentException("Value " + config.HoldOff + " is out of range");
            }

            if (config.CaptureDepth > 2147473648ul)
            {
                throw new ArgumentException("Value " + config.CaptureDepth + " is out of range");
            }

            m_M8020A = m8020a;
            m_Config = config;
        }

        /// <summary>
        /// Returns false only when both attempts end in a status other than Finished; saving and
        /// loading happen only after a Finished run.
        /// </summary>
        public bool CaptureAndLoadPattern()
        {
            var finished = true;

            // In case the oscilloscope hasn't enough memory for the requested memory acquisition, the first time the acquisition
            // could fail while the second time it succeeds because some previous memory has been freed by the System.
            var numberOfAttempts = 2;

            for (var i = 0; i < numberOfAttempts; i++)
            {
                // Init runs on every attempt, so a retry starts from a freshly created measurement
                // rather than the one that failed.
                Init();

                if (this.Run().Status == PatternCaptureStatus.Finished)
                {
                    this.SaveCapturedData(true);
                    this.LoadCapturedData();
                    finished = true;
                    break;
                }
                else
                {
                    finished = false;
                }
            }

            return finished;
        }

        private void Init()
        {
            var measurementList = this.m_M8020A.ListAllPatternCaptureMeasurements();
            // The instrument answers with a quoted empty list when no measurement exists, and
            // deletion is then skipped.
            if (measurementList != "\"\"")
            {
                this.m_M8020A.DeleteAllPatternCaptureMeasurements();
            }
            // Creating with the same MeasurementId each time relies on the earlier deletion having
            // removed any leftover measurement.
            this.m_M8020A.CreatePatternCaptureMeasurement(this.m_Config.MeasurementId);

            // For some obscure reason, at least on a M8020A, the applying of the pattern capture config can fail if it is 
            // invoked to quickly after a creating a measurement. This has already been reported to Keysight.
            Thread.Sleep(500);
            this.ApplyConfig();
        }

        private void ApplyConfig()
        {
            this.m_M8020A.SetPatternCaptureLocation(this.m_Config.MeasurementId, this.m_Config.LocationId);
            this.m_M8020A.SetPatternCaptureTrigger(this.m_Config.MeasurementId, this.m_Config.Trigger);
            this.m_M8020A.SetPatternCaptureSlope(this.m_Config.MeasurementId, this.m_Config.Slope);
            this.m_M8020A.SetPatternCaptureHoldOff(this.m_Config.MeasurementId, this.m_Config.HoldOff);
            this.m_M8020A.SetPatternCaptureDepth(this.m_Config.MeasurementId, this.m_Config.CaptureDepth);
        }

        private PatternCaptureResult Run()
        {
            this.m_M8020A.StartPatternCaptureMeasurement(this.m_Config.MeasurementId);

            // The captured memory is quite big. So the acquisition and waiting time need to be also quite big
            Thread.Sleep(2000);

            // HoldOff and CaptureDepth are copied from the config, not read back from the
            // instrument.
            PatternCaptureResult result = new PatternCaptureResult
            {
                Status = this.m_M8020A.GetPatternCaptureMeasurementStatus(this.m_Config.MeasurementId, this.m_Config.LocationId),
                FirstError = this.m_M8020A.GetPatternCaptureMeasurementFirstError(this.m_Config.MeasurementId, this.m_Config.LocationId),
                LastError = this.m_M8020A.GetPatternCaptureMeasurementLastError(this.m_Config.MeasurementId, this.m_Config.LocationId),
                ErrorCount = this.m_M8020A.GetPatternCaptureMeasurementErrorCount(this.m_Config.MeasurementId, this.m_Config.LocationId),
                HoldOff = (int)this.m_Config.HoldOff,
                CaptureDepth = (int)this.m_Config.CaptureDepth,
            };

            return result;
        }

        /// <summary>
        /// The caught exception is rethrown as a plain Exception carrying only its message, so its
        /// type and stack trace are lost.
        /// </summary>
        private void SaveCapturedData(bool overwrite = false)
        {
            try
            {
                // change the sequence to a simple prbs7 (as default sequence is prbs31) in order to 
                // save only this short sequence and not the PRBS31 (which would be a lot of data)
                this.SetDummySequence();

                // This must follow SetDummySequence, because saving while the longer default
                // sequence is active would store far more data.
                this.m_M8020A.SavePatternCaptureData(this.m_Config.MeasurementId, this.m_Config.LocationId, this.GetPatternPath(), overwrite);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Could not save captured pattern <{0}> from measurement <{1}>. Exception: {2}",
                    this.GetPatternPath(), this.m_Config.MeasurementId, e.Message));
            }
        }

        /// <summary>
        /// This must run after SaveCapturedData, since the new sequence points at the file that
        /// call wrote.
        /// </summary>
        private void LoadCapturedData()
        {
            try
            {
                // Load the captured data into the error detector as new error detector pattern.
                this.SetPatternCompareSequence();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Could not load captured pattern <{0}> to sequence <{1}>. Exception: {2}",
                    this.GetPatternPath(), M8000PatternCaptureMeasurement.EdSequenceName, e.Message));
            }
        }

        /// <summary>
        /// Keeps the device's sequence text up to "&lt;sequence&gt;" and replaces the body with one
        /// block of CaptureDepth length whose content is the BlockStub placeholder. For example, a
        /// depth of 4096 gives length="4096". If "&lt;sequence&gt;" is absent, IndexOf returns -1
        /// and Substring throws.
        /// </summary>
        private string GetSequenceTemplate()
        {
            var template = this.m_M8020A.GetSequence(M8000PatternCaptureMeasurement.EdSequenceName);
            var sequenceStart = template.Substring(0, template.IndexOf("<sequence>"));
            var sb = new StringBuilder();
            sb.Append(sequenceStart);
            sb.Append("<sequence>");
            sb.Append(string.Format("<syncAndLoopBlock length=\"{0}\">", this.m_Config.CaptureDepth));
            sb.Append(M8000PatternCaptureMeasurement.BlockStub);
            sb.Append("</syncAndLoopBlock>");
            sb.Append("</sequence>");
            sb.Append("</sequenceDefinition>");
            return sb.ToString();
        }

        private void SetDummySequence()
        {
            var template = this.GetSequenceTemplate();
            var pattern = "<prbs polynomial=\"2^7-1\" />";

            // BlockStub occurs once in the template, so only the block body is replaced.
            template = template.Replace(M8000PatternCaptureMeasurement.BlockStub, pattern);
            // Only the configured location receives the sequence.
            this.m_M8020A.SetSequence(M8000PatternCaptureMeasurement.EdSequenceName, template, new[] { this.m_Config.LocationId });
        }

        private void SetPatternCompareSequence()
        {
            var template = this.GetSequenceTemplate();
            var pattern = string.Format("<pattern source=\"{0}\" />", this.GetPatternPath());

            template = template.Replace(M8000PatternCaptureMeasurement.BlockStub, pattern);
            this.m_M8020A.SetSequence(M8000PatternCaptureMeasurement.EdSequenceName, template, new[] { this.m_Config.LocationId });
        }

        private string GetPatternPath()
        {
            // For a MeasurementId of "M1", this gives "current:N5990/M1Pattern". Save and load
            // share this path, so they must stay in step.
            return PatternRootPath + this.m_Config.MeasurementId + "Pattern";
        }
    }
}
