/*
 * Implements a tab control made of a horizontally scrolling row of header buttons and a body panel
 * that holds each page's view, all driven by the TabPages observable collection. Adding pages
 * inserts their header buttons at matching positions and wires their clicks. Removing or clearing
 * pages takes the buttons and views away and repairs the selected index. Every change of
 * selection, whether from a click, a swipe, a public move method or the first appearance of the
 * host page, goes through SubSwitchTab, which hides the current page and then shows the new one. A
 * page's view joins the body only the first time it is selected, and that is also the only time
 * its first control may be focused.
 */
using TorroTec.CustomControl;
using PeldaVia.Interface;
using PeldaVia.Public;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    public class CustomizeXTabControl : CustomizeXPanel, InterTabControl
    {
        /// <summary>
        /// Index into TabPages of the selected page; -1 means no page is selected, which
        /// SelectedTabPage reports as null and the first-appearance handler in OnParentSet checks
        /// for.
        /// </summary>
        int intTabIndex = -1;
        bool blnFocusContolWhenAppering = true;
        /// <summary>
        /// The four header button colours are applied only when a button is added or when a tab is
        /// selected or deselected, so changing them later leaves existing buttons unchanged until
        /// the next switch.
        /// </summary>
        private Color clrTabHeaderButtonTextColor;
        private Color clrTabHeaderButtonBackgroundColor;
        private Color clrTabHeaderButtonSelectedTextColor;
        private Color clrTabHeaderButtonSelectedBackgroundColor;

        public Rectangle HeaderBounds
        {
            get { return pnlTabHeaderContainer.Bounds; }
        }

        public bool FocusContolWhenAppering
        {
            get { return blnFocusContolWhenAppering; }
            set { blnFocusContolWhenAppering = value; }
        }

        public event ModLibVariable.TabPageChangedEvenHandler TabPageChanged
        {
            add { EventTabPageChanged += value; }
            remove { EventTabPageChanged -= value; }
        }

        public Color TabHeaderBackgroundColor
        {
            get { return pnlTabHeader.BackgroundColor; }
            set { pnlTabHeader.BackgroundColor = value; }
        }
        public Color TabBodyBackgroundColor
        {
            get { return pnlTabBody.BackgroundColor; }
            set { pnlTabBody.BackgroundColor = value; }
        }
        public Color TabHeaderButtonBackgroundColor
        {
            get { return clrTabHeaderButtonBackgroundColor; }
            set { clrTabHeaderButtonBackgroundColor = value; }
        }
        public Color TabHeaderButtonSelectedBackgroundColor
        {
            get { return clrTabHeaderButtonSelectedBackgroundColor; }
            set { clrTabHeaderButtonSelectedBackgroundColor = value; }
        }
        public Color TabHeaderButtonTextColor
        {
            get { return clrTabHeaderButtonTextColor; }
            set { clrTabHeaderButtonTextColor = value; }
        }
        public Color TabHeaderButtonSelectedTextColor
        {
            get { return clrTabHeaderButtonSelectedTextColor; }
            set { clrTabHeaderButtonSelectedTextColor = value; }
        }
        public ObservableCollection<Public.CustomizeXTabPagesCollection> TabPages
        {
            get { return lstTabPages; }
            set { lstTabPages = value; }
        }
        /// <summary>
        /// Hides or shows both the header container and its scroll view; the getter reads only the
        /// container.
        /// </summary>
        public bool IsShowTabHeader
        {
            get { return pnlTabHeaderContainer.IsVisible; }
            set
            {
                pnlTabHeaderContainer.IsVisible = value;
                svTabHeader.IsVisible = value;
            }
        }
        public Public.CustomizeXTabPagesCollection SelectedTabPage
        {
            get
            {
                if (intTabIndex >= 0)
                {
                    return TabPages[intTabIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        private event ModLibVariable.TabPageChangedEvenHandler EventTabPageChanged;
        private CustomizeXPanel pnlTabHeaderContainer = new CustomizeXPanel()
        {
            Theme = ModLibVariable.EnmThemeOption.custom05Second,
        };
        private CustomizeXPanel pnlTabHeader = new CustomizeXPanel()
        {
            VerticalOptions = LayoutOptions.Start,
            Orientation = StackOrientation.Horizontal,
            BaseID = "pnlTabHeader",
            Spacing = 0,
        };
        private CustomizeXPanel pnlTabBody = new CustomizeXPanel()
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            BaseID = "pnlTabBody",
            Spacing = 1,
        };
        private ObservableCollection<Public.CustomizeXTabPagesCollection> lstTabPages = new ObservableCollection<Public.CustomizeXTabPagesCollection>();
        /// <summary>
        /// Scrolls pnlTabHeader horizontally so a long row of buttons stays reachable;
        /// SubSwitchToTab scrolls it to centre the selected button.
        /// </summary>
        private CustomizeXScrollView svTabHeader;
        /// <summary>
        /// Holds the collection whose changes are handled; it is the list present at construction,
        /// and the subscription is made once in the constructor.
        /// </summary>
        INotifyCollectionChanged nccTabpages;

        public CustomizeXTabControl()
        {
            nccTabpages = this.TabPages;
            nccTabpages.CollectionChanged += NccTabpages_CollectionChanged;

            Spacing = -1;
            Orientation = StackOrientation.Vertical;
            BaseID = "tctTabControl";

            svTabHeader = new CustomizeXScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = pnlTabHeader
            };
            pnlTabHeaderContainer.Children.Add(svTabHeader);
            base.Children.Add(pnlTabHeaderContainer);
            base.Children.Add(pnlTabBody);
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // a swipe must cover 100 units on iOS, 300 on Android and 0 on Windows Phone.
            pnlTabBody.SwipeLeftRightDistance = Device.OnPlatform<int>(100, 300, 0);
            pnlTabBody.SwipeUpDowntDistance = Device.OnPlatform<int>(100, 300, 0);
            // Left and down swipes move to the next tab, and right and up swipes move to the
            // previous one, each only if the selected page's SwipeBehaviour allows that axis.
            pnlTabBody.SwipeLeft += PnlTabBody_SwipeLeft;
            pnlTabBody.SwipeRight += PnlTabBody_SwipeRight;
            pnlTabBody.SwipeUp += PnlTabBody_SwipeUp;
            pnlTabBody.SwipeDown += PnlTabBody_SwipeDown;

        }

        /// <summary>
        /// Selects the first tab once the enclosing page has appeared, but only for the chain of a
        /// CustomizeXRelativeLayout inside a CustomizeXContentPage; the handlers are attached as
        /// each parent is set, so the page is found even if the layout joins it later.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (this.Parent is CustomizeXRelativeLayout)
            {
                (this.Parent as CustomizeXRelativeLayout).ParentSet += (object s, EventArgs e) =>
                {
                    if ((s as CustomizeXRelativeLayout).Parent is CustomizeXContentPage)
                    {
                        ((s as CustomizeXRelativeLayout).Parent as CustomizeXContentPage).Appeared += (object s2, EventArgs e2) =>
                        {
                            if (intTabIndex == -1 && TabPages.Count > 0)
                            {
                                // From index -1 a step of 1 lands on index 0, the first page; the
                                // check keeps an earlier selection from being moved.
                                SubSwitchTab(1);
                            }
                        };
                    }
                };
            }
        }

        /// <summary>
        /// Keeps the header row and the body panel in step with TabPages, and repairs intTabIndex
        /// so it still points at the same page after the list shifts.
        /// </summary>
        private void NccTabpages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new button gets the unselected colours and is placed at its collection
                    // index, so the header order matches TabPages; the page's view is not added
                    // here but on its first selection.
                    foreach (Public.CustomizeXTabPagesCollection cls in e.NewItems)
                    {
                        ((CustomizeXButton)cls.TabHeaderButton).BackgroundColor = TabHeaderButtonBackgroundColor;
                        ((CustomizeXButton)cls.TabHeaderButton).TextColor = TabHeaderButtonTextColor;
                        pnlTabHeader.Children.Insert(TabPages.IndexOf(cls), (CustomizeXButton)cls.TabHeaderButton);
                        ((CustomizeXButton)cls.TabHeaderButton).Clicked += (object s, EventArgs eb) =>
                        {
                            // The index is looked up at click time, so it stays right after later
                            // inserts or removals; the relative step makes SubSwitchToTab land
                            // exactly on the clicked page, and clicking the selected tab does
                            // nothing.
                            if (lstTabPages.IndexOf(cls) - intTabIndex != 0)
                            {
                                SubSwitchTab(lstTabPages.IndexOf(cls) - intTabIndex);
                            }
                        };
                    }
                    // An insertion at or before the selection pushes it right: with index 2
                    // selected and one page inserted at 1, the selection becomes 3. With no
                    // selection, -1 stays as it is because insertion indices start at 0.
                    if (e.NewStartingIndex <= intTabIndex)
                    {
                        intTabIndex += e.NewItems.Count;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Public.CustomizeXTabPagesCollection cls in e.OldItems)
                    {
                        pnlTabHeader.Children.Remove((CustomizeXButton)cls.TabHeaderButton);
                        pnlTabBody.Children.Remove(cls.View);
                    }
                    // Removing pages before the selection shifts it left by the number removed.
                    if (e.OldStartingIndex < intTabIndex)
                    {
                        intTabIndex -= e.OldItems.Count;
                    }
                    else if (e.OldStartingIndex == intTabIndex)
                    {
                        // Setting -1 first makes SubRemoveCurrentTab skip the page already removed
                        // and turns the step into an absolute target, min(old index, Count-1). For
                        // three pages with the last one selected and removed, min(2, 1) + 1 = 2
                        // takes -1 to 1, the new last page; otherwise the page that moved into the
                        // removed slot is selected.
                        intTabIndex = -1;
                        if (TabPages.Count > 0)
                        {
                            SubSwitchTab(Math.Min(e.OldStartingIndex, TabPages.Count - 1) + 1);
                        }
                    }
                    break;
                // A Reset, as raised by Clear on the collection, empties both panels and leaves
                // nothing selected.
                case NotifyCollectionChangedAction.Reset:
                    pnlTabHeader.Children.Clear();
                    pnlTabBody.Children.Clear();
                    intTabIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// With no selected page the null-conditional comparisons are false, so swipes do nothing
        /// until a tab is chosen.
        /// </summary>
        private void PnlTabBody_SwipeUp(object sender, EventArgs e)
        {
            if (SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.UpDown
                || SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.LeftRightUpDown)
            {
                SubSwitchTab(-1);
            }
        }

        private void PnlTabBody_SwipeRight(object sender, EventArgs e)
        {
            if (SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.LeftRight
                || SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.LeftRightUpDown)
            {
                SubSwitchTab(-1);
            }
        }

        private void PnlTabBody_SwipeDown(object sender, EventArgs e)
        {
            if (SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.UpDown
                || SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.LeftRightUpDown)
            {
                SubSwitchTab(1);
            }
        }

        private void PnlTabBody_SwipeLeft(object sender, EventArgs e)
        {
            if (SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.LeftRight
                || SelectedTabPage?.SwipeBehaviour == ModLibVariable.EnmTabControlSwipeBehaviour.LeftRightUpDown)
            {
                SubSwitchTab(1);
            }
        }

        /// <summary>
        /// Selects the page whose View is vChange by passing its difference from the current index.
        /// If several pages hold that view, the last one wins; if none does, the first page is
        /// selected because intChangeTo stays 0.
        /// </summary>
        public void SubChangeTabTo(View vChange)
        {
            int intChangeTo = 0;
            foreach (Public.CustomizeXTabPagesCollection cls in lstTabPages)
            {
                if (cls.View == vChange)
                {
                    intChangeTo = lstTabPages.IndexOf(cls);
                }
            }
            SubSwitchTab(intChangeTo - intTabIndex);
        }

        /// <summary>
        /// Moves to the next tab, wrapping from the last to the first as SubSwitchToTab does.
        /// </summary>
        public void SubMoveNextTab()
        {
            try
            {
                SubSwitchTab(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves to the previous tab, wrapping from the first to the last.
        /// </summary>
        public void SubBackForwardTab()
        {
            try
            {
                SubSwitchTab(-1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Order matters: the current tab must be restyled and hidden while intTabIndex still names
        /// it, before SubSwitchToTab moves the index. A step of 0 hides and re-shows the same tab
        /// and still raises TabPageChanged.
        /// </summary>
        private void SubSwitchTab(int intMoveStep)
        {
            SubRemoveCurrentTab();
            SubSwitchToTab(intMoveStep);
        }

        /// <summary>
        /// Passes subscribers the previous page, or null when there was none, and the page now
        /// selected.
        /// </summary>
        private void SubInvokeTabPageChanged(int intPrevTabIndex)
        {
            //Invoke Event
            if (EventTabPageChanged != null)
            {
                EventTabPageChanged(this, new TabPageChangedEventArgs(intPrevTabIndex == -1 ? null : TabPages[intPrevTabIndex],
                TabPages[intTabIndex]));
            }
        }

        /// <summary>
        /// Returns the selected tab's button to the unselected colours at half opacity and hides
        /// its view; an index of -1 or one past the end of the list is ignored.
        /// </summary>
        private void SubRemoveCurrentTab()
        {
            if (intTabIndex < lstTabPages.Count && intTabIndex >= 0)
            {
                ((lstTabPages[intTabIndex].TabHeaderButton as CustomizeXButton)).TextColor = TabHeaderButtonTextColor;
                (lstTabPages[intTabIndex].TabHeaderButton as CustomizeXButton).BackgroundColor = TabHeaderButtonBackgroundColor;
                (lstTabPages[intTabIndex].TabHeaderButton as CustomizeXButton).Opacity = 0.5;
                lstTabPages[intTabIndex].View.IsVisible = false;
            }
        }

        /// <summary>
        /// Applies a relative step to intTabIndex and shows the resulting page; being async void,
        /// it returns to its caller at the first await, so the header scroll, the focusing and
        /// TabPageChanged run afterwards.
        /// </summary>
        private async void SubSwitchToTab(int intMoveStep)
        {
            int intPrevTabIndex = intTabIndex;
            intTabIndex += intMoveStep;
            // Overshooting wraps to the other end rather than by remainder: with 3 pages, index 2
            // plus 1 becomes 0 and index 0 minus 1 becomes 2, and any larger step past the end
            // also lands on 0.
            if (intTabIndex > lstTabPages.Count - 1)
            {
                intTabIndex = 0; //Back to First Tab
            }
            else if (intTabIndex < 0)
            {
                intTabIndex = lstTabPages.Count - 1; //Back to Last Tab
            }
            // Styling is posted to the main thread; the awaited task finishes once that work is
            // queued, not necessarily once it has run.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((lstTabPages[intTabIndex].TabHeaderButton as CustomizeXButton)).TextColor = TabHeaderButtonSelectedTextColor;
                    (lstTabPages[intTabIndex].TabHeaderButton as CustomizeXButton).BackgroundColor = TabHeaderButtonSelectedBackgroundColor;
                    (lstTabPages[intTabIndex].TabHeaderButton as CustomizeXButton).Opacity = 1;
                    lstTabPages[intTabIndex].View.IsVisible = true;
                });
            });

            bool blnIsJustAdd = false;
            // Page views join the body lazily on their first selection; blnIsJustAdd records this
            // so focusing happens only that first time.
            if (pnlTabBody.Children.IndexOf(lstTabPages[intTabIndex].View) == -1)
            {
                pnlTabBody.Children.Add(lstTabPages[intTabIndex].View);
                blnIsJustAdd = true;
            }

            // Centres the selected button in the header scroll view without animation, unless the
            // scroll view's TabIndex is -1.
            if (svTabHeader.TabIndex != -1)
            {
                await svTabHeader.ScrollToAsync((CustomizeXButton)lstTabPages[intTabIndex].TabHeaderButton, ScrollToPosition.Center, false);
            }

            if (blnIsJustAdd && FocusContolWhenAppering)
            {
                // The page's view is cast to InterContainerControl, so focusing on first show
                // relies on page views of that kind.
                ModLibPublic.SubFocusFirstControl((InterContainerControl)lstTabPages[intTabIndex].View);
            }

            // intPrevTabIndex was captured before the step, so subscribers receive both the page
            // left and the page shown.
            SubInvokeTabPageChanged(intPrevTabIndex);
            return;
        }
        /// <summary>
        /// Searches the pages in order for a control with a matching BaseID. A page view that
        /// matches is returned itself; otherwise container pages are searched through their own
        /// FntFindControlByID. The first hit wins, and null means there is no match.
        /// </summary>
        public View FntFindControlByID(String varBaseID)
        {
            View vwFound = null;
            foreach (Public.CustomizeXTabPagesCollection c in TabPages)
            {
                View vwPage = c.View;
                if (vwPage is InterBaseControl && (vwPage as InterBaseControl).BaseID == varBaseID)
                {
                    return vwPage;
                }
                else if (vwPage is InterContainerControl)
                {
                    vwFound = (vwPage as InterContainerControl).FntFindControlByID(varBaseID);
                    if (vwFound != null)
                    {
                        return vwFound;
                    }
                }
            }
            return vwFound;
        }
    }
}
