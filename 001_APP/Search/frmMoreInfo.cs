/*
 * Shows a read-only detail page for one inventory item, identified by an integer ID. The
 * constructor builds a fixed stack of title strips and field panels inside a scroll view. It then
 * starts an asynchronous load that sends three requests: one for the item's fields, and two for
 * monthly sales and monthly purchase rows. The first result fills every control in the layout
 * whose DatabaseFieldName matches a returned field. The other two results are turned into
 * month-and-quantity rows split across two columns. When the hidden image-count label receives its
 * text, one remote picture per counted image is added to the slider; the nested panel classes only
 * lay out captions and bound labels.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using TorroTec.CustomControl;
using TorroTec;
using PeldaVia.Public;
using PeldaVia.Class;
using PeldaVia.Interface;
using Newtonsoft.Json.Linq;

namespace IxroNix.Search
{
    class frmMoreInfo : CustomizeXContentPage
    {
        /// <summary>
        /// Holds a single numeric control that carries intInvID under the "SearchProperty" table
        /// name. It is passed as the control set for both monthly requests; the item request gets a
        /// null entry instead.
        /// </summary>
        CustomizeXPanel pnlSearch;
        /// <summary>
        /// Item ID given at construction. It is used in the first request's parameter list and in
        /// every image file name.
        /// </summary>
        int intInvID;
        CustomizeXScrollView svPanel;
        /// <summary>
        /// The sales and purchase panels start empty. They receive their two-column month rows only
        /// after the load finishes, so at first their title strips show with nothing beneath them.
        /// </summary>
        CustomizeXPanel pnlLayout, pnlSalesQuantity = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.ControlYellow }, pnlPurchaseQuantity = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.ControlYellow };
        /// <summary>
        /// Receives image sources from the count handler, and is hidden when the count is "0".
        /// </summary>
        CustomizeXPictureBoxSlide listPictureBox = new CustomizeXPictureBoxSlide() { intLoadWhenInit = 3, intLoadItemNo = 3, BackgroundColor = Color.White, ResizeMeasurement = ModLibVariable.EnmMeasurement.Height};
        /// <summary>
        /// Hidden label bound to intImageCount. Its text change is what drives image loading in
        /// LblForintImageCount_TextChanged.
        /// </summary>
        CustomizeXLabel lblForintImageCount = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = false, DatabaseFieldName = "intImageCount" };

        /// <summary>
        /// Builds the whole layout synchronously, then calls the async loader without awaiting it.
        /// The constructor therefore returns while the data is still being fetched.
        /// </summary>
        public frmMoreInfo(int intInvID)
        {
            Title = "More Info";
            Icon = "icon.png";
            this.intInvID = intInvID;
            //----Panel----
            pnlSearch = new CustomizeXPanel() { JsonPostDataTableName = "SearchProperty" };
            // The item ID is given to this control as its value, alongside its use as the first
            // request's parameter.
            pnlSearch.Children.Add(new CustomizeXNumericUpDown() { DatabaseFieldName = "intInvID", FillControlValue = intInvID });

            pnlLayout = new CustomizeXPanel();
            // The order of children here is the on-screen order from top to bottom. Each
            // pnlStandardHeader titles the panel added right after it.
            pnlLayout.Children.Add(new pnlSKU());
            pnlLayout.Children.Add(lblForintImageCount);
            pnlLayout.Children.Add(listPictureBox);
            pnlLayout.Children.Add(new pnlStandardHeader("Full Description"));
            pnlLayout.Children.Add(new pnlFullInfo("varLongDesc"));
            pnlLayout.Children.Add(new pnlStandardHeader("Full Model"));
            pnlLayout.Children.Add(new pnlFullInfo("varLongModel"));
            pnlLayout.Children.Add(new pnlStandardHeader("General"));
            pnlLayout.Children.Add(new pnlGeneralInfo());
            pnlLayout.Children.Add(new pnlStandardHeader("Supersede"));
            pnlLayout.Children.Add(new pnlFullInfo("varOENo"));
            pnlLayout.Children.Add(new pnlStandardHeader("Note"));
            pnlLayout.Children.Add(new pnlFullInfo("varNote"));
            pnlLayout.Children.Add(new pnlStandardHeader("Price / Cost"));
            pnlLayout.Children.Add(new pnlPriceCostDetails());
            pnlLayout.Children.Add(new pnlStandardHeader("Quantity"));
            pnlLayout.Children.Add(new pnlQuantityDetails());
            pnlLayout.Children.Add(new pnlStandardHeader("Sales Quantity"));
            pnlLayout.Children.Add(pnlSalesQuantity);
            pnlLayout.Children.Add(new pnlStandardHeader("Purchase Quantity"));
            pnlLayout.Children.Add(pnlPurchaseQuantity);

            // The scroll view wraps the long stack so it can scroll, and pnlMain wraps the scroll
            // view as the page content.
            svPanel = new CustomizeXScrollView { Content = pnlLayout };

            CustomizeXPanel pnlMain = new CustomizeXPanel();
            pnlMain.Children.Add(svPanel);

            Content = pnlMain;

            // Fire-and-forget call. Errors from it are reported through the message control inside
            // the loader rather than thrown to the constructor.
            SubRetrieveData(new Layout<View>[] { });

            this.Disappearing += FrmMoreInfo_Disappearing;
        }

        private void FrmMoreInfo_Disappearing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends all three requests in one call, then builds the page from the results by position:
        /// index 0 is the item record, 1 the monthly sales rows and 2 the monthly purchase rows.
        /// Every parallel list passed in has exactly three entries, one per request, and they must
        /// stay aligned when a request is added or removed.
        /// </summary>
        async private void SubRetrieveData(params Layout<View>[] arrControl)
        {
            try
            {
                // The comma-separated field list in the first entry names every DatabaseFieldName
                // bound by the panels below, including intImageCount, charItemCode and all price
                // and quantity fields.
                ObservableCollection<JArray> arrRetrievedJArray = await ModLibPublic.FntGeneralRetrieveData(this, CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Standard,
                    new ObservableCollection<string>() {
                        intInvID.ToString(),
                        null,
                        null
                    },
                    new ObservableCollection<string>() {
                        "InsertUpdate",
                        "Inv_MonthlySales",
                        "Inv_MonthlyPurchase",
                    },
                    new ObservableCollection<string>() {
                        "varNote,charSuppItemCode,intImageCount,varDesc,varModel,varLongDesc,varLongModel,varBrandDesc,varGrpDesc,varItemTypeDesc,varOENo,charOEM,varInnerDiameter,varOuterDiameter,varHeight,varSize,varWeight,charLocation,charLocation2,charLocation3,charDiscCode,varCountryNm,varSpare1,varSpare2,varSpare3,varSpare4,varSpare5,varSpare6,varSpare7,varSpare8,varSpare9,varSpare10,charItemCode,decAvgCost,decListPrice,decCost,decMinimumSP,decMaxSP,varSellingPrice1,varSellingPrice2,varSellingPrice3,varSellingPrice4,varSellingPrice5,decONSOOrder,decOnOrder,decQtyOnHand,decOnFaulty",
                        null,
                        null,
                    },
                    new ObservableCollection<string>() {
                        null,
                        null,
                        null
                    },
                    new ObservableCollection<string>() {
                        "SubSearchForMoreInfoByIDSelect",
                        "FntRetrieveMonthlySales",
                        "FntRetrieveMonthlyPurchase"
                    },
                    new ObservableCollection<string>() {
                        "GARMENIXClass.clsInvMaster",
                        "GARMENIXClass.clsInvMaster",
                        "GARMENIXClass.clsInvMaster"
                    },
                    new ObservableCollection<string>() {
                        ModLibVariable.charUserID,
                        ModLibVariable.charUserID,
                        ModLibVariable.charUserID
                    },
                    new ObservableCollection<string>() {
                        ModLibVariable.charPassword,
                        ModLibVariable.charPassword,
                        ModLibVariable.charPassword
                    },
                    new ObservableCollection<int>()
                        {
                            0,
                            0,
                            0
                        },
                    new ObservableCollection<string>() {
                        null,
                        null,
                        null
                    },
                    new ObservableCollection<int>()
                        {
                            0,
                            0,
                            0
                        },
                    new ObservableCollection<int>()
                        {
                            0, 0, 0
                        },
                    new ObservableCollection<Layout<View>[]>() {
                        new Layout<View>[] { null },
                        new Layout<View>[] { pnlSearch },
                        new Layout<View>[] { pnlSearch }
                    },
                    null, null, null);

                // Subscribed before SubFillControl runs, so a text change made to the label while
                // pnlLayout is filled reaches the handler.
                lblForintImageCount.TextChanged += LblForintImageCount_TextChanged;

                // Only the first row of the first result is used. It fills the controls inside
                // pnlLayout by field name, which sets the SKU, description, general, price and
                // quantity labels.
                ModLibPublic.SubFillControl(arrRetrievedJArray[0][0] as JObject, null, null, pnlLayout);

                // The left column takes rows 1 to 6 and the right column takes the rest.
                CustomizeXPanel pnSales0to6 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.StartAndExpand };
                CustomizeXPanel pnSales6to12 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.End };

                // The loop starts at index 1, so row 0 of the sales result is not shown. Each
                // remaining row must have intMthIndex and decTotalQty. For example, a row with
                // intMthIndex 0 is captioned MTH1, and a decTotalQty of 12.5 shows as 12.50
                // through the N2 format.
                for (int i = 1; i < arrRetrievedJArray[1].Count; i++)
                {
                    // One horizontal row per month: a bold caption, a colon, then the formatted
                    // quantity, each 70 units wide except the colon.
                    CustomizeXPanel pn = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };

                    //---For Panel Foot Label MTH-----
                    pn.Children.Add(new CustomizeXLabel() { Text = "MTH" + ((int)arrRetrievedJArray[1][i]["intMthIndex"] + 1), FontAttributes = FontAttributes.Bold, Theme = ModLibVariable.EnmThemeOption.WhiteOnYellow, WidthRequest = 70 });

                    //---For Panel Foot Label :-----
                    pn.Children.Add(new CustomizeXLabel() { Text = ":" });

                    //---For Panel Foot Label Value of X-----
                    pn.Children.Add(new CustomizeXLabel() { FillControlValue = arrRetrievedJArray[1][i]["decTotalQty"], Theme = ModLibVariable.EnmThemeOption.BlackOnWhite, WidthRequest = 70, BindFormat = "{0:N2}" });

                    // With 13 rows, indices 1 to 6 go left and 7 to 12 go right, giving six months
                    // per column.
                    if (i < 7) { pnSales0to6.Children.Add(pn); }
                    else { pnSales6to12.Children.Add(pn); }
                }

                // The column panels are attached only after they are fully populated.
                pnlSalesQuantity.Children.Add(pnSales0to6);
                pnlSalesQuantity.Children.Add(pnSales6to12);

                CustomizeXPanel pnPur0to6 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.StartAndExpand };
                CustomizeXPanel pnPur6to12 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.End };

                // Same layout as the sales block, applied to the purchase result at index 2. It
                // also starts from row 1, so row 0 is not shown.
                for (int i = 1; i < arrRetrievedJArray[2].Count; i++)
                {
                    CustomizeXPanel pn = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };

                    //---For Panel Foot Label MTH-----
                    pn.Children.Add(new CustomizeXLabel() { Text = "MTH" + ((int)arrRetrievedJArray[2][i]["intMthIndex"] + 1), WidthRequest = 70, Theme = ModLibVariable.EnmThemeOption.WhiteOnYellow, FontAttributes = FontAttributes.Bold });

                    //---For Panel Foot Label :-----
                    pn.Children.Add(new CustomizeXLabel() { Text = ":" });

                    //---For Panel Foot Label Value of X-----
                    pn.Children.Add(new CustomizeXLabel() { Theme = ModLibVariable.EnmThemeOption.BlackOnWhite, FillControlValue = arrRetrievedJArray[2][i]["decTotalQty"], WidthRequest = 70, BindFormat = "{0:N2}" });

                    // Same split as for sales: indices below 7 fill the left column.
                    if (i < 7) { pnPur0to6.Children.Add(pn); }
                    else { pnPur6to12.Children.Add(pn); }
                }

                pnlPurchaseQuantity.Children.Add(pnPur0to6);
                pnlPurchaseQuantity.Children.Add(pnPur6to12);
            }
            catch (Exception ex)
            {
                // Any exception from the requests, from indexing into the results or from the JSON
                // casts ends the load here and is shown as an error message. Rows already added
                // stay on the page.
                base.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Error, true);
            }
        }

        /// <summary>
        /// Runs on each text change of the hidden count label. Each run appends to ImageSources
        /// without clearing it first.
        /// </summary>
        private void LblForintImageCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A count of "0" hides the picture slider instead of adding any images.
            if (lblForintImageCount.Text != "0")
            {
                // The loop bound is re-parsed from the label text on each test, so the text must
                // be an integer; the parse sits outside the per-image try. A count of 3 gives i =
                // 1, 2 and 3.
                for (int i = 1; i < int.Parse(lblForintImageCount.Text) + 1; i++)
                {
                    try
                    {
                        // The file name is the item ID, an underscore and the picture number,
                        // placed under Inv_StockImageTbl of the service URL. A slash is inserted
                        // only when the URL lacks a trailing one. For ID 42 and i = 2 the path
                        // ends in Inv_StockImageTbl/42_2.jpg. If building one URI fails, that
                        // picture is skipped and the loop continues.
                        listPictureBox.ImageSources.Add(ImageSource.FromUri(new Uri(ModLibVariable.varServiceUrl + (ModLibVariable.varServiceUrl.EndsWith("/") ? "" : "/") + "Inv_StockImageTbl/" + intInvID + "_" + i + ".jpg")));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                listPictureBox.IsVisible = false;
            }
        }

        #region ------------Implementation of Panels------------
        /// <summary>
        /// Top strip showing the item code bound to charItemCode.
        /// </summary>
        class pnlSKU : CustomizeXPanel
        {
            public pnlSKU()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                Orientation = StackOrientation.Horizontal;
                Theme = ModLibVariable.EnmThemeOption.ControlBlue;

                CustomizeXLabel lblSKU = new CustomizeXLabel() { Text = "", DatabaseFieldName = "charItemCode", Theme = ModLibVariable.EnmThemeOption.ControlBlack };
                Children.Add(lblSKU);
            }
        }
        /// <summary>
        /// List of caption and value rows for the item's general attributes, one row per header.
        /// </summary>
        class pnlGeneralInfo : CustomizeXPanel
        {
            public pnlGeneralInfo()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                Theme = ModLibVariable.EnmThemeOption.ControlYellow;

                // arrHeader and arrDatabaseFieldName are parallel, with 27 entries each. Entry i
                // of one captions the value bound by entry i of the other, so both must be edited
                // together.
                string[] arrHeader = { "Desc", "Model", "Brand", "Group", "Type", "S/Part#", "OEM", "Inner",
                    "Outer", "Height", "Size", "Weight", "Loc1", "Loc2", "Loc3", "Disc", "Country", "SPARE1", "SPARE2", "SPARE3", "SPARE4",
                    "SPARE5", "SPARE6", "SPARE7", "SPARE8", "SPARE9", "SPARE10" };
                string[] arrDatabaseFieldName = { "varDesc", "varModel", "varBrandDesc", "varGrpDesc", "varItemTypeDesc", "charSuppItemCode", "charOEM", "varInnerDiameter",
                    "varOuterDiameter", "varHeight", "varSize", "varWeight",
                    "charLocation", "charLocation2", "charLocation3", "charDiscCode",
                    "varCountryNm","varSpare1", "varSpare2", "varSpare3", "varSpare4", "varSpare5", "varSpare6", "varSpare7", "varSpare8", "varSpare9", "varSpare10" };

                // Each row is a caption, a separator, then a character-wrapped value label bound
                // to the matching field. A blank header would get a blank separator; every header
                // here is non-blank, so each row gets a colon.
                for (int i = 0; i < arrHeader.Length; i++)
                {
                    Children.Add(new CustomizeXPanel()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 5,
                        Children =
                        {
                            new CustomizeXLabel()
                            {
                                // The fixed 80-unit width lines all captions up into one column.
                                HorizontalOptions = LayoutOptions.Start,
                                Text = arrHeader[i],
                                FontAttributes = FontAttributes.Bold,
                                MinimumWidthRequest = 80,
                                WidthRequest = 80,
                                Theme = ModLibVariable.EnmThemeOption.WhiteOnYellow
                            },
                            new CustomizeXLabel() { HorizontalOptions = LayoutOptions.Center, Text = arrHeader[i] == "" ? " " : ":" },
                            //--------------For Fetch data--------------
                            new CustomizeXLabel() { HorizontalOptions = LayoutOptions.FillAndExpand, LineBreakMode = LineBreakMode.CharacterWrap, DatabaseFieldName = arrDatabaseFieldName[i], Text = "", Theme = ModLibVariable.EnmThemeOption.BlackOnWhite }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// A single word-wrapped label bound to the field name passed in. It is used for the long
        /// description, long model, supersede and note sections.
        /// </summary>
        class pnlFullInfo : CustomizeXPanel
        {
            public pnlFullInfo(string varDatabaseFieldName)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                Theme = ModLibVariable.EnmThemeOption.ControlYellow;

                Children.Add(new CustomizeXLabel()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    DatabaseFieldName = varDatabaseFieldName,
                    Theme = ModLibVariable.EnmThemeOption.WhiteOnYellow,
                    Text = "",
                    LineBreakMode = LineBreakMode.WordWrap
                });
            }
        }

        /// <summary>
        /// Blue title strip with white text, placed above each section.
        /// </summary>
        class pnlStandardHeader : CustomizeXPanel
        {
            public pnlStandardHeader(string varTitle)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                Orientation = StackOrientation.Horizontal;

                Theme = ModLibVariable.EnmThemeOption.ControlBlue;

                CustomizeXLabel lblTitle = new CustomizeXLabel() { Text = varTitle, TextColor = Color.White };

                Children.Add(lblTitle);
            }
        }

        /// <summary>
        /// Price and cost captions and values in two columns. The two cost rows depend on the
        /// user's access rights, which are read once at construction.
        /// </summary>
        class pnlPriceCostDetails : CustomizeXPanel
        {
            /// <summary>
            /// Set from FntCanAccessRight before the field list is built, and read only there.
            /// </summary>
            bool blnIsAccessRightStdCost, blnIsAccessRightAvgCost;

            public pnlPriceCostDetails()
            {
                blnIsAccessRightStdCost = ModLibPublic.FntCanAccessRight("charInvSearchAllowCanViewStdCost");
                blnIsAccessRightAvgCost = ModLibPublic.FntCanAccessRight("charInvSearchViewAvgCost");

                CustomizeXPanel pnlPrice0to6 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.StartAndExpand };
                CustomizeXPanel pnlPrice6to10 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.End };

                Orientation = StackOrientation.Horizontal;
                Theme = ModLibVariable.EnmThemeOption.ControlYellow;

                string[] arrLabelText = { "LP", "SC", "MI", "MX", "AG", "SP1", "SP2", "SP3", "SP4", "SP5" };
                // Parallel to arrLabelText, with ten entries. Without the standard-cost right, the
                // SC row gets an empty field name in place of decCost. Without the average-cost
                // right, the AG row gets one in place of decAvgCost. The captions still appear in
                // both cases.
                string[] arrDatabaseFieldText = { "decListPrice", blnIsAccessRightStdCost ? "decCost" : "", "decMinimumSP", "decMaxSP", blnIsAccessRightAvgCost ? "decAvgCost" : "", "varSellingPrice1", "varSellingPrice2", "varSellingPrice3", "varSellingPrice4", "varSellingPrice5" };

                for (int i = 0; i < arrLabelText.Length; i++)
                {
                    CustomizeXPanel pn = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };

                    //---For Panel Foot Label Caption-----
                    pn.Children.Add(new CustomizeXLabel() { Text = arrLabelText[i], FontAttributes = FontAttributes.Bold, Theme = ModLibVariable.EnmThemeOption.WhiteOnYellow, HorizontalOptions = LayoutOptions.Start, WidthRequest = 70 });

                    //---For Panel Foot Label :-----
                    pn.Children.Add(new CustomizeXLabel() { Text = ":", HorizontalOptions = LayoutOptions.Center });

                    //---For Panel Foot Label Value of X-----
                    pn.Children.Add(new CustomizeXLabel() { DatabaseFieldName = arrDatabaseFieldText[i], Theme = ModLibVariable.EnmThemeOption.BlackOnWhite, WidthRequest = 70, BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.FillAndExpand });

                    // arrLabelText.Length / 2 is integer division, 10 / 2 = 5, and Math.Floor
                    // leaves 5. So rows 0 to 4 (LP to AG) go left and rows 5 to 9 (SP1 to SP5) go
                    // right.
                    if (i < Math.Floor(Convert.ToDouble(arrLabelText.Length / 2))) { pnlPrice0to6.Children.Add(pn); } else { pnlPrice6to10.Children.Add(pn); }
                }

                Children.Add(pnlPrice0to6);
                Children.Add(pnlPrice6to10);
            }
        }

        /// <summary>
        /// Four quantity rows in two columns of two, using the same row shape as the price panel.
        /// </summary>
        class pnlQuantityDetails : CustomizeXPanel
        {
            public pnlQuantityDetails()
            {
                CustomizeXPanel pnl0to1 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.StartAndExpand };
                CustomizeXPanel pnl2to3 = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.End };

                Orientation = StackOrientation.Horizontal;
                Theme = ModLibVariable.EnmThemeOption.ControlYellow;

                // Parallel arrays; entry i of each one forms one row.
                string[] arrLabelText = { "SO", "PO", "QOH", "QOF" };
                string[] arrDatabaseFieldText = { "decONSOOrder", "decOnOrder", "decQtyOnHand", "decOnFaulty" };

                for (int i = 0; i < arrLabelText.Length; i++)
                {
                    CustomizeXPanel pn = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };

                    //---For Panel Foot Label Caption-----
                    pn.Children.Add(new CustomizeXLabel() { Text = arrLabelText[i], FontAttributes = FontAttributes.Bold, Theme = ModLibVariable.EnmThemeOption.WhiteOnYellow, HorizontalOptions = LayoutOptions.Start, WidthRequest = 70 });

                    //---For Panel Foot Label :-----
                    pn.Children.Add(new CustomizeXLabel() { Text = ":", HorizontalOptions = LayoutOptions.Center });

                    //---For Panel Foot Label Value of X-----
                    pn.Children.Add(new CustomizeXLabel() { DatabaseFieldName = arrDatabaseFieldText[i], Theme = ModLibVariable.EnmThemeOption.BlackOnWhite, WidthRequest = 70, BindFormat = "{0:N2}", HorizontalOptions = LayoutOptions.FillAndExpand });

                    // Indices 0 and 1 (SO, PO) go to the left column, and 2 and 3 (QOH, QOF) go to
                    // the right.
                    if (i < 2) { pnl0to1.Children.Add(pn); } else { pnl2to3.Children.Add(pn); }
                }

                Children.Add(pnl0to1);
                Children.Add(pnl2to3);
            }
        }
        #endregion
    }
}
