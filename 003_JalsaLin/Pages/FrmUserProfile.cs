/*
 * Shows the signed-in user's profile on a two-tab page. The first tab scrolls a read-only details
 * panel and a hidden edit form. The second tab holds an email/password panel that is built the
 * first time that tab is selected. Both panels on the first tab take their values from the shared
 * UserInfo[0] record, matched by each control's DatabaseFieldName. Edit and Cancel swap which of
 * the two panels is visible. Save posts the edit form with the user ID, reloads the user through
 * SubLoadAllInfo and refills the details panel.
 */
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using static JalsaLin.Public.ModProjectPublic;
using static TorroTec.Public.ModGenPub;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;

namespace JalsaLin.Pages
{
    public class FrmUserProfile : CustomizeXContentPage
    {
        #region Declaration
        /// <summary>
        /// Wraps pnlUserProfile so the details and edit panels scroll together; it becomes the view
        /// of the first tab.
        /// </summary>
        private CustomizeXScrollView svPanel;
        private CustomizeXPanel pnlUserProfile;
        /// <summary>
        /// Both this field and pnlUserInfoUpdate are reassigned in the constructor to the panels
        /// returned by FntUserInfoDetails and FntUserInfoUpdate, and those returned panels are what
        /// the handlers toggle.
        /// </summary>
        private CustomizeXPanel pnlUserInfoDetails;
        private CustomizeXPanel pnlUserInfoUpdate;
        private CustomizeXPanel pnlEmailPassword;
        /// <summary>
        /// Produces the content of the "Email &amp; Password" tab on demand, with this page passed
        /// in as its host.
        /// </summary>
        private frmUserEmailPassword ccUserEmailPassword;
        #region List Panels
        /// <summary>
        /// Set as the page Content, so every visible control sits inside one of its tab pages.
        /// </summary>
        public CustomizeXTabControl tctTopTabs;
        /// <summary>
        /// Not placed in the layout here; it supplies the CancelToken for the combo and save
        /// requests and the MessageControl for save errors.
        /// </summary>
        private CustomizeXContentPage
            cpgPersonalInfo;
        #endregion

        /// <summary>
        /// cmbGender uses a fixed two-item JSON list that shows Male/Female and stores M/F. The
        /// state and country combos get their items later in SubCreateStateCountry.
        /// </summary>
        private CustomizeXComboBox
            cmbServiceUrl, cmbGender,
            cmbStateNm, cmbCountryNm;
        private CustomizeXPictureBox picAvatar;


        /// <summary>
        /// Holds hidden labels with the current email, password and service URL, used as the input
        /// panel when the user is reloaded after a save.
        /// </summary>
        private CustomizeXPanel pnlUserInfo;



        #endregion

