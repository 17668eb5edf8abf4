using System;
using System.Windows.Forms;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Combobox to be connected with a VFValue object.
    /// </summary>
    public class VFValueComboBox : ComboBox
    {
        /// <summary>
        /// The control subscribes to this object's ValueChanged event. External changes to the
        /// value therefore show up in the text.
        /// </summary>
        private VFValue m_Value;
        private bool m_EnterToConfirm;
        private bool m_ShowRoundedNumbers;

        /// <summary>
        /// Gets or sets the value to be represented in the textbox.
        /// </summary>
        [Browsable(false)]
        public VFValue Value
        {
            get { return m_Value; }
            set
            {
                // Unsubscribe from the previous value first, so a value that is no longer bound
                // cannot rewrite this control's text.
                if (m_Value != null)
                {
                    m_Value.ValueChanged -= new EventHandler(m_Value_ValueChanged);
                }
                m_Value = value;
                if (m_Value != null)
                {
                    // The first display always uses ToString, even when ShowRoundedNumbers is set.
                    // The rounded form appears from the next ValueChanged onward.
                    Text = m_Value.ToString();
                    m_Value.ValueChanged += new EventHandler(m_Value_ValueChanged);
                }
            }
        }

        private void m_Value_ValueChanged(object sender, EventArgs e)
        {
            // ValueChanged may be raised on a worker thread. If so, the handler re-invokes itself
            // on the UI thread before it touches Text.
            if (InvokeRequired)
            {
                EventHandler<EventArgs> d = new EventHandler<EventArgs>(m_Value_ValueChanged);
                Invoke(d, sender, e);
                return;
            }
            if (m_Value != null)
            {
                if (m_ShowRoundedNumbers)
                    Text = m_Value.ToFormattedNumberString();
                else
                    Text = m_Value.ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the VFValueComboBox class.
        /// </summary>
        public VFValueComboBox()
        {
            AddLeaveEventHandler();
            KeyPress += new KeyPressEventHandler(VFValueComboBox_KeyPress);
        }

        /// <summary>
        /// Initializes a new instance of the VFValueComboBox class.
        /// </summary>
        /// <param name="value">VFValue object, to be represented in the textbox.</param>
        public VFValueComboBox(VFValue value)
        {
            Value = value;
            AddLeaveEventHandler();
            KeyPress += new KeyPressEventHandler(VFValueComboBox_KeyPress);
        }

        private void AddLeaveEventHandler()
        {
            // Validating is raised when focus leaves the control only while CausesValidation is
            // true.
            CausesValidation = true;
            Validating += new CancelEventHandler(VFValueComboBox_Validate);
        }

        private void VFValueComboBox_Validate(object sender, CancelEventArgs e)
        {
            if (m_Value == null)
            {
                return;
            }

            // Unedited rounded text is not parsed back, so the exact stored number is kept.
            if (m_ShowRoundedNumbers && Text == m_Value.ToFormattedNumberString())
            {
                return;
            }

            // Kept so that ValueEntered fires only when the stored number really changes.
            double oldValue = m_Value.Value;

            m_Value.FromString(Text);

            // The maximum is checked only if the minimum passes. An out-of-range entry is clamped
            // to the violated limit, e.g. limits 0..10 and entry 15 store 10.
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

            // Reassigning the same object removes and re-adds the handler, so exactly one
            // subscription remains. It also rewrites Text to show the clamped value.
            Value = m_Value;

            if (ValueEntered != null)
            {
                // Exact double comparison: re-entering the same number raises nothing.
                if (m_Value.Value != oldValue)
                {
                    ValueEntered(sender, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether if enter is pressed, new input is confirmed.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Use the Enter/Return key to update the internal Value")]
        public bool EnterToConfirm
        {
            get { return m_EnterToConfirm; }
            set { m_EnterToConfirm = value; }
        }

        private void VFValueComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is Enter. Marking it handled keeps it from the control's default key
            // processing. e.Cancel is never set, so focus is never held back.
            if (e.KeyChar == 13 && m_EnterToConfirm == true)
            {
                VFValueComboBox_Validate(sender, new CancelEventArgs());
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show rounded numbers
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        [Description("Display rounded numbers, while keeping the exact value internally")]
        public bool ShowRoundedNumbers
        {
            get { return m_ShowRoundedNumbers; }
            set
            {
                m_ShowRoundedNumbers = value;
                // Refreshes the text at once in the new format. Nothing happens while no Value is
                // bound.
                m_Value_ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Occurs everytime the user changes the text and confirms.
        /// </summary>
        [Description("Occurs after the user entered a new value (not when the value was set by the program)")]
        [Category("Action")]
        public event EventHandler ValueEntered;
    }
}
