/*
 * Base report page. It stacks a filter panel, ending in a search button, above a one-column grid,
 * and a search loads the first table returned by a server retrieval into that grid. Subclasses
 * override the virtual builders to add filter fields, cell layouts and retrieval names. The
 * constructor calls these overrides before any derived constructor body runs, so they must not
 * depend on fields that body sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using TorroTec.CustomControl;
using TorroTec.Public;
using Xamarin.Forms;
using PeldaVia.Class;
using PeldaVia.Public;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;
using PeldaVia.Interface;
using Newtonsoft.Json.Linq;

namespace JalsaLin.ReportBase
{
    public class frmReportBase : CustomizeXContentPage
    {
        //Main Panel
        private CustomizeXPanel pnlMain;

        //Name and control is follow database and report desire output name.
        private CustomizeXPanel pnlFilter;
        /// <summary>
        /// Created by FntGenerateGridView during construction. Its ItemSourceJSon receives the
        /// retrieved rows.
        /// </summary>
        private CustomizeXGridView rptResult;

        public frmReportBase()
        {
            pnlMain = FntGenerateMainPanel();
            Content = pnlMain;
        }

        #region Main Function Section
        /// <summary>
        /// Must run after pnlFilter exists. The button is appended last, so it follows any filter
        /// fields that FntGenerateFilterPanel added.
        /// </summary>
        private void SubGenerateRetrieveButton()
        {
            IList<Xamarin.Forms.View> lstBtnPanel = pnlFilter.Children;

            lstBtnPanel.Add(new CustomizeXButton
            {
                HorizontalOptions = LayoutOptions.End,
                FontFamily = FontAwesome.FontFamily,
                Text = FontAwesome.FASearch,
                Theme = EnmThemeOption.Button_Primary,
                ActionOnClicked = btnSearch_Clicked
            });
        }
        /// <summary>
        /// Goes through the virtual SubGenerateGridViewData, so an override decides which procedure
        /// and table are used.
        /// </summary>
        private void btnSearch_Clicked(Object sender, EventArgs e)
        {
            SubGenerateGridViewData("", "", null);
        }

        /// <summary>
        /// The procedure and table names are joined into one entry; for example, "spA" and "dtB"
        /// become "spA,dtB".
        /// </summary>
        protected virtual async void SubGenerateGridViewData(string varSPNm, string varDTNm, string varReturnColumnsEntry = null)
        {
            try
            {
                // Every collection has one item, so one request is made. It carries the stored
                // user ID and password and passes pnlFilter, whose JsonPostDataTableName matches
                // the "SearchProperty_Input" entry here. The [0] picks the first returned array.
                JArray varDTResult = (await FntGeneralRetrieveData(
                                                        this,
                                                        CancelToken,
                                                        "",
                                                        EnmRetrieveDataBehaviour.None,
                                                        new ObservableCollection<string>() { varSPNm + "," + varDTNm },
                                                        new ObservableCollection<string>() { "SearchProperty" },
                                                        new ObservableCollection<string>() { varReturnColumnsEntry },
                                                        new ObservableCollection<string>() { "SearchProperty_Input" },
                                                        new ObservableCollection<string>() { "SubDirectRetrieveData" },
                                                        new ObservableCollection<string>() { "MeteorGeneral.clsDynRep" },
                                                        new ObservableCollection<string>() { charUserID },
                                                        new ObservableCollection<string>() { charPassword },
                                                        new ObservableCollection<int>() { 0 },
                                                        new ObservableCollection<string>() { null },
                                                        new ObservableCollection<int>() { 0 },
                                                        new ObservableCollection<int>() { 0 },
                                                        new ObservableCollection<Layout<Xamarin.Forms.View>[]> { new Layout<Xamarin.Forms.View>[] { pnlFilter } },
                                                        null,
                                                        null,
                                                        null)
                                                            )[0];

                rptResult.ItemSourceJSon = varDTResult;
            }
            catch (Exception ex)
            {
                // Errors are shown as a warning message rather than escaping this async void
                // method, where the caller could not catch them.
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Information, true);
            }
        }
        #endregion

        #region General Function
        /// <summary>
        /// The order matters: pnlFilter must exist before the button is added to it, and the grid
        /// is shown through its MainLayout rather than the grid object itself.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            pnlFilter = FntGenerateFilterPanel();
            SubGenerateRetrieveButton();

            rptResult = FntGenerateGridView();

            CustomizeXPanel pnlMain = new CustomizeXPanel
            {
                Spacing = 0,
                Children =
                {
                    pnlFilter,
                    rptResult.MainLayout
                }
            };

            return pnlMain;
        }
        
        /// <summary>
        /// Uses a single-column layout whose cells come from FntGenerateViewCell. Selection is
        /// turned off, and PagePerCount is set to 99999.
        /// </summary>
        protected virtual CustomizeXGridView FntGenerateGridView()
        {
            CustomizeXGridView rptControl = new CustomizeXGridView(
                new CustomizeXGridViewSetting("OneColumn")
                {
                    MaxColumns = 1,
                    ItemTemplate = new DataTemplate(FntGenerateViewCell),
                    Theme = EnmThemeOption.DataGridView_View
                })
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground,

                ShowRecordHeader = true,
                SelectMethod = EnmDataGridSelectMethod.NoSelect,
                PagePerCount = 99999,
                SelectedHighlight = true,
                SelectedCheck = false
            };
            return rptControl;
        }

        /// <summary>
        /// Each record gets an empty horizontal row. Subclasses override this to add the controls
        /// that show a record's fields.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateViewCell()
        {
            return new CustomizeXPanel()
            {
                Theme = EnmThemeOption.DataGridView_ViewContentPanel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
            };
        }

        /// <summary>
        /// The table name here must match the "SearchProperty_Input" entry that
        /// SubGenerateGridViewData sends with this panel.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateFilterPanel()
        {
            return new CustomizeXPanel
            {
                Theme = EnmThemeOption.General_MainContentPanel,
                Orientation = StackOrientation.Vertical,
                JsonPostDataTableName = "SearchProperty_Input"
            };
        }
        #endregion
    }
}
