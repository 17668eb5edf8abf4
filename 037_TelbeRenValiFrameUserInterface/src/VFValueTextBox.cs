/*
 * Binds a TextBox to a VFValue in both directions. Setting Value subscribes to the value's
 * ValueChanged event, so changes made by the program are shown through m_Value_ValueChanged on the
 * UI thread. User edits go the other way when the control validates, or on Enter if EnterToConfirm
 * is set. The text is parsed into the VFValue, clamped to its limits with a message box, and shown
 * again. ValueEntered fires only if the number actually changed. ShowRoundedNumbers changes only
 * the displayed text, and unedited rounded text is not parsed back.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// TextBox to be connected with a VFValue object.
    /// </summary>
    public class VFValueTextBox : TextBox
    {
        private VFValue m_Value;
        private bool m_EnterToConfirm;
        private bool m_ShowRoundedNumbers;

        /// <summary>
        /// Gets or sets the value to be represented in the textbox.
        /// </summary>
        [Bindable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("The VFValue that stores a value and unit")]
        public VFValue Value
        {
            get { return m_Value; }
            set
            {
                // Unsubscribe from the previous value first so a replaced VFValue no longer writes
                // into this box. Assigning the same object again removes and re-adds the handler,
                // leaving exactly one subscription.
                if (m_Value != null)
                {
                    m_Value.ValueChanged -= new EventHandler(m_Value_ValueChanged);
                }
                m_Value = value;
                if (m_Value != null)
                {
                    // m_Value is already set here, so the Text override takes its else branch and
                    // writes base.Text instead of parsing.
                    Text = m_Value.ToString();
                    m_Value.ValueChanged += new EventHandler(m_Value_ValueChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets the string to be displayed in the control.
        /// </summary>
        [ReadOnly(true)]
        [Description("Please use the Value property to adjust the text!")]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // With no VFValue bound, assigned text creates one via VFValue.Parse and binds it
                // through the Value setter. That setter then writes the text again, this time
                // through the else branch.
                if (m_Value == null)
                {
                    Value = VFValue.Parse(value);
                }
                else
                {
                    base.Text = value;
                }
            }
        }

        private void m_Value_ValueChanged(object sender, EventArgs e)
        {
            // ValueChanged may be raised on another thread, so the handler re-invokes itself
            // synchronously on the control's thread before touching Text.
            if (InvokeRequired)
            {
                EventHandler<EventArgs> d = new EventHandler<EventArgs>(m_Value_ValueChanged);
                Invoke(d, sender, e);
                return;
            }
            // ShowRoundedNumbers calls this handler directly, even when no value is bound.
            if (m_Value != null)
            {
                if (m_ShowRoundedNumbers)
                    Text = m_Value.ToFormattedNumberString();
                else
                    Text = m_Value.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the VFValueTextBox class.
        /// </summary>
        public VFValueTextBox()
        {
            // Validating fires when focus leaves the control, which is when typed text is
            // committed to the VFValue.
            AddLeaveEventHandler();
            KeyPress += new KeyPressEventHandler(VFValueTextBox_KeyPress);
        }

        /// <summary>
        /// Initializes a new instance of the VFValueTextBox class.
        /// </summary>
        /// <param name="value">VFValue object, to be represented in the textbox.</param>
        public VFValueTextBox(VFValue value)
        {
            Value = value;
            AddLeaveEventHandler();
            KeyPress += new KeyPressEventHandler(VFValueTextBox_KeyPress);
        }

        private void AddLeaveEventHandler()
        {
            CausesValidation = true;
            Validating += new CancelEventHandler(VFValueTextBox_Validate);
        }

        private void VFValueTextBox_Validate(object sender, CancelEventArgs e)
        {
            if (m_Value == null)
            {
                return;
            }

            // Snapshot taken before parsing and clamping. For example, with old value 5 and
            // MaxLimit 10, typing 50 clamps to 10, and 10 differs from 5, so ValueEntered fires.
            // Typing 5 again fires nothing.
            double oldValue = m_Value.Value;

            // When rounded numbers are shown, the text is parsed only after the user has edited
            // it. Parsing the untouched rounded text would replace the exact stored number with
            // its rounded form.
            if (!m_ShowRoundedNumbers || Modified)
                m_Value.FromString(Text);

            // The minimum is checked first, and at most one limit is applied per pass. The message
            // shows the out-of-range entry before it is replaced by the limit.
            if (!m_Value.CheckMinLimit())
            {
                MessageBox.Show("The entered value (" + m_Value + ") is below the minimum allowed value (" + m_Value.MinLimit + " " + VFValue.UnitText(m_Value.Unit) + ") for this property.\r\nThe value has been set to the minimum allowed value!", "Value out of range", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                m_Value.Value = m_Value.MinLimit;
            }
            else if (!m_Value.CheckMaxLimit())
            {
                MessageBox.Show("The entered value (" + m_Value + ") is above the maximum allowed value (" + m_Value.MaxLimit + " " + VFValue.UnitText(m_Value.Unit) + ") for this property.\r\nThe value has been set to the maximum allowed value!", "Value out of range", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                m_Value.Value = m_Value.MaxLimit;
            }

            // Reassigning the same object re-runs the setter, which rewrites the text in full
            // ToString form so parsed or clamped results become visible.
            Value = m_Value;

            if (ValueEntered != null)
            {
                if (m_Value.Value != oldValue)
                {
                    ValueEntered(sender, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether, if enter is pressed, new input is confirmed.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Use the Enter/Return key to update the internal Value")]
        public bool EnterToConfirm
        {
            get { return m_EnterToConfirm; }
            set { m_EnterToConfirm = value; }
        }

        private void VFValueTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyChar 13 is carriage return (Enter). Validation is called directly, and the Cancel
            // flag of the fresh CancelEventArgs is never read.
            if (e.KeyChar == 13 && m_EnterToConfirm == true)
            {
                VFValueTextBox_Validate(sender, new CancelEventArgs());
                // Consumes the Enter key so it is not processed further.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show rounded numbers.
        /// </summary>
        [DefaultValue(false)]
        [Description("Display rounded numbers, while keeping the exact value internally")]
        [Category("Appearance")]
        public bool ShowRoundedNumbers
        {
            get { return m_ShowRoundedNumbers; }
            set
            {
                m_ShowRoundedNumbers = value;
                // Redraws the current value in the new format at once.
                m_Value_ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Occurs everytime the user changes the text and confirms.
        /// </summary>
        [Category("Action")]
        [Description("Occurs after the user entered a new value (not when the value was set by the program)")]
        public event EventHandler ValueEntered;
    }
}
