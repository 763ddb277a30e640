/*
 * Runs cart and sales document scripts on the device and checks the printed screens, dialogs and
 * printer lines. FntRun starts each script through Demo Login and, when asked, first puts two
 * units of one item in the cart. FntAfterFirst and ServerFixture.FntAfter then cut out the screen
 * after the first or a later echo of an input line. Tests that print switch the print setting on
 * first with arrShowPrint.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>Cart, sales order, delivery order, cash sales and their listings (J39-J45), run on the device from the start through Demo Login.</summary>
    [Collection("device")]
    public class TransactionTests
    {
        private readonly ServerFixture svr;

        public TransactionTests(ServerFixture svrPass)
        {
            svr = svrPass;
        }

        #region Helpers
        /// <summary>Demo Login; with blnFillCart two CTN-WHT-60 (12.50, GST 6%) put in the cart from Search › Inventory; then the given lines.</summary>
        private string FntRun(bool blnFillCart, params string[] arrLines)
        {
            string[] arrStart = { "tap Register Now", "tap Demo Login" };
            // The two FAPlus taps add the searched item twice, which gives the 2 × 12.50 = 25.00
            // subtotal that several tests expect.
            string[] arrCart = { "menu", "tap Inventory", "type charItemCode CTN-WHT-60", "tap Search", "tap [FAPlus]", "tap [FAPlus]" };
            // Without blnFillCart, an empty array puts the caller's lines straight after the start
            // steps.
            return svr.FntRunDevice(null, arrStart.Concat(blnFillCart ? arrCart : new string[0]).Concat(arrLines).ToArray());
        }

        /// <summary>The screen printed after the first such input line.</summary>
        private static string FntAfterFirst(string varOutput, string varLine)
        {
            // The trailing newline keeps the search from matching a longer input line that starts
            // with the same words.
            int intAt = varOutput.IndexOf("> " + varLine + "\n");
            // When the line is missing, the whole output goes into the failure message.
            Assert.True(intAt >= 0, "no input line " + varLine + " in:\n" + varOutput);
            int intNext = varOutput.IndexOf("\n> ", intAt + 2);
            // The slice ends at the next echoed input line, or runs to the end of the output when
            // this was the last one.
            return intNext < 0 ? varOutput.Substring(intAt) : varOutput.Substring(intAt, intNext - intAt);
        }

        /// <summary>
        /// Toggles blnIsShowPrintInTrx in Settings and saves. J44 expects the listing to have no
        /// Print item before these steps and one after.
        /// </summary>
        private static readonly string[] arrShowPrint = { "menu", "tap Settings", "toggle blnIsShowPrintInTrx", "tap Save" };
        #endregion

        #region Jobs
        [Fact]
        public void J39CartOpensEntryPagesAndClearsCart()
        {
            // The cart is cleared before the Sales Order page opens, so the last check can see
            // that the page starts with no items.
            string varOut = FntRun(true, "menu", "tap Cart", "tap Clear Cart", "tap Yes", "tap Sales Order", "tap Alpha Fashion Boutique", "tap Details");
            string varCart = ServerFixture.FntAfter(varOut, "tap Cart");
            foreach (string varButton in new[] { "#btnSO \"Sales Order\"", "#btnDO \"Delivery Order\"", "#btnCS \"Cash Sales\"", "#btnCC \"Clear Cart\"" })
            {
                Assert.Contains(varButton, varCart);
            }
            Assert.Contains("Are you sure delete all items cart?", ServerFixture.FntAfter(varOut, "tap Clear Cart"));
            Assert.Contains("Items in the cart has been cleared!", ServerFixture.FntAfter(varOut, "tap Yes"));
            Assert.Contains("== frmCustomerSearchListing: Select a Customer ==", ServerFixture.FntAfter(varOut, "tap Sales Order"));
            string varDetails = ServerFixture.FntAfter(varOut, "tap Details");
            Assert.Contains("== frmSalesOrder: Sales Order ==", varDetails);
            Assert.DoesNotContain("CTN-WHT-60", varDetails);
        }

        [Fact]
        public void J40SalesOrderFromCartIsPricedScannedAndSaved()
        {
            // The script picks a customer and sets a reference. It then duplicates and deletes a
            // line, changes quantity and price, toggles GST inclusion and scans a second item.
            // Finally it saves and checks that the cart is empty and the order is listed.
            string varOut = FntRun(true, "menu", "tap Cart", "tap Sales Order", "tap Batik House Melaka", "pick cmbRefCode Phone Order", "type txtRefCodeID PO-778",
                "tap Details", "tap CTN-WHT-60", "tap [FAFilesO]", "tap CTN-WHT-60", "tap [FATrash]", "type txtQty 3", "tap [FAMoney]", "tap Selling Price 2",
                "toggle blnIsIncludeGST", "tap [FABarcode]", "scan ZIP-NYL-20", "tap Header", "tap Save", "tap Cash Sales", "tap Details", "back", "menu", "tap Sales Order");
            string varHeader = ServerFixture.FntAfter(varOut, "tap Batik House Melaka");
            Assert.Contains("@varCustNm \"Batik House Melaka\"", varHeader);
            Assert.Contains("#lblCustAccNoToShow \"C-BATIK\"", varHeader);
            // FAFilesO on a line leaves two lines for the item, and FATrash on one of them brings
            // it back to one.
            Assert.Equal(2, Regex.Matches(ServerFixture.FntAfter(varOut, "tap [FAFilesO]"), "@charItemCodePrint \"CTN-WHT-60\"").Count);
            Assert.Equal(1, Regex.Matches(ServerFixture.FntAfter(varOut, "tap [FATrash]"), "@charItemCodePrint \"CTN-WHT-60\"").Count);
            // Picking Selling Price 2 changes the unit price; the asserted 11.50 is the price
            // after GST.
            Assert.Contains("@decUnitPriceAfterGST \"11.50\"", ServerFixture.FntAfter(varOut, "tap Selling Price 2"));
            Assert.Contains("@charItemCodePrint \"ZIP-NYL-20\"", ServerFixture.FntAfter(varOut, "scan ZIP-NYL-20"));
            string varTotals = ServerFixture.FntAfter(varOut, "tap Header");
            // The three totals agree: 33.45 × 6% = 2.007, which rounds to 2.01, and 33.45 + 2.01 =
            // 35.46.
            Assert.Contains("\"SUB: 33.45\"", varTotals);
            Assert.Contains("\"GST: 2.01\"", varTotals);
            Assert.Contains("\"TOTAL: 35.46\"", varTotals);
            Assert.Contains("Transaction Save Successfully!.", ServerFixture.FntAfter(varOut, "tap Save"));
            // Saving empties the cart, so a new Cash Sales page shows no item lines.
            Assert.DoesNotContain("@charItemCodePrint", ServerFixture.FntAfter(varOut, "tap Details"));
            Assert.Matches("Batik House Melaka \\| [^|]+ \\| C-BATIK \\| - SO-\\d+ \\| \\$: 33.45 \\| GST \\$: 2.01 \\| Open", ServerFixture.FntAfter(varOut, "tap Sales Order"));
        }

        [Fact]
        public void J41DeliveryOrderRefusedWithoutItemsThenScannedAndSaved()
        {
            string varOut = FntRun(false, "menu", "tap Cart", "tap Delivery Order", "tap Singa Tailors Pte Ltd", "type txtRemarks Lorry 7", "tap Save",
                "tap Details", "key CTN-BLK-60", "tap Save", "menu", "tap Delivery Order");
            // The first "tap Delivery Order" is the cart's button, which opens the customer pick
            // list, and the cash customer is left out of it.
            string varPick = FntAfterFirst(varOut, "tap Delivery Order");
            Assert.Contains("Singa Tailors Pte Ltd", varPick);
            Assert.DoesNotContain("Cash Customer", varPick);
            // The first Save, made while there are no lines yet, is refused.
            Assert.Contains("Please add at least one item!", FntAfterFirst(varOut, "tap Save"));
            string varLine = ServerFixture.FntAfter(varOut, "key CTN-BLK-60");
            Assert.Contains("@charItemCodePrint \"CTN-BLK-60\"", varLine);
            // A keyed code adds one line with quantity 1.
            Assert.Contains("@decOrderQty \"1\"", varLine);
            Assert.Contains("Transaction Save Successfully!.", ServerFixture.FntAfter(varOut, "tap Save"));
            // 13.00 at 6% gives the GST of 0.78.
            Assert.Matches("Singa Tailors Pte Ltd \\| [^|]+ \\| C-SINGA \\| - DO-\\d+ \\| \\$: 13.00 \\| GST \\$: 0.78", ServerFixture.FntAfter(varOut, "tap Delivery Order"));
        }

        [Fact]
        public void J42CashSaleTakesTypedNameOrPickedCustomerAndSaves()
        {
            string varOut = FntRun(true, "menu", "tap Cart", "tap Cash Sales", "type txtCustNm Ahmad Tailor", "tap btnCustSearch", "tap Walk-in Sales Counter",
                "tap Save", "menu", "tap Cash Sales");
            string varPage = FntAfterFirst(varOut, "tap Cash Sales");
            // A new cash sale starts with the name CASH. The cart's two units give TOTAL 26.50,
            // which is 25.00 plus 1.50 GST.
            Assert.Contains("#txtCustNm @varCustNm \"CASH\"", varPage);
            Assert.Contains("\"TOTAL: 26.50\"", varPage);
            // A typed name that matches no customer shows "No Account".
            Assert.Contains("\"No Account\"", ServerFixture.FntAfter(varOut, "type txtCustNm Ahmad Tailor"));
            string varSearch = ServerFixture.FntAfter(varOut, "tap btnCustSearch");
            Assert.Contains("Walk-in Sales Counter", varSearch);
            // The customer search opened from a cash sale lists only some customers, and a credit
            // customer is absent.
            Assert.DoesNotContain("Alpha Fashion Boutique", varSearch);
            string varPicked = ServerFixture.FntAfter(varOut, "tap Walk-in Sales Counter");
            Assert.Contains("#txtCustNm @varCustNm \"Walk-in Sales Counter\"", varPicked);
            Assert.Contains("#lblCustAccNoToShow \"C-WALK\"", varPicked);
            Assert.Contains("Transaction Save Successfully!.", ServerFixture.FntAfter(varOut, "tap Save"));
            // The listing shows the amount before GST, 25.00, and the GST of 1.50 on its own.
            Assert.Matches("Walk-in Sales Counter \\| [^|]+ \\| C-WALK \\| - CS-\\d+ \\| \\$: 25.00 \\| GST \\$: 1.50", ServerFixture.FntAfter(varOut, "tap Cash Sales"));
        }

        [Fact]
        public void J43SalesOrderListingAddsAndSaysPrintingIsNotAvailable()
        {
            // Print is switched on first, so the Sales Order listing shows a Print item whose
            // dialog says printing is not available there. Back from Add lands on the Sales Order
            // page.
            string varOut = FntRun(false, arrShowPrint.Concat(new[] { "menu", "tap Sales Order", "tap Print", "tap Yes", "tap Add", "back" }).ToArray());
            string varListing = ServerFixture.FntAfter(varOut, "tap Sales Order");
            Assert.Contains("toolbar [Print]", varListing);
            Assert.Matches("\"\\d+/\\d+ results?\"", varListing);
            Assert.Contains("| - SO-", varListing);
            Assert.Contains("dialog \"Sales Order\": Printing not available in Sales Order!", ServerFixture.FntAfter(varOut, "tap Print"));
            Assert.Contains("== frmCustomerSearchListing: Select a Customer ==", ServerFixture.FntAfter(varOut, "tap Add"));
            Assert.Contains("== frmSalesOrder: Sales Order ==", ServerFixture.FntAfter(varOut, "back"));
        }

        [Fact]
        public void J44DeliveryOrderListingPrintsReceipt()
        {
            // The Delivery Order listing is opened once before the print setting is switched on
            // and once after, so the two toolbars can be compared.
            string varOut = FntRun(false, new[] { "menu", "tap Delivery Order" }.Concat(arrShowPrint)
                .Concat(new[] { "menu", "tap Delivery Order", "tap DO-0", "tap Print", "tap Yes", "tap Add" }).ToArray());
            Assert.DoesNotContain("toolbar [Print]", FntAfterFirst(varOut, "tap Delivery Order"));
            Assert.Contains("toolbar [Print]", ServerFixture.FntAfter(varOut, "tap Delivery Order"));
            // Print on the row picked with "tap DO-0" asks to confirm that document number.
            Assert.Contains("dialog \"Delivery Order\": Confirm to print DO-", ServerFixture.FntAfter(varOut, "tap Print"));
            string varPrinted = ServerFixture.FntAfter(varOut, "tap Yes");
            // Each printed line is echoed as "* printer:". The receipt has a title, the document
            // number and a grand total.
            Assert.Matches("\\* printer: +DELIVERY ORDER\n", varPrinted);
            Assert.Matches("\\* printer: No   : DO-\\d+\n", varPrinted);
            Assert.Matches("\\* printer: Grand Total +[\\d,]+\\.\\d\\d\n", varPrinted);
            Assert.Contains("== frmCustomerSearchListing: Select a Customer ==", ServerFixture.FntAfter(varOut, "tap Add"));
        }

        [Fact]
        public void J45CashSalesListingPrintsSelectedReceipt()
        {
            // Print with no row selected is refused, and the Yes that follows prints nothing. Only
            // after "tap CS-0" selects a row does Print produce a receipt.
            string varOut = FntRun(false, arrShowPrint.Concat(new[] { "menu", "tap Cash Sales", "tap Print", "tap Yes", "tap CS-0", "tap Print", "tap Yes", "tap Add" }).ToArray());
            Assert.Contains("dialog \"Cash Sales\": Please select at least an item!", FntAfterFirst(varOut, "tap Print"));
            Assert.DoesNotContain("* printer:", FntAfterFirst(varOut, "tap Yes"));
            string varPrinted = ServerFixture.FntAfter(varOut, "tap Yes");
            Assert.Matches("\\* printer: +\\*CASH SALES\\*\n", varPrinted);
            Assert.Matches("\\* printer: No   : CS-\\d+\n", varPrinted);
            string varAdd = ServerFixture.FntAfter(varOut, "tap Add");
            Assert.Contains("== frmCashSales: Cash Sales ==", varAdd);
            // Add from the listing opens an empty cash sale with the CASH name.
            Assert.Contains("@varCustNm \"CASH\"", varAdd);
        }
        #endregion

        #region Rules
        /// <summary>"INC. GST" on a line takes the GST out of its price and back again (cash sales round to 2 places).</summary>
        [Fact]
        public void TotalsFollowIncludeGstBothWays()
        {
            // GST inclusion is turned on and then off again on the two-unit cart, and the header
            // totals are checked after each change.
            string varOut = FntRun(true, "menu", "tap Cart", "tap Cash Sales", "tap Details", "toggle blnIsIncludeGST", "tap Header", "tap Details", "toggle blnIsIncludeGST", "tap Header");
            string varIncluded = FntAfterFirst(varOut, "tap Header");
            // With GST included, the 25.00 gross is split: 25.00 / 1.06 = 23.5849, which rounds to
            // 23.58, and 25.00 − 23.58 = 1.42.
            Assert.Contains("\"SUB: 23.58\"", varIncluded);
            Assert.Contains("\"GST: 1.42\"", varIncluded);
            Assert.Contains("\"TOTAL: 25.00\"", varIncluded);
            string varExcluded = ServerFixture.FntAfter(varOut, "tap Header");
            // With inclusion turned off again, 25.00 is the subtotal, and 6% = 1.50 goes on top
            // for 26.50.
            Assert.Contains("\"SUB: 25.00\"", varExcluded);
            Assert.Contains("\"GST: 1.50\"", varExcluded);
            Assert.Contains("\"TOTAL: 26.50\"", varExcluded);
        }

        [Fact]
        public void SalesOrderWithoutCustomerIsRefused()
        {
            // Back from the customer pick list leaves the Sales Order page open with no customer.
            // Save then stays on that page with a message.
            string varOut = FntRun(true, "menu", "tap Cart", "tap Sales Order", "back", "tap Save");
            string varSave = ServerFixture.FntAfter(varOut, "tap Save");
            Assert.Contains("Please select a customer!", varSave);
            Assert.Contains("== frmSalesOrder: Sales Order ==", varSave);
        }

        /// <summary>A cancelled camera scan does nothing, an unknown code is refused, a known one adds a line or counts one more.</summary>
        [Fact]
        public void ScannerAddsOrCountsKnownItemsOnly()
        {
            string varOut = FntRun(false, "menu", "tap Cart", "tap Cash Sales", "tap Details", "tap [FABarcode]", "back", "key NOPE-1", "key CTN-BLK-60",
                "tap [FABarcode]", "scan CTN-BLK-60");
            // A cancelled camera scan, ended by back, must not report an unknown item.
            Assert.DoesNotContain("Item not found", ServerFixture.FntAfter(varOut, "back"));
            Assert.Contains("Item not found or more than 1", ServerFixture.FntAfter(varOut, "key NOPE-1"));
            Assert.Contains("@decOrderQty \"1\"", ServerFixture.FntAfter(varOut, "key CTN-BLK-60"));
            string varScanned = ServerFixture.FntAfter(varOut, "scan CTN-BLK-60");
            // Scanning a code already on the page counts it up instead of adding a second line.
            Assert.Equal(1, Regex.Matches(varScanned, "@charItemCodePrint \"CTN-BLK-60\"").Count);
            Assert.Contains("@decOrderQty \"2\"", varScanned);
        }
        #endregion
    }
}
