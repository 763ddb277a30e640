using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using JalsaLin.Public;
using TorroTec.CustomControl;
using TorroTec.Public;
using static TorroTec.Public.ModGenPub;
using PeldaVia.Class;
using PeldaVia.Interface;
using static PeldaVia.Public.ModLibVariable;
using Xamarin.Forms;
using static PeldaVia.Public.ModLibPublic;

namespace JalsaLin.Pages
{
    /// <summary>
    /// Registration page with two tabs: the form and a success message. Tab headers are hidden, so
    /// the code moves between the tabs.
    /// </summary>
    public class frmUserLoginRegister : CustomizeXContentPage
    {


        #region "METHODS"



        /// <summary>
        /// THIS PROPERTY HOLDS THE CLASS NAME USED WHEN SAVING THE REGISTRATION DATA
        /// </summary>
        public string ClassNameEntry { get; set; } = "MeteorGeneral.clsMasUser";



        /// <summary>
        /// THIS SUB PROCEDURE IS USE TO INITIALIZE THE PAGE'S PROPERTIES OR BEHAVIOURS
        /// </summary>
        public frmUserLoginRegister()
        {

            // Virtual call from the constructor: an override runs before the body of a derived
            // class's constructor.
            SubInitProperties();

            // Without headers the user cannot switch tabs; SubSaveData moves to the message tab
            // after saving.
            var tctMain = new CustomizeXTabControl() {IsShowTabHeader = false};
            
            // Only the form is wrapped in a scroll view; the message panel is not.
            tctMain.TabPages.Add(new CustomizeXTabPagesCollection(new CustomizeXScrollView {Content = FntGenerateInfoPanel()},
                EnmTabControlSwipeBehaviour.ByEndScroll, "Registration", true));

            tctMain.TabPages.Add(new CustomizeXTabPagesCollection(
                FntGenerateMessagePanel(),
                EnmTabControlSwipeBehaviour.ByEndScroll, "Message", true));

            Content = tctMain;
        }



        /// <summary>
        /// THIS SUB PROCEDURE IS USE TO INITIALIZE THE PAGE'S PROPERTIES OR BEHAVIOURS BEFORE WHOLE PAGE LOADED OR FUNCTION BEING RUN
        /// </summary>
        protected virtual void SubInitProperties()
        {
            Title = "User Registration";
        }



        /// <summary>
        /// THIS FUNCTION IS USED TO RETURN THE VERY FIRST CUSTOMIZE STACK PANEL OF THE ALL CONTROLS INSIDE THIS PAGE
        /// </summary>
        public CustomizeXPanel PanelContainer { get; } = new CustomizeXPanel {BorderShadowColor = MeteorColor.GrayDark, BorderColor = MeteorColor.GrayLight,
        BackgroundColor = Color.White, BorderShadowWidth = 5, BorderRadius = 3, BorderWidth = 5 };



        /// <summary>
        /// THIS SUB PROCEDURE IS USE TO RETRIEVE PANEL'S DATA WITH REFERENCE TO PANEL'S DATABASEFIELDNAME GETTING DATA FROM SERVER CONNECTION CLASS 
        /// AND SENT IT BACK TO THE CONTROL AS ITS FILLCONTROLVALUE PROPERTY
        /// </summary>
        /// <param name="tctMain">GIVE THE TABCONTROL INSTANCE OBJECT THAT CONTAINING ALL THE PANEL IN THIS PAGE</param>
        /// <param name="varAdtnTable">GIVE THE ADDITIONAL TABLE NAME IF ANY, OR NONE THAT ARE EMPTY STRING</param>
        /// <param name="pnlFill">GIVE THE ARRAY OF PANEL THAT NEEDED TO DISPLAYED INFORMATION IF ANY, OR NONE THAT ARE EMPTY ARRAY</param>
        /// <param name="listingControl">GIVE THE LIST OF CONTROLS THAT INHERIT InterListing INTERFACE </param>
        protected virtual async Task SubSaveData(CustomizeXTabControl tctMain, string varAdtnTable, Layout<View>[] pnlFill,
            ObservableCollection<InterListing[]> listingControl = null)
        {
            try
            {
                // Found by its BaseID "pnlMessage", set in FntGenerateMessagePanel.
                CustomizeXPanel pnlMessage = tctMain.FntFindControlByID("pnlMessage") as CustomizeXPanel;

                // The table name "InsertUpdate" matches the JsonPostDataTableName of the form
                // panel, so that panel's fields are the ones posted. The options array is 2 by 1:
                // row 0 holds the name "ClearRowsWhenInsert" and row 1 holds its value, true.
                await FntGeneralRetrieveData(this, CancelToken, "", EnmRetrieveDataBehaviour.InsertOrUpdateByClass,
                    new ObservableCollection<string> {null},
                    new ObservableCollection<string> {"InsertUpdate"},
                    new ObservableCollection<string> {null},
                    new ObservableCollection<string> {varAdtnTable},
                    new ObservableCollection<string> {"SubForRegisterSave"},
                    new ObservableCollection<string> {ClassNameEntry},
                    new ObservableCollection<string> {null},
                    new ObservableCollection<string> {null},
                    new ObservableCollection<int> {(int)EnmObserverCollectionIndex.SaveData},
                    new ObservableCollection<string> {null},
                    new ObservableCollection<int> {0},
                    new ObservableCollection<int> {0},
                    new ObservableCollection<Layout<View>[]> {pnlFill}, listingControl,
                    new ObservableCollection<object[,]>
                    {
                        new object[,] { {"ClearRowsWhenInsert"}, {true}}
                    });

                // Reached only when the save throws nothing; on failure the form stays and a
                // warning is shown.
                tctMain.SubChangeTabTo(pnlMessage);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning);
            }
        }


