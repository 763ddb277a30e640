/*
 * Builds a three-step password reset page on one shared root stack: an email step that requests a
 * code, a six-box code step that checks it, and a new-password step that saves it. Only the email
 * step is visible at first. Each step's button awaits ModLibPublic.FntGeneralRetrieveData and,
 * after a success message and a short delay, hides its own panel and shows the next one, found by
 * BaseID on the root panel. The email step keeps the call's result in jUserData, and the verify
 * and confirm steps read the user ID from its first row, so they depend on the email step having
 * succeeded. Errors thrown by any step are shown as warning messages.
 */
using JalsaLin.Public;
using TorroTec.CustomControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using TorroTec.Public;
using PeldaVia.Public;
using PeldaVia.Class;
using PeldaVia.Interface;

namespace JalsaLin.Pages
{
    public class frmForgotPassword : CustomizeXContentPage
    {// RequestEmail
        //Verify VerificationCode
        //Update new Password
        ObservableCollection<JArray> jUserData = new ObservableCollection<JArray>();
        /// <summary>
        /// Root stack that holds the email, code and password panels in that order and serves as
        /// the page content. Handlers find controls from other steps through it by BaseID:
        /// btnRetry, pnlContent, pnlPassword, pnlEmail and txtEmail.
        /// </summary>
        CustomizeXPanel pnlForgotPassword = new CustomizeXPanel();
        public frmForgotPassword()
        {
            // The order matters. The email panel is added first and is the only one left visible,
            // and the next two builders append hidden panels to the same root.
            FntRequestEmail();
            FntInsertCode();
            FntConfirmPassword();
        }

        public CustomizeXPanel FntRequestEmail()
        {
            
            CustomizeXButton btnRetrieve = new CustomizeXButton() { Text = "Retrieve Password", BaseID = "btnRetrieve", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.Dark, VerticalOptions = LayoutOptions.End };
            var pnlEmail = ModProjectPublic.FntGenerateGroupPanel("Email Address:", new List<View>() { ModProjectPublic.FntGenerateStandardTextBox(FontAwesome.FAEnvelope, "Please enter your email address", "charEmail", "txtEmail"), btnRetrieve }, "pnlEmail", "SearchProperty");
            // The lambda captures the email group panel, so the handler can read txtEmail from it
            // and hide it once a code is sent.
            btnRetrieve.Clicked += (s, e) => BtnRetrieve_Clicked(s, e,pnlEmail);
            pnlForgotPassword.Children.Add(pnlEmail);
            // Content is set to the root instance here, and the later steps are appended to that
            // same instance, so they appear on the page without being assigned again.
            this.Content = pnlForgotPassword;
            this.Title = "Forget Your Password?";
            return pnlForgotPassword;
        }

