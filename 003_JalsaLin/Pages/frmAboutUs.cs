/*
 * Builds an about page that shows the logo, the app version and a company profile, then fills the
 * profile from the service. The constructor calls AutoLoad, which builds the layout, sets it as
 * page content and only then awaits the data request. The first row of the returned data is passed
 * with the main panel to SubFillControl, whose target labels are the ones in the nested address
 * panel that carry a DatabaseFieldName. Inside that panel, three hidden labels hold the raw
 * address parts and rebuild one visible address line whenever any of them changes, and click
 * handlers open map, phone, mail and web links from the label text.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using JalsaLin.Public;
using PeldaVia.Class;
using PeldaVia.Interface;

namespace JalsaLin.Pages
{
    class frmAboutUs : CustomizeXContentPage
    {
        public frmAboutUs()
        {
            this.Title = "About";
            // AutoLoad is async void, so the constructor returns before the data arrives, and load
            // errors surface only through the catch inside AutoLoad.
            AutoLoad();
        }

        /// <summary>
        /// Overriding classes can replace this layout, but AutoLoad fills whatever panel this
        /// returns, so the fields to be filled must still sit somewhere inside it.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            CustomizeXPictureBox picLogo = new CustomizeXPictureBox()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("logo_200.png")
            };
            CustomizeXLabel lblAppVersion = new CustomizeXLabel()
            {
                Text = ModLibPublic.FntRetrieveApplicationVersion(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Theme = ModLibVariable.EnmThemeOption.FormDetailHeader
            };
            CustomizeXPanel pnlDeveloperHeader = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.PanelPurple };
            pnlDeveloperHeader.Children.Add(new CustomizeXLabel() { VerticalOptions = LayoutOptions.CenterAndExpand, Theme = ModLibVariable.EnmThemeOption.FormHeader, Text = "Developer information" });
            CustomizeXPanel pnlAppVer = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.TableRow };
            pnlAppVer.Children.Add(picLogo);
            pnlAppVer.Children.Add(lblAppVersion);
            // The order of the Add calls below is the order in which the sections appear on
            // screen.
            CustomizeXPanel pnlMain = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.MainPanel };
            pnlMain.Children.Add(pnlAppVer);
            pnlMain.Children.Add(pnlDeveloperHeader);
            pnlMain.Children.Add(new pnlCompanyProfileAddress());
            return pnlMain;
        }

        private async void AutoLoad()
        {
            try
            {
                CustomizeXPanel pnlMain = FntGenerateMainPanel();
                // The content is set before the await, so the page shows its layout with empty
                // labels while the request runs.
                this.Content = new CustomizeXScrollView() { Content = pnlMain };

                // The trailing [0][0] keeps only the first item of the first result; an empty
                // result or a non-object item throws here and is reported by the catch below.
                JObject jCompanyProfile = (JObject)(await ModLibPublic.FntGeneralRetrieveData(this, this.CancelToken, ModLibVariable.ServiceUrl, ModLibVariable.EnmRetrieveDataBehaviour.SelectMethodAndParameter,
                    new ObservableCollection<String>() { "0" }, new ObservableCollection<String>() { "InsertUpdate" },
                    new ObservableCollection<String>() { null }, new ObservableCollection<String>() { null },
                    new ObservableCollection<String>() { "SubSearchByIDSelect" }, new ObservableCollection<String>() { "MeteorLibrary.clsCom" },
                    new ObservableCollection<String>() { null }, new ObservableCollection<String>() { null },
                    new ObservableCollection<int>() { 0 }, new ObservableCollection<String>() { null },
                    new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 },
                    new ObservableCollection<Layout<View>[]>() { null }, null, null, null))[0][0];

                // The panel passed here holds the nested address panel, whose labels carry
                // DatabaseFieldName values such as varCompanyNm and varWebsite.
                ModLibPublic.SubFillControl(jCompanyProfile, null, null, new View[] { pnlMain });
            }
            catch (Exception ex) { this.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.FatalError, true); }
        }

        private class pnlCompanyProfileAddress : CustomizeXPanel
        {
            public pnlCompanyProfileAddress()
            {
                // The address, city and post code labels are hidden and act only as holders for
                // the filled values that feed lblAddressToShow.
                CustomizeXLabel lblAddress1 = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varAddr", IsVisible = false };
                CustomizeXLabel lblCity = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varCity", IsVisible = false };
                CustomizeXLabel lblPostCode = new CustomizeXLabel() { DatabaseFieldName = "charPostCode", IsVisible = false };
                // This label has no DatabaseFieldName; its text is set only by the TextChanged
                // handlers below.
                CustomizeXLabel lblAddressToShow = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader };

                CustomizeXLabel lblOfficePhone = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varOfficePhone" };
                CustomizeXLabel lblOfficeEmail = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varOfficeEmail" };
                CustomizeXLabel lblWebsite = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varWebsite" };
                CustomizeXLabel lblHelpLink = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varHelpLink" };

                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormSubHeader, Text = "Company :" });
                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormDetailHeader, DatabaseFieldName = "varCompanyNm" });

                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormSubHeader, Text = "Address :" });
                this.Children.Add(lblAddressToShow);

                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormSubHeader, Text = "Contact No :" });
                this.Children.Add(lblOfficePhone);
                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormSubHeader, Text = "Email :" });
                this.Children.Add(lblOfficeEmail);
                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormSubHeader, Text = "Website :" });
                this.Children.Add(lblWebsite);
                this.Children.Add(lblAddress1);
                this.Children.Add(lblCity);
                this.Children.Add(lblPostCode);

                this.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.FormSubHeader, Text = "GuildLine/Help :" });
                this.Children.Add(lblHelpLink);

                // Each of the three handlers rebuilds the whole line, so the result is current
                // whichever part is filled last. For example, address "12 Main St", an empty city
                // and post code "40000" give "12 Main St, , 40000", and the Replace turns it into
                // "12 Main St, 40000".
                lblAddress1.TextChanged += (sender, e) => { lblAddressToShow.Text = (lblAddress1.Text + ", " + lblCity.Text + ", " + lblPostCode.Text).Replace(", ,", ","); };
                lblCity.TextChanged += (sender, e) => { lblAddressToShow.Text = (lblAddress1.Text + ", " + lblCity.Text + ", " + lblPostCode.Text).Replace(", ,", ","); };
                lblPostCode.TextChanged += (sender, e) => { lblAddressToShow.Text = (lblAddress1.Text + ", " + lblCity.Text + ", " + lblPostCode.Text).Replace(", ,", ","); };

                lblAddressToShow.Clicked += LblAddress_Clicked;
                lblOfficePhone.Clicked += LblOfficePhone_Clicked;
                lblOfficeEmail.Clicked += LblOfficeEmail_Clicked;
                lblWebsite.Clicked += LblWebsite_Clicked;
                // The help link reuses the website handler, so its text must also be a full
                // absolute URI.
                lblHelpLink.Clicked += LblWebsite_Clicked;

                this.HorizontalOptions = LayoutOptions.FillAndExpand;
                this.Theme = ModLibVariable.EnmThemeOption.TableRow;
            }

            private void LblWebsite_Clicked(object sender, ClickedEventArgs e)
            {
                // new Uri throws for empty or relative text, and the catch reports that on the
                // parent page's message control instead of letting it escape the click.
                try { Device.OpenUri(new Uri((sender as CustomizeXLabel).Text)); }
                catch (Exception ex) { ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.FatalError, true); }
            }

            private void LblAddress_Clicked(object sender, ClickedEventArgs e)
            {
                // The address text itself is not used; the tap always opens the project-wide maps
                // link.
                try { Device.OpenUri(new Uri(ModProjectVariable.varMapsDirectionLink)); }
                catch (Exception ex) { ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.FatalError, true); }
            }

            private void LblOfficePhone_Clicked(object sender, ClickedEventArgs e)
            {
                // The tel: URI is built straight from the phone label's displayed text.
                Device.OpenUri(new Uri("tel:" + (sender as CustomizeXLabel).Text));
            }

            private void LblOfficeEmail_Clicked(object sender, ClickedEventArgs e)
            {
                String varEmail = (sender as CustomizeXLabel).Text;
                // A fixed subject query is added after the address, so the mail app opens with
                // that subject already filled in.
                Device.OpenUri(new Uri("mailto:" + (varEmail + "?subject=Galrelio Support")));
            }
        }
    }
}
