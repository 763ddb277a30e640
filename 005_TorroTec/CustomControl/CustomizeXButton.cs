/*
 * Wraps a Xamarin.Forms Button as a form control that the shared PeldaVia interfaces can drive. It
 * carries tab order, database field mapping, theme and offline settings, and exposes its Text as
 * the fill value. Image and tint settings are held as bindable properties so they can be bound and
 * styled, although nothing in this class reads them. A click first closes a visible message on the
 * parent page and only then runs the action set in ActionOnClicked.
 */
namespace TorroTec.CustomControl
{
    using System;
    using Xamarin.Forms;
    using PeldaVia.Interface;
    using PeldaVia.Public;
    using TorroTec.Public;

    public class CustomizeXButton : Button, InterBaseControl, InterButton, InterFillControl
    {
        public static readonly BindableProperty ImageSourceProperty =

            BindableProperty.Create<CustomizeXButton, ImageSource>(w => w.ImageSource, null, BindingMode.OneWay,null, (bindable, oldvalue, newvalue) => { ((VisualElement)bindable).ToString(); }); 
        
        public static readonly BindableProperty DisabledSourceProperty =

            BindableProperty.Create<CustomizeXButton, ImageSource>(w => w.DisabledSource, null, BindingMode.OneWay, null, (bindable, oldvalue, newvalue) => { ((VisualElement)bindable).ToString(); });

        /// <summary>
        /// Both image size requests default to 0, and both tint colors default to
        /// Color.Transparent.
        /// </summary>
        public static readonly BindableProperty ImageWidthRequestProperty =
    
            BindableProperty.Create<CustomizeXButton, int>(p => p.ImageWidthRequest, 0);

        public static readonly BindableProperty ImageHeightRequestProperty =

            BindableProperty.Create<CustomizeXButton, int>(p => p.ImageHeightRequest, 0);

        public static readonly BindableProperty ImageTintColorProperty =

            BindableProperty.Create<CustomizeXButton, Color>(p => p.ImageTintColor, Color.Transparent);

        public static readonly BindableProperty DisabledImageTintColorProperty =

            BindableProperty.Create<CustomizeXButton, Color>(p => p.DisabledImageTintColor, Color.Transparent);

        private ModLibVariable.EnmThemeOption enmTheme;

        /// <summary>
        /// enmTheme is assigned before ModGenPub.SubSetTheme runs, so anything that reads Theme
        /// during that call sees the new value.
        /// </summary>
        public ModLibVariable.EnmThemeOption Theme
        {
            set
            {
                enmTheme = value;
                ModGenPub.SubSetTheme(this);
            }
            get
            {
                return enmTheme;
            }
        }

        public ModLibVariable.EnmOffLineCondition OffLineCondition{set; get;}

        public string OffLineDatabaseFieldName { get; set; } = "";

        public string BaseID { set; get; }

        public string BaseClass { set; get; }

        public bool IsSQLiteField{set; get; }

        private string varDatabaseFieldName = "";

        /// <summary>
        /// Starts at -1, unlike the color picker, which starts at 0.
        /// </summary>
        private int intTabIndex = -1;

        /// <summary>
        /// TabSkip starts false here, while the check box starts it as true.
        /// </summary>
        private bool blnTabSkip;

        private bool blnTabStop;

        private ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction = ModLibVariable.EnmOnCompletedAction.Default;

        private int intFillControlSeat;

        /// <summary>
        /// Holds the caller's click action; when it is null, a click only closes the page message.
        /// </summary>
        private Action<object, EventArgs> acClicked;

        /// <summary>
        /// The Clicked subscription routes every tap through CustomizeXButton_Clicked and from
        /// there to ActionOnClicked; the PropertyChanged handler it attaches is empty.
        /// </summary>
        public CustomizeXButton()
        {
            this.Clicked += this.CustomizeXButton_Clicked;
            this.PropertyChanged += this.CustomizeXButton_PropertyChanged;
        }

        public int TabIndex
        {
            set
            {
                this.intTabIndex = value;
            }
            get
            {
                return this.intTabIndex;
            }
        }

