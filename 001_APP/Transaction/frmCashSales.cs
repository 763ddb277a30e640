/*
 * Defines the cash-sales entry form on top of the shared transaction form. It sets the form's
 * record identifiers and swaps the read-only customer-name label for an editable text box that
 * defaults to "CASH". It also adds a hidden panel of account-code labels. On save it asks the
 * service for the customer's credit and debit account codes and writes them into that hidden
 * panel, passing the base save along as the fill routine's callback. Typing a customer name clears
 * the stored customer ID and account number, unless the change came from a customer search
 * response, which the inherited blnIsCustSearchRespond flag marks.
 */
using System;
using System.Collections.Generic;
using IxroNix.Base;
using TorroTec.CustomControl;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace IxroNix.Transaction
{
    class frmCashSales : frmTransactionBase
    {
        /// <summary>
        /// The automatic customer pop-up is off here; the customer name is typed into the free text
        /// box built in FntGenerateTaskPanel.
        /// </summary>
        public frmCashSales() : base(true, false, false) { AutoPopupCustomer = false; }

        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            HeaderIcon = TorroTec.Public.FontAwesome.FAMoney;
            Title = "Cash Sales";
            varIDDbFieldName = "intCSNo";
            varDateDBFieldName = "dtTransactionDate";
            PropertyClassName = "GARMENIXClass.clsCS";
            varTrxType = "CS";
        }
        protected override void SubSaveData()
        {
            // The base save is not called directly. It is handed to SubFillAccCode as the
            // callback, so the account codes are fetched and filled before it is passed on.
            SubFillAccCode(() => base.SubSaveData());
        }
        /// <summary>
        /// Declared async void, so callers cannot await it; any exception is caught below. When
        /// that happens the callback is never reached and the save does not proceed.
        /// </summary>
        protected virtual async void SubFillAccCode(Action fntCallback)
        {
            try
            {

                // The customer ID comes from the hidden lblCustID label, which
                // TxtCustNm_TextChanged resets to 0 when the name is typed by hand.
                object ObjCustID = (((Content as InterContainerControl).FntFindControlByID("lblCustID")) as InterFillControl).FillControlValue;

                var PnlAccCode = (Content as InterContainerControl).FntFindControlByID("pnlAccCode") as CustomizeXPanel;

                // The search parameter is built as "CS,{customer ID},", so customer 15 gives
                // "CS,15," and a reset customer gives "CS,0,". Four columns are requested: two
                // field names and their two codes.
                ObservableCollection<JArray> lstOutputValue = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken,
            ModLibVariable.ServiceUrl, ModLibVariable.EnmRetrieveDataBehaviour.None, new ObservableCollection<string>() { $"CS,{ObjCustID},"},
            new ObservableCollection<string>() { "InsertUpdate" },
            new ObservableCollection<string>() { "varCRAccCodeDataBaseFieldNm,varDRAccCodeDataBaseFieldNm,intCRAccCode,intDRAccCode" }, new ObservableCollection<string>() { null },
            new ObservableCollection<string>() { "SubSearchDEForAllModuleSelect" },
            new ObservableCollection<string>() { "MeteorClass.clsDED" },
            new ObservableCollection<string>() { ModLibVariable.charUserID },
            new ObservableCollection<string>() { ModLibVariable.charPassword },
            new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { "%" }, new ObservableCollection<int> { 0 }
            , new ObservableCollection<int> { 0 });

                JObject JIObjForFilling = new JObject();

                // Each row returned adds two properties, keyed by the field names the service
                // sends back. Indexing [0] throws if no result table comes back.
                foreach (var x in lstOutputValue[0])
                {

                    // JObject.Add throws on a property name that is already present, so two rows
                    // naming the same field end in the catch block without saving.
                    JIObjForFilling.Add(x["varCRAccCodeDataBaseFieldNm"].ToString(), x["intCRAccCode"].ToString());
                    JIObjForFilling.Add(x["varDRAccCodeDataBaseFieldNm"].ToString(), x["intDRAccCode"].ToString());
                }

                // Filling is limited to the hidden account-code panel. The keys must match the
                // DatabaseFieldName of the labels added in FntGenerateTaskPanel.
                ModLibPublic.SubFillControl(JIObjForFilling, null, fntCallback, new View[] { PnlAccCode });
            }
            catch (Exception e)
            {
                MessageControl.SubSetMessage("Warning", e.Message, ModLibVariable.EnmMessageType.Warning);
            }
        }

        void TxtCustNm_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The fields are cleared only for a manual edit: the customer ID becomes 0, the
            // account number becomes empty, and "No Account" is shown.
            if (!blnIsCustSearchRespond)
            {
                var lblCustID = ((Content as InterContainerControl).FntFindControlByID("lblCustID") as CustomizeXLabel);
                var lblCustAccNo = ((Content as InterContainerControl).FntFindControlByID("lblCustAccNo") as CustomizeXLabel);
                var lblCustAccNoToShow = ((Content as InterContainerControl).FntFindControlByID("lblCustAccNoToShow") as CustomizeXLabel);
                lblCustID.FillControlValue = 0;
                lblCustAccNo.FillControlValue = "";
                lblCustAccNoToShow.FillControlValue = "No Account";
            }
            // The flag is cleared after every change, so a search response suppresses the reset
            // for one text change only.
            blnIsCustSearchRespond = false;
        }
        protected override CustomizeXPanel FntGenerateTaskPanel()
        {

            var PnlMain = base.FntGenerateTaskPanel();
            // This panel is hidden and posts under the same "InsertUpdate" table name that
            // SubFillAccCode requests. Its twelve labels receive whichever codes the service
            // returns.
            var PnlAccCode = new CustomizeXPanel { JsonPostDataTableName = "InsertUpdate", IsVisible = false, BaseID = "pnlAccCode" };
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intCRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intDRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intGSTCRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intGSTDRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intDiscountDRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intDiscountCRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intTransCRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intTransDRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intRoundCRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intRoundDRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intTransGSTCRAccCode" });
            PnlAccCode.Children.Add(new CustomizeXLabel { DatabaseFieldName = "intTransGSTDRAccCode" });

            // The base task panel must contain pnlCustDetails holding lblCustNm, or the lookups
            // below return null and the insert fails.
            var PnlCustDetails = PnlMain.FntFindControlByID("pnlCustDetails") as CustomizeXPanel;
            var lblCustNm = PnlCustDetails.FntFindControlByID("lblCustNm") as CustomizeXLabel;
            var TxtCustNm = new CustomizeXTextBox { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, DatabaseFieldName = "varCustNm", BaseID = "txtCustNm", FillControlValue = "CASH" };
            TxtCustNm.TextChanged += TxtCustNm_TextChanged;
            // Inserting at the label's index and then removing the label puts the text box in
            // exactly the label's former position.
            PnlCustDetails.Children.Insert(PnlCustDetails.Children.IndexOf(lblCustNm), TxtCustNm);
            PnlCustDetails.Children.Remove(lblCustNm);
            PnlMain.Children.Add(PnlAccCode);
            return PnlMain;
        }
    }
}
