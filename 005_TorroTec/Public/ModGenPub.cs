/*
 * Static helpers for a Xamarin.Forms app that find enclosing pages by walking up the element tree,
 * register the device's push token with the server, load and apply a theme, and build the themed
 * panels that forms are made of. Server calls go through ModLibPublic.FntGeneralRetrieveData,
 * which takes parallel collections with one entry per request at the same index and returns one
 * JArray per request in the same order. SubLoadAllInfo stores the user rows in
 * ModLibVariable.UserInfo, and the push-token methods later read the first row's intUserID from
 * it, so user info has to be loaded before a token is saved. SubLoadTheme hands stored theme rows
 * to ModLibPublic.SubSetThemeVariable. SubResetTheme then calls SubSetTheme on each control of a
 * page, and SubSetTheme styles the control from ModGenVariable's colour, font, padding and spacing
 * values according to the Theme tag that the builder methods assign.
 */
using AngleSharp;
using AngleSharp.Dom;
using TorroTec.CustomControl;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Element = Xamarin.Forms.Element;

namespace TorroTec.Public
{
    /// <summary>
    /// Every member is static. SubSetTheme, RootPage, ParentPage and NavigationPage are extension
    /// methods, so they can be called directly on a control or element.
    /// </summary>
    public static class ModGenPub
    {
        #region FormsHandling
        /// <summary>
        /// Fills pgMain through the ref parameter with the nearest CustomizeXContentPage above
        /// ctrlPass, starting from its parent. If no ancestor matches, pgMain stays null. Callers
        /// can pass the same field on every call, because a value that is already set is kept and
        /// the walk is not repeated.
        /// </summary>
        public static void SubFindMainPage(ref CustomizeXContentPage pgMain, View ctrlPass)
        {
            // Both an already resolved page and a detached control end the call here. A control
            // that is not yet in the tree therefore leaves pgMain null, and a later call can try
            // again.
            if (pgMain != null || ctrlPass.Parent == null) return;

            var vwTemp = ctrlPass.Parent;
            do
            {
                // The is-check covers subclasses of CustomizeXContentPage too, so the first match
                // up the chain wins, even when a further page sits higher in the tree.
                if (vwTemp is CustomizeXContentPage)
                {
                    pgMain = vwTemp as CustomizeXContentPage;
                    break;
                }
                vwTemp = vwTemp.Parent;
            } while (vwTemp != null);
        }
        #endregion

        #region GCM
        /// <summary>
        /// Records the push token in ModGenVariable.CurrentGCMDeviceToken, where
        /// SubSaveGCMSubscription and SubDeleteGCMSubscription read it, and then sends it to the
        /// server at once.
        /// </summary>
        public static void SubOnGCMRegistered(string varToken)
        {
            ModGenVariable.CurrentGCMDeviceToken = varToken;

            // SubSaveGCMSubscription is async void, so this call returns before the request
            // finishes. The new page is created only to supply the CancelToken and MessageControl
            // that the save uses.
            SubSaveGCMSubscription(new CustomizeXContentPage());
        }

        public static void SubOnGCMNotificationReceived(JObject jData)
        {
        }

