/*
 * Builds a read-only customer detail page. SubGenerateControl lays out a blank name header, an
 * address panel and a general panel whose labels are bound by field name. FntRetrieveData then
 * fetches one customer's record by ID, using a fixed column list that those labels bind to.
 * FntGenerateSearchPanel posts the customer ID as the search property. SubGenerateControl must run
 * before FntRetrieveData, because the latter writes into the header panel that the former creates.
 */
using IxroNix.Base;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using IxroNix.Report;
using PeldaVia.Public;
using TorroTec.CustomControl;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;

namespace IxroNix.Customer
{
    internal class frmCustomerInfo : frmInfoBase
    {
        CustomizeXPanel pnlCustomerNameHeader;

        public frmCustomerInfo(int intCustID, string varTitle)
            : base(intCustID)
        {
            // Only an exactly empty title falls back to the default. For example, a customer with
            // an empty name opens as "Customer Info", while a null title stays null.
            Title = varTitle == "" ? "Customer Info" : varTitle;
        }

        public override void SubGenerateControl(object objData)
        {
            // The unboxing cast throws InvalidCastException unless objData holds a boxed int.
            int intCustID = (int)objData;

            base.SubGenerateControl(objData);

            // The header is created blank and kept in a field, so that FntRetrieveData can fill
            // its lblTitle label after the data arrives.
            pnlCustomerNameHeader = FntGenerateStandardHeaderControl("");

            // Row one holds the label captions and row two the bound field names, paired by
            // column. The empty captions leave the second and third address lines and the post
            // code without a caption of their own.
            var pnlAddress = FntGenerateDataControl(new string[,] {
                      {"Addr", "" , "", "", "City"        , "State"            , "Country"         , "TEL"      , "FAX"},
                       {"charShipAddr1", "charShipAddr2", "charShipAddr3", "charShipPostCode", "varShipCity", "intShipStateID", "intShipCountryID", "varShipPhone", "varShipFax"}},
                 Color.Black, varLabelFontFamily: "FontAwesome", intLabelWidth: 60);

            ((CustomizeXLabel)pnlAddress.FntFindMeteorControl("intShipStateID")).IsVisible = false;
            ((CustomizeXLabel)pnlAddress.FntFindMeteorControl("intShipCountryID")).IsVisible = false;
            FntGenerateStandardHeaderControl("General");

            // Labels are found again by field name and cast to CustomizeXLabel to set their
            // formats. With N2, a credit limit of 15000 shows as 15,000.00 under comma grouping. A
            // pay term of 30 shows as "30 Day(s)", and both expiry dates show as day, abbreviated
            // month and four-digit year.
            var pnlGeneral = FntGenerateDataControl(new string[,] {
                      {"Reg.No"  ,  "GST No"      , "Salesman"            , "Group"            , "Credit Limit"      , "Credit Term"         , "Email"      , "Region","EXT C/Limit","EXP C/Limit","EXT C/Term","EXP C/Term" },
                       {"varRegNo", "varTax"      , "varSalmanNm"         , "varCustGrpDesc"   , "decCreditLimit"    , "intPayTermID"        , "varShipEmail",   "charShortDesc", "decAdtnCreditLimit", "dtAdtnCreditLimitExpDate", "varAdtnPayTermID" , "dtAdtnPayTermExpDate"}},
                Color.Black, varLabelFontFamily: "FontAwesome", intLabelWidth: 90);
            ((CustomizeXLabel)pnlGeneral.FntFindMeteorControl("decCreditLimit")).BindFormat = "{0:N2}";
            ((CustomizeXLabel)pnlGeneral.FntFindMeteorControl("intPayTermID")).BindFormat   = "{0} Day(s)";

            ((CustomizeXLabel)pnlGeneral.FntFindMeteorControl("decAdtnCreditLimit")).BindFormat          = "{0:N2}";
            ((CustomizeXLabel)pnlGeneral.FntFindMeteorControl("dtAdtnCreditLimitExpDate")).BindFormat    = "{0:dd MMM yyyy}";
            ((CustomizeXLabel)pnlGeneral.FntFindMeteorControl("dtAdtnPayTermExpDate")).BindFormat        = "{0:dd MMM yyyy}";
        }

        public override async Task<ObservableCollection<JArray>> FntRetrieveData(object objData, string varClassName
           , string varFunctionInputArray = "0"
           , string varFunctionNam = "SubSearchByIDSelect"
           , string varReturnCol = null)
        {
            // The varClassName, varFunctionInputArray and varReturnCol arguments are ignored. The
            // class is fixed, the function input is the customer ID as text, and the column list
            // holds every field the panels bind plus varCustNm and intAdtnPayTermID.
            var objSource = await base.FntRetrieveData(objData, "GARMENIXClass.clsCustMas", Convert.ToString(objData), varFunctionNam, "varCustNm," +
                                                                                       "charShipAddr1,charShipAddr2,charShipAddr3,charShipPostCode,varShipCity,intShipStateID,intShipCountryID,varShipFax,varShipPhone," +
                                                                                       "varRegNo,varTax,varSalmanNm,varCustGrpDesc,decCreditLimit,intPayTermID,varShipEmail,charShortDesc," +
                                                                                       "decAdtnCreditLimit,dtAdtnCreditLimitExpDate,intAdtnPayTermID,dtAdtnPayTermExpDate,varAdtnPayTermID"); 
            ((CustomizeXLabel)pnlCustomerNameHeader.FntFindControlByID("lblTitle")).FillControlValue = "Contact Information"; 
            return objSource;
        }

        public override CustomizeXPanel FntGenerateSearchPanel(object objData)
        {
            var thisSearchPanel = base.FntGenerateSearchPanel(objData);
            thisSearchPanel.JsonPostDataTableName = "SearchProperty";
            // The customer ID goes into the posted SearchProperty table under intCustID. The cast
            // needs a boxed int, as in SubGenerateControl.
            thisSearchPanel.Children.Add(new CustomizeXNumericUpDown() { DatabaseFieldName = "intCustID", FillControlValue = (int)objData });

            return thisSearchPanel;
        }
    }
}
