/*
 * Keeps the connection settings of a configuration model consistent by linking the AWG model, the
 * number of AWGs and the number of data lanes, and correcting one from another on each Go().
 * Initialize() must run first, since it stores the resolver and the three property handles that
 * Go() and the two private update methods use. For the UXG model a model change resets both
 * counts; for the M8195 model a lane change raises the AWG count and an AWG-count change caps the
 * lane count. Every value set here is also marked pending.
 */
using System;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
	/// <summary>
	/// Implements IGroupHandlerBehaviorProvider.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, Feature = "renaming")]
	class ConnectionEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
	{
		private ConfigureModuleAbstractionLayer m_Mal;
		private IDependencyResolver m_Handler;
		private XElement m_XAwgModule;
		private XElement m_XNumberOfAwgs;
		private XElement m_XNumberOfDataLanes;

		public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
		{
			IExecutionState executionState = ExecutionState.Ok();

			if (containingHandler == null)
				throw new ArgumentNullException("containingHandler");
			if (definingElement == null)
				throw new ArgumentNullException("definingElement");
			if (xmlNamespace == null)
				throw new ArgumentNullException("xmlNamespace");

			m_Handler = containingHandler;

			// The as cast yields null rather than throwing when the returned data is not a
			// ConfigureModuleAbstractionLayer.
			m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as ConfigureModuleAbstractionLayer;

			m_XAwgModule = m_Handler.AttachToProperty(m_Handler.Location,"Connection", "AwgModel");
			// Unlike the other two handles, the lane count is attached at the fixed location
			// "TP1.System" under "Global", not at this handler's own location.
			m_XNumberOfDataLanes = m_Handler.AttachToProperty("TP1.System", "Global","NumberOfDataLanes");
			m_XNumberOfAwgs = m_Handler.AttachToProperty(m_Handler.Location,"Connection", "NumberOfAwgs");

			return executionState;
		}


		public IExecutionState Go()
		{
			IExecutionState executionState = ExecutionState.Ok();

			// The change flags are captured in locals before anything is set below, so corrections
			// made during this call do not change which branch runs.
			bool awgModelChanged = m_Handler.IsPropertyChanged(m_XAwgModule);
			bool numDataLanesChanged = m_Handler.IsPropertyChanged(m_XNumberOfDataLanes);
			bool numAwgsChanged = m_Handler.IsPropertyChanged(m_XNumberOfAwgs);

			AwgModelType awgModel = m_Handler.GetPropertyValue(m_XAwgModule);

			switch (awgModel)
			{
				// A change to UXG forces two AWGs and one data lane, whatever was set before; with
				// no model change, UXG leaves both counts as they are.
				case AwgModelType.UXG:
					if (awgModelChanged)
					{
						m_Handler.SetPropertyValue (m_XNumberOfAwgs, NumberOfAwgsType.AWG2);
						m_Handler.MakePropertyPending (m_XNumberOfAwgs);
						m_Handler.SetPropertyValue (m_XNumberOfDataLanes, NumberOfDataLanesType.LANE1);
						m_Handler.MakePropertyPending (m_XNumberOfDataLanes);
					}
					break;
				// Lanes are handled before AWGs, and if both changed, UpdateNumberOfDataLanes
				// reads both properties again after UpdateNumberOfAwgs may have set the AWG count.
				// Any other model matches no case and changes nothing.
				case AwgModelType.M8195:
					if (numDataLanesChanged)
						UpdateNumberOfAwgs();
					if (numAwgsChanged)
						UpdateNumberOfDataLanes();
					break;
			}

			return executionState;
		}

		/// <summary>
		/// Raises the AWG count to the minimum the lane count needs and never lowers it. The &lt;
		/// tests compare the enums' underlying values, so they rely on the members being ordered by
		/// count.
		/// </summary>
		private void UpdateNumberOfAwgs()
		{

			NumberOfDataLanesType numberOfDataLanes = m_Handler.GetPropertyValue(m_XNumberOfDataLanes);
			NumberOfAwgsType numberOfAwgs = m_Handler.GetPropertyValue(m_XNumberOfAwgs);

			switch (numberOfDataLanes)
			{
				case NumberOfDataLanesType.LANE1:
					break;
				case NumberOfDataLanesType.LANE2:
				case NumberOfDataLanesType.LANE3:
					// Example: LANE3 with AWG1 gives AWG1 < AWG2, so the count becomes AWG2; with
					// AWG3 already set, nothing changes.
					if (numberOfAwgs < NumberOfAwgsType.AWG2)
					{
						m_Handler.SetPropertyValue(m_XNumberOfAwgs, NumberOfAwgsType.AWG2);
						m_Handler.MakePropertyPending(m_XNumberOfAwgs);
					}
					break;
				case NumberOfDataLanesType.LANE4:
					if (numberOfAwgs < NumberOfAwgsType.AWG3)
					{
						m_Handler.SetPropertyValue(m_XNumberOfAwgs, NumberOfAwgsType.AWG3);
						m_Handler.MakePropertyPending(m_XNumberOfAwgs);
					}
					break;
			}
		}

		/// <summary>
		/// Lowers the lane count to the most the AWG count allows and never raises it: AWG1 allows
		/// one lane, AWG2 up to three, and any other count leaves the lanes alone.
		/// </summary>
		private void UpdateNumberOfDataLanes()
		{
			NumberOfAwgsType numberOfAwgs = m_Handler.GetPropertyValue(m_XNumberOfAwgs);
			NumberOfDataLanesType numberOfDataLanes = m_Handler.GetPropertyValue(m_XNumberOfDataLanes);

			switch (numberOfAwgs)
			{
				case NumberOfAwgsType.AWG1:
					if (numberOfDataLanes > NumberOfDataLanesType.LANE1)
					{
						m_Handler.SetPropertyValue(m_XNumberOfDataLanes, NumberOfDataLanesType.LANE1);
						m_Handler.MakePropertyPending(m_XNumberOfDataLanes);
					}
					break;

				case NumberOfAwgsType.AWG2:
					// Example: AWG2 with LANE4 exceeds LANE3, so the lanes drop to LANE3.
					if (numberOfDataLanes > NumberOfDataLanesType.LANE3)
					{
						m_Handler.SetPropertyValue(m_XNumberOfDataLanes, NumberOfDataLanesType.LANE3);
						m_Handler.MakePropertyPending(m_XNumberOfDataLanes);
					}
					break;
			}
		}
	}
}
