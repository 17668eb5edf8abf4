/*
 * Keeps derived connection fields of the AWG Setup group in step with the VISA address strings the
 * user edits. Initialize attaches to four address properties, whose changes Go can test, and
 * fetches five derived properties that this code only writes. On each Go outside default-values
 * mode, every changed address is split by GetVisaParts, and its parts are written to the matching
 * derived properties, which are then marked pending. Only the first AWG address also sets the
 * shared host property. A malformed address ends up as an error entry on the returned state
 * instead of an exception.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
	///<summary>
	/// Agilent Instrument State - Generated
	///</summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
	internal class DPhyAwgScpiVisaEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
	{      
		#region Fields

		private DPhyModuleAbstractionLayer m_Mal;
		/// <summary>
		/// Host field filled only from AwgVisaAddress1; the clock-sync address and the other AWG
		/// addresses never write it.
		/// </summary>
		private XElement m_XAwgHostIp;
        private XElement m_XClockSyncVisaAddress;
        private XElement m_XClockSyncHiSlip;
        private XElement m_XAwgVisaAddress1;
        private XElement m_XAwgHiSlip1;
        private XElement m_XAwgVisaAddress2;
        private XElement m_XAwgHiSlip2;
        private XElement m_XAwgVisaAddress3;
        private XElement m_XAwgHiSlip3;

		#endregion      
		#region Properties

		/// <summary>
		/// Assigned in Initialize and dereferenced by every other method, so Go must not run before
		/// Initialize has succeeded.
		/// </summary>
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

            // Attached properties are the ones Go later tests with IsPropertyChanged; they are the
            // inputs of this group.
            m_XClockSyncVisaAddress = Handler.AttachToProperty(Handler.Location, "AWG Setup", "ClockSyncVisaAddress");
            m_XAwgVisaAddress1 = Handler.AttachToProperty(Handler.Location, "AWG Setup", "AwgVisaAddress1");
            m_XAwgVisaAddress2 = Handler.AttachToProperty(Handler.Location, "AWG Setup", "AwgVisaAddress2");
            m_XAwgVisaAddress3 = Handler.AttachToProperty(Handler.Location, "AWG Setup", "AwgVisaAddress3");

            // These five elements are only write targets for parsed address parts and are never
            // checked for changes here.
            m_XAwgHostIp = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgIPAddress");
            m_XClockSyncHiSlip = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgClockSyncHiSlip");
            m_XAwgHiSlip1 = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgOneHiSlip");
            m_XAwgHiSlip2 = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgTwoHiSlip");
            m_XAwgHiSlip3 = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgThreeHiSlip");
			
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
			
			// In default-values mode no address is parsed, and the Ok state is returned with the
			// derived fields left untouched.
			if (Handler.ExecutionMode != StateCoreTransactionMode.Default_Values)
			{
                // Did ClockSyncVisaAddress Property Change
				var clockSyncVisaChanged = Handler.IsPropertyChanged(m_XClockSyncVisaAddress);

                // Did AwgVisaAddress1 Property Change
                var awg1VisaChanged = Handler.IsPropertyChanged(m_XAwgVisaAddress1);

                // Did AwgVisaAddress2 Property Change
                var awg2VisaChanged = Handler.IsPropertyChanged(m_XAwgVisaAddress2);

                // Did AwgVisaAddress3 Property Change
                var awg3VisaChanged = Handler.IsPropertyChanged(m_XAwgVisaAddress3);

				// One try block covers all four updates. If one address throws, updates already
				// applied in this pass stay, and the updates for later changed addresses are
				// skipped.
				try
				{
                    if (clockSyncVisaChanged)
                    {
                        goState.Append(UpdateClockSync());
                    }
                    if (awg1VisaChanged)
                    {
                        goState.Append(UpdateAwgOne());
                    }
                    if (awg2VisaChanged)
                    {
                        goState.Append(UpdateAwgTwo());
                    }
                    if (awg3VisaChanged)
                    {
                        goState.Append(UpdateAwgThree());
                    }
				}
				catch (Exception ex)
				{
					// The exception message is recorded on the state under the codes 233 and 58030
					// instead of propagating to the caller.
					goState.Append(233, 58030, ex.Message);
				}
			}

			return goState;
		}

        private IExecutionState UpdateClockSync()
        {
			var goState = ExecutionState.Ok();

            string aClockSyncVisaAddress = Handler.GetPropertyValue(m_XClockSyncVisaAddress);

            string[] rClockSyncVisaParts = GetVisaParts(aClockSyncVisaAddress);

            // Index 1 holds the third colon-separated field of the address; an empty or null
            // address writes an empty string here.
            Handler.SetPropertyValue(m_XClockSyncHiSlip, rClockSyncVisaParts[1]);
            
            Handler.MakePropertyPending(m_XClockSyncHiSlip);

            return goState;
        }

        private IExecutionState UpdateAwgOne()
        {
			var goState = ExecutionState.Ok();

            string aAwgVisaAddress1 = Handler.GetPropertyValue(m_XAwgVisaAddress1);

            string[] rAwgVisaParts = GetVisaParts(aAwgVisaAddress1);

            // Index 0 (the second field) goes to the host property, and index 1 (the third field)
            // goes to this AWG's own field.
            Handler.SetPropertyValue(m_XAwgHostIp, rAwgVisaParts[0]);
            Handler.SetPropertyValue(m_XAwgHiSlip1, rAwgVisaParts[1]);

            Handler.MakePropertyPending(m_XAwgHostIp);
            Handler.MakePropertyPending(m_XAwgHiSlip1);

            return goState;
        }

        private IExecutionState UpdateAwgTwo()
        {
			var goState = ExecutionState.Ok();

            string aAwgVisaAddress2 = Handler.GetPropertyValue(m_XAwgVisaAddress2);

            string[] rAwgVisaParts = GetVisaParts(aAwgVisaAddress2);

            Handler.SetPropertyValue(m_XAwgHiSlip2, rAwgVisaParts[1]);

            Handler.MakePropertyPending(m_XAwgHiSlip2);

            return goState;
        }

        private IExecutionState UpdateAwgThree()
        {
			var goState = ExecutionState.Ok();

            string aAwgVisaAddress3 = Handler.GetPropertyValue(m_XAwgVisaAddress3);

            string[] rAwgVisaParts = GetVisaParts(aAwgVisaAddress3);

            Handler.SetPropertyValue(m_XAwgHiSlip3, rAwgVisaParts[1]);

            Handler.MakePropertyPending(m_XAwgHiSlip3);

            return goState;
        }

		/// <summary>
		/// Returns a two-element array that is never null. It holds empty strings for a null or
		/// empty address, and otherwise the second and third of exactly four colon-separated
		/// fields.
		/// </summary>
		private string[] GetVisaParts(string visaAddress)
		{
			// TCPIP0::192.168.10.10::45099::SOCKET
			
			string[] visaParts = new string[] { "", "" };

			if (!string.IsNullOrEmpty(visaAddress))
            {
				// RemoveEmptyEntries makes each double colon act as one separator: A::B::C::D
				// splits to A, B, C, D, so parts[1] is B and parts[2] is C.
				string[] parts = visaAddress.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

				// Any other field count throws; for example, A::B::C gives three parts. Nothing is
				// written for that address, and Go catches the exception.
				if (parts == null || parts.Length != 4)
				{
					throw new Exception("Invalid Visa Address!");
				}

				visaParts[0] = parts[1];
				visaParts[1] = parts[2];
			}

			return visaParts;
      }
		#endregion
	}
}
