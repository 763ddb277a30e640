/*
 * Builds a page showing one supplier's aging summary above a paged ledger list. The constructor
 * first creates the container panels, a search panel holding the supplier id and a date range, and
 * a one-column grid, then stacks them in a vertical scroll view. It then starts two async
 * retrievals without waiting for them, and both take their criteria from the search panel. One
 * turns the single summary record into label rows split across two columns. The other merges
 * ledger rows into the grid, and the grid's AppendResult callback is wired to that same ledger
 * retrieval.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using TorroTec.CustomControl;
using PeldaVia.Public;

namespace IxroNix.Supplier
{
    public class frmSupplierAccountInfo : CustomizeXContentPage
    {
        /// <summary>
        /// Supplier id given to the constructor; FntGenerateSearchPanel reads it to fill the search
        /// panel's intSuppID control.
        /// </summary>
        private int intSuppIDPass;
        private CustomizeXPanel pnlSearch;
        private CustomizeXGridView rptResult;
        private CustomizeXPanel pnlSuppAgingContainer;
        private CustomizeXPanel pnlForSupplierLedger;

        //Constructor

        public frmSupplierAccountInfo(int intSuppID, string varSuppNm)
        {
            // Created before FntGenerateMainPanel runs, because that method places this panel into
            // the page; the summary rows are added to it only after the data returns.
            pnlSuppAgingContainer = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Theme = ModLibVariable.EnmThemeOption.WindowBackground
            };

            pnlForSupplierLedger = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Theme = ModLibVariable.EnmThemeOption.WindowBackground
            };

            Title = varSuppNm;

            // Must be assigned before FntGenerateSearchPanel is called, or the supplier-id control
            // would be filled with 0.
            intSuppIDPass = intSuppID;
            pnlSearch = FntGenerateSearchPanel();
            // The grid must exist before FntGenerateMainPanel, which places rptResult.MainLayout
            // into the page.
            rptResult = FntGenerateRepeater();
            Content = FntGenerateMainPanel();

            // Neither call is awaited, so the constructor returns while both retrievals are still
            // running; each one shows its own failures as a warning message.
            SubRetrieveData(pnlSearch);
            // Whenever the grid raises AppendResult, it reruns the ledger retrieval with the
            // grid's CurrentPage and PagePerCount at that moment.
            rptResult.AppendResult = () =>
            {
                SubGenerateRepeaterData();
            };
            SubGenerateRepeaterData();
        }

        //Method

        protected virtual async void SubRetrieveData(params Layout<View>[] arrControl)
        {
            // The catch also covers failures in SubGenerateSupplierAgingSummary, such as an empty
            // result. An async void method has no caller that could observe an exception.
            try
            {
                // Runs SubSearchSelect against the aging-summary class with page 0 and count 0.
                // The criteria come from the layouts passed in, which the constructor sets to
                // pnlSearch.
                ObservableCollection<JArray> objData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.ClearContainerFirst, new ObservableCollection<string> { "false" }, new ObservableCollection<string> { "InsertUpdate" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null }, new ObservableCollection<string> { "SubSearchSelect" }, new ObservableCollection<string> { "GARMENIXClass.clsSuppAgingSumm" }, new ObservableCollection<string> { ModLibVariable.charUserID }, new ObservableCollection<string> { ModLibVariable.charPassword }, new ObservableCollection<int> { 0 }, new ObservableCollection<string> { null }, new ObservableCollection<int> { 0 }, new ObservableCollection<int> { 0 }, new ObservableCollection<Layout<View>[]> { arrControl });

                SubGenerateSupplierAgingSummary(objData);
            }
            catch (Exception myEx)
            {
                MessageControl.SubSetMessage("Warning", myEx.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Lays out every field of the first record of the first table as a "name : value" row.
        /// Rows go into a left and a right column by their position among the fields that are kept.
        /// </summary>
        protected virtual void SubGenerateSupplierAgingSummary(ObservableCollection<JArray> jData)
        {
            CustomizeXPanel LayoutLeft = new CustomizeXPanel
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            CustomizeXPanel LayoutRight = new CustomizeXPanel
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End
            };

            // Counts only kept fields, so the skipped fields do not shift the split between the
            // two columns.
            int idx = 0;

            //Filter out unwanted fields
            string[] arrUnwantedfield = new[] { "intSuppID", "intMaxPageCount", "intAutoIncrementNoClass" };

            // Reads only jData[0][0]. An empty result makes the indexing throw, and the caller's
            // catch turns that into a warning.
            foreach (var myToken in jData[0][0])
            {
                // The cast expects the record to be a JSON object whose children are all
                // properties.
                JProperty myProp = (JProperty)myToken;

                string FieldName = myProp.Name;
                JToken FieldValue = myProp.Value;

                // A row is built for every field, but a row for an unwanted field is never added
                // to either column.
                CustomizeXLabel lblFieldName = new CustomizeXLabel
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center,
                    Theme = ModLibVariable.EnmThemeOption.ControlBackground,
                    MinimumWidthRequest = 70,
                    WidthRequest = 70,
                    FillControlValue = FieldName
                };

                CustomizeXLabel lblColon = new CustomizeXLabel { VerticalOptions = LayoutOptions.Center, Theme = ModLibVariable.EnmThemeOption.ControlBackground, Text = ":" };

                // The value is shown in N2 format, so 1234.5 appears as 1,234.50 under an English
                // culture.
                CustomizeXLabel lblValue = new CustomizeXLabel { VerticalOptions = LayoutOptions.Center, Theme = ModLibVariable.EnmThemeOption.Label, BindFormat = "{0:N2}", FillControlValue = FieldValue };

                CustomizeXPanel pnlLeftLayout = new CustomizeXPanel
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lblFieldName, lblColon }
                };

                CustomizeXPanel pnlRow = new CustomizeXPanel
                {
                    Children = { pnlLeftLayout, lblValue }
                };

                // On devices wider than 320 units the name and value sit side by side; otherwise
                // the row keeps the panel's default orientation.
                if (ModLibPublic.FntDeviceWidth() > 320)
                    pnlRow.Orientation = StackOrientation.Horizontal;


                if (!arrUnwantedfield.Contains(FieldName))
                {
                    // The left column takes the first ceil(kept / 2) rows. With 7 kept fields,
                    // ceil(3.5) = 4, so idx 0–3 go left and idx 4–6 go right. The count is
                    // recomputed on every pass but gives the same result each time.
                    if (idx < Math.Ceiling((double)jData[0][0].Cast<JProperty>().Count(p => !arrUnwantedfield.Contains(p.Name)) / 2))
                    {
                        LayoutLeft.Children.Add(pnlRow);
                    }
                    else
                    {
                        LayoutRight.Children.Add(pnlRow);
                    }

                    idx++;
                }
            }

            // Each call appends another left/right pair to the container; this method never clears
            // it.
            pnlSuppAgingContainer.Children.Add(LayoutLeft);
            pnlSuppAgingContainer.Children.Add(LayoutRight);
        }

        protected virtual async void SubGenerateRepeaterData()
        {
            try
            {
                // Asks the ledger class for the listed columns only. It passes the grid's current
                // page and PagePerCount, which FntGenerateRepeater sets to 100, and uses pnlSearch
                // for the criteria.
                ObservableCollection<JArray> objData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.ClearContainerFirst, new ObservableCollection<string> { "false" }, new ObservableCollection<string> { "InsertUpdate" }, new ObservableCollection<string> { "varTypeDesc,varTrxNo,dtTrxDate,decBalanceAmt,intRefNo,decLedgerAmt" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { "SubSearchSelect" }, new ObservableCollection<string> { "GARMENIXClass.clsSuppLedger" }, new ObservableCollection<string> { ModLibVariable.charUserID }, new ObservableCollection<string> { ModLibVariable.charPassword }, new ObservableCollection<int> { 0 }, new ObservableCollection<string> { null }, new ObservableCollection<int> { rptResult.CurrentPage }, new ObservableCollection<int> { rptResult.PagePerCount }, new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnlSearch } });

                // Only the first returned table is merged into the grid.
                rptResult.SubMergeData(objData[0], false);
            }
            catch (Exception myEx)
            {
                MessageControl.SubSetMessage("Warning", myEx.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        protected virtual CustomizeXPanel FntGenerateSearchPanel()
        {
            // If today falls in month M of year Y, the range runs from day 2 of month M in year
            // Y−1 to day 1 of month M+1 in year Y. AddMonths rolls December over into January of
            // the next year.
            DateTime dtFrom = new DateTime(DateTime.Today.Year - 1, DateTime.Today.Month, 2);
            DateTime dtTo = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);

            // Both retrievals receive this panel as their control layout. Its three values are
            // tagged by DatabaseFieldName, and the panel itself is tagged with the table name
            // SearchProperty.
            CustomizeXPanel pnlControl = new CustomizeXPanel
            {
                JsonPostDataTableName = "SearchProperty",
                Children = { new CustomizeXNumericUpDown { DatabaseFieldName = "intSuppID", FillControlValue = intSuppIDPass },
                             new CustomizeXDateTimePicker { DatabaseFieldName = "dtTrxDateFrom", FillControlValue = dtFrom },
                             new CustomizeXDateTimePicker { DatabaseFieldName = "dtTrxDateTo", FillControlValue = dtTo}}
            };
            return pnlControl;
        }

        protected virtual CustomizeXScrollView FntGenerateMainPanel()
        {
            // The order of the children sets the screen order: summary header, summary columns,
            // ledger header, then the grid.
            CustomizeXScrollView LayoutCustom = new CustomizeXScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = new CustomizeXPanel { Children = { FntGenerateSuppAgingSummHeaderPanel(), pnlSuppAgingContainer, FntGenerateSuppLedgerHeaderPanel(), rptResult.MainLayout } }
            };
            return LayoutCustom;
        }

        protected virtual CustomizeXPanel FntGenerateSuppLedgerHeaderPanel()
        {
            // Apart from the label text, this header is built the same way as the one in
            // FntGenerateSuppAgingSummHeaderPanel.
            CustomizeXLabel lblResultHeader = new CustomizeXLabel { Theme = ModLibVariable.EnmThemeOption.Header, Text = "Ledger" };
            CustomizeXPanel pnlControl = new CustomizeXPanel { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Theme = ModLibVariable.EnmThemeOption.TitleBar, Children = { lblResultHeader } };
            return pnlControl;
        }

        protected virtual CustomizeXPanel FntGenerateSuppAgingSummHeaderPanel()
        {
            CustomizeXLabel lblResultHeader = new CustomizeXLabel { Theme = ModLibVariable.EnmThemeOption.Header, Text = "Aging Summary" };
            CustomizeXPanel pnlControl = new CustomizeXPanel { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Theme = ModLibVariable.EnmThemeOption.TitleBar, Children = { lblResultHeader } };
            return pnlControl;
        }

        protected virtual CustomizeXGridView FntGenerateRepeater()
        {
            // A single one-column setting whose cells come from FntGenerateViewCell; the template
            // calls that method for each cell it creates.
            return new CustomizeXGridView(new[] { new CustomizeXGridViewSetting("OneColumn") { MaxColumns = 1, ItemTemplate = new DataTemplate(FntGenerateViewCell), Theme = ModLibVariable.EnmThemeOption.ViewCell } })
            {
                SelectMethod = ModLibVariable.EnmDataGridSelectMethod.CtrlClick,
                BackgroundColor = TorroTec.Public.ModGenPub.MeteorColor.WindowBackground,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ShowRecordHeader = false,
                DoubleFingerHint = true,
                SelectedCheck = false,
                PagePerCount = 100
            };
        }

        /// <summary>
        /// Builds one ledger cell. Date, type and transaction number sit on the expanding left
        /// side, and the two amounts sit in a fixed 100-wide block on the right.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXLabel lblTrxDate = new CustomizeXLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "dtTrxDate",
                BindFormat =  "{0:dd MMM yyyy}",
                Theme = ModLibVariable.EnmThemeOption.DataGridText
            };

            CustomizeXLabel lblTrxType = new CustomizeXLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTypeDesc",
                Theme = ModLibVariable.EnmThemeOption.DataGridText
            };

            CustomizeXLabel lblTrxNo = new CustomizeXLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                DatabaseFieldName = "varTrxNo",
                Theme = ModLibVariable.EnmThemeOption.DataGridRowTitle
            };

            CustomizeXLabel lblLedgerAmt = new CustomizeXLabel
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decLedgerAmt",
                BindFormat = "$:{0:N2}",
                Theme = ModLibVariable.EnmThemeOption.DataGridText
            };

            CustomizeXLabel lblBalanceAmt = new CustomizeXLabel
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "decBalanceAmt",
                BindFormat = "B:{0:N2}",
                Theme = ModLibVariable.EnmThemeOption.DataGridRowTitle
            };

            // Hidden control bound to intRefNo. It is never shown; its only job is to drive the
            // visibility rule below.
            CustomizeXNumericUpDown txtRefNo = new CustomizeXNumericUpDown
            {
                HorizontalOptions = LayoutOptions.End,
                DatabaseFieldName = "intRefNo",
                IsVisible = false,
                Theme = ModLibVariable.EnmThemeOption.DataGridText
            };

            CustomizeXPanel pnlContainer = new CustomizeXPanel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children =
                {
                    new CustomizeXPanel{Orientation = StackOrientation.Horizontal, Children = {lblTrxDate, lblTrxType} },
                    lblTrxNo
                }
            };

            CustomizeXPanel pnlSubContainer = new CustomizeXPanel
            {
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children =
                {
                    lblLedgerAmt,
                    lblBalanceAmt,
                    txtRefNo
                }
            };

            // The rule runs each time the bound ref number changes the control's text. A row with
            // intRefNo 0 hides its date and transaction number and shows only the type and the two
            // amounts; any other value shows them again.
            txtRefNo.TextChanged += (s, e) =>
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

            // The left container expands to fill the row, and pnlSubContainer stays at the end
            // with its requested width of 100.
            CustomizeXPanel pnlViewCell = new CustomizeXPanel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.ClickableBackground,
                Children = { pnlContainer, pnlSubContainer }
            };

            return pnlViewCell;
        }
    }
}
