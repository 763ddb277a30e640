/*
 * Builds a horizontal text-input row with an optional icon, an inner Entry subclass and an
 * optional clear button, and passes most of its properties and events through to that inner entry.
 * Text comes in through Text or FillControlValue and lands in the inner entry, whose own Text
 * setter and TextChanged handler keep it within MaxLength. Each change then updates the clear
 * button, calls ModLibPublic.SubUpdateRepeaterJsonData and is raised again with the outer control
 * as sender. Moving focus onward runs from the inner entry's SubInvokeFocusNext, through the
 * parent's SubOnFocusNext and FocusNext event, to ModLibPublic.SubSelectNextControlInvoke.
 */
using System;
using Xamarin.Forms;
using PeldaVia.Public;
using PeldaVia.Interface;
using TorroTec.Public;

namespace TorroTec.CustomControl
{
    public class CustomizeXTextBox : StackLayout, InterFillControl,  InterBaseControl, InterTextBox, InterFontControl
    {
        

        #region Attributes
        /// <summary>
        /// Stays null unless the constructor was asked for a clear button, so every use checks for
        /// null first.
        /// </summary>
        private CustomizeXLabel btnClear;
        private ModLibVariable.EnmThemeOption enmTheme;
        private bool blnTabStop;
        private bool blnTabSkip;
        private int intFillControlSeat;

        /// <summary>
        /// Backing delegate for the public FocusNext event; SubOnFocusNext raises it, and the
        /// constructor subscribes this control's own handler to it.
        /// </summary>
        private event EventHandler<EventArgs> FocusNextEvent;
        /// <summary>
        /// Backing delegate for VisibleChanged, raised from the PropertyChanged handler when
        /// IsVisible changes.
        /// </summary>
        private event ModLibVariable.VisibleChangedEvenHandler EventVisibleChanged;
        #endregion


        #region Properties
        public ModLibVariable.EnmThemeOption Theme
        {
            get { return enmTheme; }
            set
            {
                // The field is stored before ModGenPub.SubSetTheme(this) runs, so the new theme is
                // already in place when that call reads this control.
                enmTheme = value;
                ModGenPub.SubSetTheme(this);
            }
        }

        public ModLibVariable.EnmOffLineCondition OffLineCondition {get; set; }

        public string BaseID { get; set; }
        public string BaseClass { get; set; }

        public int TabIndex
        {
            // Backed by intTabIndex, which starts at -1 until a value is set.
            get { return intTabIndex; }
            set { intTabIndex = value; }
        }

        public int MaxLength
        {
            // Forwards to the inner entry's MaxLength, where a positive value cuts existing text
            // down and 0 or less means no limit.
            get { return txtMain.MaxLength; }
            set { txtMain.MaxLength = value; }
        }

        public bool TabStop
        {
            get { return blnTabStop; }
            set { blnTabStop = value; }
        }

        public bool SelectAllWhenFocus
        {
            get { return TheEntry.SelectAllWhenFocus; }
            set { TheEntry.SelectAllWhenFocus = value; }
        }

        public new Element Parent
        {
            get { return base.Parent; }
            set { base.Parent = value; }
        }

        /// <summary>
        /// The attribute is only metadata; the backing field already starts at 0.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int FillControlSeat
        {
            get { return intFillControlSeat; }
            set { intFillControlSeat = value; }
        }

        public bool TabSkip
        {
            get { return blnTabSkip; }
            set { blnTabSkip = value; }
        }

        public string OffLineDatabaseFieldName {get; set; } = "";

        public bool IsSQLiteField {get; set; } = true;

        public string DatabaseFieldName
        {
            get { return varDatabaseFieldName; }
            set { varDatabaseFieldName = value; }
        }

        public string Text
        {
            get
            {
                // Never returns null: a null inner text is reported as an empty string.
                if (txtMain.Text != null) { return txtMain.Text; } else { return ""; }
            }
            set
            {
                // Null becomes "". The assignment goes through the inner entry's Text setter,
                // which ignores values longer than a positive MaxLength. For example, with
                // MaxLength 5, setting "abcdef" leaves the previous text in place.
                txtMain.Text = (value == null ? "" : value.ToString());
            }
        }

