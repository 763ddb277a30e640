/*
 * Defines the delivery-order form on the shared transaction base. It sets the record ID field,
 * date field, property class and transaction type "DO". It also adds one hidden blnIsIV checkbox
 * to the task panel.
 */
using IxroNix.Base;
using TorroTec.CustomControl;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;

namespace IxroNix.Transaction
{
    class frmDeliveryOrder : frmTransactionBase
    {
        public frmDeliveryOrder() : base(false, true, false) { }

        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            HeaderIcon = TorroTec.Public.FontAwesome.FATruck;
            Title = "Delivery Order";
            varIDDbFieldName = "intDONo";
            varDateDBFieldName = "dtCustDODate";
            PropertyClassName = "GARMENIXClass.clsDO";
            varTrxType = "DO";
        }
        protected override CustomizeXPanel FntGenerateTaskPanel()
        {
            var PnlMain = base.FntGenerateTaskPanel();
            // The checkbox is toggled on only when the reference value charDOInvoiceType equals
            // "DI". FillControlValue is set to true whatever that value is.
            var ChkIsIV = new CustomizeXCheckBox { DatabaseFieldName = "blnIsIV", FillControlValue = true, IsToggled = ModLibPublic.FntRetrieveRefControlValue("charDOInvoiceType") == "DI", IsVisible = false, BaseID = "chkIsIV" };
            PnlMain.Children.Add(ChkIsIV);
            return PnlMain;
        }
    }
}
