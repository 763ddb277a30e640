/*
 * Lists sales orders in the inherited listing and opens a blank sales order form for adding one.
 * SubInitProperties supplies the columns fetched for each row and the server class name. The row
 * template binds its labels to those columns by name. Printing is not offered here, and the print
 * button only shows a notice.
 */
using IxroNix.Base;
using System;
using Xamarin.Forms;
using TorroTec.CustomControl;
using PeldaVia.Public;
using PeldaVia.Class;

namespace IxroNix.Transaction
{
    public class frmSalesOrderListing : frmTransactionListingBase
    {
        public frmSalesOrderListing() : base(true,true,false)
        {

        }
        
            
        
        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            Title = "Sales Order";
            // Each label in FntGenerateListingGridViewViewCell binds to one of these names, so
            // dtSODate, decSOTrxAmt and charDisplayStatus must stay listed for their labels to
            // fill.
            ReturnColumnName = "varTrxNo,dtSODate,charRef,varCustNm,decSOTrxAmt,decGSTAmt,charDisplayStatus,intSONo,varCreatedBy";
            PropertyClassName = "GARMENIXClass.clsSO";
        }

        protected override void TbiAdd_Clicked(object sender, EventArgs e)
        {
            // No row data is handed to the new form.
            Navigation.PushAsync(new frmSalesOrder());
        }

        protected override async void TbiPrint_Clicked(object sender, EventArgs e)
        {

            // The handler ends once the notice is dismissed, and no data is fetched.
            await DisplayAlert("Sales Order", "Printing not available in Sales Order!", "Yes");

        }

        /// <summary>
        /// Uses the same layout as the delivery order listing, except that the right column, fixed
        /// at 150 wide, also shows the status text under the order and GST amounts.
        /// </summary>
        protected override CustomizeXPanel FntGenerateListingGridViewViewCell()
        {
            // " - {0}" separates the number from the reference label before it, so reference A12
            // and number 7 read "A12 - 7".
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
                DatabaseFieldName = "dtSODate",
                BindFormat = "{0:dd MMM yyyy}",
            };
            // N2 shows two decimals with group separators, so 1234.5 becomes "$: 1,234.50" under
            // an en-US style culture.
            CustomizeXLabel lblSOAmt = new CustomizeXLabel()
            {
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decSOTrxAmt",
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
            CustomizeXLabel lblStatus = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "charDisplayStatus",
                Theme = ModLibVariable.EnmThemeOption.Txt_Body1_Bold,
            };

            CustomizeXPanel panelLeft = new CustomizeXPanel() {Spacing=0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
            panelLeft.Children.Add(lblCustNm);
            panelLeft.Children.Add(lblDate);
            panelLeft.Children.Add(new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Children = { lblRef, lblTrxNo } });

            CustomizeXPanel panelRight = new CustomizeXPanel() {Spacing=0, WidthRequest=150,HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            panelRight.Children.Add(lblSOAmt);
            panelRight.Children.Add(lblGSTAmt);
            panelRight.Children.Add(lblStatus);

            // The left and right columns are appended after the base panel's existing children, so
            // they follow those children in its order.
            CustomizeXPanel xPanel = base.FntGenerateListingGridViewViewCell();
            xPanel.Children.Add(panelLeft);
            xPanel.Children.Add(panelRight);
            return xPanel;
        }
    }
}