        /// <summary>
        /// Saves the current user's push subscription to the server, or marks it as logged out when
        /// blnIsLogout is true. It does nothing unless user info is loaded, the platform is iOS or
        /// Android, a token exists and the user ID is positive. Being async void, it cannot be
        /// awaited. Failures inside the try are shown as a warning on pgThis and are not thrown to
        /// the caller.
        /// </summary>
        public async static void SubSaveGCMSubscription(CustomizeXContentPage pgThis, bool blnIsLogout = false)
        {
            if (PeldaVia.Public.ModLibVariable.UserInfo != null)
            {
                // Takes the ID from the first user row. An empty UserInfo array throws here,
                // before the try block is entered.
                var intUserID = (int)PeldaVia.Public.ModLibVariable.UserInfo[0]["intUserID"];
                var varRegID = ModGenVariable.CurrentGCMDeviceToken;
                var intType = -1;

                // Maps the platform to the type code that is sent as intTypeID: 3 on iOS and 2 on
                // Android. On any other platform the value stays at -1, and the guard below skips
                // the request.
                Device.OnPlatform(
                    iOS: () =>
                    {
                        intType = 3;
                    },
                    Android: () =>
                    {
                        intType = 2;
                    }
                );

                // The token must be non-null and non-empty. For example, with the token "" or with
                // intUserID 0, nothing is sent and no message appears.
                if (intType != -1 && varRegID != null && varRegID != "" && intUserID > 0)
                {
                    try
                    {
                        // Request parameters are passed as a tree of controls. Each inner panel's
                        // JsonPostDataTableName names a table, and each child contributes one
                        // field through DatabaseFieldName and FillControlValue. The user ID goes
                        // into both tables, and intSubTypeID is always 4.
                        var pnlParam = new CustomizeXPanel()
                        {
                            Children =
                            {
                                new CustomizeXPanel()
                                {
                                    // Both table names must match the request arguments below:
                                    // "InsertUpdate" is passed as varTableName and
                                    // "InsertUpdate_Notification" as varFieldValue.
                                    JsonPostDataTableName = "InsertUpdate",
                                    Children =
                                    {
                                        new CustomizeXNumericUpDown()
                                        {
                                            DatabaseFieldName = "intUserID",
                                            FillControlValue = intUserID
                                        }
                                    }
                                },
                                new CustomizeXPanel()
                                {
                                    JsonPostDataTableName = "InsertUpdate_Notification",
                                    Children =
                                    {
                                        new CustomizeXNumericUpDown()
                                        {
                                            DatabaseFieldName = "intUserID",
                                            FillControlValue = intUserID
                                        },
                                        new CustomizeXNumericUpDown()
                                        {
                                            DatabaseFieldName = "intTypeID",
                                            FillControlValue = intType
                                        },
                                        new CustomizeXNumericUpDown()
                                        {
                                            DatabaseFieldName = "intSubTypeID",
                                            FillControlValue = 4
                                        },
                                        new CustomizeXTextBox()
                                        {
                                            DatabaseFieldName = "varRegIDS",
                                            FillControlValue = varRegID
                                        },
                                        new CustomizeXTextBox()
                                        {
                                            DatabaseFieldName = "varDeviceID",
                                            FillControlValue = ModLibPublic.FntRetrieveDeviceID()
                                        },
                                        new CustomizeXTextBox()
                                        {
                                            DatabaseFieldName = "varDeviceModel",
                                            FillControlValue = ModLibPublic.FntRetrieveDeviceMode()
                                        },
                                        new CustomizeXCheckBox()
                                        {
                                            DatabaseFieldName = "blnIsLogout",
                                            FillControlValue = blnIsLogout
                                        }
                                    }
                                }
                            }
                        };

                        var lst = new ObservableCollection<JArray>();

                        // A single request, so every parallel collection holds exactly one entry,
                        // and pnlLayout wraps pnlParam in a one-element array. The empty service
                        // URL and the default behaviour value are what the library receives. The
                        // request goes to Notification.FntSave on MeteorGeneral.clsMasUser with
                        // role 2 and the stored login credentials.
                        lst = await
                            ModLibPublic.FntGeneralRetrieveData(
                            pgInterface: pgThis,
                            ctsToken: pgThis.CancelToken,
                            varServiceUrl: "",
                            enmRetrieveDataBehaviour: default(ModLibVariable.EnmRetrieveDataBehaviour),
                            varLoginID: new ObservableCollection<string>() { null },
                            varTableName: new ObservableCollection<string>() { "InsertUpdate" },
                            varTableAlias: new ObservableCollection<string>() { null },
                            varFieldValue: new ObservableCollection<string>() { "InsertUpdate_Notification" },
                            varSubMethodNm: new ObservableCollection<string>() { "Notification.FntSave" },
                            varClassNm: new ObservableCollection<string>() { "MeteorGeneral.clsMasUser" },
                            varCharUserID: new ObservableCollection<string>() { ModLibVariable.charUserID },
                            varCharPassword: new ObservableCollection<string>() { ModLibVariable.charPassword },
                            varIntRole: new ObservableCollection<int>() { 2 },
                            varIntDepartment: new ObservableCollection<string>() { null },
                            varIntPageNum: new ObservableCollection<int>() { 0 },
                            varIntRefresh: new ObservableCollection<int>() { 0 },
                            pnlLayout: new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlParam } });

                        // Success is judged from the first row of the first result. An ID below 1
                        // raises the error below. An empty result throws an index exception
                        // instead, and both end up in the same catch.
                        if ((int)lst[0][0]["intUserNotificationID"] < 1)
                        {
                            throw new Exception("Unable to save the device subscription.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports the failure on the calling page rather than rethrowing it,
                        // because an async void method has no task to carry the exception to a
                        // caller.
                        pgThis.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same two-table parameter panel as SubSaveGCMSubscription, but the
        /// notification table holds only the user ID and the token.
        /// </summary>
        public async static void SubDeleteGCMSubscription(CustomizeXContentPage pgThis)
        {
            // Unlike SubSaveGCMSubscription, this reads UserInfo without a null check, so user
            // info must already be loaded with at least one row.
            var intUserID = (int)PeldaVia.Public.ModLibVariable.UserInfo[0]["intUserID"];
            var varRegID = ModGenVariable.CurrentGCMDeviceToken;

            // Uses the same token and user ID guard as the save, but there is no platform check
            // here.
            if (varRegID != null && varRegID != "" && intUserID > 0)
            {
                try
                {
                    var pnlParam = new CustomizeXPanel()
                    {
                        Children =
                        {
                            new CustomizeXPanel()
                            {
                                JsonPostDataTableName = "InsertUpdate",
                                Children =
                                {
                                    new CustomizeXNumericUpDown()
                                    {
                                        DatabaseFieldName = "intUserID",
                                        FillControlValue = intUserID
                                    }
                                }
                            },
                            new CustomizeXPanel()
                            {
                                JsonPostDataTableName = "InsertUpdate_Notification",
                                Children =
                                {
                                    new CustomizeXNumericUpDown()
                                    {
                                        DatabaseFieldName = "intUserID",
                                        FillControlValue = intUserID
                                    },
                                    new CustomizeXTextBox()
                                    {
                                        DatabaseFieldName = "varRegIDS",
                                        FillControlValue = varRegID
                                    }
                                }
                            }
                        }
                    };

                    var lst = new ObservableCollection<JArray>();

                    if (lst != null && (int)lst[0][0]["intUserNotificationID"] < 1)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion


        /// <summary>
        /// Requests the theme list and the theme details from the server in one call. It throws "No
        /// theme found!" when either result is empty. Every exception is caught inside, so the
        /// returned task always completes without a fault.
        /// </summary>
        public static async Task SubDownloadTheme()
        {
            try
            {
                var ctsToken = new PeldaVia.Class.clsCustomizeCTS();
                var varServiceUrl = PeldaVia.Public.ModLibVariable.ServiceUrl;
                var enmRetrDataBehaviour = PeldaVia.Public.ModLibVariable.EnmRetrieveDataBehaviour.RetrieveOnly;
                // Each collection has two entries, one per request in the same order. Index 0 asks
                // clsTheme.SubSearchSelect for the list, and index 1 asks
                // clsTheme.Details.SubSearchSelect for the details. Both use the retrieve-only
                // behaviour, the department filter "%", and no credentials.
                var varLoginID = new ObservableCollection<string>() { "true", "true" };
                var varTableName = new ObservableCollection<string>() { "SearchProperty", "SearchProperty" };
                var varTableAlias = new ObservableCollection<string>() { null, null };
                var varFieldValue = new ObservableCollection<string>() { null, null };
                var varSubMethodNm = new ObservableCollection<string>() { "SubSearchSelect", "Details.SubSearchSelect" };
                var varClassNm = new ObservableCollection<string>() { "MeteorGeneral.clsTheme", "MeteorGeneral.clsTheme" };
                var varCharUserID = new ObservableCollection<string>() { null, null };
                var varCharPassword = new ObservableCollection<string>() { null, null };
                var varIntRole = new ObservableCollection<int>() { 0, 0 };
                var varIntDepartment = new ObservableCollection<string>() { "%", "%" };
                var varIntPageNum = new ObservableCollection<int>() { 0, 0 };
                var varIntRefresh = new ObservableCollection<int>() { 0, 0 };
                var arrObjToValidate = new ObservableCollection<Layout<View>[]>()
                {
                    null, null
                };
                // Passed as varFieldValueNumType, with "intThemeID" for both requests.
                var arrFieldValueNumType = new ObservableCollection<string>() { "intThemeID", "intThemeID" };
                
                // A null page is passed, so no page is tied to this request, and the cancellation
                // source is created fresh for this call only.
                var arrResponse = await
                    ModLibPublic.FntGeneralRetrieveData(null, ctsToken, varServiceUrl, enmRetrDataBehaviour, varLoginID, varTableName,
                        varTableAlias, varFieldValue, varSubMethodNm, varClassNm, varCharUserID, varCharPassword,
                        varIntRole, varIntDepartment, varIntPageNum, varIntRefresh,
                        arrObjToValidate, varFieldValueNumType: arrFieldValueNumType);

                // Results come back in request order: index 0 holds the theme list and index 1 the
                // detail rows.
                var lstTheme = arrResponse[0];
                var jDataSaveTheme = arrResponse[1];

                if (lstTheme.Count <= 0 || jDataSaveTheme.Count <= 0)
                {
                    throw new Exception("No theme found!");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Resolves a theme ID and applies that theme's stored detail rows. The ID is tried in
        /// order: the argument if it is positive, then intThemeID in the first "Setting" row, then
        /// the theme marked blnIsDefault among the stored theme list rows. All lookups read the
        /// local SQLite store, not the server. If no ID is found, or any step throws, the method
        /// returns without changing anything.
        /// </summary>
        public static void SubLoadTheme(int intThemeID = -1)
        {
            try
            {
                // Apply currently selected theme to ThemeValues
                // Load ThemeValuesSelected from SQLiteDB
                if (intThemeID <= 0)
                {
                    // Runs only when no positive ID was passed. For example, calling with the
                    // default -1 while the Setting row holds intThemeID 3 resolves to 3, and the
                    // default-theme search below is skipped.
                    var lstOJDB = PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                        PeldaVia.Public.ModLibVariable.EnmQueryType.Select, "Setting", null);

                    if (lstOJDB.Count > 0)
                    {
                        // If the setting JSON has no intThemeID, or its value is not an integer,
                        // the exception here goes to the outer catch, so the default-theme
                        // fallback is not tried either.
                        intThemeID = int.Parse(JObject.Parse(lstOJDB[0].varJsonData)["intThemeID"].ToString());
                    }
                }
                if (intThemeID <= 0)
                {
                    // Fallback when the setting gave no positive ID. It filters OfflineData rows
                    // whose varOfflineNm equals the theme-list key.
                    var lstOJDB = PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                        PeldaVia.Public.ModLibVariable.EnmQueryType.Select, "OfflineData", null,
                        new ObservableCollection<string>() { "varOfflineNm" },
                        new ObservableCollection<object>() { "MeteorGeneral.clsTheme.SubSearchSelect" });

                    if (lstOJDB.Count > 0)
                    {
                        // The loop does not stop at the first match, so if several rows are marked
                        // default, the last one wins.
                        foreach (var jo in lstOJDB)
                        {
                            var j = JObject.Parse(jo.varJsonData);
                            // Rows without blnIsDefault cannot be cast to Boolean, and that throws
                            // into the outer catch. A default row without intThemeID is skipped.
                            if ((Boolean)j["blnIsDefault"] && j["intThemeID"] != null)
                            {
                                intThemeID = (int)j["intThemeID"];
                            }
                        }
                    }
                }
                if (intThemeID > 0)
                {
                    // Loads every detail row stored for the resolved theme, filtering on both the
                    // offline key and intThemeID.
                    var lstOJDB = PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                        PeldaVia.Public.ModLibVariable.EnmQueryType.Select, "OfflineData", null,
                        new ObservableCollection<string>() { "varOfflineNm", "intThemeID" },
                        new ObservableCollection<object>() { "MeteorGeneral.clsTheme.Details.SubSearchSelect", intThemeID });

                    // Each stored row is JSON text, parsed back into one JObject. With no matching
                    // rows, an empty array is passed on.
                    var jData = new JArray();
                    foreach (var jo in lstOJDB)
                    {
                        jData.Add(JObject.Parse(jo.varJsonData));
                    }
					// The theme values are set before the status bar is coloured, so the status
					// bar colour read on the next line comes from the newly applied theme.
					PeldaVia.Public.ModLibPublic.SubSetThemeVariable(jData);

                    // Needs a platform implementation of InterDevice registered with
                    // DependencyService.
                    DependencyService.Get<InterDevice>().SetStatusBarColor(ModGenVariable.MeteorColor.PrimaryDark);
                }
                else
                {
                    // Leads straight to the catch below, so "no theme found" ends silently, the
                    // same way as any other failure.
                    throw new Exception("Cannot find intThemeID");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reapplies the current theme values to a page that is already built: each
        /// InterBaseControl in pg.AllViews goes through SubSetTheme. The navigation bar colours are
        /// then updated separately, because the hosting NavigationPage is not among AllViews. A
        /// null page is ignored.
        /// </summary>
        public static void SubResetTheme(InterPage pg)
        {
			if (pg != null)
			{
                // Apply to controls
				PeldaVia.Public.ModLibPublic.ForEach(
					pg.AllViews, m =>
					{
						// Views that do not implement InterBaseControl have no Theme tag and are
						// left unchanged.
						if (m is InterBaseControl)
						{
                            ModGenPub.SubSetTheme((InterBaseControl)m);
						}
					}
				);

                // Apply to non-controls -> Page, etc. that are not included in the AllViews
				if (pg is Page)
				{
					// Only a NavigationPage that is the direct parent of the page is updated. A
					// page nested deeper, or a non-Page InterPage, leaves the bar colours as they
					// are.
					var navPg = (pg as Page).Parent as NavigationPage;
					if (navPg != null)
					{
						navPg.BarBackgroundColor = ModGenVariable.MeteorColor.Primary;
						navPg.BarTextColor = ModGenVariable.MeteorColor.PrimaryText;
					}
				}
			}
        }

        /// <summary>
        /// Applies ModGenVariable style values to one control, chosen by its Theme tag. A Theme
        /// value with no case below leaves the control unchanged. Any exception, including a
        /// control that is not a View, is discarded, and assignments made before it stay applied.
        /// </summary>
        public static void SubSetTheme(this InterBaseControl v)
        {
            try
            {
                // This cast is a precondition: an InterBaseControl that is not a View throws here,
                // and nothing is styled.
                var _ = (View)v;
                Layout ctrlLayout = null;
                StackLayout ctrlStackLayout = null;
                CustomizeXPanel ctrlPanel = null;
                InterFontControl ctrlFont = null;
                CustomizeXGridView ctrlGrid = null;
                CustomizeXButton ctrlButton = null;
                CustomizeXComboBox ctrlComboBox = null;
                CustomizeXTabControl ctrlTabControl = null;

                // Set control references
                if (v is Layout) { ctrlLayout = (Layout)v; }
                // The type checks are independent rather than else-if, so one control can fill
                // several references. A stack-based panel, for example, can receive both the
                // Layout padding and the StackLayout spacing within one case.
                if (v is StackLayout) { ctrlStackLayout = (StackLayout)v; }
                if (v is CustomizeXPanel) { ctrlPanel = (CustomizeXPanel)v; }
                if (v is InterFontControl) { ctrlFont = (InterFontControl)v; }
                if (v is CustomizeXGridView) { ctrlGrid = (CustomizeXGridView)v; }
                if (v is CustomizeXButton) { ctrlButton = (CustomizeXButton)v; }
                if (v is CustomizeXComboBox) { ctrlComboBox = (CustomizeXComboBox)v; }
                if (v is CustomizeXTabControl) { ctrlTabControl = (CustomizeXTabControl)v; }

                // Modify current control based on theme
                switch (v.Theme)
                {
                    #region Label
                    // Primary Labels
                    case ModLibVariable.EnmThemeOption.PrimaryLabel:
                        // Cases that use ctrlFont, ctrlButton, ctrlGrid, ctrlLayout or
                        // ctrlStackLayout without a null check rely on the Theme tag only being
                        // set on controls of that type. Otherwise the reference is null, and the
                        // catch ends the method at that point.
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.Primary;
                        break;
                    
                    // Standard Group Labels
                    case ModLibVariable.EnmThemeOption.StandardGroupLabel:
                        // Group headers may be plain layouts or panels. Each check applies only
                        // the properties that the control's type has.
                        if (ctrlLayout != null)
                        {
                            ctrlLayout.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                            ctrlLayout.Padding = ModGenVariable.MeteorPadding.GroupTitle;
                        }
                        if (ctrlStackLayout != null)
                        {
                            ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.GroupTitle;
                        }
                        if (ctrlPanel != null)
                        {
                            ctrlPanel.BorderColor = ModGenVariable.MeteorColor.Separator;
                            // Sets the border width to 2 directly; the value is not taken from
                            // ModGenVariable.
                            ctrlPanel.BorderWidth = 2;
                        }
                        break;
                    case ModLibVariable.EnmThemeOption.StandardGroupLabelText:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.GroupTitle;
                        break;

                    //  Standard Group Body
                    case ModLibVariable.EnmThemeOption.StandardGroupBody:
                        if (ctrlLayout != null)
                        {
                            ctrlLayout.Padding = ModGenVariable.MeteorPadding.GroupBody;
                        }
                        if (ctrlStackLayout != null)
                        {
                            ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.GroupBody;
                        }
                        break;
                    case ModLibVariable.EnmThemeOption.StandardGroupBodyIcon:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.Control;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.ControlIcons;
                        break;
                    case ModLibVariable.EnmThemeOption.StandardGroupBodyLabel:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.Control;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.Control;
                        break;
                    case ModLibVariable.EnmThemeOption.StandardGroupBodyField:
                        // Combo boxes take their text size as a float, so the font-size value is
                        // narrowed here. A combo box that also implements InterFontControl is
                        // styled by both blocks.
                        if (ctrlComboBox != null)
                        {
                            ctrlComboBox.TextSize = (float)ModGenVariable.MeteorFontSize.Control;
                        }
                        if (ctrlFont != null)
                        {
                            ctrlFont.TextColor = ModGenVariable.MeteorColor.ControlField;
                            ctrlFont.FontSize = ModGenVariable.MeteorFontSize.Control;
                        }
                        break;

                    //  Page
                    case ModLibVariable.EnmThemeOption.Page:
                        if (ctrlLayout != null)
                        {
                            ctrlLayout.BackgroundColor = ModGenVariable.MeteorColor.WindowBackground;
                            ctrlLayout.Padding = ModGenVariable.MeteorPadding.Page;
                        }
                        if (ctrlStackLayout != null)
                        {
                            ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.Page;
                        }
                        break; 
                    #endregion

                    #region Button
                    case ModLibVariable.EnmThemeOption.DefaultButton:
                        // Each colour button pairs a text colour with its matching background.
                        // PrimaryOutlineButton swaps the pair that PrimaryButton uses.
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.DefaultText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Default;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryOutlineButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.Primary;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.PrimaryText;
                        break;
                    case ModLibVariable.EnmThemeOption.WarningButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.WarningText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Warning;
                        break;
                    case ModLibVariable.EnmThemeOption.InfoButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.InfoText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Info;
                        break;
                    case ModLibVariable.EnmThemeOption.SuccessButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.SuccessText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Success;
                        break;
                    case ModLibVariable.EnmThemeOption.DangerButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.DangerText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Danger;
                        break;
                    case ModLibVariable.EnmThemeOption.DisabledButton:
                        ctrlButton.TextColor = ModGenVariable.MeteorColor.DisabledText;
                        ctrlButton.BackgroundColor = ModGenVariable.MeteorColor.Disabled;
                        break;
                    case ModLibVariable.EnmThemeOption.SmallButton:
                        // Size cases change only FontSize, so a button needs a colour theme
                        // assigned separately, because Theme holds one option at a time.
                        ctrlButton.FontSize = ModGenVariable.MeteorFontSize.Small;
                        break;
                    case ModLibVariable.EnmThemeOption.NormalButton:
                        ctrlButton.FontSize = ModGenVariable.MeteorFontSize.Normal;
                        break;
                    case ModLibVariable.EnmThemeOption.LargeButton:
                        ctrlButton.FontSize = ModGenVariable.MeteorFontSize.Large;
                        break;
                    #endregion
                    #region Menu
                    case ModLibVariable.EnmThemeOption.PrimaryMenuGroup:
                        // Menu and panel spacing cases assume a StackLayout. A plain Layout gets
                        // its padding set, and then the null spacing reference ends the method.
                        ctrlLayout.Padding = ModGenVariable.MeteorPadding.MenuGroup;
                        ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.MenuGroup;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryMenuIcon:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.Primary;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryMenu:
                        ctrlLayout.Padding = ModGenVariable.MeteorPadding.MenuItems;
                        ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.MenuItems;
                        break;
                    case ModLibVariable.EnmThemeOption.Menu:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.DefaultText;
                        break;
                    case ModLibVariable.EnmThemeOption.MenuIcon:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.DefaultText;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.MenuIcons;
                        break;
                    #endregion
                    #region Misc
                    case ModLibVariable.EnmThemeOption.Tab:
                        if (ctrlTabControl != null)
                        {
                            ctrlTabControl.TabHeaderButtonSelectedBackgroundColor = ModGenVariable.MeteorColor.PrimaryDark;
                            ctrlTabControl.TabHeaderBackgroundColor = ModGenVariable.MeteorColor.Primary;
                            // Unselected header buttons are transparent, so the Primary header
                            // background shows through them; only the selected button gets
                            // PrimaryDark.
                            ctrlTabControl.TabHeaderButtonBackgroundColor = Color.Transparent;
                            ctrlTabControl.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                            ctrlTabControl.TabHeaderButtonSelectedTextColor = ModGenVariable.MeteorColor.PrimaryText;
                            ctrlTabControl.TabHeaderButtonTextColor = ModGenVariable.MeteorColor.PrimaryText;
                            ctrlTabControl.TabBodyBackgroundColor = ModGenVariable.MeteorColor.PrimaryText;
                        }
                        break;
                    case ModLibVariable.EnmThemeOption.Grid:
                        // Alternating grid rows use PrimaryFade for even rows and White for odd
                        // rows.
                        ctrlGrid.AlternateEvenRowsColor = ModGenVariable.MeteorColor.PrimaryFade;
                        ctrlGrid.AlternateOddRowsColor = ModGenVariable.MeteorColor.White;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryRepeaterHeader:
                        if (ctrlLayout != null)
                        {
                            ctrlLayout.BackgroundColor = ModGenVariable.MeteorColor.Primary;
                            ctrlLayout.Padding = ModGenVariable.MeteorPadding.RepeaterHeader;
                        }
                        if (ctrlStackLayout != null)
                        {
                            ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.RepeaterHeader;
                        }
                        if (ctrlPanel != null)
                        {
                            ctrlPanel.BorderColor = ModGenVariable.MeteorColor.Separator;
                            ctrlPanel.BorderWidth = 2;
                        }
                        break;
                    case ModLibVariable.EnmThemeOption.PrimaryRepeaterTitle:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.PrimaryText;
                        break;
                    case ModLibVariable.EnmThemeOption.SearchPanel:
                        ctrlLayout.Padding = ModGenVariable.MeteorPadding.SearchPanel;
                        ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.SearchPanel;
                        break;
                    case ModLibVariable.EnmThemeOption.PrimarySearchPanel:
                        // Only CustomizeXPanel controls tagged PrimarySearchPanel get the faded
                        // background; other control types are skipped.
                        if (ctrlPanel != null)
                        {
                            ctrlPanel.BackgroundColor = ModGenVariable.MeteorColor.PrimaryFade;
                        }
                        break;
                    case ModLibVariable.EnmThemeOption.RepeaterItem:
                        ctrlLayout.Padding = ModGenVariable.MeteorPadding.RepeaterItems;
                        ctrlStackLayout.Spacing = ModGenVariable.MeteorSpacing.RepeaterItems;
                        break;
                    #endregion
                    #region Headings
                    case ModLibVariable.EnmThemeOption.Title:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.Title;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.Title;
                        break;
                    case ModLibVariable.EnmThemeOption.Subtitle:
                        ctrlFont.TextColor = ModGenVariable.MeteorColor.Subtitle;
                        ctrlFont.FontSize = ModGenVariable.MeteorFontSize.Subtitle;
                        break;
                        #endregion
                }
            }
            catch (Exception ex) { }
        }

        #region Controls
        /// <summary>
        /// Returns the nearest CustomizeXMasterDetailPage above v, starting from its parent, so v
        /// itself is never returned. It returns null when the chain ends without one.
        /// </summary>
        public static CustomizeXMasterDetailPage RootPage(this Element v)
        {
            var vwTemp = v.Parent;
            do
            {
                // The check at the top also covers an element that has no parent at all.
                if (vwTemp == null) return null;
                if (vwTemp is CustomizeXMasterDetailPage) return vwTemp as CustomizeXMasterDetailPage;
                vwTemp = vwTemp.Parent;
            } while (vwTemp != null);

            return null;
        }

        /// <summary>
        /// Generates the child group panel of a CustomizeXContentPage. 
        /// Container type is StackLayout
        /// Container has two stack items. Header and body.
        /// </summary>
        /// <returns></returns>
        public static CustomizeXPanel FntBuildGroupPanel(
            string varGroupNm, View vwBody, 
            string varJsonPostDataTableName = null, string varBaseID = null, string varHeaderBaseID = null)
        {
            // Only a panel body is retagged as StandardGroupBody. Any other view keeps the theme
            // it already has.
            if (vwBody is CustomizeXPanel)
            {
                (vwBody as CustomizeXPanel).Theme = ModLibVariable.EnmThemeOption.StandardGroupBody;
            }

            // Build group title row
            var lblTitle = new CustomizeXLabel()
            {
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupLabelText,
                BaseID = varHeaderBaseID,
                BaseClass = "mts-grph-t",
                Text = varGroupNm
            };
            
            // Horizontal header row holding the title label, tagged StandardGroupLabel, which
            // gives it header padding, background and border once it is themed. The children are
            // ordered header then body, and that order fixes the vertical layout.
            var pnlHeader = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupLabel,
                BaseClass = "mts-grph",
                Children = 
                {
                    // Label for the group
                    lblTitle
                }
            };

            // Build container
            var pnlParent = new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID,
                BaseClass = "mts-grp",
                Children = 
                {
                    // Header
                    pnlHeader,
                    // Body
                    vwBody
                }
            };

            // Vertical group is by default
            return pnlParent;
        }

        /// <summary>
        /// Wraps the given controls in one StandardGroupBody panel, adding them in list order. Pass
        /// the result as vwBody to FntBuildGroupPanel to get a titled group.
        /// </summary>
        public static CustomizeXPanel FntBuildGroupBodyPanel(IList<View> lstControls, string varJsonPostDataTableName = "")
        {
            var pnlPanel = new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBody,
                BaseClass = "mts-grpb"
            };
            // Adds the controls as they are; they are not copied, and their themes are not
            // changed.
            pnlPanel.Children.AddRange(lstControls);

            return pnlPanel;
        }

        /// <summary>
        /// Generates horizontal row that is supposed to be inside a CustomizeXGroup control.
        /// Container type is StackLayout
        /// Container has 3 stack items. Icon, Label, Control
        /// </summary>
        /// <returns></returns>
        public static CustomizeXPanel FntBuildGroupRowPanel(string varIcon, string varLabel, View vwControlField,
            string varJsonPostDataTableName = "", string varIconFontFamily = "FontAwesome", double intLabelWidth = 80)
        {
            CustomizeXLabel lblDescription;

            // Special setting Control
            if (vwControlField is InterBaseControl)
            {
                (vwControlField as InterBaseControl).Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyField;
            }

            // Control
            vwControlField.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The field fills and expands horizontally, so it takes the width left after the icon
            // (fixed at 25) and the label (intLabelWidth, 80 by default).
            vwControlField.VerticalOptions = LayoutOptions.Center;

            // Icon
            var lblIcon = new CustomizeXLabel()    // FontAwesome Icon
            {
                FontFamily = varIconFontFamily == "FontAwesome" ? FontAwesome.FontFamily : varIconFontFamily,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyIcon,
                BaseClass = "mts-grpr-i",
                WidthRequest = 25,
                Text = varIcon
            };


            //Label
            lblDescription = new CustomizeXLabel()     
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyLabel,
                BaseClass = "mts-grpr-l",
                Text = varLabel,
                WidthRequest = intLabelWidth
            };
            
            // Container
            var pnlContainer = new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                Orientation = StackOrientation.Horizontal,
                BaseClass = "mts-grpr",
                Children = 
                {
                    lblIcon, 
                    lblDescription,
                    vwControlField
                },
            };

            // Returns icon, label and field in that order, laid out horizontally. The field is the
            // same instance that was passed in, now with its theme and layout options changed.
            return pnlContainer;
        }

        /// <summary>
        /// Generates a predefined control based on inheritted class with selected ControlTheme/ControlClass applied along own itself that is supposed to be inside a CustomizeXGroup control.
        /// </summary>
        /// <returns></returns>
        public static T FntBuildStandardControlField<T>(string varPlaceholder = null, string varDBNm = "", object varValue = null, string varBaseID = "")
        {
            // T needs a public parameterless constructor, or Activator throws.
            var ctrlBuilt = Activator.CreateInstance<T>();

            // The capability checks below are independent, and later ones override earlier ones. A
            // CustomizeXButton first gets StandardGroupBodyField here and then DefaultButton
            // below.
            if (ctrlBuilt is InterBaseControl)
            {
                var ctrlBase = ctrlBuilt as InterBaseControl;
                ctrlBase.Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyField;
                ctrlBase.BaseID = varBaseID;
                ctrlBase.BaseClass = "mts-ctrl";
            }

            if (ctrlBuilt is InterFillControl)
            {
                var ctrlField = ctrlBuilt as InterFillControl;
                ctrlField.DatabaseFieldName = varDBNm;
                // An Entry never receives null. For example, varValue null on an Entry becomes "",
                // while any other fill control gets null unchanged.
                ctrlField.FillControlValue = ctrlField as Entry != null ? (varValue == null ? "" : varValue) : varValue;
            }

            if (ctrlBuilt is CustomizeXTextBox)
            {
                var ctrl = ctrlBuilt as CustomizeXTextBox;
                ctrl.Placeholder = varPlaceholder;
            }

            // Buttons keep the mts-ctrl class and base ID set above; only their theme is replaced.
            if (ctrlBuilt is CustomizeXButton)
            {
                (ctrlBuilt as CustomizeXButton).Theme = ModLibVariable.EnmThemeOption.DefaultButton;
            }

            // Sets the placeholder for any Entry, including types that also matched the
            // CustomizeXTextBox check above; both set the same value.
            if (ctrlBuilt is Entry)
            {
                (ctrlBuilt as Entry).Placeholder = varPlaceholder;
            }

            return ctrlBuilt;
        }

        /// <summary>
        /// The icon and the clear-button flag go to the text box constructor. Everything else is
        /// set through the initializer, with the same theme and class as
        /// FntBuildStandardControlField.
        /// </summary>
        public static CustomizeXTextBox FntBuildFormTextBox(string varPlaceholder = "", string varDBNm = "", string varValue = "", string varIcon = "", string varBaseID = "", bool blnShowClearBtn = true)
        {
            return new CustomizeXTextBox(varIcon, blnShowClearBtn)
            {
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyField,
                Placeholder = varPlaceholder,
                DatabaseFieldName = varDBNm,
                FillControlValue = varValue,
                BaseID = varBaseID,
                BaseClass = "mts-ctrl"
            };
        }

        /// <summary>
        /// Builds a Subtitle-themed title label above an untagged inner panel holding the controls,
        /// both inside an outer panel that carries the table name and base ID. Unlike
        /// FntBuildGroupPanel, no StandardGroup themes are applied to these panels.
        /// </summary>
        public static CustomizeXPanel FntBuildFormGroup(string varGroupNm, IList<View> lstFormControls, string varJsonPostDataTableName = "", string varBaseID = "", string varHeaderBaseID = "")
        {
            // Group Title
            var lblGroupTitle = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Subtitle,
                BaseID = varHeaderBaseID,
                Text = varGroupNm
            };

            // Group Panel
            var pnlGroup = new CustomizeXPanel();
            // Controls are added in list order, and an empty list gives a group with only its
            // title.
            pnlGroup.Children.AddRange(lstFormControls);

            // Group Container
            var pnlContainer = new CustomizeXPanel()
            {
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID,
                Children = {
                    lblGroupTitle, 
                    pnlGroup 
                }
            };

            return pnlContainer;
        }

        /// <summary>
        /// Builds a read-only row of label, separator and value label. The label width is fixed by
        /// setting both MinimumWidthRequest and WidthRequest. The separator is ":" when varLabel is
        /// not "" and a single space otherwise, so a null label still gets ":". The value label
        /// carries DatabaseFieldName and BindFormat for the fill code.
        /// </summary>
        public static CustomizeXPanel FntBuildInfoLabelsAndFields(
            string varLabel, double intLabelWidth = 80, string varDBNm = "", string varValue = "",
            string varJsonPostDataTableName = "",
            string varBaseID = "", string varLabelBaseID = "", string varFieldBaseID = "",
            string varFieldBindFormat = "")
        {
            // Label
            var lblLabel = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyLabel,
                MinimumWidthRequest = intLabelWidth,
                WidthRequest = intLabelWidth,
                BaseID = varLabelBaseID,
                Text = varLabel
            };

            // Seperator
            var lblSeperator = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyLabel,
                Text = varLabel != "" ? ":" : " "
            };

            // Value
            var lblValue = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.StandardGroupBodyField,
                DatabaseFieldName = varDBNm,
                FillControlValue = varValue,
                BaseID = varFieldBaseID,
                BindFormat = varFieldBindFormat
            };

            // Container
            var pnlContainer = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                JsonPostDataTableName = varJsonPostDataTableName,
                BaseID = varBaseID,
                Children =
                {
                    lblLabel,
                    lblSeperator,
                    lblValue
                }
            };

            return pnlContainer;
        }

