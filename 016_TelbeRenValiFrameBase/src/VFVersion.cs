/*
 * Holds a version as major and minor numbers, a build date and optional custom text, and converts
 * it to and from dotted strings. The string constructor is lenient: missing or bad parts become 0,
 * the current time or DateTime.MinValue. FromString is strict and throws on bad input; it reads
 * the form VersionString writes, where the custom text follows the eight date digits inside the
 * third part. The < and > operators order versions by major, then minor, then the full build date
 * and time.
 */
namespace TelbeRen.ValiFrame.Base
{
    using System;

    /// <summary>
    /// Summary description for VFVersion.
    /// </summary>
    public struct VFVersion
    {
        public uint MajorVersion;
        public uint MinorVersion;
        public string CustomVersionString;

        /// <summary>
        /// This field is private, so outside code sees it only through BuildNumber and the
        /// comparison operators.
        /// </summary>
        private DateTime BuildDateTime;

        public VFVersion(uint majorVersion, uint minorVersion, DateTime buildDateTime, string customVersionString)
        {
            this.MajorVersion = majorVersion;
            this.MinorVersion = minorVersion;
            this.CustomVersionString = customVersionString;
            this.BuildDateTime = buildDateTime;
        }

        public VFVersion(string version)
        {
            string[] versions = version.Split(new char[] { '.' });
            MajorVersion = 0;
            MinorVersion = 0;
            CustomVersionString = "";
            // A struct constructor must assign every field. With fewer than three parts the build
            // time stays at the current time, so "3.7" gives major 3, minor 7 and the current
            // time.
            this.BuildDateTime = DateTime.Now;
            uint tempArg;
            if (versions.Length > 0)
            {
                // TryParse sets tempArg to 0 on failure, so a part such as "x" gives 0 instead of
                // an exception.
                uint.TryParse(versions[0], out tempArg);
                MajorVersion = tempArg;
            }
            if (versions.Length > 1)
            {
                uint.TryParse(versions[1], out tempArg);
                MinorVersion = tempArg;
            }
            if (versions.Length > 2)
            {
                // The third part is read first as the yyyyMMdd written by BuildNumber, then through
                // culture-dependent DateTime.TryParse. On failure the time becomes DateTime.MinValue.
                string datePart = versions[2].Length >= 8 ? versions[2].Substring(0, 8) : versions[2];
                if (!DateTime.TryParseExact(datePart, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out BuildDateTime))
                {
                    DateTime.TryParse(versions[2], out BuildDateTime);
                }
            }
            // Only exactly four parts set the custom text; with five or more parts it stays empty.
            if (versions.Length == 4)
            {
                CustomVersionString = versions[3];
            }
        }

        public string BuildNumber
        {
            get
            {
                return BuildDateTime.ToString("yyyyMMdd");
            }
        }

        public string VersionString
        {
            get
            {
                // The "0#" format pads minor to at least two digits, so major 3 and minor 5 give
                // "3.05." followed by the eight date digits.
                string version = MajorVersion.ToString("0") + "." + MinorVersion.ToString("0#") + "." + BuildNumber;
                if (CustomVersionString != null)
                {
                    // The custom text is appended with no separator, and FromString reads it back
                    // as everything after the eighth character of the third part.
                    version = version + CustomVersionString;
                }
                return version;
            }
        }

        public override string ToString()
        {
            return VersionString;
        }

        public static bool operator <(VFVersion a, VFVersion b)
        {
            if (a.MajorVersion > b.MajorVersion)
            {
                return false;
            }
            if (a.MajorVersion < b.MajorVersion)
            {
                return true;
            }

            if (a.MinorVersion > b.MinorVersion)
            {
                return false;
            }
            if (a.MinorVersion < b.MinorVersion)
            {
                return true;
            }

            if (a.BuildDateTime > b.BuildDateTime)
            {
                return false;
            }
            if (a.BuildDateTime < b.BuildDateTime)
            {
                return true;
            }
            // Equal versions give false from both < and >.
            return false;
        }

        public static bool operator >(VFVersion a, VFVersion b)
        {
            if (a.MajorVersion > b.MajorVersion)
            {
                return true;
            }
            if (a.MajorVersion < b.MajorVersion)
            {
                return false;
            }

            if (a.MinorVersion > b.MinorVersion)
            {
                return true;
            }
            if (a.MinorVersion < b.MinorVersion)
            {
                return false;
            }

            if (a.BuildDateTime > b.BuildDateTime)
            {
                return true;
            }
            if (a.BuildDateTime < b.BuildDateTime)
            {
                return false;
            }
            return false;
        }

        public static VFVersion FromString(string version)
        {
            VFVersion returnVersion = new VFVersion();
            string[] versionSplit = version.Split(new char[] { '.' });
            // This needs at least three dot-separated parts, and the third must start with eight
            // digits; otherwise indexing or parsing throws. Any fourth part is ignored.
            returnVersion.MajorVersion = uint.Parse(versionSplit[0]);
            returnVersion.MinorVersion = uint.Parse(versionSplit[1]);
            int year = int.Parse(versionSplit[2].Substring(0, 4));
            int month = int.Parse(versionSplit[2].Substring(4, 2));
            int day = int.Parse(versionSplit[2].Substring(6, 2));
            // Only the date is kept, so the time of day is midnight, and an invalid month or day
            // throws here.
            returnVersion.BuildDateTime = new DateTime(year, month, day);
            if (versionSplit[2].Length > 8)
            {
                returnVersion.CustomVersionString = versionSplit[2].Substring(8);
            }
            return returnVersion;
        }



    }

}
