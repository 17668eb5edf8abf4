/*
 * Declares shared interface types: dialog button identifiers, a connection-diagram payload of
 * image plus text, and two callback signatures.
 */
using Microsoft.Practices.Prism.Commands;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing;
using TelbeRen.ConformanceTestsPlugInFramework.TestModel;
using TelbeRen.ConformanceTestsPlugInFramework.UserInterface;
using System.Security;

namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
    public enum ButtonE { Cancel, Green, Red, Back };

    /// <summary>
    /// As a struct it is copied on assignment, but the copy's Bitmap still refers to the same image
    /// object.
    /// </summary>
    public struct ConnDiagramArgs
    {
        public Bitmap ConnDiagram;
        public string ConnDiagramText;
    }

    public delegate void VoidDelegate();
    /// <summary>
    /// Callers learn which button was pressed through the ButtonE argument.
    /// </summary>
    public delegate void DialogButtonEvent(ButtonE button);
}
