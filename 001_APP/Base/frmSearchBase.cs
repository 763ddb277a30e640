/*
 * Builds a reusable Xamarin.Forms search page: a filter panel with a search box and button sits
 * above a one-column paged grid. Rows come from ModLibPublic.FntGeneralRetrieveData, driven by the
 * page's function, class, table and column properties. FntGenerateMainPanel is the entry point: it
 * builds the grid, then the filter panel, runs an optional callback, wires paging and loads the
 * first page. The online check box chooses OnlineFirst or OfflineOnly retrieval for the calls
 * shown. The settings properties must be assigned before FntGenerateMainPanel, because the first
 * load reads them at once.
 */
using TorroTec.CustomControl;
using PeldaVia.Public;
using PeldaVia.Interface;
using TorroTec.Public;
using JalsaLin.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace IxroNix.Base
{
    public class frmSearchBase : CustomizeXContentPage
    {
        #region Control

        /// <summary>
        /// Created in the constructor so it exists before any panel is built; its Text is sent as
        /// the search key on every load.
        /// </summary>
        public CustomizeXTextBox txtSearchKey;
        /// <summary>
        /// Starts toggled on, so loads default to OnlineFirst until the user switches it off.
        /// </summary>
        public CustomizeXCheckBox chkOnline;
        private CustomizeXGridView rptResult;
        private CustomizeXPanel pnlFilter;

        #endregion
        #region Properties

        /// <summary>
        /// Assigned only at the end of FntGenerateMainPanel, so it is null before that call.
        /// </summary>
        public CustomizeXGridView PublicRpt { get; set; }
        public string ReturnTableNameEntry { get; set; }
        public string FunctionNameEntry { get; set; }
        public string ClassNameEntry { get; set; }
        public string FunctionInput { get; set; }
        public string ReturnColumn { get; set; }
        /// <summary>
        /// Copied into txtSearchKey when the filter panel is built; changing it afterwards does not
        /// reach the text box.
        /// </summary>
        public string SearchKeyOffLineDatabaseFieldName { get; set; }

        #endregion
        public frmSearchBase()
        {
            txtSearchKey = new CustomizeXTextBox { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Placeholder = "Search", BaseID = "txtSearchKey" };
            chkOnline = new CustomizeXCheckBox { IsToggled = true, BaseID = "chkOnline" };
        }
        protected virtual void SubInitProperties(string varTitle)
        {
            Title = varTitle;
        }
        /// <summary>
        /// Being async void, callers cannot await it; any exception is caught here and shown as an
        /// alert instead. Each setting goes in a one-item collection, making a single request, so
        /// only objResult[0] is merged. The grid's CurrentPage and PagePerCount (20 by default) are
        /// sent for paging.
        /// </summary>
        protected async virtual void SubGenerateGridViewData(CustomizeXGridView rptToFill,
            ModLibVariable.EnmRetrieveDataBehaviour enmBehaviour,
            string varPrimaryKey,
            bool blnClearData,
            params Layout<View>[] arrViewsToPost)
        {
            try
            {

                // Only a new search clears existing rows; paging loads pass false so new rows are
                // merged after the old ones.
                if (blnClearData == true)
                {
                    rptToFill.ItemSourceJSon = null;
                }
                ObservableCollection<JArray> objResult = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "",
                     enmBehaviour,
                     new ObservableCollection<string> { FunctionInput },
                     new ObservableCollection<string> { ReturnTableNameEntry },
                     new ObservableCollection<string> { ReturnColumn },
                     new ObservableCollection<string> { null },
                     new ObservableCollection<string> { FunctionNameEntry },
                     new ObservableCollection<string> { ClassNameEntry },
                     new ObservableCollection<string> { ModLibVariable.charUserID },
                     new ObservableCollection<string> { ModLibVariable.charPassword },
                     new ObservableCollection<int> { 0 },
                     new ObservableCollection<string> { txtSearchKey.Text },
                     new ObservableCollection<int> { rptToFill.CurrentPage },
                     new ObservableCollection<int> { rptToFill.PagePerCount },
                     new ObservableCollection<Layout<View>[]> { arrViewsToPost },
                     null,
                     null,
                     new ObservableCollection<string> { varPrimaryKey });

                rptToFill.SubMergeData(objResult[0], false);
            }
            catch (Exception Ex)
            {
                MessageControl.SubSetMessage("Warning", Ex.Message, ModLibVariable.EnmMessageType.Alert, true);
            }
        }
        protected virtual CustomizeXPanel FntGenerateMainPanel(List<CustomizeXButton> btnList, Action act)
        {
            // The grid is built first because the filter panel's search button needs it as its
            // target.
            rptResult = FntGenerateGridView(btnList);
            pnlFilter = FntGenerateFilterPanel(rptResult);
            // The callback runs after both controls exist but before the first load, so a subclass
            // can adjust settings that load will read.
            if (act != null)
            {
                act();
            }
            // On each AppendResult the grid fetches again at its current page without clearing
            // rows, posting the filter panel's values.
            rptResult.AppendResult += (() =>
            {
                SubGenerateGridViewData(rptResult, chkOnline.IsToggled == true ? ModLibVariable.EnmRetrieveDataBehaviour.OnlineFirst : ModLibVariable.EnmRetrieveDataBehaviour.OfflineOnly, "", false, new Layout<View>[] { pnlFilter });

            });
            // The initial load uses whatever text the search box already holds, empty unless set
            // earlier.
            SubGenerateGridViewData(rptResult, chkOnline.IsToggled == true ? ModLibVariable.EnmRetrieveDataBehaviour.OnlineFirst : ModLibVariable.EnmRetrieveDataBehaviour.OfflineOnly, "", false, new Layout<View>[] { pnlFilter });
            PublicRpt = rptResult;

            // Spacing 0 stacks the filter panel directly on top of the grid's layout.
            return new CustomizeXPanel() { Spacing = 0, Children = { pnlFilter, PublicRpt.MainLayout } };
        }
        protected virtual CustomizeXPanel FntGenerateFilterPanel(CustomizeXGridView rptToFill)
        {
            CustomizeXButton btnSearch = new CustomizeXButton()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = FontAwesome.FontFamily,
                Text = FontAwesome.FASearch,
                HeightRequest = 40,
                FontSize = 14,
                Theme = ModLibVariable.EnmThemeOption.ButtonSearch
            };
            txtSearchKey.OffLineDatabaseFieldName = SearchKeyOffLineDatabaseFieldName;
            CustomizeXPanel pnlFilter = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                JsonPostDataTableName = "SearchProperty",
                Theme = ModLibVariable.EnmThemeOption.PanelSearch,
                Children =
                {
                    new CustomizeXPanel()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 5,
                        Children = { txtSearchKey, btnSearch }
                    }
                }
            };
            // A click stores the typed text as the box's fill value, then clears the grid and
            // reloads. For example, typing "abc" empties the rows and fetches with key "abc".
            btnSearch.ActionOnClicked += (sender, e) =>
            {
                txtSearchKey.FillControlValue = txtSearchKey.Text;
                SubGenerateGridViewData(rptToFill, chkOnline.IsToggled == true ? ModLibVariable.EnmRetrieveDataBehaviour.OnlineFirst : ModLibVariable.EnmRetrieveDataBehaviour.OfflineOnly, "", true, new Layout<View>[] { pnlFilter });
            };
            return pnlFilter;
        }
        protected virtual CustomizeXGridView FntGenerateGridView(List<CustomizeXButton> btnList)
        {          
            // The DataTemplate calls FntGenerateViewCell for every row, so overriding that method
            // changes each cell's layout.
            return new CustomizeXGridView(new CustomizeXGridViewSetting("OneColumn") { MaxColumns = 1, ItemTemplate = new DataTemplate(FntGenerateViewCell), Theme = ModLibVariable.EnmThemeOption.PanelGrid })
            {
                SelectMethod = ModLibVariable.EnmDataGridSelectMethod.DevicesOnlyTab,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectedHighlight = true,
                ShowRecordHeader = true,
                SelectedCheck = false,
                MenuButton = btnList,
                PagePerCount = 20
            };
        }
        /// <summary>
        /// Returns an empty horizontal panel; subclasses override it to add the row's content.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXPanel pnlCell = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BaseID = "pnlCellSearchBase",
                Theme = ModLibVariable.EnmThemeOption.PanelGridCell
            };
            return pnlCell;
        }
        public override void OnAppeared()
        {
            base.OnAppeared();
        }
        
    }
}
