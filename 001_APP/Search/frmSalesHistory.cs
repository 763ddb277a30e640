/*
 * Shows a sales history list built on frmHistoryBase, keyed by customer. SubInitProperties sets
 * the title, the class name, the customer filter members and the columns to fetch, after the base
 * has set its defaults. FntGenerateFilterPanel keeps the base filter panel and appends a hidden
 * intCustID control. FntGenerateViewCell appends customer, date, transaction, price and quantity
 * labels to the base row panel.
 */
using IxroNix.Base;
using TorroTec.CustomControl;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace IxroNix.Search
{
    public class frmSalesHistory : frmHistoryBase
    {
        public frmSalesHistory(JObject jData) : base(jData, true)
        {
           
        }

        /// <summary>
        /// Whatever the base builds from jData, rptToFill and blnShowFilterControl is kept
        /// unchanged; the extra control is only added after its existing children.
        /// </summary>
        protected override CustomizeXPanel FntGenerateFilterPanel(JObject jData, CustomizeXGridView rptToFill, bool blnShowFilterControl)
        {
            CustomizeXPanel pnlMain = base.FntGenerateFilterPanel(jData, rptToFill, blnShowFilterControl);

            // Hidden control bound to intCustID, the same field named by CustFilterValueMember,
            // with a FillControlValue of -1; being invisible, the user cannot edit it on this
            // panel.
            pnlMain.Children.Add(new CustomizeXNumericUpDown()
            {
                IsVisible = false,
                DatabaseFieldName = "intCustID",
                FillControlValue = -1,
            });
            
            return pnlMain;
        }

        protected override void SubInitProperties(JObject jData)
        {
            // Calls the base first, so the assignments below replace any defaults it sets and are
            // not overwritten by them.
            base.SubInitProperties(jData);

            this.Title = "Sales History";
            this.ClassNameEntry = "GARMENIXClass.clsSalHistory";

            CustFilterDisplayMember = "varCustNm";
            CustFilterValueMember = "intCustID";

            // Comma-separated with no spaces; intRecordCount and intCustID are fetched without a
            // label, and each of the other six columns feeds one label below.
            ReturnColumnsEntry = "intRecordCount,intCustID,varCustNm,dtTrxDate,varTrxType,varTrxNo,decUnitPrice,decOrderQty";
        }

        protected override CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXLabel lblCustomerName = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Highlight,
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varCustNm",
            };

            // The "dd MMM yyyy" pattern gives a two-digit day, an abbreviated month name and a
            // four-digit year.
            CustomizeXLabel lblTrxDate = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Warning,
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "dtTrxDate",
                BindFormat = "{0:dd MMM yyyy}",
            };

            // The "{0} -" format adds a trailing dash so that, beside lblTrxNo in the horizontal
            // panel below, a type "SO" and a number "88" read as "SO - 88".
            CustomizeXLabel lblTrxType = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Warning,
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTrxType",
                BindFormat = "{0} -",
            };

            CustomizeXLabel lblTrxNo = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Warning,
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTrxNo",
            };

            // N2 adds group separators and two decimals, so 0.5 shows as "$: 0.50".
            CustomizeXLabel lblUnitPrice = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Highlight,
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decUnitPrice",
                BindFormat = "$: {0:N2}",
            };

            // With N2, whole quantities still show two decimals, so 12 shows as "Q: 12.00".
            CustomizeXLabel lblOrderQty = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.Warning,               
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decOrderQty",
                BindFormat = "Q: {0:N2}",
            };

            // pnlDesc expands into the width left over after the fixed 100-unit pnlQuantity, and
            // tail truncation shortens long customer names instead of pushing the price column
            // aside.
            CustomizeXPanel pnlDesc = new CustomizeXPanel()
            {
                Children =
                {
                    lblCustomerName,
                    lblTrxDate,
                    new CustomizeXPanel()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            lblTrxType,
                            lblTrxNo,
                        }
                    },
                },

                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            CustomizeXPanel pnlQuantity = new CustomizeXPanel()
            {
                Children =
                {
                    lblUnitPrice,
                    lblOrderQty,
                },
                Spacing = 0,
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            };

            // The base row comes first, and these two panels are appended after any children it
            // already has.
            CustomizeXPanel pnlViewCell = base.FntGenerateViewCell();

            pnlViewCell.Children.Add(pnlDesc);
            pnlViewCell.Children.Add(pnlQuantity);

            return pnlViewCell;
        }
    }
}
