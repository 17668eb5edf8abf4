/*
 * Supplies the fixed set of instrument-state property paths that a caller binds to proxies.
 */
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api;
using InstrumentStateProxy = Agilent.SeriesM80XX.Api.InstrumentState.IProxy;

namespace TelbeRen.DPhyConformanceTests
{
	public class PropertiesHelper
	{
		/// <summary>
		/// Returns a new dictionary on each call with eleven keys of the form
		/// "Link.&lt;group&gt;.&lt;property&gt;", each mapped to a null proxy for the caller to
		/// fill. Group names may contain spaces, as in "AWG Setup", and a duplicate key in the
		/// initializer would throw ArgumentException.
		/// </summary>
		public static Dictionary<string, InstrumentStateProxy> GetPropertiesToBind()
		{
			// Bind proxies
			var propertiesToBind = new Dictionary<string, InstrumentStateProxy>
			{
				{ "Link.Connection.OfflineMode", null },
				{ "Link.Connection.AwgModel", null },
				{ "Link.Connection.DataLanes", null },
				{ "Link.AWG Setup.KeepClockSeparated", null },
				{ "Link.AWG Setup.AwgHostIpAddress", null },
				{ "Link.AWG Setup.AwgClockSyncHiSlip", null },
				{ "Link.AWG Setup.AwgOneHiSlip", null },
				{ "Link.AWG Setup.AwgTwoHiSlip", null },
				{ "Link.AWG Setup.AwgThreeHiSlip", null },
				{ "Link.Oscilloscope Setup.OscilloscopeOfflineMode", null },
				{ "Link.Oscilloscope Setup.OscilloscopeVisaAddress", null }
			};
			return propertiesToBind;
		}
	}


}