        public bool TabSkip
        {
            set
            {
                this.blnTabSkip = value;
            }
            get
            {
                return this.blnTabSkip;
            }
        }

        public bool TabStop
        {
            set
            {
                this.blnTabStop = value;
            }
            get
            {
                return this.blnTabStop;
            }
        }

        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction
        {
            set
            {
                this.enmInvokeCompletedAction = value;
            }

            get
            {
                return this.enmInvokeCompletedAction;
            }
        }

        public int FillControlSeat
        {
            set
            {
                this.intFillControlSeat = value;
            }
            get
            {
                return this.intFillControlSeat;
            }
        }

        /// <summary>
        /// Explicit interface implementation, so InterFillControl.IsEnabled reads and writes the
        /// inherited VisualElement.IsEnabled rather than a separate value.
        /// </summary>
        bool InterFillControl.IsEnabled
        {
            get
            {
                return this.IsEnabled;
            }

            set
            {
                this.IsEnabled = value;
            }
        }

        /// <summary>
        /// Setting this replaces any earlier action; only one delegate is held.
        /// </summary>
        public Action<object, EventArgs> ActionOnClicked
        {
            set
            {
                this.acClicked = value;
            }

            get
            {
                return this.acClicked;
            }
        }

        public string DatabaseFieldName
        {
            set
            {
                this.varDatabaseFieldName = value;
            }

            get
            {
                return this.varDatabaseFieldName;
            }
        }

        /// <summary>
        /// Maps the fill value onto the button caption. Null clears Text, and anything else is
        /// stored through ToString, so 42 becomes "42" and reads back as the string, not the
        /// number.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = (value == null ? null : value.ToString());
            }
        }

        /// <summary>
        /// ImageSourceConverter lets XAML set this from a string such as a file name or URI.
        /// </summary>
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ImageSource
        {

            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }

            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource DisabledSource
        {

            get
            {
                return (ImageSource)GetValue(DisabledSourceProperty);
            }

            set
            {
                SetValue(DisabledSourceProperty, value);
            }
        }

        public int ImageHeightRequest
        {

            get
            {
                return (int)GetValue(ImageHeightRequestProperty);
            }

            set
            {
                SetValue(ImageHeightRequestProperty, value);
            }
        }

        public int ImageWidthRequest
        {

            get
            {
                return (int)GetValue(ImageWidthRequestProperty);
            }

            set
            {
                SetValue(ImageWidthRequestProperty, value);
            }
        }

        public Color ImageTintColor
        {
            get
            {
                return (Color)GetValue(ImageTintColorProperty);
            }

            set
            {
                SetValue(ImageTintColorProperty, value);
            }
        }

        public Color DisabledImageTintColor
        {
            get
            {
                return (Color)GetValue(DisabledImageTintColorProperty);
            }

            set
            {
                SetValue(DisabledImageTintColorProperty, value);
            }
        }

        /// <summary>
        /// Both methods are empty: the button has no next-control hand-off and no value to clear.
        /// </summary>
        public void SubSelectNextControl(){}

        public void SubClearControl(){}

        private void CustomizeXButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e){}

        /// <summary>
        /// Runs on every click. The page lookup and each null check guard the close step. The
        /// message control is treated as a CustomizeXMessage to read IsVisible and is closed only
        /// if it is visible. The action runs afterwards with the original sender and event args.
        /// </summary>
        private void CustomizeXButton_Clicked(object sender, EventArgs e)
        {
            var pgParent = ModGenPub.ParentPage(this);
            if (pgParent != null)
            {
                if (pgParent.MessageControl != null)
                {
                    if ((pgParent.MessageControl as CustomizeXMessage).IsVisible)
                    {
                        pgParent.MessageControl.SubCloseMessage();
                    }
                }
            }

            if (this.acClicked != null)
            {
                this.acClicked(sender, e);
            }
        }

        /// <summary>
        /// Returns the result of VisualElement.Focus, which reports whether focus was taken.
        /// </summary>
        public bool Focus()
        {
            return base.Focus();
        }
    }
}
