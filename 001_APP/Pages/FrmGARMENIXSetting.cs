/*
 * Settings page that appends a group of unit-price and GST options to the inherited settings
 * panel, under its own SQLite setting name. Each control's DatabaseFieldName is the key its value
 * is stored under. These are the same keys that ModGARMENIXPublic reads back when it adds stock to
 * the cart. Both price combo boxes get their choices as JSON arrays of value/display pairs built
 * from fixed tables. The Std Cost choice is dropped when the user lacks that access right.
 */
using JalsaLin.Pages;
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace IxroNix.Pages
{
    public class FrmGARMENIXSetting : FrmSetting
    {
        /// <summary>
        /// Cached access-right result, refreshed each time the display-price list is built.
        /// </summary>
        bool blnIsAccessRightStdCost;
        public FrmGARMENIXSetting() : base() { }

        protected override void SubInitProperties()
        {
            base.SubInitProperties();
            // Assigned after the base initialisation so this name replaces whatever the base set.
            SQLiteSettingName = "GARMENIX";
        }

        protected override CustomizeXPanel FntGenerateMainPanel()
        {
            CustomizeXPanel pnlResult = new CustomizeXPanel { Theme = ModLibVariable.EnmThemeOption.Inner };
            // SelectedIndex 0 is List Price in both price lists, matching the decListPrice
            // fallback used when the setting is missing.
            pnlResult.Children.Add(FntGenerateGroupRow(FontAwesome.FASearch, "Display U/Price",
                new CustomizeXComboBox
                {
                    DatabaseFieldName = "varUnitPriceDisplayDatabaseFieldName",
                    WidthRequest = 150,
                    ItemSourceJSon = FntRetrieveUnitPriceDisplayDatabaseFieldNameList(),
                    SelectedIndex = 0,
                    TabSkip = true
                }
                ));
            pnlResult.Children.Add(FntGenerateGroupRow(FontAwesome.FAShoppingCart, "Default U/Price",
                new CustomizeXComboBox
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    DatabaseFieldName = "varUnitPriceDefaultDatabaseFieldName",
                    WidthRequest = 150,
                    ItemSourceJSon = FntRetrieveUnitPriceDefaultDatabaseFieldName(),
                    SelectedIndex = 0,
                    TabSkip = true
                }
                ));
            pnlResult.Children.Add(FntGenerateGroupRow(FontAwesome.FACheckSquareO, "Include GST", new CustomizeXCheckBox
            {
                DatabaseFieldName = "blnAllTrxIncludeGST",
                FillControlValue = false
            }));
            pnlResult.Children.Add(FntGenerateGroupRow(FontAwesome.FACheckSquareO, "Show Print Button  in Transaction", new CustomizeXCheckBox
            {
                DatabaseFieldName = "blnIsShowPrintInTrx",
                FillControlValue = false
            }));

            // Wraps the four rows in a group titled AutoPowerSuite and appends it after the base
            // panel's own content, so inherited settings come first.
            CustomizeXPanel pnlGroup = FntGenerateGroupPanel("AutoPowerSuite", pnlResult);

            CustomizeXPanel pnlMain = base.FntGenerateMainPanel();
            pnlMain.Children.Add(pnlGroup);

            return pnlMain;
        }

        JArray FntRetrieveUnitPriceDisplayDatabaseFieldNameList()
        {
            blnIsAccessRightStdCost = ModLibPublic.FntCanAccessRight("charInvSearchAllowCanViewStdCost");

            JArray jaResult = new JArray();

            // Row 0 holds the field name used as the combo value and row 1 the label shown, so
            // column i of both rows describes one choice. Without std-cost access, the Std Cost
            // column is empty strings and is skipped below, leaving 12 entries instead of 13.
            string[,] strComboMenu = new String[2, 13] { {
                "decListPrice",
                blnIsAccessRightStdCost?"decCost":"",
                "decSP1",
                "decSP2",
                "decSP3",
                "decSP4",
                "decSP5",
                "charCost",
                "varEncSP1",
                "varEncSP2",
                "varEncSP3",
                "varEncSP4",
                "varEncSP5"
            }, {
                "List Price",
                blnIsAccessRightStdCost?"Std Cost":"",
                "Selling Price 1",
                "Selling Price 2",
                "Selling Price 3",
                "Selling Price 4",
                "Selling Price 5",
                "ENC Std Cost",
                "ENC SP1",
                "ENC SP2",
                "ENC SP3",
                "ENC SP4",
                "ENC SP5"
            } };

            // The bound is the column count minus one, inclusive, so every column is visited.
            for (int intCounter = 0; intCounter <= (strComboMenu.GetLength(1) - 1); intCounter++)
            {
                if (strComboMenu[0, intCounter] != "")
                {
                    JObject jItem = new JObject();
                    // The value key is named lngValueMember but carries a field-name string, e.g.
                    // lngValueMember "decSP1" with strDisplayMember "Selling Price 1".
                    jItem["lngValueMember"] = strComboMenu[0, intCounter];
                    jItem["strDisplayMember"] = strComboMenu[1, intCounter];
                    jaResult.Add(jItem);
                }
            }

            return jaResult;
        }

        /// <summary>
        /// Default-price choices are list price and the five selling prices only. There are no cost
        /// or ENC entries and no access check, so the list always has six items.
        /// </summary>
        JArray FntRetrieveUnitPriceDefaultDatabaseFieldName()
        {
            JArray jaResult = new JArray();

            string[,] strComboMenu = new String[2, 6] { {
                "decListPrice",
                "decSP1",
                "decSP2",
                "decSP3",
                "decSP4",
                "decSP5"
            }, {
                "List Price",
                "Selling Price 1",
                "Selling Price 2",
                "Selling Price 3",
                "Selling Price 4",
                "Selling Price 5"
            } };

            for (int intCounter = 0; intCounter <= (strComboMenu.GetLength(1) - 1); intCounter++)
            {
                JObject jItem = new JObject();
                jItem["lngValueMember"] = strComboMenu[0, intCounter];
                jItem["strDisplayMember"] = strComboMenu[1, intCounter];
                jaResult.Add(jItem);
            }

            return jaResult;
        }
    }
}
