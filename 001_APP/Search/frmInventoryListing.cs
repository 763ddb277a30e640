/*
 * Shows a paged list of inventory items and keeps a local SQLite "Cart" table in step with the
 * order quantity the user enters on each row. Cart rows are keyed by item ID and the current
 * service URL. The constructor builds the menu buttons allowed by the user's access rights and
 * reads the price field names from the stored Setting JSON. It then builds a one-column grid whose
 * cells come from FntGenerateViewCell and starts loading the first page through
 * SubGenerateRepeaterData. Quantity edits flow into SubUpdateCart, which writes the cart and
 * recounts it into the header cart icon, while SubSetupContentAction copies cart values back into
 * the visible rows on appearing and when a cell is rebound.
 */
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using TorroTec.Public;
using JalsaLin.Public;

using TorroTec.CustomControl;
using IxroNix.Public;

namespace IxroNix.Search
{
    class frmInventoryListing : CustomizeXContentPage
    {
        /// <summary>
        /// Shared by every handler: ItemSourceJSon holds the row JSON, indexed by the same index
        /// that the grid's layouts carry, and SelectedLayoutIndex[0] is the row the menu buttons
        /// act on.
        /// </summary>
        private CustomizeXGridView rptResult = null;
        /// <summary>
        /// Kept from the constructor arguments and passed as the last argument of every data
        /// retrieval.
        /// </summary>
        private Layout<View>[] arrControlPass;
        /// <summary>
        /// Its Text is the number of cart rows for the current service URL;
        /// IconShoppingCart_TextChanged enables it only while that number is not zero.
        /// </summary>
        private CustomizeXIconText iconShoppingCart;
        private List<clsGeneralDBModel> lstSettingData;
        /// <summary>
        /// JSON from the first row of the local Setting table, or null when that table is empty.
        /// </summary>
        private JObject jGARMENIXSetting = null;

        /// <summary>
        /// Price field names read from the settings, each falling back to decListPrice; the display
        /// field is bound to each row's price label, and the default field is also requested from
        /// the server when it differs.
        /// </summary>
        private string varUnitPriceDefaultDatabaseFieldName;
        private string varUnitPriceDisplayDatabaseFieldName;

        private bool blnIsAccessRightSalesHistory;
        private bool blnIsAccessRightPurHistory;

        public frmInventoryListing(params Layout<View>[] arrControl)
        {
            // Computed before the try block so the menu can be filtered on them; the ledger-card
            // right is checked inline below and not stored.
            blnIsAccessRightSalesHistory = ModLibPublic.FntCanAccessRight("charInvSearchViewSalesHistory");
            blnIsAccessRightPurHistory = ModLibPublic.FntCanAccessRight("charInvSearchViewStockInHistory");

            try
            {
                // setup menu button
                List<CustomizeXButton> lstMenuButton = new List<CustomizeXButton>();

                CustomizeXButton btnMoreInfo = new CustomizeXButton()
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FAInfo,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    ActionOnClicked = btnMoreInfo_Clicked
                };

                CustomizeXButton btnItemPrice = new CustomizeXButton()
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FAMoney,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    ActionOnClicked = btnItemPrice_Clicked
                };

                CustomizeXButton btnSalesHistory = new CustomizeXButton()
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FAUpload,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    ActionOnClicked = btnSalesHistory_Clicked
                };

