/*
 * Shows one company's profile as read-only rows of captions and values, filled from a server
 * record. The constructor builds a scroll view around one panel with a row per profile field.
 * State and country rows pair a visible name label with a hidden, disabled combo box bound to the
 * ID field. Each time the page appears, it attaches selection handlers, loads the state and
 * country combo sources and then retrieves and fills the profile. The handlers translate a
 * selected ID into its display name. Failures are caught and shown as warning messages.
 */
namespace JalsaLin.Pages {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Xamarin.Forms;
    using Newtonsoft.Json.Linq;
    using PeldaVia.Class;
    using PeldaVia.Public;
    using PeldaVia.Interface;
    using static PeldaVia.Public.ModLibVariable;
    using TorroTec.CustomControl;

    class frmCompanyProfile : CustomizeXContentPage {

        /// <summary>
        /// Stacks one horizontal row per profile field: a caption, a colon and a value view.
        /// </summary>
        private class pnlCompanyProfileAddress : CustomizeXPanel {
            /// <summary>
            /// The combo boxes and name labels come from the outer page, which keeps references to
            /// them for its handlers and data loads.
            /// </summary>
            public pnlCompanyProfileAddress(CustomizeXComboBox cmbStateNm, CustomizeXComboBox cmbCountryNm, CustomizeXLabel lblStateName, CustomizeXLabel lblCountryName) {
                base.HorizontalOptions = LayoutOptions.FillAndExpand;
                base.Theme = EnmThemeOption.LightGreen;

                // These two arrays are parallel: index i pairs a caption with the field it shows,
                // so both must keep the same length and order (index 8 pairs "State" with
                // "intStateID").
                string[] varHeader = new string[] { "Reg No.", "GSTID", "Database", "Phone", "Fax", "Address", "Post Code", "City", "State", "Country", "Email", "Website" };
                string[] varFieldNm = new string[] { "charRegistrationNo", "varTax", "charDataBaseNm", "varOfficePhone", "varOfficeFax", "varAddr", "charPostCode", "varCity", "intStateID", "intCountryID", "varOfficeEmail", "varWebsite" };
                for (int i = 0;i< varHeader.Length;i++) {
                    List<View> varView = new List<View>() { new CustomizeXLabel { HorizontalOptions = LayoutOptions.StartAndExpand, Text = varHeader[i], FontAttributes = FontAttributes.Bold, MinimumWidthRequest = 80, WidthRequest = 80, Theme = EnmThemeOption.StandardGreen }
                                            , new CustomizeXLabel { HorizontalOptions = LayoutOptions.Center, Theme = EnmThemeOption.StandardGreen, Text = ":" } };
                    // The State and Country rows reuse the outer page's label and combo instead of
                    // creating a value label; the combo takes the ID field name, and the label
                    // shows the name.
                    if (varHeader[i] == "State") {
                        cmbStateNm.DatabaseFieldName = varFieldNm[i];
                        varView.AddRange(new List<View>() { lblStateName, cmbStateNm });
                    }
                    else if (varHeader[i] == "Country") {
                        cmbCountryNm.DatabaseFieldName = varFieldNm[i];
                        varView.AddRange(new List<View>() { lblCountryName, cmbCountryNm });
                    }
                    else {
                        // Every other row gets a new value label that carries its field name, so a
                        // fill by field name can set its text.
                        varView.Add(new CustomizeXLabel { HorizontalOptions = LayoutOptions.EndAndExpand, DatabaseFieldName = varFieldNm[i], Theme = EnmThemeOption.FormInput, WidthRequest = 250 });
                    }
                    CustomizeXPanel pnlAddress = new CustomizeXPanel {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 5
                    };
                    ModLibPublic.AddRange(pnlAddress.Children, varView);

                    // Rows are appended in array order, so the captions appear in the order listed
                    // above.
                    base.Children.Add(pnlAddress);
                }
            }
        }
        private CustomizeXPanel pnlCompanyPro = new CustomizeXPanel();
        /// <summary>
        /// Root panel passed to SubFillControl as the container whose controls receive the record's
        /// values.
        /// </summary>
        private CustomizeXPanel varLayout;
        /// <summary>
        /// The combos stay hidden and disabled; they only hold the ID value and the lookup source,
        /// while the labels below display the names.
        /// </summary>
        readonly CustomizeXComboBox cmbStateNm = new CustomizeXComboBox { IsVisible = false, IsEnabled = false, WidthRequest = 120 };
        readonly CustomizeXComboBox cmbCountryNm = new CustomizeXComboBox { IsVisible = false, IsEnabled = false, WidthRequest = 120 };
        readonly CustomizeXLabel lblStateName = new CustomizeXLabel { HorizontalOptions = LayoutOptions.EndAndExpand, Theme = EnmThemeOption.FormInput };
        readonly CustomizeXLabel lblCountryName = new CustomizeXLabel { HorizontalOptions = LayoutOptions.EndAndExpand, Theme = EnmThemeOption.FormInput };

