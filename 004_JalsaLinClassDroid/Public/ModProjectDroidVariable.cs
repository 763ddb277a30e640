/*
 * Process-wide static state of the Android project: loaded icon typefaces, Wi-Fi and wake locks,
 * current screen orientation, status bar height and whether a finger is on the screen. Plain
 * static fields with no locking.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Net.Wifi;
using Android.OS;
using PeldaVia.Public;

namespace JalsaLin.Class.Droid.Public
{
    public static class ModProjectDroidVariable
    {
        public static Typeface TypefaceAweSome;
        public static Typeface TypefaceGlyphicons;
        public static WifiManager.WifiLock wifiLock;
        public static PowerManager.WakeLock wakeLock;
        public static ModLibVariable.EnmScreenOrientation EnmScreenOrientationNow;
        public static int intStatusBarHeight;
        public static bool blnIsFingerInScreen;
    }
}
