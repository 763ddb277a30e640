/*
 * Fills per-platform launch targets into ModProjectVariable and builds reusable Xamarin.Forms
 * layout pieces that pages compose into forms. SubInitialGlobalVariable must run before anything
 * reads those targets; App's constructor calls it first. Each builder returns new containers on
 * every call, places the caller's views inside them, and passes BaseID, theme and data-table names
 * on to the custom controls.
 */
using System.Collections.Generic;
using static TorroTec.Public.FontAwesome;
using TorroTec.CustomControl;
using static TorroTec.Public.ModGenPub;
using TorroTec.Public;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;
using PeldaVia.Public;
using PeldaVia.Class;
using Xamarin.Forms;
using System.Net;
using PeldaVia.Interface;
using static JalsaLin.Public.ModProjectVariable;
using JalsaLin.ReportBase;
using Newtonsoft.Json.Linq;

namespace JalsaLin.Public
{
    public static class ModProjectPublic
    {
        public static void SubInitialGlobalVariable()
        {
            //set global variables
            string center = "0.000000,0.000000";
            // The centre string is URL-encoded before it goes into the query, so its comma becomes
            // %2C. Android later gets the geo: URI and iOS the web maps URL.
            string latLongUri = $"geo:0,0?q={WebUtility.UrlEncode(center)}";
            string applUri = $"http://maps.apple.com/?q={WebUtility.UrlEncode(center)}";

            // Device.OnPlatform returns the value for the running platform. iOS receives a URL
            // scheme to open, Android a package name, and WinPhone an empty string.
            varFBAppInstallName = Device.OnPlatform<string>(
                   iOS: "fb://page/000000000000000",
                   Android: "com.facebook.katana",
                   WinPhone: "");

            // Arrays let callers try more than one mail client on Android. WinPhone gets an empty
            // array rather than null.
            varEmailAppInstallName = Device.OnPlatform(
                iOS: new string[] { "mailto:support@vendor.example?subject=Vendor Support" },
                Android: new string[] { "com.google.android.gm", "com.android.email" },
                WinPhone: new string[] { });

            varMapsDirectionLink = Device.OnPlatform<string>(
                  iOS: applUri,
                  Android: latLongUri,
                  WinPhone: "");
        }

        #region Function
        /// <summary>
        /// Builds a header row holding the title label, placed above a vertical panel with spacing
        /// 10 that holds the given content. Only the outer panel carries BaseID and
        /// JsonPostDataTableName, and both default to the empty string.
        /// </summary>
        public static CustomizeXPanel FntGenerateGroupPanel(string varTitle, IList<Xamarin.Forms.View> lstContent, string varBaseID = "", string varJsonPostDataTableName = "")
        {
            CustomizeXLabel lblGroup = new CustomizeXLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = varTitle,
                FontSize = 15
            };

            CustomizeXPanel pnlGroup = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                    {lblGroup}
            };

            CustomizeXPanel pnlContent = new CustomizeXPanel
            {
                Spacing = 10,
            };
            AddRange(pnlContent.Children, lstContent);

            return new CustomizeXPanel()
            {
                Theme = EnmThemeOption.MainFormGroupPanel,
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID,
                Children =
                    {pnlGroup,
                     pnlContent}
            };
        }

        /// <summary>
        /// The icon and the true flag go to the CustomizeXTextBox constructor. DatabaseFieldName
        /// ties the box to the named data field.
        /// </summary>
        public static CustomizeXTextBox FntGenerateStandardTextBox(string varIcon, string varPlaceholder, string varDB, string varBaseID = "")
        {
            return new CustomizeXTextBox(varIcon, true)
            {
                Placeholder = varPlaceholder,
                DatabaseFieldName = varDB,
                BaseID = varBaseID,
            };
        }

        /// <summary>
        /// Builds one horizontal row: an optional 25-wide icon label in the icon font, followed by
        /// a panel that fills the rest of the width with the given controls.
        /// </summary>
        public static CustomizeXPanel FntGenerateStandardField(string varIcon, IList<Xamarin.Forms.View> lstCtrl)
        {
            CustomizeXLabel lblIcon = new CustomizeXLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = ModGenPub.MeteorColor.GrayDark,
                FontFamily = FontAwesome.FontFamily,
                WidthRequest = 25,
                FontSize = 20,
                Text = varIcon
            };

            //Generate Panel
            CustomizeXPanel pnlContent = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
            };

            // This changes the caller's own views, so every control is vertically centred in the
            // row even if it was set otherwise before.
            foreach (Xamarin.Forms.View ctrl in lstCtrl)
            {
                ctrl.VerticalOptions = LayoutOptions.Center;
            }

            AddRange(pnlContent.Children, lstCtrl);

            CustomizeXPanel pnlField = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
            };

            // The icon label is always built but only added when the icon is non-null and
            // non-empty. With no icon, the content panel is the row's only child.
            if (varIcon != "" && varIcon != null)
            {
                pnlField.Children.Add(lblIcon);
            }

            pnlField.Children.Add(pnlContent);

            // iOS uses spacing 5 on both panels and Android uses 0. On any other platform neither
            // action runs, and both panels keep their default spacing.
            Device.OnPlatform(
                    iOS: () =>
                    {
                        pnlContent.Spacing = 5;
                        pnlField.Spacing = 5;
                    },
                    Android: () =>
                    {
                        pnlContent.Spacing = 0;
                        pnlField.Spacing = 0;
                    }
                );
            return pnlField;
        }

        #region TabControl
        /// <summary>
        /// Header colours come from the shared MeteorColor palette. Selected buttons use the darker
        /// primary, and all header text is white.
        /// </summary>
        public static CustomizeXTabControl FntGenerateStandardTabControl(IList<CustomizeXTabPagesCollection> lstTabPages, string varBaseID = "")
        {
            CustomizeXTabControl tabControl = new CustomizeXTabControl
            {
                TabHeaderButtonSelectedBackgroundColor = MeteorColor.PrimaryDark,
                TabHeaderBackgroundColor = MeteorColor.Primary,
                TabHeaderButtonBackgroundColor = Color.Transparent,
                TabHeaderButtonSelectedTextColor = Color.White,
                TabHeaderButtonTextColor = Color.White,
                TabBodyBackgroundColor = Color.White,
                IsShowTabHeader = true,
                BaseID = varBaseID,
                Theme = EnmThemeOption.MainFormSubForm
            };

            // Tab pages are added only after the styling is set, in the order of the given list.
            AddRange(tabControl.TabPages, lstTabPages);
            return tabControl;
        }
        #endregion
        #endregion
    }
}