        public frmCompanyProfile() {
            AutoLoad();
        }

        private void AutoLoad() {
            varLayout = new CustomizeXPanel {
                                 Children = { new pnlCompanyProfileAddress(cmbStateNm, cmbCountryNm, lblStateName, lblCountryName) } };

            base.CancelTaskWhenDisappearing = false;
            base.Content = new CustomizeXScrollView { Content = varLayout };
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            try {
                // Handlers are attached before the sources and the record load, so a selection
                // made during the fill can set the name labels.
                cmbStateNm.SelectedIndexChanged += CmbStateNm_SelectedIndexChanged;
                cmbCountryNm.SelectedIndexChanged += CmbCountryNm_SelectedIndexChanged;

                // Only the first array of the response is used as the combo's item list.
                ObservableCollection<JArray> jsonStateData = await ModLibPublic.FntRetrieveComboBoxSource(ServiceUrl, this, CancelToken, false, "Adm_StateTbl", "");
                this.cmbStateNm.ItemSourceJSon = jsonStateData[0];
                ObservableCollection<JArray> jsonCountryData = await ModLibPublic.FntRetrieveComboBoxSource(ServiceUrl, this, CancelToken, false, "Adm_CountryTbl", "");
                this.cmbCountryNm.ItemSourceJSon = jsonCountryData[0];

                // Called after both combo sources are set, because the handlers look up names in
                // ItemSourceJSon. It is not awaited and catches its own errors.
                SubRetrieveData();
            }
            catch (Exception varExc) {
                MessageControl.SubSetMessage("Warning", varExc.Message, EnmMessageType.Warning );
            }
        }

        /// <summary>
        /// Copies the display name of the selected country into its label.
        /// </summary>
        private void CmbCountryNm_SelectedIndexChanged(object sender, EventArgs e) {
            CustomizeXComboBox cb = sender as CustomizeXComboBox;
            // "-1" is treated as no selection and leaves the label unchanged.
            if (cb.FillControlValue.ToString() != "-1") {
                // Scans every entry, so if several share the selected lngValueMember the last one
                // wins; no match leaves the old text. With value 5, the entry whose lngValueMember
                // is 5 supplies strDisplayMember.
                for (int i = 0;i< cb.ItemSourceJSon.Count; i++) {
                    if (cb.ItemSourceJSon[i]["lngValueMember"].ToString() == cb.FillControlValue.ToString()) {
                        lblCountryName.Text = cb.ItemSourceJSon[i]["strDisplayMember"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the country handler for the state combo and label.
        /// </summary>
        private void CmbStateNm_SelectedIndexChanged(object sender, EventArgs e) {
            CustomizeXComboBox cb = sender as CustomizeXComboBox;
            if (cb.FillControlValue.ToString() != "-1") {
                for (int i = 0;i< cb.ItemSourceJSon.Count; i++)
                {
                    if (cb.ItemSourceJSon[i]["lngValueMember"].ToString() == cb.FillControlValue.ToString()) {
                        lblStateName.Text = cb.ItemSourceJSon[i]["strDisplayMember"].ToString();
                    }
                }
            }
        }

        private async void SubRetrieveData() {
            try
            {
                // Each collection holds exactly one entry, so this sends a single retrieve
                // request.
                ObservableCollection<JArray> varData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, string.Empty, EnmRetrieveDataBehaviour.None
                           , new ObservableCollection<string> { "0" }
                           , new ObservableCollection<string> { "InsertUpdate" }
                           , new ObservableCollection<string> { null }
                           , new ObservableCollection<string> { null }
                           , new ObservableCollection<string> { "SubSearchByIDSelect" }
                           , new ObservableCollection<string> { "MeteorLibrary.clsCom" }
                           , new ObservableCollection<string> { null }
                           , new ObservableCollection<string> { null }
                           , new ObservableCollection<int> { 0 }
                           , new ObservableCollection<string> { null }
                           , new ObservableCollection<int> { 0 }
                           , new ObservableCollection<int> { 0 }
                           , new ObservableCollection<Layout<View>[]> { null });

                // Fills controls under varLayout from the first row of the first result array,
                // then uses its varCompanyNm as the page title. An empty result throws here and is
                // reported as a warning.
                ModLibPublic.SubFillControl((JObject)varData[0][0], null, null, new View[] { varLayout });
                Title = varData[0][0]["varCompanyNm"].ToString();
            }
            catch (Exception varExc) {
                MessageControl.SubSetMessage("Warning", varExc.Message, EnmMessageType.Warning);
            }
        }
    }
}
