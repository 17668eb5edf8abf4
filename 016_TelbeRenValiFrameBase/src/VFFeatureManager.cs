namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Front end of the licence check. No licence is present, so every feature is refused, the
	/// licence is not valid and there is no demo mode. Nothing is read that could grant a feature.
	/// </summary>
	public class VFFeatureManager
	{
		private static VFFeatureManager m_Instance = new VFFeatureManager();

		private VFFeatureManager()
		{
		}

		public static VFFeatureManager Instance
		{
			get { return m_Instance; }
		}

		public bool FeatureAvailable(VFFeatureE feature)
		{
			return false;
		}

		/// <summary>
		/// Names of the installed features: none.
		/// </summary>
		public string[] GetFeatures()
		{
			return new string[0];
		}

		public bool LicenseValid
		{
			get { return false; }
		}

		public bool DemoMode
		{
			get { return false; }
		}

		public int DemoDaysLeft
		{
			get { return 0; }
		}

		/// <summary>
		/// No hardware information is read. Both infos are the same empty text, which the licence
		/// dialog takes as "nothing to split".
		/// </summary>
		public string HardwareInfo
		{
			get { return ""; }
		}

		public string HardwareInfoUP
		{
			get { return ""; }
		}

		/// <summary>
		/// No licence file is used.
		/// </summary>
		public string FileName
		{
			get { return ""; }
		}

		public string FileNameUP
		{
			get { return ""; }
		}
	}
}
