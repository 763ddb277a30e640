// Stand-in of Mono.Android namespaces that 002/004 import but barely use: one type each so the imports compile (TelephonyManager gives the device id).
namespace Android.Runtime
{
    public sealed class PreserveAttribute : System.Attribute
    {
    }
}

namespace Android.Gestures
{
    public class GestureOverlayView : Android.Widget.FrameLayout
    {
        public GestureOverlayView(Android.Content.Context context) : base(context)
        {
        }
    }
}

namespace Android.Media
{
    public class RingtoneManager : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId
        {
            get { return "358240051111110"; }
        }
    }
}