        #region Constructor
        /// <summary>
        /// The order matters: svPanel and pnlEmailPassword must exist before SubInsertTab adds them
        /// as tab views, and the details panel must exist before SubRetrieveData fills it.
        /// </summary>
        public FrmUserProfile()
        {
            #region Declaration
            pnlUserProfile = new CustomizeXPanel();
            //============================================================================//
            pnlUserInfoDetails = new CustomizeXPanel();
            pnlUserInfoUpdate = new CustomizeXPanel
            {
                JsonPostDataTableName = "InsertUpdate"
            };
            //============================================================================//
            picAvatar = new CustomizeXPictureBox
            {
                Aspect = Aspect.AspectFill,
                Source = ImageSource.FromFile("avatar.png"),
                WidthRequest = 150,
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center

            };
            //============================================================================//
            pnlEmailPassword = new CustomizeXPanel();
            ccUserEmailPassword = new frmUserEmailPassword();
            //============================================================================//
            tctTopTabs = new CustomizeXTabControl
            {
                Theme = EnmThemeOption.ContentPageBackground
            };

            #region cpg
            cpgPersonalInfo = new CustomizeXContentPage();
            #endregion
            //============================================================================//
            cmbServiceUrl = new CustomizeXComboBox
            {
                DatabaseFieldName = "varWSUrl"
            };
            // Bound to charGender, the same key SubRetrieveData reads, so the edit form preselects
            // M or F from UserInfo.
            cmbGender = new CustomizeXComboBox
            {
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BaseID = "cmbGender",
                DatabaseFieldName = "charGender",
                DisplayMember = "varDM",
                ValueMember = "varVM",
                ItemSourceJSon = JArray.Parse("[{'varDM': 'Male', 'varVM': 'M'}, {'varDM': 'Female', 'varVM': 'F'}]")
            };
            // Bound to intStateID. The item list arrives asynchronously, so the selection can only
            // match once SubCreateStateCountry has set ItemSourceJSon.
            cmbStateNm = new CustomizeXComboBox
            {
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BaseID = "cmbStateNm",
                DatabaseFieldName = "intStateID",
                TabSkip = true,
                TabStop = true
            };

            cmbCountryNm = new CustomizeXComboBox
            {
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BaseID = "cmbCountryNm",
                DatabaseFieldName = "intCountryID",
                TabSkip = true,
                TabStop = true
            };
            //============================================================================//
            pnlUserInfo = new CustomizeXPanel()
            {
                BaseID = "pnlUserInfo",
                JsonPostDataTableName = "SearchProperty"
            };

            // Reads UserInfo[0] outside any try/catch, so page construction needs a first UserInfo
            // entry with charEmail present.
            pnlUserInfo.Children.Add(new CustomizeXLabel { DatabaseFieldName = "charEmail", FillControlValue = UserInfo[0]["charEmail"].ToString() });
            // The labels take the password and URL values at construction time; later changes to
            // charPassword or varServiceUrl do not update them.
            pnlUserInfo.Children.Add(new CustomizeXLabel { DatabaseFieldName = "charPassword", FillControlValue = charPassword });
            pnlUserInfo.Children.Add(new CustomizeXLabel { DatabaseFieldName = "varWSUrl", FillControlValue = varServiceUrl });
            //============================================================================//
            #endregion

            #region Property & Event
            Title = "User Profile";

            // Must be created before SubInsertTab runs, because the first tab page is built from
            // svPanel.
            svPanel = new CustomizeXScrollView
            {
                Content = pnlUserProfile
            };

            // Subscribed before tabs are added, so the handler also sees tab changes raised while
            // the pages are being inserted.
            tctTopTabs.TabPageChanged += TctTopTabs_TabPageChanged;
            #endregion

            SubInsertTab();

            // FntUserInfoUpdate also starts the asynchronous state/country load. The constructor
            // does not wait for it.
            pnlUserInfoDetails = FntUserInfoDetails();
            pnlUserInfoUpdate = FntUserInfoUpdate();

            // Both panels share one stack and only one is visible at a time.
            pnlUserProfile.Children.Add(pnlUserInfoDetails);
            pnlUserProfile.Children.Add(pnlUserInfoUpdate);

            // Starts in read-only mode; BtnEdit_Clicked and BtnCancel_Clicked swap this flag with
            // the details panel's.
            pnlUserInfoUpdate.IsVisible = false;

            Content = tctTopTabs;

            #region Handle Data
            // Any failure while filling is shown as a warning message rather than stopping page
            // creation.
            SubRetrieveData();
            #endregion
        }
        #endregion

