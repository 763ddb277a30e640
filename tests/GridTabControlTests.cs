/*
 * Exercises the grid view and tab control directly, with no device. Grid layout runs under a
 * synchronization context that runs posted work inline and records what it throws, so errors
 * raised during layout become test results; the previous context is restored afterwards. Other
 * tests check view switching, the check-mark position, row updates by key, and tab selection as
 * pages are swiped or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using TorroTec.CustomControl;
using TorroTec.Public;
using Xamarin.Forms;
using Xunit;
using static PeldaVia.Public.ModLibVariable;

namespace GARMENIX.Tests
{
    /// <summary>The grid view and the tab control, driven directly through the real classes.</summary>
    public class GridTabControlTests
    {
        #region Helpers
        /// <summary>Runs posted work at once and keeps what it threw, as the phone's UI thread would show it.</summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            public List<Exception> Errors { get; } = new List<Exception>();

            /// <summary>
            /// Runs the callback at once on the posting thread instead of queueing it, so the work
            /// is finished when Layout returns.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception ex)
                {
                    // Keeps the exception instead of letting it escape Post, so one failure does
                    // not stop the layout and every error can be asserted.
                    Errors.Add(ex);
                }
            }
        }

        private static DataTemplate FntRowTemplate()
        {
            // Each row is a 40-high panel whose one label is bound to varName.
            return new DataTemplate(() => new CustomizeXPanel { HeightRequest = 40, Children = { new CustomizeXLabel { DatabaseFieldName = "varName" } } });
        }

        /// <summary>Lays the grid out as a page would (its main layout given the screen's size) under a recording context; returns what it threw.</summary>
        private static List<Exception> FntLayOut(CustomizeXGridView rpt)
        {
            SynchronizationContext ctxOld = SynchronizationContext.Current;
            RecordingContext ctx = new RecordingContext();
            SynchronizationContext.SetSynchronizationContext(ctx);
            try
            {
                // 360 by 640 is the screen size used for the layout; exceptions posted during this
                // call end up in ctx.Errors.
                rpt.MainLayout.Layout(new Rectangle(0, 0, 360, 640));
            }
            finally
            {
                // Restored in finally so that a throwing layout does not leave the recording
                // context on this thread for later tests.
                SynchronizationContext.SetSynchronizationContext(ctxOld);
            }
            return ctx.Errors;
        }
        #endregion

        #region Grid
        [Fact]
        public void GridBuiltFromColumnCountShowsItsRows()
        {
            CustomizeXGridView rpt = new CustomizeXGridView(2) { ItemTemplate = FntRowTemplate() };
            // Laying out before any items are set must raise nothing.
            Assert.Empty(FntLayOut(rpt));
            rpt.ItemSourceJSon = JArray.Parse("[{\"varName\":\"A\"},{\"varName\":\"B\"},{\"varName\":\"C\"}]");
            // Three JSON rows give three sorted children, while the column count stays at the two
            // passed to the constructor.
            Assert.Equal(3, rpt.SortedChildren.Count);
            Assert.Equal(2, rpt.MaxColumns);
        }

        [Fact]
        public void GridSettingWithoutColumnsOrWidthIsReported()
        {
            CustomizeXGridView rpt = new CustomizeXGridView(new CustomizeXGridViewSetting("NoColumns") { ItemTemplate = FntRowTemplate() });
            // A setting with neither columns nor a width fails during layout, and the error names
            // the setting.
            Assert.Contains(FntLayOut(rpt), ex => ex.Message.Contains("NoColumns"));
        }

        [Fact]
        public void GridSwitchesViewAfterAnUnknownOrEarlySwitch()
        {
            CustomizeXGridView rpt = new CustomizeXGridView(new CustomizeXGridViewSetting("One") { MaxColumns = 1 }, new CustomizeXGridViewSetting("Two") { MaxColumns = 2 });
            // Switching to an unknown name first must not stop the later switch to Two.
            rpt.SubSwitchToView("Three");
            rpt.SubSwitchToView("Two");
            Assert.Equal("Two", rpt.CurrentSetting.Name);
            // With two settings, the next view after Two wraps round to One.
            rpt.SubChangeNextView();
            Assert.Equal("One", rpt.CurrentSetting.Name);
        }

        [Fact]
        public void GridCheckMarkFollowsItsCellDown()
        {
            CustomizeXGridView rpt = new CustomizeXGridView(1);
            CustomizeXPanel pnlCell = new CustomizeXPanel();
            rpt.Children.Add(pnlCell, new Point(0, 0));
            CustomizeXGridViewLayout lay = new CustomizeXGridViewLayout(rpt, pnlCell);
            // Selecting adds the check label as the grid's last child.
            lay.SubSetSelect(true);
            View lblCheck = rpt.Children.Last();
            pnlCell.Layout(new Rectangle(0, 80, 360, 40));
            // Laying the cell out at y 80 moves the check label to y 83, three below the cell's
            // top.
            Assert.Equal(83, AbsoluteLayout.GetLayoutBounds(lblCheck).Y);
        }

        [Fact]
        public void GridUpdatesRowFoundByTextKey()
        {
            CustomizeXGridView rpt = new CustomizeXGridView(1);
            rpt.Layout(new Rectangle(0, 0, 360, 640));
            // One key holds an apostrophe, so the row lookup must match text keys that contain
            // quotes.
            rpt.ItemSourceJSon = JArray.Parse("[{\"charItemCode\":\"CTN-WHT-60\",\"decQty\":1},{\"charItemCode\":\"O'BRIEN\",\"decQty\":1}]");
            // Rows in the Cart array are matched to the grid rows by charItemCode, giving
            // quantities 5 and 7.
            rpt.SubUpdateJSonFromJSon(JObject.Parse("{\"Cart\":[{\"charItemCode\":\"CTN-WHT-60\",\"decQty\":5},{\"charItemCode\":\"O'BRIEN\",\"decQty\":7}]}"), "Cart", "charItemCode", null);
            Assert.Equal(5, (int)rpt.ItemSourceJSon[0]["decQty"]);
            Assert.Equal(7, (int)rpt.ItemSourceJSon[1]["decQty"]);
        }
        #endregion

        #region Tab control
        [Fact]
        public void TabControlStaysOnValidPageWhenPagesGoOrBodyIsSwipedEarly()
        {
            CustomizeXTabControl tct = new CustomizeXTabControl();
            // Child 1 of the tab control is the body panel that holds the selected page's view.
            CustomizeXPanel pnlBody = (CustomizeXPanel)tct.Children[1];
            View[] arrView = { new CustomizeXPanel(), new CustomizeXPanel(), new CustomizeXPanel() };
            foreach (View v in arrView)
            {
                tct.TabPages.Add(new CustomizeXTabPagesCollection(v, EnmTabControlSwipeBehaviour.LeftRight, "Tab"));
            }
            // Swiping the body before any page is selected leaves the selection null.
            pnlBody.OnSwipeLeft();
            Assert.Null(tct.SelectedTabPage);

            ManualResetEventSlim evtChanged = new ManualResetEventSlim();
            tct.TabPageChanged += (s, e) => evtChanged.Set();
            tct.SubChangeTabTo(arrView[2]);
            // The test waits up to five seconds for TabPageChanged rather than assuming it fired
            // during the call.
            Assert.True(evtChanged.Wait(5000));
            tct.TabPages.RemoveAt(2);
            Assert.DoesNotContain(arrView[2], pnlBody.Children);
            // Removing the selected third page takes its view out of the body and moves the
            // selection to the second page.
            Assert.Same(arrView[1], tct.SelectedTabPage.View);
        }
        #endregion
    }
}
