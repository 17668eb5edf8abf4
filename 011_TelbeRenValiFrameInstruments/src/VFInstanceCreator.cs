/*
 * Factory for the component: it builds a VFAgM8000JBert, initializes and registers it, and offline
 * creation follows the same path.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Instruments
{
	public class VFInstanceCreator : VFComponent
	{
		public VFInstanceCreator()
		{
			
		}

		override public bool CreateInstance(out IVFComponentClass instance)
		{
			instance = new VFAgM8000JBert();
            // OnCreate runs before the version registration, and the same object is handed back
            // through instance.
            instance.OnCreate();
			VFVersions.GetInstance().AddInstrumentVersion(instance);
			return true;
		}

		override public bool CreateOfflineInstance(out IVFComponentClass instance)
		{
            return CreateInstance(out instance);
        }
	}
}
