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
using JalsaLin.Class.Droid.Render;
using AngleSharp.Dom;
using AngleSharp.Dom.Html;
using AngleSharp.Parser.Html;
using PeldaVia.Public;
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

}
