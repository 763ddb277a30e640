/*
 * A settings page that lays out grouped rows for language, notifications, offline data and theme,
 * and keeps their values as one JSON row in the local SQLite "Setting" table. The row is keyed by
 * the column SQLiteFieldName holding SQLiteSettingName. When the page appears, it first fetches
 * the language list from the service and only then restores the saved row into the controls; if no
 * row exists, it saves the current defaults without a message. The Save toolbar item replaces the
 * row and then, for admins, applies the selected theme to this page and several other open pages.
 * The init, load, save and panel-building methods are virtual so subclasses can change them.
 */
using System;
using Xamarin.Forms;
using TorroTec.CustomControl;
using PeldaVia.Interface;
using PeldaVia.Class;
using System.Collections.ObjectModel;
using TorroTec.Public;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;
using JalsaLin.Public;

namespace JalsaLin.Pages {
    public class FrmSetting : CustomizeXContentPage {
        /// <summary>
        /// Turned off only while SubLoadData writes the first default row, so that automatic save
        /// shows no success message; it is set back to true right after.
        /// </summary>
        private bool blnShowSaveSuccessMessage;
        /// <summary>
        /// Kept as a field because its items arrive later, in AutoLoadComboBox, after the panel has
        /// already been built; its value is stored under "intLanguageID".
        /// </summary>
        private CustomizeXComboBox cmbLanguage;

        /// <summary>
        /// Column name and value that select this page's row in the Setting table; the pair is also
        /// written as the first property of the saved JSON.
        /// </summary>
        protected string SQLiteFieldName { get; set; }
        protected string SQLiteSettingName { get; set; }

        /// <summary>
        /// The order matters: cmbLanguage must exist before FntGenerateMainPanel places it, and
        /// SubInitProperties runs before the panel is built. SubInitProperties is virtual and
        /// called here, so an override runs before any derived-class constructor body.
        /// </summary>
        public FrmSetting() {
            cmbLanguage = new CustomizeXComboBox { DatabaseFieldName = "intLanguageID", WidthRequest = 150 };
            SQLiteFieldName = "varSettingNm";
            blnShowSaveSuccessMessage = true;
            SubInitProperties();
            Content = new CustomizeXScrollView { Content = FntGenerateMainPanel() };
            var tbiSave = new ToolbarItem { Text = "Save" };
            tbiSave.Clicked += TbiSave_Clicked;
            ToolbarItems.Add(tbiSave);
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Saved values are restored only after the language items have been assigned, so the
            // stored language id has items to match.
            AutoLoadComboBox(() => {
                SubLoadData();
            });
        }

        protected virtual void SubInitProperties() {
            Title = "Setting";

            SQLiteSettingName = "JalsaLin";
        }

        /// <summary>
        /// Because this is async void, every failure must be handled here; if the fetch throws, the
        /// warning is shown and AcAfterLoadAllComboBox never runs, so saved settings are not loaded
        /// on that appearance.
        /// </summary>
        private async void AutoLoadComboBox(Action AcAfterLoadAllComboBox) {
            try {
                var jLanguageData = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_LanguageTbl", "", "", "", "", "");
                // Only the first element of the returned source is used as the item list.
                cmbLanguage.ItemSourceJSon = jLanguageData[0];

                AcAfterLoadAllComboBox();
            } catch (Exception ex) {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.ErrorShow);
            }
        }

        /// <summary>
        /// The row is saved before the theme is applied; SubUpdateTheme reads the combo box
        /// directly, not the saved row.
        /// </summary>
        protected virtual void TbiSave_Clicked(object sender, EventArgs e) {
            SubSaveData();
            SubUpdateTheme();
        }

