// Stand-in of Mono.Android's Android.Content (+ .PM, .Res) and Android.Manifest: contexts, intents, receivers, packages, resources.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net.Wifi;
using Android.OS;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string KeyguardService = "keyguard";
        public const string PowerService = "power";
        public const string InputMethodService = "input_method";
        public const string TelephonyService = "phone";

        readonly Dictionary<string, Java.Lang.Object> dicService = new Dictionary<string, Java.Lang.Object>();

        public virtual Context ApplicationContext
        {
            // Gives the context itself, while Android gives the app's Application object.
            get { return this; }
        }

        public AssetManager Assets { get; } = new AssetManager();
        public Resources Resources { get; } = new Resources();
        public string PackageName
        {
            // Taken from the lowercased assembly name here. Android reads it from the manifest.
            get { return GetType().Assembly.GetName().Name.ToLowerInvariant(); }
        }
        public PackageManager PackageManager
        {
            get { return new PackageManager(this); }
        }
        public Java.IO.File FilesDir
        {
            get
            {
                Directory.CreateDirectory(DeviceRecord.FilesFolder);
                return new Java.IO.File(DeviceRecord.FilesFolder);
            }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            if (!dicService.TryGetValue(name, out Java.Lang.Object objService))
            {
                switch (name)
                {
                    case WifiService: objService = new WifiManager(); break;
                    case KeyguardService: objService = new KeyguardManager(); break;
                    case PowerService: objService = new PowerManager(); break;
                    case InputMethodService: objService = new InputMethodManager(); break;
                    case TelephonyService: objService = new Android.Telephony.TelephonyManager(); break;
                }
                dicService[name] = objService;
            }
            return objService;
        }

        /// <summary>Records the start; an IntentService then handles the intent on the UI loop.</summary>
        public void StartService(Intent service)
        {
            // Android runs an IntentService's OnHandleIntent on a background worker thread. This
            // stub runs it on the UI loop, on a new instance for each call, and a plain Service
            // gets no lifecycle call at all.
            DeviceRecord.StartedServices.Add(service.ComponentType.FullName);
            DeviceRecord.SubRecord("service", service.ComponentType.FullName);
            if (Activator.CreateInstance(service.ComponentType) is IntentService svcIntent)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => svcIntent.SubHandleIntent(service));
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        internal Type ComponentType { get; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly string varAction;

        public IntentFilter(string action)
        {
            varAction = action;
        }

        public bool HasAction(string action)
        {
            // Holds one action only, whereas an Android IntentFilter can hold several.
            return varAction == action;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    /// <summary>Knows one installed package: the app itself.</summary>
    public class PackageManager : Java.Lang.Object
    {
        readonly Context context;

        internal PackageManager(Context context)
        {
            this.context = context;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != context.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            // VersionName comes from the first three parts of the assembly version here, not from
            // the manifest's versionName.
            return new PackageInfo { VersionName = context.GetType().Assembly.GetName().Version.ToString(3) };
        }

        public class NameNotFoundException : System.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class AssetManager : Java.Lang.Object
    {
        internal string FntPath(string fileName)
        {
            return Path.Combine(DeviceRecord.AssetsFolder, fileName);
        }
    }

    /// <summary>The phone's resources: its density and the framework dimension status_bar_height (24 dp).</summary>
    public class Resources : Java.Lang.Object
    {
        const int intStatusBarHeightID = 0x01050000;

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return name == "status_bar_height" && defType == "dimen" && defPackage == "android" ? intStatusBarHeightID : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            if (id != intStatusBarHeightID)
            {
                throw new ArgumentException("Resource ID #0x" + id.ToString("x") + " not found");
            }
            return (int)(24 * DisplayMetrics.Density);
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }
}