        public CustomizeXPanel FntInsertCode()
        {
            CustomizeXButton btnVerify = new CustomizeXButton() { Text = "Verify", BaseID = "btnVerify", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.Dark };
            CustomizeXButton btnBack = new CustomizeXButton() { Text = "Back", BaseID = "btnBack", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.Dark };
            // Resend starts disabled. It is enabled only 10 seconds after a successful email
            // request, and again 15 seconds after each successful resend.
            CustomizeXButton btnRetry = new CustomizeXButton() { Text = "Resend Code to Email", BaseID = "btnRetry", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.Dark, IsEnabled=false };
            // Six one-character numeric boxes, one per code digit. MaxLength 1 keeps a single
            // digit in each box, and the TextChanged handlers move focus after each digit.
            CustomizeXTextBox txtCode1 = new CustomizeXTextBox() { BaseID = "txtCode1", WidthRequest = 30, FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };
            txtCode1.MaxLength = 1;
            CustomizeXTextBox txtCode2 = new CustomizeXTextBox() { BaseID = "txtCode2", WidthRequest = 30, FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };
            txtCode2.MaxLength = 1;
            CustomizeXTextBox txtCode3 = new CustomizeXTextBox() { BaseID = "txtCode3", WidthRequest = 30, FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };
            txtCode3.MaxLength = 1;
            CustomizeXTextBox txtCode4 = new CustomizeXTextBox() { BaseID = "txtCode4", WidthRequest = 30, FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };
            txtCode4.MaxLength = 1;
            CustomizeXTextBox txtCode5 = new CustomizeXTextBox() { BaseID = "txtCode5", WidthRequest = 30, FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };
            txtCode5.MaxLength = 1;
            CustomizeXTextBox txtCode6 = new CustomizeXTextBox() { BaseID = "txtCode6", WidthRequest = 30, FontSize = 24, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center };
            txtCode6.MaxLength = 1;
            // Hidden label that gathers the six digits under the field name varResetPasswordToken.
            // It sits inside the group panel that is passed to the verify call.
            CustomizeXLabel lblCode = new CustomizeXLabel() { DatabaseFieldName = "varResetPasswordToken", BaseID = "lblCode", IsVisible=false };
            CustomizeXPanel pnlVerificationCode = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.CenterAndExpand };
            pnlVerificationCode.Children.Add(txtCode1);
            pnlVerificationCode.Children.Add(txtCode2);
            pnlVerificationCode.Children.Add(txtCode3);
            pnlVerificationCode.Children.Add(txtCode4);
            pnlVerificationCode.Children.Add(txtCode5);
            pnlVerificationCode.Children.Add(txtCode6);
            // The group panel gets the ID pnlContent, which is how the email step finds and
            // reveals it.
            var pnl = ModProjectPublic.FntGenerateGroupPanel("Verification Code:", new List<View>() { pnlVerificationCode, lblCode, btnVerify, btnBack, btnRetry }, "pnlContent", "SearchProperty");
            txtCode1.TextChanged += (s, e) => txtCode1_TextChanged(s, e, pnl);
            txtCode2.TextChanged += (s, e) => txtCode2_TextChanged(s, e, pnl);
            txtCode3.TextChanged += (s, e) => txtCode3_TextChanged(s, e, pnl);
            txtCode4.TextChanged += (s, e) => txtCode4_TextChanged(s, e, pnl);
            txtCode5.TextChanged += (s, e) => txtCode5_TextChanged(s, e, pnl);
            txtCode6.TextChanged += (s, e) => txtCode6_TextChanged(s, e, pnl);
            btnVerify.Clicked += (s, e) => BtnVerify_Clicked(s, e, pnl);
            // Focus clears the box, so a retyped digit replaces the old one. Because of MaxLength
            // 1, a filled box would otherwise accept no new input.
            txtCode1.Focused += (s, e) => txtCode1_Focused(s, e, pnl);
            txtCode2.Focused += (s, e) => txtCode2_Focused(s, e, pnl);
            txtCode3.Focused += (s, e) => txtCode3_Focused(s, e, pnl);
            txtCode4.Focused += (s, e) => txtCode4_Focused(s, e, pnl);
            txtCode5.Focused += (s, e) => txtCode5_Focused(s, e, pnl);
            txtCode6.Focused += (s, e) => txtCode6_Focused(s, e, pnl);
            btnBack.Clicked += (s, e) => BtnBack_Clicked(s, e, pnl);
            // Resend is given the root panel rather than the code panel, because txtEmail lives in
            // the email step.
            btnRetry.Clicked += (s,e)=> BtnRetry_Clicked(s, e, pnlForgotPassword);
            // Stays hidden until the email step succeeds.
            pnl.IsVisible = false;
            pnlForgotPassword.Children.Add(pnl);
            return pnl;
        }



        public CustomizeXPanel FntConfirmPassword()
        {
            CustomizeXButton btnConfirm = new CustomizeXButton() { Text = "Confirm", BaseID = "btnConfirm", TabSkip = true, Theme = ModLibVariable.EnmThemeOption.Dark };
            // The group panel gets the ID pnlPassword, which the verify step uses to reveal this
            // step.
            var pnl=ModProjectPublic.FntGenerateGroupPanel("Enter your new password:", new List<View> { ModProjectPublic.FntGenerateStandardTextBox(FontAwesome.FAKey, "New password", "charPassword", "txtPassword"), 
                ModProjectPublic.FntGenerateStandardTextBox(FontAwesome.FAKey, "Confirm password", "", "txtNewPassword"),btnConfirm }, "pnlPassword", "InsertUpdate");
            (pnl.FntFindControlByID("txtPassword") as CustomizeXTextBox).IsPassword = true;
            (pnl.FntFindControlByID("txtNewPassword") as CustomizeXTextBox).IsPassword = true;
            // The server function and class names are passed into the handler as arguments.
            btnConfirm.Clicked += (s, e) => BtnConfirm_Clicked(s, e, pnl, "SubResetPasswordUpdateSelect", "MeteorGeneral.clsMasUser");
            pnl.IsVisible = false;
            pnlForgotPassword.Children.Add(pnl);
            return pnlForgotPassword;
        }