        /// <summary>
        /// Builds the read-only view as grouped label rows keyed by UserInfo field names. Gender
        /// binds to charGenders, the display text that SubRetrieveData derives, not to the stored
        /// M/F code. The device rows are filled separately with values from the running device.
        /// </summary>
        public CustomizeXPanel FntUserInfoDetails()
        {
            CustomizeXButton btnEdit = FntBuildStandardControlField<CustomizeXButton>(null, "", "Edit", "btnEdit");
            btnEdit.VerticalOptions = LayoutOptions.End;
            btnEdit.TabSkip = true;
            btnEdit.Theme = EnmThemeOption.Solid;

            CustomizeXPanel pnlDetails = new CustomizeXPanel
            {
                Children =
                {
                    FntBuildGroupPanel(
                        "Personal Details",
                        FntBuildGroupBodyPanel(new List<View>
                        {
                            FntBuildInfoLabelsAndFields("Name", 80,"varUserNm"),
                            FntBuildInfoLabelsAndFields("Email",80,"charEmail"),
                            FntBuildInfoLabelsAndFields("I/C No.",80,"charICNo"),
                            FntBuildInfoLabelsAndFields("Gender",80,"charGenders"),
                            FntBuildInfoLabelsAndFields("Mobile Phone",80,"charMobilePhone"),
                            FntBuildInfoLabelsAndFields("User Type",80,"varUserType"),
                            FntBuildInfoLabelsAndFields("Company Name",80,"varCompanyNm"),
                            FntBuildInfoLabelsAndFields("Access Group",80,"varAccessGrp"),
                            FntBuildInfoLabelsAndFields("Status",80,"varStatus")
                        }),
                        null, "pnlUserProfileDetails"),

                    FntBuildGroupPanel(
                        "Address",
                        FntBuildGroupBodyPanel(new List<View>
                        {
                            FntBuildInfoLabelsAndFields("Address 1",80,"varAddr1"),
                            FntBuildInfoLabelsAndFields("Address 2",80,"varAddr2"),
                            FntBuildInfoLabelsAndFields("Address 3",80,"varAddr3"),
                            FntBuildInfoLabelsAndFields("Post Code",80,"charPostCode"),
                            FntBuildInfoLabelsAndFields("City Phone",80,"varCity")
                        }),
                        null, "pnlUserProfileAddress"),

                    FntBuildGroupPanel(
                        "Device Information",
                        FntBuildGroupBodyPanel(new List<View>
                        {
                            FntBuildInfoLabelsAndFields("Device ID",90,"varDeviceID"),
                            FntBuildInfoLabelsAndFields("Device Model",90,"varDeviceModel")
                        }),
                        null, "pnlUserProfileDevice"),

                    FntBuildGroupBodyPanel(new List<View>
                    {
                        btnEdit
                    })
                },
                BaseID = "pnlDetails"
            };

            // The click is routed through a lambda so the handler also receives the panel it was
            // built with.
            btnEdit.Clicked += (sender, e) => BtnEdit_Clicked(sender, e, pnlDetails);

            return pnlDetails;
        }

