/*
 * Builds the supplier search page. It passes the message tag and the three include flags to the
 * frmSearchBase setup, then creates an info button and a book-icon button. Last, it sets the page
 * content from FntGenerateMainPanel.
 */
using IxroNix.Base;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using System.Collections.Generic;

namespace IxroNix.Supplier
{
    public partial class frmSupplierSearchListing : frmSearchBase
    {
        #region Constructor

        public frmSupplierSearchListing(string MessageTag, bool IncludeCashSales, bool IncludeAccountReceivables, bool IncludeTradeDebitor)
        {
            SubInitProperties(MessageTag);
            SubSetIncludeData(IncludeCashSales, IncludeAccountReceivables, IncludeTradeDebitor);

            btnSupplierInfo = new CustomizeXButton { FontFamily = FontAwesome.FontFamily, Text = FontAwesome.FAInfo, FontSize = 20, Theme = ModLibVariable.EnmThemeOption.Primary, BaseID = "btnSupplierInfo" };
            btnSupplierAgingSummary = new CustomizeXButton { FontFamily = FontAwesome.FontFamily, Text = FontAwesome.FABook, FontSize = 20, Theme = ModLibVariable.EnmThemeOption.Primary, BaseID = "btnSupplierAgingSummary" };
            btnSupplierInfo.Clicked += frmSupplierInfo_Clicked;
            // btnSupplierAgingSummary is wired to frmSupplierAccountInfo_Clicked.
            btnSupplierAgingSummary.Clicked += frmSupplierAccountInfo_Clicked;

            // Called with an empty button list and null, after both buttons exist.
            Content = FntGenerateMainPanel(new List<CustomizeXButton>(), null);
        }

        #endregion
    }
}
