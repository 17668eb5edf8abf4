namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
	using System.Reflection;
	using TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel;

	/// <summary>
	/// This is an overridden ModuleAbstractionLayer class to allow the addition of new members to be persisted to saved configurations.
	/// </summary>
	[Obfuscation(Feature = "renaming", Exclude = true)]
	public class ConfigureModuleAbstractionLayer : TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel.ConfigureModuleAbstractionLayer
	{
        #region Constructors

		/// <summary>
		/// Constructor. do not specify serialization. ModuleAbstractionLayer uses custom serialization to save configurations.
		/// </summary>
		public ConfigureModuleAbstractionLayer()
			: base()
		{
		}
		#endregion
	}
}
