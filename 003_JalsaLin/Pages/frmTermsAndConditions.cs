/*
 * Shows a page whose web view displays HTML content fetched from a service in two steps. The first
 * retrieval returns key/value rows, and the value whose key is "intTNCForMobileID" becomes the
 * "intCMSCntID" field of a search panel. The second retrieval sends that panel, and the
 * "varCMSContentDetailsHTML" column of its first row becomes the web view's content. The
 * constructor creates the outer panel, then SubInitProperties starts the load and attaches the web
 * view. Any failure along the way is shown as a warning message.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using PeldaVia.Public;
namespace JalsaLin.Pages
{
    public class frmTermsAndConditions : TorroTec.CustomControl.CustomizeXContentPage
    {
        private TorroTec.CustomControl.CustomizeXPanel pnlTermsAndConditions;
        /// <summary>
        /// Created as a field initialiser, so it already exists when the constructor calls
        /// SubInitProperties, which adds it to the panel.
        /// </summary>
        private TorroTec.CustomControl.CustomizeXWebView wbTandC = new TorroTec.CustomControl.CustomizeXWebView()
        {
            VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
            HeightRequest = 2000,
            WidthRequest = 5000
        };
        public frmTermsAndConditions()
        {
            // The panel must exist before SubInitProperties runs, because that method adds the web
            // view to it and makes it the page content.
            pnlTermsAndConditions = new TorroTec.CustomControl.CustomizeXPanel()
            {
                BaseID = "pnlTermsAndConditions"
            };
            SubInitProperties();
        }
        protected virtual void SubInitProperties()
        {
            this.Title = "Terms and Conditions";
            var pnlHelpAndKeyboard = new TorroTec.CustomControl.CustomizeXPanel();
            // SubGenerateData is async void and returns at its first await, so the web view is
            // attached and shown empty first. The HTML is filled in later, once both retrievals
            // finish.
            SubGenerateData();
            pnlTermsAndConditions.Children.Add(wbTandC);
            this.Content = pnlTermsAndConditions;
        }
        public virtual async void SubGenerateData()
        {
            try
            {
                var tmpJsonParameter = await ModLibPublic.FntGeneralRetrieveData(null, CancelToken, ModLibVariable.ServiceUrl, ModLibVariable.EnmRetrieveDataBehaviour.ServiceLatestData, new ObservableCollection<String> { "true" }, new ObservableCollection<String> { "SearchProperty" }, new ObservableCollection<String> { "varKeys,varValue" }, new ObservableCollection<String> { null }, new ObservableCollection<string> { "SubSearchSelect" }, new ObservableCollection<string> { "MeteorGeneral.clsMasCtrl" }, new ObservableCollection<string> { "" }, new ObservableCollection<string> { "" }, new ObservableCollection<int> { 0 }, new ObservableCollection<String> { "intTNCForMobileID" }, new ObservableCollection<int> { 0 }, new ObservableCollection<int> { 0 }, new ObservableCollection<Layout<View>[]> { null });
                var tmpID = "";
                // Every row of the first result set is scanned, so if several rows carry the key
                // the last one wins. If none does, tmpID stays an empty string and is passed on as
                // is.
                for (int i = 0; i <= tmpJsonParameter[0].Count - 1; i++)
                    if (tmpJsonParameter[0][i]["varKeys"].ToString() == "intTNCForMobileID")
                        tmpID = tmpJsonParameter[0][i]["varValue"].ToString();
                // The inner panel's table name "SearchProperty" matches the table name given to
                // the second retrieval, which carries tmpID as the field "intCMSCntID".
                var pnlSearchProperty = new TorroTec.CustomControl.CustomizeXPanel()
                {
                    Children = {
					new TorroTec.CustomControl.CustomizeXPanel(){ JsonPostDataTableName = "SearchProperty", Children = { new TorroTec.CustomControl.CustomizeXNumericUpDown() { DatabaseFieldName = "intCMSCntID", FillControlValue = tmpID } } }
					}
                };
                // Unlike the first call, this one passes this page, an empty URL, the stored user
                // credentials and the search panel in the last argument.
                ObservableCollection<Newtonsoft.Json.Linq.JArray> tmpData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.ServiceLatestData, new ObservableCollection<string> { "%,%,false" }, new ObservableCollection<string> { "SearchProperty" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null }, new ObservableCollection<string> { "SubForGenerateHTMLSelect" }, new ObservableCollection<string> { "MeteorGeneral.clsCMSContent" }, new ObservableCollection<string> { ModLibVariable.charUserID }, new ObservableCollection<string> { ModLibVariable.charPassword }, new ObservableCollection<int> { 0 }, new ObservableCollection<string> { "" }, new ObservableCollection<int> { 0 }, new ObservableCollection<int> { 0 }, new ObservableCollection<Layout<View>[]> { new Layout<View>[]{ pnlSearchProperty } });

                // Only the first row of the first result set is used. An empty result or a missing
                // column throws, and the catch below handles it.
                wbTandC.FillControlValue = tmpData[0][0]["varCMSContentDetailsHTML"].ToString();
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception in this async void method from escaping.
                // Instead, the message is shown as a warning on the page.
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Standard, true);
            }
        }
    }
}
