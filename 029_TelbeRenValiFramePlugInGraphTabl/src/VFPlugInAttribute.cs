/*
 * Class attribute carrying five plug-in strings (name, version, company, description and kind),
 * set once by the constructor and read back through getters. Only one is allowed per class.
 */
using System;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    /// <summary>
    /// Describes a plug-in: name, version, company, description and kind (Viewer for a graph/table
    /// viewer).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class VFPlugInAttribute : Attribute
    {
        /// <summary>
        /// Value to pass as kind for a graph/table viewer plug-in.
        /// </summary>
        public const string Viewer = "Viewer";

        private string m_Name;
        private string m_Version;
        private string m_Company;
        private string m_Description;
        private string m_Kind;

        /// <summary>
        /// Stores each argument as given, with no check for null or empty strings.
        /// </summary>
        public VFPlugInAttribute(string name, string version, string company, string description, string kind)
        {
            m_Name = name;
            m_Version = version;
            m_Company = company;
            m_Description = description;
            m_Kind = kind;
        }

        /// <summary>
        /// Read-only getters, so the values never change after construction.
        /// </summary>
        public string Name { get { return m_Name; } }
        public string Version { get { return m_Version; } }
        public string Company { get { return m_Company; } }
        public string Description { get { return m_Description; } }
        public string Kind { get { return m_Kind; } }
    }
}