        /// <summary>
        /// Builds the edit form, whose field names match UserInfo keys so SubFillControl can
        /// prefill it. It starts loading the state and country lists and wires Save and Cancel to
        /// the returned panel.
        /// </summary>
        public CustomizeXPanel FntUserInfoUpdate()
        {
            CustomizeXButton btnCancel = FntBuildStandardControlField<CustomizeXButton>(null, "", "Cancel", "btnCancel");
            CustomizeXButton btnSave = FntBuildStandardControlField<CustomizeXButton>(null, "", "Save", "btnSave");


            // Each combo is wrapped in an icon row that starts visible, because true is passed for
            // blnIsVisible.
            CustomizeXPanel pnlGender = FntGenerateComboBoxRow(FontAwesome.FAVenusMars, cmbGender, true);
            CustomizeXPanel pnlState = FntGenerateComboBoxRow(FontAwesome.FAFlag, cmbStateNm, true);
            CustomizeXPanel pnlCountry = FntGenerateComboBoxRow(FontAwesome.FAGlobe, cmbCountryNm, true);

            CustomizeXPanel pnlInfo = FntBuildGroupPanel("Edit User Profile", FntBuildGroupBodyPanel(new List<View>
            {
                FntBuildFormGroup("Personal Information", new List<View>
                {
                    FntBuildFormTextBox("Full Name", "varUserNm", "", FontAwesome.FAUser, "txtBillingUserNm", true),
                    pnlGender
                }),

                FntBuildFormGroup("Contacts", new List<View>
                {
                    FntBuildFormTextBox("Mobile Phone", "charMobilePhone", "", FontAwesome.FAMobilePhone, "txtBillMobileTelephone", true)
                }),

                FntBuildFormGroup("Address", new List<View>
                {
                    FntBuildFormTextBox("Address Line 1", "varAddr1", "", FontAwesome.FAHome, "txtBillAddr1", true),
                    FntBuildFormTextBox("Address Line 2", "varAddr2", "", FontAwesome.FAHome, "txtBillAddr2", true),
                    FntBuildFormTextBox("Address Line 3", "varAddr3", "", FontAwesome.FAHome, "txtBillAddr3", true),
                    FntBuildHorizontalPanel("", new List<View>{
                        FntBuildFormTextBox("Post Code", "charPostCode", "", FontAwesome.FAEnvelope, "txtBillPostCode", true),
                        FntBuildFormTextBox("City", "varCity", "", FontAwesome.FAMapMarker, "txtBillCityNm", true)
                    }),
                    pnlState,
                    pnlCountry
                }),
                FntBuildHorizontalPanel("", new List<View>
                {
                    btnCancel,
                    btnSave
                })
            }, "InsertUpdate"));

            // Runs as async void without being awaited: the form is prefilled only after both
            // combo sources arrive, so state and country IDs can be matched to list entries.
            SubCreateStateCountry(cmbStateNm, cmbCountryNm, pnlInfo);

            btnCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnSave.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnCancel.TabSkip = true;
            btnSave.TabSkip = true;
            btnCancel.Theme = EnmThemeOption.Remove;
            btnSave.Theme = EnmThemeOption.Save;

            // Save receives pnlInfo so that exactly this form's values are posted.
            btnSave.Clicked += (sender, e) => BtnSave_Clicked(sender, e, pnlInfo);

            btnCancel.Clicked += (sender, e) => BtnCancel_Clicked(sender, e, pnlInfo);

            return pnlInfo;
        }

        #region Sub Procedure
        /// <summary>
        /// The order of the list fixes the tab order: Personal Info first, then Email &amp;
        /// Password. Derived pages can override this to change the tabs.
        /// </summary>
        protected virtual void SubInsertTab()
        {
            tctTopTabs.TabPages.AddRange(new List<CustomizeXTabPagesCollection>
            {
                new CustomizeXTabPagesCollection(svPanel, EnmTabControlSwipeBehaviour.Default, "Personal Info", true),
                new CustomizeXTabPagesCollection(pnlEmailPassword, EnmTabControlSwipeBehaviour.Default, "Email & Password", true)
            });
        }

        /// <summary>
        /// Adds a readable gender to the shared UserInfo[0] and fills the details panel from it. It
        /// then overwrites the device labels with values read from the device, not from UserInfo.
        /// </summary>
        private void SubRetrieveData(params Layout<View>[] arrControl)
        {
            try
            {
                var userInfo = UserInfo;

                // Example: charGender "F" sets charGenders to "Female". Any other value leaves
                // charGenders as it was, which may be absent or left over from an earlier call.
                if (userInfo[0]["charGender"].ToString() == "M")
                {
                    userInfo[0]["charGenders"] = "Male";
                }
                else if (userInfo[0]["charGender"].ToString() == "F")
                {
                    userInfo[0]["charGenders"] = "Female";
                }

                // Fills only the details panel; the edit form is filled separately once its combo
                // sources have loaded.
                SubFillControl((JObject)userInfo[0], fillControl: pnlUserInfoDetails);

                ((CustomizeXLabel)pnlUserInfoDetails.FntFindMeteorControl("varDeviceID")).FillControlValue = FntRetrieveDeviceID();
                ((CustomizeXLabel)pnlUserInfoDetails.FntFindMeteorControl("varDeviceModel")).FillControlValue = FntRetrieveDeviceMode();
            }
            catch (Exception ex)
            {
                // Errors are shown through the page's own MessageControl.
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Error, true);
            }
        }

