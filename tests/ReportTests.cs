using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>Monthly and daily sales reports (J46, J47), run on the device from the start through Demo Login.</summary>
    [Collection("device")]
    public class ReportTests
    {
        private readonly ServerFixture svr;

        public ReportTests(ServerFixture svrPass)
        {
            svr = svrPass;
        }

        #region Helpers
        /// <summary>Demo Login, the side menu, then the given lines.</summary>
        private string FntRun(params string[] arrLines)
        {
            return svr.FntRunDevice(null, new[] { "tap Register Now", "tap Demo Login", "menu" }.Concat(arrLines).ToArray());
        }

        /// <summary>A report row's six amounts (total, DO, DN, CN, CS, CS return) under its date label, or zeros when the row is not shown.</summary>
        private static decimal[] FntRow(string varScreen, string varLabel)
        {
            // This builds the header, then six " | (amount)" capture groups from a six-element
            // array. Amounts may carry commas, dots and a minus sign.
            Match mtcRow = Regex.Match(varScreen, "- " + varLabel + " \\| Delivery Order \\| Debit Note \\| Credit Note \\| Cash Sales \\| Cash Sales Return" + string.Concat(Array.ConvertAll(new int[6], i => " \\| ([-\\d,.]+)")));
            decimal[] arrAmt = new decimal[6];
            // With no match the loop does nothing, so a missing row reads as six zeros and a
            // before/after difference still works.
            for (int i = 0; mtcRow.Success && i < 6; i++)
            {
                // InvariantCulture with NumberStyles.Number reads "1,234.50" as 1234.50 whatever
                // the machine's culture.
                arrAmt[i] = decimal.Parse(mtcRow.Groups[i + 1].Value, NumberStyles.Number, CultureInfo.InvariantCulture);
            }
            return arrAmt;
        }

        /// <summary>The screen printed after the first such input line.</summary>
        private static string FntAfterFirst(string varOutput, string varLine)
        {
            // The trailing newline keeps "tap X" from matching a longer input line such as "tap X
            // Y".
            int intAt = varOutput.IndexOf("> " + varLine + "\n");
            Assert.True(intAt >= 0, "no input line " + varLine + " in:\n" + varOutput);
            // Searching from past this line's own "> " finds the next input line. The slice ends
            // there, or at the end of the output when none follows.
            int intNext = varOutput.IndexOf("\n> ", intAt + 2);
            return intNext < 0 ? varOutput.Substring(intAt) : varOutput.Substring(intAt, intNext - intAt);
        }
        #endregion

        #region Jobs
        /// <summary>The seed's debit note (50.00, 40 days ago) is summed into its month of the picked year.</summary>
        [Fact]
        public void J46MonthlySalesSumsPickedYearByMonth()
        {
            DateTime dtDN = DateTime.Today.AddDays(-40);
            string varOut = FntRun("tap Monthly Sales", "date dtDate " + dtDN.ToString("yyyy-MM-dd"), "tap [FASearch]");
            Assert.Contains("== frmMonthlySalesReport: Monthly Sales ==", ServerFixture.FntAfter(varOut, "tap Monthly Sales"));
            string varReport = ServerFixture.FntAfter(varOut, "tap [FASearch]");
            // The backreference requires the shown count to equal the total.
            Assert.Matches("\"(\\d+)/\\1 results?\"", varReport);
            // Index 2 is the Debit Note column. InvariantCulture keeps the month name in English,
            // matching the row label.
            Assert.Equal(50.00m, FntRow(varReport, dtDN.ToString("MMM yyyy", CultureInfo.InvariantCulture))[2]);
        }

        /// <summary>A cash sale saved through the app (one CTN-WHT-60, 12.50 + 6% GST) adds 13.25 to today's CS and total.</summary>
        [Fact]
        public void J47DailySalesAddsAppSavedCashSale()
        {
            string varOut = FntRun("tap Daily Sales", "tap [FASearch]",
                "menu", "tap Inventory", "type charItemCode CTN-WHT-60", "tap Search", "tap [FAPlus]", "menu", "tap Cart", "tap Cash Sales", "tap Save",
                "menu", "tap Daily Sales", "tap [FASearch]");
            Assert.Contains("Transaction Save Successfully!.", ServerFixture.FntAfter(varOut, "tap Save"));
            string varToday = DateTime.Today.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
            decimal[] arrBefore = FntRow(FntAfterFirst(varOut, "tap [FASearch]"), varToday);
            decimal[] arrAfter = FntRow(ServerFixture.FntAfter(varOut, "tap [FASearch]"), varToday);
            // 12.50 plus 6% is 13.25. Comparing differences keeps earlier sales from today out of
            // it. Index 4 is Cash Sales and index 0 is the total.
            Assert.Equal(13.25m, arrAfter[4] - arrBefore[4]);
            Assert.Equal(13.25m, arrAfter[0] - arrBefore[0]);
        }
        #endregion

        #region Rules
        /// <summary>A month without sales empties the rows shown for the month searched before.</summary>
        [Fact]
        public void EmptyPeriodShowsNoRows()
        {
            DateTime dtDN = DateTime.Today.AddDays(-40);
            string varOut = FntRun("tap Daily Sales", "date dtDate " + dtDN.ToString("yyyy-MM-dd"), "tap [FASearch]",
                "date dtDate 2020-02-14", "tap [FASearch]");
            Assert.Equal(50.00m, FntRow(FntAfterFirst(varOut, "tap [FASearch]"), dtDN.ToString("dd MMM yyyy", CultureInfo.InvariantCulture))[2]);
            string varEmpty = ServerFixture.FntAfter(varOut, "tap [FASearch]");
            Assert.Contains("\"0/0 result\"", varEmpty);
            // With no header row left, no rows from the first search remain.
            Assert.DoesNotContain("| Delivery Order |", varEmpty);
        }
        #endregion
    }
}