        /// <summary>
        /// Joins the six boxes in order, so 4, 0, 7, 1, 9, 2 becomes "407192", stores the result in
        /// the hidden lblCode and returns that label. A null or empty box adds nothing to the
        /// concatenation, so a partial entry gives a shorter string.
        /// </summary>
        public CustomizeXLabel SubCodeGenerate(CustomizeXPanel pnl)
        {
            string varCode1 = (pnl.FntFindControlByID("txtCode1") as CustomizeXTextBox).Text;
            string varCode2 = (pnl.FntFindControlByID("txtCode2") as CustomizeXTextBox).Text;
            string varCode3 = (pnl.FntFindControlByID("txtCode3") as CustomizeXTextBox).Text;
            string varCode4 = (pnl.FntFindControlByID("txtCode4") as CustomizeXTextBox).Text;
            string varCode5 = (pnl.FntFindControlByID("txtCode5") as CustomizeXTextBox).Text;
            string varCode6 = (pnl.FntFindControlByID("txtCode6") as CustomizeXTextBox).Text;
            var lblCode = pnl.FntFindControlByID("lblCode") as CustomizeXLabel;
            lblCode.FillControlValue = varCode1 + varCode2 + varCode3 + varCode4 + varCode5 + varCode6;
            return lblCode;
        }