        /// <summary>
        /// Non-admins return here, although SubSaveData has already stored their intThemeID value.
        /// The theme combo box is found by its BaseID "cmbThemeID", and the selected item's
        /// intThemeID is loaded. Any exception, for example with no usable selection, is shown with
        /// the "Unable to update theme" prefix instead of being thrown.
        /// </summary>
        protected virtual void SubUpdateTheme() {
            try {
                if(!ModLibVariable.IsAdmin) {
                    return;
                }

                var cmbTheme = (Content as InterContainerControl).FntFindControlByID("cmbThemeID") as CustomizeXComboBox;

                ModGenPub.SubLoadTheme((int)cmbTheme.ItemSourceJSon[cmbTheme.SelectedIndex]["intThemeID"]);

                ModGenPub.SubResetTheme(this);
                // The root page's master, the user profile's current page and the login page are
                // reset as well, so the new theme shows outside this page too.
                ModGenPub.SubResetTheme(ModProjectVariable.frmRootLoad.Master as InterPage);
                ModGenPub.SubResetTheme(ModProjectVariable.frmRootLoad.frmUserProfile.CurrentPage as InterPage);
                ModGenPub.SubResetTheme(ModProjectVariable.frmLoginLoad);
            } catch (Exception ex) {
                MessageControl.SubSetMessage("Warning", "Unable to update theme: " + ex.Message, ModLibVariable.EnmMessageType.ErrorShow);
            }
        }

