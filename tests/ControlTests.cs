/*
 * Checks the custom controls one at a time, each built in memory with no device, server or page
 * host. The tests cover finding controls by field name through nested layouts, skipping hidden or
 * disabled containers, turning fill values into combo selections and dates, time-change events,
 * picture clearing that completes asynchronously, and replacing page content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PeldaVia.Public;
using TorroTec.CustomControl;
using Xamarin.Forms;
using Xunit;

namespace GARMENIX.Tests
{
    /// <summary>The custom controls' own rules: container searches, fill values, time change events, page content.</summary>
    public class ControlTests
    {
        [Fact]
        public void LayoutsFindControlsInsideNestedContainers()
        {
            CustomizeXTextBox txtInRelative = new CustomizeXTextBox { DatabaseFieldName = "varCustNm" };
            CustomizeXRelativeLayout rl = new CustomizeXRelativeLayout();
            rl.Children.Add(new CustomizeXScrollView { Content = new Label() });
            rl.Children.Add(new CustomizeXPanel { Children = { txtInRelative } });
            // The search passes a scroll view holding a plain Label and goes into the panel to
            // match the text box by DatabaseFieldName.
            Assert.Same(txtInRelative, rl.FntFindMeteorControl("varCustNm"));
            // The typed search returns only the one text box, not the scroll view, panel or label.
            Assert.Equal(new View[] { txtInRelative }, rl.FntFindControl<CustomizeXTextBox>());

            CustomizeXTextBox txtInAbsolute = new CustomizeXTextBox { DatabaseFieldName = "varCustNm" };
            CustomizeXAbsoluteLayout al = new CustomizeXAbsoluteLayout();
            al.Children.Add(new CustomizeXPanel { Children = { txtInAbsolute } });
            Assert.Same(txtInAbsolute, al.FntFindMeteorControl("varCustNm"));
        }

        [Fact]
        public void PanelSkipsControlsOfHiddenOrDisabledContainers()
        {
            CustomizeXTextBox txtShown = new CustomizeXTextBox();
            CustomizeXTextBox txtInHidden = new CustomizeXTextBox();
            CustomizeXTextBox txtInDisabled = new CustomizeXTextBox();
            CustomizeXPanel pnl = new CustomizeXPanel { Children = { txtShown, new CustomizeXPanel { IsVisible = false, Children = { txtInHidden } }, new CustomizeXPanel { IsEnabled = false, Children = { txtInDisabled } } } };
            foreach (View v in new View[] { txtShown, txtInHidden, txtInDisabled })
            {
                // Every box gets the same nonzero 100 by 30 bounds, so size plays no part; only
                // the containers' IsVisible and IsEnabled differ.
                v.Layout(new Rectangle(0, 0, 100, 30));
            }
            Assert.Equal(new View[] { txtShown }, pnl.FntFindFocusableControl());
        }

        [Fact]
        public void ComboBoxSelectsFromPlainFillValues()
        {
            CustomizeXComboBox cmbPlain = new CustomizeXComboBox();
            cmbPlain.Items.Add("Cash");
            cmbPlain.Items.Add("Credit");
            // A string value is matched to item text: Credit is the second item, index 1.
            cmbPlain.FillControlValue = "Credit";
            Assert.Equal(1, cmbPlain.SelectedIndex);

            CustomizeXComboBox cmbState = new CustomizeXComboBox();
            cmbState.ItemSourceJSon = JArray.Parse("[{\"lngValueMember\":7,\"strDisplayMember\":\"Selangor\"},{\"lngValueMember\":9,\"strDisplayMember\":\"Johor\"}]");
            // With a JSON source the value is matched on lngValueMember: 9 belongs to Johor, the
            // second row.
            cmbState.FillControlValue = 9;
            Assert.Equal(1, cmbState.SelectedIndex);
            object objValue = cmbState.FillControlValue;
            cmbState.SelectedIndex = 0;
            // The value read earlier, written back after moving to index 0, selects Johor again,
            // so it round-trips.
            cmbState.FillControlValue = objValue;
            Assert.Equal(1, cmbState.SelectedIndex);
        }

        [Fact]
        public void NumericUpDownFilledFromJsonNullShowsZero()
        {
            CustomizeXNumericUpDown nudQty = new CustomizeXNumericUpDown { DatabaseFieldName = "decQty" };
            // A JSON null for decQty fills the numeric box with 0.
            ModLibPublic.SubFillControl(JObject.Parse("{\"decQty\":null}"), null, null, nudQty);
            Assert.Equal(0, nudQty.FillControlValue);
        }

        [Fact]
        public void DateTimePickerFillsFromJsonAndTimeChangeRaisesOneEvent()
        {
            CustomizeXTimePicker dtpTime = new CustomizeXTimePicker();
            List<TimeChangedEventArgs> lstEvent = new List<TimeChangedEventArgs>();
            dtpTime.TimeChanged += (s, e) => lstEvent.Add(e);
            dtpTime.Time = new TimeSpan(10, 30, 0);
            // One assignment raises exactly one event, from the default zero TimeSpan to 10:30.
            Assert.Single(lstEvent);
            Assert.Equal(TimeSpan.Zero, lstEvent[0].OldTime);
            Assert.Equal(new TimeSpan(10, 30, 0), lstEvent[0].NewTime);

            CustomizeXDateTimePicker dtp = new CustomizeXDateTimePicker();
            dtp.FillControlValue = new JValue("2024-03-05 10:20:30");
            dtp.FillControlValue = JValue.CreateNull();
            dtp.FillControlValue = new JObject();
            // The null and empty-object values that follow leave the date parsed from the string
            // unchanged.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 30), dtp.DateTime);
        }

        [Fact]
        public async Task PictureBoxClearedReturnsNoPath()
        {
            CustomizeXPictureBox pic = new CustomizeXPictureBox();
            pic.FillControlValue = "item1.png";
            // The stored path shows up asynchronously, so the test polls up to 50 times at 100 ms,
            // five seconds in all, before asserting.
            for (int i = 0; i < 50 && (string)pic.FillControlValue != "item1.png"; i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal("item1.png", pic.FillControlValue);
            pic.SubClearControl();
            // Clearing is polled the same way until the image source is null and the value is an
            // empty string.
            for (int i = 0; i < 50 && (pic.Source != null || (string)pic.FillControlValue != ""); i++)
            {
                await Task.Delay(100);
            }
            Assert.Null(pic.Source);
            Assert.Equal("", pic.FillControlValue);
        }

        [Fact]
        public void PageContentSetAgainReplacesTheOldContent()
        {
            CustomizeXContentPage pg = new CustomizeXContentPage();
            CustomizeXPanel pnlOld = new CustomizeXPanel();
            CustomizeXPanel pnlNew = new CustomizeXPanel();
            pg.Content = pnlOld;
            pg.Content = pnlNew;
            Assert.DoesNotContain(pnlOld, pg.MainLayout.Children);
            Assert.Contains(pnlNew, pg.MainLayout.Children);
            // The main layout still has three children after the second set, so the new content
            // takes the old one's place instead of being added.
            Assert.Equal(3, pg.MainLayout.Children.Count);
        }
    }
}
