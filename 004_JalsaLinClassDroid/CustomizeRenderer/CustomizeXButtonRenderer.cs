/*
 * Android button renderer that draws the Forms button's image as a left compound drawable beside
 * its text. Both OnElementChanged and OnElementPropertyChanged call SetImageSourceAsync. It picks
 * the enabled or disabled source, loads a Bitmap through a handler chosen by source type, tints
 * it, sizes it in pixels and attaches it. Sizes pass through RequestToPixels, which uses a display
 * density cached in a static field shared by all instances. One shared TouchListener on each
 * native button copies the Forms text back into the native control when a press starts.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using JalsaLin.Class.Droid.Public;

using System.ComponentModel;
using PeldaVia.Interface;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{

    //--------Custom Renderer (Button)
    public class CustomizeXButtonRenderer : global::Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        //デフォルトコンストラクタ
        public CustomizeXButtonRenderer() : base()
        {
            // Nothing
        }

        /// <summary>
        /// Element cast to the custom button type; a plain Button here throws InvalidCastException.
        /// </summary>
        TorroTec.CustomControl.CustomizeXButton CustomizeXButton
        {
            get
            {
                return (TorroTec.CustomControl.CustomizeXButton)Element;
            }
        }

        //--OnElementChanged
        protected override async void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // The static density is refreshed before any image sizing, so RequestToPixels converts
            // with this device's value instead of its float.MinValue marker.
            try
            {

                // Density
                _density = Resources.DisplayMetrics.Density;

                Android.Support.V7.Widget.AppCompatButton targetButton = Control;

                //touch listenerの設定 Textが更新されてしまうのを受けてテキスト入れ替え
                if (targetButton != null) { targetButton.SetOnTouchListener(TouchListener.Instance.Value); }

                // Image work is skipped when no ImageSource is set. ConfigureAwait(true) resumes
                // on the captured context, so the native view calls after the load stay on the UI
                // thread.
                if (Element != null && CustomizeXButton.ImageSource != null)
                {
                    await SetImageSourceAsync(targetButton, CustomizeXButton).ConfigureAwait(true);
                }

                //allow custom fonts if we can load them
                ModProjectDroidPublic.AwesomeUtil.CheckAndSetTypeFace(CustomizeXButton, targetButton);

                //Minimum
                targetButton.SetMinWidth(125);
                // Both the TextView minimum width and the View minimum width are set to 125 raw
                // pixels, with no density conversion.
                targetButton.SetMinimumWidth(125);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        //--Dispose
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);

            if (disposing && Control != null)
            {
                Control.Dispose();
            }

        }

        // ウィジェットの画像をセット
        async Task SetImageSourceAsync(Android.Widget.Button targetButton, TorroTec.CustomControl.CustomizeXButton model)
        {

            try
            {

                // Returns early when the native peer is gone (Handle is IntPtr.Zero), so no calls
                // reach a released Java view.
                if (targetButton == null || targetButton.Handle == IntPtr.Zero || model == null)
                {
                    return;
                }

                //画像の取得
                Xamarin.Forms.ImageSource source = !model.IsEnabled ? (model.DisabledSource ?? model.ImageSource) : model.ImageSource;
                // When the button is disabled, DisabledSource is used if it is set, and
                // ImageSource otherwise.
                using (Bitmap bmp = await GetBitmapAsync(source).ConfigureAwait(true))
                {

                    // A null bitmap, from an unsupported source type or an empty load, clears all
                    // four compound drawables.
                    if (bmp == null)
                    {
                        targetButton.SetCompoundDrawables(null, null, null, null);
                    }
                    else
                    {

                        var bmpdrwbl = new BitmapDrawable(bmp);

                        // 色変更
                        Xamarin.Forms.Color setimgcolor = (model.IsEnabled) ? model.ImageTintColor : model.DisabledImageTintColor;
                        // Transparent means no tint, so the image keeps its own colours. Any other
                        // colour uses SrcIn, which keeps the image's alpha and replaces its
                        // colours with the tint.
                        if (setimgcolor != Xamarin.Forms.Color.Transparent)
                        {
                            bmpdrwbl.SetTint((int)setimgcolor.ToAndroid());
                            bmpdrwbl.SetTintMode(PorterDuff.Mode.SrcIn);
                        }

                        //スケール調整
                        var scaledrawble = GetScaleDrawable(bmpdrwbl, model.ImageWidthRequest, model.ImageHeightRequest);
                        {

                            Drawable left = scaledrawble, right = null, top = null, bottom = null;

                            const int padding = 10;

                            // The gap between image and text is converted like other sizes: 10
                            // becomes 20 pixels at density 2.0.
                            targetButton.CompoundDrawablePadding = RequestToPixels(padding);

                            targetButton.SetCompoundDrawables(left, top, right, bottom);
                            // ForceLayout marks the view for remeasure, so the new drawable size
                            // counts on the next layout pass.
                            targetButton.ForceLayout();

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        // ソース種類ごとの画像操作処理取得
        static IImageSourceHandler GetHandler(ImageSource source)
        {
            // Any other ImageSource type, or null, leaves the handler null, which GetBitmapAsync
            // turns into a null bitmap.
            IImageSourceHandler handler = null;

            if (source is UriImageSource)
            {
                handler = new ImageLoaderSourceHandler();

            }
            else if (source is FileImageSource)
            {
                handler = new FileImageSourceHandler();

            }
            else if (source is StreamImageSource)
            {
                handler = new StreamImagesourceHandler();

            }

            return handler;
        }

        // ウィジェットの画像をビットマップで取得
        async Task<Bitmap> GetBitmapAsync(ImageSource source)
        {
            var handler = GetHandler(source);

            Bitmap bmp = null;

            //画像がセットされていると
            if (handler != null) { bmp = await handler.LoadImageAsync(source, Context); }

            return bmp;

        }

        // ウィジェットのプロパティが変更された
        protected async override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            try
            {

                base.OnElementPropertyChanged(sender, e);

                // A change to either source, the enabled state or either tint colour reloads and
                // redraws the whole image, because both the chosen source and the chosen tint
                // depend on IsEnabled.
                if (e.PropertyName == TorroTec.CustomControl.CustomizeXButton.ImageSourceProperty.PropertyName ||
                    e.PropertyName == TorroTec.CustomControl.CustomizeXButton.DisabledSourceProperty.PropertyName ||
                    e.PropertyName == TorroTec.CustomControl.CustomizeXButton.IsEnabledProperty.PropertyName ||
                    e.PropertyName == TorroTec.CustomControl.CustomizeXButton.ImageTintColorProperty.PropertyName ||
                    e.PropertyName == TorroTec.CustomControl.CustomizeXButton.DisabledImageTintColorProperty.PropertyName)
                {
                    await SetImageSourceAsync(Control, CustomizeXButton).ConfigureAwait(true);

                }

                // Font changes re-run the typeface check, so the native control follows the new
                // font settings.
                if (e.PropertyName == Xamarin.Forms.Button.FontAttributesProperty.PropertyName ||
                      e.PropertyName == Xamarin.Forms.Button.FontFamilyProperty.PropertyName ||
                      e.PropertyName == Xamarin.Forms.Button.FontProperty.PropertyName ||
                      e.PropertyName == Xamarin.Forms.Button.FontSizeProperty.PropertyName)
                {
                    ModProjectDroidPublic.AwesomeUtil.CheckAndSetTypeFace(CustomizeXButton, Control);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        // 描画用データ取得
        Drawable GetScaleDrawable(Drawable drawable, int width, int height)
        {
            // ScaleDrawable's Drawable property returns the wrapped original, so the drawable
            // returned is the original with fixed pixel bounds. For example, a 24 by 24 request at
            // density 3.0 becomes 72 by 72.
            var scaled = new ScaleDrawable(drawable, Android.Views.GravityFlags.NoGravity, RequestToPixels(width), RequestToPixels(height));
            var dw = scaled.Drawable;

            dw.SetBounds(0, 0, RequestToPixels(width), RequestToPixels(height));
            return dw;
        }

        // density
        private static float _density = float.MinValue;

        // Request→Pixel変換
        public int RequestToPixels(int sizeRequest)
        {

            // float.MinValue marks the density as unread. If the resources or display metrics peer
            // is gone, 1 is used, so sizes pass through unchanged.
            if (_density == float.MinValue)
            {
                if (Resources.Handle == IntPtr.Zero ||
                    Resources.DisplayMetrics.Handle == IntPtr.Zero)
                {
                    _density = 1;
                }
                else
                {
                    _density = Resources.DisplayMetrics.Density;
                }
            }

            // The cast truncates toward zero: a request of 15 at density 1.5 gives 22.5, returned
            // as 22.
            return (int)(sizeRequest * _density);

        }

    }

    //--------細かいイベントを設定するクラス(ボタンのラベル先表示に使用）

    class TouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {

        /// <summary>
        /// One lazily created listener is shared by every button. It holds no per-view state and
        /// finds its renderer through the view's Tag.
        /// </summary>
        public static readonly Lazy<TouchListener> Instance = new Lazy<TouchListener>(() => new TouchListener());

        TouchListener() { }

        public bool OnTouch(Android.Views.View v, Android.Views.MotionEvent e)
        {

            var renderer = v.Tag as Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer;

            //ボタン押下時にforms側で保持しているテキストに更新
            if (renderer != null && e.Action == Android.Views.MotionEventActions.Down)
            {
                renderer.Control.Text = renderer.Element.Text;
            }

            // Returning false leaves the touch unconsumed, so the button's normal press and click
            // handling still run.
            return false;
        }

    }

}
