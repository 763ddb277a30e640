/*
 * Combines a date picker and a time picker in one horizontal layout and exposes them as a single
 * DateTime for form filling. A change in either child is merged with the other child's current
 * part and re-raised as one DateChanged event. The control also handles that event itself to
 * update repeater data. FillControlValue reads the value as a sortable string and accepts strings,
 * JSON tokens or DateTime values. The constructor seeds a marker date that a later size change
 * replaces with the current date. DateSelectCompleted moves focus from the date part to the time
 * part or on to the next control.
 */
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    public class CustomizeXDateTimePicker : StackLayout, InterFillControl, InterBaseControl
    {
        private bool blnShowDate = true;
        private bool blnShowTime = true;
        private string varDatabaseFieldName = "";
        private int intTabIndex = -1;
        /// <summary>
        /// Evaluated once when the control is created, so SubClearControl restores that moment
        /// rather than the time of clearing.
        /// </summary>
        private DateTime dtDefaultDate = DateTime.Now;
        private ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction = ModLibVariable.EnmOnCompletedAction.SelectNextControl;
        private ModLibVariable.EnmThemeOption enmTheme;
        private bool blnTabStop;
        private bool blnTabSkip;

        public ModLibVariable.EnmThemeOption Theme
        {
            get { return enmTheme; }
            set { enmTheme = value; ModGenPub.SubSetTheme(this); }
        }

        public ModLibVariable.EnmOffLineCondition OffLineCondition { get; set; }

        private event EventHandler EventDateSelectCompleted;

        private event EventHandler<DateChangedEventArgs> EventDateChanged;

        /// <summary>
        /// Created at field initialization, before the constructor body wires their change events.
        /// </summary>
        public CustomizeXDatePicker dtpDate { get; set; } = new CustomizeXDatePicker();

        public CustomizeXTimePicker dtpTime { get; set; } = new CustomizeXTimePicker();

        public string BaseID { get; set; }

        public string BaseClass { get; set; }

        public int TabIndex
        {
            get { return intTabIndex; }
            set { intTabIndex = value; }
        }

        public bool TabStop
        {
            get { return blnTabStop; }
            set { blnTabStop = value; }
        }
        public new event EventHandler DateSelectCompleted
        {
            add { EventDateSelectCompleted += value; }
            remove { EventDateSelectCompleted -= value; }
        }

        public bool TabSkip
        {
            get { return blnTabSkip; }
            set { blnTabSkip = value; }
        }

        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction
        {
            get { return enmInvokeCompletedAction; }
            set { enmInvokeCompletedAction = value; }
        }


        private int intFillControlSeat;
        [DefaultValue(0)]
        public int FillControlSeat
        {
            get { return intFillControlSeat; }
            set
            {
                intFillControlSeat = value;
            }
        }

        public new event EventHandler<DateChangedEventArgs> DateChanged
        {
            add { EventDateChanged += value; }
            remove { EventDateChanged -= value; }
        }

        public bool IsSQLiteField { get; set; } = true;

        public object FillControlValue
        {
            // Produces the pattern yyyy-MM-ddTHH:mm:ss from the combined DateTime property.
            get { return DateTime.ToString("s"); }
            // A null value leaves the pickers unchanged. Strings go through DateTime.Parse with
            // the current culture and throw on unreadable text. Any other object must be a boxed
            // DateTime, or the cast throws.
            set
            {
                //parse from string to datetime
                if (value != null)
                {
                    if (value is JToken)
                    {
                        // Only date and string tokens are converted. Any other token type, such as
                        // a JSON null, leaves the pickers unchanged.
                        if ((value as JToken).Type == JTokenType.Date || (value as JToken).Type == JTokenType.String)
                            this.DateTime = (DateTime)(value as JToken);
                    }
                    else if (value is string)
                        this.DateTime = DateTime.Parse(value.ToString());
                    else
                        this.DateTime = (DateTime)value;
                }
            }
        }

        public string DatabaseFieldName
        {
            get
            {
                return varDatabaseFieldName;
            }
            set
            {
                varDatabaseFieldName = value;
            }
        }

        public string OffLineDatabaseFieldName { get; set; } = "";

        public DateTime DefaultDate
        {
            get
            {
                return dtDefaultDate;
            }

            set
            {
                dtDefaultDate = value;
            }
        }

        public DateTime DateTime
        {
            // Takes the day from dtpDate and the hour, minute and second from dtpTime, so
            // milliseconds are always zero. For example, time 14:05:30 gives the picked day at
            // 14:05:30.000.
            get { return new DateTime(dtpDate.Date.Year, dtpDate.Date.Month, dtpDate.Date.Day, dtpTime.Time.Hours, dtpTime.Time.Minutes, dtpTime.Time.Seconds); }
            // Updates the two children one after the other, and the date goes first through the
            // CustomizeXDatePicker setter. Any date change is therefore reported while dtpTime
            // still holds the old time.
            set { dtpDate.Date = value.Date; dtpTime.Time = new TimeSpan(value.Hour, value.Minute, value.Second); }
        }

        public bool ShowDate
        {
            get
            {
                return blnShowDate;
            }

            set
            {
                blnShowDate = value;
                // The Contains checks make repeated assignments harmless. Inserting at index 0
                // keeps the date to the left of the time when it is shown again.
                if (value == false && Children.Contains(dtpDate))
                    Children.Remove(dtpDate);
                else if (value && !Children.Contains(dtpDate))
                    Children.Insert(0, dtpDate);
            }
        }

        public bool ShowTime
        {
            get
            {
                return blnShowTime;
            }

            set
            {
                blnShowTime = value;
                // Re-adding appends at the end, which keeps the time to the right of the date.
                if (value == false && Children.Contains(dtpTime))
                    Children.Remove(dtpTime);
                else if (value && !Children.Contains(dtpTime))
                    Children.Add(dtpTime);
            }
        }

        /// <summary>
        /// Hides the layout's IsEnabled so that assignments through this type also reach both child
        /// pickers. Assignments through a base-type reference change only the layout.
        /// </summary>
        public new bool IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }

            set
            {
                base.IsEnabled = value;
                dtpDate.IsEnabled = dtpTime.IsEnabled = value;
            }
        }

        public CustomizeXDateTimePicker()
        {
            // Child events are wired before the seed values are assigned. This control's own
            // DateChanged handler is attached last, so seeding raises no repeater update.
            dtpDate.DateChanged += DtpDate_DateChanged;
            dtpTime.TimeChanged += DtpTime_TimeChanged;
            // Marker date that CustomizeXDateTimePicker_SizeChanged compares against and replaces
            // with the current date.
            dtpDate.Date = new DateTime(1984, 5, 29);
            dtpTime.Time = new TimeSpan(0, 0, 0);
            this.Orientation = StackOrientation.Horizontal;
            this.Padding = 0;
            this.Spacing = 0;
            // Both flags start true, so both children are added here, date first.
            if (ShowDate) this.Children.Add(dtpDate);
            if (ShowTime) this.Children.Add(dtpTime);

            this.SizeChanged += CustomizeXDateTimePicker_SizeChanged;
            this.DateChanged += CustomizeXDateTimePicker_DateChanged;
            this.DateSelectCompleted += CustomizeXDateTimePicker_DateSelectCompleted;
        }

        public string DateFormat
        {
            get
            {
                return dtpDate.Format;
            }
            set
            {
                dtpDate.Format = value;
            }
        }

        private void CustomizeXDateTimePicker_DateSelectCompleted(object sender, EventArgs e)
        {
            // When the date part still has focus and the time is shown, completion moves to the
            // time picker. Otherwise focus leaves this control through SubSelectNextControl.
            if (dtpDate.IsFocused == true && ShowTime)
            {
                dtpTime.Focus();
            }
            else
            {
                this.SubSelectNextControl();
            }
        }

        private void CustomizeXDateTimePicker_DateChanged(object sender, DateChangedEventArgs e)
        {
            // Passes this control to ModLibPublic.SubUpdateRepeaterJsonData each time the combined
            // value changes.
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        private void CustomizeXDateTimePicker_SizeChanged(object sender, EventArgs e)
        {
            // Runs on every size change but replaces the date only while it still equals the
            // constructor's marker.
            if (dtpDate.Date == new DateTime(1984, 5, 29))
                dtpDate.Date = DateTime.Now;
        }

        private void DtpTime_TimeChanged(object sender, TimeChangedEventArgs e)
        {
            // Keeps the current date and pairs it with the old and new times. For example,
            // 09:00:00 changed to 09:30:00 gives two values on the same day, half an hour apart.
            SubAfterDateTimeChanged(new DateTime(dtpDate.Date.Year, dtpDate.Date.Month, dtpDate.Date.Day, e.OldTime.Hours, e.OldTime.Minutes, e.OldTime.Seconds), new DateTime(dtpDate.Date.Year, dtpDate.Date.Month, dtpDate.Date.Day, e.NewTime.Hours, e.NewTime.Minutes, e.NewTime.Seconds));
        }

        private void DtpDate_DateChanged(object sender, DateChangedEventArgs e)
        {
            // Mirrors DtpTime_TimeChanged: it keeps the current time and pairs it with the old and
            // new dates.
            SubAfterDateTimeChanged(new DateTime(e.OldDate.Year, e.OldDate.Month, e.OldDate.Day, dtpTime.Time.Hours, dtpTime.Time.Minutes, dtpTime.Time.Seconds), new DateTime(e.NewDate.Year, e.NewDate.Month, e.NewDate.Day, dtpTime.Time.Hours, dtpTime.Time.Minutes, dtpTime.Time.Seconds));
        }

        private void SubAfterDateTimeChanged(DateTime dtOld, DateTime dtNew)
        {
            // Raised only when a handler is attached. The constructor always attaches
            // CustomizeXDateTimePicker_DateChanged.
            if (EventDateChanged != null) EventDateChanged(this, new DateChangedEventArgs(dtOld, dtNew));
        }

        public void SubClearControl()
        {
            // Goes through FillControlValue, so the boxed DateTime takes the direct-cast branch.
            FillControlValue = dtDefaultDate;
        }

        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }

        public void OnDateSelectCompleted()
        {
            // Handlers receive null for the EventArgs.
            if (EventDateSelectCompleted != null) EventDateSelectCompleted(this, null);
        }

        public new bool Focus()
        {
            // Raises the date picker's FocusPopUp before focusing the layout, and returns only the
            // layout's focus result.
            dtpDate.OnFocusPopUp();
            return base.Focus();
        }
    }
}
