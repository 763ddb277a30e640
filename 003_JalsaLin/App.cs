/*
 * Picks the app's first page. It fills the global variables, creates the login page once from the
 * type the caller passes, and opens the root page or the login page depending on whether a user ID
 * is already stored.
 */
using JalsaLin.Pages;
using JalsaLin.Public;
using TorroTec.Public;
using PeldaVia.Public;
using Xamarin.Forms;

namespace JalsaLin
{
    public class App : Xamarin.Forms.Application
    {
        public static bool IsUserLoggedIn { get; set; }

        public App(System.Type frmLoginType)
        {
            ModProjectPublic.SubInitialGlobalVariable();
            // An existing login page is reused. The passed type must derive from FrmLogin or the
            // cast throws.
            if (ModProjectVariable.frmLoginLoad == null)
                ModProjectVariable.frmLoginLoad = (FrmLogin)System.Activator.CreateInstance(frmLoginType);

            IsUserLoggedIn = ModLibVariable.charUserID != "";

            if (IsUserLoggedIn)
            {
                // The root page is wrapped in a themed navigation bar; the login page gets a plain
                // one.
                Application.Current.MainPage = new NavigationPage(ModProjectVariable.frmRootLoad)
                { BarBackgroundColor = ModGenVariable.MeteorColor.Primary, BarTextColor = ModGenVariable.MeteorColor.PrimaryText };
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(ModProjectVariable.frmLoginLoad);
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
