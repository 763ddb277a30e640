/*
 * Runs the inventory search screens end to end. Each test starts the device program through the
 * shared server fixture, logs in with Demo Login, opens Inventory and feeds input lines. It then
 * cuts the printed screen text with FntBetween or ServerFixture.FntAfter to check listing rows,
 * cart counts, item info, price picking, sales and purchase history, the stock ledger and the PO
 * basket. Passing the same files folder to two runs shows what the device keeps between starts,
 * and null gives a new folder. Two rule tests build a form in this process instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxroNix.Search;
using Newtonsoft.Json.Linq;
using PeldaVia.Public;
using Xamarin.Forms;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>Search › Inventory (J31-J38, J51), run on the device from the start through Demo Login, against the server stand-in.</summary>
    [Collection("device")]
    public class InventoryTests
    {
        /// <summary>
        /// Shared collection server: data written by earlier tests, such as saved sales, is still
        /// there.
        /// </summary>
        private readonly ServerFixture svr;

        public InventoryTests(ServerFixture svrPass)
        {
            svr = svrPass;
        }

        #region Helpers
        /// <summary>Demo Login, menu › Inventory, then the given lines.</summary>
        private string FntRun(string varFilesFolder, params string[] arrLines)
        {
            // A null folder gives FntRunDeviceOn a new temp folder; the fixed lines bring the
            // device to the inventory search form.
            return svr.FntRunDevice(varFilesFolder, new[] { "tap Register Now", "tap Demo Login", "menu", "tap Inventory" }.Concat(arrLines).ToArray());
        }

        /// <summary>Demo Login, then the listing of one item with its row menu open, then the given lines.</summary>
        private string FntRunRow(string varItemCode, params string[] arrLines)
        {
            // Searching by the full item code and tapping the row leaves that single row's menu
            // open for the given lines.
            return FntRun(null, new[] { "type charItemCode " + varItemCode, "tap Search", "tap " + varItemCode }.Concat(arrLines).ToArray());
        }

        private static string FntBetween(string varText, string varFrom, string varTo)
        {
            // Unlike FntAfter, which takes the last echo, this starts at the first occurrence of
            // varFrom.
            int intFrom = varText.IndexOf(varFrom);
            Assert.True(intFrom >= 0, "no " + varFrom + " in:\n" + varText);
            int intTo = varText.IndexOf(varTo, intFrom + varFrom.Length);
            // The end marker is excluded, and with no end marker the rest of the text is returned;
            // for example, a row's text runs from its code up to its @decOrderQty label.
            return intTo < 0 ? varText.Substring(intFrom) : varText.Substring(intFrom, intTo - intFrom);
        }

        private static string FntNewFolder()
        {
            // The folder is created here, so two runs given it share device files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }
        #endregion

        #region Jobs
        [Fact]
        public void J31SearchCriteriaFilterTogether()
        {
            // Brand alone is searched first, then description is added while brand still holds its
            // text. Both are then cleared by typing them empty before the last search, which uses
            // group, type code and model.
            string varOut = FntRun(null, "type varBrandNm kancing", "tap Search", "back", "type varDesc zip", "tap Search", "back",
                "type varBrandNm", "type varDesc", "type varGrpNm fabric", "type charItemTypeCode FAB", "type varModel SATIN", "tap Search");
            // From the first Search to the first back: brand alone matches two items.
            string varBrand = FntBetween(varOut, "> tap Search", "> back");
            Assert.Contains("\"2/2 results\"", varBrand);
            Assert.Contains("BTN-SHL-15", varBrand);
            Assert.Contains("ZIP-NYL-20", varBrand);
            // Starting at the description line, the next Search has brand and description
            // together, which leaves only the zip item.
            string varBoth = FntBetween(varOut.Substring(varOut.IndexOf("> type varDesc zip")), "> tap Search", "> back");
            Assert.Contains("ZIP-NYL-20", varBoth);
            Assert.DoesNotContain("BTN-SHL-15", varBoth);
            // FntAfter takes the last Search, the one with group, type and model, and it gives a
            // single result.
            string varLongModel = ServerFixture.FntAfter(varOut, "tap Search");
            Assert.Contains("@charItemCode \"SLK-RED-45\"", varLongModel);
            Assert.Contains("\"1/1 result\"", varLongModel);
        }

        [Fact]
        public void J32ListingShowsPriceStockImagesAndQuantityFillsCart()
        {
            string varFolder = FntNewFolder();
            // Two plus taps and one minus tap leave a quantity of 1 on CTN-BLK-60.
            string varOut = FntRun(varFolder, "type charItemTypeCode FAB", "tap Search", "tap [FAPlus]", "tap [FAPlus]", "tap [FAMinus]");
            string varList = ServerFixture.FntAfter(varOut, "tap Search");
            // Before any quantity is entered, the cart button is disabled.
            Assert.Contains("Button \"[FAShoppingCart]\" (disabled)", varList);
            string varRow = FntBetween(varList, "\"CTN-BLK-60\"", "@decOrderQty");
            Assert.Contains("@decListPrice \"$: 13.00\"", varRow);
            Assert.Matches("@decQtyOnHand \"Q: [0-9,]+\"", varRow);
            Assert.Contains("@intImageCount \"1\"", varRow);
            // An item without images prints no image count at all.
            Assert.DoesNotContain("@intImageCount", FntBetween(varList, "\"SLK-RED-45\"", "@decOrderQty"));
            string varPlus = ServerFixture.FntAfter(varOut, "tap [FAMinus]");
            // With one unit added, the cart button is enabled and its badge shows 1.
            Assert.Contains("Button \"[FAShoppingCart]\"\n  Label \"1\"", varPlus);
            Assert.Contains("@decOrderQty \"1\"", FntBetween(varPlus, "\"CTN-BLK-60\"", "[FAMinus]"));

            // A second run on the same folder finds quantity 1 again, so it was kept in device
            // files. One minus tap then brings the badge to 0 and disables the cart.
            string varAgain = FntRun(varFolder, "type charItemCode CTN-BLK", "tap Search", "tap [FAMinus]");
            Assert.Contains("@decOrderQty \"1\"", ServerFixture.FntAfter(varAgain, "tap Search"));
            Assert.Contains("Button \"[FAShoppingCart]\" (disabled)\n  Label \"0\"", ServerFixture.FntAfter(varAgain, "tap [FAMinus]"));
        }

        [Fact]
        public void J33MoreInfoShowsDetailsPricesQuantitiesMonthsAndImages()
        {
            string varOut = FntRun(null, "type charItemCode CTN", "tap Search", "tap CTN-WHT-60", "tap [FAInfo]", "back", "tap CTN-BLK-60", "tap [FAInfo]");
            // Cutting the output at the first back keeps the first item's info page, since
            // FntAfter would otherwise take the last [FAInfo].
            string varInfo = ServerFixture.FntAfter(varOut.Substring(0, varOut.IndexOf("> back")), "tap [FAInfo]");
            Assert.Contains("== frmMoreInfo: More Info ==", varInfo);
            Assert.Contains("PictureBox <http://service.example/Inv_StockImageTbl/1_2.jpg>", varInfo);
            Assert.Contains("@varLongDesc \"100% Cotton Poplin, White, 60 inch width, per metre\"", varInfo);
            Assert.Contains("@varBrandDesc \"Kapas\"", varInfo);
            Assert.Contains("@decListPrice \"12.50\"", varInfo);
            Assert.Contains("@varSellingPrice5 \"10.00\"", varInfo);
            // A name, colon and value triple: the row named SC holds MI.
            Assert.Contains("Label \"SC\"\n  Label \":\"\n  Label \"MI\"", varInfo);
            // No average cost row appears on this page.
            Assert.DoesNotContain("@decAvgCost", varInfo);
            Assert.Contains("@decOnOrder \"300.00\"", varInfo);
            // The sales block between the two headings must hold the MTH12 label and the
            // quantities 80 and 40.
            string varSales = FntBetween(varInfo, "\"Sales Quantity\"", "\"Purchase Quantity\"");
            Assert.Contains("Label \"MTH12\"", varSales);
            Assert.Contains("Label \"80\"", varSales);
            Assert.Contains("Label \"40\"", varSales);
            // The purchase block runs to the next blank line and holds 1000.
            Assert.Contains("Label \"1000\"", FntBetween(varInfo, "\"Purchase Quantity\"", "\n\n"));
            // The last info page belongs to the second item.
            Assert.Contains("@varLongDesc \"100% Cotton Poplin, Black", ServerFixture.FntAfter(varOut, "tap [FAInfo]"));
        }

        [Fact]
        public void J34PickedPriceGoesBackIntoRowAndCart()
        {
            string varFolder = FntNewFolder();
            // Opens the row's price list, picks Selling Price 2 and adds one unit.
            string varOut = FntRun(varFolder, "type charItemCode CTN-WHT", "tap Search", "tap CTN-WHT-60", "tap [FAMoney]", "tap Selling Price 2", "tap [FAPlus]");
            string varPrices = ServerFixture.FntAfter(varOut, "tap [FAMoney]");
            Assert.Contains("- Selling Price 2 | $ 11.5", varPrices);
            Assert.Contains("- Maximum Selling Price | $ 15", varPrices);
            // No cost entry is offered among the prices.
            Assert.DoesNotContain("Cost", varPrices);
            Assert.Contains("#lblSelectedPrice \"$: 11.50\"", ServerFixture.FntAfter(varOut, "tap Selling Price 2"));

            // A new run on the same folder still shows the picked 11.50 and quantity 1 on the row.
            string varAgain = ServerFixture.FntAfter(FntRun(varFolder, "type charItemCode CTN-WHT", "tap Search"), "tap Search");
            Assert.Contains("#lblSelectedPrice \"$: 11.50\"", varAgain);
            Assert.Contains("@decOrderQty \"1\"", varAgain);
        }

        [Fact]
        public void J35SalesHistoryFiltersByPeriodAndCustomer()
        {
            string varOut = FntRunRow("CTN-WHT-60", "tap [FAUpload]", "pick cmbFilter 1 Year", "pick cmbCustFilter Singa");
            // The default period shows DO-0003 but not DO-0001, which appears only once the period
            // is widened to 1 Year.
            string varThree = ServerFixture.FntAfter(varOut, "tap [FAUpload]");
            Assert.Contains("DO-0003 | $: 12.00 | Q: 40.00", varThree);
            Assert.DoesNotContain("DO-0001", varThree);
            string varYear = ServerFixture.FntAfter(varOut, "pick cmbFilter 1 Year");
            Assert.Contains("- Alpha Fashion Boutique | ", varYear);
            Assert.Contains("DO-0001 | $: 12.00 | Q: 80.00", varYear);
            // Filtering on the customer picked as Singa keeps DO-0004 and drops the other
            // customer's rows.
            string varSinga = ServerFixture.FntAfter(varOut, "pick cmbCustFilter Singa");
            Assert.Contains("DO-0004", varSinga);
            Assert.DoesNotContain("Alpha Fashion Boutique |", varSinga);
        }

        [Fact]
        public void J36PurchaseHistoryShowsSupplierRowsOfThePeriod()
        {
            string varOut = FntRunRow("CTN-WHT-60", "tap [FADownload]", "pick cmbFilter All");
            // PI-0001 lies outside the default period; choosing All brings it in, with the
            // supplier list in the filter.
            Assert.DoesNotContain("PI-0001", ServerFixture.FntAfter(varOut, "tap [FADownload]"));
            string varAll = ServerFixture.FntAfter(varOut, "pick cmbFilter All");
            Assert.Contains("== frmPurchaseHistory: Purchase History ==", varAll);
            Assert.Contains("{-- ALL --|Cotton Mills Guangzhou}", varAll);
            Assert.Contains("@varTrxNo \"PI-0001\"", varAll);
            Assert.Contains("@decUnitPrice \"$: 7.20\"", varAll);
            Assert.Contains("@decOrderQty \"Q: 1,000.00\"", varAll);
        }

        [Fact]
        public void J37StockLedgerShowsMovementsAndRunningBalance()
        {
            string varOut = FntRunRow("CTN-WHT-60", "tap [FABook]", "pick cmbFilter All");
            // The ledger form has no customer filter.
            Assert.DoesNotContain("cmbCustFilter", varOut.Substring(varOut.IndexOf("> tap [FABook]")));
            string varAll = ServerFixture.FntAfter(varOut, "pick cmbFilter All");
            Assert.Contains("== frmStockLedger: Ledger Card ==", varAll);
            Assert.Contains("- Alpha Fashion Boutique | ", varAll);
            // Each movement line shows its signed quantity and the balance after it.
            Assert.Contains("DO-0003 | Q: -40.00 | B: 880.00", varAll);
            Assert.Contains("- Cotton Mills Guangzhou | ", varAll);
            Assert.Contains("PI-0001 | Q: 1,000.00 | B: 1,000.00", varAll);
        }

        [Fact]
        public void J38POBasketIsSavedOnTheServer()
        {
            string varOut = FntRunRow("ZIP-NYL-20", "tap [FAShoppingBasket]", "type decQty 250", "type varRemarks restock", "tap Save");
            string varForm = ServerFixture.FntAfter(varOut, "tap [FAShoppingBasket]");
            // The basket form opens with the item code fixed and a quantity of 1.00, and the typed
            // 250 and remarks are then saved.
            Assert.Contains("Label @charItemCode \"ZIP-NYL-20\" (disabled)", varForm);
            Assert.Contains("NumericUpDown @decQty \"1.00\"", varForm);
            string varSaved = ServerFixture.FntAfter(varOut, "tap Save");
            // After saving, the device is back on the listing with the saved message.
            Assert.Contains("== frmInventoryListing: Inventory Listing ==", varSaved);
            Assert.Contains("\"PO Basket Saved Successfully!\"", varSaved);
        }
        #endregion

        #region Rules
        [Fact]
        public void ListingShowsThePriceFieldChosenInSettings()
        {
            // Settings chooses Selling Price 2, and the listing is then searched with a new
            // folder.
            string varOut = svr.FntRunDevice(FntNewFolder(), "tap Register Now", "tap Demo Login", "menu", "tap Settings",
                "pick varUnitPriceDisplayDatabaseFieldName Selling Price 2", "tap Save", "menu", "tap Inventory", "type charItemCode CTN-WHT", "tap Search");
            string varList = ServerFixture.FntAfter(varOut, "tap Search");
            Assert.Contains("@decSP2 \"$: 11.50\"", varList);
            // The chosen field takes the list price's place in the row.
            Assert.DoesNotContain("@decListPrice", varList);
        }

        [Fact]
        public void PriceRowWithoutPriceIsNotPickedOnTap()
        {
            ModLibVariable.ServiceUrl = "";
            List<double> lstPicked = new List<double>();
            // The callback records each price the form hands back on a tap.
            frmInventoryPrice frm = new frmInventoryPrice(1, "Cotton Poplin White 60in", (varLabel, decPrice) => lstPicked.Add(decPrice));
            // Only the list price has a value; the minimum price is null and the first selling
            // price is an empty string.
            frm.InitContent(JObject.Parse("{\"decListPrice\":12.5,\"decMinimumSP\":null,\"varSellingPrice1\":\"\"}"));
            // Every cell of every section is tapped, yet only 12.5 is recorded.
            foreach (Cell cell in frm.trContentList.SelectMany(sec => sec))
            {
                cell.OnTapped();
            }
            Assert.Equal(new[] { 12.5 }, lstPicked);
        }

        [Fact]
        public void SalesHistoryFiltersCashSalesWithoutAccount()
        {
            // Adds one zip unit, saves it from the cart as a cash sale, then opens that item's
            // sales history filtered to CASH.
            string varOut = FntRun(null, "type charItemCode ZIP", "tap Search", "tap [FAPlus]", "tap [FAShoppingCart]", "tap Cash Sales", "tap Save",
                "back", "tap ZIP-NYL-20", "tap [FAUpload]", "pick cmbCustFilter CASH");
            Assert.Contains("Transaction Save Successfully!", ServerFixture.FntAfter(varOut, "tap Save"));
            string varCash = ServerFixture.FntAfter(varOut, "pick cmbCustFilter CASH");
            // The cash filter lists a CS- transaction but not DO-0004, and no error line is
            // printed.
            Assert.Contains("CS-0", varCash);
            Assert.DoesNotContain("DO-0004", varCash);
            Assert.DoesNotContain("* error", varCash);
        }
        #endregion
    }
}
