using PeldaVia.CustomObject;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;
using static TorroTec.Public.ModGenPub;
using static PeldaVia.Public.ModLibSQLite;
using System.ComponentModel;
using XForms = Xamarin.Forms;

namespace TorroTec.CustomControl
{
    /// <summary>
    /// An Image that plugs into the fill, tab, click and picture-box interfaces. Source and
    /// FillControlValue both route through helpers that set caching and resize the box, rather than
    /// only assigning the image.
    /// </summary>
    public class CustomizeXPictureBox : Image, InterFillControl, InterBaseControl, InterPictureBox, InterClickControl
    {
        #region "Variable Section"
        EnmThemeOption enmTheme;
        int intFillControlSeat;
        string varDatabaseFieldName = "";
        Point pStart = new XForms.Point(-1, -1);
        string varImageUrl = "";
        bool blnIsReSize;
        bool blnTabSkip = true;
        bool blnTabStop;
        int intTabIndex = -1;
        EnmOnCompletedAction enmInvokeCompletedAction;
        #endregion

        #region "Property Section"
        public EnmThemeOption Theme
        {
            get { return enmTheme; }
            set
            {
                enmTheme = value;
                // The theme is reapplied on every assignment, even when the value is unchanged.
                this.SubSetTheme();
            }
        }

        /// <summary>
        /// Touch out side is when user touch this control, then mousedown.
        /// </summary>
        public bool HaveTouchOutSideEvent
        {
            get { return TouchOutSideEvent != null; }
        }
        public event EventHandler TouchOutSideEvent;
        /// <summary>
        /// Each added handler also calls SubOnCustomEventAdded with this control. Removing a
        /// handler does not call it back.
        /// </summary>
        public event EventHandler TouchOutSide
        {
            add
            {
                this.TouchOutSideEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.TouchOutSideEvent -= value;
            }
        }

