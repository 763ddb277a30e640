/*
 * Defines a ledger card page on top of frmHistoryBase and passes its JObject and false to the base
 * constructor. The init override sets the title, class name entry, requested columns and customer
 * filter members. The row layout binds to those same columns, with customer, date, type and
 * transaction number on the left and order and balance quantities on the right.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using TorroTec;
using TorroTec.CustomControl;
using PeldaVia.Public;

using IxroNix.Base;

namespace IxroNix.Search
{
    public class frmStockLedger : IxroNix.Base.frmHistoryBase
    {
        public frmStockLedger(JObject jData)
            : base(jData, false)
        {
        }

        #region INITs
        protected override void SubInitProperties(JObject jData)
        {
            // Calls the base first, so the values set below replace any the base assigns to the
            // same members.
            base.SubInitProperties(jData);

            this.Title = "Ledger Card";
            ClassNameEntry = "GARMENIXClass.clsStockLedger";
            ReturnColumnsEntry = "intRecordCount,varCustNm,charType,decSPCalcBalanceQty,decOrderQty,dtTrxDate,varTrxNo";
            // The customer filter shows and returns the same field, varCustNm.
            CustFilterDisplayMember = "varCustNm";
            CustFilterValueMember = "varCustNm";
        }
        #endregion INITs


        protected override CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXLabel lblCustNm = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label1Bold, LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "varCustNm" };
            CustomizeXLabel lblTrxDate = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "dtTrxDate", BindFormat = "{0:dd MMM yyyy}" };
            // Type renders as its value followed by " -", so it reads as a prefix to the
            // transaction number beside it in the horizontal row.
            CustomizeXLabel lblType = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "charType", BindFormat = "{0} -" };
            CustomizeXLabel lblTrxNo = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "varTrxNo" };
            // The format adds a prefix, so 12 shows as "Q: 12.00" under an English culture; the
            // balance label below reads "B: " the same way.
            CustomizeXLabel lblOrderQty = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label1Bold, HorizontalOptions = LayoutOptions.End, DatabaseFieldName = "decOrderQty", BindFormat = "Q: {0:N2}" };
            CustomizeXLabel lblBalanceQty = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, HorizontalOptions = LayoutOptions.End, DatabaseFieldName = "decSPCalcBalanceQty", BindFormat = "B: {0:N2}" };

            CustomizeXPanel pnlMain = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, VerticalOptions = LayoutOptions.Center };

            pnlMain.Children.Add(lblCustNm);
            pnlMain.Children.Add(lblTrxDate);

            pnlMain.Children.Add(new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Children = { lblType, lblTrxNo } });

            // A fixed width of 100 keeps the quantities in one column from row to row.
            var pnlQuantity = new CustomizeXPanel() { WidthRequest = 100, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Spacing = 0, Children = { lblOrderQty, lblBalanceQty } };

            // Taken after the labels are built; the base cell's own children come first, then the
            // text panel, then the quantity panel.
            var pnlViewMain = base.FntGenerateViewCell();

            pnlViewMain.Children.Add(pnlMain);
            pnlViewMain.Children.Add(pnlQuantity);

            return pnlViewMain;
        }

    }
}
