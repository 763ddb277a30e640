/*
 * A Xamarin.Forms base page for entering a transaction, with two tabs. The Header tab holds the
 * customer, date, reference, hidden currency and total fields. The Details tab holds a grid of
 * item rows that live in the local SQLite Cart table for the current ServiceUrl. Rows come from
 * Cart, from a hardware or camera barcode scan, or from duplication, and each change to quantity,
 * price or the GST flag recomputes the header totals from the grid's JSON rows. The grid is
 * written back to Cart before reloads and whenever the page disappears. Saving posts the header
 * and grid through two service calls, closes the page, reports on the page beneath and empties the
 * cart.
 */
using IxroNix.Customer;
using IxroNix.Public;
using IxroNix.Search;
using JalsaLin.Public;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static TorroTec.CustomControl.CustomizeXContentPage;
using static TorroTec.CustomControl.CustomizeXGridView;
using static PeldaVia.Public.ModLibVariable;

namespace IxroNix.Base
{
    /// <summary>
    /// Derived pages adjust behaviour through the protected name properties, SubInitProperties and
    /// the virtual builders, and pass in the three flags that the customer search page receives.
    /// </summary>
    public class frmTransactionBase : CustomizeXContentPage
    {
        //---------This Control In CS File --------//
        private ToolbarItem tbiSave;
        /// <summary>
        /// Holds the Header and Details tabs; the selected tab decides whether scanner text is
        /// handled and what gets focus.
        /// </summary>
        private CustomizeXTabControl tctMain;
        private CustomizeXScrollView svHeader;
        /// <summary>
        /// tpHeader is searched by BaseID for the customer, combo and total controls; tpDetails is
        /// the grid's MainLayout and is how the Details tab is recognised.
        /// </summary>
        private CustomizeXPanel tpHeader, tpDetails;
        /// <summary>
        /// The item grid; its ItemSourceJSon rows are the in-memory cart that totals, scanner
        /// merging, saving and Cart rewrites all read.
        /// </summary>
        private CustomizeXGridView rptItems;

        /// <summary>
        /// GST groups loaded in SubInitData; each row's hidden GST combo is bound to this array
        /// when its cell is built.
        /// </summary>
        private JArray JArrGST;
        /// <summary>
        /// Re-entry guard for SubSaveData, held for the whole save and cleared in its finally
        /// block.
        /// </summary>
        private bool blnIsSaving;

        /// <summary>
        /// True while a row's quantity or unit price box has focus; hardware scanner text is then
        /// ignored.
        /// </summary>
        private bool blnIconScannerModeIsFocused;

        /// <summary>
        /// When true, the first showing of the Header tab opens the customer search if no customer
        /// has been chosen.
        /// </summary>
        public bool AutoPopupCustomer { get; set; } = true;
        /// <summary>
        /// Set when a customer row is picked in the search page.
        /// </summary>
        protected bool blnIsCustSearchRespond;
        /// <summary>
        /// Compared with "DO" and "SO" to choose field names, labels and rounding. It is read while
        /// the header panel is built inside the base constructor, so a derived class must set it
        /// before that, for example in SubInitProperties.
        /// </summary>
        protected string varTrxType = "";

        /// <summary>
        /// Read once in the constructor; each one decides whether its history button is added to
        /// the row menu.
        /// </summary>
        private bool blnIsAccessRightSalesHistory, blnIsAccessRightPurHistory;

        CustomizeXIconText iconSearch;
        CustomizeXIconText iconScannerMode;
        CustomizeXLabel lblItemCode;
        /// <summary>
        /// Search criteria posted under SearchProperty for a scanned code: the item code label plus
        /// three hidden, switched-on flags.
        /// </summary>
        CustomizeXPanel pnlSearch;

        /// <summary>
        /// Passed to the customer search page; the constructor assigns them last, and they are only
        /// read when that page is generated.
        /// </summary>
        private bool blnIncludeTB = true, blnIncludeAR = true, blnIncludeCS = true;
        /// <summary>
        /// Opens the inventory search; its Disappeared handler rebuilds the grid when the user
        /// comes back.
        /// </summary>
        private async void iconSearch_Clicked(object sender, EventArgs e)
        {
            frmInventorySearch frmSearch = new frmInventorySearch();
            frmSearch.Disappeared += FrmSearch_Disappeared;
            await Navigation.PushAsync(frmSearch);
        }