        /// <summary>
        /// A null or empty child list gives an empty horizontal panel. Otherwise the children are
        /// added in list order.
        /// </summary>
        public static CustomizeXPanel FntBuildHorizontalPanel(string varBaseID = "", List<View> vChild = null)
        {
            CustomizeXPanel result = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                BaseID = varBaseID
            };

            if (vChild != null)
            {
                foreach (View v in vChild)
                {
                    result.Children.Add(v);
                }
            }
            return result;
        }
        #endregion

        #region Other methods
        /// <summary>
        /// Asks the platform's InterDevice implementation whether the named app is installed. The
        /// name is passed through unchanged, in whatever form that implementation expects.
        /// </summary>
        public static bool FntAppsInstalled(string apps)
        {
            return DependencyService.Get<InterDevice>().ApplicationInstalled(apps);
        }

        /// <summary>
        /// Loads and parses a page with AngleSharp. The default loader is what lets OpenAsync fetch
        /// varURL over the network; without it, the document would not be requested.
        /// </summary>
        public static async Task<AngleSharp.Dom.IDocument> FntGetWebPage(string varURL)
        {
            var config = AngleSharp.Configuration.Default.WithDefaultLoader();
            var context = BrowsingContext.New(config);

            return await context.OpenAsync(varURL);
        }

