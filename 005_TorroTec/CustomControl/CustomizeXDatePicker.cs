/*
 * Wraps the Xamarin.Forms DatePicker so that its date-change event reports an old value kept by
 * this class. The old value is captured when Date is assigned through this type and when focus
 * changes. It is then paired with the current date when the bindable Date property reports a
 * change. A separate pop-up event lets a containing control ask for the picker to open.
 */
using PeldaVia.Public;
using System;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    public class CustomizeXDatePicker : DatePicker
    {
        public CustomizeXDateTimePicker DateParent
        {
            // The cast fails if the picker is placed in any layout other than a
            // CustomizeXDateTimePicker.
            get { return (CustomizeXDateTimePicker)this.Parent; }
        }

        private event EventHandler<DateChangedEventArgs> EventDateChanged;
        /// <summary>
        /// Hides the base Date so that assignments through this type record the previous value
        /// first. Assignments made through a DatePicker reference skip that step.
        /// </summary>
        public new DateTime Date
        {
            get { return base.Date; }
            set
            {
                dtOldScreen = base.Date;
                base.Date = value;
            }
        }

        private DateTime dtOldScreen;

        private event EventHandler EventFocusPopUp;

        public CustomizeXDatePicker()
        {
            Format = "dd MMM yyyy";
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CustomizeXDatePicker_PropertyChanged);
        }

        private void CustomizeXDatePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The bindable Date property raises this for every real change, including ones made by
            // the platform dialog. The old value reported is whatever dtOldScreen last captured.
            if (e.PropertyName == DatePicker.DateProperty.PropertyName)
            {
                if (EventDateChanged != null) EventDateChanged(this, new DateChangedEventArgs(dtOldScreen, Date));
            }
            else if (e.PropertyName == "IsFocused")
            {
                // Snapshots the date on each focus change, so a date picked from the platform
                // dialog reports the value that was shown before the dialog opened.
                dtOldScreen = Date;
            }
        }

        /// <summary>
        /// Hides the base DateChanged, so only handlers attached through this type receive the
        /// dtOldScreen-based arguments.
        /// </summary>
        public new event EventHandler<DateChangedEventArgs> DateChanged
        {
            add { EventDateChanged += value; }
            remove { EventDateChanged -= value; }
        }
        public event EventHandler FocusPopUp
        {
            add { EventFocusPopUp += value; }
            remove { EventFocusPopUp -= value; }
        }

        public void OnFocusPopUp()
        {
            // Raised with null event arguments.
            if (EventFocusPopUp != null) EventFocusPopUp(this, null);
        }
    }
}
