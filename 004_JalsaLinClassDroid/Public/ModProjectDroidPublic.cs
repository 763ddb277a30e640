/*
 * Android-side helpers used by the renderers: platform callbacks for the shared library, a
 * store-version check, view lookup, touch hit-testing, and a click, touch-outside and swipe system
 * driven by the activity's dispatched touches. SubSetupCustomEventForAndroid adds one
 * DispatchTouch handler per renderer, plus an orientation handler for InterOrientationControl
 * elements, in static dictionaries keyed by renderer. SubRemoveDispatchTouchMotionEvent must run
 * on dispose to unhook them. A Down inside a renderer's view marks it pressed and records the
 * start time and point. A later Up for a pressed renderer tries a swipe first, then a click if no
 * swipe fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Runtime;
using Android.Views;
using ZXing.Mobile;
using TorroTec.CustomControl;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Android.Telephony;
using Java.Util;
using PeldaVia.Common;
using Android.Webkit;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using PeldaVia.Public;
using PeldaVia.Interface;
using JalsaLin.Class.Droid.CustomizeRenderer;
using Android.Support.V4.View;
using Android.Util;
using Xamarin.Forms.Platform.Android;
using GestureDetector = Android.Support.V4.View.GestureDetectorCompat;
using static Android.Views.GestureDetector;

using Android.Gms.Common;
using Android.Gms.Gcm.Iid;
using Android.Support.V4.Content;

namespace JalsaLin.Class.Droid.Public
{
    /// <summary>
    /// Gets the current state of the network connection
    /// </summary>
    public enum NetworkState
    {
        Unknown = 0,
        ConnectedWifi = 1,
        ConnectedData = 2,
        Disconnected = 3
    }

    public static class ModProjectDroidPublic
    {
        #region definition

        /// <summary>
        /// Longest Down-to-Up interval, in MotionEvent.EventTime milliseconds, that still counts as
        /// a click.
        /// </summary>
        const int intClickTimeOut = 500;
        /// <summary>
        /// Renderer to its DispatchTouch delegate. The same delegate is kept so it can be removed
        /// later, and a key being present marks the renderer as already hooked.
        /// </summary>
        static readonly Dictionary<IVisualElementRenderer, EventHandler<MotionEvent>> dicTouchHandler = new Dictionary<IVisualElementRenderer, EventHandler<MotionEvent>>();
        /// <summary>
        /// Renderer to its orientation delegate; only elements implementing InterOrientationControl
        /// get an entry.
        /// </summary>
        static readonly Dictionary<IVisualElementRenderer, EventHandler<ScreenOrientationChangedEventArgs>> dicOrientationHandler = new Dictionary<IVisualElementRenderer, EventHandler<ScreenOrientationChangedEventArgs>>();
        /// <summary>
        /// Renderers that received the current gesture's Down inside their view. An Up only acts on
        /// renderers it removes from here, so a press that began outside a control never clicks or
        /// swipes it.
        /// </summary>
        static readonly HashSet<IVisualElementRenderer> hstPressed = new HashSet<IVisualElementRenderer>();

        #endregion

        #region platform

        /// <summary>
        /// Gives PeldaVia (ModLibPlatform) the Android side of its platform functions
        /// </summary>
        public static void SubSetupPlatform()
        {
            // Forms.Context is read each time a delegate runs, not when the delegates are
            // assigned.
            ModLibPlatform.RetrieveDeviceID = () => ((TelephonyManager)Forms.Context.GetSystemService(Context.TelephonyService)).DeviceId;
            ModLibPlatform.RetrieveDeviceMode = () => Android.OS.Build.Model;
            ModLibPlatform.RetrieveApplicationVersion = () => Forms.Context.PackageManager.GetPackageInfo(Forms.Context.PackageName, 0).VersionName;
            ModLibPlatform.FingerInScreen = () => ModProjectDroidVariable.blnIsFingerInScreen;
            // Yields null text when Scan returns null.
            ModLibPlatform.CallCameraBarCodeScanner = async () => (await new MobileBarcodeScanner().Scan())?.Text;
            ModLibPlatform.ExitApplication = () => Java.Lang.JavaSystem.Exit(0);
            // Forwards only when the control's renderer implements InterCustomEventControl;
            // otherwise nothing happens.
            ModLibPlatform.CustomEventAdded = (ctrl) => (Platform.GetRenderer(ctrl as VisualElement) as InterCustomEventControl)?.OnCustomEventAdded();
        }

        /// <summary>
        /// Compares the version on the store page with this one and tells the user when a newer one exists (never blocks nor throws)
        /// </summary>
        public static async void SubCheckVersion()
        {
            // Callers cannot await this async void method, so any failure, such as a failed
            // download or an unexpected page, is caught and ignored here.
            try
            {
                Context context = Forms.Context;
                IDocument docStore = await TorroTec.Public.ModGenPub.FntGetWebPage("http://play.google.com/store/apps/details?id=" + context.PackageName);
                // Takes the trimmed text of the first matching tag, or null when none matches, and
                // null shows no toast.
                string varStoreVersion = TorroTec.Public.ModGenPub.FntGetTagValueOnWebPage(TorroTec.Public.ModGenPub.FntSelectTagsOnWebPage(docStore, "div[itemprop=softwareVersion]")).FirstOrDefault()?.Trim();
                string varAppVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

                // Compares plain strings, not version order: a store "1.2" against an installed
                // "1.3" still shows the toast.
                if (!string.IsNullOrEmpty(varStoreVersion) && varStoreVersion != varAppVersion)
                {
                    Android.Widget.Toast.MakeText(context, "A new version (" + varStoreVersion + ") is available", Android.Widget.ToastLength.Long).Show();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region view

        /// <summary>
        /// First view of type t under vgRoot (depth first)
        /// </summary>
        public static Android.Views.View FntFindControl(ViewGroup vgRoot, Type t)
        {
            // Each child is tested, then its whole subtree, before the next sibling. Returns null
            // when nothing matches or vgRoot has no children.
            for (int i = 0; i < vgRoot.ChildCount; i++)
            {
                Android.Views.View vChild = vgRoot.GetChildAt(i);
                if (t.IsInstanceOfType(vChild))
                {
                    return vChild;
                }

                Android.Views.View vFound = vChild is ViewGroup ? FntFindControl((ViewGroup)vChild, t) : null;
                if (vFound != null)
                {
                    return vFound;
                }
            }
            return null;
        }

        /// <summary>
        /// True when the touch falls on the renderer's view as shown on the screen
        /// </summary>
        public static bool FntIsTouchInView(IVisualElementRenderer renderer, MotionEvent ev, bool blnUseEventXY)
        {
            // A renderer that is null or not shown (IsShown also checks ancestors) never counts as
            // touched.
            if (renderer == null || !renderer.ViewGroup.IsShown)
            {
                return false;
            }

            int[] arrLocation = new int[2];
            renderer.ViewGroup.GetLocationOnScreen(arrLocation);
            // With blnUseEventXY false the raw screen coordinates are used, which match
            // GetLocationOnScreen; true uses the event's view-relative X and Y.
            float decX = blnUseEventXY ? ev.X : ev.RawX;
            float decY = blnUseEventXY ? ev.Y : ev.RawY;

            // Left and top edges are inclusive, right and bottom exclusive: a view at x 100 with
            // width 50 accepts x from 100 up to, but not including, 150.
            return decX >= arrLocation[0] && decX < arrLocation[0] + renderer.ViewGroup.Width && decY >= arrLocation[1] && decY < arrLocation[1] + renderer.ViewGroup.Height;
        }

        #endregion

        #region custom event

        /// <summary>
        /// Hooks the control of the renderer to the activity's touch stream (click, touch outside, swipe) and orientation changes; once per renderer
        /// </summary>
        public static void SubSetupCustomEventForAndroid(IVisualElementRenderer renderer)
        {
            MainActivity actMain = Forms.Context as MainActivity;
            // Returns early when the activity is not MainActivity, the renderer has no element, or
            // it is already registered, so repeated calls register once.
            if (actMain == null || renderer.Element == null || dicTouchHandler.ContainsKey(renderer))
            {
                return;
            }

            // The closure captures this renderer, so each registered renderer receives every touch
            // the activity dispatches.
            EventHandler<MotionEvent> evhTouch = (sender, ev) => SubDispatchCustomTouch(renderer, ev);
            dicTouchHandler[renderer] = evhTouch;
            actMain.DispatchTouch += evhTouch;

            if (renderer.Element is InterOrientationControl ctlOrientation)
            {
                EventHandler<ScreenOrientationChangedEventArgs> evhOrientation = (sender, e) =>
                {
                    // The flag is checked on each change, so enabling the event later works
                    // without registering again.
                    if (ctlOrientation.HaveScreenOrientationChangedEvent)
                    {
                        ctlOrientation.OnScreenOrientationChanged(e);
                    }
                };
                dicOrientationHandler[renderer] = evhOrientation;
                actMain.ScreenOrientationChanged += evhOrientation;
            }
        }

        /// <summary>
        /// Undoes SubSetupCustomEventForAndroid (renderer disposed)
        /// </summary>
        public static void SubRemoveDispatchTouchMotionEvent(IVisualElementRenderer renderer)
        {
            MainActivity actMain = Forms.Context as MainActivity;

            // For a renderer that was never registered, both lookups fail and nothing changes.
            if (dicTouchHandler.TryGetValue(renderer, out EventHandler<MotionEvent> evhTouch))
            {
                dicTouchHandler.Remove(renderer);
                // Dropping the pressed mark stops a later Up from acting on this renderer.
                hstPressed.Remove(renderer);
                if (actMain != null)
                {
                    actMain.DispatchTouch -= evhTouch;
                }
            }

            if (dicOrientationHandler.TryGetValue(renderer, out EventHandler<ScreenOrientationChangedEventArgs> evhOrientation))
            {
                dicOrientationHandler.Remove(renderer);
                if (actMain != null)
                {
                    actMain.ScreenOrientationChanged -= evhOrientation;
                }
            }
        }

        /// <summary>
        /// Runs for every dispatched touch and every registered renderer, so each renderer decides
        /// on its own whether the touch concerns it.
        /// </summary>
        static void SubDispatchCustomTouch(IVisualElementRenderer renderer, MotionEvent ev)
        {
            InterClickControl ctlClick = renderer.Element as InterClickControl;
            InterSwipeControl ctlSwipe = renderer.Element as InterSwipeControl;
            bool blnInView = FntIsTouchInView(renderer, ev, false);
            // Raw screen coordinates keep the Down and Up points comparable even if the view
            // moves.
            Xamarin.Forms.Point ptTouch = new Xamarin.Forms.Point(ev.RawX, ev.RawY);

            if (ev.Action == MotionEventActions.Down)
            {
                if (blnInView)
                {
                    hstPressed.Add(renderer);
                }

                if (blnInView && ctlClick != null)
                {
                    ctlClick.StartClickTime = ev.EventTime;
                    ctlClick.PointStart = ptTouch;
                }
                else if (!blnInView && ctlClick != null && ctlClick.HaveTouchOutSideEvent)
                {
                    // A Down anywhere outside the view raises touch-outside when the control asks
                    // for it.
                    ctlClick.OnTouchOutSide();
                }

                if (blnInView && ctlSwipe != null)
                {
                    ctlSwipe.StartSwipeTime = ev.EventTime;
                    ctlSwipe.PointStart = ptTouch;
                }
            }
            else if (ev.Action == MotionEventActions.Up && hstPressed.Remove(renderer))
            {
                // The swipe uses the distance from the recorded Down point, and a raised swipe
                // suppresses the click. A swipe may end outside the view, but a click also needs
                // the Up inside it.
                bool blnSwiped = ctlSwipe != null && ctlSwipe.HaveSwipeEvent && FntRaiseSwipe(ctlSwipe, ptTouch.X - ctlSwipe.PointStart.X, ptTouch.Y - ctlSwipe.PointStart.Y);

                // Example: Down at EventTime 1000 and Up at 1400 is 400 ms, within 500, so
                // OnClicked(1) fires; an Up at 1600 does not.
                if (!blnSwiped && blnInView && ctlClick != null && ctlClick.HaveClickEvent && ev.EventTime - ctlClick.StartClickTime <= intClickTimeOut)
                {
                    ctlClick.OnClicked(1);
                }
            }
        }

        static bool FntRaiseSwipe(InterSwipeControl ctlSwipe, double decDistanceX, double decDistanceY)
        {
            // Horizontal wins only when it reaches its threshold and is strictly larger than the
            // vertical distance; a tie goes to the vertical test. Example: dx -120 and dy 30 with
            // SwipeLeftRightDistance 100 raises a left swipe.
            if (Math.Abs(decDistanceX) >= ctlSwipe.SwipeLeftRightDistance && Math.Abs(decDistanceX) > Math.Abs(decDistanceY))
            {
                // If the matching horizontal direction is not enabled, the vertical test is not
                // tried and the result is false.
                if (decDistanceX < 0 && ctlSwipe.FntCheckSwipeEvent(ModLibVariable.EnmSwipeDirection.Left))
                {
                    ctlSwipe.OnSwipeLeft();
                    return true;
                }
                if (decDistanceX > 0 && ctlSwipe.FntCheckSwipeEvent(ModLibVariable.EnmSwipeDirection.Right))
                {
                    ctlSwipe.OnSwipeRight();
                    return true;
                }
            }
            else if (Math.Abs(decDistanceY) >= ctlSwipe.SwipeUpDowntDistance)
            {
                // Screen y grows downward, so a negative dy (finger moved up) is an up swipe.
                if (decDistanceY < 0 && ctlSwipe.FntCheckSwipeEvent(ModLibVariable.EnmSwipeDirection.Up))
                {
                    ctlSwipe.OnSwipeUp();
                    return true;
                }
                if (decDistanceY > 0 && ctlSwipe.FntCheckSwipeEvent(ModLibVariable.EnmSwipeDirection.Down))
                {
                    ctlSwipe.OnSwipeDown();
                    return true;
                }
            }
            // Also false for zero distance or distances below both thresholds.
            return false;
        }

        #endregion

        /// <summary>
        /// Font Awesome / Glyphicons typefaces for the controls whose FontFamily names them
        /// </summary>
        public static class AwesomeUtil
        {
            /// <summary>
            /// Both overloads pass the element's FontFamily to the shared setter.
            /// </summary>
            public static void CheckAndSetTypeFace(Xamarin.Forms.Button view, Android.Widget.TextView control)
            {
                SubSetTypeFace(view.FontFamily, control);
            }

            public static void CheckAndSetTypeFace(Xamarin.Forms.Label view, Android.Widget.TextView control)
            {
                SubSetTypeFace(view.FontFamily, control);
            }

            static void SubSetTypeFace(string varFontFamily, Android.Widget.TextView control)
            {
                // A null native control is left alone. Families other than the two matched by
                // string equality keep their current typeface.
                if (control == null)
                {
                    return;
                }

                if (varFontFamily == TorroTec.Public.FontAwesome.FontFamily)
                {
                    control.Typeface = ModProjectDroidVariable.TypefaceAweSome;
                }
                else if (varFontFamily == TorroTec.Public.Glyphicons.FontFamily)
                {
                    control.Typeface = ModProjectDroidVariable.TypefaceGlyphicons;
                }
            }
        }
    }

}