        /// <summary>
        /// Returns the elements matching a CSS selector, in document order. The result may be
        /// empty.
        /// </summary>
        public static IHtmlCollection<IElement> FntSelectTagsOnWebPage(IDocument docToSelect, string varCssSelector)
        {
            return docToSelect.QuerySelectorAll(varCssSelector);
        }

        /// <summary>
        /// The projection is lazy, so TextContent is read only when the result is enumerated. Each
        /// value includes the text of all descendant nodes.
        /// </summary>
        public static IEnumerable<string> FntGetTagValueOnWebPage(IHtmlCollection<IElement> cells)
        {
            return cells.Select(m => m.TextContent);
        }

        /// <summary>
        /// Opens the platform share sheet through Plugin.Share. The message and title are optional.
        /// </summary>
        public async static Task ShareLink(string url, string message = null, string title = null)
        {
            await CrossShare.Current.ShareLink(url, message, title);
        }
        
        /// <summary>
        /// Nearest CustomizeXContentPage above v, starting from its parent, or null when there is
        /// none. This is the same walk as SubFindMainPage, returned instead of written to a ref.
        /// </summary>
        public static CustomizeXContentPage ParentPage(this Element v)
        {
            var vwParent = v.Parent;
            do
            {
                if (vwParent == null) return null;
                if (vwParent is CustomizeXContentPage) return vwParent as CustomizeXContentPage;
                vwParent = vwParent.Parent;
            } while (vwParent != null);
            return null;
        }

