using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PeldaVia.Common
{
    /// <summary>Platform services of ModLibPublic; the platform project sets them at start.</summary>
    public static class ModLibPlatform
    {
        /// <summary>
        /// Each delegate stays null until assigned, so invoking it earlier throws
        /// NullReferenceException.
        /// </summary>
        public static Func<string> RetrieveDeviceID { get; set; }
        public static Func<string> RetrieveDeviceMode { get; set; }
        public static Func<string> RetrieveApplicationVersion { get; set; }
        /// <summary>
        /// Xamarin.Forms Size, holding width and height as doubles.
        /// </summary>
        public static Func<Size> RetrieveDeviceSize { get; set; }
        public static Func<bool> FingerInScreen { get; set; }
        public static Func<Task<string>> CallCameraBarCodeScanner { get; set; }
        public static Action ExitApplication { get; set; }
        public static Action ForceUnFocus { get; set; }
        /// <summary>Reaches the renderer (InterCustomEventControl) of a control whose custom touch event got a handler.</summary>
        public static Action<object> CustomEventAdded { get; set; }
    }
}
