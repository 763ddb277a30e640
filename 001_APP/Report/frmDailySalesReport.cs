/*
 * Defines a daily sales report page on top of frmReportBase. It names the stored procedure, result
 * table and columns that the base loads, adds a month-and-year date picker to the base filter
 * panel, and lays out each result row as a column of captions beside a column of amounts. The date
 * picker and the row's date label both bind to dtDate. Each caption on the left sits at the same
 * position as its amount on the right.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using TorroTec;
using TorroTec.CustomControl;
using PeldaVia.Public;

using JalsaLin.ReportBase;

namespace IxroNix.Report
{
    internal class frmDailySalesReport : frmReportBase
    {
        /// <summary>
        /// Filter picker bound to dtDate; with the "MMM yyyy" format and ShowTime false it shows
        /// only month and year, while each row shows a full day.
        /// </summary>
        CustomizeXDateTimePicker dtpDate = new CustomizeXDateTimePicker() { HorizontalOptions = LayoutOptions.FillAndExpand, DatabaseFieldName = "dtDate", DateFormat = "MMM yyyy", ShowTime = false, Theme = ModLibVariable.EnmThemeOption.Entry };

        public frmDailySalesReport() 
        {
            this.Title = "Daily Sales";
        }

        #region CRUD
        /// <summary>
        /// Ignores all three incoming arguments and always hands the base the same procedure name,
        /// table name and comma-separated column list. The list must include every field the row
        /// cell binds, dtDate and the six decimal amounts; intRecordCount is requested but not
        /// displayed in the cell.
        /// </summary>
        protected override void SubGenerateGridViewData(string varSPNm, string varDTNm, string varReturnColumnsEntry)
        {
            base.SubGenerateGridViewData("spSal_DailySalesReportListingSelect", "DSLD", "intRecordCount,dtDate,decTotalAmt,decARAmt,decARDNAmt,decCSAmt,decARCNAmt,decCSReturnAmt");
        }

        #endregion CRUD

        protected override CustomizeXPanel FntGenerateFilterPanel()
        {
            // Starts from the base filter panel so its existing filters stay, then makes it
            // horizontal so the date picker lines up beside them.
            CustomizeXPanel pnlMain = base.FntGenerateFilterPanel();

            pnlMain.Orientation = StackOrientation.Horizontal;

            IList<View> listTmp = pnlMain.Children;

            IList<View> listChildren2 = new List<View>()
                {
                    dtpDate
                };

            // Adds the picker after the base panel's own children rather than replacing them.
            listTmp.AddRange(listChildren2);

            return pnlMain;
        }

        protected override CustomizeXPanel FntGenerateMainPanel()
        {
            return base.FntGenerateMainPanel();
        }

        /// <summary>
        /// Like the main panel override above, this returns the base result unchanged.
        /// </summary>
        protected override CustomizeXGridView FntGenerateGridView()
        {
            return base.FntGenerateGridView();
        }

        protected override CustomizeXPanel FntGenerateViewCell()
        {
            // The row starts from the base cell, so whatever the base puts there comes before the
            // two label columns added below.
            CustomizeXPanel pnlViewMain = base.FntGenerateViewCell();

            // The date heads the left column, matching the total at the top of the right column.
            CustomizeXLabel lblDate = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label1Bold, DatabaseFieldName = "dtDate", BindFormat = "{0:dd MMM yyyy}" };
            CustomizeXLabel lblDO = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "Delivery Order" };
            CustomizeXLabel lblDN = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "Debit Note" };
            CustomizeXLabel lblCN = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "Credit Note" };
            CustomizeXLabel lblCS = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "Cash Sales" };
            CustomizeXLabel lblCSR = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "Cash Sales Return" };

            // Amounts use N2 and are right-aligned, so 1234.5 renders as 1,234.50 under an English
            // culture.
            CustomizeXLabel lblTotalAmt = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label1Bold, DatabaseFieldName = "decTotalAmt", BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.End };
            CustomizeXLabel lblDOAmt = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "DO", DatabaseFieldName = "decARAmt", BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.End };
            CustomizeXLabel lblDNAmt = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "DN", DatabaseFieldName = "decARDNAmt", BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.End };
            CustomizeXLabel lblCNAmt = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "CN", DatabaseFieldName = "decARCNAmt", BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.End };
            CustomizeXLabel lblCSAmt = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "CS", DatabaseFieldName = "decCSAmt", BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.End };
            CustomizeXLabel lblCSRAmt = new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.Label2Small, FillControlValue = "CSR", DatabaseFieldName = "decCSReturnAmt", BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.End };

            // The columns pair by index with equal spacing: Delivery Order with decARAmt, Debit
            // Note with decARDNAmt, Credit Note with decARCNAmt, Cash Sales with decCSAmt and Cash
            // Sales Return with decCSReturnAmt. Reordering one list without the other puts
            // captions beside the wrong amounts.
            var pnlLeftLabel = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 3, Children = { lblDate, lblDO, lblDN, lblCN, lblCS, lblCSR } };
            var pnlRightLabel = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.End, Spacing = 3, Children = { lblTotalAmt, lblDOAmt, lblDNAmt, lblCNAmt, lblCSAmt, lblCSRAmt } };

            pnlViewMain.Children.Add(pnlLeftLabel);
            pnlViewMain.Children.Add(pnlRightLabel);

            return pnlViewMain;
        }
    }
}
