/*
 * Builds a two-panel page that shows the device's ID and model, takes a phone number, and sends
 * these through a single remote save call. Both panels are tab pages of a tab control whose header
 * is hidden, so the user can only move between them when the code calls SubChangeTabTo. The
 * constructor fills both panels. Its flag can open the page directly on the message panel with
 * replacement text. The register handler switches to the message panel only when the save call
 * completes without throwing.
 */
using JalsaLin.Public;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using static PeldaVia.Public.ModLibVariable;

namespace JalsaLin.Pages
{
    public class frmRegisterDevice : CustomizeXContentPage
    {
        /// <summary>
        /// Hosts pnlInfo and pnlMessage as its only tab pages; with the header hidden, the panel
        /// shown changes only through SubChangeTabTo.
        /// </summary>
        private CustomizeXTabControl tctMain;
        /// <summary>
        /// Its JsonPostDataTableName is the same "InsertUpdate" string that btnRegisterNow_Click
        /// passes alongside this panel.
        /// </summary>
        private CustomizeXPanel pnlInfo;
        private CustomizeXPanel pnlMessage;

        /// <summary>
        /// When blnShowNotActivedMessage is true, the page opens on pnlMessage and its label says
        /// the device is already registered, rather than asking the user to register.
        /// </summary>
        public frmRegisterDevice(bool blnShowNotActivedMessage = false)
        {
            tctMain = new CustomizeXTabControl();

            pnlInfo = new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                JsonPostDataTableName = "InsertUpdate",
                Padding = 30.0d,
                Spacing = 10
            };

            pnlMessage = new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 30.0d,
                Spacing = 10
            };

            Title = "User Registration";

            tctMain.IsShowTabHeader = false;

            // The device ID and model are read once, when the page is built. They are not
            // refreshed if the page stays open.
            pnlInfo.Children.AddRange(new List<View>
            {
                new CustomizeXLabel { Text = "Please provide a phone number for activation.", Theme = EnmThemeOption.XLblMessage},
                new CustomizeXPanel
                {
                    Spacing = 5,
                    Children =
                    {
                        new CustomizeXLabel { Text = "Device ID", Theme = EnmThemeOption.XLblCaption, FontSize = 14},
                        new CustomizeXLabel { FillControlValue = ModLibPublic.FntRetrieveDeviceID(), DatabaseFieldName = "varDeviceID", Theme = EnmThemeOption.XLblMessage}
                    }
                },
                new CustomizeXPanel
                {
                    Spacing = 5,
                    Children =
                    {
                        new CustomizeXLabel { Text = "Device Model", Theme = EnmThemeOption.XLblCaption, FontSize = 14},
                        new CustomizeXLabel { FillControlValue = ModLibPublic.FntRetrieveDeviceMode(), DatabaseFieldName = "varDeviceModel", Theme = EnmThemeOption.XLblMessage}
                    }
                },
                new CustomizeXTextBox { HorizontalTextAlignment = TextAlignment.Center, Placeholder = "Phone No. e.g : 60123456789", DatabaseFieldName = "varContactNo", FontSize = 20},
                new CustomizeXButton { Text = "Register Now", Theme = EnmThemeOption.XBtnPrimary, ActionOnClicked = btnRegisterNow_Click }
            });

            // The constructor casts Children[0] to CustomizeXLabel to change its text. If another
            // view were inserted before this label, the cast would return null and the Text
            // assignment would throw NullReferenceException.
            pnlMessage.Children.AddRange(new List<View>
            {
                new CustomizeXLabel { Text = "Please contact Galrelio to complete the activation process.\n\nContact: +603 5550 0100", Theme = EnmThemeOption.XLblMessage},
                new CustomizeXPanel()
                {
                    Spacing = Device.OS == TargetPlatform.iOS ? 5 : 0,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new CustomizeXButton {  HorizontalOptions = LayoutOptions.FillAndExpand, Theme = EnmThemeOption.XBtnPrimary, Text = "Demo Login", ActionOnClicked = btnDemo_Click},
                        new CustomizeXButton {  HorizontalOptions = LayoutOptions.FillAndExpand, Theme = EnmThemeOption.XBtnDanger, Text = "Exit Now", ActionOnClicked = btnExit_Click}
                    }
                }
            });

            tctMain.TabPages.AddRange(new List<CustomizeXTabPagesCollection>
            {
                new CustomizeXTabPagesCollection(pnlInfo, EnmTabControlSwipeBehaviour.ShowBothHeaderAndFooter, "Registration"),
                new CustomizeXTabPagesCollection(pnlMessage, EnmTabControlSwipeBehaviour.ShowBothHeaderAndFooter, "Message")
            });

            Content = tctMain;

            // This runs after both panels are added to TabPages, so pnlMessage is already one of
            // tctMain's pages when it is selected.
            if (blnShowNotActivedMessage)
            {
                (pnlMessage.Children[0] as CustomizeXLabel).Text =
                    "Your device was already registered in Galrelio's Server!" +
                    "\n\nPlease contact Galrelio to activate your device." +
                    "\n\nContact: +603 5550 0100";

                tctMain.SubChangeTabTo(pnlMessage);
            }
        }

        /// <summary>
        /// The sending button is disabled while the await is pending to block repeat taps. The
        /// finally block re-enables it whether the call succeeds or throws.
        /// </summary>
        private async void btnRegisterNow_Click(object sender, EventArgs e)
        {
            try
            {
                (sender as CustomizeXButton).IsEnabled = false;

                // Each ObservableCollection holds exactly one entry, so together they describe one
                // request: table "InsertUpdate", method "FntSave", the given class name, the
                // SaveData index, the varReg_Device_ID check column, no message display, and
                // pnlInfo as the only layout. When adding a request, extend every list so the
                // positions stay aligned.
                await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, ModLibVariable.GalrelioServiceUrl, EnmRetrieveDataBehaviour.Normal,
                    new ObservableCollection<string> { null }, new ObservableCollection<string> { "InsertUpdate" },
                    new ObservableCollection<string> { null }, new ObservableCollection<string> { null },
                    new ObservableCollection<string> { "FntSave" }, new ObservableCollection<string> { "MeteorLibrary.clsDeviceLicense" },
                    new ObservableCollection<string> { null },
                    new ObservableCollection<string> { null }, new ObservableCollection<int> { (int)EnmObserverCollectionIndex.SaveData },
                    new ObservableCollection<string> { null }, new ObservableCollection<int> { (int)EnmCheckRecordExistColumn.varReg_Device_ID }, new ObservableCollection<int> { (int)EnmMessageShowType.None },
                    new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnlInfo } });

                // This line is reached only when the awaited call does not throw. On failure, the
                // catch shows the exception text as a warning and the page stays on pnlInfo so the
                // user can retry.
                tctMain.SubChangeTabTo(pnlMessage);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning);
            }

            finally
            {
                (sender as CustomizeXButton).IsEnabled = true;
            }
        }

        /// <summary>
        /// Both message-panel buttons hand off to shared helpers and keep no state on this page.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e) => ModLibPublic.SubExitApplication();

        private void btnDemo_Click(object sender, EventArgs e) => ModProjectVariable.frmLoginLoad.SubDemoLogin();
    }
}