        /// <summary>
        /// Builds the email/password panel lazily. The Children.Count check makes sure it is
        /// generated only the first time that tab is selected, so switching back and forth adds no
        /// duplicates.
        /// </summary>
        protected virtual void TctTopTabs_TabPageChanged(object sender, TabPageChangedEventArgs e)
        {
            try
            {
                if (e.CurrentTabPageCollection.View == pnlEmailPassword && pnlEmailPassword.Children.Count == 0)
                {
                    pnlEmailPassword.Children.Add(SubUserEmailPassword());
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Error, true);
            }
        }

        /// <summary>
        /// Override point for subclasses that need a different email/password panel.
        /// </summary>
        protected virtual CustomizeXPanel SubUserEmailPassword()
        {
            return ccUserEmailPassword.FntGenerateControl(this);
        }
        #endregion


        #region Function
        /// <summary>
        /// Loads the state and country tables one after the other, assigns the first array of each
        /// result as combo items, then fills the given panel from UserInfo[0]. An empty result
        /// collection makes the indexing throw.
        /// </summary>
        private async void SubCreateStateCountry(CustomizeXComboBox cmbStateNm, CustomizeXComboBox cmbCountryNm, CustomizeXPanel pnl)
        {
            // The two requests are awaited in sequence, so the country load starts only after the
            // state load has finished.
            ObservableCollection<JArray> jStateData = await FntRetrieveComboBoxSource(ServiceUrl, cpgPersonalInfo, cpgPersonalInfo.CancelToken, false, "Adm_StateTbl");
            ObservableCollection<JArray> jCountryData = await FntRetrieveComboBoxSource(ServiceUrl, cpgPersonalInfo, cpgPersonalInfo.CancelToken, false, "Adm_CountryTbl");

            cmbStateNm.ItemSourceJSon = jStateData[0];
            cmbCountryNm.ItemSourceJSon = jCountryData[0];

            // Refills after the items are set, so the stored intStateID and intCountryID can
            // select existing entries.
            SubFillControl((JObject)UserInfo[0], fillControl: pnl);
        }

        /// <summary>
        /// Puts a combo inside a white container, adds an icon through FntGenerateStandardField and
        /// sets the row's initial visibility. blnIsVisible defaults to false, but every call in
        /// this class passes true.
        /// </summary>
        private CustomizeXPanel FntGenerateComboBoxRow(string varIcon, CustomizeXComboBox cmbCtrl, bool blnIsVisible = false)
        {
            CustomizeXPanel pnlBorder = new CustomizeXPanel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                Padding = 0,
                Children =
                {
                    cmbCtrl
                }
            };

            cmbCtrl.HorizontalOptions = LayoutOptions.FillAndExpand;
            cmbCtrl.VerticalOptions = LayoutOptions.CenterAndExpand;

            // Only Android gets the thin gray border around the combo; other platforms keep the
            // plain white container.
            Device.OnPlatform(Android: () =>
            {
                pnlBorder.BorderColor = MeteorColor.Gray;
                pnlBorder.BorderWidth = 1;
                pnlBorder.BorderRadius = 1;
            });

            var pnlRow = FntGenerateStandardField(varIcon, new List<View>
            {
                pnlBorder
            });

            pnlRow.Spacing = 10;
            pnlRow.IsVisible = blnIsVisible;

            // Every row built here reapplies FillAndExpand whenever its visibility changes.
            pnlRow.PropertyChanged += PnlCmb_PropertyChanged;

            return pnlRow;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Reacts only to IsVisible changes, resetting the sender's horizontal layout so the row
        /// fills the width again.
        /// </summary>
        private void PnlCmb_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vCtrl = sender as View;

            if (e.PropertyName == "IsVisible")
            {
                vCtrl.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
        }

