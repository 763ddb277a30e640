/*
 * Defines Xamarin.Forms controls for the TorroTec screens. CustomizeXLabel is a Label that
 * implements the PeldaVia fill, progress, click and font interfaces. It raises its own TextChanged
 * whenever Text really changes, and its constructor wires that event to
 * ModLibPublic.SubUpdateRepeaterJsonData. So every text update, whether direct, through
 * FillControlValue or through a progress report, reaches that routine. CustomizeXLoading,
 * CustomizeXMessage and CustomizeXNumericUpDown build on CustomizeXLabel and the panel and textbox
 * bases to show a loading indicator, a dismissible banner coloured by message type, and a numeric
 * entry that is clamped and reformatted when it loses focus.
 */
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Public;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using static PeldaVia.Public.ModLibVariable;
using static TorroTec.Public.FontAwesome;
using PeldaVia.Interface;
using static TorroTec.Public.ModGenVariable;

namespace TorroTec.CustomControl
{
    public class CustomizeXLabel : Label, PeldaVia.Interface.InterFillControl, PeldaVia.Interface.InterProgressControl, PeldaVia.Interface.InterBaseControl, PeldaVia.Interface.InterClickControl, PeldaVia.Interface.InterFontControl
    {
        #region 變數
        /// <summary>
        /// Backing field for Theme; it is read back by the getter.
        /// </summary>
        private EnmThemeOption enmTheme;
        private int intFillControlSeat;
        private bool blnTabStop;
        private EnmOnCompletedAction enmInvokeCompletedAction;

        #region Property

        public EnmThemeOption Theme
        {
            get
            {
                return enmTheme;
            }
            set
            {
                enmTheme = value;
                // The field is stored before ModGenPub.SubSetTheme runs, so that routine can read
                // the new value from this control.
                ModGenPub.SubSetTheme(this);
            }
        }

