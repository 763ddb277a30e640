/*
 * A base detail page that builds a scrollable, read-only list of captioned rows and, each time it
 * appears, loads the state and country lookup lists and then one record whose fields fill the
 * rows. The constructor creates the scroll view around pnlLayout and calls the two virtual hooks,
 * where subclasses call FntGenerateStandardHeaderControl and FntGenerateDataControl; both append
 * to pnlLayout. The state and country values are held by hidden combo boxes, and their selection
 * handlers copy the matching display text into visible labels. Errors during loading are shown
 * through MessageControl instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxroNix.Base
{
    /// <summary>
    /// The base constructor calls the virtual hooks, so a subclass override runs before that
    /// subclass's own constructor body. Fields set by field initializers are ready by then, but
    /// fields assigned in the constructor body are not.
    /// </summary>
    class frmInfoBase : CustomizeXContentPage
    {
        CustomizeXScrollView svPanel;
        CustomizeXPanel pnl = new CustomizeXPanel();
        CustomizeXPanel pnlLayout = new CustomizeXPanel();
        /// <summary>
        /// Passed as the search layout to the general retrieve call, and returned by the default
        /// FntGenerateSearchPanel.
        /// </summary>
        CustomizeXPanel pnlSearch = new CustomizeXPanel { Theme = ModLibVariable.EnmThemeOption.Panel_Search };
        /// <summary>
        /// Stays hidden and disabled. It only holds the state value, and lblStateName shows the
        /// matching name.
        /// </summary>
        CustomizeXComboBox cmbStateNm = new CustomizeXComboBox { IsVisible = false, IsEnabled = false };
        CustomizeXComboBox cmbCountryNm = new CustomizeXComboBox { IsVisible = false, IsEnabled = false };
        CustomizeXLabel lblStateName = new CustomizeXLabel { BaseID = "lblStateName", HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.Label_Table_Cell_Value };
        CustomizeXLabel lblCountryName = new CustomizeXLabel { BaseID = "lblCountryName", HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.Label_Table_Cell_Value };

        /// <summary>
        /// Kept so that OnAppearing, which runs after construction, can pass the same object to
        /// FntRetrieveData.
        /// </summary>
        object ObjectData { get; set; }

        public frmInfoBase(object objData)
        {
            ObjectData = objData;
            CancelTaskWhenDisappearing = false;

            // pnlLayout is the single container that every generator method appends to, and the
            // fill step later walks it.
            svPanel = new CustomizeXScrollView { Content = pnlLayout };
            this.Content = new CustomizeXPanel { Children = { svPanel } };
            pnl = new CustomizeXPanel();

            //Subclass Use
            FntGenerateSearchPanel(objData);
            // The search panel hook runs first, then the control hook, both receiving the
            // constructor argument.
            SubGenerateControl(objData);
        }

        /// <summary>
        /// The async void method cannot report failures to its caller, so everything after
        /// base.OnAppearing is wrapped in the try block.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // The handlers are attached before the combo sources and the record are loaded, so
                // selection changes made during loading already update the labels.
                cmbStateNm.SelectedIndexChanged += CmbStateNm_SelectedIndexChanged;
                cmbCountryNm.SelectedIndexChanged += CmbCountryNm_SelectedIndexChanged;

                // Only the first result set (Data[0]) is used as the item source. If the
                // collection is empty, the indexer throws and the catch block shows the message.
                ObservableCollection<JArray> Data = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_StateTbl", "", "", "", "", "");
                cmbStateNm.ItemSourceJSon = Data[0];
                Data = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_CountryTbl", "", "", "", "", "");
                cmbCountryNm.ItemSourceJSon = Data[0];

                // Uses the base default arguments: an empty class name, input "0" and
                // SubSearchByIDSelect. Subclasses can override FntRetrieveData to change this.
                await FntRetrieveData(ObjectData, "", "0", "SubSearchByIDSelect", null);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Error, true);
            }
        }

        private void CmbCountryNm_SelectedIndexChanged(object sender, EventArgs e)
        {
            CustomizeXComboBox ctrl = sender as CustomizeXComboBox;

            // "-1" is treated as no selection, and an empty source is skipped, so the label keeps
            // its previous text.
            if (ctrl.FillControlValue.ToString() != "-1" && ctrl.ItemSourceJSon.Count > 0)
            {
                // The value is inserted unquoted into a JSONPath filter. For example, ValueMember
                // StateID with value 5 gives [?(@.StateID==5)]. SelectToken raises an error if
                // more than one row matches.
                JObject itemSelected = ctrl.ItemSourceJSon.SelectToken("[?(@." + ctrl.ValueMember + "==" + ctrl.FillControlValue.ToString() + ")]") as JObject;

                lblCountryName.Text = itemSelected.GetValue(ctrl.DisplayMember).ToString();
            }
        }

        private void CmbStateNm_SelectedIndexChanged(object sender, EventArgs e)
        {
            CustomizeXComboBox ctrl = sender as CustomizeXComboBox;

            if (ctrl.FillControlValue.ToString() != "-1" && ctrl.ItemSourceJSon.Count > 0)
            {
                JObject itemSelected = ctrl.ItemSourceJSon.SelectToken("[?(@." + ctrl.ValueMember + "==" + ctrl.FillControlValue.ToString() + ")]") as JObject;

                lblStateName.Text = itemSelected.GetValue(ctrl.DisplayMember).ToString();
            }
        }

        #region "Layout Preparation"
        /// <summary>
        /// The header is appended to pnlLayout at once and also returned, so the caller can add
        /// more views to it.
        /// </summary>
        public CustomizeXPanel FntGenerateStandardHeaderControl(string varTitle)
        {            
            CustomizeXPanel pnlTitle = new CustomizeXPanel { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Theme = ModLibVariable.EnmThemeOption.Panel_Header };

            pnlTitle.Children.Add(new CustomizeXLabel { BaseID = "lblTitle", Text = varTitle, Theme = ModLibVariable.EnmThemeOption.LabelBold_Nine });

            //Layout
            pnlLayout.Children.Add(pnlTitle);

            //Return value
            return pnlTitle;
        }

        /// <summary>
        /// Row 0 of varCtrlData holds captions and row 1 holds field names; each column becomes one
        /// screen row. For example, {{"Name","State"},{"NameFld","StateFld"}} yields two rows, the
        /// second also hosting the state label and combo.
        /// </summary>
        public CustomizeXPanel FntGenerateDataControl(string[,] varCtrlData, Color clrTextColor, CustomizeXPanel pnlContainerPass = null, string varLabelFontFamily = "FontAwesome", int intLabelWidth = 90, int intLabelFontSize = 15)
        {
            // A passed container is reused and re-themed instead of a new panel being created.
            CustomizeXPanel pnlBoundary = (pnlContainerPass == null) ? new CustomizeXPanel() : pnlContainerPass;
            pnlBoundary.HorizontalOptions = LayoutOptions.FillAndExpand;
            pnlBoundary.Theme = ModLibVariable.EnmThemeOption.Panel_Search;

            // Iterates columns (dimension 1), not rows.
            for (int i = 0; i <= varCtrlData.GetLength(1) - 1; i++)
            {
                //声明 Main Panel
                CustomizeXPanel pnlCell = new CustomizeXPanel
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                pnlBoundary.Children.Add(pnlCell);

                //声明 Content
                string varCellVale = varCtrlData[0, i];

                //Add Child to Main Panel
                pnlCell.Children.AddRange(
                    new List<View>()
                    {
                        new CustomizeXLabel{
                           // The literal "FontAwesome" selects the FontAwesome.FontFamily value;
                           // any other string is used directly as the font family.
                           FontFamily  = (varLabelFontFamily == "FontAwesome") ? FontAwesome.FontFamily : varLabelFontFamily,
                           HorizontalOptions = LayoutOptions.Start,
                           VerticalOptions = LayoutOptions.Center,
                           Text = varCellVale,
                           WidthRequest = intLabelWidth,
                           MinimumWidthRequest = intLabelWidth,
                           Theme = ModLibVariable.EnmThemeOption.Label_Table_Cell,
                        },

                        new CustomizeXLabel{
                           HorizontalOptions = LayoutOptions.Center,
                           VerticalOptions = LayoutOptions.Center,
                           Text = ((varCellVale != "") ? ":" : " "),
                           Theme = ModLibVariable.EnmThemeOption.Label_Table_Cell
                        },

                        new CustomizeXLabel{
                           HorizontalOptions = LayoutOptions.FillAndExpand,
                           VerticalOptions = LayoutOptions.Center,
                           DatabaseFieldName = varCtrlData[1, i],
                           Text = "",
                           LineBreakMode = LineBreakMode.WordWrap,
                           Theme = ModLibVariable.EnmThemeOption.Label_Table_Cell_Value
                        }
                    }
                );

                // Matching is on the exact caption text. The combo takes the same field name as
                // the row's value label, so both are bound to that field.
                if (varCtrlData[0, i] == "State")
                {
                    cmbStateNm.DatabaseFieldName = varCtrlData[1, i];

                    pnlCell.Children.AddRange(new List<View> { lblStateName, cmbStateNm });
                }
                else if (varCtrlData[0, i] == "Country")
                {
                    cmbCountryNm.DatabaseFieldName = varCtrlData[1, i];

                    pnlCell.Children.AddRange(new List<View> { lblCountryName, cmbCountryNm });
                }
            }
            // The boundary panel is appended to pnlLayout in both cases, including when the caller
            // supplied it.
            pnlLayout.Children.Add(pnlBoundary);
            return pnlBoundary;
        }
        #endregion

        //These method is design for subclass to call
        #region"Subclass Use"
        public virtual void SubGenerateControl(object objData)
        { }

        /// <summary>
        /// The default adds nothing to the layout and just returns the empty search panel.
        /// </summary>
        public virtual CustomizeXPanel FntGenerateSearchPanel(object objData)
        {
            return pnlSearch;
        }
        #endregion

        //Accoring your business, Define your retreave data here.
        #region "Retrieve Data"
        public virtual async Task<ObservableCollection<JArray>> FntRetrieveData(object objData, string varClassName, string varFunctionInputArray = "0", string varFunctionNam = "SubSearchByIDSelect", string varReturnCol = null)
        {
            try
            {
               // Each argument goes in as a one-element collection; the user ID and password come
               // from ModLibVariable. The request is made online, and pnlSearch is passed as the
               // search layout.
               ObservableCollection<JArray> Data = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Online,
                       new ObservableCollection<string> { varFunctionInputArray },
                       new ObservableCollection<string> { "InsertUpdate" },
                       new ObservableCollection<string> { varReturnCol },
                       new ObservableCollection<string> { null },
                       new ObservableCollection<string> { varFunctionNam },
                       new ObservableCollection<string> { varClassName },
                       new ObservableCollection<string> { ModLibVariable.charUserID },
                       new ObservableCollection<string> { ModLibVariable.charPassword },
                       new ObservableCollection<int> { 0, 0, 0 },
                       new ObservableCollection<string> { null, null, null },
                       new ObservableCollection<int> { 0, 0, 0 },
                       new ObservableCollection<int> { 0, 0, 0 },
                       new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnlSearch } },
                       null,
                       null,
                       null
                   );              

                // Only the first row of the first result set fills the controls in pnlLayout. A
                // result with no rows throws here and goes to the catch block.
                ModLibPublic.SubFillControl((JObject)Data[0][0], null, null, new View[] { pnlLayout });

                return Data;
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Error, true);
                // Returns null after showing the message, so callers that use the result must
                // check for null; OnAppearing ignores it.
                return null;
            }
        }
        #endregion
    }
}
