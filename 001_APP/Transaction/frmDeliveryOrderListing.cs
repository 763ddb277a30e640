/*
 * Lists delivery orders, opens a blank order form for adding one, and prints a single chosen
 * order. SubInitProperties sets the columns and class name that the inherited listing uses to
 * fetch rows. The row template binds its labels to those same column names, and the print handler
 * reads them back from the selected row's JSON. Printing fetches the order's detail lines from the
 * service, copies header fields into a TrxData and passes both to PrintTrx with a heading picked
 * from a reference setting.
 */
using IxroNix.Base;
using TorroTec.CustomControl;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace IxroNix.Transaction
{
    public class frmDeliveryOrderListing : frmTransactionListingBase
    {
        public frmDeliveryOrderListing() : base(false, true, false)
        {

        }

        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            Title = "Delivery Order";
            // Every field that the print handler and the row labels read must appear here. A
            // column left out of this list is absent from the row JObject, so its indexer returns
            // null and the following ToString or cast fails.
            ReturnColumnName = "intDONo,varTrxNo,dtCustDODate,charRef,varCustNm,varCustAddr,decDOTrxAmt,decGSTAmt,decDOAfterCalcAmt,varCreatedBy";
            PropertyClassName = "GARMENIXClass.clsDO";
        }

        protected override void TbiAdd_Clicked(object sender, EventArgs e)
        {
            // No row data is handed to the new form.
            Navigation.PushAsync(new frmDeliveryOrder());
        }

        protected override async void TbiPrint_Clicked(object sender, EventArgs e)
        {
            // Only the first selected row is printed, even when several are selected. With none
            // selected the user gets the warning below.
            if(rptListing.SelectedLayoutIndex.Count > 0)
            {
                TrxData objTrx = new TrxData();
                JObject objData = rptListing.ItemSourceJSon[rptListing.SelectedLayoutIndex[0]] as JObject;
                if (await DisplayAlert("Delivery Order", "Confirm to print " + objData["varTrxNo"].ToString()+"?", "Yes", "No"))
                {
                    // Every argument is a one-element collection, so this is a single request for
                    // the detail columns of the order whose intDONo was selected.
                    // lstDetailsData[0] below is its result.
                    var lstDetailsData =await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, ModLibVariable.ServiceUrl, ModLibVariable.EnmRetrieveDataBehaviour.Behaviour_PrimaryKey_IDOnly, new ObservableCollection<string>() { objData["intDONo"].ToString() }, new ObservableCollection<string>() { "InsertUpdate" }, new ObservableCollection<string>() { "decOrderQty,varDesc,charItemCodePrint,decUnitPrice,varGSTCode,decAmt" }, new ObservableCollection<string>() { null }, new ObservableCollection<string>() { "Details.SubSearchByIDSelect" }, new ObservableCollection<string>() { PropertyClassName }, new ObservableCollection<string>() { ModLibVariable.charUserID }, new ObservableCollection<string>() { ModLibVariable.charPassword }, new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { 0 },new ObservableCollection<int>() { 0 });
                    objTrx.varTrxNo = objData["varTrxNo"].ToString();
                    objTrx.charRef = objData["charRef"].ToString();
                    objTrx.varCustNm = objData["varCustNm"].ToString();
                    objTrx.varCustAddr = objData["varCustAddr"].ToString();
                    // These are explicit JToken casts, so dtCustDODate and the three amounts must
                    // hold values that convert to DateTime and decimal.
                    objTrx.dtTransactionDate = (DateTime)objData["dtCustDODate"];
                    objTrx.varCreatedBy = objData["varCreatedBy"].ToString();
                    objTrx.decTotalAmt = (decimal)objData["decDOTrxAmt"];
                    objTrx.decGSTAmt = (decimal)objData["decGSTAmt"];
                    objTrx.decAfterCalcAmt = (decimal)objData["decDOAfterCalcAmt"];
                    // The setting is upper-cased before the comparison, so "do" or "DO" both give
                    // the DELIVERY ORDER heading. Any other value, such as "CS", prints as *CASH
                    // SALES*.
                    string strDOHD = ModLibPublic.FntRetrieveRefControlValue("charDOInvoiceType").ToUpper()== "DO"? "DELIVERY ORDER" : "*CASH SALES*";
                    PrintTrx(objTrx, lstDetailsData[0], strDOHD);

                }
            }
            else
            {
                await DisplayAlert("Delivery Order", "Please select at least an item!", "Yes");
            }
        }

        /// <summary>
        /// Builds the row template. The left column stacks the customer name, the date, and a row
        /// with the reference followed by the transaction number. The right column is fixed at 150
        /// wide and holds the order amount over its GST. Both columns are appended after whatever
        /// the base panel already holds.
        /// </summary>
        protected override CustomizeXPanel FntGenerateListingGridViewViewCell()
        {
            // The leading " - " separates the number from the reference label placed before it, so
            // reference A12 and number 7 read "A12 - 7".
            CustomizeXLabel lblTrxNo = new CustomizeXLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTrxNo",
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Bold,
                BindFormat = " - {0}"
            };

            CustomizeXLabel lblCustNm = new CustomizeXLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varCustNm",
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Medium,
                BindFormat = "{0}"
            };

            CustomizeXLabel lblRef = new CustomizeXLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "charRef",
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Bold,
            };

            CustomizeXLabel lblDate = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Bold,
                DatabaseFieldName = "dtCustDODate",
                BindFormat = "{0:dd MMM yyyy}",
            };
            // N2 gives two decimals with group separators, so 1234.5 shows as "$: 1,234.50" under
            // an en-US style culture.
            CustomizeXLabel lblDOAmt = new CustomizeXLabel()
            {
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decDOTrxAmt",
                BindFormat = "$: {0:N2}",
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Medium,
            };
            CustomizeXLabel lblGSTAmt = new CustomizeXLabel()
            {
               
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decGSTAmt",
                BindFormat = "GST $: {0:N2}",
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Bold,
            };
            CustomizeXPanel panelLeft = new CustomizeXPanel() { Spacing=0,HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
            panelLeft.Children.Add(lblCustNm);
            panelLeft.Children.Add(lblDate);
            panelLeft.Children.Add(new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Children = { lblRef, lblTrxNo } });

            CustomizeXPanel panelRight = new CustomizeXPanel() {WidthRequest=150,Spacing=0, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            panelRight.Children.Add(lblDOAmt);
            panelRight.Children.Add(lblGSTAmt);

            CustomizeXPanel xPanel = base.FntGenerateListingGridViewViewCell();
            xPanel.Children.Add(panelLeft);
            xPanel.Children.Add(panelRight);
            return xPanel;
        }
    }
}
