/*
 * Shows a JSON array as a scrolling grid of ItemTemplate tiles, keeping a small pool of tiles
 * (lyRecycle) that are rebound to rows as the view scrolls. Setting ItemSourceJSon resizes and
 * redraws the grid; svContainer size changes recompute the column count, grow the pool and
 * reposition the tiles; scrolling rebinds tiles and calls AppendResult once the last loaded row is
 * on screen and more records exist. Taps update the selected indexes and raise ItemSelected, whose
 * own handler shows MenuButton in a strip inside the tapped tile. MainLayout must be read and
 * placed on a page to build the header and the scroll view around the grid.
 */
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using static PeldaVia.Public.ModLibVariable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    /// <summary>
    /// Tiles are placed with absolute bounds on this layout, and the layout itself becomes the only
    /// child of svContainer's content panel, so its HeightRequest sets how far the user can scroll.
    /// </summary>
    public class CustomizeXGridView : CustomizeXAbsoluteLayout, InterListing
    {
        /// <summary>
        /// Set to 1 by SubSwitchToView and put back to 0 at the end of SubSetupControlRange and
        /// SubOnScrollBarSizeAllocated; while it is non-zero, further view switches and the
        /// SvContainer_SizeChanged relayout are skipped.
        /// </summary>
        private int intStepSwitchView;
        /// <summary>
        /// First visible item position saved by SvContainer_BeforeSizeChanged; on iOS the next
        /// Scrolled event scrolls back to it and resets it to 0, which means nothing is pending.
        /// </summary>
        private int intiOSNextShouldScrollTo = 0;
        private int _maxColumns = 2;
        /// <summary>
        /// 1-based position of the first visible item at the end of the last layout pass, used to
        /// restore the scroll position after a width or column change.
        /// </summary>
        private int intLastFirstShowItem = 1;
        public bool SelectedHighlight { get; set; } = true;
        public bool SelectedCheck { get; set; } = true;

        /// <summary>
        /// Width and viewport height from the last SubOnScrollBarSizeAllocated call;
        /// TotalWidthPerRows and ShowCountPerPage are derived from them.
        /// </summary>
        private double dblThisWidth;
        private double dblThisScrollHeight;

        public double NextWidth
        {
            get
            {
                return dblThisWidth;
            }
        }
        /// <summary>
        /// Measured once from a sample template in SubAddNewLayout; SubChangeSetting and a column
        /// count change reset it to 0, which makes the next new tile measure it again.
        /// </summary>
        private double dblTileHeight;

        /// <summary>
        /// Blocks re-entry into SubAddNewLayout while a tile is being built.
        /// </summary>
        private bool blnIsAddingLayout;
        /// <summary>
        /// True between the before-fill and after-fill callbacks, so SubUpdateItem ignores control
        /// changes made by the binding itself.
        /// </summary>
        private bool blnIsFillingData;
        /// <summary>
        /// True while the sample template is on screen for measuring, which also makes
        /// SubAddNewLayout return early.
        /// </summary>
        private bool blnIsAddTemplate;
        /// <summary>
        /// While true, SvContainer_Scrolled does no relayout, so programmatic scrolling does not
        /// rebind tiles at every step.
        /// </summary>
        private bool blnIsProgramScrolling;
        /// <summary>
        /// Set on orientation change and by SubGenerateControls when the viewport height differs
        /// from the new HeightRequest; on Android it makes SvContainer_SizeChanged skip its
        /// relayout once.
        /// </summary>
        private bool blnIsAndroidChangeOrientation;
        /// <summary>
        /// Keeps SvContainer_Scrolled from calling AppendResult while a size change is being
        /// handled.
        /// </summary>
        private bool blnIsScrollBarSizeAllocating;
        /// <summary>
        /// Stops SubSetupControlRange from re-entering while it adds a tile to Children.
        /// </summary>
        private bool blnAddingViewCell;

        /// <summary>
        /// Buttons for the pop-up strip; the strip is built from them the first time an item is
        /// selected, so later changes to this list are not shown.
        /// </summary>
        public List<CustomizeXButton> MenuButton { get; set; } = new List<CustomizeXButton>();
        public List<CustomizeXIconText> HeaderIcon { get; set; } = new List<CustomizeXIconText>();

        private JArray JArrSource;
        private CustomizeXLabel lblRecordCount;
        private CustomizeXPanel pnlIconlist;
        /// <summary>
        /// Found lazily with SubFindMainPage; AppendResult is not called while its CancelToken
        /// reports it is running.
        /// </summary>
        private CustomizeXContentPage pgMain;
        /// <summary>
        /// Horizontal strip holding MenuButton; it is inserted as the first child of the selected
        /// tile and taken out again by SubHideMenu.
        /// </summary>
        private CustomizeXScrollView svPopUp;
        private CustomizeXPanel pnlPopUp;
        public bool ShowRecordHeader { get; set; } = true;

        public PeldaVia.Public.ModLibVariable.EnmDataGridSelectMethod SelectMethod { get; set; }
        /// <summary>
        /// Returns the live list of selected source indexes (0-based) in the order they were
        /// selected; the tap handler changes the same list.
        /// </summary>
        public List<int> SelectedLayoutIndex
        {
            get
            {
                return intSelectedIndex;
            }
        }

        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        public Color AlternateOddRowsColor { get; set; }
        public Color AlternateEvenRowsColor { get; set; }

        /// <summary>
        /// Used only by CurrentPage.
        /// </summary>
        public int PagePerCount { get; set; } = 20;
        /// <summary>
        /// Called when the last loaded row is bound to a tile, RowsCount is below RecordCount and
        /// the main page is not busy.
        /// </summary>
        public Action AppendResult { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public List<CustomizeXGridViewSetting> Settings { get; set; } = new List<CustomizeXGridViewSetting>();
        /// <summary>
        /// Set to MaxColumns by FntSetMaxColumns, so the pool holds one row of tiles beyond what
        /// the viewport shows.
        /// </summary>
        private int ExtraRowsCount { get; set; }

        /// <summary>
        /// Runs before blnIsFillingData is set, so control changes it makes can still reach
        /// SubUpdateItem.
        /// </summary>
        public Action<CustomizeXGridViewLayout, JObject> ActionBeforeFillData { get; set; }
        /// <summary>
        /// Runs after blnIsFillingData is set, so control changes it makes are not written back to
        /// the JSON row.
        /// </summary>
        public Action<CustomizeXGridViewLayout, JObject> ActionBeforeFillDataWithoutUpdateJson { get; set; }
        /// <summary>
        /// Runs after blnIsFillingData is cleared again.
        /// </summary>
        public Action<CustomizeXGridViewLayout, JObject> ActionAfterFillData { get; set; }
        public Action ActionAfterSourceChanged { get; set; }

        private CustomizeXGridViewSetting dgvsCurrentSetting;

        /// <summary>
        /// Root returned by MainLayout; it holds the header at index 0 when one is shown and
        /// svContainer below it.
        /// </summary>
        private CustomizeXPanel pnlMainLayout = new CustomizeXPanel()
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0,
            BaseClass = "dgvMainLayout",
            Padding = new Thickness(0,0)
        };

        private CustomizeXPanel pnlHeader = new CustomizeXPanel()
        {
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.Start,
            Theme = EnmThemeOption.TopBar
        };

        /// <summary>
        /// Returns null until MainLayout has inserted the header into pnlMainLayout.
        /// </summary>
        public Layout<View> Header
        {
            get
            {
                if  (pnlHeader.Parent != null)
                {
                    return pnlHeader;
                }
                return null;
            }
        }

        /// <summary>
        /// Viewport of the grid; its Scrolled and size events drive the tile pool, and its content
        /// panel receives this grid in MainLayout.
        /// </summary>
        private CustomizeXScrollView svContainer = new CustomizeXScrollView()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BaseID = "svContainer",
            Content = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BaseID = "pnlSVContent"
            }
        };

        /// <summary>
        /// Mapped to the scroll view's padding; FntRetrieveMaxColumns subtracts its left and right
        /// parts from the width.
        /// </summary>
        public Thickness GridPadding {
            get
            {
                return svContainer.Padding;
            }
            set
            {
                svContainer.Padding = value;
            }
        }
        public View OverScrollTopView { get; set; }
        public View OverScrollBottomView { get; set; }
        public View OverScrollInsideView { get; set; }

        public int MaxColumns
        {
            get
            {
                return _maxColumns;
            }
        }

        /// <summary>
        /// Reads false and ignores writes until MainLayout has created the record count label.
        /// </summary>
        public bool ShowRecordCount
        {
            get
            {
                return lblRecordCount == null ? false : lblRecordCount.IsVisible;
            }
            set
            {
                if (lblRecordCount != null)
                {
                    lblRecordCount.IsVisible = value;
                }
            }
        }
        /// <summary>
        /// Vertical pitch of one row: with a 120 tile and RowSpacing 10, rows start at y 0, 130,
        /// 260.
        /// </summary>
        private double TotalHeightPerRows
        {
            get
            {                
                return TileHeight + RowSpacing;
            }
        }

        public List<CustomizeXGridViewLayout> AllLayouts
        {
            get
            {
                return lyRecycle;
            }
        }
        /// <summary>
        /// Horizontal pitch of one column: width 330, 3 columns and ColumnSpacing 15 give (330 -
        /// 30) / 3 + 15 = 115, so column 2 starts at x 230.
        /// </summary>
        private double TotalWidthPerRows
        {
            get
            {
                return ((dblThisWidth - ((MaxColumns - 1) * ColumnSpacing)) / (double)MaxColumns) + ColumnSpacing;
            }
        }
        /// <summary>
        /// 1-based position of the first item in the row at the top of the viewport, rounded up to
        /// a row start.
        /// </summary>
        private int CurrentFirstShowItemPosition
        {
            get
            {
                double dbl = svContainer.ScrollY;
                // Example with ScrollY 300, pitch 130 and 2 columns: Ceiling(300 / 130) = 3 rows,
                // so intStart = 6; the return line then gives Ceiling(6 / 2) * 2 - 2 + 1 = 5, the
                // first item of the row starting at y 260.
                int intStart = TotalHeightPerRows == 0 ? 0 :Convert.ToInt16(Math.Ceiling(dbl / TotalHeightPerRows) * MaxColumns);
                intStart = intStart <= 0 ? 1 : intStart;
                return ((int)Math.Ceiling(Convert.ToDecimal(intStart) / (decimal)MaxColumns)) * MaxColumns - MaxColumns + 1;
            }
        }

        /// <summary>
        /// Tiles needed to cover the viewport: height 600, pitch 130 and 2 columns give
        /// Ceiling(4.6) = 5 rows, so 10 tiles; it is 1 until a tile height is known.
        /// </summary>
        public int ShowCountPerPage
        {            
            get
            {
                return TotalHeightPerRows == 0 ? 1 : (int)Math.Ceiling(dblThisScrollHeight / TotalHeightPerRows) * MaxColumns;
            }
        }

        public double TileHeight
        {
            get
            {
                return dblTileHeight;
            }
        }
        
        /// <summary>
        /// Compares by reference, so assigning the same JArray again does nothing; a different
        /// array raises SourceChanged, rebuilds the tiles and updates the header.
        /// </summary>
        public JArray ItemSourceJSon
        {
            get { return JArrSource; }
            set
            {
                if (value != JArrSource)
                {
                    JArrSource = value;
                    SubOnSourceChange();
                    SubRecalculateHeader();
                }
            }
        }
        
        /// <summary>
        /// Total count taken from intRecordCount on the first row; 0 when there are no rows or the
        /// property is missing, and compared with RowsCount to decide whether AppendResult runs.
        /// </summary>
        public int RecordCount
        {
            get
            {
                if (RowsCount > 0)
                {
                    if (ItemSourceJSon[0]["intRecordCount"] != null)
                    {
                        return (int)ItemSourceJSon[0]["intRecordCount"];
                    }
                    return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// True as soon as either alternate row colour is not transparent.
        /// </summary>
        public bool IsBackgroundColorAlternateMode
        {
            get
            {
                return !AlternateEvenRowsColor.FntIsTransparentColor() || !AlternateOddRowsColor.FntIsTransparentColor();
            }
        }

        public CustomizeXGridViewSetting CurrentSetting {
            get
            {
                return dgvsCurrentSetting;
            }
        }
        /// <summary>
        /// Integer division: 0 rows give page 1, 19 rows with 20 per page give 1, 20 rows give 2.
        /// </summary>
        public int CurrentPage {
            get
            {
                return (RowsCount + PagePerCount) / PagePerCount;
            }
        }
        public int RowsCount
        {
            get
            {
                if (ItemSourceJSon != null)
                {
                    return ItemSourceJSon.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// -1 while the pool is empty; otherwise the width request of the first pooled tile, which
        /// SubOnScrollBarSizeAllocated sets.
        /// </summary>
        public double ItemWidth
        {
            get
            {
                if(lyRecycle.Count ==0)
                {
                    return -1;
                }
                return lyRecycle[0].Layout.WidthRequest;
            }
        }

        /// <summary>
        /// Only tiles bound to a row (Index not -1) are included, ordered by their source index
        /// rather than by pool position.
        /// </summary>
        public System.Collections.Generic.List<Xamarin.Forms.View> SortedChildren
        {
            get
            {
                return lyRecycle.Where(m=>m.Index !=-1).OrderBy(m=>m.Index).Select(m=>m.View).ToList();
            }
        }

        public bool DoubleFingerHint
        {
            get
            {
                return svContainer.DoubleFingerHint;
            }
            set
            {
                svContainer.DoubleFingerHint = value;
            }
        }

        /// <summary>
        /// Builds the visual tree on first read and checks each part's parent so later reads add
        /// nothing twice; every read also refreshes the header text.
        /// </summary>
        public CustomizeXPanel MainLayout
        {
            get
            {
                if (((CustomizeXPanel)svContainer.Content).Children.Count == 0)
                {
                    ((CustomizeXPanel)svContainer.Content).Children.Add(this);
                }

                if (ShowRecordHeader && pnlHeader.Parent == null)
                {
                    // The text set here is replaced right away by SubRecalculateHeader with the
                    // loaded/total form.
                    lblRecordCount = new CustomizeXLabel()
                    {
                        Text =RecordCount.ToString() + " result" + (RecordCount > 1 ? "s" : ""),
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        IsVisible = ShowRecordHeader,
                        MinimumWidthRequest = 100,
                        Theme = EnmThemeOption.MainBoarderNormalText
                    };
                    pnlHeader.Children.Add(lblRecordCount);
                }
                SubRecalculateHeader();

                // The icon panel is built whenever HeaderIcon is not null, even when empty, but
                // the header itself is inserted only when the count or at least one icon is shown.
                if (HeaderIcon != null && pnlIconlist == null)
                {
                    pnlIconlist = new CustomizeXPanel()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Spacing = 0
                    };
                    foreach (var item in HeaderIcon)
                    {
                        pnlIconlist.Children.Add(item);
                    }
                    pnlHeader.Children.Add(pnlIconlist);
                }

                if(ShowRecordHeader || HeaderIcon.Count>0)
                {
                    if (pnlHeader.Parent == null)
                    {
                        pnlMainLayout.Children.Insert(0, pnlHeader);
                    }
                }
                if (svContainer.Parent == null)
                {
                    pnlMainLayout.Children.Add(svContainer);
                }
                return pnlMainLayout;
            }
        }
        
		/// <summary>
		/// Subscriptions go straight to svContainer; SubNewExtra adds this class's own handler the
		/// same way.
		/// </summary>
		public event OverScrollEventHandler OverScroll
        {
            add
            {
                svContainer.OverScroll += value;
            }
            remove
            {
                svContainer.OverScroll -= value;
            }
        }

        private List<View> vC = new List<View>();
        /// <summary>
        /// Pool of tile wrappers, grown to ShowCountPerPage + ExtraRowsCount; a wrapper with Index
        /// -1 is unbound, and the list is re-sorted by Index after each layout pass.
        /// </summary>
        private List<CustomizeXGridViewLayout> lyRecycle = new List<CustomizeXGridViewLayout>();
        /// <summary>
        /// Selection is kept by source index rather than by tile, so it survives recycling and
        /// SubSetupControlRange re-applies it whenever a tile is rebound.
        /// </summary>
        private List<int> intSelectedIndex = new List<int>();

        public event EventHandler<ModGenVariable.DataGridItemSelectEventArgs> ItemSelected;
        public event EventHandler<ModGenVariable.DataGridItemUpdatedEventArgs> ItemUpdated;
        public event EventHandler SourceChanged;

        /// <summary>
        /// Uses a single "Default" setting with a fixed column count; that setting is not put into
        /// Settings, so SubChangeNextView and SubSwitchToView find nothing to switch to.
        /// </summary>
        public CustomizeXGridView(int intMaxColumns)
        {
            _maxColumns = intMaxColumns;
            SubChangeSetting(new CustomizeXGridViewSetting("Default") { MaxColumns = intMaxColumns });
            SubNewExtra();
        }

        public CustomizeXGridView(params CustomizeXGridViewSetting[] dgvsList) : this(0, dgvsList)
        {
        }

        /// <summary>
        /// intDefaultSettingIndex must be a valid index into dgvsList, otherwise
        /// Settings[intDefaultSettingIndex] throws.
        /// </summary>
        public CustomizeXGridView(int intDefaultSettingIndex,params CustomizeXGridViewSetting[] dgvsList)
        {
            Settings.AddRange(dgvsList);
            SubChangeSetting(Settings[intDefaultSettingIndex]);
            SubNewExtra();
        }

        /// <summary>
        /// Cycles through Settings: with three settings and the current one at index 2 it switches
        /// to index 0; a current setting not in the list gives IndexOf -1, which also leads to
        /// index 0.
        /// </summary>
        public void SubChangeNextView()
        {
            if (Settings.Count <= 1)
            {
                return;
            }

            if (Settings.IndexOf(CurrentSetting) == Settings.Count -1)
            {
                SubSwitchToView(Settings[0].Name);
            }
            else
            {
                SubSwitchToView(Settings[Settings.IndexOf(CurrentSetting) + 1].Name);
            }
        }

        /// <summary>
        /// Moves the tiles below SelectedLayout in the same column to the y of their row, adding
        /// the strip height plus RowSpacing when the strip is open; only tiles within
        /// lyRecycle.Count - _maxColumns positions of the selected index are moved.
        /// </summary>
        private void SubSameColumnsPositionReset(CustomizeXGridViewLayout SelectedLayout ,bool blnIsItemSelected)
        {
            lyRecycle.Where(m => m.Index > SelectedLayout.Index && m.ColumnIndex == SelectedLayout.ColumnIndex && (m.Index -SelectedLayout.Index +1) <= lyRecycle.Count-_maxColumns).ForEach(m =>
            {
                if (m.Index > SelectedLayout.Index)
                {
                    double dblX = m.ColumnIndex * TotalWidthPerRows;
                    // Row number is derived from CurrentRowNo: item 7 with 2 columns sits in row
                    // Ceiling(3.5) - 1 = 3 (0-based), so y is 3 * TotalHeightPerRows plus the
                    // strip offset.
                    double dblY = TotalHeightPerRows * (Math.Ceiling((double)m.CurrentRowNo / (double)MaxColumns) - 1) + (blnIsItemSelected ? svPopUp.Height + RowSpacing : 0);
                    AbsoluteLayout.SetLayoutBounds(m.Layout, new Rectangle(dblX, dblY, m.Layout.Width, m.Layout.HeightRequest));
                    m.SubRaiseCheck();
                }
            });
        }

        /// <summary>
        /// Takes the strip out of whichever tile holds it and shrinks that tile back to the tile
        /// height; blnRePosition false leaves the lower tiles where they are, which
        /// SvContainer_SizeChanged uses because a full relayout follows.
        /// </summary>
        private void SubHideMenu(bool blnRePosition = true)
        {
            if (svPopUp != null && svPopUp.Parent != null)
            {
                CustomizeXGridViewLayout Current = null;
                if (lyRecycle.Where(m => m.Layout == svPopUp.Parent).Count() > 0)
                {
                    Current = lyRecycle.Where(m => m.Layout == svPopUp.Parent).ToList()[0];
                }
                ((Layout<View>)svPopUp.Parent).Children.Remove(svPopUp);
                if (Current != null)
                {
                    AbsoluteLayout.SetLayoutBounds(Current.Layout, new Rectangle(Current.Layout.X, Current.Layout.Y, Current.Layout.Width, dblTileHeight));
                    Current.SubRaiseCheck();
                    if (blnRePosition)
                    {
                        SubSameColumnsPositionReset(Current, false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the values of the given controls back into the JSON row of the tile that holds
        /// the first control and raises ItemUpdated; nothing happens while tiles are being filled
        /// or when that control is not inside a pooled tile.
        /// </summary>
        public void SubUpdateItem(int intCheckNo,bool blnUpdateViewCellControl, params View[] arrControl)
        {
            CustomizeXPanel pnlCell = null;
            if (!blnIsFillingData && arrControl != null && arrControl.Count() > 0)
            {
                // PanelCell finds the nearest ancestor panel with BaseID "pnlGridViewCell"; the
                // next check only matches when that panel is the Layout of a pooled tile.
                pnlCell = PanelCell(arrControl[0]);
            }

            if (pnlCell != null && lyRecycle.Where(m => m.Layout == pnlCell).Count() > 0)
            {
                CustomizeXGridViewLayout lvContainer = lyRecycle.Where(m => m.Layout == pnlCell).ToList()[0];
                ModLibPublic.SubUpdateJson((JObject)JArrSource[lvContainer.Index], arrControl);
                SubOnItemUpdated(lvContainer.Index, lvContainer, (JObject)JArrSource[lvContainer.Index], null, arrControl);
            }
        }

        private void SubOnItemSelected(CustomizeXGridViewLayout lySelected)
        {
            if (ItemSelected != null)
            {
                ItemSelected.Invoke(this,new ModGenVariable.DataGridItemSelectEventArgs (SelectedLayoutIndex, lySelected));
            }
        }

        private void SubOnItemUpdated(int intUpdatedIndex, CustomizeXGridViewLayout lySelected, JObject jobj, string varSingleUpdateColumnName, params View[] arrControl)
        {
            if (ItemUpdated != null)
            {
                ItemUpdated.Invoke(this, new ModGenVariable.DataGridItemUpdatedEventArgs(intUpdatedIndex, lySelected, jobj, varSingleUpdateColumnName, arrControl));
            }
        }

        /// <summary>
        /// Main layout pass: binds pooled tiles to the positions from the first visible item
        /// onward, placing each at its row and column and filling it from its JSON row. Without
        /// blnForceReDraw only positions that no tile holds yet are bound, so scrolling rebinds
        /// just the tiles that moved out of view.
        /// </summary>
        private void SubSetupControlRange(bool blnForceReDraw = false)
        {
            if (JArrSource == null || blnAddingViewCell)
            {
                return;
            }

            try
            {                
                int intStart = CurrentFirstShowItemPosition;

                // A forced redraw unbinds every tile and empties Children, so every tile below is
                // added again at its new point.
                if (blnForceReDraw)
                {
                    foreach (var item in lyRecycle)
                    {
                        item.Index = -1;
                        item.ColumnIndex = -1;
                        item.CurrentRowNo = -1;
                    }
                    Children.Clear();
                }

                if (lyRecycle.Count == 0)
                {
                    return;
                }
                // Pool slots are taken in reverse: after the pool was sorted by Index, the new
                // bottom rows when scrolling down get the slots with the smallest, now off-screen
                // indexes, and new top rows when scrolling up get the largest ones.
                for (int i = 0; i < ShowCountPerPage + ExtraRowsCount; i++)
                {
                    int intLayoutIndex = (ShowCountPerPage + ExtraRowsCount - 1) - i;
                    int intCurrentRow = intStart + i;
                    int intx = intCurrentRow - 1;
                    // Example with 2 columns and intStart 5: at i = 1 the item is 6, intx = 5,
                    // intClmn = 6 - 2 * 2 - 1 = 1 and intRow = 2, so source index 5 goes to column
                    // 1 of row 2 at y = 2 * TotalHeightPerRows.
                    int intClmn = intCurrentRow - ((int)Math.Floor((double)intx / MaxColumns) * MaxColumns) - 1;
                    int intRow = (int)(Math.Floor((float)intx / MaxColumns));
                    int intIndexOfRow = (intRow * MaxColumns) + intClmn;

                    // Stops at the end of the data and skips slots the pool does not have yet.
                    if (lyRecycle.Count > intLayoutIndex && JArrSource.Count >= intStart + i)
                    {
                        if (blnForceReDraw || lyRecycle.Where(m => m.Index == intIndexOfRow).Count() == 0)
                        {

                            double dblX = intClmn * TotalWidthPerRows;
                            double dblY = TotalHeightPerRows * (Math.Ceiling((double)intCurrentRow / (double)MaxColumns) - 1 );

                            lyRecycle[intLayoutIndex].Index = intIndexOfRow;
                            lyRecycle[intLayoutIndex].ColumnIndex = intClmn;
                            lyRecycle[intLayoutIndex].CurrentRowNo = intCurrentRow;
                            
                            if (lyRecycle[intLayoutIndex].Layout.Parent == null)
                            {
                                // Adding a child can raise size and scroll events; the flag makes
                                // the resulting SubSetupControlRange calls return at once.
                                blnAddingViewCell = true;
                                Children.Add(lyRecycle[intLayoutIndex].Layout, new Point(dblX, dblY));
                                blnAddingViewCell = false;
                            }
                            else
                            {
                                var lay = lyRecycle[intLayoutIndex];
                                AbsoluteLayout.SetLayoutBounds(lay.Layout, new Rectangle(dblX, dblY, lay.Layout.Width, lay.Layout.HeightRequest));
                            }
                            SubGenerateDataToControl(intLayoutIndex, (JObject)JArrSource[intx]);
                            // Re-applies selection by source index, also clearing it on a tile
                            // that held a selected row before it was rebound.
                            if (intSelectedIndex.Where(m => m == intIndexOfRow).Count() > 0)
                            {
                                lyRecycle[intLayoutIndex].SubSetSelect(true);
                            }
                            else
                            {
                                lyRecycle[intLayoutIndex].SubSetSelect(false);
                            }
                        }
                    }
                }

                // The sort by Index is what the reversed slot mapping relies on in the next pass.
                lyRecycle = lyRecycle.OrderBy(x => x.Index).ToList();
                intLastFirstShowItem = intStart;
                intStepSwitchView = 0;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                blnAddingViewCell = false;
            }
        }

        /// <summary>
        /// Fills a pooled tile from one JSON row through SubFillControl with a before and an after
        /// callback. Picture sources are cleared in the before callback, so a recycled tile does
        /// not keep the image of its previous row while the new one is set. The callbacks look the
        /// tile up again by index and check it is still within lyRecycle before using it.
        /// </summary>
        private void SubGenerateDataToControl(int intCtrlIndex, JObject jObj)
        {
            ObservableCollection<View> lPic = lyRecycle[intCtrlIndex].Layout.FntFindControl<CustomizeXPictureBox>();
            PeldaVia.Public.ModLibPublic.SubFillControl(jObj,
                () =>
                {
                    if (intCtrlIndex <= lyRecycle.Count - 1)
                    {
                        ActionBeforeFillData?.Invoke(lyRecycle[intCtrlIndex], jObj);
                    }
                    blnIsFillingData = true;
                    if (intCtrlIndex <= lyRecycle.Count - 1)
                    {
                        ActionBeforeFillDataWithoutUpdateJson?.Invoke(lyRecycle[intCtrlIndex], jObj);
                    }
                    lPic.ForEach(m =>
                    {
                        ((CustomizeXPictureBox)m).Source = null;
                    });
                },
                () =>
                {
                    blnIsFillingData = false;
                    if (intCtrlIndex <= lyRecycle.Count - 1)
                    {
                        ActionAfterFillData?.Invoke(lyRecycle[intCtrlIndex], jObj);
                    }
                }
                , lyRecycle[intCtrlIndex].Layout
            );
        }

        /// <summary>
        /// Scrolls so the row of item intNumberofRow is at the top, retrying up to 101 times with a
        /// 1 ms pause until ScrollY is within 1 of the target.
        /// </summary>
        public async Task SubScrollToItemNumber(int intNumberofRow, bool blnSetNoSetup = true)
        {
            try
            {
                if (blnSetNoSetup)
                {
                    blnIsProgramScrolling = true;
                }
                // Target y for item 7 with 2 columns and pitch 130 is 3 * 130 + 1 = 391; the extra
                // 1 makes CurrentFirstShowItemPosition round up to item 7, where exactly 390 would
                // give item 5.
                for (int intTestScroll = 0; Math.Abs((svContainer.ScrollY) - (TotalHeightPerRows * (Math.Ceiling((double)intNumberofRow / (double)MaxColumns) - 1) + 1)) > 1 && intTestScroll <= 100; intTestScroll++)
                {
                    await svContainer.ScrollToAsync(0, TotalHeightPerRows * (Math.Ceiling((double)intNumberofRow / (double)MaxColumns) - 1) + 1, false);
                    await Task.Delay(1);
                }
                
                blnIsProgramScrolling = false;
            }
            catch (Exception)
            {
                blnIsProgramScrolling = false;
                throw;
            }
            finally
            {
                if (blnSetNoSetup)
                {
                    blnIsProgramScrolling = false;
                }
            }
        }

        /// <summary>
        /// Scrolls the tile that contains v to the top, then moves 2 further down; the second
        /// scroll runs even when v is not inside any pooled tile.
        /// </summary>
        public async Task SubScrollToTop(Element v )
        {
            try
            {
                View vtc = ModLibPublic.ParentTemplateCell(v);
                if (vtc != null && lyRecycle.Where(m => m.Layout == vtc).Count() != 0)
                {
                    CustomizeXGridViewLayout lv = lyRecycle.Where(m => m.Layout == vtc).ToList()[0];
                    await SubScrollToItemNumber(lv.CurrentRowNo, false);
                }
                await svContainer.ScrollToAsync( 0, svContainer.ScrollY +2, false);                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null array is ignored; clearing or having no source replaces the array, which triggers
        /// the full rebuild. Otherwise the new rows are appended with JArray.Merge (arrays
        /// concatenate by default), only the height and header are updated, and the new rows get
        /// tiles on the next scroll or layout pass; SourceChanged is not raised.
        /// </summary>
        public void SubMergeData(JArray jArrNews, bool blnIsClearData = false)
        {
            if (jArrNews == null)
            {
                return;
            }

            if (blnIsClearData || ItemSourceJSon == null)
            {
                ItemSourceJSon = jArrNews;
                return;
            }
            ItemSourceJSon.Merge(jArrNews);
            SubResizeHeightRequest();
            SubRecalculateHeader();
        }

        private void SubRecalculateHeader()
        {
            if (ShowRecordHeader && lblRecordCount!=null)
            {
                // Shows loaded/total rows with group separators from the current culture, e.g. 40
                // loaded of 1234 gives "40/1,234 results".
                lblRecordCount.Text = string.Format("{0:N0}", RowsCount) + "/" + string.Format("{0:N0}", RecordCount) + " result" + (RecordCount > 1 ? "s" : "");
            }
        }

        private void SubResizeHeightRequest()
        {
            if (ItemSourceJSon != null)
            {
                // Content height for scrolling: 7 items in 2 columns with pitch 130 give
                // Ceiling(3.5) = 4 rows, so 520.
                HeightRequest = TotalHeightPerRows * (double)Math.Ceiling(Convert.ToDecimal(ItemSourceJSon.Count) / MaxColumns);
            }
        }

        /// <summary>
        /// Waits in 50 ms steps until the grid has been given a width, then rebuilds all tiles for
        /// the new source; when the width is already known it finishes before the ItemSourceJSon
        /// setter returns. The selected indexes are not cleared, so the same positions stay
        /// selected in the new data.
        /// </summary>
        private async void SubGenerateControls()
        {
            while (Width == -1)
            {
                await Task.Delay(50);
            }

            if (Children.Count > 0)
            {
                Children.Clear();
            }
            SubResizeHeightRequest();
            // Recorded before the height changes; on Android the next SvContainer_SizeChanged then
            // skips its relayout once.
            blnIsAndroidChangeOrientation = svContainer.Height != HeightRequest;
            SubHideMenu();
            SubSetupControlRange(true);
            ActionAfterSourceChanged?.Invoke();
        }

        /// <summary>
        /// Tops the pool up to ShowCountPerPage + ExtraRowsCount; the inner check and the bounded
        /// loop keep going safely when SubAddNewLayout returns without adding a tile.
        /// </summary>
        private void SubAddLayouts()
        {            
            for (int i = lyRecycle.Count; i < ShowCountPerPage + ExtraRowsCount; i++)
            {
                if (lyRecycle.Count < ShowCountPerPage + ExtraRowsCount)
                {
                    SubAddNewLayout();
                }
            }
        }

        /// <summary>
        /// Handles a new width and viewport height. It recomputes the column count, discards the
        /// pool and tile height when the count changed, grows the pool, recomputes the content
        /// height, and when widths or the number of bound tiles no longer match, scrolls back to
        /// the previous first item, resets every tile width and redraws. Afterwards it calls
        /// AppendResult when the last loaded row is bound and more records exist.
        /// </summary>
        private async void SubOnScrollBarSizeAllocated(bool blnResizeWidth, double dblWidth, double dblHeight)
        {
            try
            {
                dblThisWidth = dblWidth;
                dblThisScrollHeight = dblHeight;
                blnIsScrollBarSizeAllocating = true;
                bool blnResetWidth = FntSetMaxColumns(dblWidth);
                // The pool is only grown once the viewport height is known; ShowCountPerPage is 1
                // while no tile height exists, which lets the first tile be built and measured.
                if (dblThisScrollHeight > 0 && ShowCountPerPage > 0)
                {
                    if (blnResetWidth)
                    {
                        lyRecycle.Clear();
                        dblTileHeight = 0;
                    }
                    SubAddLayouts();
                }

                if (blnResizeWidth | blnResetWidth)
                {
                    SubResizeHeightRequest();
                }

                if (dblWidth > 0 && lyRecycle.Count > 0)
                {
                    // Expected tile width is the full width minus column gaps divided by the
                    // columns: width 330, 2 columns and ColumnSpacing 10 give (330 - 10) / 2 =
                    // 160.
                    if (blnResizeWidth || lyRecycle[0].Layout.WidthRequest != FntRetrieveFullWidth(dblWidth, -1) / MaxColumns || (ShowCountPerPage + ExtraRowsCount != lyRecycle.Where(m => m.Index != -1).Count()))
                    {
                        if (intLastFirstShowItem != CurrentFirstShowItemPosition | blnResetWidth)
                        {
                            await SubScrollToItemNumber(intLastFirstShowItem, true);
                        }

                        for (int intCount = lyRecycle.Count, intJ = 0; intJ < intCount; intJ++)
                        {
                            // Each tile's own horizontal padding is also subtracted: with 5 on
                            // each side the width becomes (330 - 10 - 10) / 2 = 155.
                            lyRecycle[intJ].Layout.WidthRequest = FntRetrieveFullWidth(dblWidth, intJ) / MaxColumns;
                        }
                        SubSetupControlRange(true);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                blnIsScrollBarSizeAllocating = false;
                intStepSwitchView = 0;
            }
            // This runs after the finally block, so the end-of-list check sees the redrawn tiles.
            if (pgMain == null)
            {
                ModGenPub.SubFindMainPage(ref pgMain, this);
            }
            if (lyRecycle.Any(m => m.Index == RowsCount - 1) && AppendResult != null && RowsCount < RecordCount && pgMain != null && !pgMain.CancelToken.IsRunning)
            {
                AppendResult();
            }
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            
        }

        /// <summary>
        /// Copies the spacing, template, colours, theme and padding of the chosen setting and drops
        /// the whole pool after clearing its pictures, so the next size pass builds and measures
        /// tiles from the new template.
        /// </summary>
        private void SubChangeSetting(CustomizeXGridViewSetting dgvS)
        {
            RowSpacing = dgvS.RowSpacing;
            ColumnSpacing = dgvS.ColumnSpacing;
            ItemTemplate = dgvS.ItemTemplate;
            dgvsCurrentSetting = dgvS;
            AlternateEvenRowsColor = dgvS.AlternateEvenRowsColor;
            AlternateOddRowsColor = dgvS.AlternateOddRowsColor;
            Theme = dgvS.Theme;
            GridPadding = dgvS.GridPadding;
            dblTileHeight = 0;
            if (lyRecycle.Count > 0)
            {                
                foreach (var item in lyRecycle)
                {
                    item.Layout.FntFindControl<CustomizeXPictureBox>().ForEach(m =>
                    {
                        ((CustomizeXPictureBox)m).Source = null;
                    });
                }
                lyRecycle.Clear();
            }
        }

        /// <summary>
        /// Ignored while a switch is still in progress or when no setting has this name; with
        /// duplicate names the first one wins. The size handler is called with blnResizeWidth true
        /// to force new widths and a redraw, and its finally block ends the switch.
        /// </summary>
        public void SubSwitchToView(string varSettingName)
        {
            if (intStepSwitchView != 0)
            {
                return;
            }
            if (Settings.Where(m => m.Name == varSettingName).ToList().Count > 0)
            {
                intStepSwitchView = 1;
                CustomizeXGridViewSetting dgvsTarget = Settings.Where(m => m.Name == varSettingName).ToList()[0];
                SubChangeSetting(dgvsTarget);
                SubOnScrollBarSizeAllocated(true, Width, svContainer.Bounds.Height);
            }
        }

        /// <summary>
        /// SourceChanged is raised with null event arguments before the tiles are rebuilt.
        /// </summary>
        private void SubOnSourceChange()
        {
            if(SourceChanged != null)
            {
                SourceChanged(this, null);
            }
            SubGenerateControls();
        }

        /// <summary>
        /// Attaches all internal handlers; the constructors call it once, and a second call would
        /// attach each handler again.
        /// </summary>
        public void SubNewExtra()
        {
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            svContainer.Scrolled += SvContainer_Scrolled;
            svContainer.SizeChanged += SvContainer_SizeChanged;
            svContainer.BeforeSizeChanged += SvContainer_BeforeSizeChanged;
            pnlMainLayout.SizeChanged += PnlMainLayout_SizeChanged;
            ScreenOrientationChanged += CustomizeXGridView_ScreenOrientationChanged;
            ItemSelected += CustomizeXGridView_ItemSelected;
            OverScroll += CustomizeXGridView_OverScroll;
        }

        /// <summary>
        /// When all content fits in the viewport no Scrolled events occur, so a size change of the
        /// root reruns the size handling here once a tile height is known.
        /// </summary>
        private void PnlMainLayout_SizeChanged(object sender, EventArgs e)
        {
            if (svContainer.ContentSize.Height <= svContainer.Bounds.Height && TileHeight >0)
            {
                SvContainer_SizeChanged(svContainer, null);
            }            
        }

        /// <summary>
        /// Depending on the over-scroll direction, scrolls the page's outer scroll view to the
        /// configured view; nothing happens when the page content is not a CustomizeXScrollView or
        /// the view for that direction is not set.
        /// </summary>
        private async void CustomizeXGridView_OverScroll(object sender, PeldaVia.Public.OverScrollEventArgs e)
        {
            if (e.Direction == EnmOverScrollDirection.Top && OverScrollTopView != null)
            {
                if (this.ParentContentPage() != null && this.ParentContentPage().Content is CustomizeXScrollView)
                {
                    await ((CustomizeXScrollView)this.ParentContentPage().Content).ScrollToAsync(OverScrollTopView, ScrollToPosition.Start, true);
                }
            }
            else if (e.Direction == EnmOverScrollDirection.Bottom && OverScrollBottomView != null)
            {
                if (this.ParentContentPage() != null && this.ParentContentPage().Content is CustomizeXScrollView)
                {
                    await ((CustomizeXScrollView)this.ParentContentPage().Content).ScrollToAsync(OverScrollBottomView, ScrollToPosition.Start, true);
                }
            }
            else if (e.Direction == EnmOverScrollDirection.Inside && OverScrollInsideView != null)
            {
                if (this.ParentContentPage() != null && this.ParentContentPage().Content is CustomizeXScrollView)
                {
                    await ((CustomizeXScrollView)this.ParentContentPage().Content).ScrollToAsync(OverScrollInsideView, ScrollToPosition.Start, true);
                }
            }
        }

        /// <summary>
        /// Builds one pooled tile: a wrapper panel holding a fresh template instance. The template
        /// must create a Layout, and a CustomizeXPanel when it is measured.
        /// </summary>
        private void SubAddNewLayout()
        {
            try
            {
                if (!(!blnIsAddingLayout && !blnIsAddTemplate))
                {
                    return;
                }
                blnIsAddingLayout = true;

                CustomizeXPanel pnlCell = new CustomizeXPanel()
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Layout layContent = (Layout)ItemTemplate.CreateContent();
                // The first tile measures the tile height: a template instance is shown on this
                // layout, with "-" in empty labels not under a hidden parent so they take up a
                // line, its height is read, and it is removed and replaced by a fresh instance.
                if (lyRecycle.Count == 0 && dblTileHeight == 0)
                {
                    bool blnWasVisible = IsVisible;
                    blnIsAddTemplate = true;
                    foreach (CustomizeXLabel item in ((CustomizeXPanel)layContent).FntFindControl<CustomizeXLabel>())
                    {
                        if (!ModLibPublic.FntHaveParentHide(item) && (string)item.FillControlValue == "")
                        {
                            item.FillControlValue = "-";
                        }
                    }
                    // The grid is made visible for the measurement and its previous visibility is
                    // restored right after.
                    IsVisible = true;
                    
                    Children.Add(layContent);
                    IsVisible = blnWasVisible;
                    dblTileHeight = layContent.Height;
                    Children.Remove(layContent);
                    layContent = (Layout)ItemTemplate.CreateContent();
                    blnIsAddTemplate = false;
                }
                layContent.HeightRequest = dblTileHeight;
                pnlCell.Children.Add(layContent);
                pnlCell.HeightRequest = dblTileHeight;
                // The template's background moves to the wrapper so the whole tile, including an
                // open menu strip, shares it.
                pnlCell.BackgroundColor = layContent.BackgroundColor;
                layContent.BackgroundColor = Color.Transparent;
                lyRecycle.Add(new CustomizeXGridViewLayout(this, pnlCell));
                if (layContent != null)
                {
                    // The tap is attached to the template content, whose Parent is the wrapper;
                    // CustomizeXGridView_Clicked finds the tile through that Parent.
                    TapGestureRecognizer tgr = new TapGestureRecognizer();
                    tgr.Tapped += CustomizeXGridView_Clicked;
                    layContent.GestureRecognizers.Add(tgr);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                blnIsAddingLayout = false;
            }
        }

        /// <summary>
        /// The Android action runs the size handling early when the width is about to change; on
        /// every platform the first visible item is saved once so the iOS Scrolled handler can
        /// restore it.
        /// </summary>
        private void SvContainer_BeforeSizeChanged(object sender, BeforeSizeChangedEventArgs e)
        {
            Device.OnPlatform(null, ()=> {
                if (Width != e.NextWidth)
                {
                    SubOnScrollBarSizeAllocated(false, e.NextWidth, e.NextHeight);
                }
            }, null, null);
            if (CurrentFirstShowItemPosition > 1 && intiOSNextShouldScrollTo == 0)
            {
                intiOSNextShouldScrollTo = CurrentFirstShowItemPosition;
            }
        }

        /// <summary>
        /// Shows the menu strip in the selected tile when MenuButton has buttons. The strip is
        /// built once; when it sits in another tile it is moved here, the tile grows by the strip
        /// height plus RowSpacing, is raised above its siblings, and the tiles below it in the same
        /// column are pushed down.
        /// </summary>
        private void CustomizeXGridView_ItemSelected(object sender, ModGenVariable.DataGridItemSelectEventArgs e)
        {
            try
            {
                if (MenuButton.Count > 0)
                {
                    if (svPopUp == null)
                    {
                        pnlPopUp = new CustomizeXPanel()
                        {
                            Orientation = StackOrientation.Horizontal,
                            BackgroundColor = Color.Transparent
                        };
                        foreach (CustomizeXButton item in MenuButton)
                        {
                            item.TabSkip = true;
                            pnlPopUp.Children.Add(item);                            
                        }
                        svPopUp = new CustomizeXScrollView()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(5),
                            Orientation = ScrollOrientation.Horizontal,
                            Content = pnlPopUp
                        };
                    }
                    if (svPopUp.Parent != e.SelectedLayout.Layout)
                    {
                        SubHideMenu();
                        svPopUp.WidthRequest = e.SelectedLayout.Layout.Width;
                        // Inserted at index 0, so Children[0] is the strip and Children[1] is the
                        // template content in the height sum below.
                        e.SelectedLayout.Layout.Children.Insert(0, svPopUp);
                        AbsoluteLayout.SetLayoutBounds(e.SelectedLayout.Layout,
                            new Rectangle(e.SelectedLayout.Layout.X, e.SelectedLayout.Layout.Y, e.SelectedLayout.Layout.Width, e.SelectedLayout.Layout.Children[0].Height + e.SelectedLayout.Layout.Children[1].HeightRequest + RowSpacing)
                            );

                        RaiseChild(e.SelectedLayout.Layout);
                        e.SelectedLayout.SubRaiseCheck();
                        SubSameColumnsPositionReset(e.SelectedLayout, true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Handles a tap on a tile's template content. Disable mode and taps on content that is not
        /// in a pooled tile are ignored.
        /// </summary>
        private void CustomizeXGridView_Clicked(object sender, EventArgs e)
        {
            if (SelectMethod == EnmDataGridSelectMethod.Disable || lyRecycle.Where(m => m.Layout == ((Layout)sender).Parent).Count() == 0)
            {
                return;
            }

            CustomizeXGridViewLayout lySelected = lyRecycle.Where(m => m.Layout == ((Layout)sender).Parent).ToList()[0];
            int intClickedIndex = lySelected.Index;

            // Any mode other than Multi keeps exactly one index: the list is cleared and the
            // tapped index added, so tapping the selected item keeps it selected.
            if (SelectMethod != EnmDataGridSelectMethod.Multi && intSelectedIndex.Count > 0)
            {
                intSelectedIndex.Clear();
            }
            // Multi mode toggles: with [3, 7] selected, tapping 7 leaves [3] and unhighlights that
            // tile.
            if (SelectMethod == EnmDataGridSelectMethod.Multi && intSelectedIndex.Where(m => m == intClickedIndex).Count() > 0)
            {
                intSelectedIndex.Remove(intClickedIndex);
            }
            else
            {
                intSelectedIndex.Add(intClickedIndex);
            }
            // ItemSelected is raised before highlights change, but the index list is already
            // updated.
            SubOnItemSelected(lySelected);

            if (SelectMethod != EnmDataGridSelectMethod.Multi && intSelectedIndex.Count > 0)
            {
                lyRecycle.ForEach(m => m.SubSetSelect(false));                    
            }

            if (SelectMethod == EnmDataGridSelectMethod.Multi && intSelectedIndex.Where(m => m == intClickedIndex).Count() == 0)
            {                
                lySelected.SubSetSelect(false);
            }
            else
            {                
                lySelected.SubSetSelect(true);
            }
        }

        private void SvContainer_SizeChanged(object sender, EventArgs e)
        {
            // OnPlatform picks iOS, Android, WinPhone in that order: iOS and WinPhone always
            // relayout, Android skips once after an orientation change; nothing runs during a view
            // switch.
            if (Device.OnPlatform(true,!blnIsAndroidChangeOrientation, true) && intStepSwitchView ==0)
            {
                SubHideMenu(false);
                SubOnScrollBarSizeAllocated(false, this.Width, svContainer.Bounds.Height);
            }
            Device.OnPlatform(null, ()=> { blnIsAndroidChangeOrientation = false; }, null, null);
        }

        /// <summary>
        /// While the menu strip is open, any scroll only closes it. Programmatic scrolls are
        /// ignored. Otherwise it calls AppendResult at the end of the loaded rows (its exceptions
        /// are swallowed), on iOS restores a saved position, then rebinds tiles without a full
        /// redraw.
        /// </summary>
        private async void SvContainer_Scrolled(object sender, ScrolledEventArgs e)
        {
            try
            {
                if (svPopUp != null && svPopUp.Parent != null)
                {
                    SubHideMenu();
                    return;
                }

                if (blnIsProgramScrolling)
                {
                    return;
                }

                if (ModLibPublic.FntFingerInScreen())
                {
                    ModLibPublic.SubForceUnFocus();
                }

                double dbl = svContainer.ScrollY;

                if (pgMain == null)
                {
                    ModGenPub.SubFindMainPage(ref pgMain, this);
                }

                if (lyRecycle.Where(m => m.Index == RowsCount - 1).Count() > 0 && !blnIsScrollBarSizeAllocating && AppendResult != null && RowsCount < RecordCount && CurrentPage > 0  && pgMain != null && !pgMain.CancelToken.IsRunning)
                {
                    try
                    {
                        AppendResult();
                    }
                    catch (Exception exAppend)
                    {
                    }
                }

                if (dbl >= 0)
                {
                    if (Device.OS == TargetPlatform.iOS && intiOSNextShouldScrollTo != 0)
                    {
                        if (intiOSNextShouldScrollTo != CurrentFirstShowItemPosition)
                        {                        
                            await SubScrollToItemNumber(intiOSNextShouldScrollTo);
                        }
                        intiOSNextShouldScrollTo = 0;
                    }

                    if (!blnIsProgramScrolling)
                    {                        
                        SubSetupControlRange();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Consumed by SvContainer_SizeChanged and SubGenerateControls on Android.
        /// </summary>
        private void CustomizeXGridView_ScreenOrientationChanged(object sender, PeldaVia.Public.ScreenOrientationChangedEventArgs e)
        {
            blnIsAndroidChangeOrientation = true;
        }

        /// <summary>
        /// Applies changed rows from jObjUpdate to the loaded data. "$.." + varTableNm must resolve
        /// to at most one token, an array; each record in it must carry varPrimaryKey and is
        /// matched to at most one loaded row with a JSONPath filter. Only properties whose
        /// serialized value differs are copied, each raising ItemUpdated with the column name and
        /// no layout, and a tile bound to that row is refilled. Records with no matching row are
        /// not added.
        /// </summary>
        public virtual void SubUpdateJSonFromJSon(JObject jObjUpdate, string varTableNm, string varPrimaryKey, Action<JObject, JObject> adStart )
        {
            var temp = jObjUpdate.SelectToken("$.." + varTableNm);
            if (temp != null)
            {
                foreach (JToken rec in (JArray)jObjUpdate.SelectToken("$.." + varTableNm))
                {
                    // Strings become quoted filter literals with backslashes and quotes escaped,
                    // a'b becomes 'a\'b'; other values use their JSON text, so 42 gives the filter
                    // [?(@.intID == 42)].
                    string varKeyValue = rec[varPrimaryKey].Type == JTokenType.String ? "'" + ((string)rec[varPrimaryKey]).Replace("\\", "\\\\").Replace("'", "\\'") + "'" : rec[varPrimaryKey].ToString(Formatting.None);
                    if (adStart != null)
                    {
                        // adStart receives the loaded row, or null when none matches, together
                        // with the incoming record, before any property is copied.
                        adStart((JObject)ItemSourceJSon.SelectToken("[?(@." + varPrimaryKey + " == " + varKeyValue + ")]"), (JObject)rec);
                    }
                    if (ItemSourceJSon.SelectToken("[?(@." + varPrimaryKey + " == " + varKeyValue + ")]") != null)
                    {
                        JToken itemWithThisID = ItemSourceJSon.SelectToken("[?(@." + varPrimaryKey + " == " + varKeyValue + ")]");
                        foreach (var item in rec)
                        {
                            if (JsonConvert.SerializeObject(((JProperty)item).Value) != JsonConvert.SerializeObject(itemWithThisID[((JProperty)item).Name]))
                            {
                                itemWithThisID[((JProperty)item).Name] = ((JProperty)item).Value;
                                SubOnItemUpdated(ItemSourceJSon.IndexOf(itemWithThisID), null, (JObject)itemWithThisID, ((JProperty)item).Name, null);
                            }
                        }

                        if (ItemSourceJSon.IndexOf(itemWithThisID) != -1)
                        {
                            int intIndexJson = ItemSourceJSon.IndexOf(itemWithThisID);
                            if (AllLayouts.Where(m => m.Index == intIndexJson).Count() > 0)
                            {
                                CustomizeXGridViewLayout lay = AllLayouts.Where(m => m.Index == intIndexJson).ToList()[0];
                                ModLibPublic.SubFillControl((JObject)itemWithThisID, null, null, lay.View);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Refills every bound tile from the current array; tiles that are unbound or bound past
        /// the end of a shorter array are taken off the layout but keep their Index.
        /// </summary>
        public void SubRefreshData()
        {
            foreach (var item in lyRecycle)
            {
                if (item.Index != -1 && JArrSource.Count >= item.Index + 1)
                {
                    SubGenerateDataToControl(lyRecycle.IndexOf(item), (JObject)JArrSource[item.Index]);
                }
                else
                {
                    Children.Remove(item.Layout);
                }
            }
            SubRecalculateHeader();
        }
        /// <summary>
        /// An explicit MaxColumns wins; otherwise as many WidthExpect-wide columns fit as possible,
        /// at least 1: width 360, padding 10 + 10, ColumnSpacing 10 and WidthExpect 100 give
        /// Floor((340 - 10) / 100) = 3. A setting with neither throws.
        /// </summary>
        public int FntRetrieveMaxColumns(double dblWidth)
        {
            try
            {
                int intResult = 1;
                if (CurrentSetting.MaxColumns != 0)
                {
                    intResult = CurrentSetting.MaxColumns;
                }
                else if (CurrentSetting.WidthExpect != 0)
                {
                    intResult = (int)Math.Floor(((dblWidth - this.GridPadding.Left - this.GridPadding.Right) - ColumnSpacing) / CurrentSetting.WidthExpect);
                    intResult = intResult == 0 ? 1 : intResult;
                }
                else
                {
                    throw new Exception("Either Set MaxColumns Or WidthExpect For the Setting : " + CurrentSetting.Name);
                }
                return intResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns true only when the column count changed, which makes the caller rebuild the
        /// pool; ExtraRowsCount is reset to one row of tiles on every call.
        /// </summary>
        private bool FntSetMaxColumns(double dblWidth)
        {
            bool blnChanged = false;
            try
            {                
                int intResult = FntRetrieveMaxColumns(dblWidth);
                if (_maxColumns != intResult)
                {
                    _maxColumns = intResult;
                    blnChanged = true;
                }
                ExtraRowsCount = MaxColumns;                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return blnChanged;
        }

        /// <summary>
        /// Starts at v itself and walks up the parents; returns null when no ancestor is a
        /// CustomizeXPanel with BaseID "pnlGridViewCell".
        /// </summary>
        public CustomizeXPanel PanelCell(View v)
        {
            Element parent = v;
            do
            {
                if (parent is CustomizeXPanel && ((CustomizeXPanel)parent).BaseID == "pnlGridViewCell")
                {
                    return (CustomizeXPanel)parent;
                }
                parent = parent.Parent;
            }
            while (parent != null);
            return null;
        }

        /// <summary>
        /// Width left for tiles after the gaps between columns; intItemIndex -1 ignores tile
        /// padding, any other value also subtracts that pooled tile's horizontal padding.
        /// </summary>
        public double FntRetrieveFullWidth(double dblWidth, int intItemIndex)
        {
            return (dblWidth 
                - (intItemIndex == -1 ? 0 :  lyRecycle[intItemIndex].Layout.Padding.HorizontalThickness ) 
                - (ColumnSpacing * (MaxColumns - 1)) );
        }

        /// <summary>
        /// Matches on the tile's View rather than its wrapper Layout; returns null when no pooled
        /// tile has it.
        /// </summary>
        public CustomizeXGridViewLayout FntRetrieveLayout(View lvContainer)
        {
            if (lyRecycle.Where(m => m.View == lvContainer).Count() > 0)
            {
                return lyRecycle.Where(m => m.View == lvContainer).ToList()[0];
            }
            return null;
        }
        /// <summary>
        /// Visits bound tile views in source order; a view is added when it is an enabled, visible
        /// CustomizeXTextBox not under a hidden parent, and container views add their own focusable
        /// controls.
        /// </summary>
        public override ObservableCollection<View> FntFindFocusableControl()
        {
            ObservableCollection<View> outC = new ObservableCollection<View>();
            foreach (View item in SortedChildren)
            {
                if (item.IsEnabled && item.IsVisible && item.FntHaveParentHide() == false && item is CustomizeXTextBox)
                {
                    outC.Add(item);
                }
                if (item is InterContainerControl)
                {
                    foreach (View item2 in (item as InterContainerControl).FntFindFocusableControl())
                    {
                        outC.Add(item2);
                    }
                }
            }
            return outC;
        }

        /// <summary>
        /// Reads the column from the row selected last; null when there is no source or nothing is
        /// selected.
        /// </summary>
        public object SelectedItem(string varColName)
        {
            if (ItemSourceJSon == null || SelectedLayoutIndex.Count == 0)
            {
                return null;
            }
            return ((JValue)ItemSourceJSon[SelectedLayoutIndex[SelectedLayoutIndex.Count - 1]][varColName]).Value;
        }

    }
}
