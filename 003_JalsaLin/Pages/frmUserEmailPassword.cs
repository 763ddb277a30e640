/*
 * Builds an email-and-password panel for a page the caller supplies, with a read-only group and a
 * hidden edit group that the buttons switch between. FntGenerateControl must run before any click:
 * it stores the page used for messages and cancellation, and wires the handlers with the outer
 * panel, where they look up child controls by ID. Saving checks the current password against
 * ModLibVariable.charPassword and the two new entries against each other. SubSavePassword then
 * sends the change to the service, runs an Insert_Query for "Login" on the local SQLite database
 * and swaps the main page for the login page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using TorroTec.Public;
using TorroTec.CustomControl;

namespace JalsaLin.Pages
{
    public class frmUserEmailPassword
    {
        /// <summary>
        /// FntGenerateControl replaces this default page with the caller's page, whose
        /// MessageControl and CancelToken the handlers then use.
        /// </summary>
        CustomizeXContentPage cpgUserEmailPassword = new CustomizeXContentPage();

        public frmUserEmailPassword()
        {

        }
        /// <summary>
        /// The IDs looked up here are the varBaseID values given in FntGenerateControl, so renaming
        /// one side breaks the lookup.
        /// </summary>
        protected virtual void BtnEdit_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            CustomizeXPanel pnlCurrEmail = (pnl.FntFindControlByID("pnlCurrEmail") as CustomizeXPanel);
            CustomizeXPanel pnlNewEmail = (pnl.FntFindControlByID("pnlNewEmail") as CustomizeXPanel);

            pnlCurrEmail.IsVisible = false;
            pnlNewEmail.IsVisible = true;
        }

        /// <summary>
        /// Only visibility is restored, so any text typed into the password boxes stays until the
        /// form is rebuilt.
        /// </summary>
        protected virtual void BtnCancel_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            CustomizeXPanel pnlCurrEmail = (pnl.FntFindControlByID("pnlCurrEmail") as CustomizeXPanel);
            CustomizeXPanel pnlNewEmail = (pnl.FntFindControlByID("pnlNewEmail") as CustomizeXPanel);

            pnlCurrEmail.IsVisible = true;
            pnlNewEmail.IsVisible = false;
        }

        /// <summary>
        /// The edit group is hidden before validation, so it closes even when a warning follows and
        /// the user must press Edit again.
        /// </summary>
        protected virtual void BtnSave_Clicked(object sender, EventArgs e, CustomizeXPanel pnl)
        {
            CustomizeXPanel pnlCurrEmail = (pnl.FntFindControlByID("pnlCurrEmail") as CustomizeXPanel);
            CustomizeXPanel pnlNewEmail = (pnl.FntFindControlByID("pnlNewEmail") as CustomizeXPanel);
            CustomizeXTextBox txtCurrPassword = (pnl.FntFindControlByID("txtCurrPassword") as CustomizeXTextBox);
            CustomizeXTextBox txtNewPassword = (pnl.FntFindControlByID("txtNewPassword") as CustomizeXTextBox);
            CustomizeXTextBox txtRepeatPassword = (pnl.FntFindControlByID("txtRepeatPassword") as CustomizeXTextBox);

            pnlCurrEmail.IsVisible = true;
            pnlNewEmail.IsVisible = false;
            // The checks run in order and only the first failure is reported. For example, with a
            // correct current password and "abc" against "abd", the user sees "Password not
            // match." and nothing is sent. Two empty new-password boxes count as matching.
            if (txtCurrPassword.Text != ModLibVariable.charPassword)
            {
                cpgUserEmailPassword.MessageControl.SubSetMessage("Warning", "Current password is incorrect.", ModLibVariable.EnmMessageType.Standard, true);
            }
            else if (txtNewPassword.Text != txtRepeatPassword.Text)
            {
                cpgUserEmailPassword.MessageControl.SubSetMessage("Warning", "Password not match.", ModLibVariable.EnmMessageType.Standard, true);
            }
            else
            {
                // The service function and class names are passed as strings so an overriding
                // class can target others through SubSavePassword.
                SubSavePassword(pnl, "SubForUserPasswordUpdate", "MeteorGeneral.clsMasUser");
            }
        }
        /// <summary>
        /// This method is async void, so BtnSave_Clicked does not wait for it. Its own catch is the
        /// only error handling for the save.
        /// </summary>
        public virtual async void SubSavePassword(CustomizeXPanel pnl, string varFunction, string varClass)
        {
            try
            {
                var txtNewPassword = (pnl.FntFindControlByID("txtNewPassword") as CustomizeXTextBox);

                // The user ID comes from the first row of ModLibVariable.UserInfo, so an empty
                // UserInfo throws here and goes to the catch.
                var pnlSearchProperty = new CustomizeXPanel()
                {
                    JsonPostDataTableName = "SearchProperty",
                    Children = {
					new CustomizeXLabel(){ DatabaseFieldName = "intUserID", FillControlValue = ModLibVariable.UserInfo[0]["intUserID"].ToString()},
					new CustomizeXLabel(){ DatabaseFieldName = "charPassword", FillControlValue = txtNewPassword.Text},
					}
                };
                // The same values also go as one comma-joined string. For user 42 and new password
                // "pw", that string is "42,pw,True". The call's result is not used.
                await ModLibPublic.FntGeneralRetrieveData(this.cpgUserEmailPassword, cpgUserEmailPassword.CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.ServiceLatestData, new ObservableCollection<String> { ModLibVariable.UserInfo[0]["intUserID"].ToString() + "," + txtNewPassword.Text + ",True" }, new ObservableCollection<string> { "SearchProperty" }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null }, new ObservableCollection<string> { varFunction }, new ObservableCollection<string> { varClass }, new ObservableCollection<string> { null }, new ObservableCollection<string> { null }, new ObservableCollection<int> { 3 }, new ObservableCollection<string> { null }, new ObservableCollection<int> { 0 }, new ObservableCollection<int> { 0 }, new ObservableCollection<Layout<View>[]> { new Layout<View>[]{ pnlSearchProperty } }, new ObservableCollection<PeldaVia.Interface.InterListing[]> { null });

                // This step is reached only if the service call did not throw. It runs an
                // Insert_Query against "Login" with no further values.
                ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Insert_Query, "Login", null, null, null, null, 0, 0);

                // The whole navigation stack is replaced by a new NavigationPage rooted at
                // frmLoginLoad, so after a successful change the user lands on the login page.
                Application.Current.MainPage = new NavigationPage(global::JalsaLin.Public.ModProjectVariable.frmLoginLoad);
            }
            catch (Exception ex)
            {
                // On any failure the local insert and the page switch are skipped, and the
                // exception message is shown on the stored page.
                cpgUserEmailPassword.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Standard, true);
            }
        }

        /// <summary>
        /// The returned panel is not added to cpg here; the caller must place it.
        /// </summary>
        public virtual CustomizeXPanel FntGenerateControl(CustomizeXContentPage cpg)
        {
            cpgUserEmailPassword = cpg;
            CustomizeXTextBox fldEmail = ModGenPub.FntBuildFormTextBox("Email Address", "varEmail", ModLibVariable.charUserID, TorroTec.Public.FontAwesome.FAEnvelope, "txtEmail", false);
            CustomizeXTextBox fldPassword = ModGenPub.FntBuildFormTextBox("Password", "varPassword", ModLibVariable.charPassword, TorroTec.Public.FontAwesome.FAKey, "txtPassword", false);
            CustomizeXTextBox fldCurrPassword = ModGenPub.FntBuildFormTextBox("Current Password", "varCurrPassword", ModLibVariable.charPassword, TorroTec.Public.FontAwesome.FAKey, "txtCurrPassword", true);
            CustomizeXTextBox fldNewPassword = ModGenPub.FntBuildFormTextBox("New Password", "varNewPassword", ModLibVariable.charPassword, TorroTec.Public.FontAwesome.FAKey, "txtNewPassword", true);
            CustomizeXTextBox fldRepeatPassword = ModGenPub.FntBuildFormTextBox("Re-Enter New Password", "varRepeatPassword", ModLibVariable.charPassword, TorroTec.Public.FontAwesome.FAKey, "txtRepeatPassword", true);
            CustomizeXButton btnEdit = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, "", "Edit", "btnEdit");
            CustomizeXButton btnCancel = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, "", "Cancel", "btnCancel");
            CustomizeXButton btnSave = ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, "", "Save", "btnSave");

            // "pnlCurrEmail" and "pnlNewEmail" are the IDs the click handlers search for.
            CustomizeXPanel pnlCurrEmail = ModGenPub.FntBuildGroupPanel("Email & Password", ModGenPub.FntBuildGroupBodyPanel(new List<View>{
                    ModGenPub.FntBuildFormGroup("Email", new List<View>{
                        fldEmail
                    }),
                    ModGenPub.FntBuildFormGroup("Password", new List<View>{
                        fldPassword
                    }),
                    btnEdit}), varBaseID: "pnlCurrEmail");

            CustomizeXPanel pnlNewEmail = ModGenPub.FntBuildGroupPanel("Edit Email & Password", ModGenPub.FntBuildGroupBodyPanel(new List<View>{
                    ModGenPub.FntBuildFormGroup("Current Password", new List<View>{
                        fldCurrPassword
                    }),
                    ModGenPub.FntBuildFormGroup("New Password", new List<View>{
                        fldNewPassword,
                        fldRepeatPassword
                    }),
                    new CustomizeXPanel(){Orientation=StackOrientation.Horizontal, VerticalOptions=LayoutOptions.End, Children={
                        btnCancel,
                        btnSave
                        }
                    }}), varBaseID: "pnlNewEmail");

            // Both groups sit in one outer panel so every handler can find all controls by ID
            // through it.
            CustomizeXPanel pnlfrmEmailPassword = new CustomizeXPanel()
            {
                BaseID = "pnlfrmEmailPassword",
                Children = {
				    pnlCurrEmail,
				    pnlNewEmail,
				}
            };
            // The display fields are disabled, so the values can only change through the edit
            // group.
            fldEmail.IsEnabled = false;
            fldPassword.IsEnabled = false;

            fldPassword.IsPassword = true;
            fldCurrPassword.IsPassword = true;
            fldNewPassword.IsPassword = true;
            fldRepeatPassword.IsPassword = true;
            btnEdit.VerticalOptions = LayoutOptions.End;
            btnCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnSave.HorizontalOptions = LayoutOptions.FillAndExpand;


            btnEdit.TabSkip = true;
            btnCancel.TabSkip = true;
            btnSave.TabSkip = true;
            btnEdit.Theme = ModLibVariable.EnmThemeOption.Link;
            btnCancel.Theme = ModLibVariable.EnmThemeOption.LinkDanger;
            btnSave.Theme = ModLibVariable.EnmThemeOption.LinkSuccess;
            // Starting hidden means only the read-only group shows until Edit is pressed.
            pnlNewEmail.IsVisible = false;

            // Each delegate captures pnlfrmEmailPassword and passes it to its handler alongside
            // the event arguments.
            btnEdit.Clicked += delegate (System.Object sender, System.EventArgs e)
            {
                BtnEdit_Clicked(sender, e, pnlfrmEmailPassword);
            };
            btnSave.Clicked += delegate (System.Object sender, System.EventArgs e)
            {
                BtnSave_Clicked(sender, e, pnlfrmEmailPassword);
            };
            btnCancel.Clicked += delegate (System.Object sender, System.EventArgs e)
            {
                BtnCancel_Clicked(sender, e, pnlfrmEmailPassword);
            };

            return pnlfrmEmailPassword;
        }
    }
}
