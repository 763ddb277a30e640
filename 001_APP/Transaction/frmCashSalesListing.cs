/*
 * Lists cash-sales records for the same property class that frmCashSales uses; the Add button
 * opens a new frmCashSales. To print, it takes the first selected row's header fields straight
 * from the listing data and asks for confirmation. It then fetches that record's detail lines by
 * intCSNo and passes header and details to the inherited PrintTrx. Each row cell shows customer
 * name, date, reference and transaction number on the left, and total and GST amounts on the
 * right. The reference is hidden when it is empty.
 */
using System;
using IxroNix.Base;
using TorroTec.CustomControl;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;

namespace IxroNix.Transaction
{
    public class frmCashSalesListing : frmTransactionListingBase
    {
        public frmCashSalesListing() : base(true, false, false) { }

        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            Title = "Cash Sales";
            // These columns are the ones TbiPrint_Clicked reads from each row, so dropping one
            // here makes the print step fail when it reads or casts that field.
            ReturnColumnName = "varTrxNo,dtTransactionDate,varCustNm,varCustAddr,decTotalAmt,decGSTAmt,decAfterCalcAmt,charRef,intCSNo,varCreatedBy";
            PropertyClassName = "GARMENIXClass.clsCS";
        }

        protected override void TbiAdd_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new frmCashSales());
        }
        protected override async void TbiPrint_Clicked(object sender, EventArgs e)
        {
            // Only the first selected index is printed, even when several rows are selected.
            if(rptListing.SelectedLayoutIndex.Count > 0)
            {
                var objTrx = rptListing.ItemSourceJSon[rptListing.SelectedLayoutIndex[0]] as Newtonsoft.Json.Linq.JObject;

                if(await DisplayAlert("Cash sales","Confirm to print "+ objTrx["varTrxNo"].ToString() + "?","Yes","No"))
                {
                    // Detail lines are looked up by the record's intCSNo, which is why intCSNo
                    // must be in ReturnColumnName. Six print columns are requested.
                    var lstDetailsData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken,
                     ModLibVariable.ServiceUrl, ModLibVariable.EnmRetrieveDataBehaviour.None, new System.Collections.ObjectModel.ObservableCollection<string>() { objTrx["intCSNo"].ToString() },
                     new System.Collections.ObjectModel.ObservableCollection<string>() { "InsertUpdate" },
                     new System.Collections.ObjectModel.ObservableCollection<string>() { "decOrderQty,charItemCodePrint,varDesc,decUnitPrice,varGSTCode,decAmt" }, new System.Collections.ObjectModel.ObservableCollection<string>() { null },
                     new System.Collections.ObjectModel.ObservableCollection<string>() { "Details.SubSearchByIDSelect" },
                     new System.Collections.ObjectModel.ObservableCollection<string>() { PropertyClassName },
                     new System.Collections.ObjectModel.ObservableCollection<string>() { ModLibVariable.charUserID },
                     new System.Collections.ObjectModel.ObservableCollection<string>() { ModLibVariable.charPassword },
                     new System.Collections.ObjectModel.ObservableCollection<int>() { 0 }, new System.Collections.ObjectModel.ObservableCollection<string>() { null }, new System.Collections.ObjectModel.ObservableCollection<int> { 0 }
                     , new System.Collections.ObjectModel.ObservableCollection<int> { 0 });

                    // The explicit (DateTime) and (decimal) casts on the JSON values throw if a
                    // row holds a null or non-convertible value for those fields.
                    TrxData trxData = new TrxData()
                    {
                        varTrxNo = objTrx["varTrxNo"].ToString(),
                        charRef = objTrx["charRef"].ToString(),
                        varCustNm = objTrx["varCustNm"].ToString(),
                        varCustAddr = objTrx["varCustAddr"].ToString(),
                        dtTransactionDate = (DateTime)objTrx["dtTransactionDate"],
                        varCreatedBy = objTrx["varCreatedBy"].ToString(),
                        decTotalAmt = (decimal)objTrx["decTotalAmt"],
                        decGSTAmt = (decimal)objTrx["decGSTAmt"],
                        decAfterCalcAmt = (decimal)objTrx["decAfterCalcAmt"],
                    };

                    // Only the first result table, the detail lines, is passed to the print
                    // routine along with the header.
                    PrintTrx(trxData, lstDetailsData[0], "*CASH SALES*");
                }
            }
            else
            {
                // The prompt offers a single "Yes" button, which only closes it.
                await DisplayAlert("Cash Sales","Please select at least an item!", "Yes");
            }
        }
        protected override CustomizeXPanel FntGenerateListingGridViewViewCell()
        {
            var lblTrxNo = new CustomizeXLabel() {LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "varTrxNo", Theme = ModLibVariable.EnmThemeOption.LabelListingSub };

            var lblCustNm = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "varCustNm", Theme = ModLibVariable.EnmThemeOption.LabelListingMain, BindFormat="{0}" };
            
            var lblCustRef = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "charRef", Theme = ModLibVariable.EnmThemeOption.LabelListingSub };
            // The reference's visibility and the separator before the transaction number follow
            // the reference text. With reference "PO12" and number "CS0001" the line reads "PO12 -
            // CS0001"; with an empty reference the reference label is hidden.
            lblCustRef.TextChanged += (s, e) => {

                if ((string)lblCustRef.FillControlValue == "")
                {
                    lblTrxNo.BindFormat = "";
                    lblCustRef.IsVisible = false;
                }
                else
                {
                    lblTrxNo.BindFormat = " - {0}";
                    lblCustRef.IsVisible = true;
                }
            };

            var lblDate = new CustomizeXLabel { Theme = ModLibVariable.EnmThemeOption.LabelListingSub, DatabaseFieldName= "dtTransactionDate" , BindFormat = "{0:dd MMM yyyy}" };

            // With N2 formatting, a total of 1234.5 shows as "$: 1,234.50" under a culture that
            // uses a comma thousands separator.
            var lblTotalAmt = new CustomizeXLabel { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End, DatabaseFieldName = "decTotalAmt", BindFormat = "$: {0:N2}", Theme = ModLibVariable.EnmThemeOption.LabelListingMain };
            
            var lblGST = new CustomizeXLabel { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End, DatabaseFieldName = "decGSTAmt", BindFormat = "GST $: {0:N2}", Theme = ModLibVariable.EnmThemeOption.LabelListingSub };
            

            var PnlCustName = new CustomizeXPanel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Spacing = 0 };
            PnlCustName.Children.Add(lblCustNm);
            PnlCustName.Children.Add(lblDate);
            // The reference comes before the transaction number, which is why the separator is
            // attached to lblTrxNo's format and not to the reference.
            PnlCustName.Children.Add(new CustomizeXPanel { Orientation = StackOrientation.Horizontal,Children = { lblCustRef,lblTrxNo} });

            var PnlTotal = new CustomizeXPanel { WidthRequest = 150, Spacing = 0, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            PnlTotal.Children.Add(lblTotalAmt);
            PnlTotal.Children.Add(lblGST);
            
            // The row template comes from the base class, and the left and right panels are
            // appended to it in that order.
            var PnlMain = base.FntGenerateListingGridViewViewCell();
            PnlMain.Children.Add(PnlCustName);
            PnlMain.Children.Add(PnlTotal);

            return PnlMain;
        }
    }
}
