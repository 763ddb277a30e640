// Stand-in of Mono.Android's Android.App (activity lifecycle reachable from outside, dialogs, services) and the device's recorder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>What the app asked of the phone (toasts, exit, services, permissions, window flags, dialogs); the device prints it.</summary>
    public static class DeviceRecord
    {
        public static readonly List<string> Lines = new List<string>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<int> ExitRequests = new List<int>();
        public static readonly List<string> StartedServices = new List<string>();
        public static readonly List<string> PermissionRequests = new List<string>();
        public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static WindowManagerFlags WindowFlags;
        public static int StatusBarColor;
        public static string AssetsFolder = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string FilesFolder = Path.Combine(AppContext.BaseDirectory, "files");

        /// <summary>Answers a camera scan (ZXing MobileBarcodeScanner.Scan) with the code read; null = cancelled.</summary>
        public static Func<Task<string>> ScanHandler;

        public static event EventHandler<string> Recorded;

        internal static void SubRecord(string varKind, string varText)
        {
            string varLine = varKind + ": " + varText;
            Lines.Add(varLine);
            Recorded?.Invoke(null, varLine);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public class Activity : Context
    {
        View viewContent;

        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }
        public View CurrentFocus
        {
            get { return viewContent; }
        }

        public void SetContentView(View view)
        {
            viewContent = view;
        }

        public void Finish()
        {
            // Finishing only sets the flag and records a line here. Unlike on Android, no OnPause,
            // OnStop or OnDestroy follows; those run only through the matching Perform* calls.
            IsFinishing = true;
            DeviceRecord.SubRecord("finish", GetType().FullName);
        }

        #region lifecycle (overridden by the app)
        /// <summary>
        /// Nothing here checks that an override calls the base method. Android throws
        /// SuperNotCalledException when OnCreate, OnStart, OnResume, OnPause, OnStop or OnDestroy
        /// skips it.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // Any Back key-up counts here. Android calls OnBackPressed only for a Back key that
            // was tracked from its key-down and not cancelled.
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            return viewContent != null && viewContent.DispatchTouchEvent(ev);
        }
        #endregion

        #region Perform* (what the phone calls)
        public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
        public void PerformStart() { OnStart(); }
        public void PerformResume() { OnResume(); }
        public void PerformPause() { OnPause(); }
        public void PerformStop() { OnStop(); }
        public void PerformDestroy() { OnDestroy(); }
        public bool PerformKeyUp(Keycode keyCode, KeyEvent e) { return OnKeyUp(keyCode, e); }
        public void PerformBackPressed() { OnBackPressed(); }
        public void PerformConfigurationChanged(Configuration newConfig) { OnConfigurationChanged(newConfig); }
        public bool PerformDispatchTouchEvent(MotionEvent ev) { return DispatchTouchEvent(ev); }
        #endregion
    }

    public abstract class Service : Context
    {
    }

    public abstract class IntentService : Service
    {
        protected abstract void OnHandleIntent(Intent intent);

        internal void SubHandleIntent(Intent intent)
        {
            OnHandleIntent(intent);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored in this stub.
        /// </summary>
        public Dialog(Context context)
        {
        }

        public event EventHandler DismissEvent;

        public void Show()
        {
            // Showing a dialog that is already shown adds it to Dialogs again and records again.
            // Android only makes a showing dialog visible once more.
            DeviceRecord.Dialogs.Add(this);
            DeviceRecord.SubRecord("dialog", GetType().Name);
        }

        public void Dismiss()
        {
            if (DeviceRecord.Dialogs.Remove(this))
            {
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> evhDateSet;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            evhDateSet = callBack;
            UpdateDate(year, monthOfYear, dayOfMonth);
        }

        public int Year { get; private set; }
        public int MonthOfYear { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int monthOfYear, int dayOfMonth)
        {
            Year = year;
            MonthOfYear = monthOfYear;
            DayOfMonth = dayOfMonth;
        }

        public void UpdateDate(DateTime date)
        {
            UpdateDate(date.Year, date.Month - 1, date.Day);
        }

        public virtual void OnDateChanged(Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
        {
            UpdateDate(year, month, dayOfMonth);
        }

        /// <summary>The user picks the date and presses OK: the callback runs, then the dialog closes.</summary>
        public void PerformDateSet(DateTime date)
        {
            UpdateDate(date);
            evhDateSet?.Invoke(this, new DateSetEventArgs(date));
            Dismiss();
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }
    }

    public class KeyguardManager : Java.Lang.Object
    {
        public KeyguardLock NewKeyguardLock(string tag)
        {
            return new KeyguardLock(tag);
        }

        public class KeyguardLock : Java.Lang.Object
        {
            readonly string varTag;

            internal KeyguardLock(string tag)
            {
                varTag = tag;
            }

            public void DisableKeyguard()
            {
                // Disabling and re-enabling only record a line here. On Android they change
                // whether the lock screen appears.
                DeviceRecord.SubRecord("keyguard", varTag + " disabled");
            }

            public void ReenableKeyguard()
            {
                DeviceRecord.SubRecord("keyguard", varTag + " re-enabled");
            }
        }
    }
}
