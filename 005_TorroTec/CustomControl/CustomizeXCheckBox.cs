/*
 * Adapts a Xamarin.Forms Switch into a boolean form control for the shared PeldaVia interfaces,
 * exposing IsToggled as its fill value. Every toggle pushes the new state to
 * ModLibPublic.SubUpdateRepeaterJsonData, whether it comes from the user or from FillControlValue
 * or SubClearControl.
 */
namespace TorroTec.CustomControl
{
    using System;
    using Xamarin.Forms;
    using PeldaVia.Interface;
    using PeldaVia.Public;
    using TorroTec.Public;

    public class CustomizeXCheckBox : Switch, InterFillControl, InterBaseControl
    {
        public ModLibVariable.EnmOffLineCondition OffLineCondition { set; get; }

        private ModLibVariable.EnmThemeOption enmTheme;

        public string OffLineDatabaseFieldName { get; set; } = "";

        public ModLibVariable.EnmThemeOption Theme
        {
            set
            {
                enmTheme = value;
                // As in the button, the field is set before SubSetTheme, so that call sees the new
                // theme.
                ModGenPub.SubSetTheme(this);
            }
            get
            {
                return enmTheme;
            }
        }

        public string BaseID { set; get; }

        public string BaseClass { set; get; }

        /// <summary>
        /// Defaults to true here, unlike the button and the color picker.
        /// </summary>
        public bool IsSQLiteField { set; get; } = true;
        public CustomizeXCheckBox()
        {
            this.Toggled += CustomizeXCheckBox_Toggled;
        }

        /// <summary>
        /// Raised only when IsToggled actually changes, so assigning the current value again sends
        /// no update.
        /// </summary>
        private void CustomizeXCheckBox_Toggled(object sender, ToggledEventArgs e)
        {
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }

        private int intTabIndex = -1;

        public int TabIndex
        {
            set
            {
                intTabIndex = value;
            }
            get
            {
                return intTabIndex;
            }
        }

        private bool blnTabStop;
        public bool TabStop
        {
            set
            {
                blnTabStop = value;
            }
            get
            {
                return blnTabStop;
            }
        }

        private string varDatabaseFieldName = "";
        public string DatabaseFieldName
        {
            set
            {
                varDatabaseFieldName = value;
            }
            get
            {
                return varDatabaseFieldName;
            }
        }

        /// <summary>
        /// The getter returns a boxed bool. The setter turns null into false and parses the value's
        /// text with Convert.ToBoolean, which ignores case: true, "True" and "false" all work, but
        /// 1 or "1" throws FormatException.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                return this.IsToggled;
            }
            set
            {
                if(value == null)
                {
                    value = false;
                }
                this.IsToggled = Convert.ToBoolean(value.ToString());
            }
        }

        private int intFillControlSeat;
        /// <summary>
        /// DefaultValue is metadata only; the field is 0 because int fields start at 0.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int FillControlSeat
        {
            set
            {
                intFillControlSeat = value;
            }
            get
            {
                return intFillControlSeat;
            }
        }

        private bool blnTabSkip = true;
        public bool TabSkip
        {
            set
            {
                blnTabSkip = value;
            }
            get
            {
                return blnTabSkip;
            }
        }

        private ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction;

        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction
        {
            set
            {
                enmInvokeCompletedAction = value;
            }
            get
            {
                return enmInvokeCompletedAction;
            }
        }


        /// <summary>
        /// Hands focus movement to ModLibPublic.SubSelectNextControlInvoke, passing this control.
        /// </summary>
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }

        bool InterFillControl.IsEnabled
        {
            get
            {
                return this.IsEnabled;
            }

            set
            {
                this.IsEnabled = value;
            }
        }

        /// <summary>
        /// Clearing means switching off. This goes through the fill setter, so it raises Toggled
        /// when the switch was on.
        /// </summary>
        public void SubClearControl()
        {
            this.FillControlValue = false;
        }
        bool InterFillControl.Focus()
        {
            return base.Focus();
        }

    }
}
