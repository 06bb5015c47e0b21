using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;

namespace Siemens.Engineering.AddIn.Menu
{
    /// <summary>
    /// Used to represent an <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`1" /> state within a <see cref="T:System.Windows.Forms.RadioButton" /> object.
    /// </summary>
    [DebuggerNonUserCode]
    [SecuritySafeCritical]
    public sealed class RadioButtonActionItemStyle : ActionItemStyle
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [SecurityCritical]
        private RadioButtonState m_RadioButtonState;

        [SecurityCritical]
        internal RadioButtonActionItemStyle()
        {
            // A new style starts as Unselected until a status delegate changes it.
            this.m_RadioButtonState = RadioButtonState.Unselected;
        }

        /// <summary>Returns or sets the current <see cref="T:Siemens.Engineering.AddIn.Menu.RadioButtonState" /> of an <see cref="T:Siemens.Engineering.AddIn.Menu.ActionItem`1" />.</summary>
        /// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">The value is not a valid <see cref="T:Siemens.Engineering.AddIn.Menu.RadioButtonState" /> value.</exception>
        public RadioButtonState State
        {
            [SecuritySafeCritical] get
            {
                return this.m_RadioButtonState;
            }
            [SecuritySafeCritical] set
            {
                // Enum.IsDefined rejects casted integers that are not declared members, so the
                // state always holds a named value.
                if (!Enum.IsDefined(typeof (RadioButtonState), (object) value))
                {
                    throw new InvalidEnumArgumentException("value", (int) value, typeof (RadioButtonState));
                }
                this.m_RadioButtonState = value;
            }
        }
    }
}
