/*
 * Declares an internal contract for saving and loading VFObjects under a parent key.
 */
namespace TelbeRen.ValiFrame.Base
{
  interface IVFSerializer
  {
    void Save(VFObject obj, string parentKeyName);
    void Load(VFObject obj, string parentKeyName);
    void LoadSettingFile(string path);
  }
}
