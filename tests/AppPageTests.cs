/*
 * Drives the app's side-menu pages in two ways. Most tests start the device program through the
 * shared server fixture, feed it input lines and cut the printed screen text with
 * ServerFixture.FntAfter. The rest build an AccountTests.clsPhone in this process and act on the
 * Xamarin.Forms pages directly. Every device run gets its own new files folder, so whatever a
 * later run still shows was kept by the server, which lives for the whole collection. SubPick and
 * SubToolbar work on Application.Current.MainPage for the in-process tests, and each action there
 * is followed by the phone's SubSettle.
 */
using System;
using System.Linq;
using JalsaLin.Pages;
using PhoneDevice;
using Xamarin.Forms;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>The app pages of the side menu: dashboard, About, Company Profile, Settings, the profile; those for an admin or after a
    /// password change run in this process behind the licence check (AccountTests.clsPhone), the demo user being no admin.</summary>
    [Collection("device")]
    public class AppPageTests
    {
        /// <summary>
        /// One server process shared by every test class in the device collection; xUnit passes it
        /// to the constructor, and data saved by one test is still there for the next.
        /// </summary>
        private readonly ServerFixture svr;

        public AppPageTests(ServerFixture svrPass)
        {
            svr = svrPass;
        }

        private string FntDemo(params string[] arrLines)
        {
            // Passing null as the files folder makes FntRunDeviceOn pick a new random temp folder,
            // so each call starts with empty device files. The three fixed lines reach the side
            // menu before the caller's lines run.
            return svr.FntRunDevice(null, new[] { "tap Register Now", "tap Demo Login", "menu" }.Concat(arrLines).ToArray());
        }

        [Fact]
        public void DashboardShowsLogo()
        {
            // No menu line here: the dashboard is already the screen shown right after Demo Login,
            // so its text is cut out after that line.
            string varOut = svr.FntRunDevice(null, "tap Register Now", "tap Demo Login");
            Assert.Contains("== FrmDashboard: Dashboard ==\nRelativeLayout #pnlBig\n  PictureBox <logo_200.png>", ServerFixture.FntAfter(varOut, "tap Demo Login"));
        }

        [Fact]
        public void AboutShowsServerCompanyAndOpensMapAndDialer()
        {
            string varOut = FntDemo("tap About", "tap Lot 8", "tap +603-5550 1000");
            string varAbout = ServerFixture.FntAfter(varOut, "tap About");
            Assert.Contains("Label \"1.0.0\"", varAbout);
            Assert.Contains("@varCompanyNm \"GARMENIX Textile Trading Sdn Bhd\"", varAbout);
            Assert.Contains("Label \"Lot 8, Jalan Industri Tekstil 2, Petaling Jaya, 47301\" (tap)", varAbout);
            Assert.Contains("@varOfficeEmail \"info@service.example\" (tap)", varAbout);
            // Tapping the address label makes the device print a geo: map link, and tapping the
            // phone label prints a tel: link with the number as shown.
            Assert.Contains("* open uri: geo:0,0?q=", ServerFixture.FntAfter(varOut, "tap Lot 8"));
            Assert.Contains("* open uri: tel:+603-5550 1000", ServerFixture.FntAfter(varOut, "tap +603-5550 1000"));
        }

        [Fact]
        public void CompanyProfileResolvesStateAndCountryNames()
        {
            string varProfile = ServerFixture.FntAfter(FntDemo("tap Company Profile"), "tap Company Profile");
            Assert.Contains("== frmCompanyProfile: GARMENIX Textile Trading Sdn Bhd ==", varProfile);
            Assert.Contains("@varTax \"GST-0012-3456-7890\"", varProfile);
            // Label rows are printed as name, colon and value on three consecutive lines, so
            // matching the whole block checks that the state and country came out as names.
            Assert.Contains("Label \"State\"\n  Label \":\"\n  Label \"Selangor\"", varProfile);
            Assert.Contains("Label \"Country\"\n  Label \":\"\n  Label \"Malaysia\"", varProfile);
        }

        [Fact]
        public void SettingsSavedAreReadBackAndThemeStaysForNonAdmin()
        {
            string varOut = FntDemo("tap Settings", "pick varUnitPriceDisplayDatabaseFieldName Selling Price 2", "toggle blnAllTrxIncludeGST",
                "pick intThemeID Indigo Night", "tap Save", "menu", "tap Inventory", "tap Search", "menu", "tap Settings");
            // The save message appears without a status-bar line, which the admin's save further
            // down does print.
            string varSaved = ServerFixture.FntAfter(varOut, "tap Save");
            Assert.Contains("Setting Saved Successfully!", varSaved);
            Assert.DoesNotContain("* status bar", varSaved);
            // With Selling Price 2 chosen in Settings, the inventory listing shows the decSP2
            // field, here 11.50 for the searched item.
            Assert.Contains("Label @decSP2 \"$: 11.50\"", ServerFixture.FntAfter(varOut, "tap Search"));
            // FntAfter takes the last echo of an input line, and "tap Settings" is typed twice, so
            // varBack is the second visit, where the saved values are read back.
            string varBack = ServerFixture.FntAfter(varOut, "tap Settings");
            Assert.Contains("@varUnitPriceDisplayDatabaseFieldName \"Selling Price 2\"", varBack);
            Assert.Contains("CheckBox @blnAllTrxIncludeGST on", varBack);
            Assert.Contains("@intThemeID \"Indigo Night\"", varBack);
            // The theme editor button stays disabled for the demo account.
            Assert.Contains("Button \"Open(Admin Only)\" (disabled)", varBack);
        }

        [Fact]
        public void ClearOfflineDataAsksThenEmptiesThemeList()
        {
            string varOut = FntDemo("tap Settings", "tap Clear", "tap Clear", "menu", "tap About", "menu", "tap Settings");
            // Cuts the output between the first and second tap on Clear. After the first tap the
            // combo still lists two themes and the confirmation question is shown; the second tap
            // answers it.
            int intFirst = varOut.IndexOf("> tap Clear");
            string varAsk = varOut.Substring(intFirst, varOut.IndexOf("> tap Clear", intFirst + 1) - intFirst);
            Assert.Contains("ComboBox #cmbThemeID @intThemeID \"GARMENIX Blue\" {GARMENIX Blue|Indigo Night}", varAsk);
            Assert.Contains("Are you sure you want to clear all offline data?", varAsk);
            // The last Settings visit, after leaving through About, finds the theme combo empty
            // and without items.
            Assert.Contains("ComboBox #cmbThemeID @intThemeID \"\" {}", ServerFixture.FntAfter(varOut, "tap Settings"));
        }

        [Fact]
        public void SideMenuHeaderOpensProfileWithUserAndDevice()
        {
            string varOut = FntDemo("tap CircleImage");
            // The side menu printed for the demo account has no line ending in "] Demo", the entry
            // the admin opens further down.
            Assert.DoesNotContain("] Demo\n", ServerFixture.FntAfter(varOut, "menu"));
            string varProfile = ServerFixture.FntAfter(varOut, "tap CircleImage");
            Assert.Contains("== FrmUserProfile: User Profile ==", varProfile);
            Assert.Contains("@charEmail \"demo@service.example\"", varProfile);
            Assert.Contains("@charGenders \"Male\"", varProfile);
            Assert.Contains("@varAccessGrp \"Sales\"", varProfile);
            Assert.Contains("@varDeviceModel \"Stand-in phone\"", varProfile);
        }

        [Fact]
        public void EditedPersonalInfoIsSavedAndReloadedFromServer()
        {
            // Edits the third address line and the state, then saves. Before typing, the edit form
            // shows that box empty.
            string varOut = FntDemo("tap CircleImage", "tap Edit", "type varAddr3 Seksyen 7", "pick intStateID Johor", "tap Save");
            Assert.Contains("TextBox #txtBillAddr3 @varAddr3 \"\"", ServerFixture.FntAfter(varOut, "tap Edit"));
            Assert.Contains("Label @varAddr3 \"Seksyen 7\"", ServerFixture.FntAfter(varOut, "tap Save"));
            // A second, separate device run with a new files folder still finds both values, so
            // they were read back from the server rather than from device files.
            string varNext = ServerFixture.FntAfter(FntDemo("tap CircleImage", "tap Edit"), "tap Edit");
            Assert.Contains("@varAddr3 \"Seksyen 7\"", varNext);
            Assert.Contains("@intStateID \"Johor\"", varNext);
        }

        [Fact]
        public void ChangedPasswordIsNeededAtNextLoginAndWrongCurrentOneChangesNothing()
        {
            // Eight hex digits of a Guid make a new address on each run, which keeps this account
            // apart from any already registered on the long-lived server.
            string varEmail = "pwd" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@service.example";
            using (AccountTests.clsPhone phn = new AccountTests.clsPhone(svr.Port))
            {
                phn.SubRegisterOnServer(varEmail, "old12345");
                phn.FntLogin(varEmail, "old12345");
                phn.SubMenu();
                phn.SubTap("CircleImage");
                phn.SubTap("Email & Password");
                phn.SubTap("Edit");
                phn.SubType("varCurrPassword", "wrong999");
                phn.SubType("varNewPassword", "new12345");
                phn.SubTap("Save");
                // A wrong current password keeps the current-email panel on screen and posts no
                // password update; no repeat password is typed in this first try.
                Assert.Contains("Panel #pnlCurrEmail", phn.FntScreen());
                Assert.DoesNotContain(phn.Posted, p => p.Contains("SubForUserPasswordUpdate"));
                phn.SubTap("Edit");
                phn.SubType("varCurrPassword", "old12345");
                phn.SubType("varNewPassword", "new12345");
                phn.SubType("varRepeatPassword", "new99999");
                phn.SubTap("Save");
                // The right current password with a different repeat gives the mismatch message,
                // again with nothing posted.
                Assert.Contains("Password not match.", phn.FntScreen());
                Assert.DoesNotContain(phn.Posted, p => p.Contains("SubForUserPasswordUpdate"));
                phn.SubTap("Edit");
                phn.SubType("varCurrPassword", "old12345");
                phn.SubType("varNewPassword", "new12345");
                phn.SubType("varRepeatPassword", "new12345");
                phn.SubTap("Save");
                // A successful change ends the session on the register-device screen. The two
                // logins then show that the old password is refused and the new one accepted.
                Assert.Contains("frmRegisterDevice", phn.FntScreen());
                Assert.Contains("Invalid User ID or Password!", phn.FntLogin(varEmail, "old12345"));
                Assert.Contains("Dashboard", phn.FntLogin(varEmail, "new12345"));
            }
        }

        [Fact]
        public void AdminSeesDemoPageSwitchesThemeAndAppliesThemeEditor()
        {
            using (AccountTests.clsPhone phn = new AccountTests.clsPhone(svr.Port))
            {
                // Unlike the demo account, this login reaches a Demo page in the menu and the
                // admin-only theme editor.
                phn.FntLogin("admin", "admin123");
                phn.SubMenu();
                phn.SubTap("Demo");
                string varDemo = phn.FntScreen();
                Assert.Contains("== frmDemo: Demo ==", varDemo);
                Assert.Contains("@varFullNm \"Jane Doe\"", varDemo);
                // The text is typed by placeholder text; only the third address box takes it, and
                // the second stays empty.
                phn.SubType("Address Line 3", "Seksyen 7");
                Assert.Contains("TextBox @charAddr2 \"\" (Address Line 2)", phn.FntScreen());
                Assert.Contains("TextBox @charAddr3 \"Seksyen 7\" (Address Line 3)", phn.FntScreen());
                phn.SubMenu();
                phn.SubTap("Settings");
                phn.SubTap("Open(Admin Only)");
                // In the theme editor a component type is picked and its font size set to 18
                // before Apply.
                SubPick(phn, "cmbTCompType", "FontSize");
                phn.SubType("txtFS", "18");
                phn.SubTap("Apply");
                Assert.Contains("Theme applied successfully.", phn.FntScreen());
                SubPick(phn, "intThemeID", "Indigo Night");
                // Saving as admin with a new theme prints the status-bar color, which the demo
                // user's save does not.
                SubToolbar(phn, "Save");
                string varSaved = phn.FntScreen();
                Assert.Contains("* status bar: #FF1A237E", varSaved);
                Assert.Contains("Setting Saved Successfully!", varSaved);
            }
        }

        [Fact]
        public void SettingsShowTheirOwnRowWhereAnotherSettingsFormSavedFirst()
        {
            using (AccountTests.clsPhone phn = new AccountTests.clsPhone(svr.Port))
            {
                phn.FntLogin("clerk", "clerk123");
                // A separate settings form is made to appear, and its work is settled before the
                // menu's own Settings page opens, so two settings forms exist for the same user.
                new FrmSetting().SendAppearing();
                phn.SubSettle();
                phn.SubMenu();
                phn.SubTap("Settings");
                SubPick(phn, "varUnitPriceDisplayDatabaseFieldName", "Selling Price 2");
                SubToolbar(phn, "Save");
                phn.SubMenu();
                phn.SubTap("Inventory");
                phn.SubMenu();
                phn.SubTap("Settings");
                // After leaving for Inventory and coming back, the page shows the value it saved
                // itself.
                Assert.Contains("@varUnitPriceDisplayDatabaseFieldName \"Selling Price 2\"", phn.FntScreen());
            }
        }

        [Fact]
        public void ListDesignEndsItsRefreshWhenShown()
        {
            // The phone is built only for the app setup it makes and is disposed when the block
            // ends; nothing is typed.
            using (new AccountTests.clsPhone(svr.Port))
            {
                FrmListDesign frmList = new FrmListDesign();
                frmList.SendAppearing();
                // Single throws unless the page's stack layout holds exactly one ListView as a
                // direct child; after Appearing, that list must no longer be refreshing.
                Assert.False(((StackLayout)frmList.Content).Children.OfType<ListView>().Single().IsRefreshing);
            }
        }

        /// <summary>Taps a toolbar item of the page on the screen.</summary>
        private static void SubToolbar(AccountTests.clsPhone phn, string varText)
        {
            ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage.ToolbarItems.Single(t => t.Text == varText).Activate();
            // Activate runs the item's command, and the phone then settles before the caller reads
            // the screen, as in SubPick.
            phn.SubSettle();
        }

        /// <summary>Picks an item of a combo box on the screen, as the device's pick does without a renderer.</summary>
        private static void SubPick(AccountTests.clsPhone phn, string varTarget, string varItem)
        {
            // Takes a new snapshot of whatever the main page shows now, so the target is looked up
            // on the current screen.
            DeviceScreen scrScreen = new DeviceScreen();
            scrScreen.SubRefresh(Application.Current.MainPage);
            // The target found by name may be a wrapper holding a Picker or the Picker itself. The
            // descendant search is tried first, and casting the target itself is the fallback.
            Picker pkr = (Picker)DeviceScreen.FntDescendant((Element)scrScreen.FntFind(varTarget).Target, e => e is Picker) ?? (Picker)scrScreen.FntFind(varTarget).Target;
            // IndexOf gives -1 for an item that is not listed, which Xamarin.Forms treats as no
            // selection. A listed item raises the picker's SelectedIndexChanged as a user pick
            // would.
            pkr.SelectedIndex = pkr.Items.IndexOf(varItem);
            phn.SubSettle();
        }
    }
}
