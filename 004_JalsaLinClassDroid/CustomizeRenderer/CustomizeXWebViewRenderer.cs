/*
 * Android WebView renderer that turns on the native WebView's built-in zoom controls. The setting
 * is applied when the element is attached and again before each element property change reaches
 * the base, so it is set again every time the element changes a property.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using TorroTec.CustomControl;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsWebView = Xamarin.Forms.WebView;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    public class CustomizeXWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<FormsWebView> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.Settings.BuiltInZoomControls = true;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Control != null)
            {
                Control.Settings.BuiltInZoomControls = true;
            }
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
