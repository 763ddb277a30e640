// Stand-in of the phone's receipt printer: what the app prints is recorded and shown by the device after the input.
using IxroNix.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(PhoneDevice.DevicePrinter))]

namespace PhoneDevice
{
    public class DevicePrinter : InterPrinter
    {
        public void SubPrintText(string varText)
        {
            foreach (string varLine in (varText ?? "").Replace("\r", "").TrimEnd('\n').Split('\n'))
            {
                Program.SubRecord("printer: " + varLine);
            }
        }
    }
}
