/*
 * Checks the first screens the app prints on the device. These are the login page and its exit on
 * a double back, the registration page with a refused licence, the exit button, and Demo Login
 * into the dashboard and side menu. Each test runs its own script and reads slices of the printed
 * output.
 */
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>The start, the licence check and the pages around it, run on the device from IxroNix.Droid.MainActivity.</summary>
    [Collection("device")]
    public class StartTests
    {
        private readonly ServerFixture svr;

        public StartTests(ServerFixture svrPass)
        {
            svr = svrPass;
        }

        [Fact]
        public void StartShowsLoginPageAndBackTwiceAsksToExit()
        {
            // This test runs through the static FntRunDeviceOn instead of the fixture instance,
            // and here the start screen is the login page.
            string varOut = ServerFixture.FntRunDeviceOn(1, null, "back", "back");
            // The text printed before the first echoed input line is the start page.
            string varStart = varOut.Substring(0, varOut.IndexOf("\n> "));
            Assert.Contains("== frmGARMENIXLogin: Login ==", varStart);
            Assert.Contains("TextBox @charUserID", varStart);
            Assert.Contains("TextBox @charPassword", varStart);
            Assert.Contains("ComboBox @varWSUrl", varStart);
            Assert.Contains("Button \"Retry\"", varStart);
            // The text between the first and the last "> back" is the reply to the first back, a
            // toast. Only the second back exits with code 0.
            Assert.Contains("* toast: Press back again", varOut.Substring(varOut.IndexOf("> back"), varOut.LastIndexOf("> back") - varOut.IndexOf("> back")));
            Assert.Contains("* exit: 0", ServerFixture.FntAfter(varOut, "back"));
        }

        [Fact]
        public void LicenceRefusedShowsRegisterPageAndRegistrationIsRefused()
        {
            // The contact number is typed before registering, and the registration is still
            // refused.
            string varOut = svr.FntRunDevice(null, "type varContactNo 60123456789", "tap Register Now");
            string varStart = varOut.Substring(0, varOut.IndexOf("\n> "));
            Assert.Contains("User Registration", varStart);
            Assert.Contains("@varDeviceID \"358240051111110\"", varStart);
            Assert.Contains("@varDeviceModel \"Stand-in phone\"", varStart);
            string varAfter = ServerFixture.FntAfter(varOut, "tap Register Now");
            Assert.Contains("Device registration is closed", varAfter);
            Assert.Contains("Button \"Demo Login\"", varAfter);
            // With registration refused, this script never reaches the dashboard.
            Assert.DoesNotContain("Dashboard", varOut);
        }

        [Fact]
        public void ExitNowAsksToExit()
        {
            string varOut = svr.FntRunDevice(null, "tap Register Now", "tap Exit Now");
            Assert.Contains("* exit: 0", ServerFixture.FntAfter(varOut, "tap Exit Now"));
        }

        [Fact]
        public void DemoLoginShowsRootWithSideMenu()
        {
            string varOut = svr.FntRunDevice(null, "tap Register Now", "tap Demo Login", "menu");
            Assert.Contains("Dashboard", ServerFixture.FntAfter(varOut, "tap Demo Login"));
            string varMenu = ServerFixture.FntAfter(varOut, "menu");
            // Each menu item is checked only as a substring of the menu screen.
            foreach (string varItem in new[] { "Search", "Supplier", "Customer", "Inventory", "Transaction", "Delivery Order", "Reports", "Daily Sales", "Miscellaneous", "Logout" })
            {
                Assert.Contains(varItem, varMenu);
            }
        }
    }
}
