/*
 * Drives a C-PHY frame generator plugin in its host environment by turning typed setter calls into
 * named property settings and plugin commands. SetM8000StateCore stores the environment and
 * derives the connected flag from Offline; Attach then lazily finds or creates the plugin model,
 * takes its public state core and registers this object as a client, keeping the returned ticket.
 * Every setter builds PropertySetting arrays (group name, property name, value) and passes them to
 * SetPropertyValues. That method either sends them at once through ExecuteCommand, which blocks
 * until the plugin has processed the command, or collects them between StartTransaction and
 * EndTransaction into a single command. When not connected, nearly every method returns early
 * without touching the plugin.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.SeriesM80XX.Mipi;
using Agilent.SeriesM80XX.Api;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System.Collections.Generic;
using Agilent.SeriesM80XX.Mipi.CPhy;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Built on VFBaseInstrument, from which it takes Connected, Offline, m_Connected and the
	/// m_model/m_company values it fills in. Shared state is m_stateCore, m_myStateCoreId,
	/// m_runnable, m_PlugInModel and the transaction pair m_Transaction/m_CommandSet; Attach sets
	/// the first four and Detach clears them.
	/// </summary>
	public class PlugInCPhyEditor : VFBaseInstrument, IVFCPhyEditor
	{
		//-----------------------------------------------------------------------------------------
		// Members
		//-----------------------------------------------------------------------------------------
		private const string s_frameGeneratorPluginKind = "C-Phy Frame Generator";
		/// <summary>
		/// Passed together with the kind when Attach looks up or creates the plugin model, so the
		/// pair of strings selects exactly one model.
		/// </summary>
		private const string s_frameGeneratorModel = "CTSMODEL1";
		//
		// our dictionary entry, so the transactions get combined
		private ICommandSetProperty m_CommandSet;
		//
		// our state core
		protected IPublicStateCoreProvider m_stateCore;
		//
		// the environment
		protected IPluginEnvironment m_environment;
		//
		// our ID
		protected Guid m_myStateCoreId;
		//
		// the plugin model to be shown by UI
		private IPluginModel m_PlugInModel;
		//
		private IRunnable m_runnable;
		//
		protected string m_uniqueName;
		//
		// are we within a transaction ?
		private bool m_Transaction;
		//
		private bool m_Stopped;

		//
		// ptor and dtor
		//
		public PlugInCPhyEditor() : base(("CPhy PlugIn"))
		{
			// The reported model is the same kind string Attach uses, so the instrument and the
			// plugin it drives carry one identity; the company value is a fixed vendor string.
			m_model.Value = s_frameGeneratorPluginKind;
			m_company.Value = "Keysight Technologies";
		}

		/// <summary>
		/// Same setup as the parameterless constructor, which passes a fixed name to the base
		/// instead.
		/// </summary>
		public PlugInCPhyEditor(string name) : base(name)
		{
			m_model.Value = s_frameGeneratorPluginKind;
			m_company.Value = "Keysight Technologies";
		}

		/// <summary>
		/// The finalizer runs the same Detach path as Dispose; because Detach nulls every field it
		/// releases, a second run finds nothing left and returns Ok.
		/// </summary>
		~PlugInCPhyEditor()
		{
			Dispose();
		}

		/// <summary>
		/// The execution state from Detach is dropped here, so unregister failures are not reported
		/// to the caller of Dispose.
		/// </summary>
		public void Dispose()
		{
			Detach();
		}

        /// <summary>
        /// Port name of a line in the property names: PHY_ALL, PHY_A, PHY_B or PHY_C.
        /// </summary>
        static string Phy(CPhyLineE line)
        {
            // ToString gives the enum member name and ToUpper makes mixed-case members match, e.g.
            // CPhyLineE.All becomes "PHY_ALL" and CPhyLineE.B becomes "PHY_B".
            return "PHY_" + line.ToString().ToUpper();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object is not an IPluginEnvironment. Nothing
        /// is attached here; the plugin is first contacted by whichever later method finds
        /// m_stateCore or m_runnable still null.
        /// </summary>
        public void SetM8000StateCore(Object environment, string uniqueName)
        {
            m_environment = (IPluginEnvironment)environment;
            m_uniqueName = uniqueName;

            // With Offline true, m_Connected stays false and every later setter, transaction and
            // run method returns at its Connected check without contacting the plugin.
            if (Offline)
            {
                m_Connected = false;
                return;
            }
            else
            {
                m_Connected = true;
            }
        }

        /// <summary>
        /// Returns Ok at once when disconnected or when a plugin model is already held, so repeated
        /// calls do the setup only once. Every caller in this class discards the returned state, so
        /// failures here show up only as null fields later.
        /// </summary>
        public IExecutionState Attach()
        {
            IExecutionState execState = ExecutionState.Ok();

            if (!Connected)
                return execState;

            // Detach sets m_PlugInModel back to null, which makes the next Attach run the whole
            // lookup and registration again.
            if (m_PlugInModel == null)
            {
                // An existing model of this kind and type is reused; only when the lookup returns
                // null is a new one created and registered under m_uniqueName.
                string type = PlugInCPhyEditor.s_frameGeneratorModel;
                //
                // search for the plugin model
                m_PlugInModel = m_environment.PluginAdministration.GetPluginModel(PlugInCPhyEditor.s_frameGeneratorPluginKind, type);
                //
                if (m_PlugInModel == null)
                {
                    // create a plugin model
                    execState.Append(m_environment.PluginAdministration.CreateNewPluginModel(PlugInCPhyEditor.s_frameGeneratorPluginKind, type, out m_PlugInModel));
                    // register it, under the name of the plugin
                    execState.Append(m_environment.PluginAdministration.Register(m_PlugInModel, m_uniqueName));
                }
                // Without a plugin model of this kind in the host nothing can be attached.
                if (m_PlugInModel == null)
                    return execState;
                // The as-cast yields null if the model is not IRunnable; Running,
                // SystemFrameGenerationProgress, Start and Stop read m_runnable after this.
                m_runnable = m_PlugInModel as IRunnable;
                //
                // get the input core of the plugin
                m_stateCore = (m_PlugInModel as IHasPublicStateCore).PublicStateCore;
                // register at the tracking to get commands to the pluin
                IClientTracking tracking = m_stateCore.CommandExecution.Clients;
                // The ticket fetched next is the Guid that ExecuteCommand passes with every queued
                // command and that Detach uses to unregister this client.
                execState.Append(tracking.RegisterClient(m_uniqueName));
                this.m_myStateCoreId = tracking.GetTicket(m_uniqueName);
            }
            return execState;
        }

        //
        // deregister at tracking and plugin
        public IExecutionState Detach()
        {
            // Undoes Attach in reverse order: first the tracking client by its ticket, then the
            // model in plugin administration; each step runs only if its field is set, and all
            // results are appended rather than thrown.
            IExecutionState execState = ExecutionState.Ok();
            //
            // unregister at tracking
            if (this.m_stateCore != null)
            {
                execState.Append(this.m_stateCore.CommandExecution.Clients.UnregisterClient(this.m_myStateCoreId));
                // Clearing the state core makes the next setter, query or ExecuteCommand call
                // Attach again.
                this.m_stateCore = null;
            }

            if (this.m_PlugInModel != null)
            {
                // unregister from plugin administration
                execState.Append(this.m_environment.PluginAdministration.Unregister(this.m_PlugInModel, this.m_uniqueName));

                // The runnable is cleared together with the model because it is the same object
                // seen through IRunnable.
                this.m_PlugInModel = null;
                this.m_runnable = null;
            }

            return execState;
        }

        /// <summary>
        /// Does nothing when disconnected, so EndTransaction, which also returns early then, never
        /// finds a half-started batch.
        /// </summary>
        public void StartTransaction()
        {
            if (Connected == false)
                return;

            // From here on SetPropertyValues appends to m_CommandSet instead of sending, until
            // EndTransaction or Reset clears the flag.
            m_Transaction = true;

            // Attaching before the batch is built is required because the command set comes from
            // the state core's command factory.
            if (m_stateCore == null)
                Attach();

            // start a new transaction
            if (this.m_CommandSet == null)
                this.m_CommandSet = m_stateCore.CommandExecution.CommandFactory.GetCommand<ICommandSetProperty>();
        }

        /// <summary>
        /// Sends every setting collected since StartTransaction as one command. Throws if no batch
        /// exists. On a failed result it clears the batch and the transaction flag, then throws.
        /// </summary>
        public void EndTransaction()
        {
            if (Connected == false)
                return;

            // Reached when EndTransaction is called without a matching StartTransaction, or twice
            // in a row, since the batch is set to null after each send.
            if (m_CommandSet == null)
                throw new Exception("No Transaction started. Internal Error in C-Phy Editor Driver!");

            //
            // end the transaction and send the command
            IExecutionState execState = ExecuteCommand(m_CommandSet);

			// Cleared also after a failed send, so the next StartTransaction creates a fresh
			// command set and later settings are sent.
			this.m_CommandSet = null;
            // With the flag cleared, later setters go back to sending each call as its own
            // command.
            m_Transaction = false;
            if (execState.IsOk == false)
                throw new Exception(execState.ListAllMessages());
        }
	                
        // 
        // transfer the command to the plugin by using the plugins synchronization
        public IExecutionState ExecuteCommand(ICommandBase cmd)
        {
            // Returns Ok without sending when disconnected. WaitOne is called without a timeout,
            // so this method returns only after the plugin signals the synchronization object; the
            // plugin's result is then appended to the returned state and nothing is thrown here.
            IExecutionState execState = ExecutionState.Ok();

            if (Connected == false)
                return execState;

            // Attach fills m_stateCore and m_myStateCoreId, both needed by the Enqueue call below.
            if (m_stateCore == null)
                Attach();

            // make a synchronization to hold until command is processed
            using (CommandExecutionSynchronization commandSynchronization = new CommandExecutionSynchronization())
           {
               // send executable command to the plugin
               this.m_stateCore.CommandExecution.CommandQ.Enqueue(this.m_myStateCoreId, cmd, commandSynchronization);
                // wait for plugin to process our command
                commandSynchronization.SyncEvent.WaitOne();
                //
                // get execution state from the command finally executed by plugin
                execState.Append(commandSynchronization.ExecState);          
            }

            // Callers decide whether a failed state becomes an exception; EndTransaction, the
            // immediate setter path, Reset, SendAWGStartTrigger and CalibrateAWG throw,
            // GetPropertyValues returns it.
            return execState;
        }

        // 
        // set properties value
		public void SetPropertyValues(params PropertySetting[] settings)
		{
			// Setters called while disconnected are dropped without error.
			if (Connected == false)
				return;

            // Inside a transaction nothing is sent now: e.g. StartTransaction, SetHsSymbolRate,
            // then SetSJ leaves three settings in m_CommandSet, all sent as one command by
            // EndTransaction.
            if (m_Transaction)
			{
				// collect multiple settings into one command

                foreach (PropertySetting s in settings)
                    this.m_CommandSet.ChangeSet.Add(s);
            }
            // transaction
            else
            {
                // immediate setting
                if (m_stateCore == null)
                    Attach();

                // construct a new set command
                ICommandSetProperty commandSet = m_stateCore.CommandExecution.CommandFactory.GetCommand<ICommandSetProperty>();
                // Outside a transaction each call builds its own command; all settings of one
                // array still travel together, so SetSJ's amplitude and frequency reach the plugin
                // in one command.
                foreach (PropertySetting s in settings)
                    commandSet.ChangeSet.Add(s);

                // ship the command
                IExecutionState execState = ExecuteCommand(commandSet);
                // A failed immediate send throws with every message, which stops the caller before
                // any later property it would have set.
                if (execState.IsOk == false)
                    throw new Exception(execState.ListAllMessages());
            }
        }

        //
        // read properties value
        public IExecutionState GetPropertyValues(params PropertyReading[] readings)
        {
            // When disconnected this returns Ok without querying.
            if (Connected == false)
                return ExecutionState.Ok();

            // Unlike SetPropertyValues this ignores the transaction flag and always sends at once,
            // and it returns the execution state instead of throwing.
            if (m_stateCore == null)
                Attach();

            // Each PropertyReading is added to the query set, so all readings of one call go out
            // in a single get command.
            ICommandGetProperty commandGet = m_stateCore.CommandExecution.CommandFactory.GetCommand<ICommandGetProperty>();
            foreach (PropertyReading r in readings)
                commandGet.QuerySet.Add(r);

            IExecutionState execState = ExecuteCommand(commandGet);
            return execState;
        }

        /// <summary>
        /// Acts only while a transaction is open: it drops the pending batch, clears the flag and,
        /// if connected, sends the factory-default command. Outside a transaction it returns true
        /// without contacting the plugin; it returns true or throws.
        /// </summary>
        public override bool Reset()
        {
            if (m_Transaction == true)
            {
                m_Transaction = false;
                // The batch is dropped before any check, so settings collected since
                // StartTransaction are discarded even when disconnected.
                m_CommandSet = null;
                if (Connected == false)
                    return true;

                if (m_stateCore == null)
                    Attach();

                // The factory requests ICommandSetToFactoryDefault; the result is held through the
                // ICommandSetToDefault interface.
                ICommandSetToDefault commandResetRegisers = m_stateCore.CommandExecution.CommandFactory.GetCommand<ICommandSetToFactoryDefault>();
                IExecutionState execState = ExecuteCommand(commandResetRegisers);
                if (execState.IsOk == false)
                    throw new Exception(execState.ListAllMessages());
            }
            return true;
        }

        //
        // High Speed Mode
        public void SetHsSymbolRate(double symbolRate)
		{
			// Every setter follows this shape: a PropertySetting with two null leading arguments,
			// a group name, a property name and the value. Group and property strings must match
			// the plugin's names exactly, since nothing here checks them before sending.
			PropertySetting[] gs = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"High Speed Mode","SymbolRate", symbolRate)
			};

            // One setting, so outside a transaction this is one command that throws on failure.
            SetPropertyValues(gs);
        }

		public void SetHsTerminationResistor(double resistorValue)
		{
			// Same property name as the low power setter; only the "High Speed Mode" group tells
			// them apart.
			PropertySetting[] gt = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"High Speed Mode","TerminationResistor", resistorValue)
			};

            SetPropertyValues(gt);
        }

        public void SetHsTerminationVoltage(double voltageValue)
        {
            // Value is sent as given; no range check is made here.
            PropertySetting[] gu = new PropertySetting[1]
            {
                new PropertySetting(null, null, "High Speed Mode", "TerminationVoltage", voltageValue)
            };

            SetPropertyValues(gu);
        }

        // arg "line" = 0:both(A,B or A,B,C) / 1:phyA / 2:phyB / 3:phyC
        public void SetHsHighLevel(CPhyLineE line, double voltageValue)
        {
			// Phy appends the line's port name, so CPhyLineE.A yields the property
			// "HighSpeedHighLevelPHY_A"; the plugin must expose a property with exactly that name
			// for each value passed.
			PropertySetting[] gv = new PropertySetting[1]
			{      
                new PropertySetting(null, null,"High Speed Mode","HighSpeedHighLevel"+Phy(line), voltageValue)
			};

            // Inside a transaction the generated property name is only checked by the plugin when
            // EndTransaction sends the batch.
            SetPropertyValues(gv);
        }

        // arg "line" = 0:both(A,B or A,B,C) / 1:phyA / 2:phyB / 3:phyC
        public void SetHsLowLevel(CPhyLineE line, double voltageValue)
        {
			// Same naming as the high level: CPhyLineE.All gives "HighSpeedLowLevelPHY_ALL".
			PropertySetting[] gw = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"High Speed Mode","HighSpeedLowLevel"+Phy(line), voltageValue)
            };

            SetPropertyValues(gw);
        }

        // arg "line" = 0:both(A,B or A,B,C) / 1:phyA / 2:phyB / 3:phyC
        public void SetHsMidLevel(CPhyLineE line, double voltageValue)
        {
			// E.g. CPhyLineE.B gives the property "HighSpeedMidLevelPHY_B".
			PropertySetting[] gx =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"High Speed Mode","HighSpeedMidLevel"+Phy(line), voltageValue)
            };

            SetPropertyValues(gx);
        }

        public void SetHsFallTime(double timeValue)
        {
			// Rise and fall times belong to the "Impairments" group, not to "High Speed Mode".
			PropertySetting[] gx =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","HsFallTime", timeValue)
            };

            SetPropertyValues(gx);
        }

        public void SetHsRiseTime(double timeValue)
        {
			// Separate command from the fall time outside a transaction; batch both to send them
			// together.
			PropertySetting[] gy =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","HsRiseTime", timeValue)
            };

            SetPropertyValues(gy);
        }

        public void SetBUJRms(double rmsValue)
        {
			// The RMS value is written to the "RandomJitterStdDev" property.
			PropertySetting[] gf =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","RandomJitterStdDev", rmsValue)
            };

            SetPropertyValues(gf);
        }

        public void SetSJ(double amplitude, double frequency)
        {
			// Both settings share one array, so amplitude and frequency are sent together, or
			// added together to an open batch.
			PropertySetting[] gg = new PropertySetting[2]
            {      
                new PropertySetting(null, null,"Impairments","SinusoidalJitterAmplitude", amplitude),
                new PropertySetting(null, null,"Impairments","SinusoidalJitterFrequency", frequency)
            };

            SetPropertyValues(gg);
        }

        public void SetHsDcd(double amplitude)
        {
			// The amplitude argument sets the "HighSpeedDutyCycle" property.
			PropertySetting[] gh =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","HighSpeedDutyCycle", amplitude)
            };

            SetPropertyValues(gh);
        }

        // arg "line" = 0:both(A,B or A,B,C) / 1:phyA / 2:phyB / 3:phyC
        public void SetDelay(CPhyLineE line, double timeValue)
        {
			// Skew property names are built the same way, from "Skew" plus the line's port name.
			PropertySetting[] gi =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","Skew"+Phy(line), timeValue)
            };

            // E.g. CPhyLineE.C gives "SkewPHY_C".
            SetPropertyValues(gi);
        }

        //
        // Low Power Mode
        public void SetLpSymbolRate(double symbolRate)
        {
			// Same property names as the high speed setters; the "Low Power Mode" group selects
			// the other mode.
			PropertySetting[] gj =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Low Power Mode","SymbolRate", symbolRate)
            };

            SetPropertyValues(gj);
        }

        public void SetLpTerminationResistor(double resistorValue)
        {
			// Paired with SetHsTerminationResistor by property name; differs only in the group.
			PropertySetting[] gk =new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Low Power Mode","TerminationResistor", resistorValue)
            };

            SetPropertyValues(gk);
        }
        public void SetLpTerminationVoltage(double voltageValue)
        {
            // Value is sent as given to the low power group.
            PropertySetting[] gk2 = new PropertySetting[1]
            {
                new PropertySetting(null, null,"Low Power Mode","TerminationVoltage", voltageValue)
            };

            SetPropertyValues(gk2);
        }
        // arg "line" = 0:both(A,B or A,B,C) / 1:phyA / 2:phyB / 3:phyC
        public void SetLpHighLevel(CPhyLineE line, double voltageValue)
        {
            // need to split Atom and Composite Ports
            if (line == CPhyLineE.A || line == CPhyLineE.B || line == CPhyLineE.C)
            {
                // Single lines get a suffixed name, e.g. CPhyLineE.C gives
                // "LowPowerHighLevelPHY_C"; any other value, including All, goes to the plain
                // "LowPowerHighLevel" property, unlike the high speed levels, which always take a
                // suffix.
                PropertySetting[] gl = new PropertySetting[1]
                {
                    new PropertySetting(null, null,"Low Power Mode","LowPowerHighLevel"+Phy(line), voltageValue)
                };

                SetPropertyValues(gl);
        } 
            else
            {
                // The unsuffixed property covers the combined port.
                PropertySetting[] gl = new PropertySetting[1]
                {
                    new PropertySetting(null, null,"Low Power Mode","LowPowerHighLevel", voltageValue)
                };

                SetPropertyValues(gl);
        }
     }

        public void SetLpPulseWidthModulation(bool enabled)
        {
			// Boolean switch in the "Impairments" group; the width itself is set by
			// SetLpPulseWidth.
			PropertySetting[] gp = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","EnablePulseWidth", enabled)
            };

            SetPropertyValues(gp);
        }

        public void SetLpPulseWidth(double width)
        {
			// The same width goes to lines A, B and C as three separate calls, so outside a
			// transaction that is three commands; a failure on A throws before B and C are sent.
			PropertySetting[] gqA = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","LowPowerPulseWidthA", width)
            };

            SetPropertyValues(gqA);

			PropertySetting[] gqB = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","LowPowerPulseWidthB", width)
            };

            SetPropertyValues(gqB);

			PropertySetting[] gqC = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Impairments","LowPowerPulseWidthC", width)
            };

            SetPropertyValues(gqC);
        }

        // arg "line" = 0:both(A,B or A,B,C) / 1:phyA / 2:phyB / 3:phyC
        public void SetLpLowLevel(CPhyLineE line, double voltageValue)
        {
            // need to split Atom and Composite Ports
            if (line == CPhyLineE.A || line == CPhyLineE.B || line == CPhyLineE.C)
            {
                // Same split as the low power high level: A, B and C take suffixed names,
                // everything else the plain "LowPowerLowLevel".
                PropertySetting[] gm = new PropertySetting[1]
                {
                    new PropertySetting(null, null,"Low Power Mode","LowPowerLowLevel"+Phy(line), voltageValue)
                };

                SetPropertyValues(gm);
            }
            else
            {
                PropertySetting[] gm = new PropertySetting[1]
                {
                    new PropertySetting(null, null,"Low Power Mode","LowPowerLowLevel", voltageValue)
                };

                SetPropertyValues(gm);
            }
        }

        //
        // Pattern
        public void SetPatternInitFile(string relativePath)
        {
            // The path string is sent unchanged; resolving it is left to the plugin.
            PropertySetting[] patternInitFile = new PropertySetting[1]
           {
                    new PropertySetting(null, null,"Pattern","PatternInitPath", relativePath)
           };

            SetPropertyValues(patternInitFile);
        }

        public void SetPatternLoop(CPhyPatternLoopE loopType)
        {
            PatternType type;
            // P9, P11 and P18 all map to BistSequence, so which sequence was asked for is not
            // carried by this property; PATT maps to CallUserPattern. Any other value throws
            // before anything is sent.
            switch (loopType)
            {
                case CPhyPatternLoopE.P9:
                case CPhyPatternLoopE.P11:
                case CPhyPatternLoopE.P18: type = PatternType.BistSequence; break;
                case CPhyPatternLoopE.PATT: type = PatternType.CallUserPattern; break;
                default: throw new Exception("Unknown value for Loop Pattern Type.");
            }
            PropertySetting[] menable = new PropertySetting[1]
           {
                    new PropertySetting(null, null,"Pattern","PatternLoopType", type)
           };

            SetPropertyValues(menable);
        }

        public void SetPatternLoopFile(string relativePath)
        {
            // Path is sent unchanged to the "PatternLoopPath" property.
            PropertySetting[] user = new PropertySetting[1]
           {
                    new PropertySetting(null, null,"Pattern","PatternLoopPath", relativePath)
           };

            SetPropertyValues(user);
        }

        public void SetPatternPRBSSeed(string seed)
        {
            // The seed is sent as a string, without parsing or checking here.
            PropertySetting[] user = new PropertySetting[1]
           {
                    new PropertySetting(null, null,"Pattern","PrbsSeed", seed)
           };

            SetPropertyValues(user);
        }

        //
        // Protocol
        public void SetProtocolAutoTransition(bool auto)
        {
			// Protocol setters write "Protocol" group properties whose names start with Tx and
			// differ from the method names, e.g. the request duration goes to "TxHsRequestLength".
			PropertySetting[] gs = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","AutoTransition", auto)
            };

            SetPropertyValues(gs);
        }

        public void SetProtocolHsRequestDuration(double timeValue)
        {
			// Time value is sent unchanged to "TxHsRequestLength".
			PropertySetting[] gt = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsRequestLength", timeValue)
            };

            SetPropertyValues(gt);
        }

        public void SetProtocolHsPrepareDuration(double timeValue)
        {
			// Time value is sent unchanged to "TxHsPrepareLength".
			PropertySetting[] gu = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsPrepareLength", timeValue)
            };

            SetPropertyValues(gu);
        }

        public void SetProtocolHsPreambleBeginPattern(string patternText)
        {
			// Pattern text goes to "TxHsPreamble" without checking its format.
			PropertySetting[] gv = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsPreamble", patternText)
            };

            SetPropertyValues(gv);
        }

        public void SetProtocolHsPreambleProgPattern(string relativePath)
        {
			// Unlike the other preamble setters, this sends a relative path, to "TxHsProgSeq".
			PropertySetting[] gw = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsProgSeq", relativePath)
            };

            SetPropertyValues(gw);
        }
        
        public void SetProtocolHsPreambleEndPattern(string patternText)
        {
         // Pattern text goes to "TxHsPreEnd".
         PropertySetting[] gx = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsPreEnd", patternText)
            };

            SetPropertyValues(gx);
        }

        public void SetProtocolHsSyncPattern(string patternText)
        {
			// Pattern text goes to "TxHsSyncWord".
			PropertySetting[] gy = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsSyncWord", patternText)
            };

            SetPropertyValues(gy);
        }

        public void SetProtocolHsPostPattern(string patternText)
        {
			// Pattern text goes to "TxHsPost".
			PropertySetting[] gz = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsPost", patternText)
            };

            SetPropertyValues(gz);
        }

        public void SetProtocolHsExitDuration(double timeValue)
        {
			// Time value goes to "TxHsExit".
			PropertySetting[] ha = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Protocol","TxHsExit", timeValue)
            };

            SetPropertyValues(ha);
        }

        //
        // AWG Setup
        public void SetAWGSampleRate(double samplingValue)
        {
			// Sample rate goes to the "AWG Setup" group, while the module type below uses the "AWG
			// Module" group.
			PropertySetting[] gs = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"AWG Setup","SampleRate", samplingValue)
			};

            SetPropertyValues(gs);
        }

        public void SetAWGModel(string model)
        {
			// Only the two listed strings are recognized; the first and any other string,
			// including null, select the default module type, so a mistyped model never throws.
			AwgModuleType awgModel = AwgModuleType.M8190A;
			switch (model)
			{
				case "M8190":
					awgModel = AwgModuleType.M8190A;
					break;
				case "M8195":
					awgModel = AwgModuleType.M8195;
					break;
				default:
					awgModel = AwgModuleType.M8190A;
					break;
			}

			PropertySetting[] gt = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"AWG Module","AwgModuleGui", awgModel)
            };

            SetPropertyValues(gt);
        }

        public void SetAWGStartMode(CPhyStartModeE mode)
        {
			// TRIG selects TriggerSequenceStart and IMM selects OnStart; a value matching neither
			// keeps the initial OnStart.
			StartupMode state = StartupMode.OnStart;
			switch (mode)
			{
				case CPhyStartModeE.TRIG:
					state = StartupMode.TriggerSequenceStart;
					break;
				case CPhyStartModeE.IMM:
					state = StartupMode.OnStart;
					break;
			}

            PropertySetting[] awgState = new PropertySetting[1]
            {
                    new PropertySetting(null, null,"AWG Setup","StartupMode", state)
            };

            SetPropertyValues(awgState);
        }
        /// <summary>
        /// Does nothing while disconnected and attaches first if needed. The lookup by the key
        /// "CPHY1.AWG Setup.TriggerSequenceStart" throws KeyNotFoundException if the plugin returns
        /// no command under that key.
        /// </summary>
        public void SendAWGStartTrigger()
        {
            if (Connected == false)
                return;

            if (m_stateCore == null)
                Attach();

			// The command lookup returns every command for this group and action keyed by full
			// path; the entry is then picked by key.
			IReadOnlyDictionary<string, ICommandBase> commands = this.m_stateCore.CommandActionHandler.GetCommandActionCommand(null, null, "AWG Setup", "TriggerSequenceStart");
            var cmd = commands["CPHY1.AWG Setup.TriggerSequenceStart"];
            // Sent through the same blocking ExecuteCommand path as the property commands.
            IExecutionState execState = ExecuteCommand(cmd);
            if (execState.IsOk == false)
                throw new Exception(execState.ListAllMessages());
        }

        //
        // AWG 1 / 2 Setup
        public void SetAWG1VisaAddress(string visaAddress)
        {
			// The two AWG resource setters differ only by group, "AWG1 Setup" or "AWG2 Setup".
			PropertySetting[] gs = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"AWG1 Setup","VisaResourceString", visaAddress)
			};

            SetPropertyValues(gs);
        }

        public void SetAWG2VisaAddress(string visaAddress)
        {
			// String is sent unchanged to the second AWG group.
			PropertySetting[] gs = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"AWG2 Setup","VisaResourceString", visaAddress)
			};

            SetPropertyValues(gs);
        }

        //
        // Oscilloscope Setup
        public void SetDSOVisaAddress(string visaAddress)
        {
			// Same "VisaResourceString" property, in the "Oscilloscope Setup" group.
			PropertySetting[] gs = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"Oscilloscope Setup","VisaResourceString", visaAddress)
			};

            SetPropertyValues(gs);
        }

        /// <summary>
        /// Returns false when disconnected; attaches first if no runnable is held.
        /// </summary>
        public bool Running()
        {
            if (Connected == false)
                return false;

			if (m_runnable == null)
                Attach();

            // find out whats going on
            RunStatus state = this.m_runnable.RunStatus;
            //
            // this plugin generates no data by itself
            if (state == RunStatus.Running)
                return true;
            // Only RunStatus.Running counts; every other status gives false.
            return false;
        }

        // the return value returns the progress of the Frame Generation in %
        public double SystemFrameGenerationProgress()
        {
            // Returns 0.0 when disconnected; otherwise the runnable's Progress, described as a
            // percentage by the comment above.
            if (Connected == false)
                return 0.0;

			if (m_runnable == null)
                Attach();

			return m_runnable.Progress;
        }

        /// <summary>
        /// Attaches if needed, then starts the runnable.
        /// </summary>
        public void Start()
        {
            IExecutionState execState = ExecutionState.Ok();

            if (Connected == false)
                return;

			if (m_runnable == null)
                Attach();

            execState.Append(this.m_runnable.Start());
            // Clearing the flag lets the next Stop call reach the plugin again.
            m_Stopped = false;
        }

        
        public void Stop()
        {
            if (Connected == false)
                return;
            // m_Stopped starts false, so the first Stop always runs; after that only a Start
            // re-enables it, making repeated Stop calls no-ops.
            if (m_Stopped)
                return;
            if (m_runnable == null)
                Attach();
            //
            // stop the driver; here we do better no use the execution state
            try
            {
                // Exceptions from the plugin are caught and ignored, and the flag below is set
                // either way.
                this.m_runnable.Stop();
            }
            catch (Exception)
            {

            }
            m_Stopped = true;
        }

        //
        // Trigger
        public void SetTriggerHighLevel(double levelValue)
        {
			// Trigger levels share the "Trigger" group with the start trigger mode set by
			// SetStartTriggerMode.
			PropertySetting[] gc = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Trigger","TriggerVoltageHigh", levelValue)
            };

            SetPropertyValues(gc);
        }

        public void SetTriggerLowLevel(double levelValue) 
        {
			// Value goes to "TriggerVoltageLow".
			PropertySetting[] gd = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Trigger","TriggerVoltageLow", levelValue)
            };

            SetPropertyValues(gd);
        }

        //
        // eSpike
        // "line" A:1 B:2 C:3 BOTH PORT:0
        public void SetESpikeArea(CPhyLineE line, double eSpikeArea) 
        {
            // A, B and C each write one property; All writes A, B and C as three separate sends. A
            // value matching none of the four sends nothing.
            if (line == CPhyLineE.A)
            {
				PropertySetting[] geA = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","ESpikeAreaA", eSpikeArea)
                };

                SetPropertyValues(geA);
            }
            else if (line == CPhyLineE.B)
            {
				PropertySetting[] geB = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","ESpikeAreaB", eSpikeArea)
                };

                SetPropertyValues(geB);
            }
			if (line == CPhyLineE.C)
			{
				PropertySetting[] geC = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeAreaC", eSpikeArea)
				};

				SetPropertyValues(geC);
			}
			// Outside a transaction All gives three commands, and a failure on A throws before B
			// and C.
			if (line == CPhyLineE.All)
            {
				PropertySetting[] geA = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","ESpikeAreaA", eSpikeArea)
                };
				
                SetPropertyValues(geA);

				PropertySetting[] geB = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","ESpikeAreaB", eSpikeArea)
                };

                SetPropertyValues(geB);

				PropertySetting[] geC = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeAreaC", eSpikeArea)
				};

				SetPropertyValues(geC);
			}
        }

        // "line" A:1 B:2 C:3 BOTH PORT:0
        public void SetESpikeLogicalOneInputVoltage(CPhyLineE line, double voltageValue)
        {
			// The plain "Logic1InputVoltage" property is written first for every line value, then
			// the per-line properties: A gives two sends ("Logic1InputVoltage" then
			// "Logic1InputVoltageA"), All gives four.
			PropertySetting[] geInputAll = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"eSpike","Logic1InputVoltage", voltageValue)
            };

            SetPropertyValues(geInputAll);

            if (line == CPhyLineE.A)
            {
				PropertySetting[] geA = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic1InputVoltageA", voltageValue)
                };
				
                SetPropertyValues(geA);
            }
            else if (line == CPhyLineE.B)
            {
				PropertySetting[] geB = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic1InputVoltageB", voltageValue)
                };

				SetPropertyValues(geB);
            }
			if (line == CPhyLineE.C)
			{
				PropertySetting[] geC = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","Logic1InputVoltageC", voltageValue)
				};

				SetPropertyValues(geC);
			}
			// All repeats the per-line write for A, B and C after the plain property.
			if (line == CPhyLineE.All)
            {
				PropertySetting[] geA = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic1InputVoltageA", voltageValue)
                };

                SetPropertyValues(geA);

				PropertySetting[] geB = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic1InputVoltageB", voltageValue)
                };
				
                SetPropertyValues(geB);

				PropertySetting[] geC = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","Logic1InputVoltageC", voltageValue)
				};

				SetPropertyValues(geC);
			}
        }

        // "line" A:1 B:2 C:3 BOTH PORT:0
        public void SetESpikeLogicalZeroInputVoltage(CPhyLineE line, double voltageValue)
        {
			// Same pattern as the logic one voltage: the plain "Logic0InputVoltage" first, then
			// the property or properties for the selected line.
			PropertySetting[] geInputAll = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"eSpike","Logic0InputVoltage", voltageValue)
            };

            SetPropertyValues(geInputAll);

            if (line == CPhyLineE.A)
            {
				PropertySetting[] geA = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic0InputVoltageA", voltageValue)
                };

                SetPropertyValues(geA);
            }
            else if (line == CPhyLineE.B)
            {
				PropertySetting[] geB = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic0InputVoltageB", voltageValue)
                };

                SetPropertyValues(geB);
            }
			if (line == CPhyLineE.C)
			{
				PropertySetting[] geC = new PropertySetting[1]
				{
					new PropertySetting(null, null, "eSpike", "Logic0InputVoltageC", voltageValue)
				};

				SetPropertyValues(geC);
			}
			// All adds the A, B and C properties, four sends in total with the plain one.
			if (line == CPhyLineE.All)
            {
				PropertySetting[] geA = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic0InputVoltageA", voltageValue)
                };

                SetPropertyValues(geA);

				PropertySetting[] geB = new PropertySetting[1]
                {      
                    new PropertySetting(null, null,"eSpike","Logic0InputVoltageB", voltageValue)
                };

                SetPropertyValues(geB);

				PropertySetting[] geC = new PropertySetting[1]
				{
					new PropertySetting(null, null, "eSpike", "Logic0InputVoltageC", voltageValue)
				};

				SetPropertyValues(geC);
			}
        }

		public void SetESpikeMode(CPhyLineE line, CPhyESpikeModeE eSpikeMode)
		{
			// map the GUI parameter onto the strongly-typed value the framework wants
			ESpikeMode mode;
			// BLEV maps to Full, LLEV to NoPrecharge, HLEV to NoDischarge and OFF to Off; an
			// unknown value throws before any property is sent.
			switch(eSpikeMode)
			{
				case CPhyESpikeModeE.BLEV:
					mode = ESpikeMode.Full;
					break;
				case CPhyESpikeModeE.LLEV:
					mode = ESpikeMode.NoPrecharge;
					break;
				case CPhyESpikeModeE.HLEV:
					mode = ESpikeMode.NoDischarge;
					break;
				case CPhyESpikeModeE.OFF:
					mode = ESpikeMode.Off;
					break;
				default:
					throw new Exception("Unknown E-Spike mode " + eSpikeMode);
			}

			// The chosen mode is then written per line the same way as the eSpike area: one
			// property for A, B or C, all three for All.
			if (line == CPhyLineE.A)
			{
				PropertySetting[] geA = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeModeA", mode)
				};

				SetPropertyValues(geA);
			}
			else if (line == CPhyLineE.B)
			{
				PropertySetting[] geB = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeModeB", mode)
				};

				SetPropertyValues(geB);
			}
			if (line == CPhyLineE.C)
			{
				PropertySetting[] geC = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeModeC", mode)
				};

				SetPropertyValues(geC);
			}
			if (line == CPhyLineE.All)
			{
				PropertySetting[] geA = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeModeA", mode)
				};
				
				SetPropertyValues(geA);

				PropertySetting[] geB = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeModeB", mode)
				};

				SetPropertyValues(geB);

				PropertySetting[] geC = new PropertySetting[1]
				{      
					new PropertySetting(null, null,"eSpike","ESpikeModeC", mode)
				};

				SetPropertyValues(geC);
			}
		}

        //
        // Amplifier
        public void SetOutOffset(double voltageValue)
        {
			// Offset goes to "AmplifierOffset" in the "Amplifier" group.
			PropertySetting[] ga = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Amplifier","AmplifierOffset",voltageValue)
            };

            SetPropertyValues(ga);
        }

        public void SetOutAmplitude(double voltageValue)
        {
			// The property name "Amplifieramplitude" is sent exactly as written and must match the
			// plugin's name with that casing.
			PropertySetting[] gb = new PropertySetting[1]
            {      
                new PropertySetting(null, null,"Amplifier","Amplifieramplitude", voltageValue)
            };

            SetPropertyValues(gb);
        }

        /// <summary>
        /// Only OPEN selects the termination-voltage setting; every other value selects 50 ohms.
        /// </summary>
        public void SetOutTermination(CPhyTermVoltageE resistorValue)
        {
            AmplifierTerminationResistor termination;
            if (resistorValue == CPhyTermVoltageE.OPEN)
                termination = AmplifierTerminationResistor.TermVoltage;
            else
                termination = AmplifierTerminationResistor.Ohms50;

            // The chosen enum value is sent to "AmplifierTerminationResistor".
            PropertySetting[] gr = new PropertySetting[1]
            {
                new PropertySetting(null, null,"Amplifier","AmplifierTerminationResistor", termination)
            };

            SetPropertyValues(gr);
        }

        //
        // Auto Deskew
        public void CalibrateAWG(CPhyDeskewModeE mode)
        {
            // The port calibration choice is set before the calibrate command so the calibration
            // runs with that port configuration. COMP selects four-port, every other
            // mode single-port.
            if (Connected == false)
                return;

            // The port choice uses the fully qualified PortCalibration type from the CPhy
            // namespace.
            if (mode == CPhyDeskewModeE.COMP)
            {
                PropertySetting[] gr = new PropertySetting[1]
                {      
                    new PropertySetting(null,null,"Calibration","PortCalibration", Agilent.SeriesM80XX.Mipi.CPhy.PortCalibration.FourPort)
                };

                SetPropertyValues(gr);
            }
            else
            {
                PropertySetting[] gr = new PropertySetting[1]
                {      
                    new PropertySetting(null,null,"Calibration","PortCalibration", Agilent.SeriesM80XX.Mipi.CPhy.PortCalibration.SinglePort)
                };

                SetPropertyValues(gr);
            }

            // m_stateCore is used without an Attach check here; the SetPropertyValues call above
            // attaches when outside a transaction, and StartTransaction has attached when inside
            // one.
            IReadOnlyDictionary<string, ICommandBase> commands = m_stateCore.CommandActionHandler.GetCommandActionCommand(null, null, "Calibration", "Calibrate");

            // The command is taken by the key "CPHY1.Link.CalibrateCommand"; the indexer throws
            // KeyNotFoundException if the returned dictionary has no entry under that key.
            var cmd = commands["CPHY1.Link.CalibrateCommand"];

            IExecutionState execState = ExecuteCommand(cmd);
            // A failed calibration throws with every message from the plugin.
            if (execState.IsOk == false)
                throw new Exception(execState.ListAllMessages());
        }

        //
        // Intersymbol Interference
        public void SetISIState(bool enable)
        {
			// Enabling ISI is separate from choosing the files; SetISI and SetISIScale set those.
			PropertySetting[] gi = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"Intersymbol Interference","IsiEnabled", enable)
			};

			SetPropertyValues(gi);
        }

        // "line" A:1 B:2 C:3 COMPOSITE PORT:0
        public void SetISI(CPhyLineE line, string trace)
        {
            // The port count is set before the file path, so the plugin reads the path with the
            // right port layout. All uses one single-port file on the unsuffixed property; any
            // other line uses one-port-of-many and a property named with the line's port name
            // appended.
            if (line == CPhyLineE.All)
			{
				// E.g. All sends NumPorts.Single and then the path to the plain
				// "IsiSParameterFilePath".
				NumPorts TrPorts = NumPorts.Single;
				PropertySetting[] gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Intersymbol Interference", "NumPorts", TrPorts)
				};

				SetPropertyValues(gc);

				PropertySetting[] gd = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Intersymbol Interference", "IsiSParameterFilePath", trace)
				};

				SetPropertyValues(gd);
			}
			else
			{
				// E.g. CPhyLineE.A sends NumPorts.OnePortOfMany and then the path to
				// "IsiSParameterFilePathPHY_A".
				NumPorts TrPorts = NumPorts.OnePortOfMany;
				PropertySetting[] gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Intersymbol Interference", "NumPorts", TrPorts)
				};

				SetPropertyValues(gc);

				PropertySetting[] gd2 = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Intersymbol Interference", "IsiSParameterFilePath" + Phy(line), trace)
				};

				SetPropertyValues(gd2);
			}
        }

		public void SetISIScale(double value)
		{
			// Scaling factor is sent unchanged to "IsiScalingFactor".
			PropertySetting[] gi = new PropertySetting[1]
			{      
				new PropertySetting(null, null,"Intersymbol Interference","IsiScalingFactor", value)
			};

			SetPropertyValues(gi);
		}

		//
		// Test Options
		public void SetStartTriggerMode(CPhyStartTriggerE mode)
		{
			TriggerStart modeValue;
			// Only LPH waits for the DUT command; every other value falls to the manual start
			// command.
			if (mode == CPhyStartTriggerE.LPH)
			{
				modeValue = TriggerStart.UponDutCommand;
			}
			else  // MANUAL
			{
				modeValue = TriggerStart.UponStartCommand;
			}

			// Written to the "Trigger" group, next to the trigger levels.
			PropertySetting[] gc = new PropertySetting[1]
			{
				new PropertySetting(null, null, "Trigger", "StartTrigger", modeValue)
			};

			SetPropertyValues(gc);
		}

		//
		// LP Interference Test
		public void SetLPInterference(CPhyLineE line, double amplitudePK)
		{
			// The amplitude goes to the hysteresis voltage of the selected line; All writes A,
			// B and C in turn, and other values send nothing.
			if (line == CPhyLineE.A)
			{
				PropertySetting[] gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Hysteresis", "InputHysteresisVoltageA", amplitudePK)
				};

				SetPropertyValues(gc);
			}
			else if (line == CPhyLineE.B)
			{
				PropertySetting[] gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Hysteresis", "InputHysteresisVoltageB", amplitudePK)
				};

				SetPropertyValues(gc);
			}
			else if (line == CPhyLineE.C)
			{
				PropertySetting[] gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Hysteresis", "InputHysteresisVoltageC", amplitudePK)
				};

				SetPropertyValues(gc);
			}
			else if (line == CPhyLineE.All)
			{
				PropertySetting[] gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Hysteresis", "InputHysteresisVoltageA", amplitudePK)
				};

				SetPropertyValues(gc);

				// The array variable is reused, but each new array is still its own
				// SetPropertyValues call, so All gives three sends.
				gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Hysteresis", "InputHysteresisVoltageB", amplitudePK)
				};

				SetPropertyValues(gc);

				gc = new PropertySetting[1]
				{
					new PropertySetting(null, null, "Hysteresis", "InputHysteresisVoltageC", amplitudePK)
				};

				SetPropertyValues(gc);
			}
		}
	}
}
