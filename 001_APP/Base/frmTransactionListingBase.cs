/*
 * Abstract transaction-listing page. It shows transactions as rows of a one-column paged grid and
 * prints a 32-character-wide receipt for one transaction. The constructor runs the overridable
 * SubInitProperties first, then builds the grid, an Add toolbar item and, when the local Setting
 * row allows it, a Print item; subclasses supply both handlers. On every appearance OnAppeared
 * clears the grid and loads rows through SubGenerateListingData, and the grid calls the same
 * method without clearing when it wants more rows. Subclasses set ReturnColumnName and
 * PropertyClassName, which choose the columns and the service class of that request.
 */
using IxroNix.Interface;
using TorroTec.CustomControl;
using PeldaVia.Class;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Xamarin.Forms;

namespace IxroNix.Base
{
    /// <summary>
    /// Header fields of one transaction as PrintTrx prints them; decAfterCalcAmt is the line
    /// labelled Grand Total, under Total and GST.
    /// </summary>
    public class TrxData
    {
        public string varTrxNo { get; set; }
        public string charRef { get; set; }
        public string varCustNm { get; set; }
        public string varCustAddr { get; set; }
        public string varCreatedBy { get; set; }
        public DateTime dtTransactionDate { get; set; }
        public decimal decTotalAmt { get; set; }
        public decimal decGSTAmt { get; set; }
        public decimal decAfterCalcAmt { get; set; }
    }

    /// <summary>
    /// Subclasses must set ReturnColumnName and PropertyClassName before the page first appears,
    /// since every load reads them.
    /// </summary>
    public abstract class frmTransactionListingBase : CustomizeXContentPage
    {
        #region Control

        /// <summary>
        /// Paged one-column grid; its CurrentPage and PagePerCount are sent as the page number and
        /// page size of each load, and its AppendResult callback asks for more rows.
        /// </summary>
        protected CustomizeXGridView rptListing;

        #endregion

        #region Properties

        /// <summary>
        /// Comma-separated columns to return; the load sends "intRecordCount," plus this text as
        /// the table alias, so "varTrxNo,decTotalAmt" goes out as
        /// "intRecordCount,varTrxNo,decTotalAmt".
        /// </summary>
        protected string ReturnColumnName { get; set; }
        /// <summary>
        /// Service class of the load request; FntPost turns it into the path
        /// api/{PropertyClassName}/SubSearchSelect.
        /// </summary>
        protected string PropertyClassName { get; set; }

        #endregion

        #region Constructor

        public frmTransactionListingBase(bool blnIncludeCS, bool blnIncludeAR, bool blnIncludeTB)
        {
            // Runs before anything else so an override can set Title and the request properties
            // first; the override runs before the subclass constructor body does.
            SubInitProperties();

            // Each cell comes from FntGenerateListingGridViewViewCell, so a subclass changes a
            // row's look by overriding it. AppendResult loads the next page with blnClearData
            // false, keeping the rows already shown, 20 rows per page.
            rptListing = new CustomizeXGridView(new CustomizeXGridViewSetting("OneColumn") { MaxColumns = 1, ItemTemplate = new DataTemplate(FntGenerateListingGridViewViewCell), Theme = ModLibVariable.EnmThemeOption.PanelGrid })
            {
                SelectMethod = ModLibVariable.EnmDataGridSelectMethod.Single,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectedHighlight = true,
                ShowRecordHeader = true,
                SelectedCheck = false,
                PagePerCount = 20,
                AppendResult = () => SubGenerateListingData(false)
            };

            // The Add item is always present; its handler is abstract.
            ToolbarItem tbiAdd = new ToolbarItem { Text = "Add" };
            tbiAdd.Clicked += TbiAdd_Clicked;
            ToolbarItems.Add(tbiAdd);

            // FntIsShowPrint is read once here, so a changed setting only affects pages built
            // afterwards.
            if (FntIsShowPrint())
            {
                ToolbarItem tbiPrint = new ToolbarItem { Text = "Print" };
                tbiPrint.Clicked += TbiPrint_Clicked;
                ToolbarItems.Add(tbiPrint);
            }

            Content = rptListing.MainLayout;
        }

        #endregion

        #region Protected Sub-Procedures

        protected virtual void SubInitProperties()
        {
            Title = "Transaction Listing";
        }

        protected abstract void TbiAdd_Clicked(object sender, EventArgs e);

        protected abstract void TbiPrint_Clicked(object sender, EventArgs e);

        protected virtual CustomizeXPanel FntGenerateListingGridViewViewCell()
        {
            return new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BaseID = "pnlCellTransactionListing",
                Theme = ModLibVariable.EnmThemeOption.PanelGridCell
            };
        }