        /// <summary>
        /// Requests a code for the typed email, keeps the returned rows in jUserData, and then
        /// swaps to the code step.
        /// </summary>
        async void BtnRetrieve_Clicked(object sender, EventArgs e,CustomizeXPanel pnl)
        {//只要輸入email進去之後就會換頁
            var btnRetrieve = sender as CustomizeXButton;
            var varInputEmail = (pnl.FntFindControlByID("txtEmail") as CustomizeXTextBox).Text;
            var btnRetry = pnlForgotPassword.FntFindControlByID("btnRetry") as CustomizeXButton;
            // Temporary panel that carries the email in a label with the field name charEmail,
            // under the InsertUpdate table name. It is passed together with the email group panel
            // as the layouts for the call.
            var pnlEmail = new CustomizeXPanel() { JsonPostDataTableName = "InsertUpdate", Children = { new CustomizeXLabel() { FillControlValue=varInputEmail,DatabaseFieldName="charEmail"} } };
            try
            {
                // Both buttons are disabled during the call, so the request cannot be sent twice
                // at once. btnRetry becomes enabled again only when the success path reaches its
                // 10-second wait.
                btnRetry.IsEnabled = false;
                btnRetrieve.IsEnabled = false;
                // The returned arrays replace jUserData. The field list asks for intUserID and
                // charEmail, and intUserID is what the later steps read.
                jUserData = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.NonQuery, new ObservableCollection<string> { varInputEmail },
                    new ObservableCollection<string>() { "InsertUpdate" },
                    new ObservableCollection<string> { "intUserID,charEmail" },
                    new ObservableCollection<string>() { null }, new ObservableCollection<string>() { "SubForgotMobilePassword" }, new ObservableCollection<string>() { "MeteorGeneral.clsMasUser" },
                    new ObservableCollection<string>() {null }, new ObservableCollection<string> { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 },
                    new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnl,pnlEmail } },
                    new ObservableCollection<InterListing[]>() { null });
                MessageControl.SubSetMessage("Success", "Verification code has been sent to your email.",ModLibVariable.EnmMessageType.Success, true);
                // The 2-second pause lets the success message show before the panels swap.
                await Task.Delay(2000);
                pnl.IsVisible = false;
                (pnlForgotPassword.FntFindControlByID("pnlContent") as CustomizeXPanel).IsVisible = true;
                // Resend is held off for 10 seconds after the code step appears.
                await Task.Delay(10000);
                btnRetry.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // The exception text is shown as it is, and no panel changes, so the user stays on
                // the email step.
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
            finally
            {
                // On success this runs after both waits, so Retrieve returns about 12 seconds
                // after the call. After a failure it returns at once.
                btnRetrieve.IsEnabled = true;
            }
        }


        /// <summary>
        /// Sends the user ID and the code label's Text as one comma-joined value. On success it
        /// hides the code step and shows the password step.
        /// </summary>
        async void BtnVerify_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            var verifyCode = SubCodeGenerate(pnl);
            var btnRetry = pnl.FntFindControlByID("btnRetry");
            try
            {
                // For example, user ID 42 with label Text "407192" sends "42,407192". If jUserData
                // is still empty, the index throws before the call starts.
                await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.NonQuery, new ObservableCollection<string> { jUserData[0][0]["intUserID"].ToString()+ ","+ verifyCode.Text },
                    new ObservableCollection<string>() { "InsertUpdate" },new ObservableCollection<string> { null },new ObservableCollection<string>() { null },                              
                    new ObservableCollection<string>() {"SubMobileCodeVerification" }, new ObservableCollection<string>() { "MeteorGeneral.clsMasUser" },
                    new ObservableCollection<string>() {null }, new ObservableCollection<string> { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 },
                    new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnl } },
                    new ObservableCollection<InterListing[]>() { null });
                MessageControl.SubSetMessage("Success", "Verification successful!", ModLibVariable.EnmMessageType.Success, true);
                await Task.Delay(2000);
                // pnl here is the code group panel, the one captured when the Verify handler was
                // wired.
                pnl.IsVisible = false;
                (pnlForgotPassword.FntFindControlByID("pnlPassword") as CustomizeXPanel).IsVisible = true;
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }


        }

        /// <summary>
        /// Returns to the email step without clearing the entered digits or jUserData.
        /// </summary>
        void BtnBack_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            pnl.IsVisible = false;
            (pnlForgotPassword.FntFindControlByID("pnlEmail") as CustomizeXPanel).IsVisible=true;
        }

        /// <summary>
        /// Resends a code for the current text of the root panel's txtEmail. The result is
        /// discarded, so jUserData keeps the rows from the last Retrieve.
        /// </summary>
        async void BtnRetry_Clicked(object sender, EventArgs e,CustomizeXPanel pnl)
        {
            var btnRetry = sender as CustomizeXButton;
            var varInputEmail = (pnl.FntFindControlByID("txtEmail") as CustomizeXTextBox).Text;
            try
            {
                // Disabled during the call and for 15 seconds after a success. Only the success
                // path enables it again.
                btnRetry.IsEnabled = false;
                await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.NonQuery, new ObservableCollection<string> { varInputEmail },
                    new ObservableCollection<string>() { "InsertUpdate" },
                    new ObservableCollection<string> { "intUserID" },
                    new ObservableCollection<string>() { null }, new ObservableCollection<string>() { "SubForgotMobilePassword" }, new ObservableCollection<string>() { "MeteorGeneral.clsMasUser" },
                    new ObservableCollection<string>() {null }, new ObservableCollection<string> { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { 0 }, new ObservableCollection<int>() { 0 },
                    new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnl } },
                    new ObservableCollection<InterListing[]>() { null });
                MessageControl.SubSetMessage("Success", "A new verification code has been sent to your email.", ModLibVariable.EnmMessageType.Success, true);
                await Task.Delay(15000);
                btnRetry.IsEnabled = true;
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }


        /// <summary>
        /// Saves the new password when both boxes match exactly, then returns the app to the login
        /// page.
        /// </summary>
        async void BtnConfirm_Clicked(object sender, EventArgs e, CustomizeXPanel pnl,string varFunction,string varClass)
        {//RESET PASSWORD ------------------------------------------------------------------------ RESET PASSWORD
            var password = (pnl.FntFindControlByID("txtPassword") as CustomizeXTextBox).Text;
            var newPassword = (pnl.FntFindControlByID("txtNewPassword") as CustomizeXTextBox).Text;
            try
            {
                // The hidden user ID label is removed and added again on every click, so pnl holds
                // one copy with the current intUserID. That copy travels with pnl into the call
                // under the field name intUserIDChangePassword.
                pnl.Children.Remove(pnl.FntFindControlByID("lblUserIDChangePassword"));
                pnl.Children.Add(new CustomizeXLabel() { BaseID = "lblUserIDChangePassword", DatabaseFieldName = "intUserIDChangePassword", IsVisible = false, FillControlValue = jUserData[0][0]["intUserID"].ToString() });
                // C# string == is an ordinal, case-sensitive comparison. It runs after the label
                // refresh, so a mismatch still leaves the refreshed label in place.
                if (password==newPassword)
                {
                    // This call passes the Confirm action type, where the other calls pass 0.
                    await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.NonQuery, new ObservableCollection<string> { "True" },
                        new ObservableCollection<string>() { "InsertUpdate" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null },
                        new ObservableCollection<string>() { varFunction }, new ObservableCollection<string>() { varClass }, new ObservableCollection<string> {null }, new ObservableCollection<string> { null }, new ObservableCollection<int> { (int)EnmChangeActionType.Confirm }, new ObservableCollection<string> { null }, new ObservableCollection<int>() {0 }, new ObservableCollection<int>() {0 },
                        new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnl } },
                        new ObservableCollection<InterListing[]>() { null });
                    MessageControl.SubSetMessage("Success", "Password has been changed. Now you can login with your new password.", ModLibVariable.EnmMessageType.Success, true);
                    await Task.Delay(3000);
                    // Replacing MainPage puts a new NavigationPage around the login page at the
                    // root, so this page is no longer in the navigation stack.
                    Application.Current.MainPage = new NavigationPage(ModProjectVariable.frmLoginLoad);
                }
                else
                {
                    // On a mismatch nothing is sent, and the user can edit either box and press
                    // Confirm again.
                    MessageControl.SubSetMessage("Warning", "Password not match.", ModLibVariable.EnmMessageType.Warning, true);
                }

            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Each focus handler clears only its own box, which it finds by BaseID in the code panel.
        /// </summary>
        void txtCode1_Focused(object sender, FocusEventArgs e,CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode1") as CustomizeXTextBox).Text = "";
        }
        void txtCode2_Focused(object sender, FocusEventArgs e,CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode2") as CustomizeXTextBox).Text = "";
        }
        void txtCode3_Focused(object sender, FocusEventArgs e,CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode3") as CustomizeXTextBox).Text = "";
        }
        void txtCode4_Focused(object sender, FocusEventArgs e,CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode4") as CustomizeXTextBox).Text = "";
        }
        void txtCode5_Focused(object sender, FocusEventArgs e,CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode5") as CustomizeXTextBox).Text = "";
        }
        void txtCode6_Focused(object sender, FocusEventArgs e,CustomizeXPanel pnl)
        {
            (pnl.FntFindControlByID("txtCode6") as CustomizeXTextBox).Text = "";
        }

        /// <summary>
        /// A lone "." is cleared. Clearing raises TextChanged again with an empty string, which
        /// takes the same branch and returns, so the loop stops. Any other character moves focus on
        /// to the next control.
        /// </summary>
        void txtCode1_TextChanged(object sender, TextChangedEventArgs e,CustomizeXPanel pnl)
        {
            if ((sender as CustomizeXTextBox).Text == "." || (sender as CustomizeXTextBox).Text == "")
            {
                (sender as CustomizeXTextBox).Text = "";
                return;
            }
            (sender as CustomizeXTextBox).SubSelectNextControl();

        }
        /// <summary>
        /// Follows the same clearing rule as the first box, and a digit moves focus on.
        /// </summary>
        void txtCode2_TextChanged(object sender, TextChangedEventArgs e,CustomizeXPanel pnl)
        {
            if ((sender as CustomizeXTextBox).Text == "." || (sender as CustomizeXTextBox).Text == "")
            {
                (sender as CustomizeXTextBox).Text = "";
                return;
            }
            (sender as CustomizeXTextBox).SubSelectNextControl();
        }

        /// <summary>
        /// Follows the same clearing rule, and a digit moves focus on.
        /// </summary>
        void txtCode3_TextChanged(object sender, TextChangedEventArgs e,CustomizeXPanel pnl)
        {
            if ((sender as CustomizeXTextBox).Text == "." || (sender as CustomizeXTextBox).Text == "")
            {
                (sender as CustomizeXTextBox).Text = "";
                return;
            }
            (sender as CustomizeXTextBox).SubSelectNextControl();
        }
        /// <summary>
        /// Follows the same clearing rule, and a digit moves focus on.
        /// </summary>
        void txtCode4_TextChanged(object sender, TextChangedEventArgs e,CustomizeXPanel pnl)
        {
            if ((sender as CustomizeXTextBox).Text == "." || (sender as CustomizeXTextBox).Text == "")
            {
                (sender as CustomizeXTextBox).Text = "";
                return;
            }
            (sender as CustomizeXTextBox).SubSelectNextControl();
        }

        /// <summary>
        /// Follows the same clearing rule, and a digit moves focus on.
        /// </summary>
        void txtCode5_TextChanged(object sender, TextChangedEventArgs e,CustomizeXPanel pnl)
        {
            if ((sender as CustomizeXTextBox).Text == "." || (sender as CustomizeXTextBox).Text == "")
            {
                (sender as CustomizeXTextBox).Text = "";
                return;
            }
            (sender as CustomizeXTextBox).SubSelectNextControl();
        }

        /// <summary>
        /// Last box: it follows the same clearing rule but does not move focus, so focus stays here
        /// after the sixth digit.
        /// </summary>
        void txtCode6_TextChanged(object sender, TextChangedEventArgs e,CustomizeXPanel pnl)
        {
            if ((sender as CustomizeXTextBox).Text == "." || (sender as CustomizeXTextBox).Text == "")
            {
                (sender as CustomizeXTextBox).Text = "";
                return;
            }
        }
    }
}
