/*
 * Shows a read-only table of one inventory item's prices and lets a tap on a row hand that price
 * back to the caller. The constructor creates an empty TableRoot, makes it the root of the
 * TableView used as page content, and starts SubRetrieveData. SubRetrieveData asks
 * ModLibPublic.FntGeneralRetrieveData for ten price columns of the item and passes the first
 * returned record to InitContent. InitContent builds one "Pricing" section, with a row for each
 * field that is present and that the user may view, and adds it to that same TableRoot. A tap on a
 * row parses the shown price and calls the optional callback with the row's label and value.
 */
using TorroTec.CustomControl;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using static PeldaVia.Public.ModLibVariable;

namespace IxroNix.Search
{
    public class frmInventoryPrice : CustomizeXContentPage
    {
        /// <summary>
        /// Item key, sent as the only primary key value of the retrieve request.
        /// </summary>
        public int InvID;
        public CustomizeXPanel pnlSearch;
        public TableRoot trContentList;
        public double SelectedPrice;

        public bool HideWhenOnRowClicked = false;
        /// <summary>
        /// Optional and may be null, in which case row taps do nothing; it receives the tapped
        /// row's label and its parsed price.
        /// </summary>
        private Action<string, double> actRowClickedCallBack;

        /// <summary>
        /// varItemDesc is used only in the page title, which becomes "Pricing for " followed by the
        /// description.
        /// </summary>
        public frmInventoryPrice(int intInvID, string varItemDesc, Action<string,double> onRowClickedCallBack=null)
        {
            // Created before SubRetrieveData starts because InitContent later adds its section to
            // this root, which is also the TableView's root set below.
            trContentList= new TableRoot();
            this.Title = "Pricing for " + varItemDesc;
            this.Icon = "icon.png";
            InvID = intInvID;
            this.actRowClickedCallBack = onRowClickedCallBack;

            pnlSearch = new CustomizeXPanel()
            {
                JsonPostDataTableName = "SearchProperty",
                Children = { new CustomizeXNumericUpDown() { DatabaseFieldName = "intInvID", FillControlValue = intInvID },
                    }
            };
            // SubRetrieveData is async void, so the constructor does not wait for it; while its
            // await is pending, the constructor goes on to set Content, and the rows appear once
            // the data arrives and InitContent fills the root.
            SubRetrieveData();
            this.Content = new TableView
            {
                HasUnevenRows = true,
                Root = trContentList,
                Intent = TableIntent.Settings
            };
        }
        /// <summary>
        /// Sends one retrieve request and builds the rows from its first record. Each request
        /// collection holds one entry, so index 0 of every collection describes the same call. Any
        /// failure, including an empty result or a record that is not a JSON object, is caught here
        /// and shown as a message, so nothing escapes the async void method.
        /// </summary>
        private async void SubRetrieveData(params Layout<View>[] arrControl)
        {

            try
            {
                
                #region ## Intial Setup ##
#pragma warning disable //Supress warning - Root UI Structure

                string ParentClassName = "";

                EnmRetrieveDataBehaviour ParentEnmBehaviour = EnmRetrieveDataBehaviour.Local;
                ObservableCollection<string> arrPrimaryKey = new ObservableCollection<string>() { InvID.ToString() }, arrDatabaseUpdateCol = new ObservableCollection<string>() { "InsertUpdate" };
                // The select string holds ten comma-separated columns, the same fields InitContent
                // looks up; a column added here also needs a label and a field name there.
                ObservableCollection<string> arrSelectString = new ObservableCollection<string>() { "decListPrice,decCost,decMinimumSP,decMaxSP,decAvgCost,varSellingPrice1,varSellingPrice2,varSellingPrice3,varSellingPrice4,varSellingPrice5" };
                ObservableCollection<string> arrNonQueryString = new ObservableCollection<string>() { null };
                ObservableCollection<string> arrFunctionName = new ObservableCollection<string>() { "SubSearchForMoreInfoByIDSelect" },
                                             arrClassName = new ObservableCollection<string>() { "GARMENIXClass.clsInvMaster" },
                                             arrLogInID = new ObservableCollection<string>() { PeldaVia.Public.ModLibVariable.charUserID },
                                             arrPassword = new ObservableCollection<string>() { PeldaVia.Public.ModLibVariable.charPassword };
                ObservableCollection<int> arrCommandTimeOut = new ObservableCollection<int>() { 0 };
                ObservableCollection<string> arrSuppressMessageTitle = new ObservableCollection<string>() { null };
                ObservableCollection<int> arrRetrieveSuccessRecordsCount = new ObservableCollection<int>() { 0 },
                                          arrRetrieveSuppressOption = new ObservableCollection<int>() { 0 };
                ObservableCollection<JArray> rptSearchResult;
                ObservableCollection<Layout<View>[]> arrViewsToPost = new ObservableCollection<Layout<View>[]>()
                {
                      new Layout<View>[]{null}
                };
#pragma warning restore
                #endregion
                // The await returns one JArray for each request, so this call yields exactly one.
                rptSearchResult = await ModLibPublic.FntGeneralRetrieveData(this, base.CancelToken, ParentClassName, ParentEnmBehaviour,
                                                                                        arrPrimaryKey, arrDatabaseUpdateCol,
                                                                                        arrSelectString, arrNonQueryString,
                                                                                        arrFunctionName,arrClassName, arrLogInID, arrPassword,
                                                                                        arrCommandTimeOut,
                                                                                        arrSuppressMessageTitle, arrRetrieveSuccessRecordsCount, arrRetrieveSuppressOption,
                                                                                        arrViewsToPost);
                // [0][0] is the first record of the first and only result; if the result is empty
                // this index throws and the catch below reports it.
                InitContent((JObject)rptSearchResult[0][0]);
             }
            catch (Exception e)
            {
                // Shows the exception text as an error under the title "Warning"; the page keeps
                // its empty table.
                MessageControl.SubSetMessage("Warning", e.Message, EnmMessageType.Error, true);
            }
        }
        /// <summary>
        /// arrHeaderLabel and arrFieldName are parallel: index i gives a row's label and its JSON
        /// field, so both arrays must keep the same length and order.
        /// </summary>
        public void InitContent(JObject jdata)
        {
            TableSection ctsecPriceSection = new TableSection("Pricing");
            List<ViewCell> lstCell = new List<ViewCell>();
            // These two access rights decide whether the Cost and Average Cost rows can appear.
            bool blnCanViewSTDCost = ModLibPublic.FntCanAccessRight("charInvSearchAllowCanViewStdCost");
            bool blnCanViewCost = ModLibPublic.FntCanAccessRight("charInvSearchViewAvgCost");
            string[] arrHeaderLabel = {"List Price", "Cost", "Minimum Selling Price"
                                                          ,"Maximum Selling Price","Average Cost","Selling Price 1"
                                                          ,"Selling Price 2","Selling Price 3","Selling Price 4"
                                                          ,"Selling Price 5"};
            // A field the user may not see gets an empty name in place of its column name, so the
            // lookup below does not find the column's value and the row is left out.
            string[] arrFieldName = {"decListPrice", blnCanViewSTDCost ? "decCost" : "","decMinimumSP","decMaxSP",blnCanViewCost ? "decAvgCost" : ""
                                                        ,"varSellingPrice1","varSellingPrice2","varSellingPrice3","varSellingPrice4","varSellingPrice5"};

            for (int i=0;i<arrHeaderLabel.Length;i++)
            {

                // Only fields that hold a JValue get a row; a lookup that finds nothing, or finds
                // a nested object or array, is skipped. For example, without the average-cost
                // right, index 4 looks up "" and no Average Cost row is added.
                if (jdata[arrFieldName[i]] is JValue)
                {
                    string pvarLabel= arrHeaderLabel[i];
                    // pvarLabel and pvarData are declared inside the loop, so each Tapped handler
                    // below captures its own row's values. The text is shown unformatted after "$
                    // ", and the same text is parsed when the row is tapped.
                    string pvarData = ((JValue)jdata[arrFieldName[i]]).ToString();
                    var Cell = new ViewCell
                    {
                        View = new CustomizeXPanel
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(15),
                            Children = { new CustomizeXLabel {
                                        HorizontalOptions= LayoutOptions.StartAndExpand,
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        TextColor = Color.Black,
                                        FontSize = 20,
                                        HeightRequest = 22,
                                        Text = pvarLabel
                            }
                                        ,new CustomizeXLabel
                                        {
                                            HorizontalOptions = LayoutOptions.End,
                                            VerticalOptions = LayoutOptions.Center,
                                            DatabaseFieldName = arrFieldName[i],
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontSize = 20,
                                            HeightRequest = 22,
                                            Text = "$ " + pvarData
                        } }
                        },

                    };
                    Cell.Tapped += (object sender, EventArgs e) =>
                    {
                        // Parses with the current culture; text that is not a number, such as
                        // empty text, invokes nothing. For example, a "Selling Price 1" row
                        // showing 25.00 invokes the callback with ("Selling Price 1", 25.0).
                        if (Double.TryParse(pvarData, out double decSelectedPrice))
                        {
                            actRowClickedCallBack?.Invoke(pvarLabel, decSelectedPrice);
                        }
                    };

                    ctsecPriceSection.Add(Cell);
                }

            }
            // The rows become visible because the section is added to the root the TableView
            // already shows; each further call to InitContent adds another section.
            this.trContentList.Add(ctsecPriceSection);
        }

    }



}