                CustomizeXButton btnPurHistory = new CustomizeXButton()
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FADownload,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    ActionOnClicked = btnPurHistory_Clicked
                };

                CustomizeXButton btnPOBasket = new CustomizeXButton()
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FAShoppingBasket,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    ActionOnClicked = btnPOBasket_Clicked
                };

                CustomizeXButton btnStockLC = new CustomizeXButton()
                {
                    FontFamily = FontAwesome.FontFamily,
                    Text = FontAwesome.FABook,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    FontSize = 20,
                    ActionOnClicked = btnStockLC_Clicked
                };

                // Menu order: more info always first, then sales history and purchase history only
                // with their rights, PO basket always, ledger card only with its right, and item
                // price last.
                lstMenuButton.Add(btnMoreInfo);
                if (blnIsAccessRightSalesHistory)
                {
                    lstMenuButton.Add(btnSalesHistory);
                }
                if (blnIsAccessRightPurHistory)
                {
                    lstMenuButton.Add(btnPurHistory);
                }
                lstMenuButton.Add(btnPOBasket);
                if (ModLibPublic.FntCanAccessRight("charInvSearchViewLedgerCard"))
                {
                    lstMenuButton.Add(btnStockLC);
                }
                lstMenuButton.Add(btnItemPrice);

                // setup default parameter
                arrControlPass = arrControl;
                Title = "Inventory Listing";

                // Starts disabled because the cart has not been counted yet; the first count is
                // set in OnAppearing through SubRefreshCart.
                iconShoppingCart = new CustomizeXIconText()
                {
                    TextBackgroundColor = ModGenPub.MeteorColor.Warning,
                    ActionOnClicked = ShoppingCartIcon_Clicked,
                    IconText = FontAwesome.FAShoppingCart,
                    IconTextColor = Color.White,
                    Theme = ModLibVariable.EnmThemeOption.MenuButton,
                    IconFontSize = 25,
                    IsEnabled = false,
                    BindFormat = " {0} "
                };

                // Subscribed before any Text is assigned, so the first cart count already enables
                // or disables the icon.
                iconShoppingCart.TextChanged += IconShoppingCart_TextChanged;
                // Each cell is created by the DataTemplate calling FntGenerateViewCell;
                // PagePerCount and CurrentPage are later sent with the retrieval request to fetch
                // one page of 100 rows.
                rptResult = new CustomizeXGridView(
                    new CustomizeXGridViewSetting("OneColumn")
                    {
                        MaxColumns = 1,
                        ItemTemplate = new DataTemplate(() => { return FntGenerateViewCell(); }),
                        Theme = ModLibVariable.EnmThemeOption.DefaultXGridView
                    }
                )
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ShowRecordHeader = true,
                    SelectMethod = ModLibVariable.EnmDataGridSelectMethod.Row,
                    PagePerCount = 100,
                    SelectedCheck = false,
                    HeaderIcon = new List<CustomizeXIconText>() { iconShoppingCart },
                    MenuButton = lstMenuButton,
                    Theme = ModLibVariable.EnmThemeOption.DefaultXGridView
                };

                lstSettingData = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Setting");
                // Only the first Setting row is used; with no rows the settings stay null and the
                // defaults below apply.
                jGARMENIXSetting = (lstSettingData.Count == 0) ? null : JObject.Parse(lstSettingData[0].varJsonData);

                // Example: if the settings have no varUnitPriceDefaultDatabaseFieldName key, this
                // is "decListPrice"; if both keys are missing, both names are equal and the field
                // list in SubGenerateRepeaterData asks for decListPrice only once.
                varUnitPriceDefaultDatabaseFieldName = (jGARMENIXSetting == null || jGARMENIXSetting["varUnitPriceDefaultDatabaseFieldName"] == null) ? "decListPrice" : jGARMENIXSetting["varUnitPriceDefaultDatabaseFieldName"].ToString();
                varUnitPriceDisplayDatabaseFieldName = (jGARMENIXSetting == null || jGARMENIXSetting["varUnitPriceDisplayDatabaseFieldName"] == null) ? "decListPrice" : jGARMENIXSetting["varUnitPriceDisplayDatabaseFieldName"].ToString();

                // build the content
                Content = new CustomizeXPanel()
                {
                    Spacing = 0,
                    Children = { rptResult.MainLayout }
                };


                // Hands the loader to the grid as its AppendResult callback, then starts the first
                // load; the loader is async void, so the constructor returns before any data
                // arrives.
                rptResult.AppendResult = SubGenerateRepeaterData;
                SubGenerateRepeaterData();

                CustomizeXTextBox txtListPrice = new CustomizeXTextBox();

                CustomizeXComboBox cmbListPrice = new CustomizeXComboBox();

                txtListPrice.TextChanged += (sender, e) =>
                {
                    cmbListPrice.DatabaseFieldName = (sender as CustomizeXTextBox).Text;
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The cart count text is trimmed before it is compared, so a value such as " 0 " still
        /// counts as empty and disables the icon.
        /// </summary>
        private void IconShoppingCart_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (iconShoppingCart.Text.Trim() != "0")
            {
                iconShoppingCart.IsEnabled = true;
            }
            else
            {
                iconShoppingCart.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs on the first showing and again after any pushed page is popped, so quantities and
        /// the cart count reflect changes made elsewhere, for example on the price page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SubRefreshCart();
        }

        /// <summary>
        /// With exactly two pages on the navigation stack, the transaction selection page is
        /// pushed; otherwise two pages are popped from the Detail navigation page of the root
        /// MasterDetailPage.
        /// </summary>
        private async void ShoppingCartIcon_Clicked(object sender, EventArgs e)
        {
            if (Navigation.NavigationStack.Count == 2)
            {
                // came from main menu
                await Navigation.PushAsync(new IxroNix.Transaction.frmTransactionSelect());
            }
            else
            {
                // came from outside app (use clear stack)
                await ((ModProjectVariable.frmRootLoad as MasterDetailPage).Detail as NavigationPage).PopAsync();
                await ((ModProjectVariable.frmRootLoad as MasterDetailPage).Detail as NavigationPage).PopAsync();
            }
        }

        /// <summary>
        /// Shows the image badge, which is the label's parent panel, only when the image count text
        /// is not "0".
        /// </summary>
        private void LblImgQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {
            CustomizeXLabel imgLabel = (CustomizeXLabel)sender;
            if (imgLabel.Text != "0")
            {
                (imgLabel.Parent as View).IsVisible = true;
            }
            else
            {
                (imgLabel.Parent as View).IsVisible = false;
            }
        }

        /// <summary>
        /// Resyncs every layout that is bound to a row, meaning its index is not -1, from the cart,
        /// then recounts the cart into the header icon.
        /// </summary>
        private void SubRefreshCart()
        {
            ModLibPublic.ForEach(rptResult.AllLayouts.Where(m => !(m.Index == -1)).ToList(), m =>
            {
                SubSetupContentAction(m.View, m.Index);
            });

            // Counts only cart rows whose varServerUrl matches the current service URL, so carts
            // for other servers do not add to the badge.
            iconShoppingCart.Text = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Cart", null, new ObservableCollection<string>() { "varServerUrl" }, new ObservableCollection<object>() { ModLibVariable.ServiceUrl }).Count().ToString();
        }

        /// <summary>
        /// Only container cells are handled. When a cart row exists for this item and server, its
        /// decOrderQty and decSelectedPrice are written into the row JSON and the cell; otherwise
        /// the quantity is reset to 0 and the price label shows whatever price the row JSON already
        /// holds.
        /// </summary>
        private void SubSetupContentAction(View v, int intIndex)
        {
            if (v is InterContainerControl)
            {
                int intInvID = (int)rptResult.ItemSourceJSon[intIndex]["intInvID"];
                List <clsGeneralDBModel> lstCartData = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Cart", null,
                        new ObservableCollection<string>() { "intInvID", "varServerUrl" },
                        new ObservableCollection<object>() { intInvID, ModLibVariable.ServiceUrl });

                if (lstCartData.Count > 0)
                {
                    JObject jData = JObject.Parse(lstCartData[0].varJsonData);

                    double decQty = lstCartData.Count > 0 ? (double)jData["decOrderQty"] : 0;
                    double decSelectedPrice = lstCartData.Count > 0 ? (double)jData["decSelectedPrice"] : 0;

                    // Writing the cart values into the row JSON keeps the grid data consistent
                    // with what the cell shows.
                    rptResult.ItemSourceJSon[intIndex]["decOrderQty"] = decQty;
                    rptResult.ItemSourceJSon[intIndex]["decSelectedPrice"] = decSelectedPrice;

                    InterContainerControl pnl = v as InterContainerControl;
                    CustomizeXLabel lblSelectedPrice = pnl.FntFindControlByID("lblSelectedPrice") as CustomizeXLabel;
                    CustomizeXTextBox txtOrderQty = pnl.FntFindMeteorControl("decOrderQty") as CustomizeXTextBox;

                    if (lblSelectedPrice != null)
                    {
                        lblSelectedPrice.FillControlValue = decSelectedPrice;
                    }
                    if (txtOrderQty != null)
                    {
                        txtOrderQty.FillControlValue = decQty;
                    }
                }
                else
                {
                    InterContainerControl pnl = v as InterContainerControl;
                    CustomizeXTextBox txtOrderQty = pnl.FntFindMeteorControl("decOrderQty") as CustomizeXTextBox;
                    CustomizeXLabel lblSelectedPrice = pnl.FntFindControlByID("lblSelectedPrice") as CustomizeXLabel;

                    if (txtOrderQty != null)
                    {
                        txtOrderQty.FillControlValue = 0;
                    }
                    if (lblSelectedPrice != null)
                    {
                        // Shows a price set earlier by the price page even when the item is not in
                        // the cart; if the row has no decSelectedPrice, the nullable cast gives
                        // null and the label shows 0.
                        lblSelectedPrice.FillControlValue = (double?)rptResult.ItemSourceJSon[intIndex]["decSelectedPrice"] ?? 0;
                    }
                }
            }
        }

        void RptResult_ItemSelected(object sender, SelectedItemChangedEventArgs e, CustomizeXButton btnAddToCart)
        {
            // The selected item's string form is parsed as the row index, which is then used to
            // read intInvID for the cart query.
            int intIndex = System.Convert.ToInt32(e.SelectedItem.ToString());
            string varInvID = ((sender as CustomizeXGridView).ItemSourceJSon[intIndex]["intInvID"]).ToString();

            ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Cart", null,
            new ObservableCollection<string>() { "intInvID", "varServerUrl" },
            new ObservableCollection<object>() { varInvID, ModLibVariable.ServiceUrl });
        }

        // do all the update to the cart database
        private void SubUpdateCart(EventArgs e, View pnl, double decQty = -1, double decSelectedPrice = -1)
        {
            try
            {
                // Any price that is not positive, including the default of -1, is stored as 0.
                decSelectedPrice = (decSelectedPrice > 0) ? decSelectedPrice : 0;

                // Maps the cell panel back to its grid layout; when this returns null the cart is
                // left unchanged, but the recount below still runs.
                CustomizeXGridViewLayout customLayout = rptResult.FntRetrieveLayout(pnl);

                if (customLayout != null)
                {
                    JObject jData = (JObject)rptResult.ItemSourceJSon[customLayout.Index];

                    // A positive quantity adds or updates the cart entry from the row JSON; zero
                    // or the default of -1 deletes this item's cart row for the current server.
                    // For example, pressing minus from 1 to 0 removes the item.
                    if (decQty > 0)
                    {
                        ModGARMENIXPublic.SubAddStockInfoToCartDatabase(jData, decQty, decSelectedPrice);
                    }
                    else
                    {
                        ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Delete, "Cart", null,
                            new ObservableCollection<string>() { "intInvID", "varServerUrl" },
                            new ObservableCollection<object>() { (jData["intInvID"] as JValue).Value, ModLibVariable.ServiceUrl });
                    }
                }

                // re-count cart
                List<clsGeneralDBModel> lstCartData = ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.Select, "Cart", null,
                        new ObservableCollection<string>() { "varServerUrl" },
                        new ObservableCollection<object>() { ModLibVariable.ServiceUrl });

                // Setting the text raises IconShoppingCart_TextChanged, which enables or disables
                // the icon for the new count.
                iconShoppingCart.Text = lstCartData.Count().ToString();
            }
            catch (Exception ex)
            {
                // Failures are shown as a warning message and not rethrown, so a cart error does
                // not break the quantity editor.
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
            }
        }

        async void btnMoreInfo_Clicked(object sender, EventArgs e)
        {
            // Like the other menu handlers, it acts on the first selected layout, which the grid
            // allows one at a time with row selection.
            await Navigation.PushAsync(new frmMoreInfo((int)rptResult.ItemSourceJSon[rptResult.SelectedLayoutIndex[0]]["intInvID"]));
        }

        /// <summary>
        /// Opens the price page for the selected item with a callback. The callback finds the cell
        /// containing the clicked button, reads its current quantity, shows the chosen price and
        /// stores it in the row JSON. It updates the cart only when the quantity is positive, then
        /// pops back to this page.
        /// </summary>
        async void btnItemPrice_Clicked(object sender, EventArgs e)
        {
            try
            {
                JObject jItemData = rptResult.ItemSourceJSon[rptResult.SelectedLayoutIndex[0]] as JObject;

                await Navigation.PushAsync(new frmInventoryPrice((int)jItemData["intInvID"], (string)jItemData["varDesc"], (string varLabel, double decSelectedPrice) =>
                {
                    var pnl = ModLibPublic.ParentTemplateCell(sender as CustomizeXButton) as InterContainerControl;
                    var nudOrderQty = pnl.FntFindMeteorControl("decOrderQty") as CustomizeXNumericUpDown;
                    double decQty = nudOrderQty.NumericValue;

                    var lblSelectedPrice = pnl.FntFindControlByID("lblSelectedPrice") as InterFillControl;

                    lblSelectedPrice.FillControlValue = decSelectedPrice;
                    // Storing the price in the row JSON lets SubSetupContentAction show it again
                    // even when the item is not in the cart.
                    jItemData["decSelectedPrice"] = decSelectedPrice;

                    if (decQty > 0)
                    {
                        SubUpdateCart(e, pnl.FntFindControlByID("pnlContainer"), decQty, decSelectedPrice);
                    }

                    // Returning here triggers OnAppearing, which resyncs all rows from the cart.
                    Navigation.PopAsync();
                }));
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
            }
        }

        /// <summary>
        /// The history, basket and ledger pages each receive the selected row's full JSON rather
        /// than only its ID.
        /// </summary>
        async void btnSalesHistory_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new frmSalesHistory(rptResult.ItemSourceJSon[rptResult.SelectedLayoutIndex[0]] as JObject));
        }

        async void btnPurHistory_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new frmPurchaseHistory(rptResult.ItemSourceJSon[rptResult.SelectedLayoutIndex[0]] as JObject));
        }

        async void btnPOBasket_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new frmPOBasket(rptResult.ItemSourceJSon[rptResult.SelectedLayoutIndex[0]] as JObject));
        }

        async void btnStockLC_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new frmStockLedger(rptResult.ItemSourceJSon[rptResult.SelectedLayoutIndex[0]] as JObject));
        }

        /// <summary>
        /// Requests one page through SubInventorySelect on GARMENIXClass.clsInvMaster with the
        /// user's credentials, the grid's current page and page size, and the filter controls, then
        /// merges the first result set into the grid. Example field list: if the display field is
        /// "decPrice2" and the default is "decListPrice", the list ends with
        /// ",decPrice2,decListPrice"; if they are equal, only one name is added.
        /// </summary>
        async void SubGenerateRepeaterData()
        {
            try
            {
                var returnResult = await ModLibPublic.FntGeneralRetrieveData(
                    this, CancelToken, "",
                    ModLibVariable.EnmRetrieveDataBehaviour.Select2,
                    new ObservableCollection<string>() { null },
                    new ObservableCollection<string>() { "SearchProperty" },
                    new ObservableCollection<string>() { "intRecordCount,intInvID,varBrandNm,charItemCode,varDesc,varModel,decQtyOnHand,intImageCount,intWarehouseID,decSalGSTRate,intSalGSTGrpID," + varUnitPriceDisplayDatabaseFieldName + (varUnitPriceDisplayDatabaseFieldName != varUnitPriceDefaultDatabaseFieldName ? "," + varUnitPriceDefaultDatabaseFieldName:"") },
                    new ObservableCollection<string>() { null },
                    new ObservableCollection<string>() { "SubInventorySelect" }, new ObservableCollection<string>() { "GARMENIXClass.clsInvMaster" }, new ObservableCollection<string>() { ModLibVariable.charUserID }, new ObservableCollection<string>() { ModLibVariable.charPassword }, new ObservableCollection<int>() { 0 }, new ObservableCollection<string>() { null }, new ObservableCollection<int>() { rptResult.CurrentPage }, new ObservableCollection<int>() { rptResult.PagePerCount }, new ObservableCollection<Layout<View>[]>() { arrControlPass });

                rptResult.SubMergeData(returnResult[0]);
            }
            catch(Exception ex)
            {
                // Load errors are shown as a warning, and the grid keeps whatever data it already
                // had.
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
            }

        }

        /// <summary>
        /// Builds one grid cell: labels bind to row fields through DatabaseFieldName, while
        /// lblSelectedPrice and pnlContainer get BaseIDs so FntFindControlByID can find them. The
        /// quantity box binds to decOrderQty so FntFindMeteorControl can find it.
        /// </summary>
        private CustomizeXPanel FntGenerateViewCell()
        {
            #region "creating control"
            CustomizeXLabel lblItemCode = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelXL,
                DatabaseFieldName = "charItemCode",
                LineBreakMode = LineBreakMode.TailTruncation
            };

            CustomizeXLabel lblDescription = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelL,
                DatabaseFieldName = "varDesc",
                BindFormat = "D: {0}",
                LineBreakMode = LineBreakMode.TailTruncation
            };

            CustomizeXLabel lblModel = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelL,
                DatabaseFieldName = "varModel",
                BindFormat = "M: {0}",
                LineBreakMode = LineBreakMode.TailTruncation
            };

            CustomizeXLabel lblBrand = new CustomizeXLabel()
            {
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelL,
                DatabaseFieldName = "varBrandNm",
                BindFormat = "B: {0}",
                LineBreakMode = LineBreakMode.TailTruncation
            };

            CustomizeXLabel lblItemImgSign = new CustomizeXLabel()
            {
                Text = FontAwesome.FAFileImageO,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = FontAwesome.FontFamily,
                TextColor = Color.White,
                FontSize = 14
            };

            CustomizeXLabel lblImgCount = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontSize = 14,
                DatabaseFieldName = "intImageCount"
            };

            // Bound to the configured display price field, so it changes with the settings read in
            // the constructor.
            CustomizeXLabel lblListPrice = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.End,
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelXL,
                DatabaseFieldName = varUnitPriceDisplayDatabaseFieldName,
                BindFormat = "$: {0:N2}"
            };

            // Has no database field; its value comes from the cart or the price page, and its
            // BaseID is how those paths locate it.
            CustomizeXLabel lblSelectedPrice = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.End,
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelL,
                BindFormat = "$: {0:N2}",
                BaseID = "lblSelectedPrice",
                FillControlValue = 0
            };

            CustomizeXLabel lblQuantity = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.End,
                Theme = ModLibVariable.EnmThemeOption.DefaultLabelL,
                DatabaseFieldName = "decQtyOnHand",
                BindFormat = "Q: {0:N0}"
            };

            // Hidden until LblImgQuantity_TextChanged sees a non-zero image count.
            CustomizeXPanel pnlImgQty = new CustomizeXPanel
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = ModGenPub.MeteorColor.Primary,
                Padding = new Thickness(4, 2),
                Spacing = 2,
                Children = { lblItemImgSign, lblImgCount },
                IsVisible = false,
            };
            lblImgCount.TextChanged += LblImgQuantity_TextChanged;

            // decOrderQty is not in the retrieved field list; it starts at 0 and is filled from
            // the cart by SubSetupContentAction.
            CustomizeXNumericUpDown txtQty = new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                DatabaseFieldName = "decOrderQty",
                WidthRequest = 60,
                FillControlValue = 0
            };

            CustomizeXLabel lblPlus = new CustomizeXLabel()
            {
                BackgroundColor = ModGenPub.MeteorColor.Success,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = FontAwesome.FontFamily,
                Text = FontAwesome.FAPlus,
                TextColor = Color.White,
                HeightRequest = 30,
                WidthRequest = 30,
                FontSize = 12
            };

            CustomizeXLabel lblMinus = new CustomizeXLabel()
            {
                BackgroundColor = ModGenPub.MeteorColor.Danger,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = FontAwesome.FontFamily,
                Text = FontAwesome.FAMinus,
                TextColor = Color.White,
                HeightRequest = 30,
                WidthRequest = 30,
                FontSize = 12
            };

            CustomizeXPanel pnlButton = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Spacing = 0,
                Children = { lblMinus, lblPlus }
            };

            CustomizeXPanel pnlItemInfo = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = 0,
                Spacing = 0,
                Children = { lblItemCode, lblDescription, lblModel, lblBrand }
            };

            CustomizeXPanel pnlPriceStock = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                Padding = new Thickness(0),
                Spacing = 0,
                Children = { lblListPrice, lblSelectedPrice, lblQuantity, pnlImgQty }
            };

            CustomizeXPanel pnlQuantity = new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 60,
                Padding = new Thickness(0),
                Spacing = 0,
                Children = { txtQty, pnlButton }
            };

            // Gives the quantity column extra left padding on iOS only.
            Device.OnPlatform(
                iOS: () =>
                {
                    pnlQuantity.Padding = new Thickness(15, 0, 0, 0);
                }
                );

            // Its BaseID lets the price callback pass this panel to SubUpdateCart, which then maps
            // it back to a grid layout with FntRetrieveLayout.
            CustomizeXPanel pnlContainer = new CustomizeXPanel()
            {
                Orientation = StackOrientation.Horizontal,
                BaseID = "pnlContainer",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Theme = ModLibVariable.EnmThemeOption.DefaultXPanelVM,
                Children = { pnlItemInfo, pnlPriceStock, new CustomizeXPanel() { WidthRequest = 5 }, pnlQuantity }
            };

            #endregion

            #region "Attach Action"

            // Adds 1 by reparsing the current value from its string form; every change raises
            // TextChanged and so updates the cart.
            lblPlus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    txtQty.FillControlValue = double.Parse(txtQty.FillControlValue.ToString()) + 1;
                })
            });

            lblMinus.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Decrements only while the value is above 0, so these buttons never make the
                    // quantity negative; reaching 0 deletes the cart row.
                    double decCur = double.Parse(txtQty.FillControlValue.ToString());

                    if (decCur > 0)
                    {
                        txtQty.FillControlValue = decCur - 1;
                    }
                })
            });

            // Every quantity change writes to the cart with the current price label value. For
            // example, a quantity of 2 with a label value of 12.5 calls SubUpdateCart(e,
            // pnlContainer, 2, 12.5), which stores the item with quantity 2 and price 12.5.
            txtQty.TextChanged += (sender, e) =>
            {
                try
                {
                    SubUpdateCart(e, pnlContainer, txtQty.NumericValue, double.Parse(lblSelectedPrice.FillControlValue.ToString()));
                }
                catch (Exception ex)
                {
                    MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
                }

            };

            // A change of item code means the cell now shows a row's data, so the quantity and
            // selected price are reloaded from the cart for that row; layouts with index -1 are
            // skipped, as in SubRefreshCart.
            lblItemCode.TextChanged += (sender, e) =>
            {
                if (rptResult.FntRetrieveLayout(pnlContainer) != null)
                {
                    if (rptResult.FntRetrieveLayout(pnlContainer).Index != -1)
                    {
                        SubSetupContentAction(pnlContainer, rptResult.FntRetrieveLayout(pnlContainer).Index);
                    }
                }
            };


            #endregion

            // The container is returned as the cell's root view, which FntRetrieveLayout and
            // SubSetupContentAction both rely on.
            return pnlContainer;
        }
    }
}
