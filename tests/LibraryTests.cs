/*
 * Exercises library pieces directly, without the device. clsSQLiteDatabase runs against a fresh
 * SQLite file. SubFillControl and SubUpdateJson move values between a JObject and controls matched
 * by DatabaseFieldName. CustomizeXGridView pages rows it merges in. Each test builds its own
 * objects, so no state passes between tests.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PeldaVia.Public;
using SQLite;
using TorroTec.CustomControl;
using Xamarin.Forms;
using Xunit;
using static PeldaVia.Public.ModLibVariable;

namespace GARMENIX.Tests
{
    /// <summary>The rules the jobs rest on in PeldaVia and TorroTec: the local store, filling panels, grid paging.</summary>
    public class LibraryTests
    {
        [Fact]
        public void LocalStoreSelectsAndDeletesRowsByJsonColumn()
        {
            // A random file name under the temp folder gives each test an empty store, so the
            // counts asserted below see only the rows inserted here.
            clsSQLiteDatabase db = new clsSQLiteDatabase(new SQLiteConnection(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            db.SubProcessData(EnmQueryType.Insert, "Cart", "{\"intInvID\":1,\"varServerUrl\":\"a\"}");
            db.SubProcessData(EnmQueryType.Insert, "Cart", "{\"intInvID\":2,\"varServerUrl\":\"a\"}");
            // Insert returns the stored rows, and intRunningNo of the first one is kept to delete
            // this Setting row by key later. It shares intInvID 2 with the second Cart row, and
            // the Cart selects below must not return it.
            long intSetting = db.SubProcessData(EnmQueryType.Insert, "Setting", "{\"intInvID\":2}")[0].intRunningNo;

            // Filter names and values are parallel collections. Both Cart rows match varServerUrl
            // "a", and the Setting row stays out because it is in another table.
            var lstA = db.SubProcessData(EnmQueryType.Select, "Cart", null, new ObservableCollection<string> { "varServerUrl" }, new ObservableCollection<object> { "a" });
            Assert.Equal(2, lstA.Count);
            // A boxed int 2 matches the JSON number, and the row's varJsonData parses back to an
            // object holding that value.
            Assert.Equal(2, (int)JObject.Parse(db.SubProcessData(EnmQueryType.Select, "Cart", null, new ObservableCollection<string> { "intInvID" }, new ObservableCollection<object> { 2 }).Single().varJsonData)["intInvID"]);
            Assert.NotEqual(intSetting, lstA[1].intRunningNo);

            db.SubProcessData(EnmQueryType.Delete, "Cart", null, new ObservableCollection<string> { "intInvID" }, new ObservableCollection<object> { 1 });
            Assert.Single(db.SubProcessData(EnmQueryType.Select, "Cart"));
            // Deletes by running number alone, with no table name given.
            db.SubDeleteWithPrimaryKey(intSetting);
            Assert.Empty(db.SubProcessData(EnmQueryType.Select, "Setting"));
            // Once the table is dropped, a Select on it returns an empty list instead of throwing.
            db.SubProcessData(EnmQueryType.DROPTABLE, "Cart");
            Assert.Empty(db.SubProcessData(EnmQueryType.Select, "Cart"));
        }

        [Fact]
        public void LocalStoreSelectsAndDeletesRowsByDateText()
        {
            clsSQLiteDatabase db = new clsSQLiteDatabase(new SQLiteConnection(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            db.SubProcessData(EnmQueryType.Insert, "Cart", "{\"intInvID\":1,\"dtTrxDate\":\"2026-12-11T00:00:00\"}");
            db.SubProcessData(EnmQueryType.Insert, "Cart", "{\"intInvID\":2,\"dtTrxDate\":\"2026-12-12T00:00:00\"}");

            // Dates stored as ISO text are matched as exact strings, so only the row of the first
            // day comes back.
            var lstDate = db.SubProcessData(EnmQueryType.Select, "Cart", null, new ObservableCollection<string> { "dtTrxDate" }, new ObservableCollection<object> { "2026-12-11T00:00:00" });
            Assert.Equal(1, (int)JObject.Parse(Assert.Single(lstDate).varJsonData)["intInvID"]);
            db.SubProcessData(EnmQueryType.Delete, "Cart", null, new ObservableCollection<string> { "dtTrxDate" }, new ObservableCollection<object> { "2026-12-12T00:00:00" });
            Assert.Single(db.SubProcessData(EnmQueryType.Select, "Cart"));
        }

        [Fact]
        public void PanelIsFilledFromJsonAndCollectedBackByDatabaseFieldName()
        {
            CustomizeXTextBox txtName = new CustomizeXTextBox { DatabaseFieldName = "varCustNm" };
            CustomizeXCheckBox chkActive = new CustomizeXCheckBox { DatabaseFieldName = "blnActive" };
            CustomizeXComboBox cmbState = new CustomizeXComboBox { DatabaseFieldName = "intStateID" };
            cmbState.ItemSourceJSon = JArray.Parse("[{\"lngValueMember\":7,\"strDisplayMember\":\"Selangor\"},{\"lngValueMember\":9,\"strDisplayMember\":\"Johor\"}]");
            CustomizeXPanel pnl = new CustomizeXPanel();
            // The text box and check box sit inside a nested StackLayout, so filling must reach
            // controls below the panel's direct children.
            pnl.Children.Add(new StackLayout { Children = { txtName, chkActive } });
            pnl.Children.Add(cmbState);

            // Keys are matched to DatabaseFieldName, and varOther has no control, so the call must
            // not fail on it. The combo's 9 is looked up by lngValueMember and shown by its
            // strDisplayMember.
            ModLibPublic.SubFillControl(JObject.Parse("{\"varCustNm\":\"ACME\",\"blnActive\":true,\"intStateID\":9,\"varOther\":\"x\"}"), null, null, pnl);
            Assert.Equal("ACME", txtName.FillControlValue);
            Assert.Equal(true, chkActive.FillControlValue);
            Assert.Equal("Johor", cmbState.Items[cmbState.SelectedIndex]);

            txtName.FillControlValue = "ACME Sdn Bhd";
            JObject jBack = new JObject();
            ModLibPublic.SubUpdateJson(jBack, new View[] { txtName, chkActive, cmbState });
            Assert.Equal("ACME Sdn Bhd", (string)jBack["varCustNm"]);
            Assert.True((bool)jBack["blnActive"]);
            // The combo writes back its value member, 9, not the text it shows.
            Assert.Equal(9, (int)jBack["intStateID"]);
        }

        [Fact]
        public void GridPagesFromRecordCount()
        {
            CustomizeXGridView rpt = new CustomizeXGridView(1) { PagePerCount = 2 };
            rpt.Layout(new Rectangle(0, 0, 360, 640));
            // The first row carries intRecordCount, which sets RecordCount to 5. The numbers fit
            // CurrentPage as the next page to load: 2 rows at 2 per page, plus 1, gives 2; after
            // the append, 4 / 2 + 1 = 3.
            rpt.SubMergeData(JArray.Parse("[{\"intRecordCount\":5,\"intID\":1},{\"intID\":2}]"), true);
            Assert.Equal(5, rpt.RecordCount);
            Assert.Equal(2, rpt.CurrentPage);
            // This call, made without true, appends to the rows already held, so RowsCount becomes
            // 4.
            rpt.SubMergeData(JArray.Parse("[{\"intID\":3},{\"intID\":4}]"));
            Assert.Equal(4, rpt.RowsCount);
            Assert.Equal(3, rpt.CurrentPage);
        }
    }
}
