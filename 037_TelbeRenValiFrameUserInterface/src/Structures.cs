using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    #region Structs

    #region Delegates
    /// <summary>
    /// Delegate to handle asynchronous calls without parameters.
    /// </summary>
    public delegate void VoidDelegate();
    #endregion Delegates



    /// <summary>
    /// Different kinds of sounds that can be played on sequence end.
    /// </summary>
    public enum SequenceEndSoundType
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so tada is 0 and flintstones
        /// is 9. Inserting or reordering members changes the number each name maps to, which
        /// affects any stored or cast values. The names are used as they stand.
        /// </summary>
        tada,
        ringing,
        tut,
        feepfeep,
        carbrakes,
        thefinalfrontier,
        ichhabefertig,
        brightsideoflife,
        battlestargalactica,
        flintstones
    }

    /// <summary>
    /// defines the buttons
    /// </summary>
    public enum ButtonE
    {
        /// <summary><para>the enumeration</para></summary>
        Cancel,
        /// <summary><para>the enumeration</para></summary>
        Green,
        /// <summary><para>the enumeration</para></summary>
        Red,
        /// <summary><para>the enumeration</para></summary>
        Back,
        /// <summary><para>the enumeration</para></summary>
        Retry,
        /// <summary><para>no button pressed yet</para></summary>
        None,
    }

    /// <summary>
    /// Delegate for a pressed dialog button.
    /// </summary>
    /// <param name="button">The button that was pressed.</param>
    public delegate void DialogButtonEvent(ButtonE button);

    /// <summary>
    /// Possible icons used to display the result state of a sequence.
    /// </summary>
    public enum UIIconType
    {
        /// <summary>
        /// Symbol to display success result.
        /// </summary>
        SequenceResultPassed,

        /// <summary>
        /// Symbol to display fail result.
        /// </summary>
        SequenceResultFailed
    }

    /// <summary>
    /// Bitmaps loaded by VFUIBitmapCollection (none are used at present).
    /// </summary>
    public enum UIBitmapType
    {
    }

    /// <summary>
    /// Delegate to switch an output on or off.
    /// </summary>
    /// <param name="on">true to switch the output on.</param>
    public delegate void SetOutputDelegate(bool on);

    /// <summary>
    /// Delegate for calls that return a dialog result.
    /// </summary>
    public delegate DialogResult DialogResultDelegate();

    #endregion Structs

    #region Classes

    #region Events arguments classes

    /// <summary>
    /// Delegate for showing a dialog.
    /// </summary>
    public delegate void VFDialogHandler(object sender, Form dialog, bool modal);
    #endregion Events arguments classes

    #endregion Classes
}

namespace TelbeRen.Controls
{
    /// <summary>
    /// Delegate for work done asynchronously.
    /// </summary>
    public delegate void AsyncWorkerDelegate();

    /// <summary>
    /// Delegate to handle asynchronous calls that set a boolean value.
    /// </summary>
    /// <param name="value">Value to be set.</param>
    public delegate void BoolDelegate(bool value);

    /// <summary>
    /// Delegate to handle asynchronous calls that set a text.
    /// </summary>
    /// <param name="text">Text value to be set.</param>
    public delegate void StringDelegate(string text);
}