        /// <summary>
        /// Nearest Xamarin.Forms NavigationPage above v, or null when there is none. The fully
        /// qualified name in the check avoids confusion with this method's own name.
        /// </summary>
        public static NavigationPage NavigationPage(this Element v)
        {
            var vwParent = v.Parent;
            do
            {
                if (vwParent == null) return null;
                if (vwParent is Xamarin.Forms.NavigationPage) return vwParent as NavigationPage;
                vwParent = vwParent.Parent;
            } while (vwParent != null);
            return null;
        }

        /// <summary>
        /// Loads the session data in one three-request call and stores it globally: the user rows,
        /// the access rights and the language rows. Errors are rethrown with `throw;`, so the
        /// caller sees the original exception and stack trace.
        /// </summary>
        public static async Task SubLoadAllInfo(
            string varTableNameEntry, string varFunctionName, string varClassName,
            CustomizeXPanel pnlUserInfo,
            string charUserID, string charPassword,
            CustomizeXContentPage cpg)
        {
            try
            {
                var lst = new ObservableCollection<JArray>();

                // Requests run in index order. Index 0 fills pnlUserInfo from the caller's table,
                // method and class. Index 1 queries clsObjectMaster.SubAllAccessRightKeySelect
                // with the given credentials and the alias "blnHaveAR,varKeys". Index 2 queries
                // clsLanguage.SubSearchSelect. Each collection holds three entries at these same
                // positions.
                lst = await ModLibPublic.FntGeneralRetrieveData(
                            pgInterface: cpg, ctsToken: cpg.CancelToken, varServiceUrl: "",
                            enmRetrieveDataBehaviour: default(ModLibVariable.EnmRetrieveDataBehaviour),
                            varLoginID: new ObservableCollection<string>(){ "true", null, "true" },
                            varTableName: new ObservableCollection<string>() { varTableNameEntry, "SearchProperty", "SearchProperty" },
                            varTableAlias: new ObservableCollection<string>() { null, "blnHaveAR,varKeys", null },
                            varFieldValue: new ObservableCollection<string>() { null, null, null },
                            varSubMethodNm: new ObservableCollection<string>() { varFunctionName, "SubAllAccessRightKeySelect", "SubSearchSelect" },
                            varClassNm: new ObservableCollection<string>() { varClassName, "MeteorLibrary.clsObjectMaster", "MeteorLibrary.clsLanguage" },
                            varCharUserID: new ObservableCollection<string>() { null, charUserID, null },
                            varCharPassword: new ObservableCollection<string>() { null, charPassword, null },
                            varIntRole: new ObservableCollection<int>() { 0, 0, 0 },
                            varIntDepartment: new ObservableCollection<string>() { null, null, null },
                            varIntPageNum: new ObservableCollection<int>() { 0, 0, 0 },
                            varIntRefresh: new ObservableCollection<int>() { 0, 0, 0 },
                            pnlLayout: new ObservableCollection<Layout<View>[]>() { new Layout<View>[]{pnlUserInfo}, null, null });

                // Results are read by the same index as the requests. Replacing the order above
                // without changing these lines would store the wrong arrays.
                PeldaVia.Public.ModLibVariable.UserInfo = lst[0];
                // True only when the user result has a row and its blnIsAdmin is true. A missing
                // or null value converts to null through bool?, and that gives false.
                PeldaVia.Public.ModLibVariable.IsAdmin = lst[0].Count > 0 && (bool?)lst[0][0]["blnIsAdmin"] == true;
                PeldaVia.Public.ModLibVariable.UserAccessRight = lst[1];
                PeldaVia.Public.ModLibVariable.Language = lst[2];
            }
            catch (Exception ex) { throw; }
        }
        #endregion

