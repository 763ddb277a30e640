/*
 * Android label renderer that adds text styling from the custom label and joins the shared custom
 * event setup. On each element change it sets font size, underline and strike-through on the
 * native TextView. It then runs the typeface check and the event setup. Dispose removes
 * dispatch-touch handling before the base dispose.
 */
using Android.Graphics;
using Android.Widget;
using JalsaLin.Class.Droid.Public;
using PeldaVia.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AG = Android.Graphics;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    //--------Custom Renderer (Label)
    //Register Assemblyの設定が必要なのに注意
    //Label表示関連の状態を変更する
    public class CustomizeXLabelRenderer : LabelRenderer, InterCustomEventControl
    {
        //デフォルトコンストラクタ
        public CustomizeXLabelRenderer() : base()
        {
            // Nothing
        }

        // カスタマイズイベント追加時
        public void OnCustomEventAdded()
        {
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
        }

        //--OnElementChanged
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // A plain Label here throws InvalidCastException.
            TorroTec.CustomControl.CustomizeXLabel view = (TorroTec.CustomControl.CustomizeXLabel)Element;

            SubAddStyle(view, Control);

            //Font Awesome対応
            ModProjectDroidPublic.AwesomeUtil.CheckAndSetTypeFace(view, Control);

            //カスタマイズイベント処理
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);

        }

        //--Dispose
        protected override void Dispose(bool disposing)
        {

            //DispatchTouchイベント削除
            ModProjectDroidPublic.SubRemoveDispatchTouchMotionEvent(this);

            base.Dispose(disposing);
        }

        //Add Style
        private void SubAddStyle(TorroTec.CustomControl.CustomizeXLabel view, TextView control)
        {

            // A zero or negative FontSize leaves the native text size as it is.
            if (view.FontSize > 0) { control.TextSize = (float)view.FontSize; }

            // Flags are OR'ed in, so paint flags already on the control are kept.
            if (view.Underline) { control.PaintFlags |= PaintFlags.UnderlineText; }

            if (view.StrikeThrough) { control.PaintFlags |= PaintFlags.StrikeThruText; }

        }

    }

}
