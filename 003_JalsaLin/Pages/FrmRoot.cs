/*
 * Hosts the app's master-detail shell: the side menu page is the master, and a navigation page
 * wrapping the dashboard starts as the detail. Selecting a menu item goes to SubNavigateTo, and
 * tapping the menu header goes to FrmMenu_NavigateToUserProfile; each swaps the detail page and
 * closes the drawer. Logout and Exit are handed to whatever page is currently on top of the detail
 * stack.
 */
using System;
using Xamarin.Forms;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using JalsaLin.Public;

namespace JalsaLin.Pages
{
    public class FrmRoot : CustomizeXMasterDetailPage
    {
        #region Declaration
        private FrmSideMenu frmMenu;
        /// <summary>
        /// Built once in the constructor and reused, so the profile page and its navigation stack
        /// persist between visits instead of being rebuilt.
        /// </summary>
        public NavigationPage frmUserProfile;
        #endregion

        #region Construktor
        public FrmRoot ()
        {
            frmMenu = new FrmSideMenu ();

            frmUserProfile = new NavigationPage (new FrmUserProfile ()) {
                BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                BarTextColor = ModGenVariable.MeteorColor.PrimaryText
            };

            NavigationPage.SetHasNavigationBar (this, false);

            Title = "Root Page";
            IsGestureEnabled = true;
            // Shows the menu beside the detail in landscape; in portrait it is a drawer opened by
            // swipe or through IsPresented.
            MasterBehavior = MasterBehavior.SplitOnLandscape;

            frmMenu.Menu.ItemSelected += (sender, e) => SubNavigateTo (e.SelectedItem as SideMenuItem);

            frmMenu.NavigateToUserProfile += FrmMenu_NavigateToUserProfile;

            Master = frmMenu;
            Detail = new NavigationPage (new FrmDashboard ()) {
                BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                BarTextColor = ModGenVariable.MeteorColor.PrimaryText
            };
        }
        #endregion

        #region Override Function
        protected override void OnAppearing ()
        {
            base.OnAppearing ();

            // Clearing the selection lets the same menu entry be picked again, since ItemSelected
            // only fires when the selection changes.
            frmMenu.Menu.SelectedItem = null;
        }
        #endregion

        #region Additional Function
        protected virtual void SubNavigateTo (SideMenuItem menu)
        {
            if (menu != null) {
                // Logout and Exit are matched by title before TargetType is checked, so the Logout
                // entry's FrmLogin target is never instantiated here.
                if (menu.Title == "Logout") {
                    if (((NavigationPage)Detail).CurrentPage is CustomizeXContentPage) {
                        ((CustomizeXContentPage)((NavigationPage)Detail).CurrentPage).SubLogout (ModProjectVariable.frmLoginLoad);
                    }

                    frmMenu.Menu.SelectedItem = null;
                } else if (menu.Title == "Exit") {
                    if (((NavigationPage)Detail).CurrentPage is CustomizeXContentPage) {
                        ((CustomizeXContentPage)((NavigationPage)Detail).CurrentPage).SubExiApp ();
                    }

                    frmMenu.Menu.SelectedItem = null;
                } else if (menu.TargetType != null) {
                    // Argument is passed as the constructor argument array; e.g. a null Argument
                    // picks a parameterless constructor, while an Argument of {5} needs a
                    // constructor taking one int.
                    Page varPageGo = (Page)Activator.CreateInstance (menu.TargetType, menu.Argument);

                    // Wrapping the page in a fresh NavigationPage discards the previous detail's
                    // back stack.
                    Detail = new NavigationPage (varPageGo) {
                        BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                        BarTextColor = ModGenVariable.MeteorColor.PrimaryText
                    };
                }
            }

            // Runs on every path, including a null selection, so the drawer closes whenever this
            // handler fires.
            IsPresented = false;
        }

        protected virtual void FrmMenu_NavigateToUserProfile (object sender, EventArgs e)
        {
            Detail = frmUserProfile;
            frmMenu.Menu.SelectedItem = null;
            IsPresented = false;
        }

        private void Menu_ItemSelected (object sender, SelectedItemChangedEventArgs e)
        {
            SubNavigateTo (e.SelectedItem as SideMenuItem);
        }
        #endregion
    }
}
