/*
 * Builds the customer search page. It passes the message tag and the cash-sales, receivable and
 * trade-debtor flags to the frmSearchBase setup, then creates an info button and a book-icon
 * account button wired to their click handlers. Last, it sets the page content from
 * FntGenerateMainPanel.
 */
using IxroNix.Base;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using System.Collections.Generic;

namespace IxroNix.Customer
{
    public partial class frmCustomerSearchListing : frmSearchBase
    {
        #region Constructor

        public frmCustomerSearchListing(string MessageTag, bool IncludeCashSales, bool IncludeAccountReceivables, bool IncludeTradeDebitor)
        {
            SubInitProperties(MessageTag);
            SubSetIncludeData(IncludeCashSales, IncludeAccountReceivables, IncludeTradeDebitor);

            btnCustomerInfo = new CustomizeXButton { FontFamily = FontAwesome.FontFamily, Text = FontAwesome.FAInfo, FontSize = 20, Theme = ModLibVariable.EnmThemeOption.Primary, BaseID = "btnCustomerInfo" };
            btnCustomerAccountInfo = new CustomizeXButton { FontFamily = FontAwesome.FontFamily, Text = FontAwesome.FABook, FontSize = 20, Theme = ModLibVariable.EnmThemeOption.Primary, BaseID = "btnCustomerAccountInfo" };
            // The account button shows the FABook glyph and opens frmCustomerAccountInfo_Clicked.
            btnCustomerInfo.Clicked += frmCustomerInfo_Clicked;
            btnCustomerAccountInfo.Clicked += frmCustomerAccountInfo_Clicked;

            // Called with an empty button list and null, after both buttons exist.
            Content = FntGenerateMainPanel(new List<CustomizeXButton>(), null);
        }

        #endregion
    }
}
