using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
	///<summary>
	/// Agilent Instrument State - Generated
	///</summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
	internal class DPhyDelayEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
	{      
		#region Fields

		private DPhyModuleAbstractionLayer m_Mal;
		private IDependencyResolver m_Handler;

		private XElement m_XNumberOfLanes;
	    private XElement m_XAwgModel;

		private XElement m_XClockToDataSkew;
		private XElement m_XData1Data0Delay;
		private XElement m_XData2Data0Delay;
		private XElement m_XData3Data0Delay;

		#endregion      
        #region IGroupHandlerBehaviorProvider

		/// <summary>
		/// Establishes the calculation graph for this group.
		/// </summary>
		/// <param name="containingHandler">A dependency resolver initialized with this group's fully qualified location.</param>
		/// <param name="definingElement">A reference to the XML element that is initialized with the values from the repository and provides the scope for tracking state changes during calculation.</param>
		/// <param name="xmlNamespace">The XML namespace provided by the state repository.</param>
		///<returns>A reference to the ExecutionState object used to track errors.</returns>
		public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
		{
			var initState = ExecutionState.Ok();

			#region Preconditions

			if (containingHandler == null) throw new ArgumentNullException("containingHandler");
			if (definingElement == null) throw new ArgumentNullException("definingElement");
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			#endregion

			m_Handler = containingHandler;
			m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
			// Lane count and AWG model are read from the fixed "DPHY1.Link" location, not from
			// this group's location, so every group using this handler follows the same link
			// settings.
			m_XNumberOfLanes = m_Handler.AttachToProperty("DPHY1.Link", "AWG Setup", "Lanes");
		    m_XAwgModel = m_Handler.AttachToProperty("DPHY1.Link", "AWG Setup", "AwgModel");

			// ClockToDataSkew is looked up but its editability is never changed here, so it stays
			// as the repository defines it.
			m_XClockToDataSkew = m_Handler.GetProperty(m_Handler.Location, "Delay", "ClockToDataSkew");
			m_XData1Data0Delay = m_Handler.GetProperty(m_Handler.Location, "Delay", "DataDelay1");
			m_XData2Data0Delay = m_Handler.GetProperty(m_Handler.Location, "Delay", "DataDelay2");
			m_XData3Data0Delay = m_Handler.GetProperty(m_Handler.Location, "Delay", "DataDelay3");

			return initState;
		}

		#endregion
		#region Methods

		/// <summary>
		/// Executes the graph
		/// </summary>
		public IExecutionState Go()
		{
			
			var goState = ExecutionState.Ok();

		    // A change to the lane count or to the AWG model reruns the editability rules.
		    var linkChanged = m_Handler.IsPropertyChanged(m_XNumberOfLanes) || m_Handler.IsPropertyChanged(m_XAwgModel);

            if (linkChanged)
            {
                DefineEditableParameters();
            }
            
            return goState;
		}

        private void DefineEditableParameters()
		{
			// Read property values
			var numberOfLanes = (int)m_Handler.GetPropertyValue(m_XNumberOfLanes);
		    var awgModel = (AwgModelType)m_Handler.GetPropertyValue(m_XAwgModel);

            
		    // When the model is the enum's default value, all per-lane delays are locked
		    // regardless of lane count.
		    if (awgModel != default(AwgModelType))
		    {
		        // Delay N is editable only when there are more than N lanes, e.g. 3 lanes unlocks
		        // DataDelay1 and DataDelay2 but not DataDelay3. Counts outside 1 to 4 lock all
		        // three.
		        switch (numberOfLanes)
		        {
		            case 1:
		                m_Handler.SetEditable(m_XData1Data0Delay, false);
		                m_Handler.SetEditable(m_XData2Data0Delay, false);
		                m_Handler.SetEditable(m_XData3Data0Delay, false);
		                break;
		            case 2:
		                m_Handler.SetEditable(m_XData1Data0Delay, true);
		                m_Handler.SetEditable(m_XData2Data0Delay, false);
		                m_Handler.SetEditable(m_XData3Data0Delay, false);
		                break;
		            case 3:
		                m_Handler.SetEditable(m_XData1Data0Delay, true);
		                m_Handler.SetEditable(m_XData2Data0Delay, true);
		                m_Handler.SetEditable(m_XData3Data0Delay, false);
		                break;
		            case 4:
		                m_Handler.SetEditable(m_XData1Data0Delay, true);
		                m_Handler.SetEditable(m_XData2Data0Delay, true);
		                m_Handler.SetEditable(m_XData3Data0Delay, true);
		                break;
		            default:
		                m_Handler.SetEditable(m_XData1Data0Delay, false);
		                m_Handler.SetEditable(m_XData2Data0Delay, false);
		                m_Handler.SetEditable(m_XData3Data0Delay, false);
		                break;
		        }
		    }
            else
            {
                m_Handler.SetEditable(m_XData1Data0Delay, false);
                m_Handler.SetEditable(m_XData2Data0Delay, false);
                m_Handler.SetEditable(m_XData3Data0Delay, false);
            }
		}

		#endregion
	}
}