        public virtual object FillControlValue
        {
            get
            {
                // The getter always yields the Text string, never the object that was set.
                return Text;
            }
            set
            {
                // Non-null values are turned into strings with ToString, so 42 becomes "42". Null
                // ends up as "" through the Text setter.
                SubSetFillControlValue(value);
            }
        }

        public string Placeholder
        {
            get { return txtMain.Placeholder; }
            // ForceLayout makes the stack lay out its children again after the placeholder
            // changes.
            set { txtMain.Placeholder = value; this.ForceLayout(); }
        }

        public new Boolean IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                // Hides the base property so that enabling or disabling the row also reaches the
                // inner entry and, when present, the clear button.
                base.IsEnabled = value;
                txtMain.IsEnabled = value;
                if(btnClear != null)
                {
                    btnClear.IsEnabled = value;
                }
            }
        }

        public bool IsPassword
        {
            get { return txtMain.IsPassword; }
            set { txtMain.IsPassword = value; }
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return txtMain.FontSize; }
            set { txtMain.FontSize = value; }
        }

        public Keyboard Keyboard
        {
            get { return txtMain.Keyboard; }
            set { txtMain.Keyboard = value; }
        }

        public Xamarin.Forms.Color TextColor
        {
            get { return txtMain.TextColor; }
            set { txtMain.TextColor = value; }
        }

        public CustomizeXTextBoxBase TheEntry
        {
            // Exposes the inner entry itself, so callers can reach members that are not forwarded
            // here.
            get { return txtMain; }
        }
        #endregion

        #region Delegrate Event


        public event EventHandler<EventArgs> FocusNext
        {
            add { FocusNextEvent += value; }
            remove { FocusNextEvent -= value; }
        }

        public new event EventHandler Completed
        {
            // Subscribers are attached directly to the inner entry, so the sender they receive is
            // the entry, not this control; the same holds for Focused and Unfocused.
            add { txtMain.Completed += value; }
            remove { txtMain.Completed -= value; }
        }
        #endregion


        #region Custom Event
        public new event EventHandler<FocusEventArgs> Focused
        {
            add { txtMain.Focused += value; }
            remove { txtMain.Focused -= value; }
        }

        public new event EventHandler<FocusEventArgs> Unfocused
        {
            add { txtMain.Unfocused += value; }
            remove { txtMain.Unfocused -= value; }
        }



        /// <summary>
        /// Raised by TxtMain_TextChanged with this control as sender, unlike the forwarded entry
        /// events.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;



        public event ModLibVariable.VisibleChangedEvenHandler VisibleChanged
        {
            add { EventVisibleChanged += value; }
            remove { EventVisibleChanged -= value; }
        }
        #endregion


        #region Private Attributes
        /// <summary>
        /// Created at field initialization, before the constructor body runs, so the constructor
        /// can add it and the forwarding properties work from the start.
        /// </summary>
        private CustomizeXTextBoxBase txtMain = new CustomizeXTextBoxBase()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                return txtMain.HorizontalTextAlignment;
            }
            set
            {
                txtMain.HorizontalTextAlignment = value;
            }
        }

        /// <summary>
        /// Defaults to NextControl; it is only stored and returned here.
        /// </summary>
        private ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction = ModLibVariable.EnmOnCompletedAction.NextControl;

        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction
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

        private string varDatabaseFieldName = "";
        private int intTabIndex = -1;
        #endregion

        public CustomizeXTextBox() : this((View)null, false)
        {

        }
        /// <summary>
        /// A null or empty icon string gives no icon; any other string becomes the text of a new
        /// CustomizeXLabel.
        /// </summary>
        public CustomizeXTextBox(string varIcon, bool blnShowClearButton) : this(string.IsNullOrEmpty(varIcon) ? null : new CustomizeXLabel { Text = varIcon }, blnShowClearButton) { }

        protected CustomizeXTextBox(View vwIcon, bool blnShowClearButton)
        {
            this.Orientation = StackOrientation.Horizontal;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            

            // Device.OnPlatform runs its first action on iOS and its second on Android, giving a
            // child spacing of 5 and 0.
            Device.OnPlatform(() =>
            {
                this.Spacing = 5;
            },
            () =>
            {
                this.Spacing = 0;
            });

            if (vwIcon!=null)
            {
                // The exact type is compared, so subclasses of these two types keep their own
                // settings and only get the alignment applied below.
                if (vwIcon.GetType() == typeof(CustomizeXLabel))
                {
                    (vwIcon as CustomizeXLabel).HorizontalTextAlignment = TextAlignment.Center;
                    (vwIcon as CustomizeXLabel).TextColor = ModGenPub.MeteorColor.GrayDark;
                    (vwIcon as CustomizeXLabel).FontFamily = FontAwesome.FontFamily;
                    (vwIcon as CustomizeXLabel).FontSize = 20;
                    (vwIcon as CustomizeXLabel).WidthRequest = 25;
                }
                else if (vwIcon.GetType() == typeof(CustomizeXPictureBox))
                {
                    (vwIcon as CustomizeXPictureBox).Aspect = Aspect.AspectFit;
                    (vwIcon as CustomizeXPictureBox).HeightRequest = 20;
                    (vwIcon as CustomizeXPictureBox).WidthRequest = 25;
                }

                vwIcon.HorizontalOptions = LayoutOptions.Start;
                vwIcon.VerticalOptions = LayoutOptions.Center;

                this.Children.Add(vwIcon);
            }

            // Children end up ordered as icon, entry, clear panel, so the entry sits between the
            // icon and the clear button.
            this.Children.Add(txtMain);

            if (blnShowClearButton==true)
            {
                // Starts at half opacity and disabled; TxtMain_TextChanged brightens and enables
                // it once text is present.
                btnClear = new CustomizeXLabel()
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Text = FontAwesome.FATimesCircle,
                    FontFamily = FontAwesome.FontFamily,
                    TextColor = ModGenPub.MeteorColor.GrayDark,
                    WidthRequest = 25,
                    FontSize = 20,
                    Opacity = 0.5,
                    IsEnabled = false,
                };

                CustomizeXPanel pnlContainer = new CustomizeXPanel()
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        btnClear
                    },
                };

                // The tap recognizer is placed on the surrounding panel, so the whole panel area
                // responds to taps.
                TapGestureRecognizer tapClear = new TapGestureRecognizer();
                tapClear.Tapped += BtnClear_Clicked;
                pnlContainer.GestureRecognizers.Add(tapClear);

                this.Children.Add(pnlContainer);
            }

            // These subscriptions tie inner-entry changes and the FocusNext event to this
            // control's handlers.
            txtMain.Completed += TxtMain_Completed;
            txtMain.Unfocused += TxtMain_Unfocused;
            txtMain.TextChanged += TxtMain_TextChanged;
            FocusNext += CustomizeXTextBox_FocusNext;
            SizeChanged += CustomizeXTextBox_SizeChanged;
            LayoutChanged += CustomizeXTextBox_LayoutChanged;
            PropertyChanged += CustomizeXTextBox_PropertyChanged;

        }

        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            txtMain.Text = "";
            // Focus returns to the entry after clearing, so typing can continue straight away.
            txtMain.Focus();
        }

        private void CustomizeXTextBox_SizeChanged(object sender, EventArgs e)
        {

        }

        private void CustomizeXTextBox_LayoutChanged(object sender, EventArgs e)
        {

        }

        private void CustomizeXTextBox_FocusNext(object sender, EventArgs e)
        {
            SubSelectNextControl();
        }

        private void CustomizeXTextBox_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to IsVisible are reported, and the new visibility is passed in the
            // event arguments.
            if (e.PropertyName == "IsVisible")
            {
                if(EventVisibleChanged!=null)
                {
                    EventVisibleChanged(this, new PeldaVia.Public.VisibleChangedEventArgs(base.IsVisible));
                }
            }
        }

        private void TxtMain_Unfocused(object sender, FocusEventArgs e)
        {

        }

        private void TxtMain_Completed(object sender, EventArgs e)
        {

        }

        private void TxtMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (btnClear != null)
            {
                // For example, text "" gives opacity 0.5 with the button disabled, and "a" gives
                // opacity 1 with it enabled.
                btnClear.Opacity = (txtMain.Text == "" ? 0.5 : 1);
                btnClear.IsEnabled = (!(txtMain.Text == ""));
            }
            // Repeater data is updated before outside subscribers are notified.
            ModLibPublic.SubUpdateRepeaterJsonData(this);
            // Passes the entry's original arguments on unchanged, but with this control as sender.
            TextChanged?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        #region InterFillControl
        public virtual void SubClearControl()
        {
            // Goes through the virtual FillControlValue, so any subclass override of it also
            // applies to clearing.
            FillControlValue = "";
        }
        #endregion



        #region Function
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }

        private void SubSetFillControlValue(object value)
        {
            // Null is passed on as null, and the Text setter then turns it into "".
            Text = (value == null ? null :value.ToString());
        }
        #endregion



        #region FunctionDeta
        public void SubOnFocusNext()
        {
            if (FocusNextEvent != null)
            {
                // Raised with null event arguments, so handlers must not read them.
                FocusNextEvent(this, null);
            }
        }
        #endregion

        #region overrideFunction
        public new bool Focus()
        {
            // Goes through the inner entry's own Focus, which runs
            // ModLibPublic.SubFocusExtraAction first.
            return txtMain.Focus();
        }

        public new void Unfocus()
        {
            txtMain.Unfocus();
        }
        #endregion
    }

    //=============================
    public class CustomizeXTextBoxBase : Entry
    {
        #region Attributes

        private bool blnSelectAllWhenFocus;
        private int intMaxLength;
        #endregion





        public CustomizeXTextBoxBase()
        {
            Focused += CustomizeXTextBoxBase_Focused;
            Unfocused += CustomizeXTextBoxBase_Unfocused;
            TextChanged += CustomizeXTextBoxBase_TextChanged;
        }

        /// <summary>
        /// Because this is declared with new, its length check only applies when code assigns
        /// through a CustomizeXTextBoxBase reference; typed input is limited by the TextChanged
        /// handler below instead.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Accepts the value when there is no positive limit, when it is null, or when it
                // fits. For example, with a limit of 3, "abcd" is dropped and the old text stays.
                if (intMaxLength<=0 || value == null || value.Length <= intMaxLength)
                {
                    base.Text = value;
                }
            }
        }




        private void CustomizeXTextBoxBase_Unfocused(object sender, FocusEventArgs e)
        {

        }

        private void CustomizeXTextBoxBase_Focused(object sender, FocusEventArgs e)
        {

        }


        private void CustomizeXTextBoxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (intMaxLength>0 && e.NewTextValue.Length > intMaxLength)
            {
                // Reverts to the previous text when an edit goes past the limit. For example, with
                // a limit of 3, typing "abcd" after "abc" restores "abc", which passes the setter
                // check and raises TextChanged again.
                this.Text = e.OldTextValue;
            }
        }

        public new bool Focus()
        {
            // Runs the shared extra focus action before the entry actually takes focus.
            ModLibPublic.SubFocusExtraAction(this);
            return base.Focus();
        }

        #region Property

        public int MaxLength
        {
            get
            {
                return intMaxLength;
            }
            set
            {
                intMaxLength = value;
                if (value>0)
                {
                    // A positive limit cuts existing text down at once. For example, "abcdef" with
                    // MaxLength 4 becomes "abcd"; lowering the limit to 0 or less leaves the text
                    // as it is.
                    if(this.Text != null && this.Text.Length > value)
                    {
                        this.Text = this.Text.Substring(0, value);
                    }
                    
                }
            }
        }

        public bool SelectAllWhenFocus {
            get
            {
                return blnSelectAllWhenFocus;
            }
            set
            {
                blnSelectAllWhenFocus = value;
            }
        }
        #endregion



        #region Function
        public void SubInvokeFocusNext()
        {
            // Only acts when the entry sits directly inside a text-box row, whose SubOnFocusNext
            // then raises FocusNext.
            if (Parent is InterTextBox)
            {
                (Parent as CustomizeXTextBox).SubOnFocusNext();
            }
        }
        #endregion
    }


}
