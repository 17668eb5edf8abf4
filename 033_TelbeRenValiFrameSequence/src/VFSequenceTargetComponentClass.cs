/*
 * Turns a sequence target into a component class. Build date and version come from an internal
 * VFComponentClass with the same name, and settings live under the registry key
 * RegistryParentKey\Name. OnCreate loads those settings and fails if the load fails. StoreSettings
 * writes only after a successful load, so a target whose settings never loaded does not save its
 * values.
 */
using System;
using System.Linq;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
  public abstract class VFSequenceTargetComponentClass : VFSequenceTarget, IVFComponentClass
  {
    public VFSequenceTargetComponentClass(string name)
      : base(name)
    {
      m_ComponentClass = new VFComponentClass(name);
    }

    ~VFSequenceTargetComponentClass()
    {
    }


    #region Handling of Start and Stop Events

    public virtual VFVersion GetVersion()
    {

      // Version is fixed at 1.0, with the build timestamp and an empty string.
      return new VFVersion (1, 0, this.GetBuildDateTime(), "");

    }


    private VFComponentClass m_ComponentClass;    
    public DateTime GetBuildDateTime ()
    {

      return m_ComponentClass.GetBuildDateTime ();

    }

    public override bool OnCreate ()
    {

      if ( !base.OnCreate () )
      {

        return false;

      }



      if ( !GetSettings () )
      {

        Log (VFLogSeverityTypeE.Critical, "Could not get settings for \"{0}\" from registry", Name );

        return false;

      }



      return true;

    }

    #endregion



    bool m_settingsImportSuccessful = false;

    public bool GetSettings ()
    {

      // Example: RegistryParentKey "Root" and Name "Fam" give the key "Root\Fam".
      string parent = this.RegistryParentKey + "\\" + this.Name;

      if (!GetSettings(parent))
      {

        return false;

      }

      return true;

    }

    public override bool GetSettings (string parent)
    {

      if (! Properties.Load(parent) )
      {

        Log(VFLogSeverityTypeE.Critical, "Could not load properties at \"{0}\" from registry", parent);

        return false;

      }

      // This is the only place that sets the flag, so only a successful load allows a later save.
      m_settingsImportSuccessful = true;

      return true;

    }

    public bool StoreSettings ()
    {

      string parent = this.RegistryParentKey + "\\" + this.Name;

      if (!StoreSettings(parent))
      {

        return false;

      }

      return true;

    }

    public override bool StoreSettings (string parent)
    {

      Properties.ListStorageMode = ListStorageModeType.AllAsString;

      try
      {

        // If no load has succeeded, Save is not called and the method still returns true.
        if (m_settingsImportSuccessful && !Properties.Save(parent))
        {

          Log(VFLogSeverityTypeE.Critical, "Could not save properties to \"{0}\" in the registry", parent);

          return false;

        }

      }

      catch (Exception ex)
      {
        Log(ex);

        Properties.ListStorageMode = ListStorageModeType.All;
        
        Log(VFLogSeverityTypeE.Critical, "Could not store settings in registry");

        return false;

      }

      Properties.ListStorageMode = ListStorageModeType.All;

      return true;

    }

  }

}