        /// <summary>
        /// Returns true when the two enum values share at least one set bit, not only when every
        /// bit of matchTo is set. For example, with input 5 (binary 101), matchTo 4 gives 4 &amp; 5
        /// = 4, so true, and matchTo 2 gives 0, so false.
        /// </summary>
        public static bool FntIsEnumSet(Enum input, Enum matchTo)
        {
            // Convert.ToUInt32 throws OverflowException for negative enum values, so both values
            // must be zero or positive.
            return (Convert.ToUInt32(input) & Convert.ToUInt32(matchTo)) != 0;
        }

        /// <summary>
        /// Holds fixed colours as static readonly fields. Each one is parsed from its hex string
        /// once, the first time the struct's static members are used.
        /// </summary>
        public struct MeteorColor
        {
            public static readonly Color Primary = Color.FromHex("#00BCD4");
            public static readonly Color PrimaryLight = Color.FromHex("#4DD0E1");
            public static readonly Color PrimaryLightFade = Color.FromHex("#E0F7FA");
            public static readonly Color PrimaryDark = Color.FromHex("#0097A7");
            public static readonly Color Info = Color.FromHex("#5BC0DE");
            public static readonly Color Warning = Color.FromHex("#EC971F");
            public static readonly Color Danger = Color.FromHex("#C9302C");
            public static readonly Color Success = Color.FromHex("#449D44");
            public static readonly Color Accent = Color.FromHex("#4DD0E1");
            public static readonly Color WindowBackground = Color.FromHex("#F5F5F5");
            public static readonly Color Gray = Color.FromHex("#9E9E9E");
            public static readonly Color GrayLight = Color.FromHex("#EEE");
            public static readonly Color GrayDark = Color.FromHex("#424242");
        }
    }
}
