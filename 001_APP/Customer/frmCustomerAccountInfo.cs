/*
 * Builds a page that shows one customer's aging summary above a paged ledger list. The constructor
 * stores the customer id, builds a search panel that holds the id and a date window, builds the
 * one-column grid and lays both sections into a vertical scroll view. It then starts two
 * independent async requests. SubRetrieveData fills the aging container with label rows split
 * across two columns. SubGenerateRepeaterData loads ledger rows into the grid and is also
 * registered as the grid's AppendResult callback. Both requests read their filter values from
 * pnlSearch, which is never placed in the visible layout.
 */
#region System

using System;
using System.Collections.ObjectModel;
using System.Linq;
#endregion

#region PeldaVia

using PeldaVia.Class;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;

#endregion

#region TorroTec

using TorroTec.CustomControl;
using TorroTec.Public;

#endregion

#region Xamarin.Forms

using Xamarin.Forms;

#endregion

namespace IxroNix.Customer
{
    internal class frmCustomerAccountInfo : CustomizeXContentPage
    {
        private int intCustID;

        /// <summary>
        /// pnlSearch carries the filter values sent with every request. pnlCustAgingContainer
        /// starts empty and receives the two columns built by SubGenerateCustomerAgingSumm.
        /// </summary>
        private CustomizeXPanel pnlSearch, pnlCustAgingContainer, pnlForCustomerLedger;

        private CustomizeXGridView rptResult;

        private bool blnIsScrollToTop;

        public frmCustomerAccountInfo(int intCustID, string varTitle)
        {
            // Only an exact empty string falls back to the default title; a null title is passed
            // through as null.
            Title = (varTitle == "") ? "Customer Account Info" : varTitle;

            // The field must be set before FntGenerateSearchPanel runs, because that method copies
            // intCustID into the search panel.
            this.intCustID = intCustID;
            // Both panels must exist before FntGenerateMainPanel, which places
            // pnlCustAgingContainer into the layout and expects it to be filled later.
            pnlCustAgingContainer = new CustomizeXPanel { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.Auto };
            pnlForCustomerLedger = new CustomizeXPanel { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.Auto };

            pnlSearch = FntGenerateSearchPanel();
            // The grid must be created before FntGenerateMainPanel, which reads
            // rptResult.MainLayout and would fail on a null grid.
            rptResult = FntGenerateRepeater();

            Content = FntGenerateMainPanel();

            // Both loaders are async void, so the constructor returns before any data arrives, and
            // the two responses may land in either order.
            SubRetrieveData(pnlSearch);

            // The same method serves as the grid's AppendResult callback and as the direct call
            // that loads the first page.
            rptResult.AppendResult = SubGenerateRepeaterData;
            SubGenerateRepeaterData();

            // Hands the grid the outer scroll view and the grid itself as its over-scroll views,
            // so Content must already be assigned here.
            rptResult.OverScrollTopView = Content;
            rptResult.OverScrollInsideView = rptResult;
        }

        /// <summary>
        /// Each call requests one page of ledger rows, using the grid's current page and its page
        /// size of 30. Any failure is caught and shown as a warning, since an async void method
        /// cannot report errors to its caller.
        /// </summary>
        protected virtual async void SubGenerateRepeaterData()
        {
            try
            {
                // Asks only for the six columns that FntGenerateViewCell binds, filtered by
                // pnlSearch, and keeps only the first returned array. An empty result collection
                // makes the indexer throw, and that error ends up in the catch below.
                JArray jaRet = (
                    await ModLibPublic.FntGeneralRetrieveData(
                        this, CancelToken,
                        "",
                        ModLibVariable.EnmRetrieveDataBehaviour.NoCache,
                        new ObservableCollection<string> { "false" },
                        new ObservableCollection<string> { "InsertUpdate" },
                        new ObservableCollection<string> { "varTypeDesc,varTrxNo,dtTrxDate,decBalanceAmt,intRefNo,decLedgerAmt" },
                        new ObservableCollection<string> { null },
                        new ObservableCollection<string> { "SubSearchSelect" },
                        new ObservableCollection<string> { "GARMENIXClass.clsCustLedger" },
                        new ObservableCollection<string> { ModLibVariable.charUserID },
                        new ObservableCollection<string> { ModLibVariable.charPassword },
                        new ObservableCollection<int> { 0 },
                        new ObservableCollection<string> { null },
                        new ObservableCollection<int> { rptResult.CurrentPage },
                        new ObservableCollection<int> { rptResult.PagePerCount },
                        new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnlSearch } }
                    )
                )[0];

