/*
 * Lists customers through a type-filtered server search and shows each row as the name above the
 * type and reference, with pay term and currency on the right. Static check boxes choose whether
 * CR and CS customers are included, and each toggle rewrites a hidden text box that filters
 * charCustType offline. The grid carries a customer info button, plus an account info button when
 * the user holds the charSearchCustLedCard right. Both buttons read intCustID and varCustNm from
 * the selected row and push a detail page.
 */
using IxroNix.Base;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Collections;
using PeldaVia.Public;
using static PeldaVia.Public.ModLibVariable;
using TorroTec.CustomControl;
using static PeldaVia.Public.ModLibPublic;

namespace IxroNix.Customer
{
    public partial class frmCustomerSearchListing : frmSearchBase
    {
       CustomizeXButton btnCustomerAccountInfo, btnCustomerInfo;
        /// <summary>
        /// These check boxes are static, so every instance of this listing shares them and their
        /// toggle state. They are hidden and marked as non-SQLite fields, unlike the offline boxes
        /// below.
        /// </summary>
        static CustomizeXCheckBox chkIncludeAR = new CustomizeXCheckBox() { DatabaseFieldName = "blnIncludeAR", BaseID = "chkIncludeAR", IsVisible = false, IsSQLiteField = false}, 
                                   chkIncludeCS = new CustomizeXCheckBox() { DatabaseFieldName = "blnIncludeCS", BaseID = "chkIncludeCS", IsVisible = false, IsSQLiteField = false };
        /// <summary>
        /// Both hidden boxes filter charCustType offline, and the CS box is joined with OrEqual.
        /// Unchecking a type replaces its code with ZZZ in place of CR or CS.
        /// </summary>
        static CustomizeXTextBox txtAROffLine = new CustomizeXTextBox() { OffLineDatabaseFieldName = "charCustType", FillControlValue = "CR", IsSQLiteField = true, IsVisible = false, OffLineCondition = EnmOffLineCondition.Equal },
                                txtCSOffLine = new CustomizeXTextBox() { OffLineDatabaseFieldName = "charCustType", FillControlValue = "CS", IsSQLiteField = true, IsVisible = false, OffLineCondition = EnmOffLineCondition.OrEqual };

        bool blnIncludeAR, blnIncludeCS;

        public frmCustomerSearchListing() : this("Customer Listing", true, true, false)
        {

        }
        protected override void SubInitProperties(string varTitle)
        {
            // The passed title is ignored and the fixed caption is used instead.
            base.SubInitProperties("Customer Listing");
            ClassNameEntry = "GARMENIXClass.clsCustMas";
            ReturnTableNameEntry = "SearchProperty";
            FunctionNameEntry = "SubForFilterByTypeSelect";
            ReturnColumn = "intCustID,charRef,varCustNm,charCustType,intRecordCount,charCurrCode,varPayTerm";
            SearchKeyOffLineDatabaseFieldName = "varCustNm";
            FunctionInput = null;
        }

        static void SubSetIncludeData(bool blnIncludeCS, bool blnIncludeAR, bool blnIncludeTB)
        {
            // These handlers keep each offline code in step with its check box on every later
            // toggle.
            chkIncludeAR.Toggled += (s, e) => txtAROffLine.FillControlValue = chkIncludeAR.IsToggled ? "CR" : "ZZZ";
            chkIncludeCS.Toggled += (s, e) => txtCSOffLine.FillControlValue = chkIncludeCS.IsToggled ? "CS" : "ZZZ";
            chkIncludeCS.IsToggled = blnIncludeCS;
            chkIncludeAR.IsToggled = blnIncludeAR;
            
            // The codes are also set directly, so they match the initial state even if assigning
            // IsToggled raises no Toggled event, for example when the value is unchanged.
            txtAROffLine.FillControlValue = chkIncludeAR.IsToggled ? "CR" : "ZZZ";
            txtCSOffLine.FillControlValue = chkIncludeCS.IsToggled ? "CS" : "ZZZ";
        }

        async void frmCustomerAccountInfo_Clicked(object sender, EventArgs e)
        {
            // Uses the first selected index into the loaded JSON rows. With no selection the index
            // lookup throws, and a row that is not a JObject leaves jSelectedObject null.
            JObject jSelectedObject = PublicRpt.ItemSourceJSon[PublicRpt.SelectedLayoutIndex[0]] as JObject;
            frmCustomerAccountInfo frmNew = new frmCustomerAccountInfo((int)jSelectedObject["intCustID"], (string)jSelectedObject["varCustNm"]);
            await Navigation.PushAsync(frmNew);
        }

