/*
 * Shows a paged, one-column history list for a record, with a period picker and an optional
 * customer filter. The constructor calls SubInitProperties first, builds the period combo and
 * hidden date boxes, then the grid and filter panel, and sets the period last.
 * CmbFilter_SelectedIndexChanged turns the period into a date range in the hidden boxes and has
 * SubGenerateGridViewData reload from the server with the filter panel posted. Each load caches
 * the grid's rows in RptJsonCache and rebuilds the customer combo from them, and picking a
 * customer filters that cache locally without a server call. Further pages arrive through
 * SubLoadNextPage, wired as the grid's AppendResult, which appends instead of clearing.
 */
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace IxroNix.Base
{
    /// <summary>
    /// Subclasses tailor it by overriding SubInitProperties to set the query and customer-filter
    /// properties, and FntGenerateViewCell to draw each row.
    /// </summary>
    public class frmHistoryBase : CustomizeXContentPage
    {
        #region Private Member Variable

        private string varReturnColumnsEntry;
        private CustomizeXGridView rptResult;
        private CustomizeXPanel pnlFilter;
        /// <summary>
        /// Created only when the filter control is shown and null otherwise, which
        /// SubGenerateGridViewData checks before loading.
        /// </summary>
        private CustomizeXComboBox cmbCustFilter;
        /// <summary>
        /// Hidden boxes for the period range, with DatabaseFieldName dtTrxDateFrom and dtTrxDateTo;
        /// they are children of pnlFilter, the panel passed as the views to post on each retrieval.
        /// </summary>
        private CustomizeXTextBox txtPeriodFrom;
        private CustomizeXTextBox txtPeriodTo;
        /// <summary>
        /// CmbFilter_SelectedIndexChanged relies on this item order: indexes 0 to 3 pick a span,
        /// and anything else means All.
        /// </summary>
        private CustomizeXComboBox cmbFilter;

        #endregion

        #region Constructor

        public frmHistoryBase(JObject jData, bool blnShowFilterControl)
        {
            // Runs before any control is built, so an override's values for the query names,
            // CustFilterDisplayMember and CustFilterValueMember are in place when
            // FntGenerateFilterPanel and the first load read them.
            SubInitProperties(jData);

            // Built before FntGenerateFilterPanel, which adds cmbFilter and both hidden date boxes
            // to the panel; creating them later would hand that method null controls.
            cmbFilter = new CustomizeXComboBox { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, TabSkip = true, Theme = ModLibVariable.EnmThemeOption.ComboBox_CBX7, BaseID = "cmbFilter" };
            foreach (string varPeriod in new string[] { "3 Months", "6 Months", "1 Year", "2 Years", "All" })
            {
                cmbFilter.Items.Add(varPeriod);
            }
            txtPeriodFrom = new CustomizeXTextBox { IsVisible = false, DatabaseFieldName = "dtTrxDateFrom" };
            txtPeriodTo = new CustomizeXTextBox { IsVisible = false, DatabaseFieldName = "dtTrxDateTo" };

            rptResult = FntGenerateGridView(jData);
            pnlFilter = FntGenerateFilterPanel(jData, rptResult, blnShowFilterControl);
            // Assigned as the grid's AppendResult action, so further pages load through
            // SubLoadNextPage, which appends rather than replaces.
            rptResult.AppendResult = SubLoadNextPage;
            Content = FntGenerateMainPanel(jData, pnlFilter, rptResult);

            // Set last, after FntGenerateFilterPanel has attached CmbFilter_SelectedIndexChanged,
            // so the change can reach that handler and run the first load for the 3 Months range.
            cmbFilter.SelectedIndex = 0;
        }

        #endregion

        #region Protected Property

        /// <summary>
        /// Table name for the retrieval request; the base sets SearchProperty, the same name as the
        /// filter panel's JsonPostDataTableName.
        /// </summary>
        protected string ReturnTableNameEntry { get; set; }

        protected string FunctionNameEntry { get; set; }

        protected string ClassNameEntry { get; set; }

        /// <summary>
        /// Column list for the retrieval; like ClassNameEntry, nothing in this class assigns it, so
        /// it is null unless a subclass sets it in SubInitProperties.
        /// </summary>
        protected string ReturnColumnsEntry {
            get {
                return varReturnColumnsEntry;
            }
            set {
                varReturnColumnsEntry = value;
            }
        }

        /// <summary>
        /// Column names in each result row used as the customer combo's text and key; read when the
        /// combo is built and on every rebuild and filter.
        /// </summary>
        protected string CustFilterDisplayMember { get; set; }
        protected string CustFilterValueMember { get; set; }

        /// <summary>
        /// All rows loaded so far, kept apart from the grid's source so the customer filter can
        /// narrow the grid and later restore it.
        /// </summary>
        private JArray RptJsonCache { get; set; }

        #endregion

        #region Protected Sub-Procedures

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived class's own
        /// constructor body; it should rely only on jData and field initializers.
        /// </summary>
        protected virtual void SubInitProperties(JObject jData)
        {
            this.Title = "History Base";
            ReturnTableNameEntry = "SearchProperty";
            FunctionNameEntry = "SubSearchSelect";

            this.LoadingControlDirection = EnmStandardControlDirection.Tab;
            this.MessageControlDirection = EnmStandardControlDirection.Tab;
        }

        /// <summary>
        /// async void, so callers cannot await it; the catch below keeps retrieval errors from
        /// escaping and shows them as a warning. Both callers here pass a callback that rebuilds
        /// the customer combo.
        /// </summary>
        protected virtual async void SubGenerateGridViewData(CustomizeXGridView rptToFill, Action fntCallback, bool blnIsClearData, params Layout<View>[] arrViewsToPost)
        {
            try
            {
                // While a customer is picked the grid holds only that customer's rows, so loading
                // here would merge into that subset and then cache it; index 0, -1 or no combo
                // lets the load go on.
                if(cmbCustFilter != null && cmbCustFilter.SelectedIndex > 0)
                {
                    return;
                }

                // True for a period change, which replaces the list; false for paging, which adds
                // to it.
                if (blnIsClearData == true)
                {
                    rptToFill.ItemSourceJSon = null;
                }

                // Each argument is a one-element collection describing a single request, with the
                // grid's CurrentPage and PagePerCount as paging and the filter panel's controls as
                // posted values; only the first returned array is used.
                ObservableCollection<JArray> jaReturn =
                     await ModLibPublic.FntGeneralRetrieveData(
                        this,
                        this.CancelToken,
                        "",
                        ModLibVariable.EnmRetrieveDataBehaviour.DatabaseToJsonArray,
                        new ObservableCollection<string>() { "true" },
                        new ObservableCollection<string>() { ReturnTableNameEntry },
                        new ObservableCollection<string>() { ReturnColumnsEntry },
                        new ObservableCollection<string>() { null },
                        new ObservableCollection<string>() { FunctionNameEntry },
                        new ObservableCollection<string>() { ClassNameEntry },
                        new ObservableCollection<string>() { ModLibVariable.charUserID },
                        new ObservableCollection<string>() { ModLibVariable.charPassword },
                        new ObservableCollection<int>() { 0 },
                        new ObservableCollection<string>() { null },
                        new ObservableCollection<int>() { rptToFill.CurrentPage },
                        new ObservableCollection<int>() { rptToFill.PagePerCount },
                        new ObservableCollection<Layout<View>[]>() { arrViewsToPost }
                        );

                rptToFill.SubMergeData(jaReturn[0], false);
                // Cached after the merge, so it holds every page loaded so far, not just the last
                // one.
                RptJsonCache = rptToFill.ItemSourceJSon;

                if (fntCallback != null)
                {
                    fntCallback();
                }
            }
            catch (Exception ex)
            {
                this.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        protected virtual void SubGenerateCustomerComboBoxData(CustomizeXPanel pnlFilter, CustomizeXGridView rptListing)
        {
            // Found by its BaseID inside the given panel; this local hides the field of the same
            // name.
            CustomizeXComboBox cmbCustFilter = pnlFilter.FntFindControlByID("cmbCustFilter") as CustomizeXComboBox;

            //If the combobox is not found, mean that it is not library type, do not fill any record.
            if (cmbCustFilter != null)
            {
                // Starts with a -1 / -- ALL -- entry, which CmbCustFilter_SelectedIndexChanged
                // treats as show all.
                JArray jaCustDS = new JArray();
                List<string> liValueMember = new List<string>();
                JObject jAllDS = new JObject();
                jAllDS.Add(CustFilterValueMember, "-1");
                jAllDS.Add(CustFilterDisplayMember, "-- ALL --");
                jaCustDS.Add(jAllDS);

                if (rptListing.ItemSourceJSon != null)
                {
                    foreach (var item in rptListing.ItemSourceJSon)
                    {
                        string strValueMember = item[CustFilterValueMember].ToString();
                        string strDisplayMember = item[CustFilterDisplayMember].ToString();

                        // Keyed on the value member, so the first display text seen for a value
                        // wins; rows (101, Beta), (102, Alpha), (101, Beta) give entries -1, 101
                        // and 102.
                        if (!liValueMember.Contains(strValueMember))
                        {
                            JObject jNewDs = new JObject();
                            jNewDs.Add(CustFilterValueMember, strValueMember);
                            jNewDs.Add(CustFilterDisplayMember, strDisplayMember);

                            jaCustDS.Add(jNewDs);
                            liValueMember.Add(strValueMember);
                        }
                    }
                }

                //Sorting via JToken
                jaCustDS = JsonConvert.DeserializeObject<JArray>(JsonConvert.SerializeObject(jaCustDS.OrderBy(x => x[CustFilterDisplayMember])));

                // Clearing the selection resets the filter; if the combo raises
                // SelectedIndexChanged for it, the handler's -1 branch shows the full cache.
                cmbCustFilter.SelectedIndex = -1;
                cmbCustFilter.Items.Clear();

                if (jaCustDS.Count > 0)
                {
                    cmbCustFilter.ItemSourceJSon = jaCustDS;
                }
            }
        }

        protected virtual void CmbCustFilter_SelectedIndexChanged(object sender, EventArgs e, CustomizeXPanel pnlFilter, CustomizeXGridView rptToFill)
        {
            // Filtering is done locally from RptJsonCache with no server call; the grid's source
            // is replaced while the cache is left intact.
            CustomizeXComboBox cmbCurr = sender as CustomizeXComboBox;
            JArray jaToPost = new JArray();

            // Both -1 (nothing picked) and the -1 value of the ALL entry fall through to showing
            // everything.
            if (cmbCurr.SelectedIndex != -1 && cmbCurr.SelectedItem(CustFilterValueMember) != "-1")
            {
                //Filter by selected customer
                foreach (var item in RptJsonCache.Where(x => x[CustFilterValueMember]?.ToString() == cmbCurr.SelectedItem(CustFilterValueMember)))
                {
                    // Keys are compared as strings; rows without the column give null and are left
                    // out.
                    jaToPost.Add(item);
                }

                rptToFill.ItemSourceJSon = jaToPost;
            }
            else
            {
                //Show all
                rptToFill.ItemSourceJSon = RptJsonCache;
            }
        }

        /// <summary>
        /// Stacks the filter panel above the grid's MainLayout.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel(JObject jData, CustomizeXPanel pnlFilter, CustomizeXGridView rptResult)
        {
            CustomizeXPanel pnlMain = new CustomizeXPanel()
            {
                Spacing = -1
            };

            pnlMain.Children.Add(pnlFilter);
            pnlMain.Children.Add(rptResult.MainLayout);

            return pnlMain;
        }

        /// <summary>
        /// Builds the period row, the optional customer row and the hidden value boxes, and wires
        /// both combos' change handlers; the customer handler captures rptToFill and the returned
        /// panel.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateFilterPanel(JObject jData, CustomizeXGridView rptToFill, bool blnShowFilterControl)
        {
            //This is the control to store the invoice ID value. When filter changed, the inv id wont change
            CustomizeXTextBox txtIDCont = new CustomizeXTextBox()
            {
                IsVisible = false,
                DatabaseFieldName = "intInvID"
            };

            //Init GUI Control
            CustomizeXPanel pnlCustFilter = null;

            if (blnShowFilterControl == true)
            {
                pnlCustFilter = new CustomizeXPanel()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };
                    pnlCustFilter.Children.Add(
                        new CustomizeXLabel()
                        {
                            VerticalOptions = LayoutOptions.Center,
                            FontFamily = FontAwesome.FontFamily,
                            Text = FontAwesome.FAFilter,
                            Theme = ModLibVariable.EnmThemeOption.Card_BlueText_White
                        }
                    );

                // Stored in the field so SubGenerateGridViewData can check it; DisplayMember and
                // ValueMember are read now, which is why SubInitProperties must set them first.
                cmbCustFilter = new CustomizeXComboBox()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    DisplayMember = CustFilterDisplayMember,
                    ValueMember = CustFilterValueMember,
                    DropDownTextSize = 20,
                    TabSkip = true,
                    Theme = ModLibVariable.EnmThemeOption.ComboBox_CBX7,
                    BaseID = "cmbCustFilter",
                    SelectedIndex = 0
                };
                pnlCustFilter.Children.Add(cmbCustFilter);
            }

            CustomizeXPanel pnlFilter = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Theme = ModLibVariable.EnmThemeOption.Layout_LAY2,
                JsonPostDataTableName = "SearchProperty"
            };

            pnlFilter.Children.Add(
                new CustomizeXPanel()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    Children =
                    {
                        new CustomizeXLabel()
                        {
                            VerticalOptions = LayoutOptions.Center,
                            FontFamily = FontAwesome.FontFamily,
                            Text = FontAwesome.FACalendar
                        },
                        cmbFilter
                    }
                }
            );
            pnlFilter.Children.Add(txtIDCont);
            pnlFilter.Children.Add(txtPeriodFrom);
            pnlFilter.Children.Add(txtPeriodTo);

            if (blnShowFilterControl == true)
            {
                // Inserted at index 1 so the customer row sits right under the period row, ahead
                // of the hidden boxes.
                pnlFilter.Children.Insert(1, pnlCustFilter);
            }

            //For insert only, if there is no json data, leave it panel blank
            if (jData != null)
            {
                // A null jData leaves the ID box empty.
                txtIDCont.FillControlValue = jData[txtIDCont.DatabaseFieldName];
            }

            // Attached here, before the constructor sets cmbFilter.SelectedIndex, so that first
            // selection can trigger a load.
            cmbFilter.SelectedIndexChanged += CmbFilter_SelectedIndexChanged;

            if (blnShowFilterControl == true)
            {
                // The lambda passes the panel and grid along, since the handler's signature adds
                // them to the usual sender and args.
                cmbCustFilter.SelectedIndexChanged += (object sender, EventArgs e) => { CmbCustFilter_SelectedIndexChanged(sender, e, pnlFilter, rptToFill); };
            }

            return pnlFilter;
        }

        /// <summary>
        /// Turns the period choice into a From date and reloads from scratch; index 1 (6 Months)
        /// gives From as now minus 6 months and To as now plus 1 month.
        /// </summary>
        private void CmbFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            DateTime dtCurr = DateTime.Now;

            switch (cmbFilter.SelectedIndex)
            {
                case 0:
                    //3 Months
                    dtCurr = dtCurr.AddMonths(-3);
                    break;
                case 1:
                    //6 Months
                    dtCurr = dtCurr.AddMonths(-6);
                    break;
                case 2:
                    //1 Year
                    dtCurr = dtCurr.AddYears(-1);
                    break;
                case 3:
                    //2 Year
                    dtCurr = dtCurr.AddYears(-2);
                    break;
                default:
                    // All, or no selection (-1), reaches back 100 years and so acts as no lower
                    // bound.
                    dtCurr = dtCurr.AddYears(-100);
                    break;
            }

            // The u format writes a yyyy-MM-dd HH:mm:ssZ string, which is the value posted for
            // dtTrxDateFrom and dtTrxDateTo.
            txtPeriodFrom.FillControlValue = dtCurr.ToString("u");
            txtPeriodTo.FillControlValue = DateTime.Now.AddMonths(1).ToString("u");

            // True clears the grid first so the new range replaces old rows, and the callback
            // rebuilds the customer list from what was loaded.
            SubGenerateGridViewData(rptResult, () => { SubGenerateCustomerComboBoxData(pnlFilter, rptResult); }, true, pnlFilter);
        }

        /// <summary>
        /// PagePerCount is the page size sent with every retrieval, rows are drawn by
        /// FntGenerateViewCell, and the header shows charItemCode from jData.
        /// </summary>
        protected virtual CustomizeXGridView FntGenerateGridView(JObject jData)
        {
            CustomizeXGridView rptToFill = new CustomizeXGridView(
                new CustomizeXGridViewSetting("OneColumn")
                {
                    MaxColumns = 1,
                    ItemTemplate = new DataTemplate(FntGenerateViewCell),
                    Theme = ModLibVariable.EnmThemeOption.Presenter_PRS26
                }
            )
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ShowRecordHeader = true,
                SelectMethod = ModLibVariable.EnmDataGridSelectMethod.CellSelect,
                PagePerCount = 100,
                SelectedCheck = false,
                HeaderIcon = new List<CustomizeXIconText>()
                {
                    new CustomizeXIconText()
                    {
                        IconFontFamily = "Arial",
                        IconText = (string)jData["charItemCode"],
                        IconFontSize = 20,
                        IconTextColor = Color.Black
                    }
                }
            };

            return rptToFill;
        }

        /// <summary>
        /// Row template for the grid; the base cell is an empty horizontal panel, so subclasses
        /// override it to show the row's fields.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXPanel pnlCell = new CustomizeXPanel()
            {
                Padding = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BaseID = "pnlCellHistoryBase"
            };

            return pnlCell;
        }

        /// <summary>
        /// Loads later pages; false keeps the loaded rows so the new page merges onto them, and the
        /// customer combo is rebuilt to include any new customers.
        /// </summary>
        private void SubLoadNextPage()
        {
            SubGenerateGridViewData(rptResult, () => { SubGenerateCustomerComboBoxData(pnlFilter, rptResult); }, false, pnlFilter);
        }

        #endregion
    }
}