                rptResult.SubMergeData(jaRet, false);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Error, true);
            }
        }

        /// <summary>
        /// The panels passed in supply the filter values. Paging values of 0 are sent because the
        /// aging summary is not paged.
        /// </summary>
        protected virtual async void SubRetrieveData(params Layout<View>[] arrControl)
        {
            try
            {
                ObservableCollection<JArray> jaRet =
                    await ModLibPublic.FntGeneralRetrieveData(
                        this, CancelToken,
                        "",
                        ModLibVariable.EnmRetrieveDataBehaviour.NoCache,
                        new ObservableCollection<string> { "false" },
                        new ObservableCollection<string> { "InsertUpdate" },
                        new ObservableCollection<string> { null },
                        new ObservableCollection<string> { null },
                        new ObservableCollection<string> { "SubSearchSelect" },
                        new ObservableCollection<string> { "GARMENIXClass.clsCustAgingSumm" },
                        new ObservableCollection<string> { ModLibVariable.charUserID },
                        new ObservableCollection<string> { ModLibVariable.charPassword },
                        new ObservableCollection<int> { 0 },
                        new ObservableCollection<string> { null },
                        new ObservableCollection<int> { 0 },
                        new ObservableCollection<int> { 0 },
                        new ObservableCollection<Layout<View>[]> { arrControl }
                    );

                // This runs inside the try, so a malformed or empty response thrown from the
                // builder is also reported as a warning.
                SubGenerateCustomerAgingSumm(jaRet);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Error, true);
            }
        }

        /// <summary>
        /// Only the first row of the first table is used. Each property of that row becomes one
        /// "name : value" line, with values formatted to two decimals. Because the row is cast
        /// property by property, it must be a JSON object.
        /// </summary>
        protected virtual void SubGenerateCustomerAgingSumm(ObservableCollection<JArray> jData)
        {
            CustomizeXPanel pnlLeft = new CustomizeXPanel { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.StartAndExpand };
            CustomizeXPanel pnlRight = new CustomizeXPanel { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.End };

            JToken jtRow = jData[0][0];

            int intRowNo = 0;

            // These fields are read but never displayed. They are left out of both the column
            // split and the row counter.
            string[] strIgnoreRow = new[] { "intCustID", "intMaxPageCount", "intAutoIncrementNoClass", "varCustNm" };

            foreach (JProperty kvFields in jtRow.Cast<JProperty>())
            {
                string varFieldName = kvFields.Name;
                JToken jToken = kvFields.Value;

                CustomizeXLabel lblFieldName = new CustomizeXLabel() { VerticalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, MinimumWidthRequest = 70, WidthRequest = 70 };
                lblFieldName.FillControlValue = varFieldName;

                CustomizeXLabel lblColon = new CustomizeXLabel()
                {
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 10,
                    TextColor = Color.Black,
                    Text = ":"
                };

                CustomizeXLabel lblValue = new CustomizeXLabel()
                {
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = ModGenPub.MeteorColor.GrayDark,
                    BindFormat = "{0:N2}",
                    FillControlValue = jToken,
                };

                // A row is built for every property, including ignored ones, but only rows that
                // pass the check below are added to a column.
                CustomizeXPanel pnlContent = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal }.FntAddControl(lblFieldName, lblColon);
                CustomizeXPanel pnlRow = new CustomizeXPanel().FntAddControl(pnlContent, lblValue);

                // On screens wider than 320 the name and value sit side by side. Otherwise the row
                // keeps the panel's default orientation.
                if (ModLibPublic.FntDeviceWidth() > 320)
                    pnlRow.Orientation = StackOrientation.Horizontal;

                if (!strIgnoreRow.Contains(varFieldName))
                {
                    // The left column takes the first half of the displayed fields, rounded up.
                    // For example, 9 properties with 4 ignored leaves 5 shown; Ceiling(5/2) is 3,
                    // so rows 0 to 2 go left and rows 3 to 4 go right. The count is recomputed for
                    // each property but gives the same value every time.
                    if (intRowNo < (int)Math.Ceiling((double)jtRow.Cast<JProperty>().Count(p => !strIgnoreRow.Contains(p.Name)) / 2))
                        pnlLeft.FntAddControl(pnlRow);
                    else
                        pnlRight.FntAddControl(pnlRow);
                    // The counter only advances for displayed fields, so ignored fields never
                    // shift the split point.
                    intRowNo++;
                }
            }

            // The columns are appended rather than replaced, so a second call would add another
            // pair next to the first.
            pnlCustAgingContainer.FntAddControl(pnlLeft, pnlRight);
        }

        protected virtual CustomizeXPanel FntGenerateSearchPanel()
        {
            // The window runs from day 1 of the current month one year back to day 1 of next
            // month. AddMonths rolls the year over, so in December dtTo falls in January of the
            // following year.
            DateTime dtFrom =
                new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-12),
                dtTo =
                new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);

            // The controls' DatabaseFieldName values become the keys of the "SearchProperty" data
            // posted with each request. Because the panel is not shown, these values stay as set
            // here.
            CustomizeXPanel Result =
            new CustomizeXPanel()
            {
                JsonPostDataTableName = "SearchProperty",
                Theme = ModLibVariable.EnmThemeOption.Auto
            }.FntAddControl
            (
                new CustomizeXNumericUpDown()
                {
                    DatabaseFieldName = "intCustID",
                    FillControlValue = intCustID
                },
                new CustomizeXDateTimePicker()
                {
                    DatabaseFieldName = "dtTrxDateFrom",
                    FillControlValue = dtFrom
                },
                new CustomizeXDateTimePicker()
                {
                    DatabaseFieldName = "dtTrxDateTo",
                    FillControlValue = dtTo
                }
            );

            return Result;
        }

        protected virtual CustomizeXScrollView FntGenerateMainPanel()
        {
            // Fixes the grid's height at 80% of the device height. For example, a device height of
            // 800 gives 640.
            rptResult.MainLayout.HeightRequest = (ModLibPublic.FntDeviceHeight() * 0.8);

            // Top to bottom, the page shows the aging header, the aging columns, the ledger header
            // and the grid.
            CustomizeXScrollView Result = new CustomizeXScrollView() { Orientation = ScrollOrientation.Vertical }.FntAddControl(
                new CustomizeXPanel().FntAddControl(
                    FntGenerateCustAgingSummHeaderPanel(),
                    pnlCustAgingContainer,
                    FntGenerateCustLedgerHeaderPanel(),
                    rptResult.MainLayout                    
                )
            );
            return Result;
        }

        protected virtual CustomizeXPanel FntGenerateCustLedgerHeaderPanel()
        {
            CustomizeXPanel Result =
            new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.Toolbar
            }
            .FntAddControl
            (
                new CustomizeXLabel()
                {
                    Text = "Ledger",
                    Theme = ModLibVariable.EnmThemeOption.H3
                }
            );

            return Result;
        }

        protected virtual CustomizeXPanel FntGenerateCustAgingSummHeaderPanel()
        {
            CustomizeXPanel Result =
            new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.Toolbar
            }
            .FntAddControl
            (
                new CustomizeXLabel()
                {
                    Text = "Aging Summary",
                    Theme = ModLibVariable.EnmThemeOption.H3
                }
            );

            return Result;
        }

        protected virtual CustomizeXGridView FntGenerateRepeater()
        {
            // One column, with one cell per row built by FntGenerateViewCell through a
            // DataTemplate.
            CustomizeXGridView Result =
            new CustomizeXGridView(
                new CustomizeXGridViewSetting("OneColumn")
                {
                    MaxColumns = 1,
                    ItemTemplate = new DataTemplate(FntGenerateViewCell),
                    Theme = ModLibVariable.EnmThemeOption.LR1T1B
                }
            )
            {
                SelectMethod = ModLibVariable.EnmDataGridSelectMethod.Highlight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ShowRecordHeader = false,
                PagePerCount = 30,
                SelectedCheck = false,
                DoubleFingerHint = true
            };

            return Result;
        }

        /// <summary>
        /// Each label binds by DatabaseFieldName to one of the six columns requested in
        /// SubGenerateRepeaterData.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXPanel Result =
            new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.S1
            };

            CustomizeXLabel lblTrxDate =
            new CustomizeXLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "dtTrxDate",
                BindFormat = "{0:dd MMM yyyy}",
                Theme = ModLibVariable.EnmThemeOption.H1
            };
            CustomizeXLabel lblTrxType =
            new CustomizeXLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTypeDesc",
                Theme = ModLibVariable.EnmThemeOption.H1
            };
            CustomizeXLabel lblTrxNo =
            new CustomizeXLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTrxNo",
                Theme = ModLibVariable.EnmThemeOption.H2
            };
            // Amounts show with a prefix and two decimals; for example, a ledger amount of 1234.5
            // renders as "$ :1,234.50" under a culture that uses comma grouping.
            CustomizeXLabel lblTrxLedgerAmt =
            new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decLedgerAmt",
                BindFormat = "$ :{0:N2}",
                Theme = ModLibVariable.EnmThemeOption.H1
            };
            CustomizeXLabel lblTrxBalanceAmt =
            new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decBalanceAmt",
                BindFormat = "B :{0:N2}",
                Theme = ModLibVariable.EnmThemeOption.H2
            };

            // This control is hidden and is used only to receive intRefNo, which drives the
            // visibility rule below.
            CustomizeXNumericUpDown txtRefNo =
            new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "intRefNo",
                IsVisible = false,
                Theme = ModLibVariable.EnmThemeOption.H1
            };

            // A reference number of 0 hides the date and transaction number, leaving the type and
            // the amounts. Any other value shows them again, which matters because cells can be
            // reused for different rows.
            txtRefNo.TextChanged +=
                (s, e) =>
                {
                    if (txtRefNo.NumericValue == 0)
                    {
                        lblTrxDate.IsVisible = false;
                        lblTrxNo.IsVisible = false;
                    }
                    else
                    {
                        lblTrxDate.IsVisible = true;
                        lblTrxNo.IsVisible = true;
                    }
                };

            // On the left, date and type share a line above the transaction number. The right
            // column has a fixed width of 125 and holds the two amounts and the hidden reference
            // control.
            Result.FntAddControl(
                new CustomizeXPanel() { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center }.FntAddControl(
                    new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Fill }.FntAddControl(
                        lblTrxDate,
                        lblTrxType
                    ),
                    new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Fill }.FntAddControl(
                        lblTrxNo
                    )
                ),
                new CustomizeXPanel() { Spacing = 0, WidthRequest = 125, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, MinimumWidthRequest = 125 }.FntAddControl(
                    lblTrxLedgerAmt,
                    lblTrxBalanceAmt,
                    txtRefNo
                )
            );

            return Result;
        }
    }
}