        /// <summary>
        /// Async void: callers cannot await it, so every failure is caught here and shown as a
        /// warning. With blnClearData true it drops the selection and the rows before loading; with
        /// false it keeps them and merges the new rows in.
        /// </summary>
        private async void SubGenerateListingData(bool blnClearData)
        {
            try
            {
                if (blnClearData == true)
                {
                    rptListing.SelectedLayoutIndex.Clear();
                    rptListing.ItemSourceJSon = null;
                }

                // One request, since each list has one entry, posted to the default service URL
                // because the URL argument is empty. NoCache matches none of the special cases in
                // FntGeneralRetrieveData: no offline cache is read, none is written (no key column
                // is passed), and a refusal or HTTP error is thrown to the catch below. The third
                // page of 20 rows goes out as varIntPageNum 3 and varIntRefresh 20.
                ObservableCollection<JArray> jaResult = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "",
                    ModLibVariable.EnmRetrieveDataBehaviour.NoCache,
                    new ObservableCollection<string> { null },
                    new ObservableCollection<string> { "SearchProperty" },
                    new ObservableCollection<string> { "intRecordCount," + ReturnColumnName },
                    new ObservableCollection<string> { null },
                    new ObservableCollection<string> { "SubSearchSelect" },
                    new ObservableCollection<string> { PropertyClassName },
                    new ObservableCollection<string> { ModLibVariable.charUserID },
                    new ObservableCollection<string> { ModLibVariable.charPassword },
                    new ObservableCollection<int> { 0 },
                    new ObservableCollection<string> { null },
                    new ObservableCollection<int> { rptListing.CurrentPage },
                    new ObservableCollection<int> { rptListing.PagePerCount });

                // Only one request was sent, so index 0 holds all of its rows.
                rptListing.SubMergeData(jaResult[0], false);
            }
            catch (Exception ex)
            {
                // Shows service refusals as well as network and parse errors; the grid keeps the
                // rows it had.
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Prints the receipt of a transaction: header, customer, one block per detail row, totals.
        /// </summary>
        protected void PrintTrx(TrxData trx, JArray jDetails, string varHeader)
        {
            try
            {
                // Null when the platform project registered no InterPrinter; the page then warns
                // and prints nothing.
                InterPrinter prtReceipt = DependencyService.Get<InterPrinter>();

                if (prtReceipt == null)
                {
                    MessageControl.SubSetMessage("Print", "No printer is available.", ModLibVariable.EnmMessageType.Warning, true);
                    return;
                }

                // Receipt width is 32 characters; the dashed rule and every fixed-width line below
                // add up to it.
                string varLine = new string('-', 32);
                StringBuilder sbReceipt = new StringBuilder();

                // Centres the header: a 7-character header is padded to (32 + 7) / 2 = 19, so 12
                // spaces precede it. A header longer than 32 is printed unpadded.
                sbReceipt.AppendLine(varHeader.PadLeft((32 + varHeader.Length) / 2));
                sbReceipt.AppendLine("No   : " + trx.varTrxNo);
                // The month abbreviation follows the device's current culture.
                sbReceipt.AppendLine("Date : " + trx.dtTransactionDate.ToString("dd MMM yyyy"));
                sbReceipt.AppendLine("Ref  : " + trx.charRef);
                sbReceipt.AppendLine("Name : " + trx.varCustNm);
                sbReceipt.AppendLine("Addr : " + trx.varCustAddr);
                sbReceipt.AppendLine(varLine);

                // Each detail row gives two lines: item code with description, then quantity, unit
                // price, GST code and amount. A non-numeric quantity, price or amount makes its
                // decimal cast throw; the catch below then warns and nothing is printed.
                foreach (JToken jRow in jDetails)
                {
                    sbReceipt.AppendLine(jRow["charItemCodePrint"] + " " + jRow["varDesc"]);
                    // Widths 6 + 3 + 9 + 1 + 4 + 9 make 32: quantity 2, price 12.5, GST code "SR"
                    // and amount 25 give "  2.00 x     12.50 SR      25.00". Widths are minimums,
                    // so larger numbers push the line past 32.
                    sbReceipt.AppendLine(string.Format("{0,6:N2} x {1,9:N2} {2,-4}{3,9:N2}", (decimal)jRow["decOrderQty"], (decimal)jRow["decUnitPrice"], jRow["varGSTCode"], (decimal)jRow["decAmt"]));
                }

                sbReceipt.AppendLine(varLine);
                // Label left-aligned in 20 characters, amount right-aligned in 12, filling the
                // 32-character width.
                sbReceipt.AppendLine(string.Format("{0,-20}{1,12:N2}", "Total", trx.decTotalAmt));
                sbReceipt.AppendLine(string.Format("{0,-20}{1,12:N2}", "GST", trx.decGSTAmt));
                sbReceipt.AppendLine(string.Format("{0,-20}{1,12:N2}", "Grand Total", trx.decAfterCalcAmt));
                sbReceipt.AppendLine(varLine);
                // Append rather than AppendLine, so the text ends without a trailing newline.
                sbReceipt.Append("By   : " + trx.varCreatedBy);

                // The whole receipt goes to the printer in one call.
                prtReceipt.SubPrintText(sbReceipt.ToString());
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Each appearance clears the shown rows and loads again, so changes made elsewhere show
        /// when the user returns.
        /// </summary>
        public override void OnAppeared()
        {
            base.OnAppeared();
            SubReCreateCancelToken();
            SubGenerateListingData(true);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Reads the first row of the local Setting table as JSON. Returns true only when
        /// blnIsShowPrintInTrx is present and its text, lower-cased, is "true", so both JSON true
        /// and the string "True" count. An empty Setting table gives false.
        /// </summary>
        private bool FntIsShowPrint()
        {
            List<clsGeneralDBModel> lstSetting = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Setting");
            JObject jSetting = lstSetting.Count == 0 ? null : JObject.Parse(lstSetting[0].varJsonData);

            return jSetting != null && jSetting["blnIsShowPrintInTrx"] != null && jSetting["blnIsShowPrintInTrx"].ToString().ToLower() == "true";
        }

        #endregion
    }
}
