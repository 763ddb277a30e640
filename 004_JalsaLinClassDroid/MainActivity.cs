/*
 * Hosts the Xamarin.Forms app on Android and wires platform behaviour into shared static state.
 * OnCreate sets the toolbar and tab layouts, initializes Forms, loads the App built by
 * FntCreateApplication, loads icon fonts and the barcode scanner, checks the version, starts push
 * registration, takes Wi-Fi, wake and keyguard locks, and stores the status bar height in
 * ModAndroidVariable. Touch and orientation changes are mirrored into shared flags and republished
 * through the DispatchTouch and ScreenOrientationChanged events. Hardware key releases are
 * forwarded as text input to the top CustomizeXContentPage, and on the login page the back button
 * must be pressed twice to exit. The locks are released in OnDestroy, and the registration
 * receiver is registered in OnResume and unregistered in OnPause.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Net.Wifi;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms.Android;
using Java.IO;
using Java.Lang;
using Android.Gms.Common;
using JalsaLin.Pages;
using PeldaVia.Public;
using TorroTec.Public;
using TorroTec.CustomControl;
using JalsaLin.Class.Droid;
using JalsaLin.Class.Droid.Public;
using JalsaLin.Class.Droid.GCM;
using JalsaLin.Class.Droid.CustomizeRenderer;
using ModBaseVariable = JalsaLin.Public.ModProjectVariable;
using ModAndroidPublic = JalsaLin.Class.Droid.Public.ModProjectDroidPublic;
using ModAndroidVariable = JalsaLin.Class.Droid.Public.ModProjectDroidVariable;

namespace JalsaLin.Class.Droid
{
    /// <summary>
    /// Android delivers orientation and screen-size changes to OnConfigurationChanged instead of
    /// recreating the activity, so AppMain and the held locks survive rotation.
    /// </summary>
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        private App AppMain;
        /// <summary>
        /// Set by the first back press on the login page and cleared by a delayed callback 2000 ms
        /// later.
        /// </summary>
        private bool doubleBackToExitPressedOnce = false;
        /// <summary>
        /// Passed as the request code when the Play Services error dialog is shown.
        /// </summary>
        const int PLAY_SERVICES_RESOLUTION_REQUEST = 9000;
        const string TAG = "MainActivity";
        private MeteorBroadcastReceiver mRegistrationBroadcastReceiver;
        private KeyguardManager.KeyguardLock keyguardLock;
        /// <summary>
        /// Backing delegates for the public events; custom add/remove accessors maintain them
        /// below.
        /// </summary>
        private event EventHandler<MotionEvent> EventDispatchTouch;
        private event EventHandler<ScreenOrientationChangedEventArgs> EventScreenOrientationChanged;
        /// <summary>
        /// Returns the current combined delegate, which is null when nobody is subscribed.
        /// </summary>
        public EventHandler<MotionEvent> EventDispatchTouchReturn
        {
            get
            {
                return this.EventDispatchTouch;
            }
        }
        public EventHandler<ScreenOrientationChangedEventArgs> EventScreenOrientationChangedReturn
        {
            get
            {
                return this.EventScreenOrientationChanged;
            }
        }
        public event EventHandler<MotionEvent> DispatchTouch
        {
            add
            {
                // Combining with a null field yields the handler itself, and Remove returns null
                // after the last handler goes, which the null checks before invoking rely on.
                this.EventDispatchTouch = (EventHandler<MotionEvent>)System.Delegate.Combine(this.EventDispatchTouch, value);
            }
            remove
            {
                this.EventDispatchTouch = (EventHandler<MotionEvent>)System.Delegate.Remove(this.EventDispatchTouch, value);
            }
        }
        public event EventHandler<ScreenOrientationChangedEventArgs> ScreenOrientationChanged
        {
            add
            {
                this.EventScreenOrientationChanged = (EventHandler<ScreenOrientationChangedEventArgs>)Delegate.Combine(this.EventScreenOrientationChanged, value);
            }
            remove
            {
                this.EventScreenOrientationChanged = (EventHandler<ScreenOrientationChangedEventArgs>)Delegate.Remove(this.EventScreenOrientationChanged, value);
            }
        }

        public override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate, because the base activity inflates these layouts while it
            // is being created.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;

            base.OnCreate(bundle);

            // Forms must be initialized before LoadApplication runs and before Forms.Context is
            // read for the font assets.
            Xamarin.Forms.Forms.Init(this, bundle);
            ModAndroidPublic.SubSetupPlatform();
            AppMain = FntCreateApplication();
            LoadApplication(AppMain);

            // The fonts are loaded once into shared statics so other code can reuse the same
            // Typeface objects.
            ModAndroidVariable.TypefaceAweSome = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, FontAwesome.Filename);
            ModAndroidVariable.TypefaceGlyphicons = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, Glyphicons.Filename);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            ModAndroidPublic.SubCheckVersion();

            // SubInitGCM creates mRegistrationBroadcastReceiver, and OnResume, which runs after
            // OnCreate, registers it.
            SubInitGCM();
            SubInitialAndroidSettings();
            SubSetAndroidStatusBarHeight();
        }

        private void SubInitialAndroidSettings()
        {
            //? Bildschirm nie aus schalten
            ModAndroidVariable.wifiLock = ((WifiManager)GetSystemService(Context.WifiService)).CreateWifiLock(WifiMode.Full, "MyWifiLock");
            // The lock is held for the activity's lifetime and released in OnDestroy.
            ModAndroidVariable.wifiLock.Acquire();
            KeyguardManager keyguardManager = (KeyguardManager)GetSystemService(Context.KeyguardService);
            keyguardLock = keyguardManager.NewKeyguardLock("MyKeyguardLock");
            // The keyguard stays disabled until OnDestroy re-enables it.
            keyguardLock.DisableKeyguard();

            // AcquireCausesWakeup makes acquiring this full wake lock turn the screen on
            // immediately.
            ModAndroidVariable.wakeLock = ((PowerManager)GetSystemService(Context.PowerService)).NewWakeLock(WakeLockFlags.Full | WakeLockFlags.AcquireCausesWakeup, "MyWakeLock");
            ModAndroidVariable.wakeLock.Acquire();

            Window.AddFlags(WindowManagerFlags.TurnScreenOn);
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            Window.AddFlags(WindowManagerFlags.DismissKeyguard);
            Window.AddFlags(WindowManagerFlags.ShowWhenLocked);
            Window.AddFlags(WindowManagerFlags.AllowLockWhileScreenOn);
        }

        protected override void OnDestroy()
        {
            // These fields are assigned only in SubInitialAndroidSettings, so this relies on
            // OnCreate having completed.
            ModAndroidVariable.wifiLock.Release();
            ModAndroidVariable.wakeLock.Release();
            keyguardLock.ReenableKeyguard();

            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The receiver listens for REGISTRATION_COMPLETE local broadcasts only while the
            // activity is in the foreground, paired with the unregister call in OnPause.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(mRegistrationBroadcastReceiver, new IntentFilter(QuickstartPreferences.REGISTRATION_COMPLETE));
        }

        protected override void OnPause()
        {
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(mRegistrationBroadcastReceiver);
            base.OnPause();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // Applies only when the focused view is the Forms root platform view, matched by its
            // full type name.
            if (CurrentFocus != null && CurrentFocus is ViewGroup && CurrentFocus.GetType().FullName == "Xamarin.Forms.Platform.Android.PlatformRenderer")
            {
                CustomizeXContentPageRenderer customizeXContentPageRenderer = (CustomizeXContentPageRenderer)ModAndroidPublic.FntFindControl(CurrentFocus as ViewGroup, typeof(CustomizeXContentPageRenderer));
                
                // The last entry of the navigation stack is the visible page, and key input is
                // routed only when that page is a CustomizeXContentPage.
                if (customizeXContentPageRenderer != null && customizeXContentPageRenderer.Element.Navigation.NavigationStack.Count > 0 && customizeXContentPageRenderer.Element.Navigation.NavigationStack[customizeXContentPageRenderer.Element.Navigation.NavigationStack.Count - 1] is CustomizeXContentPage)
                {
                    // The renderer of the top page replaces the one found by the search, so the
                    // text goes to the visible page.
                    customizeXContentPageRenderer = (CustomizeXContentPageRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(customizeXContentPageRenderer.Element.Navigation.NavigationStack[customizeXContentPageRenderer.Element.Navigation.NavigationStack.Count - 1]);

                    // Printable keys carry their character code, so pressing 'a' gives 97 and
                    // inserts "a". Delete reports 0, so it falls through to DeleteBackward.
                    if (e.UnicodeChar >= 10)
                    {
                        customizeXContentPageRenderer.InsertText(((char)e.UnicodeChar).ToString());
                    }
                    else if (keyCode == Keycode.Del)
                    { 
                        customizeXContentPageRenderer.DeleteBackward();
                    }
                }
            }

            // The base handler still runs after forwarding, so the key is not consumed.
            return base.OnKeyUp(keyCode, e);
        }

        /// <summary>
        /// 在 Android 裝置上的使用者按下系統返回按鈕時呼叫
        /// </summary>
        public override void OnBackPressed()
        {
            // Uses a reference comparison against the shared login page instance, so other pages
            // use normal back navigation.
            if (Xamarin.Forms.Application.Current.MainPage is NavigationPage && ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage == ModBaseVariable.frmLoginLoad)
            {
                if (doubleBackToExitPressedOnce)
                {
                    base.OnBackPressed();
                    // The process is terminated outright after the base handling.
                    Java.Lang.JavaSystem.Exit(0);
                    return;
                }

                doubleBackToExitPressedOnce = true;
                Toast.MakeText(this, "Press back again to exit the application", ToastLength.Short).Show();
                // A second press within 2000 ms exits. A later press finds the flag reset and
                // shows the toast again.
                new Handler().PostDelayed(() => { doubleBackToExitPressedOnce = false; }, 2000);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Stays null for orientations other than portrait or landscape, so neither the shared
            // value nor the event is updated then.
            ScreenOrientationChangedEventArgs e = null;

            switch (newConfig.Orientation)
            {
                case Android.Content.Res.Orientation.Portrait:
                    ModAndroidVariable.EnmScreenOrientationNow = ModLibVariable.EnmScreenOrientation.Portrait;
                    e = new ScreenOrientationChangedEventArgs(ModLibVariable.EnmScreenOrientation.Portrait);
                    break;

                case Android.Content.Res.Orientation.Landscape:
                    ModAndroidVariable.EnmScreenOrientationNow = ModLibVariable.EnmScreenOrientation.Landscape;
                    e = new ScreenOrientationChangedEventArgs(ModLibVariable.EnmScreenOrientation.Landscape);
                    break;
            }

            if (e != null && EventScreenOrientationChanged != null)
            {
                EventScreenOrientationChanged(this, e);
            }
        }

        protected virtual void SubInitGCM()
        {
            mRegistrationBroadcastReceiver = new MeteorBroadcastReceiver();
            // The handler treats the sender as a Context and reads the SENT_TOKEN_TO_SERVER flag
            // from the default preferences, defaulting to false.
            mRegistrationBroadcastReceiver.Receive += (object sender, BroadcastEventArgs e) =>
            {
                //? 檢查是否已註冊成功
                var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences((Context)sender);
                sharedPreferences.GetBoolean(QuickstartPreferences.SENT_TOKEN_TO_SERVER, false);
            };

            // The registration service is started only when Play Services is available. Otherwise
            // CheckPlayServices has already shown a dialog or finished the activity.
            if (CheckPlayServices())
            {
                Intent intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }
        }

        protected virtual void SubSetAndroidStatusBarHeight()
        {
            //! 取得狀態列高度
            int Identifier = this.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            // GetIdentifier returns 0 when the resource does not exist, and intStatusBarHeight
            // then keeps its previous value.
            if (Identifier > 0)
            {
                ModAndroidVariable.intStatusBarHeight = this.Resources.GetDimensionPixelSize(Identifier);
            }
            //! 取得狀態列高度
        }

        /// <summary>
        /// Virtual so a subclass can start on a different page, while the default starts on
        /// FrmLogin.
        /// </summary>
        public virtual App FntCreateApplication()
        {
            return new App(typeof(FrmLogin));
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (EventDispatchTouch != null)
            {
                // Subscribers see every touch event before normal dispatch, even one that a child
                // view later consumes.
                EventDispatchTouch(this, ev);
            }

            // Any other action, such as Down or Move, counts as a finger still on the screen.
            if (ev.Action == MotionEventActions.Up || ev.Action == MotionEventActions.Cancel)
            {
                ModAndroidVariable.blnIsFingerInScreen = false;
            }
            else
            {
                ModAndroidVariable.blnIsFingerInScreen = true;
            }

            return base.DispatchTouchEvent(ev);
        }

        private bool CheckPlayServices()
        {
            int resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                // For a recoverable error, a dialog is shown and the activity keeps running. For
                // any other error, it is logged and the activity finishes. Both cases return
                // false.
                if (GooglePlayServicesUtil.IsUserRecoverableError(resultCode))
                    GooglePlayServicesUtil.GetErrorDialog(resultCode, this,
                    PLAY_SERVICES_RESOLUTION_REQUEST).Show();
                else
                {
                    Android.Util.Log.Info(TAG, "This device is not supported.");
                    Finish();
                }
                return false;
            }
            return true;
        }
    }
}
