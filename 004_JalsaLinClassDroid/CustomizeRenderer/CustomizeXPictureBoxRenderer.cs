/*
 * Android image renderer that joins the shared custom event setup when its element is attached or
 * a custom event is added. Before disposal it removes its dispatch-touch handling.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using TorroTec.CustomControl;
using JalsaLin.Class.Droid.Public;
using PeldaVia.Interface;
using System.Runtime.CompilerServices;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    //--------Custom Renderer (Image)
    internal class CustomizeXPictureBoxRenderer : ImageRenderer, InterCustomEventControl
    {

        //OnElementChanged
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {

            base.OnElementChanged(e);

            //カスタマイズイベント処理
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);

        }

        // カスタマイズイベント追加時
        public void OnCustomEventAdded()
        {
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
        }

        // デストラクタ
        protected override void Dispose(bool disposing)
        {

            //DispatchTouchイベント削除
            ModProjectDroidPublic.SubRemoveDispatchTouchMotionEvent(this);

            // Removal runs before the base dispose, while the renderer is still intact.
            base.Dispose(disposing);

        }

    }

}
