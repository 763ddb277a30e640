/*
 * Shows one supplier's contact and general details on an info page built on frmInfoBase.
 * SubGenerateControl lays out a name header and two label panels bound to database field names.
 * FntGenerateSearchPanel supplies the supplier ID as the search key. FntRetrieveData fetches the
 * matching columns, sets the page title to the supplier name and fills the header text.
 * FntRetrieveData writes into the header that SubGenerateControl creates, so it needs that method
 * to have run first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TorroTec.CustomControl;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PeldaVia.Public;
using IxroNix.Base;
using static PeldaVia.Public.ModLibVariable;
using Xamarin.Forms;
using PeldaVia.Class;


namespace IxroNix.Supplier
{
	class frmSupplierInfo : frmInfoBase
	{
        private CustomizeXPanel pnlSupplierNameHeader;

        /// <summary>
        /// The supplier ID reaches the base as objData, and the overrides below cast it back with
        /// (int), so it must stay an int.
        /// </summary>
        public frmSupplierInfo(int intSuppID) :base(intSuppID)
        {          
        }

        public override void SubGenerateControl(object objData)
        {
            int intSuppID = (int)objData;
            base.SubGenerateControl(objData);
            pnlSupplierNameHeader = FntGenerateStandardHeaderControl("");
            CustomizeXPanel pnlAddress = FntGenerateDataControl(new string[,]{{ "Addr", "", "", "", "City", "State", "Country", "TEL", "FAX" },
                                                 { "charShipAddr1", "charShipAddr2", "charShipAddr3", "charShipPostCode", "varShipCity", "intShipStateID", "intShipCountryID", "varShipPhone", "varShipFax" }},
                                                 Color.Black, null, "FontAwesome", 60, 15);

            (pnlAddress.FntFindMeteorControl("intShipStateID") as CustomizeXLabel).IsVisible = false;
            (pnlAddress.FntFindMeteorControl("intShipCountryID") as CustomizeXLabel).IsVisible = false;
            FntGenerateStandardHeaderControl("General");
            CustomizeXPanel pnlGeneral = FntGenerateDataControl(new string[,]{{ "Reg.No", "GSTID", "C/Term", "Email", "Group"},
                                                                 { "varRegNo", "varTax", "intPayTermID", "varShipEmail","varSuppGrpNm" }},
                                                 Color.Black, null, "FontAwesome", 60, 15);
            #region General
            CustomizeXLabel lblPayTerms = pnlGeneral.FntFindMeteorControl("intPayTermID") as CustomizeXLabel;
            // The pay term ID is shown through this format, so 30 appears as "30 Day(s)".
            lblPayTerms.BindFormat = "{0} Day(s)";
            #endregion

        }

        public override async Task<ObservableCollection<JArray>> FntRetrieveData(object objData, string varClassName, string varFunctionInputArray = "0", string varFunctionNam = "SubSearchByIDSelect", string varReturnCol = null)
        {
            // The class name and input passed in are replaced: the supplier ID string becomes the
            // function input, and the return columns cover every field bound above plus varSuppNm.
            ObservableCollection<JArray> joSupplierInfo = await base.FntRetrieveData(objData, "GARMENIXClass.clsSuppMaster", Convert.ToString(objData), varFunctionNam, 
                "varSuppNm,charShipAddr1,charShipAddr2,charShipAddr3,charShipPostCode,varShipCity,intShipStateID,intShipCountryID,varShipPhone,varShipFax,varRegNo,varTax,intPayTermID,varShipEmail,varSuppGrpNm");
            // Reads the name from the first record; an empty result makes this index throw.
            Title = (string)joSupplierInfo[0][0]["varSuppNm"];
            ((CustomizeXLabel)pnlSupplierNameHeader.FntFindControlByID("lblTitle")).FillControlValue = "Contact Information";
            return joSupplierInfo;
        }

        public override CustomizeXPanel FntGenerateSearchPanel(object objData)
        {
            CustomizeXPanel pnlSearch = base.FntGenerateSearchPanel(objData);
            pnlSearch.JsonPostDataTableName = "SearchProperty";
            pnlSearch.Children.Add(new CustomizeXNumericUpDown() { DatabaseFieldName = "intSuppID", FillControlValue=(int)objData });
            return pnlSearch;
        }
    }
}