        public void OnTouchOutSide()
        {
            TouchOutSideEvent?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Get and Set Start Click Time
        /// </summary>
        public long StartClickTime { get; set; }
        event ClickedEventHandler ClickedEvent;
        /// <summary>
        /// Measurement for picture resize
        /// </summary>    
        public EnmMeasurement ResizeMeasurement { get; set; }
        public EnmOffLineCondition OffLineCondition { get; set; }
        string varOffLineDatabaseFieldName = "";
        /// <summary>
        /// whether to resize the image's height and width by the original height and width. 
        /// This flag is not avoid this control get the original size during runtime. It only avoid setting the width and height during run time.
        /// </summary>
        public bool ReSize
        {
            get { return blnIsReSize; }
            set { blnIsReSize = value; }
        }
        /// <summary>
        /// Whether using cache in running the application or now
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool CacheEnabled { get; set; }=true;
        /// <summary>
        /// One client per control. It is cancelled whenever the source stops being a URL, so a late
        /// size reply for an old image cannot resize the box.
        /// </summary>
        public CustomizeXHttpClient SizeRequestClient { get;  } = new CustomizeXHttpClient();

        /// <summary>
        /// Base ID is the ID attribute for Style
        /// </summary>
        public string BaseID { get; set; }
        /// <summary>
        /// Base Class is the Class attribute for Style
        /// </summary>
        public string BaseClass { get; set; }

        /// <summary>
        /// Store the UriImageSource Original Size from Initializer
        /// </summary>
        public XForms.Size UriImageOriginialSize { get; set; }
        /// <summary>
        /// Store the name used during parsing Json to Fill back to this object
        /// </summary>
        public string DatabaseFieldName
        {
            get { return varDatabaseFieldName; }
            set
            {
                varDatabaseFieldName = value;
            }
        }
        /// <summary>
        /// Field Name when works in SQLite. It can use the same as database Field name.
        /// </summary>
        public string OffLineDatabaseFieldName
        {
            get { return varOffLineDatabaseFieldName; }
            set { varOffLineDatabaseFieldName = value; }
        }
        /// <summary>
        /// Determine apply SQLite setting in table when online and offline
        /// </summary>
        public bool IsSQLiteField { get; set; } = true;
        object varLastValue;

        /// <summary>
        /// Use this field value to fill the content.Value is the path of the image file.
        /// </summary>
        public object FillControlValue
        {
            get { return varImageUrl; }
            set
            {
                SubSetFillControlValue(value);
            }
        }
        /// <summary>
        /// Debounce: each call records its value, waits 500 ms, and applies it only if no other
        /// value was set in the meantime. The check compares by reference because both sides are
        /// object. Null skips that check and always clears.
        /// </summary>
        async void SubSetFillControlValue(object value)
        {
            varLastValue = value;
            await Task.Delay(500);
            if (value != null)
            {
                if (varLastValue == value)
                {
                    // Any value whose text lacks "http" is taken as relative to the service URL.
                    // For example, "img/a.png" becomes varServiceUrl + "img/a.png".
                    if (!value.ToString().Contains("http"))
                    {
                        this.Source = varServiceUrl + value;
                    }
                    else
                    {
                        this.Source = (string)value;
                    }
                    // The getter returns this raw value, not the prefixed address that was given
                    // to Source.
                    varImageUrl = value.ToString();
                }
            }
            else
            {
                this.Source = null;
                varImageUrl = "";
            }
        }

        /// <summary>
        /// Get and Set the seat of this control allocation to be used in a grid
        /// </summary>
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
        /// <summary>
        /// Get and Set Start Point
        /// </summary>
        public Xamarin.Forms.Point PointStart
        {
            get { return pStart; }
            set
            {
                pStart = value;
            }
        }
        /// <summary>
        /// Whether this IForm override click event
        /// </summary>
        public bool HaveClickEvent
        {
            get { return ClickedEvent != null; }
        }
        public event ClickedEventHandler Clicked
        {
            add
            {
                this.ClickedEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.ClickedEvent -= value;
            }
        }
        /// <summary>
        /// Whether this control will get focus when user press tab key
        /// </summary>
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
        /// The seat this control get focus when user press tab key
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
        /// <summary>
        /// By default the control will skip. Modify this value if want to enable tab key then focus on this control.
        /// </summary>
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

        /// <summary>
        /// These hide the base members but only forward to them. Unlike Source, they add no
        /// behaviour.
        /// </summary>
        public new double HeightRequest
        {
            get { return base.HeightRequest; }
            set
            {
                base.HeightRequest = value;
            }
        }

        public new double WidthRequest
        {
            get { return base.WidthRequest; }
            set
            {
                base.WidthRequest = value;
            }
        }

        /// <summary>
        /// if Last Action is the last action in the Form. Will Show this error message
        /// </summary>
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

        /// <summary>
        /// This hides Image.Source. Only assignments made through this type go through
        /// SubSetSource. Setting it through an Image reference skips the cache setting and the
        /// resizing.
        /// </summary>
        public new ImageSource Source
        {
            get { return base.Source; }
            set { SubSetSource(value); }
        }

        /// <summary>
        /// Caching is set before the source reaches the base image, so the load follows
        /// CacheEnabled. A null source resets the stored original size to 0x0. It also zeroes the
        /// requested size when ReSize is on.
        /// </summary>
        void SubSetSource(ImageSource value)
        {
            try
            {
                if (value is UriImageSource && ((UriImageSource)value).CachingEnabled != this.CacheEnabled)
                {
                    ((UriImageSource)value).CachingEnabled = this.CacheEnabled;
                }
                base.Source = value;
                if (base.Source == null)
                {
                    if (ReSize)
                    {
                        this.HeightRequest = 0;
                        this.WidthRequest = 0;
                    }
                    UriImageOriginialSize = new XForms.Size(0, 0);
                }
                // Only URL images are measured by URL. File, stream and null sources cancel any
                // size request still running.
                if (value is UriImageSource && value != null)
                {
                    ModLibPublic.SubReSizePictureBoxByUrl(((UriImageSource)value), this);
                }
                else
                {
                    this.SizeRequestClient.CancelPendingRequests();
                    this.SizeRequestClient.Request?.Dispose();
                }
            }
            catch (Exception ex)
            {

            }
        }
        public double OverrideResizeMeasurement { get; set; }

        /// <summary>
        /// The explicit implementation maps the interface's IsEnabled onto the base property.
        /// </summary>
        bool InterFillControl.IsEnabled
        {
            get { return base.IsEnabled; }
            set { base.IsEnabled = value; }
        }
        #endregion
        #region "Function Section"

        public void SubSelectNextControl()
        {
        }
        /// <summary>
        /// Empty the control to original display
        /// </summary>
        public void SubClearControl()
        {
            // This goes through the same 500 ms delayed path, so the image disappears after the
            // delay. Any value assigned just before is dropped.
            this.FillControlValue = null;
        }
        /// <summary>
        /// The argument is passed unchanged into ClickedEventArgs.
        /// </summary>
        public void OnClicked(int intSameObject)
        {
            ClickedEvent?.Invoke(this, new ClickedEventArgs(intSameObject));
        }

        bool InterFillControl.Focus()
        {
            return base.Focus();
        }
        #endregion

    }
}
