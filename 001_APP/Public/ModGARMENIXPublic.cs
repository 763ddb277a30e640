/*
 * Shared helpers for this app. They hook the login page so the root side menu is filled with
 * Search, Transaction and Reports entries, each gated by an access right. They write a stock item
 * into the local Cart table, priced from saved settings. They load GST groups from the service
 * into ModGARMENIXVariable. SubGARMENIXInitalCode has to run before the login page appears, or its
 * handlers are not attached. A cart write reads the first Setting row and derives the price
 * fields. It then deletes any row for the same item and server before inserting, which keeps one
 * row per item per server.
 */
using JalsaLin.Pages;
using JalsaLin.Public;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxroNix.Public
{
    public static class ModGARMENIXPublic
    {
        /// <summary>
        /// Uses += rather than assignment, so calling this twice attaches each handler twice and
        /// the menu would be built twice.
        /// </summary>
        public static void SubGARMENIXInitalCode()
        {
            ModProjectVariable.frmLoginLoad.Appearing += frmLoginLoad_Appearing;
            ModProjectVariable.frmLoginLoad.AppearingActionForRoot += frmRootLoad_Appearing;
        }

        private static void frmRootLoad_Appearing(object sender, EventArgs e)
        {
            // Both casts use as. If the sender is not a FrmRoot whose Master is a FrmSideMenu, pg
            // is null and the next call throws a NullReferenceException.
            FrmSideMenu pg = ((sender as FrmRoot).Master as FrmSideMenu);
            // These group titles are the names that the later SubAddMenu calls pass as their
            // second argument.
            pg.SubAddGroup(new SideMenuGroup("Reports"), 0);
            pg.SubAddGroup(new SideMenuGroup("Transaction"), 0);
            pg.SubAddGroup(new SideMenuGroup("Search"), 0);

            if (ModLibPublic.FntCanAccessRight("charSuppDialog"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Supplier",
                    IconSource = FontAwesome.FAIndustry,
                    TargetType = typeof(Supplier.frmSupplierSearchListing)
                }, "Search");
            }
            if (ModLibPublic.FntCanAccessRight("charCustDialog"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Customer",
                    IconSource = FontAwesome.FAUsers,
                    TargetType = typeof(Customer.frmCustomerSearchListing)
                }, "Search");
            }
            if (ModLibPublic.FntCanAccessRight("charInventorySearch"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Inventory",
                    IconSource = FontAwesome.FAArchive,
                    TargetType = typeof(Search.frmInventorySearch)
                }, "Search");
            }
            // Cart has no access-right check, so every user gets it under Search.
            pg.SubAddMenu(new SideMenuItem
            {
                Title = "Cart",
                IconSource = FontAwesome.FAShoppingCart,
                TargetType = typeof(Transaction.frmTransactionSelect)
            }, "Search");

            if (ModLibPublic.FntCanAccessRight("charDO"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Delivery Order",
                    IconSource = FontAwesome.FATruck,
                    TargetType = typeof(Transaction.frmDeliveryOrderListing)
                }, "Transaction");
            }
            if (ModLibPublic.FntCanAccessRight("charCS"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Cash Sales",
                    IconSource = FontAwesome.FAMoney,
                    TargetType = typeof(Transaction.frmCashSalesListing)
                }, "Transaction");
            }

            if (ModLibPublic.FntCanAccessRight("charSO"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Sales Order",
                    IconSource = FontAwesome.FACartArrowDown,
                    TargetType = typeof(Transaction.frmSalesOrderListing)
                }, "Transaction");
            }

            if (ModLibPublic.FntCanAccessRight("charMonthlySales"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Monthly Sales",
                    IconSource = FontAwesome.FAAreaChart,
                    TargetType = typeof(Report.frmMonthlySalesReport)
                }, "Reports");
            }
            if (ModLibPublic.FntCanAccessRight("charDailySales"))
            {
                pg.SubAddMenu(new SideMenuItem
                {
                    Title = "Daily Sales",
                    IconSource = FontAwesome.FABarChart,
                    TargetType = typeof(Report.frmDailySalesReport)
                }, "Reports");
            }

            // Points the inherited Settings entry at this app's settings page. If no such entry is
            // found, the menu is left as is.
            SideMenuItem smiSetting = pg.FntFindMenu("Settings");
            if (smiSetting != null)
            {
                smiSetting.TargetType = typeof(Pages.FrmGARMENIXSetting);
            }
        }

        private static void frmLoginLoad_Appearing(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// decQty defaults to 1 and decSelectedPrice to -1, and both overwrite same-named fields
        /// already in jPass. jPass must contain intInvID, whose value keys the delete. When GST
        /// inclusion is on, the configured price field and decSalGSTRate must parse as doubles.
        /// </summary>
        public static void SubAddStockInfoToCartDatabase(JObject jPass, double decQty = 1, double decSelectedPrice = -1)
        {
            string varUnitPriceDefaultDatabaseFieldName = "";

            List<clsGeneralDBModel> lstSetting = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Setting");
            // Only the first Setting row is read. When there are no rows, every setting below
            // falls back to its default.
            JObject jSetting = lstSetting.Count == 0 ? null : JObject.Parse(lstSetting[0].varJsonData);

            // The stored text is lowercased and compared to "true", so a missing key or any other
            // value means GST is not included.
            bool blnIsAllTransactionIncludedGST = jSetting != null && jSetting["blnAllTrxIncludeGST"] != null ? jSetting["blnAllTrxIncludeGST"].ToString().ToLower() == "true" : false;

            // The fallback decListPrice is also index 0 of the default-price combo box on the
            // settings page.
            varUnitPriceDefaultDatabaseFieldName = jSetting == null || jSetting["varUnitPriceDefaultDatabaseFieldName"] == null ? "decListPrice" : jSetting["varUnitPriceDefaultDatabaseFieldName"].ToString();

            // Deep clone, so the additions below leave the caller's jPass unchanged.
            JObject jStockComplete = (JObject)jPass.DeepClone();

            // JObject.Add throws on a duplicate name, so jPass must not already hold any key added
            // with Add. decOrderQty and decSelectedPrice are the exceptions, since they are
            // overwritten instead.
            jStockComplete.Add("charItemCodePrint", jPass["charItemCode"]);
            if (jStockComplete["decOrderQty"] != null) jStockComplete["decOrderQty"] = decQty;
            else jStockComplete.Add("decOrderQty", decQty);

            if (jStockComplete["decSelectedPrice"] != null) jStockComplete["decSelectedPrice"] = decSelectedPrice;
            else jStockComplete.Add("decSelectedPrice", decSelectedPrice);

            // decUnitPriceAfterGST copies the configured price field unchanged, treating that
            // price as already GST-inclusive.
            jStockComplete.Add("decUnitPriceAfterGST", jPass[varUnitPriceDefaultDatabaseFieldName]);
            jStockComplete.Add("charPriority", "N");
            jStockComplete.Add("intGSTGrpID", jPass["intSalGSTGrpID"]);
            jStockComplete.Add("decGSTRate", jPass["decSalGSTRate"]);

            if (blnIsAllTransactionIncludedGST)
            {
                double decUnitPriceBfGST = double.Parse(jPass[varUnitPriceDefaultDatabaseFieldName].ToString()); //get amount with gst
                double decGSTRate = double.Parse(jPass["decSalGSTRate"].ToString());
                // Divides out GST and rounds to cents, with the rate used as a fraction. For
                // example, 10.60 with rate 0.06 gives 10.60 / 1.06 = 10.00. A rate stored as 6
                // would divide by 7 instead. Math.Round rounds exact halves to even.
                double decSalesPriceNoGST = Math.Round(decUnitPriceBfGST / (1 + decGSTRate) * 100) / 100; //remove gst from amount

                // Stored as a string in this branch, while the else branch stores the original
                // token.
                jStockComplete.Add("decUnitPrice", decSalesPriceNoGST.ToString());
                jStockComplete.Add("blnIsIncludeGST", true);
            }
            else
            {
                jStockComplete.Add("decUnitPrice", jPass[varUnitPriceDefaultDatabaseFieldName]);
                jStockComplete.Add("blnIsIncludeGST", false);
            }

            // Tags the row with the current service URL so cart rows from different servers stay
            // apart.
            jStockComplete.Add("varServerUrl", ModLibVariable.ServiceUrl);

            // Deletes any earlier row for this item and server before the insert, so adding an
            // item again replaces it instead of duplicating it.
            ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Delete, "Cart", varColumns: new ObservableCollection<string> { "intInvID", "varServerUrl" }, 
                                                         varData: new ObservableCollection<object> { ((JValue)jPass["intInvID"]).Value,  ModLibVariable.ServiceUrl});
            ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Insert, "Cart", jStockComplete.ToString());
        }

        /// <summary>
        /// Requires ModLibVariable.ServiceUrl to be set and uses the page's CancelToken. Only
        /// groups with type ID 1 are requested, with caching off, so each call goes to the service.
        /// Element 0 of the result replaces any earlier GSTGroup value.
        /// </summary>
        public static async System.Threading.Tasks.Task SubRetrieveGSTGroupData(CustomizeXContentPage pg)
        {
            ModGARMENIXVariable.GSTGroup = (await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl,
                                                                                                pgInterface: pg,
                                                                                                ct: pg.CancelToken,
                                                                                                blnCache: false,
                                                                                                varTableSource: "Adm_GSTGroupTbl",
                                                                                                varFilter: "intGSTGrpTypeID = 1",
                                                                                                varDisplayMember: "varGSTCode\\decGSTRate"
                                                                                                ))[0];
        }
    }
}