        async void frmCustomerInfo_Clicked(object sender, EventArgs e)
        {
            JObject jSelectedObject = PublicRpt.ItemSourceJSon[PublicRpt.SelectedLayoutIndex[0]] as JObject;
            // The customer name becomes the page title, so an empty name gives the "Customer Info"
            // default.
            frmCustomerInfo frmNew = new frmCustomerInfo((int)jSelectedObject["intCustID"], (string)jSelectedObject["varCustNm"]);
            await Navigation.PushAsync(frmNew);
        }

        protected override void SubGenerateGridViewData(CustomizeXGridView rptToFill, EnmRetrieveDataBehaviour enmBehaviour
            , string varPrimaryKey, bool blnClearData, params Layout<View>[] arrViewsToPost)
        {
            // Rows are keyed by intCustID, whatever primary key the caller passes.
            base.SubGenerateGridViewData(rptToFill, enmBehaviour, "intCustID", blnClearData, arrViewsToPost);
        }

        protected override CustomizeXGridView FntGenerateGridView(List<CustomizeXButton> btnList)
        {
            // Buttons are added before the base call so the base grid is built with them. The
            // account button requires the charSearchCustLedCard access right.
            btnList.Add(btnCustomerInfo);
            if(FntCanAccessRight("charSearchCustLedCard"))
                btnList.Add(btnCustomerAccountInfo);

            var thisGridView = base.FntGenerateGridView(btnList);

            // Each row is built by FntGenerateViewCell through this template.
            thisGridView.ItemTemplate = new DataTemplate(FntGenerateViewCell);

            return thisGridView;
        }

        protected override CustomizeXPanel FntGenerateViewCell()
        {
            CustomizeXLabel lblCustName = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "varCustNm"
                                                                     , Theme = EnmThemeOption.Colour3};
            // BindFormat appends a colon, so a type of CR shows as "CR:" followed by the reference
            // label.
            CustomizeXLabel lblCustType = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "charCustType", BindFormat = "{0}:"
                                                                     , Theme = EnmThemeOption.Colour4};
            CustomizeXLabel lblRef = new CustomizeXLabel() { LineBreakMode = LineBreakMode.TailTruncation, DatabaseFieldName = "charRef"
                                                                     , Theme = EnmThemeOption.Colour4 };
            CustomizeXLabel lblPayTerm = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.End, DatabaseFieldName = "varPayTerm"
                                                                     , Theme = EnmThemeOption.Colour4 };
            CustomizeXLabel lblCurrCode = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.End, DatabaseFieldName = "charCurrCode"
                                                                     , Theme = EnmThemeOption.Colour4 };

            var pnlLeft = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Spacing = 0};
            pnlLeft.Children.Add(lblCustName);

            CustomizeXPanel pnlCustType = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };
            pnlCustType.Children.Add(lblCustType);
            pnlCustType.Children.Add(lblRef);
            pnlLeft.Children.Add(pnlCustType);

            // The right column is fixed at 100 wide, and the left column fills the rest.
            var pnlRight = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center
                                                         , WidthRequest = 100, Spacing = 0 };
            pnlRight.Children.Add(lblPayTerm);
            pnlRight.Children.Add(lblCurrCode);

            // Both columns are appended after whatever the base cell already holds.
            var pnlReturn = base.FntGenerateViewCell();

            pnlReturn.Children.Add(pnlLeft);
            pnlReturn.Children.Add(pnlRight);

            return pnlReturn;
        }

        protected override CustomizeXPanel FntGenerateFilterPanel(CustomizeXGridView rptToFill)
        {
            CustomizeXPanel pnlFilter = base.FntGenerateFilterPanel(rptToFill);

            IList<View> pnlChildren = pnlFilter.Children;
            // The same static controls are added to each filter panel that is built, so the
            // include flags and offline codes sit among the filter's children.
            AddRange(pnlChildren, new List<View>() { chkIncludeAR, chkIncludeCS, txtAROffLine, txtCSOffLine });

            return pnlFilter;
        }
    }
}
