/*
 * Sales order entry form that only configures the inherited transaction form: its title, icon, key
 * and date field names, server class name and transaction type code.
 */
using IxroNix.Base;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace IxroNix.Transaction
{
    class frmSalesOrder : frmTransactionBase
    {
        public frmSalesOrder():base(true, true, false) { }

        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            HeaderIcon = FontAwesome.FACartArrowDown;
            Title = "Sales Order";
            varIDDbFieldName = "intSONo";
            varDateDBFieldName = "dtSODate";
            PropertyClassName = "GARMENIXClass.clsSO";
            varTrxType = "SO";
        }
    }
}
