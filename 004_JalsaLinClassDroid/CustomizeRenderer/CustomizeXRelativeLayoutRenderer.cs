/*
 * Android renderer for a Xamarin.Forms RelativeLayout that connects the layout to the shared
 * custom touch and orientation handling. Hookup is requested when an element is attached and again
 * when the shared code reports an added custom event. SubSetupCustomEventForAndroid skips
 * renderers it already holds, so these repeated calls register the renderer only once. Dispose
 * unhooks the renderer before base disposal.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaLin.Class.Droid.Public;
using TorroTec.CustomControl;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    class CustomizeXRelativeLayoutRenderer : VisualElementRenderer<Xamarin.Forms.RelativeLayout>, InterCustomEventControl
    {
        #region InterCustomEventControl

        public void OnCustomEventAdded()
        {
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
        }

        #endregion

        #region method

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.RelativeLayout> e)
        {
            base.OnElementChanged(e);
            if (Element != null)
            {
                ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            ModProjectDroidPublic.SubRemoveDispatchTouchMotionEvent(this);
            base.Dispose(disposing);
        }

        #endregion
    }
}
