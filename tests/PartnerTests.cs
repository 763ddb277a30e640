/*
 * Drives the app on the device through scripted input lines and checks the printed screens of the
 * customer and supplier pages. FntRun prefixes every script with the steps from the start page
 * through Demo Login to the side menu. ServerFixture.FntAfter then cuts out the screen printed
 * after an input line. The tests share one ServerFixture through the "device" collection, so xUnit
 * does not run them alongside other tests of that collection.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>Customers and suppliers (J25-J30): Search > Customer / Supplier, the row buttons, info and account pages, on the device.</summary>
    [Collection("device")]
    public class PartnerTests
    {
        /// <summary>
        /// The fixture that xUnit injects for the "device" collection; it runs the scripts.
        /// </summary>
        private readonly ServerFixture svr;

        public PartnerTests(ServerFixture svrPass)
        {
            svr = svrPass;
        }

        private string FntRun(params string[] arrLines)
        {
            // Three fixed steps come first, so the caller's lines are copied in from index 3. With
            // two caller lines the array holds 5.
            string[] arrAll = new string[arrLines.Length + 3];
            arrAll[0] = "tap Register Now";
            arrAll[1] = "tap Demo Login";
            arrAll[2] = "menu";
            arrLines.CopyTo(arrAll, 3);
            return svr.FntRunDevice(null, arrAll);
        }

        /// <summary>A label with its value as the aging and info panels print them: "Name" ":" "value".</summary>
        private static void SubAssertPair(string varScreen, string varName, string varValue)
        {
            // Regex.Escape makes names such as "4 Months & Above" and values with dots match
            // literally. Any whitespace is allowed between the labels, and the value label may
            // hold other text on its line before the quoted value.
            Assert.Matches(new Regex("Label \"" + Regex.Escape(varName) + "\"\\s+Label \":\"\\s+Label[^\\n]*\"" + Regex.Escape(varValue) + "\""), varScreen);
        }

        [Fact]
        public void J25SupplierSearchLoadsNextPageAndFiltersByKey()
        {
            string varOut = FntRun("tap Supplier", "type Search thread", "tap FASearch");
            // "21/21 results" says every supplier has been loaded, and the check on an entry near
            // the end of the list shows the listing went past its first rows.
            string varList = ServerFixture.FntAfter(varOut, "tap Supplier");
            Assert.Contains("21/21 results", varList);
            Assert.Contains("Cotton Mills Guangzhou | CR: | S-COTTON | 90 Days | USD", varList);
            Assert.Contains("Zip Trading 18", varList);
            // The key "thread" leaves exactly one supplier.
            string varFound = ServerFixture.FntAfter(varOut, "tap FASearch");
            Assert.Contains("1/1 result", varFound);
            Assert.Contains("Benang Threads Sdn Bhd", varFound);
        }

        [Fact]
        public void J26SupplierInfoFromRowButton()
        {
            string varOut = FntRun("tap Supplier", "tap Benang Threads Sdn Bhd", "tap FAInfo");
            string varInfo = ServerFixture.FntAfter(varOut, "tap FAInfo");
            Assert.Contains("== frmSupplierInfo: Benang Threads Sdn Bhd ==", varInfo);
            Assert.Contains("#lblStateName \"Pulau Pinang\"", varInfo);
            Assert.Contains("#lblCountryName \"Malaysia\"", varInfo);
            Assert.Contains("@varShipPhone \"04-390 5502\"", varInfo);
            Assert.Contains("@intPayTermID \"30 Day(s)\"", varInfo);
            Assert.Contains("@varTax \"GST-0002-2222-0002\"", varInfo);
        }

        [Fact]
        public void J27SupplierAgingAndLedger()
        {
            string varOut = FntRun("tap Supplier", "tap Cotton Mills Guangzhou", "tap FABook");
            string varAccount = ServerFixture.FntAfter(varOut, "tap FABook");
            SubAssertPair(varAccount, "4 Months & Above", "6,250.00");
            // The account page must not print the raw varSuppNm field name.
            Assert.DoesNotContain("varSuppNm", varAccount);
            Assert.Contains("@varTrxNo \"PI-0001\"", varAccount);
            // Ledger amounts print with a "$:" prefix and balances with "B:". Here the ledger
            // amount is negative while the balance is positive.
            Assert.Contains("@decLedgerAmt \"$:-8,000.00\"", varAccount);
            Assert.Contains("@decBalanceAmt \"B:6,250.00\"", varAccount);
        }

        [Fact]
        public void J28CustomerSearchByKeyAndEmptyResult()
        {
            string varOut = FntRun("tap Customer", "type Search batik", "tap FASearch", "type Search zzz", "tap FASearch");
            string varList = ServerFixture.FntAfter(varOut, "tap Customer");
            Assert.Contains("Alpha Fashion Boutique | CR: | C-ALPHA | 30 Days | MYR", varList);
            Assert.Contains("Cash Customer | CS: | C-CASH | C.O.D. | MYR", varList);
            // The text between the first and the last "> tap FASearch" is the result of the first
            // search; it is cut by index because the script searches twice.
            string varFound = varOut.Substring(varOut.IndexOf("> tap FASearch"), varOut.LastIndexOf("> tap FASearch") - varOut.IndexOf("> tap FASearch"));
            Assert.Contains("1/1 result", varFound);
            Assert.Contains("@varCustNm \"Batik House Melaka\"", varFound);
            // The assertion expects FntAfter to give the screen after the second search, whose key
            // matches nothing.
            Assert.Contains("0/0 result", ServerFixture.FntAfter(varOut, "tap FASearch"));
        }

        [Fact]
        public void J29CustomerInfoFromRowButton()
        {
            string varOut = FntRun("tap Customer", "tap Alpha Fashion Boutique", "tap FAInfo", "back", "tap Batik House Melaka", "tap FAInfo");
            // The output is cut before "> back" so the search stays on the first info page, since
            // "tap FAInfo" occurs twice.
            string varInfo = ServerFixture.FntAfter(varOut.Substring(0, varOut.IndexOf("> back")), "tap FAInfo");
            Assert.Contains("== frmCustomerInfo: Alpha Fashion Boutique ==", varInfo);
            Assert.Contains("#lblStateName \"W.P. Kuala Lumpur\"", varInfo);
            Assert.Contains("#lblCountryName \"Malaysia\"", varInfo);
            Assert.Contains("@varShipPhone \"03-2145 5501\"", varInfo);
            Assert.Contains("@decCreditLimit \"20,000.00\"", varInfo);
            Assert.Contains("@intPayTermID \"30 Day(s)\"", varInfo);
            Assert.Contains("@dtAdtnCreditLimitExpDate \"30 Jun 2027\"", varInfo);
            Assert.Contains("@varAdtnPayTermID \"60 Days\"", varInfo);
            Assert.Contains("@dtAdtnPayTermExpDate \"31 Mar 2027\"", varInfo);
            Assert.Contains("== frmCustomerInfo: Batik House Melaka ==", ServerFixture.FntAfter(varOut, "tap FAInfo"));
        }

        [Fact]
        public void J30CustomerAgingByCalendarMonthAndLedgerOnce()
        {
            string varOut = FntRun("tap Customer", "tap Batik House Melaka", "tap FABook");
            string varAccount = ServerFixture.FntAfter(varOut, "tap FABook");
            // The expected bucket counts calendar months from a date 95 days back, capped at 4.
            // For example, with today in January and that date in October of the year before, 1 ×
            // 12 + 1 − 10 = 3 picks "3 Months".
            DateTime dtDO = DateTime.Today.AddDays(-95);
            int intMonths = Math.Min((DateTime.Today.Year - dtDO.Year) * 12 + DateTime.Today.Month - dtDO.Month, 4);
            SubAssertPair(varAccount, new[] { "Current", "1 Month", "2 Months", "3 Months", "4 Months & Above" }[intMonths], "461.20");
            Assert.Contains("@varTypeDesc \"Balance B/F\"", varAccount);
            Assert.Contains("@decBalanceAmt \"B :861.20\"", varAccount);
            // The ledger must list DO-0002 exactly once.
            Assert.Single(Regex.Matches(varAccount, "@varTrxNo \"DO-0002\""));
        }

        [Fact]
        public void IncludeFiltersFollowThePageThatOpensTheListing()
        {
            // The customer pick list opened by Add on the Delivery Order listing is compared with
            // the plain Customer listing reached afterwards from the menu.
            string varOut = FntRun("tap Delivery Order", "tap Add", "back", "back", "menu", "tap Customer");
            string varPick = ServerFixture.FntAfter(varOut, "tap Add");
            Assert.Contains("Alpha Fashion Boutique", varPick);
            // The cash customer is left out of the delivery order pick list but appears in the
            // Customer listing.
            Assert.DoesNotContain("Cash Customer", varPick);
            Assert.Contains("Cash Customer", ServerFixture.FntAfter(varOut, "tap Customer"));
        }
    }
}
