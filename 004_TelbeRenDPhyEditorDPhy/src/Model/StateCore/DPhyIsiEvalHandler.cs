using System;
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
	internal class DPhyIsiEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
	{
		#region Fields

		private DPhyModuleAbstractionLayer m_Mal;
		private XElement m_XIsiEnabled;
		private XElement m_XIsiAttenuation;
		private XElement m_XIsiTimeScaling;
		private XElement m_XIsiFile;
		
		#endregion
		#region Properties

		protected IDependencyResolver Handler { get; private set; }
		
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

			Handler = containingHandler;
			m_Mal = Handler.GetModuleAbstractionLayerData(Handler.Location) as DPhyModuleAbstractionLayer;
			
			// IsiEnabled and the S-parameter file path are attached, so changes to either trigger
			// Go; attenuation and time scaling are only fetched because this handler just toggles
			// them.
			m_XIsiEnabled = Handler.AttachToProperty(Handler.Location, "Intersymbol Interference", "IsiEnabled");
			m_XIsiAttenuation = Handler.GetProperty(Handler.Location, "Intersymbol Interference", "IsiAttenuation");
			m_XIsiTimeScaling = Handler.GetProperty(Handler.Location, "Intersymbol Interference", "IsiTimeScaling");
			m_XIsiFile = Handler.AttachToProperty(Handler.Location, "Intersymbol Interference", "IsiSParameterFilePath");
			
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
			
			// Did IsEnabled Property Change
			var isiEnabledChanged = Handler.IsPropertyChanged(m_XIsiEnabled);
			
			// Editability follows the enable flag only when that flag changes, so the three ISI
			// fields keep the state set on the last change until the flag changes again.
			if (isiEnabledChanged)
			{
				// Determine Changed property's value
				var value = (bool)Handler.GetPropertyValue(m_XIsiEnabled);

				// Disabling ISI only locks these fields; their values are left as they are.
				Handler.SetEditable(m_XIsiAttenuation, value);
				Handler.SetEditable(m_XIsiFile, value);
				Handler.SetEditable(m_XIsiTimeScaling, value);
			}
			
			return goState;
		}

		#endregion
	}
}