        /// <summary>
        /// Switches to edit mode. The form already holds values from SubCreateStateCountry's fill
        /// or from earlier edits.
        /// </summary>
        private void BtnEdit_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            pnlUserInfoUpdate.IsVisible = true;
            pnlUserInfoDetails.IsVisible = false;
        }

        /// <summary>
        /// Only hides the form; unsaved edits stay in its controls and reappear on the next Edit.
        /// </summary>
        private void BtnCancel_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            pnlUserInfoUpdate.IsVisible = false;
            pnlUserInfoDetails.IsVisible = true;
        }

        /// <summary>
        /// Saves the edited profile, then reloads the user and returns to the details view. On any
        /// exception the edit form stays open and the error goes to cpgPersonalInfo's
        /// MessageControl.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            try
            {
                // Removes any intUserID label from an earlier save before adding a new one, so
                // repeated saves keep a single hidden ID label in the form.
                pnl.Children.Remove(pnl.FntFindControlByID("lblUserIDUpdate"));
                pnl.Children.Add(new CustomizeXLabel
                {
                    BaseID = "lblUserIDUpdate",
                    DatabaseFieldName = "intUserID",
                    FillControlValue = UserInfo[0]["intUserID"].ToString(),
                    IsVisible = false
                });

                // A second panel that sends the user ID under the SearchProperty table name next
                // to the form's InsertUpdate data.
                CustomizeXPanel pnlSearch = new CustomizeXPanel
                {
                    JsonPostDataTableName = "SearchProperty",
                    Children =
                    {
                        new CustomizeXLabel
                        {
                            DatabaseFieldName = "intUserID",
                            FillControlValue = UserInfo[0]["intUserID"].ToString()
                        }
                    }
                };

                // Each collection holds a single entry, lined up by position to describe one
                // request, and it posts both pnl and pnlSearch.
                await FntGeneralRetrieveData(
                              cpgPersonalInfo,
                              cpgPersonalInfo.CancelToken,
                              "",
                              default(EnmRetrieveDataBehaviour),
                              new ObservableCollection<string> { UserInfo[0]["intUserID"].ToString() },
                              new ObservableCollection<string> { "InsertUpdate" },
                              new ObservableCollection<string> { null },
                              new ObservableCollection<string> { null },
                              new ObservableCollection<string> { "SubForPersonalInfoUpdate" },
                              new ObservableCollection<string> { "MeteorGeneral.clsMasUser" },
                              new ObservableCollection<string> { null },
                              new ObservableCollection<string> { null },
                              new ObservableCollection<int> { 3 },
                              new ObservableCollection<string> { null },
                              new ObservableCollection<int> { 0 },
                              new ObservableCollection<int> { 0 },
                              new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnl, pnlSearch } },
                              new ObservableCollection<InterListing[]> { null },
                              null,
                              null);

                var strCharUserID = UserInfo[0]["charUserID"].ToString();
                var strEmail = UserInfo[0]["charEmail"].ToString();

                await TorroTec.Public.ModGenPub.SubLoadAllInfo(
                    strCharUserID == strEmail ? "SearchProperty" : "InsertUpdate",
                    strCharUserID == strEmail ? "SubForEmailPwdLoginSelect" : "SubUserByIDAndPasswordSelect",
                    strCharUserID == strEmail ? "MeteorGeneral.clsMasUser" : "MeteorLibrary.clsUser",
                    pnlUserInfo, strCharUserID, charPassword, this);

                // Reached only after both awaits complete without an exception, so a failed save
                // keeps the edit form visible.
                pnlUserInfoUpdate.IsVisible = false;
                pnlUserInfoDetails.IsVisible = true;

                // Refills the details panel from UserInfo after the reload, which also recomputes
                // charGenders.
                SubRetrieveData();
            }
            catch (Exception ex)
            {
                // Unlike SubRetrieveData and the tab handler, save errors go to cpgPersonalInfo's
                // MessageControl rather than the page's own.
                cpgPersonalInfo.MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Error, true);
            }
        }
        #endregion
    }
}