        /// <summary>
        /// The row is replaced, not updated: rows matching the key are deleted first, then a new
        /// row is inserted with the values read from every fill control under Content.
        /// </summary>
        protected virtual void SubSaveData() {
            try {
                ModLibVariable.SQLiteDatabase.SubProcessData(
                    ModLibVariable.EnmQueryType.Delete, "Setting", null, new ObservableCollection<string> { SQLiteFieldName }, new ObservableCollection<object> { SQLiteSettingName });

                ObservableCollection<View> aryView = (Content as InterContainerControl).FntFindControl<InterFillControl>();

                // Starts the JSON with the key pair, e.g. {"varSettingNm":"JalsaLin"}, so the row
                // can be selected again by that field.
                JObject jsoInsertingData = new JObject {
                        {
                            SQLiteFieldName, SQLiteSettingName
                        }
                    };

                foreach (var objFillControl in aryView) {
                    var ctrlFillControl = objFillControl as InterFillControl;

                    // Only controls with a non-null, non-empty DatabaseFieldName are stored; all
                    // others are skipped.
                    if(ctrlFillControl.DatabaseFieldName != "" && ctrlFillControl.DatabaseFieldName != null) {
                        // Serializing and then deserializing turns any value into a JToken, e.g.
                        // an unchecked box becomes JSON false and the combo becomes its value.
                        // JObject.Add throws on a duplicate name, so two controls sharing a
                        // DatabaseFieldName end in the warning below and no insert.
                        jsoInsertingData.Add(ctrlFillControl.DatabaseFieldName, JsonConvert.DeserializeObject<JToken>(JsonConvert.SerializeObject(ctrlFillControl.FillControlValue)));
                    }
                }

                // Inserts the whole object as text, e.g.
                // {"varSettingNm":"JalsaLin","intLanguageID":1,"blnMainNtf":false,...}.
                ModLibVariable.SQLiteDatabase.SubProcessData(
                    ModLibVariable.EnmQueryType.Insert, "Setting", jsoInsertingData.ToString());

                if (blnShowSaveSuccessMessage) {
                    MessageControl.SubSetMessage("Saved!", "Setting Saved Successfully!", ModLibVariable.EnmMessageType.InformationSave);
                }
            } catch (Exception ex) {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.ErrorShow);
            }
        }

        /// <summary>
        /// Reads the row for this page's key. Only the first match is used; with none, the current
        /// control defaults are saved silently so a row exists from then on.
        /// </summary>
        protected virtual void SubLoadData() {
            try {
                var lstDBModel = ModLibVariable.SQLiteDatabase.SubProcessData(
                    ModLibVariable.EnmQueryType.Select, "Setting", null, new ObservableCollection<string> { SQLiteFieldName }, new ObservableCollection<object> { SQLiteSettingName });

                if (lstDBModel.Count > 0) {
                    // Parses the stored JSON and fills the controls under Content from it.
                    ModLibPublic.SubFillControl(JObject.Parse(lstDBModel[0].varJsonData), null, null, Content);
                } else {
                    blnShowSaveSuccessMessage = false;
                    SubSaveData();
                    blnShowSaveSuccessMessage = true;
                }
            } catch (Exception ex) {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.ErrorShow);
            }
        }

        /// <summary>
        /// Builds four groups, each a titled header over rows of icon, label and control. Each
        /// control's DatabaseFieldName decides the JSON property it saves to. The theme list is
        /// read once here, synchronously, from cached OfflineData rows whose varOfflineNm matches
        /// the given key. Each row's varJsonData is parsed and collected into one JArray; with no
        /// cached rows the combo box has no items.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel() {
            CustomizeXButton btnClearOfflineData = new CustomizeXButton {
                Text = "Clear",
                Theme = ModLibVariable.EnmThemeOption.Danger,
                FontSize = 14,
                HeightRequest = 40,
            };
            btnClearOfflineData.Clicked += BtnClearOfflineData_Clicked;

            var pnlMain = new CustomizeXPanel {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 0,
                BaseID = "pnlMain",

                Children = { 
                    FntGenerateGroupPanel("Language", new CustomizeXPanel {
                        BaseID = "pnlLanguage",
                        Theme = ModLibVariable.EnmThemeOption.Primary,
                        Children = {
                            FntGenerateGroupRow(FontAwesome.FALanguage, "Current Language", cmbLanguage),
                        }
                   }),
                    FntGenerateGroupPanel("Notification", new CustomizeXPanel {
                        BaseID = "pnlNotification",
                        Theme = ModLibVariable.EnmThemeOption.Primary,
                        Children = {
                            FntGenerateGroupRow(FontAwesome.FACommentsO, "Main Notification", new CustomizeXCheckBox { 
                                DatabaseFieldName = "blnMainNtf", 
                                FillControlValue = false
                            }),
                            FntGenerateGroupRow(FontAwesome.FACommentO, "Subscription Notification", new CustomizeXCheckBox { 
                                DatabaseFieldName = "blnSubNtf",
                                FillControlValue = false
                            }),
                        }
                   }),
                    FntGenerateGroupPanel("Offline Data", new CustomizeXPanel {
                        BaseID = "pnlOfflineData",
                        Theme = ModLibVariable.EnmThemeOption.Primary,
                        Children = {
                            FntGenerateGroupRow(FontAwesome.FADatabase, "Always Online", new CustomizeXCheckBox {
                                DatabaseFieldName = "blnIsAlwaysOnline",
                                FillControlValue = false,
                            }),
                            FntGenerateGroupRow(FontAwesome.FAEraser, "Clear Offline Data", btnClearOfflineData), 
                        }
                   }),
                    FntGenerateGroupPanel("Theme", new CustomizeXPanel {
                        BaseID = "pnlTheme",
                        Theme = ModLibVariable.EnmThemeOption.Primary,
                        Children = {
                            FntGenerateGroupRow(FontAwesome.FAPaintBrush, "Selected Theme", new CustomizeXComboBox { 
                                BaseID = "cmbThemeID", 
                                WidthRequest = 150,
                                HorizontalTextAlignment = TextAlignment.Center,
                                DisplayMember = "varThemeNm",
                                ValueMember = "intThemeID",
                                DatabaseFieldName = "intThemeID",
                                ItemSourceJSon = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "OfflineData", null, new ObservableCollection<string> { "varOfflineNm" }, new ObservableCollection<object> { "MeteorGeneral.clsTheme.SubSearchSelect" })
                                    .Select(item => JObject.Parse(item.varJsonData))
                                    .Aggregate(new JArray(), (jarr, json) => { jarr.Add(json); return jarr; }),
                            }),
                            FntGenerateGroupRow(FontAwesome.FAPaintBrush, "Show Theme Designer", new CustomizeXButton {
                                Text = "Open(Admin Only)",
                                IsEnabled = ModLibVariable.IsAdmin,
                                Theme = ModLibVariable.EnmThemeOption.Danger,
                                TabSkip = true,
                                HeightRequest = 40,
                                ActionOnClicked = (sender, uelArgs) => {
                                    // IsEnabled was set from IsAdmin when the panel was built, so
                                    // a later change of admin state does not affect this button.
                                    ThemeEditor.IsVisible = true;
                                },
                            }),
                        }
                   })
                }
            };

            return pnlMain;
        }

        /// <summary>
        /// After confirmation, deletes every OfflineData row with no filter. That includes the
        /// cached theme list that FntGenerateMainPanel reads, so a page built afterwards has no
        /// theme items until the cache is filled again.
        /// </summary>
        private void BtnClearOfflineData_Clicked(object sender, EventArgs e) {
            SubShowDialog("Clear Offline Data?", "Are you sure you want to clear all offline data?", "Clear", "Cancel", () => {
                ModLibVariable.SQLiteDatabase.SubProcessData(
                    ModLibVariable.EnmQueryType.Delete, "OfflineData");
            });
        }

        /// <summary>
        /// Changes the passed panel: it appends the group CSS-like class and sets the Primary
        /// theme. It returns a vertical stack with a full-width accent header bar holding the title
        /// label above that panel.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateGroupPanel(string varGroupTitle, CustomizeXPanel pnlContent) {
            pnlContent.BaseClass += " mts-setting-group-pnl";
            pnlContent.Theme = ModLibVariable.EnmThemeOption.Primary;

            var pnlMainStack = new CustomizeXPanel {
                Spacing = 0,
                Children = {
                    new CustomizeXPanel {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = ModGenPub.MeteorColor.PrimaryLight,
                        Theme = ModLibVariable.EnmThemeOption.Accent,
                        Children = {
                            new CustomizeXLabel {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                TextColor = Color.White,
                                BaseID = "lblTitle",
                                BaseClass = "mts-setting-group",
                                FillControlValue = varGroupTitle,
                                Theme = ModLibVariable.EnmThemeOption.PlainText,
                            }
                        },
                    },
                    pnlContent
                }
            };

            return pnlMainStack;
        }

        /// <summary>
        /// Changes the passed control: it is pushed to the right edge with EndAndExpand and centred
        /// vertically. If it is an InterBaseControl, any theme set on it before, such as Danger on
        /// the buttons, is replaced with Light.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateGroupRow(string varAweSomeText, string varLabel, View ctrlView) {
            ctrlView.HorizontalOptions = LayoutOptions.EndAndExpand;
            ctrlView.VerticalOptions = LayoutOptions.Center;

            if(ctrlView is InterBaseControl) {
                (ctrlView as InterBaseControl).Theme = ModLibVariable.EnmThemeOption.Light;
            }

            // Row layout: a left-aligned pair of icon and caption, followed by the control.
            var pnlMainStack = new CustomizeXPanel {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BaseClass = " mts-setting-group-row",

                Children = {
                    new CustomizeXPanel {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Children = {
                            new CustomizeXLabel {
                                // The icon glyph text renders as an icon only because the
                                // FontAwesome font family is applied.
                                FontFamily = FontAwesome.FontFamily,
                                Text = varAweSomeText,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                Theme = ModLibVariable.EnmThemeOption.IconLight,
                            },
                            new CustomizeXLabel {
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                FillControlValue = varLabel,
                                Theme = ModLibVariable.EnmThemeOption.plainLight,
                            },
                        }
                    },
                    ctrlView
                }
            };

            return pnlMainStack;
        }
    }
}