        /// <summary>
        /// This hides Label.TextColor, so it applies only when the variable's type is
        /// CustomizeXLabel. An unchanged colour is not written back to the base property.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return base.TextColor;
            }
            set
            {
                if (value != base.TextColor)
                {
                    base.TextColor = value;
                }
            }
        }

        /// <summary>
        /// True only while at least one TouchOutSide handler is attached. Callers can use it to
        /// skip raising the event.
        /// </summary>
        public bool HaveTouchOutSideEvent
        {
            get { return TouchOutSideEvent != null; }
        }

        event EventHandler TouchOutSideEvent;
        public event EventHandler TouchOutSide
        {
            add
            {
                TouchOutSideEvent += value;
                // Each added handler also calls ModLibPublic.SubOnCustomEventAdded with this
                // control. Removing a handler makes no matching call.
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                TouchOutSideEvent -= value;
            }
        }

        /// <summary>
        /// Raises TouchOutSide with empty EventArgs. It does nothing when no handler is attached.
        /// </summary>
        public void OnTouchOutSide()
        {
            TouchOutSideEvent?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// FontSizeConverter lets XAML give named sizes as well as numbers. Get and set pass
        /// straight through to Label.FontSize.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get {
                return base.FontSize;
            }
            set
            {
                base.FontSize = value;
            }
        }

        /// <summary>
        /// Private delegates behind the public ProgressChanged, TextChanged and Clicked events. The
        /// constructor attaches the class's own handlers to the first two.
        /// </summary>
        event ProgressChangedEvenHandler EventProgressChanged;
        event EventHandler<TextChangedEventArgs> EventTextChanged;
        event ClickedEventHandler ClickedEvent;
        #endregion

        public EnmOffLineCondition OffLineCondition { get; set; }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        public bool Underline { get; set; }
        public bool StrikeThrough { get; set; }
        /// <summary>
        /// True only while a Clicked handler is attached. It lets callers tell clickable labels
        /// apart.
        /// </summary>
        public bool HaveClickEvent
        {
            get { return ClickedEvent != null; }
        }
        /// <summary>
        /// Defaults to (-1, -1) from pStart, which the class never writes on its own.
        /// </summary>
        public Point PointStart
        {
            get
            {
                return pStart;
            }
            set
            {
                pStart = value;
            }
        }
        public bool TabStop
        {
            get
            {
                return blnTabStop;
            }
            set
            {
                blnTabStop = value;
            }
        }
        /// <summary>
        /// Defaults to -1; TabSkip defaults to true.
        /// </summary>
        public int TabIndex
        {
            get
            {
                return intTabIndex;
            }
            set
            {
                intTabIndex = value;
            }
        }
        public bool TabSkip
        {
            get
            {
                return blnTabSkip;
            }
            set
            {
                blnTabSkip = value;
            }
        }
        public EnmOnCompletedAction InvokeCompletedAction
        {
            get
            {
                return enmInvokeCompletedAction;
            }
            set
            {
                enmInvokeCompletedAction = value;
            }
        }
        public event ProgressChangedEvenHandler ProgressChanged
        {
            add
            {
                EventProgressChanged += value;
            }
            remove
            {
                EventProgressChanged -= value;
            }
        }
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add
            {
                EventTextChanged += value;
            }
            remove
            {
                EventTextChanged -= value;
            }
        }
        public event ClickedEventHandler Clicked
        {
            add
            {
                ClickedEvent += value;
                // As with TouchOutSide, every added Clicked handler also calls
                // ModLibPublic.SubOnCustomEventAdded.
                ModLibPublic.SubOnCustomEventAdded(this);
            }

            remove
            {
                ClickedEvent -= value;
            }
        }
        /// <summary>顯示值加入格式，此格式與 String.Format 一致</summary>
        public string BindFormat
        {
            get
            {
                return varBindFormat;
            }
            set
            {
                varBindFormat = value;
            }
        }
        [DefaultValue(0)]
        public int FillControlSeat
        {
            get
            {
                return intFillControlSeat;
            }
            set
            {
                intFillControlSeat = value;
            }
        }
        /// <summary>此補捉 value 內容在改變時，會連帶觸動 TextChange Event。TextChange 是沒辦法觸動 TextChange Event 的！</summary>
        public new string Text
        {
            // A null base text is returned as an empty string, so readers never get null.
            get
            {
                if (base.Text == null)
                {
                    return "";
                }
                return base.Text;
            }
            set
            {
                // Setting the same text again raises nothing. A real change stores the previous
                // text and then raises TextChanged with the old and new values.
                if (value != base.Text)
                {
                    varOldText = Text;
                    base.Text = value;

                    if (EventTextChanged !=null)
                    {
                        EventTextChanged(this, new TextChangedEventArgs(varOldText, value));
                    }
                }
            }
        }
        /// <summary>填充控制項或是設定控制項時 value 的指定欄位名稱，會有此欄位名稱是為了方便填充控制項時的轉換。例如某控制項的功能是要填入某資料庫的某欄位值，例如： TextBox，那此控制項的外部資料結構名稱就會是 value，內部資料結構名稱就會是其關聯資料庫的欄位名稱；當此資料集需要輸送到其他後端時，就會要將外部結構轉換成內部結構才送出。</summary>
        public string DatabaseFieldName
        {
            get
            {
                return varDatabaseFieldName;
            }
            set
            {
                varDatabaseFieldName = value;
            }
        }
        /// <summary>
        /// The getter returns the last raw value as a string, not the text shown. For example, with
        /// BindFormat "{0:N2}", setting 3 returns "3" while Text shows the formatted number. Null
        /// is ignored, so it cannot clear the label; SubClearControl passes "" instead.
        /// </summary>
        public Object FillControlValue
        {
            get
            {
                return varOriginalValue;
            }
            set
            {
                if (value != null)
                {
                    varOldText = varOriginalValue;
                    varOriginalValue = value.ToString();
                    SubSetFillControlValue(value);
                }
            }
        }
        // data settings
        private string varDatabaseFieldName = "";
        public string OffLineDatabaseFieldName { get; set; } = "";
        public bool IsSQLiteField { get; set; } = true;
        /// <summary>
        /// Raw value last given to FillControlValue, kept apart from the displayed, formatted Text.
        /// </summary>
        private string varOriginalValue = "";
        private string varBindFormat = "";
        private int intTabIndex = -1;
        private bool blnTabSkip = true;
        // page control
        private Point pStart = new Point(-1, -1);
        #endregion

        /// <summary>
        /// Old text passed to TextChanged. Both the Text setter and the FillControlValue setter
        /// write it.
        /// </summary>
        private string varOldText = "";
        /// <summary>
        /// These self-subscriptions make the label show progress reports and push text changes
        /// onward without any caller wiring.
        /// </summary>
        public CustomizeXLabel()
        {
            this.ProgressChanged += CustomizeXLabel_ProgressChanged;
            this.TextChanged += CustomizeXLabel_TextChanged;
        }
        /// <summary>
        /// Raises ProgressChanged with i as the percentage and cls as the user state. The delegate
        /// is invoked directly, so the handler attached in the constructor must still be attached.
        /// </summary>
        public void SubRaiseProgressChanged(clsProgressState cls, int i)
        {
            EventProgressChanged(this, new ProgressChangedEventArgs(i, cls));
        }
        /// <summary>
        /// Writes a two-line report through FillControlValue. The first line holds the state's
        /// string form and the second its Text, so the change also flows through BindFormat and
        /// TextChanged.
        /// </summary>
        private void CustomizeXLabel_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is clsProgressState)
            {
                this.FillControlValue = "Action : " + e.UserState + "\n" + "Percent : " + ((clsProgressState)e.UserState).Text;
            }
        }
        /// <summary>
        /// Clears by setting an empty string through FillControlValue, because a null value is
        /// ignored.
        /// </summary>
        public void SubClearControl()
        {
            FillControlValue = "";
        }
        public void SubSelectNextControl()
        {
        }
        /// <summary>
        /// Runs after every real text change and hands this control to
        /// ModLibPublic.SubUpdateRepeaterJsonData.
        /// </summary>
        private void CustomizeXLabel_TextChanged(object sender, TextChangedEventArgs e)
        {
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        private void SubSetFillControlValue(Object value)
        {
            // With an empty BindFormat the value's own ToString is shown. Otherwise string.Format
            // is applied, so a format like "Total: {0}" turns 5 into "Total: 5".
            Text = varBindFormat == "" ? value.ToString() : string.Format(BindFormat, value);
        }
        /// <summary>
        /// Passes intSameObject on to handlers inside ClickedEventArgs. It does nothing when none
        /// are attached.
        /// </summary>
        public void OnClicked(int intSameObject)
        {
            ClickedEvent?.Invoke(this, new PeldaVia.Public.ClickedEventArgs(intSameObject));
        }
        /// <summary>
        /// Explicit interface members that forward to the Label's own IsEnabled and Focus. Callers
        /// using the interface reach the base behaviour.
        /// </summary>
        bool PeldaVia.Interface.InterFillControl.IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                base.IsEnabled = value;
            }
        }

        public long StartClickTime { get; set; }

        bool PeldaVia.Interface.InterFillControl.Focus()
        {
            return base.Focus();
        }
    }
    /// <summary>
    /// Loading panel. The top row holds a spinning ActivityIndicator and a caption label, and the
    /// row below holds a ProgressBar.
    /// </summary>
    public class CustomizeXLoading : CustomizeXPanel
    {
        #region 變數
        public string Text
        {
            get
            {
                return lblText.Text;
            }
            set
            {
                lblText.Text = value;
            }
        }
        /// <summary>
        /// Takes a whole percent, usually 0–100, and passes value/100 to the bar. For example, 45
        /// becomes 0.45. Setting the current value again does nothing, and the field starts at 0,
        /// so a first set of 0 leaves the bar untouched.
        /// </summary>
        public int LoadingPercent
        {
            get
            {
                return intLoadingPercent;
            }
            set
            {
                if (intLoadingPercent != value)
                {
                    SubSetLoadingBar((double)value / 100);
                    intLoadingPercent = value;
                }
            }
        }
        private CustomizeXLabel lblText = new CustomizeXLabel()
        {
            FontSize = 16,
            TextColor = Color.Black,
            HorizontalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        private CustomizeXPanel pnlLoadingLabel = new CustomizeXPanel()
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Padding = 0,
            Spacing = 0,
        };
        private ProgressBar pbLoading = new ProgressBar()
        {
            Progress = 0d,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        private CustomizeXPanel pnlLoadingBarAndText = new CustomizeXPanel()
        {
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };
        private ActivityIndicator aiLoading = new ActivityIndicator()
        {
            IsRunning = true,
        };
        /// <summary>
        /// Last percent applied, compared against on each set to skip repeats.
        /// </summary>
        private int intLoadingPercent;

        #endregion

        /// <summary>
        /// Adds the indicator and caption first and the bar row second, so the progress bar sits
        /// under the caption.
        /// </summary>
        public CustomizeXLoading()
        {
            this.VerticalOptions = LayoutOptions.Center;
            this.HorizontalOptions = LayoutOptions.Center;
            pnlLoadingBarAndText.Children.Add(aiLoading);
            pnlLoadingBarAndText.Children.Add(lblText);
            this.BackgroundColor = Color.White;
            pnlLoadingLabel.Children.Add(pbLoading);
            this.Children.Add(pnlLoadingBarAndText);
            this.Children.Add(pnlLoadingLabel);
        }
        private void SubSetLoadingBar(double dblProgress)
        {
            try
            {
                // A zero fraction is raised to 0.01, so a reported 0% still shows a sliver of bar.
                if (dblProgress == 0)
                {
                    dblProgress = 0.01;
                }
                pbLoading.Progress = dblProgress ;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
    /// <summary>
    /// Master-detail page whose Appearing event is forwarded to a replaceable AppearingAction. The
    /// action can be set or swapped without touching event subscriptions.
    /// </summary>
    public class CustomizeXMasterDetailPage : MasterDetailPage, InterMasterDetailPage
    {
        #region 變數
        private Action<object, EventArgs> acAppearring;
        #region Property
        public Action<object, EventArgs> AppearingAction
        {
            get
            {
                return acAppearring;
            }
            set
            {
                acAppearring = value;
            }
        }
        #endregion
        #endregion
        public CustomizeXMasterDetailPage()
        {
            this.Appearing += CustomizeXMasterDetailPage_Appearing;
        }

        /// <summary>
        /// Runs the current AppearingAction with the page's sender and args. It is skipped while
        /// none is set.
        /// </summary>
        private void CustomizeXMasterDetailPage_Appearing(object sender, EventArgs e)
        {
            if (this.AppearingAction != null)
            {
                this.AppearingAction(sender, e);
            }
        }

        /// <summary>
        /// Passes straight through to MasterDetailPage.IsPresented, which shows or hides the master
        /// pane.
        /// </summary>
        public new bool IsPresented
        {
            get
            {
                return base.IsPresented;
            }
            set
            {
                base.IsPresented = value;
            }
        }
    }
    public class CustomizeXMenuItem : MenuItem
    {
        public CustomizeXMenuItem() : base()
        {
        }
    }
    /// <summary>
    /// Banner with a bold subject, a message line and a close icon. Its background colour is picked
    /// by message type, and it is hidden by tapping the icon or calling SubCloseMessage.
    /// </summary>
    public class CustomizeXMessage : CustomizeXPanel, InterMessageControl
    {
        #region 變數
        #region 控制項
        private CustomizeXLabel lblSubject;
        private CustomizeXLabel lblMessage;
        private CustomizeXLabel btnClose;
        #endregion
        private CustomizeXContentPage pgMain;
        /// <summary>
        /// Colours indexed by the integer value of EnmMessageType, so the list order must match the
        /// enum order. The list has six entries; a type value outside 0–5 would fail when indexed.
        /// </summary>
        private ObservableCollection<Color> clrMsgType;
        /// <summary>
        /// Set by SubSetMessage and cleared by closing; callers read it through
        /// MessageShouldAppear.
        /// </summary>
        private bool blnIsMessageShouldAppear;
        #region 其他
        public bool MessageShouldAppear
        {
            get
            {
                return blnIsMessageShouldAppear;
            }
        }
        #endregion
        #endregion
        public CustomizeXMessage()
        {
            clrMsgType = new ObservableCollection<Color>() {
                MeteorColor.ControlField,
                MeteorColor.Primary,
                MeteorColor.Info,
                MeteorColor.Warning,
                MeteorColor.Danger,
                MeteorColor.Success,
            };
            this.BackgroundColor = Color.Transparent;
            Orientation = StackOrientation.Horizontal;
            Padding = new Thickness(15,15);
            lblSubject = new CustomizeXLabel()
            {
                Text = "",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            lblMessage = new CustomizeXLabel()
            {
                Text = "",
                TextColor = Color.White
            };
            // The close button is a label drawn with the FontAwesome font using FATimes. A tap
            // gesture, not a Clicked event, makes it respond.
            btnClose = new CustomizeXLabel()
            {
                BackgroundColor = Color.Transparent,
                FontFamily = TorroTec.Public.FontAwesome.FontFamily,
                Text = FATimes,
                TextColor = Color.White,
                FontSize = 20,
                TabSkip = true
            };

            var tapClose = new TapGestureRecognizer();
            tapClose.Tapped += BtnClose_Clicked;
            btnClose.GestureRecognizers.Add(tapClose);

            Children.Add(new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    lblSubject,
                    lblMessage
                }
            });
            // Second column, pinned to the end and top, so the close icon stays at the upper right
            // beside the text column.
            Children.Add(new CustomizeXPanel()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                MinimumWidthRequest = 30,
                Children =
                 {
                     btnClose
                 }
            });
        }

        /// <summary>
        /// Hides the banner and clears the should-appear flag together, so MessageShouldAppear
        /// reads false after any close.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            blnIsMessageShouldAppear = false;
        }

        public void SubCloseMessage()
        {
            // Reuses the tap handler with null event args, since the handler reads neither
            // argument.
            BtnClose_Clicked(btnClose, null);
        }
        public void SubSetMessage(string varSubject, string varMessage, EnmMessageType enmMsgType, bool blnScrollToControl)
        {
            // Stores the enclosing main page in pgMain through the ref argument.
            TorroTec.Public.ModGenPub.SubFindMainPage(ref pgMain, this);
            this.IsVisible = true;
            lblSubject.Text = varSubject;
            lblMessage.Text = varMessage;
            // Picks the background by enum value. A type whose value is 3, for example, takes the
            // fourth colour, MeteorColor.Warning.
            this.BackgroundColor = clrMsgType[(int)enmMsgType];
            blnIsMessageShouldAppear = true;//進入此控制項的 SubSetMessage 函數就表示此訊息要出現
            // When a parent page exists, its MainLayout is cast to CustomizeXRelativeLayout, so
            // any other layout type fails here. After a forced layout pass, RaiseChild moves the
            // banner last among the children, which draws it above its siblings.
            if (ModGenPub.ParentPage(this) != null)
            {
                var rlMain = (CustomizeXRelativeLayout)ModGenPub.ParentPage(this).MainLayout;
                rlMain.ForceLayout();
                if (rlMain.Children.IndexOf(this) != -1)
                {
                    rlMain.RaiseChild(this);//把控制項移到該父容器的最後！
                }
            }
        }
        /// <summary>
        /// Shows the banner and brings it to the front with its current subject, message and
        /// colour. It does not change MessageShouldAppear.
        /// </summary>
        public void SubShowMessageBox()
        {
            this.IsVisible = true;
            if (ModGenPub.ParentPage(this) != null && ModGenPub.ParentPage(this).MainLayout != null)
            {
                ((CustomizeXRelativeLayout)ModGenPub.ParentPage(this).MainLayout).ForceLayout();
                ((CustomizeXRelativeLayout)ModGenPub.ParentPage(this).MainLayout).RaiseChild(this);
            }
        }
    }
    /// <summary>
    /// Numeric textbox that uses the numeric keyboard. It rounds the parsed value to DecimalPlaces,
    /// and on losing focus clamps it to Min and Max and rewrites the text in a fixed format.
    /// </summary>
    public class CustomizeXNumericUpDown : CustomizeXTextBox, PeldaVia.Interface.InterBaseControl
    {
        public bool ShowThousandSeperators { get; set; }
        public int DecimalPlaces { get; set; }
        /// <summary>
        /// Min and Max default to the full double range, so nothing is clamped unless they are set.
        /// </summary>
        public double Min { get; set; } = double.MinValue;
        public double Max { get; set; } = double.MaxValue;
        public new string Text
        {
            get
            {
                // Null text reads as "0", so the parse in NumericValue starts from a number.
                if (base.Text == null)
                {
                    return "0";
                }
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        /// <summary>
        /// Parses Text with the current culture, and text that fails to parse counts as 0.
        /// Math.Round uses banker's rounding by default, so with DecimalPlaces 0 a value of 2.5
        /// gives 2 and 3.5 gives 4.
        /// </summary>
        public double NumericValue
        {
            get
            {
                double dblGet = 0;
                double.TryParse(Text, out dblGet);
                if (DecimalPlaces > 0)
                {
                    return Math.Round(dblGet, DecimalPlaces);
                }
                return Math.Round(dblGet);
            }
        }
        /// <summary>
        /// 必須返回小數位數或者整數
        /// </summary>
        public override Object FillControlValue
        {
            get
            {
                // Returns an int when there are no decimal places and a double otherwise, so
                // consumers get the matching numeric type.
                if (DecimalPlaces == 0)
                {
                    return (int)NumericValue;
                }
                return NumericValue;
            }
            set
            {
                // Convert.ToString turns null into "", which SubFormat reads as 0, so any input
                // ends up as formatted numeric text.
                Text = SubFormat(Convert.ToString(value));
            }
        }
        public CustomizeXNumericUpDown() : base()
        {
            // Formatting and clamping happen only on Unfocused, so text typed before leaving the
            // field stays as typed.
            Keyboard = Keyboard.Numeric;
            this.Unfocused += CustomizeXNumericUpDown_Unfocused;
        }
        public override void SubClearControl()
        {
            FillControlValue = 0;
        }
        private void CustomizeXNumericUpDown_Unfocused(object sender, FocusEventArgs e)
        {
            // Clamps the rounded value. For example, with Min 1 and Max 10, "15" becomes 10 and
            // "-3" becomes 1. The result is then formatted again.
            double dblValue = NumericValue;
            if (NumericValue < Min)
            {
                dblValue = Min;
            }
            else if (NumericValue > Max)
            {
                dblValue = Max;
            }
            Text = SubFormat(dblValue.ToString());
        }
        /// <summary>
        /// 依照當前參數屬性值，輸出正確格式
        /// </summary>
        /// <param name="varVal"></param>
        /// <returns></returns>
        protected virtual string SubFormat(string varVal)
        {
            // Input that cannot be parsed formats as zero.
            double dblVal = 0;
            double.TryParse(varVal, out dblVal);

            if (DecimalPlaces > 0)//表示取小數值
            {
                string varDec = "";
                for (int i = 0; i < DecimalPlaces; i++)
                {
                    varDec += "0";
                }
                // Builds a custom pattern of DecimalPlaces zeros after the point. For example,
                // with 2 places, separators on and a value of 1234.5, the pattern "0,0.00" gives
                // "1,234.50" in a culture using comma grouping. Values under 10 take the pattern
                // ",0.00" instead.
                return dblVal.ToString((ShowThousandSeperators ? (dblVal >= 10 ? "0," : ",") : "") + "0." + varDec);
            }
            else if (ShowThousandSeperators)//表示取整數值且要千分位
            {
                // For whole numbers with separators, a value of 10 or more uses "0,0", so 1234
                // becomes "1,234". Smaller values use ",0".
                return dblVal.ToString((dblVal >= 10 ? "0" : "") + ",0");
            }
            //表示取整數值且不要千分位
            return dblVal.ToString();
        }
    }
}