        private async void FrmSearch_Disappeared(object sender, EventArgs e)
        {
            // Acts only if the root navigation's current page is still the search page when the
            // Disappeared event runs; the grid and totals are then rebuilt from Cart.
            if (((ModProjectVariable.frmRootLoad.Detail as NavigationPage).CurrentPage) is frmInventorySearch)
            {
                SubInitialRepeaterData();
                // Queued on the main thread so the focus call runs after the rebuilt grid is
                // ready.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Just in case anything else need to focus.
                    ModLibPublic.SubFocusFirstControl(rptItems);     // Force Refocus after everything UI ready.
                });
            }
        }

        // Control In This File But Retrieve From Derived Class //
        protected string varIDDbFieldName { get; set; }
        /// <summary>
        /// Field names for the hidden ID label and the date picker in the header; they must be set
        /// before FntGenerateTaskPanel runs.
        /// </summary>
        protected string varDateDBFieldName { get; set; }

        // Service Related //
        protected string ReturnTableName { get; set; }
        /// <summary>
        /// Names sent with both save calls. SubInitProperties gives defaults, and the header panel
        /// and grid post under InsertUpdate and InsertUpdate_Details, which match the default
        /// ReturnTableName and AdtnTable.
        /// </summary>
        protected string ReturnColumnName { get; set; }
        protected string AdtnTable { get; set; }
        /// <summary>
        /// Service function for the insert call; the validation call uses its own fixed function
        /// name.
        /// </summary>
        protected string FunctionName { get; set; }
        /// <summary>
        /// Given no default here; it is sent with both save calls.
        /// </summary>
        protected string PropertyClassName { get; set; }
        /// <summary>
        /// Prefix of the Header tab title, read when the tabs are added in the constructor.
        /// </summary>
        protected string HeaderIcon { get; set; }

        //---------Init Function In This File or Derived File --------//
        public frmTransactionBase(bool blnIncludeCS, bool blnIncludeAR, bool blnIncludeTB)
        {
            //---------Object Init In This File --------//
            tbiSave = new ToolbarItem { Text = "Save" };
            tctMain = new CustomizeXTabControl();
            svHeader = new CustomizeXScrollView { Orientation = ScrollOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            // Both icons sit in the grid header; TabSkip keeps them out of tab order.
            iconSearch = new CustomizeXIconText() { IconText = FontAwesome.FASearchPlus, IconTextColor = ModGenVariable.MeteorColor.PrimaryText, IconFontSize = 25, TabSkip = true };
            iconScannerMode = new CustomizeXIconText() { IconText = FontAwesome.FABarcode, IconTextColor = ModGenVariable.MeteorColor.PrimaryText, IconFontSize = 25, TabSkip = true };
            // Carries the scanned code into pnlSearch, so it is posted as charItemCode.
            lblItemCode = new CustomizeXLabel() { DatabaseFieldName = "charItemCode" };
            pnlSearch = new CustomizeXPanel
            {
                JsonPostDataTableName = "SearchProperty",
                Children =
                {
                    new CustomizeXCheckBox
                    {
                        // These hidden checkboxes are on from the start, so every scan lookup
                        // posts blnShowNL, blnShowPR and blnShowPO switched on.
                        IsToggled = true,
                        DatabaseFieldName = "blnShowNL",
                        IsVisible = false
                    },
                    new CustomizeXCheckBox
                    {
                        IsToggled = true,
                        DatabaseFieldName = "blnShowPR",
                        IsVisible = false
                    },
                    new CustomizeXCheckBox
                    {
                        IsToggled = true,
                        DatabaseFieldName = "blnShowPO",
                        IsVisible = false
                    },
                }
            };

            // Access rights are read here because FntGenerateItemRepeater, called a few steps
            // later, needs them to build the row menu.
            blnIsAccessRightSalesHistory = ModLibPublic.FntCanAccessRight("charInvSearchViewSalesHistory");
            blnIsAccessRightPurHistory = ModLibPublic.FntCanAccessRight("charInvSearchViewStockInHistory");

            //---------Method Setting Of This Form--------//
            CancelTaskWhenDisappearing = false;
            // The page handles focus itself: switching to the Details tab and each grid source
            // change call SubFocusFirstControl.
            FocusContolWhenAppering = false;
            // Runs before any panel exists, so overrides can set field names, HeaderIcon and
            // varTrxType in time for the builders below.
            SubInitProperties();

            //---------Panel of This Form--------//
            tpHeader = FntGenerateTaskPanel();
            // Creates rptItems and returns its layout; from here on rptItems is set for
            // SubInitData and the handlers.
            tpDetails = FntGenerateDetailsPanel();

            //--------- Init And Add Control Into This Form --------//
            svHeader.Content = tpHeader;

            // The Header tab wraps tpHeader in the vertical scroll view; its title is HeaderIcon
            // followed by "  Header".
            tctMain.TabPages.AddRange(new CustomizeXTabPagesCollection[]
            {
                new CustomizeXTabPagesCollection(svHeader, EnmTabControlSwipeBehaviour.Left, HeaderIcon + "  Header", false),
                new CustomizeXTabPagesCollection(tpDetails, EnmTabControlSwipeBehaviour.Left, FontAwesome.FASitemap + "  Details", false)
            });

            // Wiring is done after the tabs exist so the handlers can compare against svHeader and
            // tpDetails.
            tctMain.TabPageChanged += TctMain_TabPageChanged;
            // The toolbar button calls SubSaveData, whose flag drops taps that arrive while a save
            // is running.
            tbiSave.Clicked += (sender, e) => SubSaveData();
            iconSearch.ActionOnClicked = iconSearch_Clicked;
            iconScannerMode.ActionOnClicked = iconScannerMode_Clicked;

            ToolbarItems.Add(tbiSave);
            Content = tctMain;
            // Adding lblItemCode to pnlSearch makes the scanned code part of the posted search
            // criteria.
            pnlSearch.Children.Add(lblItemCode);

            // SubInitData is async void, so the constructor returns before the combo and GST data
            // arrive and before the grid is first filled.
            SubInitData();

            // Scanner text is handled only on the Details tab; leaving the page writes the grid
            // back to Cart.
            ScannerEnter += FrmTransactionBase_ScannerEnter;
            Disappeared += FrmTransactionBase_Disappeared;

            // Assigned after the panels are built; the customer search page reads them only when
            // it is opened later.
            this.blnIncludeCS = blnIncludeCS;
            this.blnIncludeAR = blnIncludeAR;
            this.blnIncludeTB = blnIncludeTB;
        }

        private async void iconScannerMode_Clicked(object sender, EventArgs e)
        {
            // Camera scans reuse the hardware scanner handler. Passing iconScannerMode as sender
            // bypasses the focused-box check.
            var BarCode = await ModLibPublic.FntCallCameraBarCodeScanner();
            FrmTransactionBase_ScannerEnter(iconScannerMode, new ScannerTextEventArgs(BarCode));
        }

        private void FrmTransactionBase_Disappeared(object sender, EventArgs e)
        {
            // Writes the current grid rows to Cart so they survive while another page covers this
            // one, and so the rebuild on return finds them.
            SubReplaceItemRepeaterData();
        }

        private async void FrmTransactionBase_ScannerEnter(object sender, ScannerTextEventArgs e)
        {
            try
            {
                // Handles the text only when no quantity or price box has focus (or the camera
                // icon sent it), the Details tab is showing and the text is non-empty; otherwise
                // it does nothing.
                if ((!blnIconScannerModeIsFocused || sender == iconScannerMode) && tctMain.SelectedTabPage.View == tpDetails && !string.IsNullOrEmpty(e.Text))
                {
                    lblItemCode.FillControlValue = e.Text;
                    // Saves the current rows to Cart first, because the new-item branch below
                    // reloads the grid from Cart and would otherwise drop unsaved edits.
                    SubReplaceItemRepeaterData();
                    // A single lookup that posts pnlSearch as SearchProperty and asks
                    // SubInventorySelect for the listed inventory columns.
                    ObservableCollection<JArray> JArrResult = await ModLibPublic.FntGeneralRetrieveData(this,
                                                                                                        CancelToken,
                                                                                                        "",
                                                                                                        EnmRetrieveDataBehaviour.Single,

                                                                                                        new ObservableCollection<string> { null },
                                                                                                        new ObservableCollection<string> { "SearchProperty" },
                                                                                                        new ObservableCollection<string> { "intInvID,varBrandNm,charItemCode,varDesc,varModel,varSellingPrice1,decQtyOnHand,intImageCount,decListPrice,intWarehouseID,decSalGSTRate,intSalGSTGrpID" },
                                                                                                        new ObservableCollection<string> { null },
                                                                                                        new ObservableCollection<string> { "SubInventorySelect" },
                                                                                                        new ObservableCollection<string> { "GARMENIXClass.clsInvMaster" },

                                                                                                        new ObservableCollection<string> { ModLibVariable.charUserID },
                                                                                                        new ObservableCollection<string> { ModLibVariable.charPassword },
                                                                                                        new ObservableCollection<int> { 0 },
                                                                                                        new ObservableCollection<string> { null },
                                                                                                        new ObservableCollection<int> { 0 },
                                                                                                        new ObservableCollection<int> { 0 },

                                                                                                        new ObservableCollection<Layout<View>[]> { new Layout<View>[] { pnlSearch } }
                                                                                                     );

                    // Acts only on exactly one match; zero rows, several rows or a null result
                    // fall through to the message below.
                    if (JArrResult[0] != null && JArrResult[0].Count == 1)
                    {
                        JObject FoundItem = null;

                        // A JSONPath filter on intInvID; only the first matching grid row is
                        // taken. For example, a result with intInvID 42 selects the row whose
                        // intInvID is 42.
                        foreach (var RepeaterItem in rptItems.ItemSourceJSon.SelectTokens("[?(@.intInvID == " + JArrResult[0][0]["intInvID"].ToString() + ")]"))
                        {
                            FoundItem = (JObject)RepeaterItem;
                            break;
                        }

                        if (FoundItem != null)
                        {
                            // A repeat scan of an item already in the grid raises its quantity by
                            // one and stores it back as a string, so "2" becomes "3".
                            FoundItem["decOrderQty"] = (Convert.ToDecimal(FoundItem["decOrderQty"].ToString()) + 1).ToString();
                            rptItems.SubRefreshData();      // Refresh After Changed Of ItemRepeaterData;
                        }
                        else
                        {
                            ModGARMENIXPublic.SubAddStockInfoToCartDatabase((JObject)JArrResult[0][0]); // Add Stock From Scanner = 1 Qty;
                            // The grid is rebuilt from Cart so the new row appears with its
                            // intRunningNo, then the view scrolls to the last row.
                            SubInitialRepeaterData();

                            await rptItems.SubScrollToItemNumber(rptItems.RowsCount, false);
                        }

                        // Returning here skips the not-found message after a handled match.
                        return;
                    }

                    MessageControl.SubSetMessage("Message", "Item not found or more than 1", EnmMessageType.Message, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or merge, including a row without decOrderQty, ends
                // here as a warning.
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }

        #region SubSaveData
        /// <summary>
        /// Makes two service calls in order: a validation call on the header and grid, then the
        /// insert through FunctionName. If either throws, the catch shows the message and the steps
        /// after it are skipped, so the page stays open and the cart is kept.
        /// </summary>
        protected virtual async void SubSaveData()
        {
            // Prevent Multiple Call;
            if (blnIsSaving)
                return;

            try
            {
                blnIsSaving = true; // Lock Become True;

                // The validation call posts tpHeader and rptItems with the "ForAccessRight" tag
                // and SubCustomizeClassValidation.
                await ModLibPublic.FntGeneralRetrieveData(this,
                                                          CancelToken,
                                                          ModLibVariable.ServiceUrl,
                                                          EnmRetrieveDataBehaviour.Single,

                                                          new ObservableCollection<string> { "ForAccessRight" },
                                                          new ObservableCollection<string> { ReturnTableName },
                                                          new ObservableCollection<string> { ReturnColumnName },
                                                          new ObservableCollection<string> { AdtnTable },
                                                          new ObservableCollection<string> { "SubCustomizeClassValidation" },
                                                          new ObservableCollection<string> { PropertyClassName },

                                                          new ObservableCollection<string> { ModLibVariable.charUserID },
                                                          new ObservableCollection<string> { ModLibVariable.charPassword },
                                                          new ObservableCollection<int> { 0 },
                                                          new ObservableCollection<string> { null },
                                                          new ObservableCollection<int> { 0 },
                                                          new ObservableCollection<int> { 0 },
                                                          new ObservableCollection<Layout<View>[]> { new Layout<View>[] { tpHeader } },
                                                          new ObservableCollection<InterListing[]> { new InterListing[] { rptItems } }
                                                      );

                // Insert Transaction
                await ModLibPublic.FntGeneralRetrieveData(this,
                                                          CancelToken,
                                                          ModLibVariable.ServiceUrl,
                                                          EnmRetrieveDataBehaviour.Single,

                                                          new ObservableCollection<string> { null },
                                                          new ObservableCollection<string> { ReturnTableName },
                                                          new ObservableCollection<string> { ReturnColumnName },
                                                          new ObservableCollection<string> { AdtnTable },
                                                          new ObservableCollection<string> { FunctionName },
                                                          new ObservableCollection<string> { PropertyClassName },

                                                          new ObservableCollection<string> { ModLibVariable.charUserID },
                                                          new ObservableCollection<string> { ModLibVariable.charPassword },
                                                          new ObservableCollection<int> { 2 },
                                                          new ObservableCollection<string> { null },
                                                          new ObservableCollection<int> { 0 },
                                                          new ObservableCollection<int> { 0 },
                                                          new ObservableCollection<Layout<View>[]> { new Layout<View>[] { tpHeader } },
                                                          new ObservableCollection<InterListing[]> { new InterListing[] { rptItems } }
                                                      );

                await Navigation.PopAsync(); // Close Sales Page And Return To Home;

                // After the pop, the top of the root navigation stack is the page beneath. The
                // success message goes there because this page is no longer shown.
                var RootNavigation = (ModProjectVariable.frmRootLoad.Detail as NavigationPage).Navigation;
                var frmPreviousPage = ((RootNavigation.NavigationStack[RootNavigation.NavigationStack.Count - 1]) as CustomizeXContentPage);
                frmPreviousPage.MessageControl.SubSetMessage("Saved!", "Transaction Save Successfully!.", EnmMessageType.Saved, true);

                // Cart is emptied only after both calls succeed and the page has closed.
                SubClearCart();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
            finally
            {
                // Cleared on success and on failure alike, so a later tap can save again.
                blnIsSaving = false;
            }
        }

        protected void SubClearCart()
        {
            // Deletes only the Cart rows whose varServerUrl equals the current ServiceUrl; rows
            // stored for other servers stay.
            ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.BulkDelete, "Cart", null, new ObservableCollection<string> { "varServerUrl" }, new ObservableCollection<object> { ModLibVariable.ServiceUrl });
        }
        #endregion

        #region Tab Related Events
        private async void TctMain_TabPageChanged(object sender, TabPageChangedEventArgs e)
        {
            // On the Details tab, focus goes to the grid's first control so typing or scanning can
            // begin.
            if (e.CurrentTabPageCollection.View == tpDetails)
            {
                ModLibPublic.SubFocusFirstControl(rptItems);
            }
            else if (this.AutoPopupCustomer &&
                     e.PreviousTabPageCollection == null &&
                     e.CurrentTabPageCollection.View == svHeader &&
                     (string)(tpHeader.FntFindControlByID("lblCustID") as InterFillControl).FillControlValue == "0")
            {
                // This branch runs only on the first tab selection (no previous tab), when it
                // lands on the Header tab with AutoPopupCustomer on and lblCustID still "0", so a
                // new transaction asks for a customer at once.
                await SubSearchCustomer();
            }
        }
        #endregion

        #region Generate Control
        //---------Init The Properties Of Parent--------//
        protected virtual void SubInitProperties()
        {
            // Called from the constructor before tpHeader, tpDetails and rptItems exist, so an
            // override must not touch them. An override that skips the base call loses these
            // defaults.
            tctMain.Theme = ModLibVariable.EnmThemeOption.TransparentWhite;
            this.Title = "Transaction";

            // Default service names. ReturnTableName and AdtnTable match the JsonPostDataTableName
            // of the header panel and the grid.
            ReturnTableName = "InsertUpdate";
            ReturnColumnName = "varTrxNo";
            AdtnTable = "InsertUpdate_Details";
            FunctionName = "FntSave";
        }

        /// <summary>
        /// Builds the header. Its BaseID values are the keys that other methods pass to
        /// FntFindControlByID, such as lblCustID, txtRefCodeID, cmbRefCode, cmbCurrency and the
        /// five total labels, so renaming one breaks those lookups. lblCustID starts at 0.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateTaskPanel()
        {
            //---------Object Init--------//
            var lblCustID = new CustomizeXLabel { DatabaseFieldName = "intCustID", BaseID = "lblCustID", IsVisible = false, FillControlValue = 0 };
            var lblCustName = new CustomizeXLabel
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                DatabaseFieldName = "varCustNm",
                BaseID = "lblCustNm",
                Theme = ModLibVariable.EnmThemeOption.White
            };

            // Hidden holder for charRef. Its TextChanged copies the value into lblCustAccNoToShow,
            // which shows "No Account" until then.
            var lblCustAccNo = new CustomizeXLabel
            {
                IsVisible = false,
                DatabaseFieldName = "charRef",
                BaseID = "lblCustAccNo",
                Theme = ModLibVariable.EnmThemeOption.Black,
            };

            var lblCustAccNoToShow = new CustomizeXLabel
            {
                BaseID = "lblCustAccNoToShow",
                FillControlValue = "No Account",
                Theme = ModLibVariable.EnmThemeOption.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // Opens the same customer search page as the automatic popup.
            var btnCustSearch = new CustomizeXButton
            {
                Text = FontAwesome.FASearch,
                FontFamily = FontAwesome.FontFamily,
                Theme = ModLibVariable.EnmThemeOption.Primary,
                HeightRequest = 40,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "btnCustSearch",
                TabSkip = true,
            };

            // The date field name comes from varDateDBFieldName, so it must be set before this
            // method runs.
            var dtTrxDate = new CustomizeXDateTimePicker
            {
                DatabaseFieldName = varDateDBFieldName,
                BaseID = "dtTrxDate",
                ShowTime = false,
                TabSkip = true,
                Theme = ModLibVariable.EnmThemeOption.PrimaryLine,
                dtpDate =
                {
                    WidthRequest = 150
                }
            };

            // Its items are loaded later in SubInitData from Sal_RefCodeTbl.
            var cmbRefCode = new CustomizeXComboBox
            {
                Title = "Reference Code",
                VerticalOptions = LayoutOptions.End,
                DatabaseFieldName = "intRefCodeID",
                Theme = ModLibVariable.EnmThemeOption.PrimaryLine,
                WidthRequest = 150,
                TabSkip = true,
                SelectedIndex = 0,
                BaseID = "cmbRefCode"
            };

            // Leaving this box by FocusNext jumps to the Details tab; it also gets focus whenever
            // the customer search page closes.
            var txtRefCodeID = new CustomizeXTextBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Theme = ModLibVariable.EnmThemeOption.PrimaryLine,
                DatabaseFieldName = "varRefNo",
                BaseID = "txtRefCodeID",
                WidthRequest = 150,
                IsVisible = true
            };

            // Lives in the hidden pnlCurrency. A change in selection copies the item's decCurrRate
            // into lblCurrencyRate.
            var cmbCurrency = new CustomizeXComboBox
            {
                Title = "Currency",
                Theme = ModLibVariable.EnmThemeOption.PrimaryLine,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                DatabaseFieldName = "intCurrNo",
                WidthRequest = 150,
                SelectedIndex = 0,
                TabSkip = true,
                BaseID = "cmbCurrency"
            };

            var lblCurrencyRate = new CustomizeXNumericUpDown
            {
                DatabaseFieldName = "decCurrRate",
                IsVisible = false,
                DecimalPlaces = 2,
                Theme = ModLibVariable.EnmThemeOption.PrimaryLine
            };

            // The display labels have no DatabaseFieldName, so they only show values. With
            // "#,#.00", 1234.5 shows as "1,234.50" and 0.5 as ".50".
            var lblTotalGSTForDisplay = new CustomizeXLabel
            {
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 16,
                BindFormat = "GST: {0:#,#.00}",
                BaseID = "lblTotalGSTForDisplay",
                Theme = ModLibVariable.EnmThemeOption.Black,
                FillControlValue = 0
            };

            var lblTotalAmtForDisplay = new CustomizeXLabel
            {
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 16,
                BindFormat = "SUB: {0:#,#.00}",
                BaseID = "lblTotalAmtForDisplay",
                Theme = ModLibVariable.EnmThemeOption.Black,
                FillControlValue = 0
            };

            // Hidden twins of the display labels; their field names decGSTAmt and decTotalAmt are
            // what the header posts.
            var lblTotalGST = new CustomizeXLabel
            {
                DatabaseFieldName = "decGSTAmt",
                BindFormat = "{0:N2}",
                BaseID = "lblTotalGST",
                FillControlValue = 0,
                IsVisible = false
            };

            var lblTotalAmt = new CustomizeXLabel
            {
                DatabaseFieldName = "decTotalAmt",
                BindFormat = "{0:N2}",
                BaseID = "lblTotalAmt",
                FillControlValue = 0,
                IsVisible = false
            };

            // The grand total has no DatabaseFieldName; it is shown but not posted from this
            // label.
            var lblGrandTotalAmt = new CustomizeXLabel
            {
                HorizontalTextAlignment = TextAlignment.End,
                Theme = ModLibVariable.EnmThemeOption.White,
                FontSize = 20,
                BindFormat = "TOTAL: {0:#,#.00}",
                BaseID = "lblGrandTotalAmt",
                FillControlValue = 0
            };

            // For "DO" the box stores varSendBy with a "Send By" hint; for any other type it
            // stores varRemarks.
            var txtRemarks = new CustomizeXTextBox
            {
                BaseID = "txtRemarks",
                Theme = ModLibVariable.EnmThemeOption.PrimaryLine,
                DatabaseFieldName = (varTrxType == "DO" ? "varSendBy" : "varRemarks"),
                Placeholder = (varTrxType == "DO" ? "Send By" : "Remarks"),
            };

            //---------Panel Init Here--------//
            CustomizeXPanel pnlCust = new CustomizeXPanel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "pnlCustDetails",
                Spacing = 0,
                Children =
                {
                    lblCustName,
                    lblCustAccNo,       // Must Added here to trigger Control Relationship
                    lblCustAccNoToShow
                }
            };

            CustomizeXPanel pnlCustomer = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                BaseID = "pnlCust",
                Children =
                {
                    lblCustID,
                    pnlCust,
                    btnCustSearch,
                }
            };

            CustomizeXPanel pnlDate = new CustomizeXPanel
            {
                BaseID = "pnlDate",
                Children =
                {
                    FntGenerateInputRow("Date:", dtTrxDate),
                }
            };

            CustomizeXPanel pnlRef = new CustomizeXPanel
            {
                BaseID = "pnlRef",
                Children =
                {
                    FntGenerateInputRow("Ref Code:", cmbRefCode),
                    FntGenerateInputRow("Reference:", txtRefCodeID),
                    FntGenerateInputRow((varTrxType == "DO" ? "Send By:" : "Remarks:"), txtRemarks),
                }
            };
            // FntGenerateInputRow sets its control to EndAndExpand, so this line, placed after the
            // row is built, widens the remarks box again.
            txtRemarks.HorizontalOptions = LayoutOptions.FillAndExpand;

            // Kept hidden, but its controls still belong to pnlMain.
            CustomizeXPanel pnlCurrency = new CustomizeXPanel
            {
                BaseID = "pnlCurrency",
                IsVisible = false,
                Children =
                {
                    cmbCurrency,
                    lblCurrencyRate
                }
            };

            CustomizeXPanel pnlTotal = new CustomizeXPanel
            {
                BaseID = "pnlTotal",
                Children =
                {
                    lblTotalAmtForDisplay,
                    lblTotalGSTForDisplay,
                    lblGrandTotalAmt,
                    lblTotalAmt,
                    lblTotalGST
                }
            };

            // The transaction ID field, named by varIDDbFieldName and starting at "0".
            CustomizeXLabel lblID = new CustomizeXLabel { DatabaseFieldName = varIDDbFieldName, FillControlValue = "0", IsVisible = false };

            CustomizeXPanel pnlGroupGeneral = new CustomizeXPanel
            {
                Children =
                {
                    pnlDate,
                    pnlRef,
                }
            };

            // Its JsonPostDataTableName "InsertUpdate" makes the fields inside it post as the
            // header record.
            CustomizeXPanel pnlMain = new CustomizeXPanel
            {
                JsonPostDataTableName = "InsertUpdate",
                Theme = ModLibVariable.EnmThemeOption.Background,
                BaseID = "pnlMain",
                Children =
                {
                    FntGenerateGroupPanel("Customer", pnlCustomer),
                    FntGenerateGroupPanel("General", pnlGroupGeneral),
                    FntGenerateGroupPanel("Total Amount", pnlTotal),

                    new CustomizeXPanel
                    {
                        Theme = ModLibVariable.EnmThemeOption.Light,
                        Children =
                        {
                            pnlCurrency
                        }
                    },

                    lblID
                }
            };

            //---------Method Setting Of This Form--------//
            btnCustSearch.Clicked += async (sender, e) => await SubSearchCustomer();

            // Depends on the decCurrRate column that SubInitData requests for the currency combo.
            cmbCurrency.SelectedIndexChanged += (sender, e) => lblCurrencyRate.FillControlValue = cmbCurrency.SelectedItem("decCurrRate");

            txtRefCodeID.FocusNext += (sender, e) => tctMain.SubChangeTabTo(tpDetails);
            // Mirrors the hidden account number into the visible label each time it changes.
            lblCustAccNo.TextChanged += (sender, e) => { lblCustAccNoToShow.FillControlValue = lblCustAccNo.FillControlValue; };

            return pnlMain;
        }

        private async Task SubSearchCustomer()
        {
            // Uses the virtual factory, so a derived page can supply its own search page; the
            // Disappeared hook is attached here in either case.
            var page = FntGenerateCustomerSearchPage();
            page.Disappeared += FrmCustSearch_Disappeared;
            await Navigation.PushAsync(page);
        }

        private void FrmCustSearch_Disappeared(object sender, EventArgs e)
        {
            (tpHeader.FntFindControlByID("txtRefCodeID") as InterFillControl).Focus();
        }

        /// <summary>
        /// Virtual factory. An override that returns another page must attach its own selection
        /// handler if it wants the header filled.
        /// </summary>
        protected virtual CustomizeXContentPage FntGenerateCustomerSearchPage()
        {
            var frmCustomer = new frmCustomerSearchListing(MessageTag: "Select A Customer",
                                                           IncludeCashSales: blnIncludeCS,
                                                           IncludeAccountReceivables: blnIncludeAR,
                                                           IncludeTradeDebitor: blnIncludeTB)
            {
                MessageControlDirection = EnmStandardControlDirection.Left,
                Title = "Select a Customer"
            };
            frmCustomer.PublicRpt.ItemSelected += PublicRpt_ItemSelected;

            return frmCustomer;
        }

        private async void PublicRpt_ItemSelected(object sender, ModGenVariable.DataGridItemSelectEventArgs e)
        {
            try
            {
                // Takes the JSON row at the index of the tapped layout in the search grid.
                JObject SelectedCustomer = ((sender as CustomizeXGridView).ItemSourceJSon[e.SelectedLayout.Index]) as JObject;

                if (SelectedCustomer != null)
                {
                    blnIsCustSearchRespond = true;      // Set To True to Stop InitialControl Trigger By Tabcontrol Event;

                    // Passes the customer row to SubFillControl with tpHeader as the target.
                    ModLibPublic.SubFillControl(SelectedCustomer, null, null, tpHeader);
                }

                // Closes the search page without animation, even if no row was found.
                await Navigation.PopAsync(false);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Wraps a child panel under a title bar. It changes the child's Theme to Light, and every
        /// title label it makes has the same BaseID "lblHeaderTitle".
        /// </summary>
        public virtual CustomizeXPanel FntGenerateGroupPanel(string varTitle, CustomizeXPanel pnlChild)
        {
            pnlChild.Theme = ModLibVariable.EnmThemeOption.Light;

            CustomizeXPanel pnlMain = new CustomizeXPanel
            {
                Spacing = 0,
                Children =
                {
                    new CustomizeXPanel
                    {
                        Theme = ModLibVariable.EnmThemeOption.PrimaryDark,
                        Children =
                        {
                            new CustomizeXLabel
                            {
                                BaseID = "lblHeaderTitle",
                                Text = varTitle,
                                Theme = ModLibVariable.EnmThemeOption.PrimaryDarkLine
                            }
                        }
                    },

                    pnlChild
                }
            };

            return pnlMain;
        }

        /// <summary>
        /// Builds a label-and-control row. It overwrites the control's layout options, so callers
        /// that need other options must set them after this call.
        /// </summary>
        public virtual CustomizeXPanel FntGenerateInputRow(string varTitle, View ctrlToFill)
        {
            ctrlToFill.HorizontalOptions = LayoutOptions.EndAndExpand;
            ctrlToFill.VerticalOptions = LayoutOptions.Center;

            CustomizeXPanel pnlDetails = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new CustomizeXLabel {HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, Theme = ModLibVariable.EnmThemeOption.Secondary, Text = varTitle},
                    ctrlToFill
                }
            };

            return pnlDetails;
        }

        /// <summary>
        /// Loads the reference code, currency and GST group sources for the page, then fills the
        /// grid. Because it is async void and started from the constructor, errors and completion
        /// are not seen by the caller.
        /// </summary>
        protected virtual async void SubInitData()
        {
            //---------Init Retrieve Data--------//
            CustomizeXComboBox cmbRefCode = (CustomizeXComboBox)tpHeader.FntFindControlByID("cmbRefCode");
            ObservableCollection<JArray> JArrResult = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Sal_RefCodeTbl");
            cmbRefCode.ItemSourceJSon = JArrResult[0];

            CustomizeXComboBox cmbCurrency = (CustomizeXComboBox)tpHeader.FntFindControlByID("cmbCurrency");
            // The extra decCurrRate column is what the currency combo copies into lblCurrencyRate.
            JArrResult = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_CurrencyTbl", "", "decCurrRate");
            cmbCurrency.ItemSourceJSon = JArrResult[0];

            // GST groups of type 1, with varGSTCode and decGSTRate; decGSTRate is what a row's GST
            // checkbox copies into its rate field.
            JArrResult = await ModLibPublic.FntRetrieveComboBoxSource(ModLibVariable.ServiceUrl, this, CancelToken, false, "Adm_GSTGroupTbl", "intGSTGrpTypeID = 1", "varGSTCode\\decGSTRate");
            // Stored before the grid is filled, because each cell's GST combo takes JArrGST at the
            // moment the cell is built.
            JArrGST = JArrResult[0];

            SubInitialRepeaterData(); // Run After Combobox Ready;
        }

        private void SubInitialRepeaterData()
        {
            // The grid source is replaced from Cart, and the totals are then recomputed from the
            // new rows.
            rptItems.ItemSourceJSon = FntGenerateItemRepeaterData("Cart");
            SubCalculateAllItem();
        }

        protected virtual CustomizeXPanel FntGenerateDetailsPanel()
        {
            // rptItems is assigned here, so this runs before anything that uses the grid.
            rptItems = FntGenerateItemRepeater();

            return rptItems.MainLayout;
        }

        protected virtual JArray FntGenerateItemRepeaterData(string varTableName)
        {
            try
            {
                // Cart rows are filtered to the current ServiceUrl; any other table is read
                // without a filter.
                var ListItem = varTableName == "Cart" ?
                                            ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.BulkRetrieve, varTableName, null, new ObservableCollection<string> { "varServerUrl" }, new ObservableCollection<object> { ModLibVariable.ServiceUrl }) :
                                            ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.BulkRetrieve, varTableName, null);

                JArray jArr = new JArray();
                JObject jObj;

                for (int i = 0; i < ListItem.Count; i++)
                {
                    // Each stored row holds its item as JSON in varJsonData; the database key is
                    // copied in as intRunningNo, which remove, duplicate and price actions use to
                    // find the row.
                    jObj = JObject.Parse(ListItem[i].varJsonData);

                    // Add The Primary Key To Json Object;
                    jObj["intRunningNo"] = ListItem[i].intRunningNo;

                    // GST Special Handle;
                    JToken decSelectedPrice = jObj["decSelectedPrice"];
                    // A missing decSelectedPrice counts as 0, which leaves the row's prices as
                    // stored.
                    var SelectedPrice = decSelectedPrice != null ? (double)decSelectedPrice : default(double);

                    if (SelectedPrice > default(double))
                    {
                        jObj["decUnitPriceAfterGST"] = SelectedPrice;

                        var blnIsIncludedGST = jObj["blnIsIncludeGST"] != null && (bool)jObj["blnIsIncludeGST"];
                        // For a positive selected price, the shown price becomes that price and
                        // decUnitPrice is the price without GST. For example, 106 at rate 0.06
                        // with GST included gives 106 / 1.06 = 100; with GST not included it stays
                        // 106.
                        jObj["decUnitPrice"] = FntCalculateUnitPrice((decimal)SelectedPrice, (decimal)jObj["decGSTRate"], blnIsIncludedGST);
                    }

                    jArr.Add(jObj);
                }

                return jArr;
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);

                // After the warning, null becomes the grid source; SubReplaceItemRepeaterData then
                // skips its work because of its null check.
                return null;
            }
        }

        /// <summary>
        /// This Method Will Delete All Old Records In "Cart" Table And Reinsert All Existing Rows Of Repeater;
        /// </summary>
        /// <param name="intExludeInsertRunningNo"></param>
        private void SubReplaceItemRepeaterData(long intExludeInsertRunningNo = 0)
        {
            // Source Must Not Empty;
            if (rptItems.ItemSourceJSon != null)
            {
                // Wipes this server's Cart rows, then writes back each grid row as its full JSON.
                SubClearCart();     // Delete All

                foreach (JObject ItemData in rptItems.ItemSourceJSon)
                {
                    // Skips the row whose intRunningNo equals the argument. With the default 0,
                    // only rows with intRunningNo 0 are skipped.
                    if (Convert.ToInt64(ItemData["intRunningNo"].ToString()) != intExludeInsertRunningNo)
                        ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.Insert, "Cart", ItemData.ToString());
                }
            }
        }

        /// <summary>
        /// Template for one grid row, built per cell by the DataTemplate. The hidden controls carry
        /// the keys and GST data that the handlers find with FntFindMeteorControl. On failure it
        /// reports the error and returns null.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateItemRepeaterViewCell()
        {
            try
            {
                #region Create Control
                var lblInvID = new CustomizeXLabel { DatabaseFieldName = "intInvID", FillControlValue = 0 };
                var lblRunningNo = new CustomizeXLabel { DatabaseFieldName = "intRunningNo", FillControlValue = 0 };
                var lblWarehouseID = new CustomizeXLabel { DatabaseFieldName = "intWarehouseID" };

                var txtGSTRate = new CustomizeXNumericUpDown
                {
                    DatabaseFieldName = "decGSTRate",
                    DecimalPlaces = 2,
                    TabSkip = true,
                };

                // Offers a single option, "N", which is selected from the start, so every row
                // posts charPriority "N".
                var cmbPriority = new CustomizeXComboBox
                {
                    Title = "Priority",
                    DisplayMember = "varDM",
                    ValueMember = "charPriority",
                    DatabaseFieldName = "charPriority",
                    ItemSourceJSon = JArray.Parse("[{\"varDM\": \"N\", \"charPriority\": \"N\"}]"),
                    SelectedIndex = 0,
                    TabSkip = true
                };

                // Hidden, bound to JArrGST; its selected item supplies decGSTRate when the GST
                // checkbox is toggled.
                var cmbGSTGroup = new CustomizeXComboBox
                {
                    Title = "GST Group",
                    DatabaseFieldName = "intGSTGrpID",
                    ItemSourceJSon = JArrGST,
                    IsVisible = false
                };

                var lblItemCodePrint = new CustomizeXLabel
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    DatabaseFieldName = "charItemCodePrint",
                    FontAttributes = FontAttributes.Bold,
                    Theme = ModLibVariable.EnmThemeOption.White
                };

                var lblDesc = new CustomizeXLabel
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Theme = ModLibVariable.EnmThemeOption.Black,
                    DatabaseFieldName = "varDesc",
                    BindFormat = "D:{0}"
                };

                // Fixed text beside the GST checkbox; it does not change with the checkbox state.
                var lblPriceStatus = new CustomizeXLabel
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    FillControlValue = "INC. GST",
                    Theme = ModLibVariable.EnmThemeOption.Black,
                    WidthRequest = 100
                };

                var chkGST = new CustomizeXCheckBox
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    DatabaseFieldName = "blnIsIncludeGST"
                };

                // Quantity is limited to 0 through 999, with the whole text selected on focus.
                var txtQty = new CustomizeXNumericUpDown
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    DatabaseFieldName = "decOrderQty",
                    Placeholder = "Qty",
                    SelectAllWhenFocus = true,
                    WidthRequest = 100,
                    Min = 0,
                    Max = 999,
                    BaseID = "txtQty",
                    ShowThousandSeperators = true,
                };

                var lblStar = new CustomizeXLabel
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontAwesome.FontFamily,
                    FillControlValue = FontAwesome.FATimes,
                    Theme = ModLibVariable.EnmThemeOption.Black,
                };

                // The price the user sees and edits; with the GST checkbox on, this price is taken
                // to include GST.
                var txtUnitPriceAfterGST = new CustomizeXNumericUpDown
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    DatabaseFieldName = "decUnitPriceAfterGST",
                    Placeholder = "Unit Price",
                    SelectAllWhenFocus = true,
                    WidthRequest = 100,
                    Max = 9999999,
                    Min = 0,
                    BaseID = "txtUnitPriceAfterGST",
                    Theme = ModLibVariable.EnmThemeOption.White,
                    DecimalPlaces = 2,
                    ShowThousandSeperators = true,
                };

                // Hidden price without GST, kept to 6 decimal places; SubCalculateAllItem totals
                // use decUnitPrice.
                var txtUnitPrice = new CustomizeXNumericUpDown
                {
                    DatabaseFieldName = "decUnitPrice",
                    IsVisible = false,
                    BaseID = "lblUnitPrice",
                    Theme = ModLibVariable.EnmThemeOption.White,
                    DecimalPlaces = 6
                };

                // Opens the price list for this row's item.
                var btnItemPrice = new CustomizeXButton
                {
                    FontFamily = FontAwesome.FontFamily,
                    HorizontalOptions = LayoutOptions.End,
                    Text = FontAwesome.FAMoney,
                    Theme = ModLibVariable.EnmThemeOption.Primary,
                    ActionOnClicked = btnItemPrice_Clicked,
                    TabSkip = true,
                    FontSize = 20,
                    HeightRequest = 20
                };
                #endregion

                #region Panel Init
                // Keys and GST data the handlers look up with FntFindMeteorControl, such as
                // intRunningNo and decGSTRate.
                CustomizeXPanel pnlHide = new CustomizeXPanel
                {
                    IsVisible = false,
                    Children =
                    {
                        lblInvID,
                        lblWarehouseID,
                        cmbGSTGroup,
                        cmbPriority,
                        lblRunningNo,
                        txtGSTRate
                    }
                };

                CustomizeXPanel pnlQty = new CustomizeXPanel
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    Children =
                    {
                        txtQty,
                        lblStar,
                        txtUnitPriceAfterGST,
                        txtUnitPrice,
                        btnItemPrice
                    }
                };

                CustomizeXPanel pnlDesc = new CustomizeXPanel
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    BaseClass = "pnl-desc",
                    Children =
                    {
                        lblDesc,
                        lblPriceStatus,
                        chkGST,
                    }
                };
                #endregion

                #region Method Link
                chkGST.Toggled += (sender, e) =>
                {
                    // Toggling reloads the rate from the selected GST group, then recomputes the
                    // price without GST, the row and the header totals, in that order.
                    txtGSTRate.FillControlValue = cmbGSTGroup.SelectedItem("decGSTRate");
                    SubCalculateUnitPrice(txtUnitPriceAfterGST, txtGSTRate, chkGST, txtUnitPrice);
                    SubCalculateItem(txtUnitPriceAfterGST, txtQty, txtGSTRate, chkGST);
                    SubCalculateAllItem();
                };

                txtQty.TextChanged += (sender, e) =>
                {
                    // A quantity change leaves prices alone and recomputes the row and the totals.
                    SubCalculateItem(txtUnitPriceAfterGST, txtQty, txtGSTRate, chkGST);
                    SubCalculateAllItem();
                };

                txtUnitPriceAfterGST.TextChanged += (sender, e) =>
                {
                    // A price edit recomputes the price without GST before the row and totals, so
                    // the totals see the new price.
                    SubCalculateUnitPrice(txtUnitPriceAfterGST, txtGSTRate, chkGST, txtUnitPrice);
                    SubCalculateItem(txtUnitPriceAfterGST, txtQty, txtGSTRate, chkGST);
                    SubCalculateAllItem();
                };

                // Focus tracking on both editable boxes blocks hardware scanner input while the
                // user types.
                txtQty.Focused += TxtViewCell_Focused;
                txtQty.Unfocused += TxtViewCell_Unfocused;

                txtUnitPriceAfterGST.Focused += TxtViewCell_Focused;
                txtUnitPriceAfterGST.Unfocused += TxtViewCell_Unfocused;
                #endregion

                // Main
                return new CustomizeXPanel
                {
                    Theme = ModLibVariable.EnmThemeOption.Transparent,
                    BaseClass = "pnl-main",
                    Spacing = Device.OS == TargetPlatform.Android ? 5 : 10,
                    Children =
                    {
                        pnlHide,
                        lblItemCodePrint,
                        pnlDesc,
                        pnlQty
                    }
                };
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }

            return null;
        }

        private void TxtViewCell_Unfocused(object sender, FocusEventArgs e)
        {
            // Restores the icon colour and lets hardware scanner input through again.
            iconScannerMode.IconTextColor = ModGenVariable.MeteorColor.PrimaryText;

            blnIconScannerModeIsFocused = false;
        }

        private void TxtViewCell_Focused(object sender, FocusEventArgs e)
        {
            // Fades the scanner icon to show that scanner input is paused.
            iconScannerMode.IconTextColor = ModGenVariable.MeteorColor.PrimaryFade;
            blnIconScannerModeIsFocused = true;
        }

        #region Calculation
        /// <summary>
        /// Reads quantity, the shown price, the rate and the GST flag from one row's controls and
        /// runs them through FntCalculateTotal, FntCalculateUnitPrice and FntCalculateGST. Text
        /// that Convert.ToDecimal cannot read ends in the warning message.
        /// </summary>
        public virtual void SubCalculateItem(CustomizeXNumericUpDown txtAfterGST, CustomizeXNumericUpDown txtQty, CustomizeXNumericUpDown txtGSTRate, CustomizeXCheckBox chkGST)
        {
            try
            {
                decimal Qty = Convert.ToDecimal(txtQty.FillControlValue);
                decimal UnitPriceAfterGST = Convert.ToDecimal(txtAfterGST.FillControlValue);
                decimal GSTRate = Convert.ToDecimal(txtGSTRate.FillControlValue);
                bool InclGST = chkGST.IsToggled;

                FntCalculateTotal(Qty, UnitPriceAfterGST, GSTRate, InclGST);

                var UnitPrice = FntCalculateUnitPrice(UnitPriceAfterGST, GSTRate, InclGST);
                FntCalculateGST(UnitPrice, GSTRate);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Writes the price without GST into the row's hidden field from the shown price, the rate
        /// and the GST flag. For example, 53 at 0.06 with GST included gives 50.
        /// </summary>
        public virtual void SubCalculateUnitPrice(CustomizeXNumericUpDown txtUnitPriceAfterGST, CustomizeXNumericUpDown txtGSTRate, CustomizeXCheckBox chkGST, CustomizeXNumericUpDown txtUnitPrice)
        {
            try
            {
                decimal UnitPriceAfterGST = Convert.ToDecimal(txtUnitPriceAfterGST.FillControlValue);
                decimal GSTRate = Convert.ToDecimal(txtGSTRate.FillControlValue);
                bool blnIsIncludedGST = chkGST.IsToggled;
                txtUnitPrice.FillControlValue = FntCalculateUnitPrice(UnitPriceAfterGST, GSTRate, blnIsIncludedGST);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }
        #endregion

        /// <summary>
        /// Builds the item grid with duplicate and remove buttons in each row menu, plus history
        /// buttons that depend on access rights.
        /// </summary>
        protected virtual CustomizeXGridView FntGenerateItemRepeater()
        {
            #region Create Menu
            var MenuList = new List<CustomizeXButton>()
            {
                new CustomizeXButton
                {
                    FontFamily = FontAwesome.FontFamily,
                    BaseClass = "mts-menu",
                    Text = FontAwesome.FAFilesO,
                    Theme = ModLibVariable.EnmThemeOption.Primary,
                    FontSize = 20,
                    ActionOnClicked = btnDuplicate_Clicked,
                    TabSkip = true
                },

                new CustomizeXButton
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FATrash,
                    Theme = ModLibVariable.EnmThemeOption.Primary,
                    FontSize = 20,
                    ActionOnClicked = btnRemove_Clicked,
                    TabSkip = true
                }
            };

            // Each history button is inserted at the front. With both rights the order is purchase
            // history, sales history, duplicate, remove.
            if (blnIsAccessRightSalesHistory)
            {
                MenuList.Insert(0, new CustomizeXButton
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FAUpload,
                    Theme = ModLibVariable.EnmThemeOption.Primary,
                    ActionOnClicked = btnSalesHistory_Clicked
                });
            }

            if (blnIsAccessRightPurHistory)
            {
                MenuList.Insert(0, new CustomizeXButton
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FADownload,
                    Theme = ModLibVariable.EnmThemeOption.Primary,
                    ActionOnClicked = btnPurHistory_Clicked
                });
            }
            #endregion

            var rpt = new CustomizeXGridView(new CustomizeXGridViewSetting("Default")
            {
                ItemTemplate = new DataTemplate(FntGenerateItemRepeaterViewCell),
                Theme = ModLibVariable.EnmThemeOption.SecondaryLine,
                MaxColumns = 1,
            })
            {
                // PagePerCount 99999 keeps the whole cart on one page. JsonPostDataTableName makes
                // the rows post as the detail records.
                MenuButton = MenuList,
                HeaderIcon = new List<CustomizeXIconText>() { iconScannerMode, iconSearch },
                SelectedCheck = false,
                ShowRecordHeader = false,
                PagePerCount = 99999,
                JsonPostDataTableName = "InsertUpdate_Details",
                BaseID = "rptItem",
                ActionAfterSourceChanged = SubAfterSourceChanged
            };

            return rpt;
        }

        /// <summary>
        /// Set during remove and duplicate so that reloading the grid does not pull focus to the
        /// first row.
        /// </summary>
        bool blnDisableFocusList = false;

        private void SubAfterSourceChanged()
        {
            // Skips the automatic refocus while a row action is rebuilding the grid.
            if(blnDisableFocusList)
            {
                return;
            }
            ModLibPublic.SubFocusFirstControl(rptItems);
        }

        private void btnRemove_Clicked(object sender, EventArgs e)
        {
            try
            {
                blnDisableFocusList = true;

                InterContainerControl pnl = ModLibPublic.ParentTemplateCell((CustomizeXButton)sender) as InterContainerControl;
                // Reads the row's key from its hidden intRunningNo label.
                long ID = Convert.ToInt64((pnl.FntFindMeteorControl("intRunningNo") as InterFillControl).FillControlValue.ToString());

                // Deletes the record by key, then rewrites Cart from the grid without that row, so
                // the reload below does not bring it back.
                ModLibVariable.SQLiteDatabase.SubDeleteWithPrimaryKey(ID);
                SubReplaceItemRepeaterData(ID);

                SubInitialRepeaterData();
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
            finally
            {
                blnDisableFocusList = false;
            }
        }

        private async void btnSalesHistory_Clicked(object sender, EventArgs e)
        {
            // Opens the history for the grid's selected row, which need not be the row whose menu
            // was tapped.
            await Navigation.PushAsync(new frmSalesHistory(rptItems.ItemSourceJSon[rptItems.SelectedLayoutIndex[0]] as JObject));
        }

        private async void btnPurHistory_Clicked(object sender, EventArgs e)
        {
            // Same as the sales history, but for purchases, again using the selected row.
            await Navigation.PushAsync(new frmPurchaseHistory(rptItems.ItemSourceJSon[rptItems.SelectedLayoutIndex[0]] as JObject));
        }

        private async void btnDuplicate_Clicked(object sender, EventArgs e)
        {
            CustomizeXButton btn = (CustomizeXButton)sender;

            try
            {
                blnDisableFocusList = true;

                InterContainerControl pnl = ModLibPublic.ParentTemplateCell(btn) as InterContainerControl;
                long ID = Convert.ToInt64((pnl.FntFindMeteorControl("intRunningNo") as InterFillControl).FillControlValue.ToString());

                // Finds the grid row with the same intRunningNo through a JSONPath filter.
                JObject SelectedItem = (JObject)rptItems.ItemSourceJSon.SelectToken("[?(@.intRunningNo == " + ID + ")]");

                // Saves all current rows first, then inserts the chosen row once more, tagged with
                // the current ServiceUrl so the Cart filter picks it up.
                SubReplaceItemRepeaterData();
                SelectedItem["varServerUrl"] = ModLibVariable.ServiceUrl;
                ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.Insert, "Cart", SelectedItem.ToString());

                SubInitialRepeaterData();

                // The scroll target is the row count minus one page plus 2. For example, 10 rows
                // with 5 per page gives 7; if the result is below 2, no scroll happens.
                int intScrollTo = rptItems.RowsCount - rptItems.ShowCountPerPage + 2;

                if (intScrollTo >= 2)
                    await rptItems.SubScrollToItemNumber(intScrollTo, false);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
            finally
            {
                blnDisableFocusList = false;
            }
        }

        private async void btnItemPrice_Clicked(object sender, EventArgs e)
        {
            CustomizeXButton btn = (CustomizeXButton)sender;

            try
            {
                InterContainerControl ctrlParent = ModLibPublic.ParentTemplateCell(btn) as InterContainerControl;
                // The cell's key and controls are captured so the callback from the price page can
                // write back into this row.
                long ID = Convert.ToInt64((ctrlParent.FntFindMeteorControl("intRunningNo") as InterFillControl).FillControlValue.ToString());

                JObject SelectedItem = (JObject)rptItems.ItemSourceJSon.SelectToken("[?(@.intRunningNo == " + ID + ")]");

                await Navigation.PushAsync(new frmInventoryPrice((int)SelectedItem["intInvID"],
                                                                 (string)SelectedItem["varDesc"],
                                                                 (varLabel, decSelectedPrice) =>
                                                                 {
                                                                     (ctrlParent.FntFindMeteorControl("decUnitPriceAfterGST") as InterFillControl).FillControlValue = decSelectedPrice;

                                                                     // The callback sets the shown price, then recomputes
                                                                     // the price without GST from the row's current GST
                                                                     // flag and rate.
                                                                     var blnIsIncludedGST = (bool)(ctrlParent.FntFindMeteorControl("blnIsIncludeGST") as InterFillControl).FillControlValue;
                                                                     var decGSTRate = (double)(ctrlParent.FntFindMeteorControl("decGSTRate") as InterFillControl).FillControlValue;
                                                                     (ctrlParent.FntFindMeteorControl("decUnitPrice") as InterFillControl).FillControlValue = FntCalculateUnitPrice(Convert.ToDecimal(decSelectedPrice), Convert.ToDecimal(decGSTRate), blnIsIncludedGST);

                                                                     // Closes the price page after the values are
                                                                     // written.
                                                                     Navigation.PopAsync();
                                                                 }
                                                                )
                                      );
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
            finally
            {
                blnDisableFocusList = false;
            }
        }

        /// <summary>
        /// Recomputes the header totals from the grid's JSON rows, not from the cell controls. Each
        /// row's price without GST is rounded to 6 places for "DO" and 4 otherwise, and quantity to
        /// 2.
        /// </summary>
        public virtual void SubCalculateAllItem()
        {
            try
            {
                CustomizeXLabel lblTotalGST = (tpHeader.FntFindControlByID("lblTotalGST") as CustomizeXLabel);
                CustomizeXLabel lblTotalAmt = (tpHeader.FntFindControlByID("lblTotalAmt") as CustomizeXLabel);
                CustomizeXLabel lblTotalGSTForDisplay = (tpHeader.FntFindControlByID("lblTotalGSTForDisplay") as CustomizeXLabel);
                CustomizeXLabel lblTotalAmtForDisplay = (tpHeader.FntFindControlByID("lblTotalAmtForDisplay") as CustomizeXLabel);
                CustomizeXLabel lblGrandTotalAmt = (tpHeader.FntFindControlByID("lblGrandTotalAmt") as CustomizeXLabel);
                decimal decTotalGSTAmt = 0, decTotalAmt = 0;

                foreach (JObject RepeaterRow in rptItems.ItemSourceJSon)
                {
                    decimal decUnitPrice = Math.Round(decimal.Parse(RepeaterRow["decUnitPrice"].ToString()), varTrxType == "DO" ? 6 : 4);
                    decimal decQty = Math.Round(decimal.Parse(RepeaterRow["decOrderQty"].ToString()), 2);
                    decimal decGSTRate = decimal.Parse(RepeaterRow["decGSTRate"].ToString());

                    // The tiny addend lifts exact halves before banker's rounding. For example,
                    // 0.0000005 would round to 0 at 6 places, but with the addend it rounds to
                    // 0.000001.
                    decimal decItemGSTAmt = Math.Round(decUnitPrice * decGSTRate * decQty + 0.0000000001M, 6);
                    decTotalGSTAmt += decItemGSTAmt;
                    decTotalAmt += Math.Round((decUnitPrice) * (decQty) + 0.0000000001M, 6);
                }

                // GST is rounded to 6 places for "DO", 4 for "SO" and 2 otherwise; the amount is
                // rounded to 6 places for "DO" and 2 otherwise. For example, a price of 9.4340 at
                // qty 1 and rate 0.06 gives GST 0.57, sub 9.43 and total 10.00.
                var GSTAmt = Math.Round(decTotalGSTAmt, varTrxType == "DO" ? 6 : (varTrxType == "SO" ? 4 : 2));
                var TotalAmt = Math.Round(decTotalAmt, varTrxType == "DO" ? 6 : 2);

                lblTotalGST.FillControlValue = GSTAmt;
                lblTotalAmt.FillControlValue = TotalAmt;
                lblTotalGSTForDisplay.FillControlValue = GSTAmt;
                lblTotalAmtForDisplay.FillControlValue = TotalAmt;
                // The grand total is GST plus the amount without GST; for a unit price of 100, qty
                // 2 and rate 0.06 it shows 212.
                lblGrandTotalAmt.FillControlValue = GSTAmt + TotalAmt;
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Rate is a fraction, so a price of 100 at 0.06 gives 6.
        /// </summary>
        public virtual decimal FntCalculateGST(decimal decPrice, decimal decGSTRate)
        {
            return decPrice * decGSTRate;
        }

        /// <summary>
        /// Return Unit Price By Given GST Price And GST Rate;
        /// </summary>
        /// <param name="decUnitPrice"></param>
        /// <param name="decGSTRate"></param>
        /// <param name="blnIncludedGST"></param>
        /// <returns></returns>
        public virtual decimal FntCalculateUnitPrice(decimal decUnitPrice, decimal decGSTRate, bool blnIncludedGST)
        {
            // Removes GST only when the price includes it: 106 at 0.06 gives 100, while a price
            // without GST is returned unchanged.
            if (blnIncludedGST)
                return decUnitPrice / (1 + decGSTRate);
            else
                return decUnitPrice;
        }

        /// <summary>
        /// For 2 at 100 with rate 0.06, the result is 200 when GST is included and 212 when it is
        /// not.
        /// </summary>
        public virtual decimal FntCalculateTotal(decimal decQty, decimal decUnitPrice, decimal decGSTRate, bool blnIncludedGST)
        {
            decimal decResult = decQty * decUnitPrice;

            if (blnIncludedGST)
                return decResult;
            else
                return decResult + (decResult * decGSTRate);
        }
        #endregion

        private void tbiSave_Clicked(object sender, EventArgs e)
        {
            // Goes through SubSaveData, so the same re-entry guard applies.
            SubSaveData();
        }
    }
}
