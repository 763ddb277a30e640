/*
 * Android implementation of InterDevice, registered through the Dependency attribute so that
 * DependencyService hands it to shared code. Each method reaches the app through Forms.Context.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using JalsaLin.Class.Droid.Public;
using PeldaVia.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(clsDeviceDroid))]
namespace JalsaLin.Class.Droid.Public
{
    /// <summary>
    /// Device functions the shared code asks for through DependencyService
    /// </summary>
    public class clsDeviceDroid : InterDevice
    {
        /// <summary>
        /// Casts Forms.Context to Activity, so this throws InvalidCastException when the context is
        /// not an Activity.
        /// </summary>
        public void SetStatusBarColor(Color c)
        {
            ((Activity)Forms.Context).Window.SetStatusBarColor(c.ToAndroid());
        }

        /// <summary>
        /// The Android API level, e.g. "23"
        /// </summary>
        public string GetOSVersion()
        {
            return ((int)Build.VERSION.SdkInt).ToString();
        }

        /// <summary>
        /// True when the package manager knows varApp. The NameNotFoundException for an unknown
        /// package becomes false; any other exception reaches the caller.
        /// </summary>
        public bool ApplicationInstalled(string varApp)
        {
            try
            {
                Forms.Context.PackageManager.GetPackageInfo(varApp, PackageInfoFlags.Activities);
                return true;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return false;
            }
        }
    }
}
