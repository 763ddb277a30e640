/*
 * Monthly sales report page: a year picker in the filter bar, a stored-procedure query, and a list
 * cell pairing document-type captions with their amounts. The base report class drives the flow.
 * This page supplies the procedure name, result table name and column list, plus the filter
 * control and the cell layout. Each cell is two side panels whose labels line up by position, so
 * both panels must keep the same order and count. Row dates are shown as month and year.
 */
using JalsaLin.Pages;
using JalsaLin.ReportBase;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

namespace IxroNix.Report
{
    class frmMonthlySalesReport : frmReportBase
    {
        /// <summary>
        /// Shows only the year (format yyyy, no time). Its value is bound under dtDate, which is
        /// also a column of the report result.
        /// </summary>
        CustomizeXDateTimePicker dtpDate = new CustomizeXDateTimePicker
        {
            DateFormat = "yyyy",
            ShowTime = false,
            DatabaseFieldName = "dtDate",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Theme = ModLibVariable.EnmThemeOption.NoBorder
        };
        public frmMonthlySalesReport()
        {
            Title = "Monthly Sales";
        }

        /// <summary>
        /// Ignores the arguments it receives and always passes its own: the procedure name, the
        /// table name MSLD and a comma-separated column list.
        /// </summary>
        protected override void SubGenerateGridViewData(string varSPNm, string varDTNm, string varReturnColumnsEntry)
        {
            // Every DatabaseFieldName bound in the view cell appears in this list. intRecordCount
            // is requested but not bound by any label here.
            base.SubGenerateGridViewData("spSal_MonthSalesReportListingSelect", "MSLD", "intRecordCount,dtDate,decTotalAmt,decARAmt,decARDNAmt,decCSAmt,decARCNAmt,decCSReturnAmt");
        }

        protected override CustomizeXPanel FntGenerateFilterPanel()
        {
            CustomizeXPanel pnlResult = base.FntGenerateFilterPanel();
            // Horizontal, so the date picker sits in a row beside whatever the base filter panel
            // already holds.
            pnlResult.Orientation = StackOrientation.Horizontal;
            pnlResult.Children.AddRange(new List<View>
            {
                dtpDate
            });
            return pnlResult;
        }

        protected override CustomizeXPanel FntGenerateMainPanel()
        {
            return base.FntGenerateMainPanel();
        }

        protected override CustomizeXGridView FntGenerateGridView()
        {
            return base.FntGenerateGridView();
        }

        protected override CustomizeXPanel FntGenerateViewCell()
        {
            // Builds on the base cell and adds two panels: captions on the left and amounts on the
            // right.
            CustomizeXPanel pnlResult = base.FntGenerateViewCell();

            // Formats the row date as short month name and year, e.g. a March row shows as "Mar"
            // followed by the year.
            CustomizeXLabel lblHeaderDate = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.HeaderLabel,
                DatabaseFieldName = "dtDate",
                BindFormat = "{0:MMM yyyy}",
            };
            // Fixed caption, paired by position with lblValueDOAmt in the right panel.
            CustomizeXLabel lblHeaderDO = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "Delivery Order",
            };
            CustomizeXLabel lblHeaderDN = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "Debit Note",
            };
            CustomizeXLabel lblHeaderCN = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "Credit Note",
            };
            CustomizeXLabel lblHeaderCS = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "Cash Sales",
            };
            CustomizeXLabel lblHeaderCSR = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "Cash Sales Return",
            };
            // N2 shows two decimals with group separators, e.g. 1234.5 becomes 1,234.50.
            CustomizeXLabel lblHeaderTotalAmt = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.HeaderLabel,
                DatabaseFieldName = "decTotalAmt",
                BindFormat = "{0:N2}",
                HorizontalOptions = LayoutOptions.End
            };
            // Delivery order amount is read from decARAmt and formatted N2 like the total.
            CustomizeXLabel lblValueDOAmt = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "DO",
                DatabaseFieldName = "decARAmt",
                BindFormat = "{0:N2}",
                HorizontalOptions = LayoutOptions.End              
            };
            // Debit note amount is read from decARDNAmt and sits opposite the Debit Note caption.
            CustomizeXLabel lblValueDNAmt = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "DN",
                DatabaseFieldName = "decARDNAmt",
                BindFormat = "{0:N2}",
                HorizontalOptions = LayoutOptions.End               
            };
            // Credit note amount is read from decARCNAmt and sits opposite the Credit Note
            // caption.
            CustomizeXLabel lblValueCNAmt = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "CN",
                DatabaseFieldName = "decARCNAmt",
                BindFormat = "{0:N2}",
                HorizontalOptions = LayoutOptions.End
            };
            CustomizeXLabel lblValueCSAmt = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "CS",
                DatabaseFieldName = "decCSAmt",
                BindFormat = "{0:N2}",
                HorizontalOptions = LayoutOptions.End
            };
            // Cash sales return amount is read from decCSReturnAmt and is the last row in both
            // panels.
            CustomizeXLabel lblValueCSReturnAmt = new CustomizeXLabel
            {
                Theme = ModLibVariable.EnmThemeOption.LabelX6Black,
                FillControlValue = "CSR",
                DatabaseFieldName = "decCSReturnAmt",
                BindFormat = "{0:N2}",
                HorizontalOptions = LayoutOptions.End
            };

            // Left column: date header, then five captions, spaced 3 and expanding to take the
            // free width.
            CustomizeXPanel pnlLeftLabel = new CustomizeXPanel
            {
                Children =
                {
                    lblHeaderDate,
                    lblHeaderDO,
                    lblHeaderDN,
                    lblHeaderCN,
                    lblHeaderCS,
                    lblHeaderCSR
                },
                Spacing = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Right column: total, then five amounts in the same order as the captions, aligned to
            // the end. Reordering one panel without the other puts captions next to the wrong
            // amounts.
            CustomizeXPanel pnlRightLabel = new CustomizeXPanel
            {
                Children =
                {
                    lblHeaderTotalAmt,
                    lblValueDOAmt,
                    lblValueDNAmt,
                    lblValueCNAmt,
                    lblValueCSAmt,
                    lblValueCSReturnAmt
                },
                Spacing = 3,
                HorizontalOptions = LayoutOptions.End
            };

            // Captions are added before amounts, so the left panel comes first among the added
            // children.
            pnlResult.Children.Add(pnlLeftLabel);
            pnlResult.Children.Add(pnlRightLabel);

            return pnlResult;
        }
    }
}
