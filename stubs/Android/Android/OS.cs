// Stand-in of Mono.Android's Android.OS, Android.Net.Wifi, Android.Preferences, Android.Util and Android.Resource.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>Posts run on the device clock (Xamarin.Forms.Device.PlatformServices.StartTimer).</summary>
    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Xamarin.Forms.Device.PlatformServices.StartTimer(TimeSpan.FromMilliseconds(delayMillis), () =>
            {
                action();
                return false;
            });
            return true;
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Full = 26,
        AcquireCausesWakeup = 268435456
    }

    /// <summary>A lock whose acquiring and releasing the device records (wake lock, Wi-Fi lock).</summary>
    public abstract class RecordedLock : Java.Lang.Object
    {
        readonly string varTag;

        protected RecordedLock(string tag)
        {
            varTag = tag;
        }

        public bool IsHeld { get; private set; }

        public void Acquire()
        {
            // IsHeld is a plain flag here. Android wake and Wi-Fi locks are reference-counted by
            // default, so two Acquire calls need two Release calls, and releasing an unheld lock
            // throws there but not here.
            IsHeld = true;
            DeviceRecord.SubRecord("lock", varTag + " acquired");
        }

        public void Release()
        {
            IsHeld = false;
            DeviceRecord.SubRecord("lock", varTag + " released");
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            return new WakeLock(tag);
        }

        public class WakeLock : RecordedLock
        {
            internal WakeLock(string tag) : base(tag)
            {
            }
        }
    }

    public enum BuildVersionCodes
    {
        M = 23
    }

    public static class Build
    {
        public static string Model
        {
            get { return "Stand-in phone"; }
        }

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.M; }
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public enum WifiMode
    {
        Full = 1
    }

    public class WifiManager : Java.Lang.Object
    {
        public WifiLock CreateWifiLock(WifiMode lockType, string tag)
        {
            return new WifiLock(tag);
        }

        public class WifiLock : Android.OS.RecordedLock
        {
            internal WifiLock(string tag) : base(tag)
            {
            }
        }
    }
}

namespace Android.Preferences
{
    /// <summary>One in-memory default preference file for the app.</summary>
    public static class PreferenceManager
    {
        static readonly SharedPreferences prefDefault = new SharedPreferences();

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return prefDefault;
        }

        sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
        {
            readonly Dictionary<string, bool> dicBoolean = new Dictionary<string, bool>();

            public bool GetBoolean(string key, bool defValue)
            {
                return dicBoolean.TryGetValue(key, out bool blnValue) ? blnValue : defValue;
            }

            /// <summary>
            /// Edit gives back the preferences themselves, so GetBoolean sees a PutBoolean at once
            /// and Apply has nothing to do. On Android, edits show only after Apply or Commit.
            /// </summary>
            public ISharedPreferencesEditor Edit()
            {
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                dicBoolean[key] = value;
                return this;
            }

            public void Apply()
            {
            }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            DeviceRecord.SubRecord("log", tag + ": " + msg);
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density
        {
            // Always 2 here, whatever the screen.
            get { return 2f; }
        }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}
