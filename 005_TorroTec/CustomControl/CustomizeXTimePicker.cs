/*
 * Wraps the time picker in a 12-hour hour, minute and AM/PM format, and raises its own TimeChanged
 * event carrying both the earlier and the new time. The earlier time is remembered when the
 * IsFocused property changes, as the picker gains or loses focus, or when code sets Time through
 * this class. A later change of the Time property then reports that remembered value together with
 * the current one.
 */
using System;
using Xamarin.Forms;
using PeldaVia.Public;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace TorroTec.CustomControl
{
    public class CustomizeXTimePicker : TimePicker
    {
        #region Attribute
        /// <summary>
        /// 用來判斷時間是否改變
        /// </summary>
        private TimeSpan oldTimeScreen;
        #endregion
        #region Delegrate Event
        #endregion
        #region Custom Event
        private event EventHandler<TimeChangedEventArgs> EventTimeChanged;
        public event EventHandler<TimeChangedEventArgs> TimeChanged
        {
            add { EventTimeChanged += value; }
            remove { EventTimeChanged -= value; }
        }
        #endregion

        public CustomizeXTimePicker()
        {
            // A .NET time format of 12-hour hours, minutes and the AM/PM designator.
            Format = "hh mm tt";
            PropertyChanged += CustomizeXTimePicker_PropertyChanged;
        }

        private void CustomizeXTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                if (EventTimeChanged != null)
                {
                    // Reports the remembered time as old and the current Time as new; the return
                    // ends the handler after raising.
                    EventTimeChanged(this, new TimeChangedEventArgs(oldTimeScreen, Time));
                    return;
                }
            }
            else if (e.PropertyName == "IsFocused")
            {
                oldTimeScreen = Time;
            }
        }

        #region Property

        public new TimeSpan Time
        {
            get { return base.Time; }
            set
            {
                // The old value is captured before assigning, because the base assignment raises
                // PropertyChanged and the handler reads oldTimeScreen at that moment.
                oldTimeScreen = base.Time;
                base.Time = value;
            }
        }
        #endregion






    }

    /// <summary>
    /// Holds an old and new time pair that cannot be changed after construction.
    /// </summary>
    public class TimeChangedEventArgs : EventArgs
    {
        public TimeChangedEventArgs(TimeSpan oldTime, TimeSpan newTime)
        {
            this.oldTime = oldTime;
            this.newTime = newTime;
        }

        #region Attribute

        private TimeSpan oldTime;
        private TimeSpan newTime;
        #endregion

        #region Property
        public TimeSpan NewTime
        {
            get
            {
                return newTime;
            }
        }

        public TimeSpan OldTime
        {
            get
            {
                return oldTime;
            }
        }
        #endregion


    }
}
