/*
 * Provides two commands that rewrite groups of instrument-state properties through a command
 * handler: one puts most DPHY1 properties back to their defaults, the other sets the link data
 * rates and protocol timings to computed minimums. Each is split into an outer behavior and an
 * inner command. Initialize binds the outer behavior to a handler and builds the inner command,
 * and the outer Go runs that inner command through the handler's ExecuteCommand. Each inner
 * command resolves its properties when it is constructed, posts a batched get query and waits,
 * derives values from the answers, then posts one batched set query and waits. Exceptions inside
 * an inner Go are caught and added to the returned execution state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;
using System.Threading;
using System.Globalization;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.DPhyEditor.Properties;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
	[Obfuscation(Exclude = true, Feature = "renaming")]
	class DPhyResetPropertyValuesToDefaultCommand : BaseClass,
        IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        private ICommandActionHandler m_Handler;
		private DPhyIscResetPropertyValuesToDefaultCommand m_IscResetPropertyValuesToDefaultCommand;

		/// <summary>
		/// Returns the inner command's type, so Initialize must run first; before that the field is
		/// null and the getter throws a NullReferenceException.
		/// </summary>
		public Type CancelType
		{
			get { return m_IscResetPropertyValuesToDefaultCommand.GetType(); }
		}

        /// <summary>
        /// Must run before Go, Cancel or CancelType take effect. The XML element and namespace are
        /// not read. The null check comes before any field is assigned.
        /// </summary>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState state = ExecutionState.Ok();
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

			m_Handler = containingHandler;
			// Building the inner command here fixes its property list at this moment, because its
			// constructor gathers the properties once.
			m_IscResetPropertyValuesToDefaultCommand = new DPhyIscResetPropertyValuesToDefaultCommand(containingHandler);
			m_Handler.AttachToProperty(m_Handler.Location, "System", "ResetPropertyValuesToDefault");

            return state;
        }

        /// <summary>
        /// If Initialize never ran, the inner field is null and Go returns an Ok state without
        /// doing anything. Otherwise the handler's result is appended to that Ok state.
        /// </summary>
        public IExecutionState Go()
        {
			IExecutionState state = ExecutionState.Ok();
			if (m_IscResetPropertyValuesToDefaultCommand != null)
			{				
				state.Append(m_Handler.ExecuteCommand(m_IscResetPropertyValuesToDefaultCommand));	
			}
			return state;
		}

		/// <summary>
		/// Does nothing before Initialize. Otherwise it forwards to the inner command's Cancel.
		/// </summary>
		public void Cancel()
		{
			if (m_IscResetPropertyValuesToDefaultCommand != null)
			{
				m_IscResetPropertyValuesToDefaultCommand.Cancel();
			}
		}
        #region Dispose

		/// <summary>
		/// The inner command is disposed only on the managed path. The base class is called in both
		/// cases.
		/// </summary>
		protected override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				if (m_IscResetPropertyValuesToDefaultCommand != null)
				{
					m_IscResetPropertyValuesToDefaultCommand.Dispose();
				}
			}
            base.Dispose(disposeManagedResources);
        }

        #endregion
    }

	[Obfuscation(Exclude = true, Feature = "renaming")]
	class DPhyIscResetPropertyValuesToDefaultCommand : CustomCommandBase, IOverlappedCommand
	{	
		#region Fields

		private DPhyModuleAbstractionLayer m_Mal;
		private ICommandActionHandler m_Handler;
		/// <summary>
		/// Properties to reset, gathered once in the constructor and never refreshed afterwards.
		/// </summary>
		private IList<XElement> m_AllProperties;
		/// <summary>
		/// Holds the enum's default value until Go first sets Running. Cancel may set Cancelled,
		/// and Go's completion check reads it.
		/// </summary>
		private OverlappedCommandState m_Status;
		private bool m_Disposed;

		#endregion

		#region Properties

		public OverlappedCommandState Status
		{
			get { return m_Status; }
		}

		#endregion

		#region Constructor

		public DPhyIscResetPropertyValuesToDefaultCommand(ICommandActionHandler containingHandler)
		{
			if (containingHandler == null)
			{
				throw new ArgumentNullException("containingHandler");
			}

			m_Handler = containingHandler;
            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
			// Collects every property matching DPHY1.*. The removals below then drop setup,
			// connection and editability properties, so these keep their current values during a
			// reset.
			m_AllProperties = m_Handler.GetMultipleProperties("DPHY1.*", null, null);

			// IList.Remove returns false and changes nothing when the element is not in the list,
			// so a property that is absent from the collected set is passed over.
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "OfflineMode"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "Lanes"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "CalibratedValues"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgModel"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "ClockSeparated"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgIPAddress"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgClockSyncHiSlip"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgOneHiSlip"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgTwoHiSlip"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgThreeHiSlip"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "ClockSyncVisaAddress"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgVisaAddress1"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgVisaAddress2"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgVisaAddress3"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeOfflineMode"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeVisaAddress"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "System", "Connected"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AmplifierSettings"));
			m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "Acquisition Parameters", "PropertiesEditable"));
		}

		#endregion
		#region Methods

		/// <summary>
		/// Works in two passes over the same list. For example, with properties A, B and C, the get
		/// query carries three default-value requests and is posted once. The set query then
		/// carries three values and is posted once.
		/// </summary>
		public override IExecutionState Go()
		{
			IExecutionState state = ExecutionState.Ok();
			// Switches the calling thread to the invariant culture for the value handling below.
			// It is not restored afterwards, so later code on this thread also sees invariant
			// formatting.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
                // A Cancel that arrives before this line is overwritten here, so it has no effect
                // on this run.
                m_Status = OverlappedCommandState.Running;
				ICommandGetProperty queryGetProp = m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
				ICommandSetProperty querySetProp = m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
				// This pass only queues one default-value request per property. Nothing is sent
				// until the post below.
				for (int i = 0; i < m_AllProperties.Count; i++)
				{
					PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProp, m_AllProperties[i]);
				}
				// Waits for all defaults before the second pass, which reads them back from this
				// same query object.
				state.Append(m_Handler.PostCommandAndWait(queryGetProp));
				for (int i = 0; i < m_AllProperties.Count; i++)
				{
					// Each answered default is queued as that property's new value, so the set
					// query holds exactly one entry per property in the list.
					dynamic value = PropertiesHelper.GetQuerySetValue(queryGetProp, m_AllProperties[i]);
					PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_AllProperties[i], value);
				}
				// One post applies every default as a single batch. Its state is appended after
				// the state of the get post.
				state.Append(m_Handler.PostCommandAndWait(querySetProp));
				// Set to complete only when both queries return without throwing and no Cancel came
				// in. Cancel only changes this status, so a reset already in progress still runs to
				// the end.
				if (m_Status != OverlappedCommandState.Cancelled)
					m_Status = OverlappedCommandState.Complete;
			}
			catch (Exception ex)
			{
				// Any exception from either pass ends up here. The resource message and the
				// exception message each go on their own line and are added to the state with
				// fixed codes, and Go still returns normally. The status keeps whatever value it
				// had: Running, or Cancelled.
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(Resources.ResetToDefaultCommandExceptionMessage);
				sb.AppendLine(ex.Message);
				state.Append(-233, 58034, sb.ToString());	
			}
			return state;
		}

		public void Cancel()
		{
            m_Status = OverlappedCommandState.Cancelled;
        }

		#endregion

		#region Dispose

		/// <summary>
		/// The lock makes the flag check and set a single step, so repeated or concurrent calls
		/// suppress finalization only once.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					m_Disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}

		#endregion
	}


	/// <summary>
	/// Outer behavior for the minimum-timings command, built like the reset behavior above.
	/// Initialize creates the inner command and attaches to the Protocol Timings SetMinimumTimings
	/// property, and Go runs that inner command through the handler.
	/// </summary>
	[Obfuscation(Exclude = true, Feature = "renaming")]
	class DPhySetMinimumTimingsCommand : BaseClass,
		IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
	{
		private ICommandActionHandler m_Handler;
		private DPhyIscSetMinimumTimingsCommand m_IscSetMinimumTimingsCommand;

		/// <summary>
		/// Like the reset behavior, this getter needs Initialize to have run, or it throws on the
		/// null field.
		/// </summary>
		public Type CancelType
		{
			get { return m_IscSetMinimumTimingsCommand.GetType(); }
		}

		public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
		{
			IExecutionState state = ExecutionState.Ok();
			if (containingHandler == null)
			{
				throw new ArgumentNullException("containingHandler");
			}

			m_Handler = containingHandler;
			m_IscSetMinimumTimingsCommand = new DPhyIscSetMinimumTimingsCommand(m_Handler);
			m_Handler.AttachToProperty(m_Handler.Location, "Protocol Timings", "SetMinimumTimings");

			return state;
		}

		/// <summary>
		/// Returns an Ok state without work if Initialize has not run.
		/// </summary>
		public IExecutionState Go()
		{
			IExecutionState state = ExecutionState.Ok();
			if (m_IscSetMinimumTimingsCommand != null)
			{
				state.Append(m_Handler.ExecuteCommand(m_IscSetMinimumTimingsCommand));
			}
			return state;
		}

		public void Cancel()
		{

		}
		#region Dispose

		/// <summary>
		/// Disposes the inner command only on the managed path, then always calls the base class.
		/// </summary>
		protected override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				if (m_IscSetMinimumTimingsCommand != null)
				{
					m_IscSetMinimumTimingsCommand.Dispose();
				}
			}
			base.Dispose(disposeManagedResources);
		}

		#endregion
	}

	/// <summary>
	/// Reads the high-speed and low-power data rates, asks MipiPatternGenerator for the minimum
	/// timings at those rates, and writes both rates and the fourteen protocol timings back in one
	/// set query.
	/// </summary>
	[Obfuscation(Exclude = true, Feature = "renaming")]
	class DPhyIscSetMinimumTimingsCommand : CustomCommandBase, IOverlappedCommand, IDisposable
	{

		private DPhyModuleAbstractionLayer m_Mal;
		private ICommandActionHandler m_Handler;

		/// <summary>
		/// Property elements resolved once in the constructor under DPHY1.Link. Go and SetTimings
		/// use them as keys into the get and set queries.
		/// </summary>
		private XElement m_XHsDataRate;
		private XElement m_XLpDataRate;
		private XElement m_XClockPrepareLength;
		private XElement m_XClockZeroLength;
		private XElement m_XClockPreLength;
		private XElement m_XClockPostLength;
		private XElement m_XClockTrailLength;
		private XElement m_XClockMissLength;
		private XElement m_XZeroLength;
		private XElement m_XPrepareLength;
		private XElement m_XTrailLength;
		private XElement m_XExitLength;
		private XElement m_XWakeupLength;
		private XElement m_XInitLength;
		private XElement m_XInitSkewCalLength;
		private XElement m_XPeriodicSkewCalLength;
		/// <summary>
		/// Result of the last set post. SetTimings writes it, and Go reads it right after the call.
		/// </summary>
		private IExecutionState m_SetTimingsState;
		private bool m_Disposed;

		public OverlappedCommandState Status
		{
			get { return OverlappedCommandState.Running; }
		}

		public DPhyIscSetMinimumTimingsCommand(ICommandActionHandler containingHandler)
		{
			if (containingHandler == null)
			{
				throw new ArgumentNullException("containingHandler");
			}

			m_Handler = containingHandler;
			m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
			// Both lookups run at construction, so every later Go queries the same elements.
			GetStateCoreDataRateAndTtcProperties();
			GetStateCoreProtocolTimingsProperties();
		}

		/// <summary>
		/// Instantiates StateCore properties used to set/get the Data Rate Parameters.
		/// </summary>
		private void GetStateCoreDataRateAndTtcProperties()
		{
			m_XHsDataRate = m_Handler.GetProperty("DPHY1.Link", "High Speed Mode", "DataRate");
			m_XLpDataRate = m_Handler.GetProperty("DPHY1.Link", "Low Power Mode", "DataRate");
		}

		/// <summary>
		/// Instantiates StateCore properties used to set/get Protocol Timings Parameters.
		/// </summary>
		private void GetStateCoreProtocolTimingsProperties()
		{
			m_XClockPrepareLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPrepareLength");
			m_XClockZeroLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockZeroLength");
			m_XClockPreLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPreLength");
			m_XClockPostLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPostLength");
			m_XClockTrailLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockTrailLength");
			m_XClockMissLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockMissLength");
			m_XPrepareLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "PrepareLength");
			m_XZeroLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ZeroLength");
			m_XTrailLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "TrailLength");
			m_XExitLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ExitLength");
			m_XWakeupLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "WakeupLength");
			m_XInitLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "InitLength");
			m_XInitSkewCalLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "InitialSkewCalLength");
			m_XPeriodicSkewCalLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "PeriodicSkewCalLength");
		}

		#region Commmand implementation (DoWork())

		public override IExecutionState Go()
		{
			IExecutionState state = ExecutionState.Ok();
			// Switches this thread to the invariant culture and does not restore it, which affects
			// code that runs on the thread afterwards.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				ICommandGetProperty queryGetProp = m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
				PropertiesHelper.AddQueryGetPropertyValue(queryGetProp, m_XHsDataRate);
				PropertiesHelper.AddQueryGetPropertyValue(queryGetProp, m_XLpDataRate);
				m_Handler.PostCommandAndWait(queryGetProp);

				// The rates are read from the answered get query object itself after the post has
				// completed.
				double hsrate = PropertiesHelper.GetQuerySetValue(queryGetProp, m_XHsDataRate);
				double lprate = PropertiesHelper.GetQuerySetValue(queryGetProp, m_XLpDataRate);

				// The calculator takes the high-speed rate first and the low-power rate second.
				MipiTimings timings = MipiPatternGenerator.CalculateMinimumTimings(hsrate, lprate);
				// SetTimings stores its post result in a field instead of returning it, so the
				// append must come after this call.
				SetTimings(timings);
				state.Append(m_SetTimingsState);
			}
			catch (Exception ex)
			{
				// Same error path as the reset command, but with a fixed English first line
				// instead of the resource message.
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Failed to set the timings to the minimum!");
				sb.AppendLine(ex.Message);
				state.Append(-233, 58034, sb.ToString());	
			}
			return state;
		}

		/// <summary>
		/// The data rates are written back from the computed timings as well, so any rate the
		/// calculator returns replaces the one read in Go within the same batch.
		/// </summary>
		private void SetTimings(MipiTimings timings)
		{
			ICommandSetProperty querySetProp = m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XLpDataRate, timings.LpFrequency);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XHsDataRate, timings.HsFrequency);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XPrepareLength, timings.T_HsPrepare);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XZeroLength, timings.T_HsZero);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XTrailLength, timings.T_HsTrail);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XExitLength, timings.T_HsExit);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XClockPrepareLength, timings.T_ClockPrepare);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XClockZeroLength, timings.T_ClockZero);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XClockPreLength, timings.T_ClockPre);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XClockPostLength, timings.T_ClockPost);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XClockTrailLength, timings.T_ClockTrail);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XClockMissLength, timings.T_ClkMiss);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XWakeupLength, timings.T_Wakeup);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XInitLength, timings.T_Init);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XInitSkewCalLength, timings.T_InitialSkewCal);
			PropertiesHelper.AddQuerySetPropertyValue(querySetProp, m_XPeriodicSkewCalLength, timings.T_PeriodicSkewCal);
			// A single post applies all sixteen values as one batch. Its returned state is
			// kept so that Go can append it to the reported state.
			m_SetTimingsState = m_Handler.PostCommandAndWait(querySetProp);
		}

		#endregion

		#region Cancel Implementation

		public void Cancel()
		{
			
		}
		#endregion

		#region Dispose()
		/// <summary>
		/// Only the first call under the lock sets the flag and suppresses finalization. Later
		/// calls do nothing.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					m_Disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}
		#endregion
	}
}
