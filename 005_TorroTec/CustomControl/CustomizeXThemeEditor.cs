/*
 * Provides a theme editor panel that lets the user pick a component type (Color, FontSize, Padding
 * or Spacing), pick one stored theme component of that type, edit its overridden value, and apply
 * it. Choosing a type rebuilds the input control and reloads the component list from the local
 * SQLite OfflineData table, filtered by the theme ID stored in the Setting table. Choosing a
 * component copies its varOverridedValue into the input control or controls. Apply reads the input
 * back as one string, writes it into the selected component's JSON, then updates the in-memory
 * theme variables, the SQLite cache and the server, in that order. Input controls are found by the
 * class "mts-tcomp-input" and told apart by BaseID, so the generators and the two read/write
 * methods must agree on those IDs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    /// <summary>
    /// The editor is itself a panel. The constructor fills it with pnlMain, so callers only add
    /// this control to a page and toggle IsVisible.
    /// </summary>
    public class CustomizeXThemeEditor: CustomizeXPanel
    {
        /// <summary>
        /// Vertical stack holding, top to bottom: the type row, the component row, the input area
        /// and the button row.
        /// </summary>
        private CustomizeXPanel pnlMain = new CustomizeXPanel() { Spacing = 5 };
        private CustomizeXPanel pnlType = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };
        private CustomizeXPanel pnlTComp = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal };
        /// <summary>
        /// Holds exactly one child, vwInputControl, which is swapped each time the type changes.
        /// </summary>
        private CustomizeXPanel pnlInput = new CustomizeXPanel();
        private CustomizeXPanel pnlBtns = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Spacing = 5 };
        private CustomizeXLabel lblType = new CustomizeXLabel() {
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Text = "Type",
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
        };
        private CustomizeXLabel lblTComp = new CustomizeXLabel()
        {
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Text = "Component",
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
        };
        /// <summary>
        /// Its selected value, the intTCompTypeID string, is parsed to int and cast to the
        /// component-type enum in CmbTCompType_SelectedIndexChanged.
        /// </summary>
        private CustomizeXComboBox cmbTCompType = new CustomizeXComboBox()
        {
            HorizontalTextAlignment = TextAlignment.End,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.Center,
            DisplayMember = "varDesc",
            ValueMember = "intTCompTypeID",
            WidthRequest = 200,
            BaseID = "cmbTCompType",
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
        };
        /// <summary>
        /// Items are full theme-detail JSON objects read from SQLite. The selected object is edited
        /// in place and sent on Apply, so it must carry intThemeID, intThemeDetailsID and
        /// varOverridedValue.
        /// </summary>
        private CustomizeXComboBox cmbTComp = new CustomizeXComboBox()
        {
            HorizontalTextAlignment=TextAlignment.End,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.Center,
            DisplayMember = "varTCompNm",
            ValueMember = "intTCompID",
            WidthRequest = 200,
            BaseID = "cmbTComp",
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
        };
        private CustomizeXButton btnClose = new CustomizeXButton() {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            FontFamily = Public.FontAwesome.FontFamily,
            Text = Public.FontAwesome.FATimes + " Close",
            BaseID = "btnClose",
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MButtonClose
        };
        private CustomizeXButton btnApply = new CustomizeXButton() {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            FontFamily = Public.FontAwesome.FontFamily,
            Text = Public.FontAwesome.FACheck + " Apply",
            BaseID = "btnApply",
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MButtonForward
        };
        /// <summary>
        /// Starts as an empty placeholder and always points at the input panel currently in
        /// pnlInput, so the type handler can remove it before adding the replacement.
        /// </summary>
        private View vwInputControl = new CustomizeXPanel();
        /// <summary>
        /// Optional. When set, it is asked to lay out again after the input panel is replaced,
        /// because the new input can differ in size from the old one.
        /// </summary>
        public Layout ParentContainer;

        /// <summary>
        /// Because this hides the base property with new, the reset below runs only when the
        /// property is set through a CustomizeXThemeEditor reference. Both showing and hiding
        /// return the type combo to its first entry and rebuild the input and component list.
        /// </summary>
        public new bool IsVisible
        {
            set
            {
                base.IsVisible = value;

                //Prevent TComp Sequence fault
                cmbTCompType.SelectedIndex = 0;
                // The handler is called explicitly rather than relying on the index assignment to
                // raise SelectedIndexChanged.
                CmbTCompType_SelectedIndexChanged(cmbTCompType, new System.EventArgs());
            }
            get
            {
                return base.IsVisible;
            }
        }

        /// <summary>
        /// Properties are set before the child panels are built. No events are wired before
        /// SubGenerateMainPanel.
        /// </summary>
        public CustomizeXThemeEditor()
        {
            SubInitProperties();
            SubGenerateMainPanel();
        }

        /// <summary>
        /// Centres the editor in its parent so it shows as a floating panel over the page.
        /// </summary>
        protected void SubInitProperties()
        {
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
            BackgroundColor = Public.ModGenVariable.MeteorColor.WindowBackground;
            Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MPanelOther;
        }

        protected void SubGenerateMainPanel()
        {
            // Fixed type list. The ids are strings here and become ints through int.Parse in the
            // type handler.
            cmbTCompType.ItemSourceJSon = JArray.Parse("[" +
                "{\"intTCompTypeID\":\"1\",\"varDesc\":\"Color\"}," +
                "{\"intTCompTypeID\":\"2\",\"varDesc\":\"FontSize\"}," +
                "{\"intTCompTypeID\":\"3\",\"varDesc\":\"Padding\"}," +
                "{\"intTCompTypeID\":\"4\",\"varDesc\":\"Spacing\"}" +
            "]");
            // The handler is attached and then called once directly, so the first input control
            // and component list exist before the editor is first shown.
            cmbTCompType.SelectedIndexChanged += CmbTCompType_SelectedIndexChanged;
            CmbTCompType_SelectedIndexChanged(cmbTCompType, new System.EventArgs());
            // The component handler is attached only after that first load of cmbTComp items.
            cmbTComp.SelectedIndexChanged += CmbTComp_SelectedIndexChanged;
            btnClose.Clicked += BtnClose_Clicked;
            btnApply.Clicked += BtnApply_Clicked;

            // Child order fixes the visual order. The type row and component row each hold a label
            // on the left and a combo on the right.
            pnlType.Children.Add(lblType);
            pnlType.Children.Add(cmbTCompType);
            pnlTComp.Children.Add(lblTComp);
            pnlTComp.Children.Add(cmbTComp);
            pnlInput.Children.Add(vwInputControl);
            pnlMain.Children.Add(pnlType);
            pnlMain.Children.Add(pnlTComp);
            pnlMain.Children.Add(pnlInput);
            pnlMain.Children.Add(pnlBtns);
            pnlBtns.Children.Add(btnClose);
            pnlBtns.Children.Add(btnApply);
            Children.Add(pnlMain);
        }

        /// <summary>
        /// Sends the single changed component to the shared theme variables. Any failure is
        /// replaced by a fixed message, which BtnApply_Clicked shows as a warning.
        /// </summary>
        protected virtual void SubUpdateThemeVariables(JArray jArrNew)
        {
            try
            {
                PeldaVia.Public.ModLibPublic.SubSetThemeVariable(jArrNew);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to update Theme Variables.");
            }
        }
        /// <summary>
        /// Replaces the cached row for this component. It first deletes OfflineData rows whose
        /// offline name, intThemeID and intThemeDetailsID match, then inserts the whole updated
        /// JSON as a new row.
        /// </summary>
        protected virtual void SubUpdateSqliteTheme(JObject jObjNew)
        {
            try
            {
                // The explicit JToken-to-int casts throw if either key is missing or not numeric.
                // That failure surfaces as the SQLite message.
                int intThemeID = (int)jObjNew["intThemeID"];
                int intThemeDetailsID = (int)jObjNew["intThemeDetailsID"];
                // The column-name and value collections are matched by position, so the three
                // names and three values must stay in the same order.
                PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                    PeldaVia.Public.ModLibVariable.EnmQueryType.Delete,
                    "OfflineData",
                    null,
                    new ObservableCollection<string>() { "varOfflineNm", "intThemeID", "intThemeDetailsID" },
                    new ObservableCollection<object>() { "MeteorGeneral.clsTheme.Details.SubSearchSelect", intThemeID, intThemeDetailsID } );

                PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                    PeldaVia.Public.ModLibVariable.EnmQueryType.Insert,
                    "OfflineData",
                    jObjNew.ToString());
            }
            catch (Exception e)
            {
                throw new Exception("Unable to update Theme on SQLite.");
            }
        }
        /// <summary>
        /// Posts the updated component to the server and checks the reply. A failed request, an
        /// empty reply or a reply for another theme-detail row all end in the same "Unable to
        /// update Theme on Server." message.
        /// </summary>
        protected virtual async Task SubUpdateOnlineTheme(JObject jObjNew)
        {
            try
            {
                // A temporary, never-displayed panel carries the post data. Its
                // JsonPostDataTableName must match the "InsertUpdate_Details" entry passed to the
                // request below.
                CustomizeXPanel pnlData = new CustomizeXPanel() { JsonPostDataTableName = "InsertUpdate_Details" };
                int intTDID = (int)jObjNew["intThemeDetailsID"];
                // Each JSON property becomes one label, with the key as DatabaseFieldName and the
                // token as value. For example, {"intThemeDetailsID":7,"varOverridedValue":"12"}
                // gives two labels.
                foreach (var item in jObjNew)
                    pnlData.Children.Add(new CustomizeXLabel() { DatabaseFieldName = item.Key, FillControlValue = item.Value });

                // Every collection holds one entry, so together they describe a single request.
                // Entries at the same position across the collections belong together.
                ObservableCollection<JArray> jArrActual = await PeldaVia.Public.ModLibPublic.FntGeneralRetrieveData(
                    null, new PeldaVia.Class.clsCustomizeCTS(),
                    PeldaVia.Public.ModLibVariable.ServiceUrl,
                    PeldaVia.Public.ModLibVariable.EnmRetrieveDataBehaviour.FromServer,
                    new ObservableCollection<string>() { null },
                    new ObservableCollection<string>() { "InsertUpdate" },
                    new ObservableCollection<string>() { null },
                    new ObservableCollection<string>() { "InsertUpdate_Details" },
                    new ObservableCollection<string>() { "Details.SubThemeDetailsComponentsUpdate" },
                    new ObservableCollection<string>() { "MeteorGeneral.clsTheme" },
                    new ObservableCollection<string>() { PeldaVia.Public.ModLibVariable.charUserID },
                    new ObservableCollection<string>() { PeldaVia.Public.ModLibVariable.charPassword },
                    new ObservableCollection<int>() { 2 },
                    new ObservableCollection<string>() { null },
                    new ObservableCollection<int>() { 0 },
                    new ObservableCollection<int>() { 0 },
                    new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlData } });

                // Double check item was inserted on required theme details
                if ((int)jArrActual[0][0]["intThemeDetailsID"] != intTDID)
                    throw new Exception();

            }
            catch (Exception e)
            {
                throw new Exception("Unable to update Theme on Server.");
            }
        }

        /// <summary>
        /// Apply runs in-memory, then SQLite, then the awaited server update. Each step throws on
        /// failure, so the later steps are skipped and the earlier ones stay applied. The catch
        /// turns any such failure into a warning message on the parent page.
        /// </summary>
        protected virtual async void BtnApply_Clicked(object sender, EventArgs e)
            {
            try
            {
                // Indexes the combo's own source array. If nothing is selected (index -1), the
                // indexer throws and the user sees that exception's message as a warning.
                JObject jObjNew = cmbTComp.ItemSourceJSon[cmbTComp.SelectedIndex] as JObject;
                string varOV = FntGetInputValue();
                // FntGetInputValue swallows its own errors and returns null, so null is the only
                // failure signal from reading the input.
                if (varOV == null)
                    throw new Exception("Unable to read the input value.");
                // The value is stored as text in the control's format. For example, a padding of
                // left 5, top 10, right 5 and bottom 10 is stored as "5,10,5,10".
                jObjNew["varOverridedValue"] = varOV;
                JArray jarrNew = new JArray(jObjNew);

                SubUpdateThemeVariables(jarrNew);
                SubUpdateSqliteTheme(jObjNew);
                await SubUpdateOnlineTheme(jObjNew);
                
                // Re-themes the page that contains this editor so the new value shows at once. The
                // success message follows only after all three updates have returned.
                Public.ModGenPub.SubResetTheme(Public.ModGenPub.ParentPage(this));
                Public.ModGenPub.ParentPage(this).MessageControl.SubSetMessage(
                    "Success",
                    "Theme applied successfully.",
                    PeldaVia.Public.ModLibVariable.EnmMessageType.Success,
                    true);
            }
            catch (Exception err)
            {
                // err.Message is the fixed text from the failing step, for example "Unable to
                // update Theme on SQLite.".
                Public.ModGenPub.ParentPage(this).MessageControl.SubSetMessage(
                    "Warning",
                    err.Message,
                    PeldaVia.Public.ModLibVariable.EnmMessageType.Warning,
                    true);
            }
        }

        /// <summary>
        /// Goes through the hiding IsVisible setter, so closing also resets the type combo to its
        /// first entry.
        /// </summary>
        protected virtual void BtnClose_Clicked(object sender, EventArgs e)
        {
            IsVisible = false;
        }

        /// <summary>
        /// Copies the selected component's varOverridedValue into the current input controls. The
        /// BaseID of the first control tagged "mts-tcomp-input" decides how the value is read.
        /// Every exception is swallowed and leaves the inputs unchanged, for example no selection,
        /// a missing varOverridedValue, or an input panel with no tagged control.
        /// </summary>
        protected virtual void CmbTComp_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Searches only pnlInput, so the result reflects the input panel built by the most
                // recent type change.
                ObservableCollection<View> vwInputControls = pnlInput.FntFindControlByClass("mts-tcomp-input");
                var cmbSender = sender as CustomizeXComboBox;
                string varOVValue = cmbSender.ItemSourceJSon[cmbSender.SelectedIndex]["varOverridedValue"].ToString();

                //Prepare Control OV Value Update
                switch ((vwInputControls[0] as PeldaVia.Interface.InterBaseControl).BaseID)
                {
                    case "txtFS":
                    case "txtSp":
                        (vwInputControls[0] as CustomizeXNumericUpDown).FillControlValue = varOVValue;
                        break;

                    case "txtPdLeft":
                    case "txtPdTop":
                    case "txtPdRight":
                    case "txtPdBottom":
                        CustomizeXNumericUpDown txtPdLeft = null;
                        CustomizeXNumericUpDown txtPdTop = null;
                        CustomizeXNumericUpDown txtPdRight = null;
                        CustomizeXNumericUpDown txtPdBottom = null;

                        // The explicit loop type casts each element. A non-numeric control in the
                        // list throws here and ends the handler through the catch.
                        foreach (CustomizeXNumericUpDown txtControl in vwInputControls)
                        {
                            if (txtControl.BaseID == "txtPdLeft")
                                txtPdLeft = txtControl;
                            else if (txtControl.BaseID == "txtPdTop")
                                txtPdTop = txtControl;
                            else if (txtControl.BaseID == "txtPdRight")
                                txtPdRight = txtControl;
                            else if (txtControl.BaseID == "txtPdBottom")
                                txtPdBottom = txtControl;
                        }
                        // For example, "5,10,5,10" gives Left 5, Top 10, Right 5 and Bottom 10,
                        // matching the order written by FntGetInputValue.
                        string[] strPaddingValues = varOVValue.Split(',');

                        // If any of the four controls is missing, or the value does not split into
                        // exactly four parts, the inputs keep their previous values.
                        if (txtPdLeft == null || txtPdTop == null || txtPdRight == null || txtPdBottom == null ||
                            strPaddingValues.Length != 4)
                            break;

                        txtPdLeft.FillControlValue = strPaddingValues[0];
                        txtPdTop.FillControlValue = strPaddingValues[1];
                        txtPdRight.FillControlValue = strPaddingValues[2];
                        txtPdBottom.FillControlValue = strPaddingValues[3];
                        break;

                    case "cpkColorInput":
                        (vwInputControls[0] as CustomizeXColorPicker).FillControlValue = varOVValue;
                        break;
                }
            }
            catch (Exception err) { }
        }
        /// <summary>
        /// Not wrapped in a try block: a non-numeric selected value makes int.Parse throw to
        /// whoever raised the event or called the handler.
        /// </summary>
        protected virtual void CmbTCompType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Regenerate DropDownList
            int intSelectedValue = int.Parse((sender as CustomizeXComboBox).FillControlValue.ToString());

            // Values of zero or below leave the current input panel and component list untouched.
            if (intSelectedValue > 0)
            {
                // Generate Input Control
                pnlInput.Children.Remove(vwInputControl);
                // The old panel is already removed at this point. An override that returns null
                // leaves pnlInput empty and the component list unchanged.
                CustomizeXPanel pnlNewInput = FntGenerateInputPanel((PeldaVia.Public.ModLibVariable.EnmThemeComponentsType)intSelectedValue);

                if (pnlNewInput != null)
                {
                    vwInputControl = pnlNewInput;
                    pnlInput.Children.Add(vwInputControl);
                    if (ParentContainer != null)
                        ParentContainer.ForceLayout();
                        

                    // The component list is reloaded after the matching input exists, so a later
                    // component selection finds controls with the expected BaseID.
                    SubLoadCmbTCompData((PeldaVia.Public.ModLibVariable.EnmThemeComponentsType)intSelectedValue);
                }
            }
        }
        /// <summary>
        /// Reads the current theme ID from the first Setting row's JSON, then loads every cached
        /// OfflineData row for that theme and component type. Each row's varJsonData becomes one
        /// JObject in cmbTComp's source. With no Setting rows, the combo keeps the previous type's
        /// components.
        /// </summary>
        protected virtual void SubLoadCmbTCompData(PeldaVia.Public.ModLibVariable.EnmThemeComponentsType enmTCompType)
        {
            // Get Theme ID
            var lstSetting = PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                    PeldaVia.Public.ModLibVariable.EnmQueryType.Select, "Setting");

            // Check Theme ID exists
            if (lstSetting.Count > 0)
            {
                //Retrieve Theme ID
                int intThemeID = int.Parse(JObject.Parse(lstSetting[0].varJsonData)["intThemeID"].ToString());

                //Retrieve Theme Details
                var lstThemeDetails = PeldaVia.Public.ModLibVariable.SQLiteDatabase.SubProcessData(
                    PeldaVia.Public.ModLibVariable.EnmQueryType.Select,
                    "OfflineData",
                    null,
                    new ObservableCollection<string>() { "varOfflineNm", "intThemeID", "intTCompTypeID" },
                    new ObservableCollection<object>() { "MeteorGeneral.clsTheme.Details.SubSearchSelect", intThemeID, (int)enmTCompType });

                // Built fresh each time, so the combo never mixes components from two types.
                JArray jarrData = new JArray();
                foreach (var item in lstThemeDetails)
                    jarrData.Add(JObject.Parse(item.varJsonData));

                cmbTComp.ItemSourceJSon = jarrData;
            }
        }
        /// <summary>
        /// Wraps the type-specific input in a panel that fills the width. Unrecognised enum values
        /// get the default message label, which carries no input class.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateInputPanel(PeldaVia.Public.ModLibVariable.EnmThemeComponentsType enmTCompType)
        {
            View vwInput;
            switch (enmTCompType)
            {
                case PeldaVia.Public.ModLibVariable.EnmThemeComponentsType.Color:
                    vwInput = FntGenerateColorInput();
                    break;
                case PeldaVia.Public.ModLibVariable.EnmThemeComponentsType.FontSize:
                    vwInput = FntGenerateFontSizeInput();
                    break;
                case PeldaVia.Public.ModLibVariable.EnmThemeComponentsType.Padding:
                    vwInput = FntGeneratePaddingInput();
                    break;
                case PeldaVia.Public.ModLibVariable.EnmThemeComponentsType.Spacing:
                    vwInput = FntGenerateSpacingInput();
                    break;
                default:
                    vwInput = FntGenerateDefaultInput();
                    break;
            }

            CustomizeXPanel pnlAdd = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.FillAndExpand };
            pnlAdd.Children.Add(vwInput);
            return pnlAdd;
        }
        /// <summary>
        /// A single numeric input. BaseID "txtFS" and the shared class are what the component
        /// handler and FntGetInputValue look for.
        /// </summary>
        protected virtual View FntGenerateFontSizeInput()
        {
            CustomizeXPanel pnlMain = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Spacing = 5 };
            pnlMain.Children.Add(new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = "Font Size",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            });
            pnlMain.Children.Add(new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "txtFS",
                BaseClass = "mts-tcomp-input",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
            });
            return pnlMain;
        }
        /// <summary>
        /// Same layout as the font-size input, told apart only by BaseID "txtSp".
        /// </summary>
        protected virtual View FntGenerateSpacingInput()
        {
            CustomizeXPanel pnlMain = new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Spacing = 5 };
            pnlMain.Children.Add(new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = "Spacing",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            });
            pnlMain.Children.Add(new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "txtSp",
                BaseClass = "mts-tcomp-input",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
            });
            return pnlMain;
        }
        /// <summary>
        /// Two rows, Left and Top on the first and Right and Bottom on the second. The controls are
        /// later matched by BaseID, not by position, so rearranging rows does not change the
        /// left,top,right,bottom order of the stored string.
        /// </summary>
        protected virtual View FntGeneratePaddingInput()
        {
            CustomizeXPanel pnlMain = new CustomizeXPanel() { Spacing = 5 };
            
            pnlMain.Children.Add(new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Spacing = 5 } );
            pnlMain.Children.Add(new CustomizeXPanel() { Orientation = StackOrientation.Horizontal, Spacing = 5 } );

            (pnlMain.Children[0] as CustomizeXPanel).Children.Add( new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Text = "Left",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            });
            (pnlMain.Children[0] as CustomizeXPanel).Children.Add(new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "txtPdLeft",
                BaseClass = "mts-tcomp-input",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
            });
            (pnlMain.Children[0] as CustomizeXPanel).Children.Add(new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Text = "Top",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            });
            (pnlMain.Children[0] as CustomizeXPanel).Children.Add(new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "txtPdTop",
                BaseClass = "mts-tcomp-input",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
            });

            (pnlMain.Children[1] as CustomizeXPanel).Children.Add(new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Text = "Right",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            });
            (pnlMain.Children[1] as CustomizeXPanel).Children.Add(new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "txtPdRight",
                BaseClass = "mts-tcomp-input",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
            });
            (pnlMain.Children[1] as CustomizeXPanel).Children.Add(new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Text = "Bottom",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            });
            (pnlMain.Children[1] as CustomizeXPanel).Children.Add(new CustomizeXNumericUpDown()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BaseID = "txtPdBottom",
                BaseClass = "mts-tcomp-input",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MTextBoxInput
            });
            return pnlMain;
        }
        /// <summary>
        /// BaseID "cpkColorInput" selects the colour-picker branch when reading and writing values.
        /// </summary>
        protected virtual View FntGenerateColorInput()
        {
            return new CustomizeXColorPicker()
            {
                BaseID = "cpkColorInput",
                BaseClass = "mts-tcomp-input"
            };
        }
        /// <summary>
        /// Has no BaseClass, so the class search finds nothing. Reading the input then returns
        /// null, and Apply reports "Unable to read the input value.".
        /// </summary>
        protected virtual View FntGenerateDefaultInput()
        {
            return new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Unable to identify input control!",
                Theme = PeldaVia.Public.ModLibVariable.EnmThemeOption.MLabelFocus
            };
        }

        /// <summary>
        /// Reverse of the component handler: turns the current input controls into one string. It
        /// returns null when no tagged control exists, a padding control is missing, the BaseID is
        /// unrecognised, or any exception occurs.
        /// </summary>
        protected virtual string FntGetInputValue()
        {
            try
            {
                var vwInputControls = pnlInput.FntFindControlByClass("mts-tcomp-input");

                string varInputValue = null;
                switch ((vwInputControls[0] as PeldaVia.Interface.InterBaseControl).BaseID)
                {
                    case "txtFS":
                    case "txtSp":
                        // ToString on a null FillControlValue throws, which the catch turns into a
                        // null result.
                        varInputValue = (vwInputControls[0] as CustomizeXNumericUpDown).FillControlValue.ToString();
                        break;

                    case "txtPdLeft":
                    case "txtPdTop":
                    case "txtPdRight":
                    case "txtPdBottom":
                        CustomizeXNumericUpDown txtPdLeft = null;
                        CustomizeXNumericUpDown txtPdTop = null;
                        CustomizeXNumericUpDown txtPdRight = null;
                        CustomizeXNumericUpDown txtPdBottom = null;

                        foreach (CustomizeXNumericUpDown txtControl in vwInputControls)
                        {
                            if (txtControl.BaseID == "txtPdLeft")
                                txtPdLeft = txtControl;
                            else if (txtControl.BaseID == "txtPdTop")
                                txtPdTop = txtControl;
                            else if (txtControl.BaseID == "txtPdRight")
                                txtPdRight = txtControl;
                            else if (txtControl.BaseID == "txtPdBottom")
                                txtPdBottom = txtControl;
                        }

                        if (txtPdLeft == null || txtPdTop == null || txtPdRight == null || txtPdBottom == null)
                            break;

                        // Joins the four values in left,top,right,bottom order, for example 5, 10,
                        // 5 and 10 give "5,10,5,10". A null value contributes an empty part, as in
                        // "5,,5,10".
                        varInputValue = 
                            txtPdLeft.FillControlValue + "," + 
                            txtPdTop.FillControlValue + "," + 
                            txtPdRight.FillControlValue + "," + 
                            txtPdBottom.FillControlValue;
                        break;

                    case "cpkColorInput":
                        varInputValue = (vwInputControls[0] as CustomizeXColorPicker).FillControlValue.ToString();
                        break;
                }
                // Still null when the BaseID matched no case, or when the padding branch broke
                // early.
                return varInputValue;
            }
            catch(Exception e) { }
            return null;
        }
    }
}
