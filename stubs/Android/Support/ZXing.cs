// Stand-in of ZXing.Net.Mobile(.Forms): platform init and the camera scanner, answered by the device (DeviceRecord.ScanHandler).
using System.Threading.Tasks;
using Android.App;

namespace ZXing
{
    public class Result
    {
        public Result(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public async Task<Result> Scan()
        {
            DeviceRecord.SubRecord("camera", "scan requested");
            // No camera opens; with no ScanHandler, Scan gives null, as if cancelled.
            string varCode = DeviceRecord.ScanHandler == null ? null : await DeviceRecord.ScanHandler();
            return varCode == null ? null : new Result(varCode);
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
