/*
 * Android renderer for an AbsoluteLayout. When its element is attached, or when a custom event is
 * added, it passes itself to the shared ModProjectDroidPublic setup. Before disposal it asks the
 * same helper to remove its dispatch-touch handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PeldaVia.Interface;
using JalsaLin.Class.Droid.Public;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    //--------Custom Renderer
    //Register Assemblyの設定が必要なのに注意
    internal class CustomizeXAbsoluteLayoutRenderer : VisualElementRenderer<AbsoluteLayout>, InterCustomEventControl
    {
        public CustomizeXAbsoluteLayoutRenderer() : base()
        {
            //// Nothing
        }

        // カスタマイズイベント追加時
        public void OnCustomEventAdded()
        {
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
        }

        //OnElementChanged
        protected override void OnElementChanged(ElementChangedEventArgs<AbsoluteLayout> e)
        {
            base.OnElementChanged(e);

            // Setup runs only while an element is attached; a null Element here means the renderer
            // has no element to wire events for.
            if (Element != null)
            {

                ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);

            }
        }

        //Dispose
        protected override void Dispose(bool disposing)
        {
            //DispatchTouchイベント削除
            ModProjectDroidPublic.SubRemoveDispatchTouchMotionEvent(this);

            base.Dispose(disposing);
        }

    }
}
