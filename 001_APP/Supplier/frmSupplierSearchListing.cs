/*
 * Lists suppliers in a searchable grid built on frmSearchBase, with each row showing name, type,
 * reference, pay term and currency. SubInitProperties sets the server class, function and return
 * columns, and SubGenerateGridViewData keys rows by intSuppID, which the click handlers read from
 * the selected row to open detail pages. FntGenerateGridView adds the row buttons and a per-row
 * template taken from FntGenerateViewCell. FntGenerateFilterPanel appends hidden filter controls:
 * two text boxes that filter offline data by charSuppType, and two toggles that SubSetIncludeData
 * links to those text boxes.
 */
using System;
using System.Collections.Generic;
using TorroTec.CustomControl;
using IxroNix.Base;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using static PeldaVia.Public.ModLibVariable;

namespace IxroNix.Supplier
{
    public partial class frmSupplierSearchListing : frmSearchBase
    {
        private CustomizeXButton btnSupplierAgingSummary;
        private CustomizeXButton btnSupplierInfo;


        /// <summary>
        /// Hidden toggles that carry the include flags under blnIncludeAR and blnIncludeCS;
        /// SubSetIncludeData ties each one to an offline filter below.
        /// </summary>
        private CustomizeXCheckBox chkIncludeAR = new CustomizeXCheckBox() { DatabaseFieldName = "blnIncludeAR", BaseID = "chkIncludeAR", IsVisible = false, IsSQLiteField = false };
        private CustomizeXCheckBox chkIncludeCS = new CustomizeXCheckBox() { DatabaseFieldName = "blnIncludeCS", BaseID = "chkIncludeCS", IsVisible = false, IsSQLiteField = false };

        private bool blnIncludeAR = false,blnIncludeCS=false;
        #region Filter Control

        /// <summary>
        /// Offline filter on charSuppType; together with the OrEqual condition of the CS box below,
        /// the pair matches type CR or CS while both keep these values.
        /// </summary>
        private CustomizeXTextBox txtAROffLine = new CustomizeXTextBox()
        {
            OffLineDatabaseFieldName = "charSuppType",
            FillControlValue = "CR",
            IsSQLiteField = true,
            IsVisible = false,
            OffLineCondition = EnmOffLineCondition.Equal,
        };

        private CustomizeXTextBox txtCSOffLine = new CustomizeXTextBox()
        {
            OffLineDatabaseFieldName = "charSuppType",
            FillControlValue = "CS",
            IsSQLiteField = true,
            IsVisible = false,
            OffLineCondition = EnmOffLineCondition.OrEqual,
        };
        #endregion

        #region Program Flow
        public frmSupplierSearchListing() : this("Supplier Listing", true, true, false)
        {
        }

        protected override void SubInitProperties(string varTitle)
        {
            // The title argument is ignored, so the page always uses "Supplier Listing".
            base.SubInitProperties("Supplier Listing");
            this.ClassNameEntry = "GARMENIXClass.clsSuppMaster";
            this.ReturnTableNameEntry = "SearchProperty";
            this.FunctionNameEntry = "SubForFilterByTypeSelect";
            // The return columns must include intSuppID and varSuppNm, which the grid key and the
            // click handlers read from each row.
            this.ReturnColumn = "intSuppID,charRef,varSuppNm,charSuppType,intRecordCount,charCurrCode,varPayTerm";
            // Offline searches match the typed key against the supplier name.
            this.SearchKeyOffLineDatabaseFieldName = "varSuppNm";
            FunctionInput = "true";
        }

