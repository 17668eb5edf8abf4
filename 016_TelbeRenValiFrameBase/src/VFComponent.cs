/*
 * Base component that creates a VFComponentClass instance and runs its OnCreate, while offline
 * creation returns false with a null instance. It also holds process-wide static settings: a mode
 * starting as Registry and a "Startup Mode" integer object starting at 0.
 */
namespace TelbeRen.ValiFrame.Base
{
	public class VFComponent : VFObject
	{
		public VFComponent()
		{
			this.Name = "Base Component";
		}

		public virtual bool CreateInstance(out IVFComponentClass instance)
		{
			instance = new VFComponentClass("Component Class");
			// The result of OnCreate is ignored, so CreateInstance reports true either way.
			instance.OnCreate();
			return true;
		}

		public virtual bool CreateOfflineInstance(out IVFComponentClass instance)
		{
			instance = null;
			return false;
		}

		public virtual bool ConfigureProduct(IVFComponentClass procedureConfigurator)
		{			
			return true;
		}

		public static SettingsModeE SettingsMode
		{
			get
			{
				return VFComponent.m_startupMode;
			}

			set
			{
				VFComponent.m_startupMode = value;
			}
		}

		public static VFInteger StartupModeObject
		{
			get
			{
				return m_startupModeObject;
			}
		}
		
		private static SettingsModeE m_startupMode = SettingsModeE.Registry;
		private static VFInteger m_startupModeObject = new VFInteger("Startup Mode", 0);
	}
}
