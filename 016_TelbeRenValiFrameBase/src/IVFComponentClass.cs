#region Usings
using System;
#endregion

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Interface definition for all ValiFrame compontents (Quencer, Vioa, DutSettings, Applications etc).
	/// </summary>

	public interface IVFComponentClass
	{
		#region Method Forwarding

        /// <summary>
        /// Invoked by VFC_Main after the VFEngine object is created and each time a new DUT is selected.
        /// </summary>

        bool OnCreate();
        #endregion

		#region Properties Forwarding
        /// <summary>
        /// Returns the unique name of the implementing class (not just an instance). This may be used for session file identification etc.,
        /// However, it is not used for VFC Project persistence. How particular instances of components and their parameters are defined may 
        /// be considered outside the scope of ValiFrame Core and the VFEngine class.
        /// </summary>
        /// <returns>The name of the implementing class.</returns>
        string Name { get; }
        #endregion

        #region Version
        /// <summary>
        /// Returns the component's version so the version of each loaded plug-in can be queried
        /// through this interface.
        /// </summary>
        VFVersion GetVersion();
        #endregion


        /// <summary>
        /// Returns when the implementing assembly was built, reported alongside the version.
        /// </summary>
        DateTime GetBuildDateTime();

    }
}
