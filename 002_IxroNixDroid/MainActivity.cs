/*
 * Android entry activity that asks for the phone-state permission when it is missing, runs the
 * base activity startup, then runs the shared initial code, and supplies an app whose first page
 * is the login form.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using IxroNix.Pages;
using IxroNix.Public;
using JalsaLin;
using System;

namespace IxroNix.Droid
{
    /// <summary>
    /// Handling ScreenSize and Orientation here keeps rotation from recreating the activity, so
    /// OnCreate is not repeated.
    /// </summary>
    [Activity(Icon = "@drawable/icon", Theme = "@style/MeteorTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class MainActivity : JalsaLin.Class.Droid.MainActivity
    {
        readonly string[] RequiredPermission = { Android.Manifest.Permission.ReadPhoneState };
        const int RequestReadPhoneStateID = 0;
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // The permission request is asynchronous, so base startup continues without
                // waiting for the user's answer.
                GetPhoneStatePermissionCompat();
                base.OnCreate(bundle);
                ModGARMENIXPublic.SubGARMENIXInitalCode();
            }
            catch (Exception ex) { throw ex; }
        }

        public override JalsaLin.App FntCreateApplication()
        {
            return new JalsaLin.App(typeof(frmGARMENIXLogin));
        }
        void GetPhoneStatePermissionCompat()
        {
            // Only the first entry is checked, but the whole array is requested.
            if (ContextCompat.CheckSelfPermission(this, RequiredPermission[0]) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, RequiredPermission, RequestReadPhoneStateID);
            }
        }
    }
}
