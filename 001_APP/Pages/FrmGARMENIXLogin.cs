/*
 * Login page built on the shared login form in validate-login mode. After the base success
 * handling finishes, it loads the GST group list into ModGARMENIXVariable.GSTGroup.
 */
using JalsaLin.Pages;
using TorroTec.Public;
using PeldaVia.Public;
using IxroNix.Public;
using IxroNix.Transaction;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorroTec.CustomControl;

namespace IxroNix.Pages
{
    public class frmGARMENIXLogin : FrmLogin
    {
        public frmGARMENIXLogin() : base(PeldaVia.Public.ModLibVariable.EnmLoginMethod.ValidateLogin) { }
        public async override Task SubLoginSuccess()
        {
            await base.SubLoginSuccess();
            // Awaited after the base step, so the GST load starts only once base success handling
            // is done.
            await ModGARMENIXPublic.SubRetrieveGSTGroupData(this);
        }

        public override Task SubAppearScreen()
        {
            return base.SubAppearScreen();
        }
    }
}
