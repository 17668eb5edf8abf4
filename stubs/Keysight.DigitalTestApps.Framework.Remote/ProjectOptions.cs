// Stands in for the compliance application's remote API (not served): options of the project
// (new, open, save) calls.
using System;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    [Serializable]
    public class NewProjectOptions
    {
        public bool DiscardUnsaved { get; set; }
        public bool PreserveAcqSetup { get; set; }
        public bool PreserveInfiniiSim { get; set; }
        public bool PreservePrecisionProbe { get; set; }
        public bool PreserveSwitchMatrix { get; set; }
    }

    [Serializable]
    public class OpenProjectOptions
    {
        public string FullPath { get; set; }
        public bool DiscardUnsaved { get; set; }
        public bool UseSavedTestSelection { get; set; }
    }

    [Serializable]
    public class SaveProjectOptions
    {
        /// <summary>The project is saved as BaseDirectory\Name\Name.proj.</summary>
        public string BaseDirectory { get; set; }
        public string Name { get; set; }
        public bool OverwriteExisting { get; set; }
    }
}
