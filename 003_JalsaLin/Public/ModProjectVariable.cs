/*
 * Shared static state for the app: the cached login and root pages, the per-platform launch
 * targets set by SubInitialGlobalVariable, and two module flags.
 */
using JalsaLin.Pages;
using Newtonsoft.Json.Linq;

namespace JalsaLin.Public
{
    public static class ModProjectVariable
    {
        #region General Form
        public static JalsaLin.Pages.FrmRoot frmRootLoad;
        public static JalsaLin.Pages.FrmLogin frmLoginLoad;
        #endregion

        #region General Variable
        public static string[] varEmailAppInstallName;
        public static string varFBAppInstallName = "";
        public static string varMapsDirectionLink = "";
        #endregion

        #region Module Variable
        public static bool blnIsSkipLicense = false;
        public static bool blnIsSec = false;
        #endregion
    }
}
