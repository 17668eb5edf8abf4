/*
 * Sets the calling thread to the invariant culture and defines a small record of drive name,
 * interface and serial number.
 */
using System.Management;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Globalization;

// ReSharper disable once CheckNamespace
namespace TelbeRen.ValiFrame.Base
{
    public static class VFCulture
    {
        public static void UseInvariantCulture()
        {
            // Only the calling thread changes; other threads keep their own cultures.
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }

    internal class HardDrive
    {
        public string Name;

        public string Interface;

        public string SerialNo;
    }
}
