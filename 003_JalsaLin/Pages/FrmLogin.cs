using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using PeldaVia.Interface;
using PeldaVia.Public;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Class;
using JalsaLin.Public;

namespace JalsaLin.Pages
{
    /// <summary>
    /// Frm login.
    /// </summary>
    public class FrmLogin : CustomizeXContentPage {

        #region Property & Field

        private bool blnIsDemoLogin = false;
        private bool blnIsDeviceCheck = false;
        private bool blnGetServiceUrl = false;
        private bool blnRegisterVisible = false;   //Login need register
        private bool blnIsSkipLicense = false;     //Login have no license -> use cusotmized page for setting (SetValue)
        /// <summary>
        /// Upper bound for the container width; Content_SizeChanged clamps to it.
        /// </summary>
        private double dblContainerMaxWidth = 320;  //normal container max width [for ios special! if not container will be damage]

        private Action<object, EventArgs> acAppearringForRoot;

        /// <summary>Gets or sets the Service URL.</summary>
        /// <value>The Service URL.</value>
        public string ServiceUrl { get; set; }

        /// <summary>
        /// Protected so a derived page can supply its own register page before RegisterPage is
        /// first read.
        /// </summary>
        protected Page frmRegister;

        /// <summary>Gets or sets the user id text box.</summary>
        /// <value>The user id text box.</value>
        protected CustomizeXTextBox txtUserID;

        /// <summary>Gets or sets the password text box.</summary>
        /// <value>The password text box.</value>
        CustomizeXTextBox txtPassword;

        /// <summary>Gets or sets the Service combo box.</summary>
        /// <value>The Service combo box.</value>
        CustomizeXComboBox cmbServiceUrl;

        /// <summary>Gets or sets the Login Button.</summary>
        /// <value>The Login Button.</value>
        CustomizeXButton btnLogin;

        /// <summary>Gets or sets the Register Button.</summary>
        /// <value>The Register Button.</value>
        CustomizeXButton btnRegister;

        /// <summary>Gets or sets the Forgot Password Button.</summary>
        /// <value>The Forgot Password Button.</value>
        CustomizeXButton btnForgotPassword;

        /// <summary>Gets or sets the Retry Button.</summary>
        /// <value>The Retry Button.</value>
        CustomizeXButton btnRetry;

        /// <summary>Gets or sets the image picture box.</summary>
        /// <value>The image picture box.</value>
        CustomizeXPictureBox imgMainLogin;

        /// <summary>Gets or sets the Test.</summary>
        /// <value>The Test.</value>
        CustomizeXTextBox txtTest;

        /// <summary>Gets or sets the Test.</summary>
        /// <value>The Test.</value>
        CustomizeXDateTimePicker dtpTest;

        /// <summary>Gets or sets the Test.</summary>
        /// <value>The Test.</value>
        CustomizeXLabel lblTest;

        //Panel
        CustomizeXPanel pnlContainer;
        CustomizeXPanel pnlDeviceInfo;
        CustomizeXPanel pnlLoginPanel;

        /// <summary>Gets the register page.</summary>
        /// <value>The register page.</value>
        public virtual Page RegisterPage
        {
            get
            {
                // Created on first use and then reused for every push.
                if (frmRegister == null)
                {
                    frmRegister = new frmUserLoginRegister();
                }
                return frmRegister;
            }
        }

        /// <summary>Gets the attached container panel.</summary>
        /// <value>The container panel.</value>
        public CustomizeXPanel ContainerPanel
        {
            get
            {
                return pnlContainer;
            }
        }

