/*
 * Android StackLayout renderer that draws a rounded border for the custom panel. Each size change
 * with a non-zero BorderWidth renders the border, and an optional shadow, into an off-screen
 * bitmap the size of the view. OnDraw paints that bitmap after the base drawing. OnElementChanged
 * must run first: it stores the panel that both methods read and enables drawing for bordered
 * panels.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using JalsaLin.Class.Droid.Public;
using PeldaVia.Interface;
using System.Linq;


namespace JalsaLin.Class.Droid.CustomizeRenderer
{

    //--------Custom Renderer
    //Panel作成関連
    internal class CustomizeXPanelRenderer : VisualElementRenderer<StackLayout>, InterCustomEventControl
    {

        TorroTec.CustomControl.CustomizeXPanel pnl;

        /// <summary>
        /// Border image, null until the first qualifying size change and replaced on each later
        /// one.
        /// </summary>
        Android.Graphics.Bitmap bmBorder;
        Android.Graphics.Canvas cvBorder;

        //絵の中身にも影響するようだ。
        //画質を落とすようだ。
        Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options()
        {
            InSampleSize = 2,
            InJustDecodeBounds = false,
            InPreferredConfig = Android.Graphics.Bitmap.Config.Argb8888,
            InDither = true
        };

        Android.Graphics.BitmapFactory.Options opts = new Android.Graphics.BitmapFactory.Options() { };

        //コンストラクタ
        public CustomizeXPanelRenderer() : base()
        {
            // Nothing
        }

        // カスタマイズイベント追加時
        public void OnCustomEventAdded()
        {
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
        }

        // サイズ変更
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            //Panel作成
            if (pnl.BorderWidth != 0 && w > 0 && h > 0)
            {

                // The bitmap matches the new size in pixels, for example 300 by 120, so it can be
                // drawn at 0,0 over the whole view.
                bmBorder = Android.Graphics.Bitmap.CreateBitmap(w, h, Android.Graphics.Bitmap.Config.Argb8888);

                cvBorder = new Android.Graphics.Canvas(bmBorder);

                Android.Graphics.Rect canvasPos = new Android.Graphics.Rect();
                Android.Graphics.Paint paint = new Android.Graphics.Paint();
                Android.Graphics.Color pc = pnl.BorderColor.ToAndroid();
                // Copies the border colour into the paint channel by channel.
                paint.SetARGB(pc.A, pc.R, pc.G, pc.B);

                //--枠線のスタイルを指定
                paint.SetStyle(Android.Graphics.Paint.Style.Stroke);

                //--線の幅を指定
                paint.StrokeWidth = (float)pnl.BorderWidth * 3;// 3 はデバダンスよる

                //--シャドウの設定（あくまで影の階調を上げるためのものなので四角いシャドウ♦は消えない）
                if (pnl.BorderShadowWidth != 0)
                {

                    // Antialiasing, bitmap filtering and dithering are enabled only when a shadow
                    // is drawn.
                    paint.AntiAlias = true;
                    paint.FilterBitmap = true;
                    paint.Dither = true;

                    // Shadow blur is BorderShadowWidth times 3, with no x or y offset, so it
                    // spreads evenly around the frame. The stroke width above uses BorderWidth
                    // times 3 the same way.
                    paint.SetShadowLayer((float)pnl.BorderShadowWidth * 3,
                         0,
                        0,
                        pnl.BorderShadowColor.ToAndroid());

                }

                //GetDrawingRectは 表示領域に存在する描画領域を示す線でビューのコンテンツを有効にす
                this.GetDrawingRect(canvasPos);

                // Corner radius below is BorderRadius times 10 on both axes, so a radius of 2
                // gives 20 pixels.
                Android.Graphics.RectF canvasPosF = new Android.Graphics.RectF(canvasPos);

                //DrawRoundRectは、角丸矩形を描画
                cvBorder.DrawRoundRect(canvasPosF, (float)(pnl.BorderRadius * 10), (float)(pnl.BorderRadius * 10), paint);

                //--更に重ねちゃう可能性があるので保険のつもりでReset
                paint.Reset();

            }

        }

        // デストラクタ
        protected override void Dispose(bool disposing)
        {

            //DispatchTouchイベント削除
            ModProjectDroidPublic.SubRemoveDispatchTouchMotionEvent(this);

            base.Dispose(disposing);

        }

        // OnDraw
        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {

            // Base drawing runs first, so the border bitmap lands over the panel's own background.
            base.OnDraw(canvas);

            //Boaderを引く
            if (pnl.BorderWidth != 0 && bmBorder != null)
            {

                //表示後にアクション前に(Stackの中身が最後にDrawingされる)
                canvas.DrawBitmap(bmBorder, 0, 0, null);

            }

        }

        // 要素変更
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.StackLayout> e)
        {

            base.OnElementChanged(e);

            // A plain StackLayout here throws InvalidCastException. Layouts skip OnDraw by
            // default, so SetWillNotDraw(false) is what lets bordered panels reach OnDraw.
            pnl = (TorroTec.CustomControl.CustomizeXPanel)Element;

            //Boaderが存在する場合にDispオブジェクトに影響があるかも
            if (pnl.BorderWidth != 0) { this.SetWillNotDraw(false); }

            //カスタマイズイベント処理
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);

        }


    }

}
