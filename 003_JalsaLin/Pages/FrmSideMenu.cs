/*
 * Builds the side menu page: a grouped ListView whose header shows the user's avatar and name, and
 * whose groups and items come from FntGenerateMenuListData. The ListView is exposed through Menu
 * so the root page can listen for selections, and NavigateToUserProfile is raised when the header
 * is tapped. The public add, remove and lookup methods all cast Menu.ItemsSource to
 * List<SideMenuGroup>, so they expect the ListView built by FntGenerateMenuListView. Group edits
 * reassign ItemsSource so the ListView notices them, because a plain List raises no change
 * notifications.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;
using ImageCircle.Forms.Plugin.Abstractions;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using JalsaLin.Public;

namespace JalsaLin.Pages
{
    public class FrmSideMenu : CustomizeXContentPage
    {
        #region Declaration
        /// <summary>
        /// Kept as a field so the Appeared handler can refresh the name after the header has been
        /// built.
        /// </summary>
        private CustomizeXLabel lblUserNm;
        #endregion

        #region Properties
        /// <summary>
        /// Assigned in the constructor; FrmRoot subscribes to its ItemSelected event and clears its
        /// SelectedItem.
        /// </summary>
        public ListView Menu { get; set; }
        #endregion

        #region Event
        /// <summary>
        /// Starts with an empty handler, so raising it from the header tap works even with no
        /// subscribers.
        /// </summary>
        public event EventHandler NavigateToUserProfile = (sender, e) => { };
        #endregion

        #region Construktor
        public FrmSideMenu ()
        {
            NavigationPage.SetHasNavigationBar (this, false);

            Title = "Menu";
            Icon = "menu.png";
            NavigationPage.SetHasBackButton (this, true);

            PopAsyncWhenBackButtonPressed = false;
            BackgroundColor = Color.Transparent;

            // Must run before the role filtering below, which reads the groups from
            // Menu.ItemsSource.
            Menu = FntGenerateMenuListView ();

            #region To remove menu based on UserRole
            // For non-admin users, removes the Demo entry from the first group; this relies on
            // that group holding an item whose TargetType is frmDemo.
            if (!ModLibVariable.IsAdmin) {
                SideMenuGroup varSmaGroup = ((List<SideMenuGroup>)Menu.ItemsSource)[0];
                SideMenuItem varTempSmiItem = (from m in varSmaGroup where m.TargetType == typeof(frmDemo) select m).ToList () [0];

                varSmaGroup.Remove (varTempSmiItem);
            }
            #endregion

            var layout = new CustomizeXPanel {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            layout.Children.Add (Menu);

            Content = layout;

            // The header label is refreshed each time the page appears, which picks up a user name
            // that has changed since construction.
            Appeared += FrmSideMenu_Appeared;
        }
        #endregion

        #region Event Function
        void FrmSideMenu_Appeared (object sender, EventArgs e)
        {
            if (lblUserNm != null) {
                // Reads the varUserNm column of the first UserInfo row.
                lblUserNm.Text = (string)ModLibVariable.UserInfo [0] ["varUserNm"];
            }
        }
        #endregion

        #region Additional Function
        /// <summary>
        /// Adds an item to the named group unless some group already holds an item with the same
        /// title, compared without case. The group name match also ignores case; if no group
        /// matches, the item is silently dropped. An intInsertIndex of -1 appends; any other value
        /// is the position within the group, e.g. 0 puts the item first.
        /// </summary>
        public void SubAddMenu (SideMenuItem miAdd, string varGroupNm, int intInsertIndex = -1)
        {
            try {
                if (!FntIsMenuExist (miAdd.Title)) {
                    List<SideMenuGroup> varNewGroupMenuList = Menu.ItemsSource as List<SideMenuGroup>;

                    #region Fix - Sometimes not detect the changes such as when add new items that cross the screen, the 
                    // scrolling would stop, hence it is better to set the ItemsSource to null first
                    Device.OnPlatform (iOS: () => {
                        // Only iOS detaches and reattaches the source around the edit; on other
                        // platforms the group's own ObservableCollection notifications update the
                        // list.
                        Menu.ItemsSource = null;
                    }, Android: null, WinPhone: null, Default: null);
                    #endregion

                    int intNewGroupIndex = -1;

                    // Scans every group without breaking, so when several titles match, the last
                    // match sets the index.
                    foreach (SideMenuGroup varItem in varNewGroupMenuList) {
                        if (varItem.Title.ToLower () == varGroupNm.ToLower ()) {
                            intNewGroupIndex = varNewGroupMenuList.IndexOf (varItem);
                        }
                    }

                    if (intNewGroupIndex >= 0) {
                        if (intInsertIndex == -1) {
                            varNewGroupMenuList [intNewGroupIndex].Add (miAdd);
                        } else {
                            varNewGroupMenuList [intNewGroupIndex].Insert (intInsertIndex, miAdd);
                        }
                    }

                    #region Set ItemSource back
                    Device.OnPlatform (iOS: () => {
                        // Reassigning the same list after the group edit makes iOS rebuild the
                        // rows.
                        Menu.ItemsSource = varNewGroupMenuList;
                    }, Android: null, WinPhone: null, Default: null);
                    #endregion
                }
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Adds a group unless one with exactly the same title exists, compared with case; -1
        /// appends, and any other value is the index in the group list.
        /// </summary>
        public void SubAddGroup (SideMenuGroup mgAdd, int intInsertIndex = -1)
        {
            try {
                if (!FntIsGroupExist (mgAdd.Title)) {
                    // The local reference keeps the list reachable while ItemsSource is set to
                    // null, and the same object is reassigned after the edit.
                    List<SideMenuGroup> varNewGroupMenuList = Menu.ItemsSource as List<SideMenuGroup>;

                    #region Fix - Sometimes not detect the changes such as when add new items that cross the screen, the 
                    // scrolling would stop, hence it is better to set the ItemsSource to null first
                    Menu.ItemsSource = null;
                    #endregion

                    if (intInsertIndex == -1) {
                        varNewGroupMenuList.Add (mgAdd);
                    } else {
                        varNewGroupMenuList.Insert (intInsertIndex, mgAdd);
                    }

                    #region Set ItemSource back
                    // Reassigning forces the ListView to reread the groups, since
                    // List<SideMenuGroup> does not report additions.
                    Menu.ItemsSource = varNewGroupMenuList;
                    #endregion
                }
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Removes the first group whose title matches exactly; unknown titles are ignored because
        /// the existence check runs first.
        /// </summary>
        public void SubRemoveGroup (string varTitle)
        {
            try {
                if (FntIsGroupExist (varTitle)) {
                    List<SideMenuGroup> varNewGroupMenuList = Menu.ItemsSource as List<SideMenuGroup>;

                    #region Fix - Sometimes not detect the changes such as when add new items that cross the screen, the 
                    // scrolling would stop, hence it is better to set the ItemsSource to null first
                    Menu.ItemsSource = null;
                    #endregion

                    // FntIsGroupExist uses the same exact comparison on the same list, so this
                    // query always finds at least one group.
                    SideMenuGroup varRemove = (from s in varNewGroupMenuList where s.Title == varTitle select s).ToList () [0];

                    varNewGroupMenuList.Remove (varRemove);

                    #region Set ItemSource back
                    Menu.ItemsSource = varNewGroupMenuList;
                    #endregion
                }
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// True when FntFindGroup finds a group with this exact, case-sensitive title.
        /// </summary>
        public bool FntIsGroupExist (string varGroupNm)
        {
            bool blnReturn = true;

            var result = FntFindGroup (varGroupNm);

            if (result == null) {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// True when FntFindMenu finds an item with this title in any group, ignoring case.
        /// </summary>
        public bool FntIsMenuExist (string varMenuNm)
        {
            bool blnReturn = true;

            var result = FntFindMenu (varMenuNm);

            if (result == null) {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// Returns the first group whose Title equals the name exactly, or null if none does.
        /// </summary>
        public SideMenuGroup FntFindGroup (string varGroupNm)
        {
            SideMenuGroup smReturn = null;
            List<SideMenuGroup> varSourceList = Menu.ItemsSource as List<SideMenuGroup>;

            foreach (SideMenuGroup varItem in varSourceList) {
                if (varItem.Title == varGroupNm) {
                    smReturn = varItem;

                    break;
                }
            }

            return smReturn;
        }

        /// <summary>
        /// Walks the groups in order and the items within each group, returning the first item
        /// whose title matches without case, or null.
        /// </summary>
        public SideMenuItem FntFindMenu (string varMenuNm)
        {
            List<SideMenuGroup> varSourceList = Menu.ItemsSource as List<SideMenuGroup>;

            foreach (SideMenuGroup varItem in varSourceList) {
                foreach (SideMenuItem varChild in varItem) {
                    if (varChild.Title.ToLower () == varMenuNm.ToLower ()) {
                        return varChild;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Generates the menu header.
        /// </summary>
        /// <returns>The menu header.</returns>
        protected virtual View FntGenerateMenuHeader ()
        {
            // Five columns: a 10-unit margin, a 70-unit avatar column, a 5-unit gap, a star column
            // that gives the name the rest of the width, and a 10-unit margin.
            Grid gdNew = new Grid () { BackgroundColor = ModGenPub.MeteorColor.WindowBackground };

            gdNew.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (10) });
            gdNew.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (70) });
            gdNew.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (5) });
            gdNew.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
            gdNew.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (10) });

            // The first row is platform-dependent top padding, which is why the avatar and name
            // are placed in row 1.
            Device.OnPlatform (iOS: () => {
                gdNew.RowDefinitions.Add (new RowDefinition { Height = new GridLength (20) });
            }, Android: () => {
                double dblHeight = 0;
                // The OS version string is parsed as an integer; e.g. "21" or higher adds 25,
                // making the top row 30 units, while a lower value leaves it at 5.
                if (int.Parse (DependencyService.Get<InterDevice> ().GetOSVersion ()) >= 21) {
                    dblHeight = 25;
                }

                gdNew.RowDefinitions.Add (new RowDefinition { Height = new GridLength (5 + dblHeight) });
            }, WinPhone: null, Default: null);

            // Row holding the 70-unit avatar and the name, followed by 5 units of bottom padding.
            gdNew.RowDefinitions.Add (new RowDefinition { Height = new GridLength (70) });
            gdNew.RowDefinitions.Add (new RowDefinition { Height = new GridLength (5) });

            var imgHeader = new CustomizeXPictureBox {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill,
                Source = "bg_fade.png"
            };

            // The initial name comes from the same varUserNm value that the Appeared handler later
            // refreshes.
            lblUserNm = new CustomizeXLabel {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = (string)ModLibVariable.UserInfo [0] ["varUserNm"],
                Theme = ModLibVariable.EnmThemeOption.MENU_HEADER
            };

            var imgUser = new CircleImage {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                WidthRequest = 70,
                HeightRequest = 70,
                Source = "avatar.png"
            };

            // The background image spans every column and row so it sits behind the avatar and
            // name, which are added after it and draw on top.
            Grid.SetColumnSpan (imgHeader, gdNew.ColumnDefinitions.Count);
            Grid.SetRowSpan (imgHeader, gdNew.RowDefinitions.Count);
            gdNew.Children.Add (imgHeader);
            // The avatar goes in column 1, row 1, and the name in column 3 of the same row.
            gdNew.Children.Add (imgUser, 1, 1);
            gdNew.Children.Add (lblUserNm, 3, 1);
            var tapUserProfile = new TapGestureRecognizer ();
            // A tap anywhere on the header raises NavigateToUserProfile with this page as sender;
            // FrmRoot handles it by showing the profile page.
            tapUserProfile.Tapped += (sender, e) => NavigateToUserProfile (this, e);
            gdNew.GestureRecognizers.Add (tapUserProfile);

            return gdNew;
        }

        /// <summary>
        /// Generates the menu view.
        /// </summary>
        /// <returns>The menu view.</returns>
        protected virtual ListView FntGenerateMenuListView ()
        {
            // The header is generated inside this initializer, so lblUserNm is set by the time the
            // constructor continues; GroupDisplayBinding and the group template both read
            // SideMenuGroup.Title.
            ListView varNewMenuList = new ListView {
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = Color.Transparent,
                Header = FntGenerateMenuHeader (),
                GroupDisplayBinding = new Binding ("Title"),
                ItemsSource = FntGenerateMenuListData (),
                GroupHeaderTemplate = new DataTemplate (FntGenerateMenuGroupTemplate),
                ItemTemplate = new DataTemplate (FntGenerateMenuItemTemplate),

                IsGroupingEnabled = true,
                HasUnevenRows = true
            };

            return varNewMenuList;
        }

        /// <summary>
        /// Generates the menu group template.
        /// </summary>
        /// <returns>The menu group template.</returns>
        protected virtual ViewCell FntGenerateMenuGroupTemplate ()
        {
            CustomizeXLabel lblTitle = new CustomizeXLabel {
                VerticalOptions = LayoutOptions.Center,
                TextColor = ModGenPub.MeteorColor.PrimaryDark,
                Theme = ModLibVariable.EnmThemeOption.MENU_HEADER
            };
            // Group header cells get the SideMenuGroup as their binding context, so this binds to
            // the group's Title.
            lblTitle.SetBinding (Label.TextProperty, "Title");

            var layout = new CustomizeXPanel {
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.MENU_GROUP
            };
            layout.Children.Add (lblTitle);

            return new ViewCell {
                View = layout
            };
        }

        /// <summary>
        /// Generates the menu item template.
        /// </summary>
        /// <returns>The menu item template.</returns>
        protected virtual ViewCell FntGenerateMenuItemTemplate ()
        {
            CustomizeXLabel icon = new CustomizeXLabel {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = ModGenPub.MeteorColor.GrayDark,
                FontFamily = FontAwesome.FontFamily,
                WidthRequest = 30,
                FontSize = 20,
                Theme = ModLibVariable.EnmThemeOption.MENU_ITEM
            };

            var lblTitle = new CustomizeXLabel {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.MENU_ITEM_TEXT,
            };

            // IconSource holds a FontAwesome glyph shown as text, so the icon is a label using
            // that font family and coloured per item through IconColor.
            icon.SetBinding (Label.TextProperty, "IconSource");
            icon.SetBinding (Label.TextColorProperty, "IconColor");

            lblTitle.SetBinding (Label.TextProperty, "Title");

            var layout = new CustomizeXPanel {
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.MENU_ITEM_LAYOUT
            };
            layout.Children.Add (icon);
            layout.Children.Add (lblTitle);

            return new ViewCell {
                View = layout
            };
        }


        /// <summary>
        /// Generates the menu list data, Update side menu group / menu item description name here
        /// </summary>
        /// <returns>The menu list data.</returns>
        protected virtual List<SideMenuGroup> FntGenerateMenuListData ()
        {
            List<SideMenuGroup> varMenu = new List<SideMenuGroup> ();

            // A single group; each entry's TargetType is the page FrmRoot creates on selection,
            // except Logout, which FrmRoot handles by its title. The constructor's admin filtering
            // looks up the Demo entry by its frmDemo target.
            var varMisc = new SideMenuGroup ("Miscellaneous") {
                new SideMenuItem {
                    Title = "About",
                    IconSource = FontAwesome.FAUsers,
                    TargetType = typeof (frmAboutUs),
                    IconColor = ModGenPub.MeteorColor.GrayDark,
                },
                new SideMenuItem {
                    Title = "Company Profile",
                    IconSource = FontAwesome.FABuilding,
                    TargetType = typeof (frmCompanyProfile),
                    IconColor = ModGenPub.MeteorColor.GrayDark,
                },
                new SideMenuItem {
                    Title = "Demo",
                    IconSource = FontAwesome.FABuilding,
                    TargetType = typeof (frmDemo),
                    IconColor = ModGenPub.MeteorColor.GrayDark,
                },
                new SideMenuItem {
                    Title = "Settings",
                    IconSource = FontAwesome.FAGears,
                    TargetType = typeof (FrmSetting),
                    IconColor = ModGenPub.MeteorColor.GrayDark,
                },
                new SideMenuItem {
                    Title = "Logout",
                    IconSource = FontAwesome.FASignOut,
                    TargetType = typeof (FrmLogin),
                    IconColor = ModGenPub.MeteorColor.Danger,
                },
            };

            varMenu.Add (varMisc);

            return varMenu;
        }
        #endregion
    }
}