        /// <summary>Gets or sets the appearing action for root.</summary>
        /// <value>The appearring action for root.</value>
        public Action<object, EventArgs> AppearingActionForRoot
        {
            get
            {
                return acAppearringForRoot;
            }
            set
            {
                acAppearringForRoot = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this login page skip license or not.</summary>
        /// <value><c>true</c> if skip license; otherwise, <c>false</c>.</value>
        public bool SkipLicense
        {
            get
            {
                return blnIsSkipLicense;
            }
            set
            {
                blnIsSkipLicense = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this login page needed registry page or not.</summary>
        /// <value><c>true</c> if register allowed; otherwise, <c>false</c>.</value>
        public bool AllowToRegister
        {
            get
            {
                return blnRegisterVisible;
            }
            set
            {
                blnRegisterVisible = value;
            }
        }

        /// <summary>Gets or sets the Login Method.</summary>
        /// <value>The Login Method.</value>
        public ModLibVariable.EnmLoginMethod LoginMethod { get; set; }
        #endregion

        #region Constructor

        public FrmLogin() : this(ModLibVariable.EnmLoginMethod.UserID) { }

        public FrmLogin(ModLibVariable.EnmLoginMethod enmLoginMethod)
        {
            LoginMethod = enmLoginMethod;
            txtUserID = new CustomizeXTextBox { Placeholder = "User ID", DatabaseFieldName = "charUserID" };
            txtPassword = new CustomizeXTextBox { Placeholder = "Password", DatabaseFieldName = "charPassword", IsPassword = true };
            cmbServiceUrl = new CustomizeXComboBox { DatabaseFieldName = "varWSUrl" };
            btnLogin = new CustomizeXButton { Text = "Login", Theme = ModLibVariable.EnmThemeOption.XBtnPrimary };
            btnRegister = new CustomizeXButton { Text = "Register", Theme = ModLibVariable.EnmThemeOption.Link, IsVisible = false };
            btnForgotPassword = new CustomizeXButton { Text = "Forgot Password", Theme = ModLibVariable.EnmThemeOption.Link, IsVisible = false };
            btnRetry = new CustomizeXButton { Text = "Retry", Theme = ModLibVariable.EnmThemeOption.XBtnDanger, IsVisible = false };
            imgMainLogin = new CustomizeXPictureBox { Source = ImageSource.FromFile("logo_200.png"), HorizontalOptions = LayoutOptions.CenterAndExpand };
            txtTest = new CustomizeXTextBox();
            dtpTest = new CustomizeXDateTimePicker();
            lblTest = new CustomizeXLabel();
            pnlContainer = new CustomizeXPanel { HorizontalOptions = LayoutOptions.CenterAndExpand };
            pnlDeviceInfo = new CustomizeXPanel { JsonPostDataTableName = "SearchProperty" };
            // A UserID login posts this panel as InsertUpdate and an Email login as
            // SearchProperty. This must match the table name that btnLogin_Clicked passes to
            // SubUserLogin.
            pnlLoginPanel = new CustomizeXPanel { JsonPostDataTableName = enmLoginMethod == ModLibVariable.EnmLoginMethod.UserID ? "InsertUpdate" : "SearchProperty", Padding = 20, Spacing = 10 };
            // Called last, after every control exists. Being virtual, an override runs before any
            // derived constructor body.
            SubInitProperties();
        }

        #endregion

        #region Sub Init Properites

        /// <summary>
        /// Subs the initialize properties.
        /// you can override this method for provide user to change
        /// for customised background in project
        /// </summary>
        public virtual void SubInitProperties()
        {
            Title = "Login";

            pnlContainer.SizeChanged += new System.EventHandler(Content_SizeChanged);
          
            btnLogin.Clicked += btnLogin_Clicked;
            btnRegister.Clicked += btnRegister_Clicked;
            btnForgotPassword.Clicked += BtnForgotPassword_Clicked;
            btnRetry.Clicked += BtnRetry_Clicked;

            txtTest.TextChanged += TxtTest_TextChanged;

            if (LoginMethod == ModLibVariable.EnmLoginMethod.Email)
            {
                txtUserID.Placeholder = "Email";
                txtUserID.DatabaseFieldName = "charEmail";
            }

            // Read only here, at construction, so setting SkipLicense afterwards does not add or
            // remove the device ID label. Register visibility is applied again in SubAppearScreen.
            if (!blnIsSkipLicense)
            {
                pnlDeviceInfo.Children.Add(new CustomizeXLabel()
                {
                    FillControlValue = ModLibPublic.FntRetrieveDeviceID(),
                    DatabaseFieldName  = "varDeviceID"
                });
            }

            if (blnRegisterVisible)
            {
                btnRegister.IsVisible = true;
                btnForgotPassword.IsVisible = true;
            }

            pnlLoginPanel.Children.AddRange(new List<View>
            {
                txtUserID, txtPassword, cmbServiceUrl, btnLogin, btnRegister, btnForgotPassword, btnRetry //must in sequence, diff from direct 
            });
            pnlContainer.Children.AddRange(new List<View>
            {
                new CustomizeXPanel
                {
                    Padding = new Thickness(20),
                    Children = 
                    {
                        imgMainLogin
                    }
                },
                pnlLoginPanel,
                pnlDeviceInfo               
            });
            Content = new CustomizeXScrollView() { Content = pnlContainer };
            SizeChanged += FrmLogin_SizeChanged;
            Focused += FrmLogin_Focused;
            ScreenOrientationChanged += FrmLogin_ScreenOrientationChanged;
        }

        #endregion

        #region Event Handler

        /// <summary>Handles the SizeChanged event of the Content control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Content_SizeChanged(object sender, EventArgs e)
        {
            double dblPctWidth = pnlContainer.Width;

            // Clamps the width: 400 becomes 320, while 300 stays 300.
            pnlContainer.WidthRequest = dblPctWidth > dblContainerMaxWidth ? dblContainerMaxWidth : dblPctWidth;
        }

        /// <summary>Handles the Clicked event of the btnForgotPassword control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void BtnForgotPassword_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The combo box value takes priority; the ServiceUrl property is used only when
                // the combo has no value.
                ModLibVariable.ServiceUrl = (string)cmbServiceUrl.FillControlValue ?? ServiceUrl;
                var Page = new frmForgotPassword();
                await Navigation.PushAsync(Page);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Handles the Clicked event of the btnRegister control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void btnRegister_Clicked(object sender, EventArgs e)
        {
            try
            {
                ModLibVariable.ServiceUrl = (string)cmbServiceUrl.FillControlValue ?? ServiceUrl;
                await Navigation.PushAsync(RegisterPage);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Handles the Clicked event of the btnRetry control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void BtnRetry_Clicked(object sender, EventArgs e)
        {
            try
            {
                await SubAppearScreen();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Handles the ScreenOrientationChanged event of the FrmLogin control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ScreenOrientationChangedEventArgs"/> instance containing the event data.</param>
        private void FrmLogin_ScreenOrientationChanged(object sender, ScreenOrientationChangedEventArgs e)
        {
        }

        /// <summary>Handles the TextChanged event of the TxtTest control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void TxtTest_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.dtpTest.DateTime = new DateTime(1984, 11, 29, 19, 20, 17);
        }

        /// <summary>Handles the Focused event of the FrmLogin control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void FrmLogin_Focused(object sender, FocusEventArgs e)
        {
        }

        /// <summary>Handles the SizeChanged event of the FrmLogin control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void FrmLogin_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps the login button in view when the page is resized, but only while a login
                // is possible and no request is running.
                if (btnLogin.IsEnabled && IsVisible && btnLogin.IsVisible && !CancelToken.IsRunning)
                {
                    if (!App.IsUserLoggedIn)
                    {
                        ((CustomizeXScrollView)(Content)).ScrollToAsync(btnLogin, ScrollToPosition.Start, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Handles the Clicked event of the btnLogin control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Inputs are locked so a second tap cannot start a parallel login. The finally
                // block unlocks them on success or failure and clears the demo flag, so a later
                // login goes back to the selected service URL.
                btnLogin.IsEnabled = false;
                btnRegister.IsEnabled = false;
                btnForgotPassword.IsEnabled = false;
                txtUserID.IsEnabled = false;
                txtPassword.IsEnabled = false;

                // The three choices must agree. UserID uses InsertUpdate,
                // SubUserByIDAndPasswordSelect and MeteorLibrary.clsUser. Email uses
                // SearchProperty, SubForEmailPwdLoginSelect and MeteorGeneral.clsMasUser.
                await SubUserLogin(LoginMethod == ModLibVariable.EnmLoginMethod.UserID ?
                    "InsertUpdate" : "SearchProperty",
                    LoginMethod == ModLibVariable.EnmLoginMethod.UserID ?
                    "SubUserByIDAndPasswordSelect" : "SubForEmailPwdLoginSelect",
                    LoginMethod == ModLibVariable.EnmLoginMethod.UserID ?
                    "MeteorLibrary.clsUser" : "MeteorGeneral.clsMasUser");
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
            finally
            {
                blnIsDemoLogin = false;
                btnLogin.IsEnabled = true;
                btnRegister.IsEnabled = true;
                btnForgotPassword.IsEnabled = true;
                txtUserID.IsEnabled = true;
                txtPassword.IsEnabled = true;
            }
        }
        #endregion

        #region Sub  & Fnt
        //for iOS demoist merchant auto login!
        /// <summary>Subs the demo login.</summary>
        public void SubDemoLogin()
        {
            // Clearing the device-check flag makes the next SubAppearScreen run the license calls
            // again. The demo flag makes SubUserLogin use the fixed service URL.
            blnIsDeviceCheck = false;
            blnIsDemoLogin = true;
            txtUserID.FillControlValue = "<DEMO_USER_ID>";
            txtPassword.FillControlValue = "<DEMO_PASSWORD>";
            SubReCreateCancelToken();
            // btnLogin_Clicked is async void, so this call returns at its first await without
            // waiting for the login.
            btnLogin_Clicked(btnLogin, null);
        }

        /// <summary>Subs the automatic login.</summary>
        public void SubAutoLogin(object charEmail, object charPassword)
        {
            // The values are cast to string in SubUserLogin; anything that is not a string throws
            // there and is reported as a warning.
            txtUserID.FillControlValue = charEmail;
            txtPassword.FillControlValue = charPassword;
            SubReCreateCancelToken();
            btnLogin_Clicked(btnLogin, null);
        }

        /// <summary>
        /// When the page is called.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                await SubAppearScreen();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
            finally
            {
                // Runs in finally, so the base call happens even when screen setup fails.
                base.OnAppearing();
            }
        }

        /// <summary>Subs the retrieve reference control (for Main Menu Retrive Control).</summary>
        private async Task SubRetrieveRefControl()
        {
            try
            {
                // A separate token, so cancelling the page's CancelToken does not stop this
                // request.
                clsCustomizeCTS _CancelToken = new clsCustomizeCTS();
                var varServiceURL_ = ServiceUrl;
                var varBehaviour_ = ModLibVariable.EnmRetrieveDataBehaviour.NoDialogBox;
                var strAny_ = new ObservableCollection<string>() { "true" };
                var strStoreProcedure_ = new ObservableCollection<string>() { "SearchProperty" };
                var strKeyAndValuePairs_ = new ObservableCollection<string>() { "varKeys,varValue" };
                // Each list holds one value per request, and all the lists must have the same
                // count, here one.
                var intQueryCondition_ = new ObservableCollection<string>() { null };
                var strFunctionName_ = new ObservableCollection<string>() { "SubSearchSelect" };
                var strClassName_ = new ObservableCollection<string>() { "MeteorGeneral.clsMasCtrl"};
                var strUserID_ = new ObservableCollection<string>() { ModLibVariable.charUserID };
                var strUserPassword_ = new ObservableCollection<string>() { ModLibVariable.charPassword };
                var intPageIndex_ = new ObservableCollection<int>() { 0 };
                var strOrderBy_ = new ObservableCollection<string>() { "%" };
                var intRetrieveTop_ = new ObservableCollection<int>() { 0 };
                var intListMaxItem_ = new ObservableCollection<int>() { 0 };

                var AllControls = new ObservableCollection<Layout<View>[]>() { null };


                var jRefControl = await ModLibPublic.FntGeneralRetrieveData(null, _CancelToken, varServiceURL_, varBehaviour_, strAny_, strStoreProcedure_, strKeyAndValuePairs_,
                    intQueryCondition_, strFunctionName_, strClassName_, strUserID_, strUserPassword_, intPageIndex_, strOrderBy_, intRetrieveTop_, intListMaxItem_,
                       AllControls);

                // Only the first result set is kept.
                ModLibVariable.RefControl = jRefControl[0];
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Subs the user login.</summary>
        /// <returns>Void Task.</returns>
        protected virtual async Task SubUserLogin( string varTableNameEntry, string varFunctionName, string varClassName)
        {
            try
            {
                //if its demo account doesn't need to provide select Service URL, its come directly to service URL; with no service listed, the setting url stays
                ModLibVariable.ServiceUrl = !blnIsDemoLogin ? (string)cmbServiceUrl.FillControlValue ?? ServiceUrl : "http://service.example/";
                //all user validation action function
                await ModGenPub.SubLoadAllInfo(varTableNameEntry, varFunctionName, varClassName, pnlLoginPanel, (string)txtUserID.FillControlValue, (string)txtPassword.FillControlValue, this);

                // Set only after SubLoadAllInfo returns; if it throws, the previous user ID and
                // password stay.
                ModLibVariable.charUserID = txtUserID.Text;
                ModLibVariable.charPassword = txtPassword.Text;
                //RefControl
                await SubRetrieveRefControl();


                //setting the complete status of the login
                App.IsUserLoggedIn = true;
                MessageControl.SubSetMessage("Welcome!", "Login Successfully", ModLibVariable.EnmMessageType.Notification, false);

                // Without UserInfo the existing frmRootLoad is left in place, and that is what
                // becomes MainPage below.
                if (ModLibVariable.UserInfo != null)
                {
                    ModProjectVariable.frmRootLoad = new FrmRoot();
                    ModProjectVariable.frmRootLoad.AppearingAction = AppearingActionForRoot;
                }

                //complete login and save local varible, then redirect to menu
                SubSaveLogin();

                // Runs before MainPage changes, so the theme is reset on the new root's detail
                // page before it shows.
                await SubLoginSuccess();

                // Reached only when every step above succeeded; any exception leaves the login
                // page showing.
                Application.Current.MainPage = ModProjectVariable.frmRootLoad;
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Called when [appear screen].</summary>
        /// <returns>Task.</returns>
        public virtual async Task SubAppearScreen()
        {
            try
            {
                // Each appearance marks the user as logged out and locks input until the service
                // checks finish. On success input is unlocked below; on failure only Retry is
                // shown.
                App.IsUserLoggedIn = false;
                btnRetry.IsVisible = false;

                if (blnRegisterVisible)
                {
                    btnRegister.IsVisible = true;
                    btnForgotPassword.IsVisible = true;
                }

                btnLogin.IsVisible = true;

                MessageControl.SubCloseMessage();
                //operator cannot click any button before loading the web service
                btnRegister.IsEnabled = false;
                btnForgotPassword.IsEnabled = false;
                btnLogin.IsEnabled = false;
                txtUserID.IsEnabled = false;
                txtPassword.IsEnabled = false;

                #region setting Url Validation ==================================================================================================================================

                //check the setting url is it null or not. if, assigned, no need to load the client's services's url
                if (!string.IsNullOrEmpty(ServiceUrl))
                {
                    ModLibVariable.ServiceUrl = ServiceUrl;
                }
                #endregion

                //user need active the backend plan
                //device checking
                if (blnIsSkipLicense)
                {
                    blnIsDeviceCheck = true;
                    // The service list is fetched at most once, because the flag is cleared
                    // afterwards.
                    if (blnGetServiceUrl)
                    {
                        //if we don't need the plan
                        var aa3 = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_CompanyWebServiceTbl", "", "", "", "", "");
                        ModLibVariable.Services = aa3[0];
                        cmbServiceUrl.ItemSourceJSon = aa3[0];
                        // With one service or none there is nothing to choose, so tabbing skips
                        // the combo box.
                        if (cmbServiceUrl.Items.Count <= 1)
                        {
                            cmbServiceUrl.TabSkip = true;
                        }
                        blnGetServiceUrl = false;
                        //set the visible of combo box to false
                        cmbServiceUrl.IsVisible = false;
                    }
                }
                else if (!blnIsDeviceCheck)
                {
                    // Three requests go out in one call: does the device exist, is it approved,
                    // and which company it belongs to. The results are read below by index 0, 1
                    // and 2, so this order must not change.
                    var strAny = new ObservableCollection<string>() { null, null, null };
                    var strStoreProcedure = new ObservableCollection<string>() { "ReturnValue", "ReturnValue", "SearchProperty" };
                    var strKeyAndValuePairs = new ObservableCollection<string>() { null, null, "intCompanyCode" };
                    var intQueryCondition = new ObservableCollection<string>() { null, null, null };
                    var strFunctionName = new ObservableCollection<string>() { "FntIsDeviceExists", "FntIsDeviceApproved", "SubByDeviceIDSelect" };
                    var strClassName = new ObservableCollection<string>() { "MeteorLibrary.clsDeviceLicense", "MeteorLibrary.clsDeviceLicense", "MeteorLibrary.clsDeviceLicense" };
                    var strUserID = new ObservableCollection<string>() { null, null, null };
                    var strUserPassword = new ObservableCollection<string>() { null, null, null };
                    var intPageIndex = new ObservableCollection<int>() { 0, 0, 0 };
                    var strOrderBy = new ObservableCollection<string>() { null, null, null };
                    var intRetrieveTop = new ObservableCollection<int>() { 0, 0, 0 };
                    var intListMaxItem = new ObservableCollection<int>() { 0, 0, 0 };
                    // All three requests take their parameters from pnlDeviceInfo, which holds the
                    // device ID label.
                    var AllControls = new ObservableCollection<Layout<View>[]>()
                    { new Layout<View>[]{ pnlDeviceInfo }, new Layout<View>[]{ pnlDeviceInfo}, new Layout<View>[]{ pnlDeviceInfo}};

                    var aa2 = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, ModLibVariable.GalrelioServiceUrl, ModLibVariable.EnmRetrieveDataBehaviour.NoDialogBox, strAny, strStoreProcedure,
                        strKeyAndValuePairs, intQueryCondition, strFunctionName, strClassName, strUserID, strUserPassword, intPageIndex, strOrderBy, intRetrieveTop, intListMaxItem, AllControls);

                    //device license not found!, so cancel the function
                    if (aa2[0].SelectToken("[?(@.objValue == true)]") == null)
                    {
                        // The flag passed is false when the device is unknown and true when it
                        // exists but is not approved. Either way the page replaces the app's root
                        // and setup stops.
                        Application.Current.MainPage = new frmRegisterDevice(false);
                        return;
                    }
                    //business license key not found
                    else if (aa2[1].SelectToken("[?(@.objValue == true)]") == null)
                    {
                        Application.Current.MainPage = new frmRegisterDevice(true);
                        return;
                    }
                    else //if license exist, get the customer settings
                    {
                        // The company code comes from the first row of the third result and is put
                        // into the filter text; a code of 12 gives "intCompanyCode = 12".
                        aa2 = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.GalrelioServiceUrl, this, CancelToken, false, "Adm_CompanyWebServiceTbl", $"intCompanyCode = {((JArray)aa2[2])[0]["intCompanyCode"]}", "", "", "", "");
                        ModLibVariable.Services = aa2[0];
                        cmbServiceUrl.ItemSourceJSon = aa2[0];
                        if (cmbServiceUrl.Items.Count <= 1)
                        {
                            cmbServiceUrl.TabSkip = true;
                        }
                        // Set only after every call succeeds, so later appearances skip the
                        // license calls, while a failure leaves the flag false for Retry.
                        blnIsDeviceCheck = true;
                    }
                }

                btnRegister.IsEnabled = true;
                btnForgotPassword.IsEnabled = true;
                btnLogin.IsEnabled = true;
                txtUserID.IsEnabled = true;
                txtPassword.IsEnabled = true;
                //if any record stored in the local SQLite DB, load the username & Password from the gotten from local
                if (ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Login").Count > 0)
                {
                    // A saved login is filled in and submitted automatically, so the user ID box
                    // is not focused.
                    FocusContolWhenAppering = false;
                    SubLoadLogin();
                }
                else //if not, focus to the username text box
                {
                    FocusContolWhenAppering = true;
                }
            }
            catch (Exception ex)
            {
                // On failure only Retry remains visible. The exception is rethrown so the caller
                // shows the message.
                btnRetry.IsVisible = true;
                btnRegister.IsVisible = false;
                btnForgotPassword.IsVisible = false;
                btnLogin.IsVisible = false;
                SubRaiseProgressChanged(new clsProgressState("", false), 100);
                throw ex;
            }
        }

        /// <summary>Subs the save login.</summary>
        private void SubSaveLogin()
        {
            try
            {
                // Both values are read before the old row is deleted, so an empty field fails here
                // and the previous saved login is kept.
                var charUserID = txtUserID.FillControlValue.ToString();
                var charPassword = txtPassword.FillControlValue.ToString();
                JObject objLogin = new JObject();

                // Only one saved login exists at a time: the old row is removed before the insert.
                ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Delete, "Login");
                // Every fill control under Content that has a DatabaseFieldName is saved,
                // including the service combo and the device ID, not just the credentials.
                var Controls = (Content as InterContainerControl).FntFindControl<InterFillControl>();
                foreach (View x in Controls)
                {
                    var FillControl = x as InterFillControl;
                    if (FillControl.DatabaseFieldName != "" && FillControl.DatabaseFieldName != null)
                    {
                        objLogin.Add(FillControl.DatabaseFieldName, FillControl.FillControlValue.ToString());
                    }
                }
                //the password is kept encrypted, never as typed
                objLogin[txtPassword.DatabaseFieldName] = FntProtectPassword(charPassword);

                ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Insert, "Login", objLogin.ToString());
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Subs the load login.</summary>
        private void SubLoadLogin()
        {
            try
            {
                if (btnLogin.IsEnabled) //disable after the page successful login
                {
                    var gotLogin = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Login");
                    if (gotLogin.Count > 0)
                    {
                        JObject jLogin = JObject.Parse(gotLogin[0].varJsonData);
                        // The password is decrypted before the controls are filled. A value that
                        // is not valid Base64 throws FormatException, which is caught below, and
                        // no automatic login happens.
                        jLogin[txtPassword.DatabaseFieldName] = FntUnprotectPassword((string)jLogin[txtPassword.DatabaseFieldName]);
                        // Locked until the login triggered below finishes; btnLogin_Clicked
                        // unlocks them in its finally block.
                        btnLogin.IsEnabled = false;
                        txtUserID.IsEnabled = false;
                        txtPassword.IsEnabled = false;

                        ModLibPublic.SubFillControl(jLogin, null, () =>
                         {
                             // Login starts from the fill callback, once the controls hold the
                             // saved values.
                             btnLogin_Clicked(btnLogin, new EventArgs());
                         }, Content);

                        txtUserID.Unfocus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.MessageBoxOnly);
            }
        }

        /// <summary>Encrypts the password of the saved login (AES-GCM) with the key of this installation.</summary>
        /// <returns>The nonce, tag and cipher text in Base64.</returns>
        private static string FntProtectPassword(string charPassword)
        {
            // A fresh random 12-byte nonce is made on every call. The stored layout is nonce (12),
            // tag (16), then cipher text the length of the UTF-8 password: "abc" gives 31 bytes,
            // which is 44 Base64 characters.
            byte[] arrNonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
            byte[] arrPlain = Encoding.UTF8.GetBytes(charPassword);
            byte[] arrTag = new byte[AesGcm.TagByteSizes.MaxSize];
            byte[] arrCipher = new byte[arrPlain.Length];
            // The key is 32 bytes, so this is AES-256.
            using (AesGcm aesGcm = new AesGcm(FntLoginKey(), arrTag.Length))
            {
                aesGcm.Encrypt(arrNonce, arrPlain, arrCipher, arrTag);
            }
            return Convert.ToBase64String(arrNonce.Concat(arrTag).Concat(arrCipher).ToArray());
        }

        /// <summary>Decrypts the password of the saved login (see FntProtectPassword).</summary>
        private static string FntUnprotectPassword(string charProtected)
        {
            byte[] arrData = Convert.FromBase64String(charProtected);
            int intNonce = AesGcm.NonceByteSizes.MaxSize;
            int intTag = AesGcm.TagByteSizes.MaxSize;
            // Data shorter than 28 bytes gives a negative length, and the allocation throws
            // OverflowException.
            byte[] arrPlain = new byte[arrData.Length - intNonce - intTag];
            using (AesGcm aesGcm = new AesGcm(FntLoginKey(), intTag))
            {
                // Throws when the tag does not match, for example after the key file has been
                // replaced; the caller catches it and skips the automatic login.
                aesGcm.Decrypt(arrData.Take(intNonce).ToArray(), arrData.Skip(intNonce + intTag).ToArray(), arrData.Skip(intNonce).Take(intTag).ToArray(), arrPlain);
            }
            return Encoding.UTF8.GetString(arrPlain);
        }

        /// <summary>The key of the saved login: made once per installation and kept in the app's own data folder, apart from the local database.</summary>
        private static byte[] FntLoginKey()
        {
            // The Create option makes the data folder if it does not exist yet.
            string varKeyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "JalsaLinLogin.key");
            if (!File.Exists(varKeyFile))
            {
                // The key is written under a unique name and then moved into place, so a reader
                // never sees a partly written key. The move throws IOException if the target
                // already exists.
                string varNewFile = varKeyFile + "." + Guid.NewGuid().ToString("N");
                File.WriteAllBytes(varNewFile, RandomNumberGenerator.GetBytes(32));
                try
                {
                    File.Move(varNewFile, varKeyFile);
                }
                catch (IOException)
                {
                    File.Delete(varNewFile); //made at the same time elsewhere: that one is kept
                }
            }
            // If this file is lost, a new key is made and passwords saved earlier can no longer be
            // decrypted.
            return File.ReadAllBytes(varKeyFile);
        }

        /// <summary>Subs the login success.</summary>
        public virtual async Task SubLoginSuccess()
        {
            // This is outside the try, so a failure here reaches SubUserLogin and the app stays on
            // the login page.
            ModGenPub.SubSaveGCMSubscription(this);

            try
            {
                //download branch's theme, if exist in server and push into local
                await ModGenPub.SubDownloadTheme();
                //refresh load the branch's themes
                ModGenPub.SubLoadTheme();

                //On This Screen Only
                var ContentFrm = ModProjectVariable.frmRootLoad;
                if (ContentFrm != null)
                {
                    var DetailContainer = ContentFrm.Detail;
                    // Detail may be a NavigationPage, whose current page is reset, or a page that
                    // is reset directly.
                    if (DetailContainer is NavigationPage)
                    {
                        var NaviFrm = (DetailContainer as NavigationPage).CurrentPage;
                        if (NaviFrm is InterPage)
                        {
                            ModGenPub.SubResetTheme(NaviFrm as InterPage);
                        }
                    }
                    if (DetailContainer is InterPage)
                    {
                        ModGenPub.SubResetTheme(DetailContainer as InterPage);
                    }
                }

            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
