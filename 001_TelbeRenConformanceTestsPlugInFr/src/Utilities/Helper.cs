/*
 * Turns display names into forms usable in file names, procedure names or XML property names by
 * swapping awkward characters. Extension methods queue property readings or settings on instrument
 * get and set commands, and read a queried value back from a get command's query set.
 */
using System;
using System.Linq;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System.Xml.Linq;

namespace TelbeRen.ConformanceTestsPlugInFramework.Utilities
{
    public static class Helper
    {
        public static string GetFilenameFriendlyName(string name)
        {
            string x = name;
            // This must run before "/" is replaced, or "Bit/s" would become "Bit_s".
            x = x.Replace("Bit/s", "bps");
            x = x.Replace("\\", "_");
            x = x.Replace("(", "_");
            x = x.Replace(")", "_");
            x = x.Replace("/", "_");
            x = x.Replace(":", "_");
            x = x.Replace("+", "_");
            // Everything from the first semicolon on is dropped, so "Rate (Bit/s);x" becomes "Rate
            // _bps_".
            x = x.Split(';')[0];
            return x;
        }

        public static string GetProcedureFriendlyName(string name)
        {
            string x = name;
            x = x.Replace("+", "_");
            x = x.Split(';')[0];
            return x;
        }

        public static string GetPropertiesXmlFriendlyName(string name)
        {
            string x = name;
            x = x.Replace("Bit/s", "bps");
            x = x.Replace("\\", "_");
            x = x.Replace("(", "_");
            x = x.Replace(")", "_");
            x = x.Replace("/", "_");
            x = x.Replace(":", "_");
            x = x.Replace("+", "_");
            // Semicolons become underscores here instead of cutting the name, so "Rate (Bit/s);x"
            // becomes "Rate _bps__x".
            x = x.Replace(";", "_");
            return x;
        }

        public static void AddQueryGetPropertyValue(this ICommandGetProperty cmd, XElement property)
        {
            cmd.QuerySet.Add(new PropertyReading(property, PropertyReadingType.Value));
        }

        public static void AddQueryGetPropertyDefaultValue(this ICommandGetProperty cmd, XElement property)
        {
            cmd.QuerySet.Add(new PropertyReading(property, PropertyReadingType.Default));
        }

        public static void AddQuerySetPropertyValue(this ICommandSetProperty cmd, XElement property, dynamic value)
        {
            cmd.ChangeSet.Add(new PropertySetting(property, value));
        }

        public static dynamic GetQuerySetValue(this ICommandGetProperty cmd, XElement property)
        {
            dynamic value =
                cmd.QuerySet.FirstOrDefault(element => element.PpnEntry == property).Value;
            return value;
        }

    }
}