        /// <summary>
        /// THIS SUB PROCEDURE IS USED TO DESCRIBE WHAT TO DO WHEN THE BUTTON IS CLICKED
        /// </summary>
        /// <param name="sender">THE OBJECT THAT SENT THEIR RESPECTIVE EVENT, SHOULD CAST TO ITS RESPECTIVE CONTROL TYPE OR BASE TYPE</param>
        /// <param name="e">HOLDER FOR EVENTARGS PROPERTIES OR ANYTHINGS</param>
        protected virtual async void btnRegisterNow_Click(object sender, EventArgs e)
        {
            var btnControl= sender as CustomizeXButton;

            try
            {

                // Disabling the button keeps a second tap from starting another save while the
                // first is running.
                if (btnControl.IsEnabled)
                    btnControl.IsEnabled = false;
                else
                    return;

                await SubBeforeSaveData();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning);
            }
            finally
            {
                // Runs on success and on failure, so the button is usable again after any attempt.
                btnControl.IsEnabled = true;
            }
        }



        /// <summary>
        /// THIS SUB PROCEDURE IS USED FOR VALIDATION PURPOSE BEFORE SAVING THE DATA
        /// </summary>
        protected virtual async Task SubBeforeSaveData()
        {
            // Content is the tab control set in the constructor.
            var tctMain = Content as CustomizeXTabControl;
            // Index 0 is the form panel, because FntGenerateInfoPanel adds it before the button
            // panel; the button panel is not posted.
            var pnlControls = PanelContainer.Children[0] as CustomizeXPanel;

            // No additional table is passed.
            await SubSaveData(tctMain, "", new Layout<View>[] {pnlControls});
        }



        /// <summary>
        /// THIS SUB PROCEDURE IS USED TO DESCRIBE WHAT TO DO WHEN THE BUTTON IS CLICKED
        /// </summary>
        /// <param name="sender">THE OBJECT THAT SENT THEIR RESPECTIVE EVENT, SHOULD CAST TO ITS RESPECTIVE CONTROL TYPE OR BASE TYPE</param>
        /// <param name="e">HOLDER FOR EVENTARGS PROPERTIES OR ANYTHINGS</param>
        protected virtual void btnAutoLogin_Click(object sender, EventArgs e)
        {
            // Searches the whole tab control, so the fields on the registration tab are found from
            // the message tab.
            var tctMain = Content as InterContainerControl;

            var txtEmail = tctMain.FntFindControlByID("txtEmail") as CustomizeXTextBox;
            var txtPassword = tctMain.FntFindControlByID("txtPassword") as CustomizeXTextBox;

            // Passes the values just entered in the registration form to SubAutoLogin on the
            // shared login page.
            ModProjectVariable.frmLoginLoad.SubAutoLogin(txtEmail.FillControlValue, txtPassword.FillControlValue);
        }

        protected virtual async void btnTerms_Click(object sender, EventArgs e)
        {
            // A new page is built on each tap. PushAsync needs this page to be inside a
            // NavigationPage.
            Page page = new frmTermsAndConditions();

            await Navigation.PushAsync(page);
        }

        /// <summary>
        /// THIS SUB-FUNCTION IS USED TO GENERATE A FORMATTED PANEL THAT CONTAINING ALL THE NEEDED CONTROLS
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateInfoPanel()
        {
            // The BaseIDs "txtEmail" and "txtPassword" are what btnAutoLogin_Click looks up.
            var txtEmail = new CustomizeXTextBox { Placeholder = "Email Address. e.g : xxx@galrelio.com", DatabaseFieldName = "charEmail", BaseID = "txtEmail" };
            var txtPassword = new CustomizeXTextBox { DatabaseFieldName = "charPassword" , IsPassword = true, BaseID = "txtPassword"};

            #region "REGISTRATION PANEL"

            // JsonPostDataTableName must stay "InsertUpdate" to match SubSaveData. Gender posts
            // "M" or "F" while showing "Male" or "Female", and the terms check box starts
            // unticked.
            var pnlContainerStart = new CustomizeXPanel
            {
                VerticalOptions = LayoutOptions.StartAndExpand,JsonPostDataTableName = "InsertUpdate", Padding = 20, Spacing = 5, BaseID = "pnlInfo",
                Children =
                {
                    new CustomizeXLabel {Text = "Registration", FontSize = 18},

                    #region "INFO"

                    new CustomizeXLabel {Text = "Email", FontSize = 15},
                    txtEmail,
                    new CustomizeXLabel {Text = "Password", FontSize = 15},
                    txtPassword,
                    new CustomizeXLabel {Text = "Confirm Password", FontSize = 15},
                    new CustomizeXTextBox { Placeholder = "",  DatabaseFieldName = "charPasswordCfm", IsPassword = true },
                    new CustomizeXLabel {Text = "Full Name", FontSize = 15},
                    new CustomizeXTextBox { Placeholder = "Full Name. e.g : John Master", DatabaseFieldName = "varUserNm" },
                    new CustomizeXLabel {BaseID = "lblGender", Text = "Gender", FontSize = 15},
                    new CustomizeXComboBox {BaseID = "cmbGender", DatabaseFieldName = "charGender", DisplayMember = "varDM", ValueMember = "varVM",
                        ItemSourceJSon = Newtonsoft.Json.Linq.JArray.Parse("[{\"varDM\":\"Male\",\"varVM\":\"M\"},{\"varDM\":\"Female\",\"varVM\":\"F\"}]")
                    },
                    new CustomizeXLabel {BaseID = "lblPhoneNo",Text = "Phone No", FontSize = 15},
                    new CustomizeXTextBox { BaseID = "txtPhoneNo", Placeholder = "Contact No. e.g : 60123456789", DatabaseFieldName = "charMobilePhone"},
                    FntGenerateGroupRow(new CustomizeXButton
                    {
                        BackgroundColor = Color.Transparent, TextColor = Color.Black, Text = "T & C", FontSize = 14,
                        TabSkip = true, ActionOnClicked = btnTerms_Click
                    }, new CustomizeXCheckBox {
                        DatabaseFieldName = "blnIsReadRegTerm",
                        FillControlValue = false, 
                        HorizontalOptions = LayoutOptions.End                       
                    })

                    #endregion

                }
            };

            // Must be the first child, because SubBeforeSaveData reads PanelContainer.Children[0].
            PanelContainer.Children.Add(pnlContainerStart);


            PanelContainer.Children.Add(new CustomizeXPanel
            {
                VerticalOptions = LayoutOptions.StartAndExpand, Padding = 20, Spacing = 10,
                Children =
                {
                    new CustomizeXButton
                    {
                        BackgroundColor=MeteorColor.Primary, TextColor = Color.White, TabSkip = true, Text = "Register Now", ActionOnClicked = btnRegisterNow_Click
                    }
                }
            });


            #endregion

            // PanelContainer is one shared instance, so a second call appends more children and
            // index 0 stays the first form.
            return PanelContainer;
        }

        /// <summary>
        /// THIS SUB-FUNCTION IS USED TO GENERATE A FORMATTED PANEL THAT CONTAINING ALL THE NEEDED CONTROLS
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMessagePanel()
        {

            #region "MESSAGE PANEL"

            // BaseID "pnlMessage" is what SubSaveData looks up to switch tabs.
            var pnlContainerStart = new CustomizeXPanel { VerticalOptions = LayoutOptions.StartAndExpand, Padding = 30, Spacing = 10, BorderShadowColor = MeteorColor.GrayDark, BorderColor = MeteorColor.GrayLight,
        BackgroundColor = Color.White, BorderShadowWidth = 5, BorderRadius = 3, BorderWidth = 5, BaseID = "pnlMessage",
                Children =
                {
                    new CustomizeXLabel {Text = "You have successfully register!", FontSize = 20},
                    new CustomizeXButton
                    {
                        BackgroundColor=MeteorColor.Primary, TextColor = Color.White,  Text = "Login now",  ActionOnClicked = btnAutoLogin_Click
                    }
                }
            };

            return pnlContainerStart;

            #endregion
        }

        /// <summary>
        /// Lays out two views in one row: the first at the start, the second pushed to the end. The
        /// views' own layout options are overwritten, so the check box's End becomes EndAndExpand.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateGroupRow(View ctrlView, View ctrlView1)
        {
            ctrlView.HorizontalOptions = LayoutOptions.Start;
            ctrlView.VerticalOptions = LayoutOptions.Center;

            ctrlView1.HorizontalOptions = LayoutOptions.EndAndExpand;
            ctrlView1.VerticalOptions = LayoutOptions.Center;

            var pnlRow = new CustomizeXPanel { Orientation = StackOrientation.Horizontal };
            pnlRow.Children.Add(ctrlView);
            pnlRow.Children.Add(ctrlView1);

            return pnlRow;
        }
        #endregion
    }
}