        protected override void SubGenerateGridViewData(CustomizeXGridView rptToFill, EnmRetrieveDataBehaviour enmBehaviour, string varPrimaryKey, bool blnClearData, params Layout<View>[] arrViewsToPost)
        {
            // Whatever key the caller passes, rows are keyed by intSuppID.
            base.SubGenerateGridViewData(rptToFill, enmBehaviour, "intSuppID", blnClearData, arrViewsToPost);
        }
        #endregion
        #region Extra Button Click
        private void SubSetIncludeData(bool blnIncludeCS, bool blnIncludeAR, bool blnIncludeTB)
        {
            // Turning a toggle off swaps its filter value from the type code to "ZZZ", so the
            // offline condition no longer asks for that type; turning it on again restores CR or
            // CS.
            chkIncludeAR.Toggled += (s, e) => { txtAROffLine.FillControlValue = chkIncludeAR.IsToggled ? "CR" : "ZZZ"; };
            chkIncludeCS.Toggled += (s, e) => { txtCSOffLine.FillControlValue = chkIncludeCS.IsToggled ? "CS" : "ZZZ"; };
            // Set after the handlers are attached, so these assignments go through them.
            chkIncludeCS.IsToggled = blnIncludeCS;
            chkIncludeAR.IsToggled = blnIncludeAR;
        }
        #endregion
        #region Generate UI
        protected override CustomizeXGridView FntGenerateGridView(List<CustomizeXButton> btnList)
        {
            btnList.Add(btnSupplierInfo);
            // The aging summary button is added only when the user holds the charSearchSuppLedCard
            // right.
            if (ModLibPublic.FntCanAccessRight("charSearchSuppLedCard")) btnList.Add(btnSupplierAgingSummary);
            CustomizeXGridView rptSearchList = base.FntGenerateGridView(btnList);
            // DataTemplate calls FntGenerateViewCell once for each row it creates, so every row
            // gets its own labels.
            rptSearchList.ItemTemplate = new DataTemplate(FntGenerateViewCell);
            return rptSearchList;
        }

        protected override CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXLabel lblSuppNm = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "varSuppNm", Theme = EnmThemeOption.BoldLabel };
            // The type is shown with a trailing colon, so CR appears as "CR:", with the reference
            // after it on the same line.
            CustomizeXLabel lblType = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "charSuppType", BindFormat = "{0}:", Theme = EnmThemeOption.SmallLabel };
            CustomizeXLabel lblRef = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "charRef",Theme = EnmThemeOption.SmallLabel };
            CustomizeXLabel lblPayTerm = new CustomizeXLabel() { DatabaseFieldName = "varPayTerm", HorizontalOptions = LayoutOptions.End, Theme = EnmThemeOption.SmallLabel };
            CustomizeXLabel lblCurrCode = new CustomizeXLabel() { DatabaseFieldName = "charCurrCode", HorizontalOptions = LayoutOptions.End, Theme = EnmThemeOption.SmallLabel };
            CustomizeXPanel pnlHeader = new CustomizeXPanel()
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing=0,
                Children = { lblSuppNm,
                             new CustomizeXPanel(){ Orientation = StackOrientation.Horizontal , Children = { lblType,lblRef } } }
            };

            // A right-hand column, 100 wide, stacks the pay term above the currency code.
            CustomizeXPanel pnlHeader2 = new CustomizeXPanel()
            {
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children = { lblPayTerm ,
                             lblCurrCode }
            };

            // The base cell is the container, and both columns are appended to it, left column
            // first.
            CustomizeXPanel pnlViewCell = base.FntGenerateViewCell();
            pnlViewCell.Children.Add(pnlHeader);
            pnlViewCell.Children.Add(pnlHeader2);
            return pnlViewCell;
        }

        protected override CustomizeXPanel FntGenerateFilterPanel(CustomizeXGridView rptToFill)
        {
            CustomizeXPanel pnlFilter = base.FntGenerateFilterPanel(rptToFill);
            IList<View> pnlFilterChildren = pnlFilter.Children;
            List<View> lstFilterControl = new List<View>();
            lstFilterControl.Add(chkIncludeAR);
            lstFilterControl.Add(chkIncludeCS);
            lstFilterControl.Add(txtAROffLine);
            lstFilterControl.Add(txtCSOffLine);
            // The hidden toggles and offline filters are added after the base filter controls.
            ModLibPublic.AddRange(pnlFilterChildren, lstFilterControl);
            return pnlFilter;
        }
        #endregion

        #region Default Button Click Event(Required)

        private async void frmSupplierAccountInfo_Clicked(object sender, EventArgs e)
        {
            // Reads intSuppID and varSuppNm from the first selected row of the grid; the casts
            // throw if that row lacks these values.
            frmSupplierAccountInfo frm = new frmSupplierAccountInfo((int)PublicRpt.ItemSourceJSon[PublicRpt.SelectedLayoutIndex[0]]["intSuppID"], (string)PublicRpt.ItemSourceJSon[PublicRpt.SelectedLayoutIndex[0]]["varSuppNm"]);
            await Navigation.PushAsync(frm);
        }
		private async void frmSupplierInfo_Clicked(object sender, EventArgs e)
		{
			// Opens the info page for the first selected supplier, passing its ID as the page's
			// objData.
			frmSupplierInfo frm = new frmSupplierInfo((int)PublicRpt.ItemSourceJSon[PublicRpt.SelectedLayoutIndex[0]]["intSuppID"]);
			await Navigation.PushAsync(frm);
		}


        #endregion
    }
}
