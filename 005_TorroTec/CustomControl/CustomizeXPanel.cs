/*
 * A vertical stack container that adds custom touch events: touch-outside, click, swipe in four
 * directions and screen-orientation change. Subscribing through most of the public add accessors
 * also passes the panel to ModLibPublic.SubOnCustomEventAdded. The On* methods raise the events,
 * and the Have* properties and FntCheckSwipeEvent report which ones have handlers. The Fnt* search
 * methods walk Children and recurse into any child that is an InterContainerControl. They find
 * controls by type, database field name, BaseID, BaseClass or focus order. Border, tab and theme
 * properties mostly just store values; setting Theme immediately calls SubSetTheme.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;
using static TorroTec.Public.ModGenPub;
using static PeldaVia.Public.ModLibSQLite;
using PeldaVia.Interface;
using PeldaVia.Public;
using XForms = Xamarin.Forms;

namespace TorroTec.CustomControl
{
    public class CustomizeXPanel : StackLayout, InterContainerControl, InterSwipeControl, InterBaseControl,InterPanel,InterOrientationControl, InterClickControl
    {
        #region "Variable Section"
        /// <summary>
        /// Backing store for JsonPostDataTableName; it starts empty and is returned unchanged by
        /// the property.
        /// </summary>
        string varJsonPostDataTableName = "";
        /// <summary>
        /// Starts at (-1, -1) and is read and written only through PointStart.
        /// </summary>
        Point pStart = new Point(-1, -1);
        int intTabIndex = -1;
        bool blnTabCutDown;
        /// <summary>
        /// Default border and border-shadow colours are the same opaque grey, RGBA (170, 170, 170,
        /// 255).
        /// </summary>
        Color clrBorderColor = Color.FromRgba(170, 170, 170, 255);
        Color clrBorderShadowColor = Color.FromRgba(170, 170, 170, 255);
        EnmThemeOption enmTheme;
        /// <summary>
        /// Both swipe distances start at 100, matching the DefaultValue attributes on their
        /// properties, and are exposed through SwipeLeftRightDistance and SwipeUpDowntDistance.
        /// </summary>
        int intAndroidSwipeLeftRightDistance = 100;
        int intAndroidSwipeUpDownDistance = 100;

        #endregion

        #region "Event Section"
        // touch out side
        public event EventHandler TouchOutSideEvent;
        /// <summary>
        /// Public wrapper around the public TouchOutSideEvent field; adding a handler here also
        /// registers the panel via SubOnCustomEventAdded, while subscribing to the field directly
        /// skips that call.
        /// </summary>
        public event EventHandler TouchOutSide
        {
            add
            {
                this.TouchOutSideEvent += value;
                // Runs on every add, so subscribing twice also calls this twice; removing a
                // handler never reverses it.
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.TouchOutSideEvent -= value;
            }
        }
        //click
        event ClickedEventHandler ClickedEvent;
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
        // orientation
        event ScreenOrientationChangedEventHandler ScreenOrientationChangedEvent;
        /// <summary>
        /// Unlike the other custom events, this add accessor does not call SubOnCustomEventAdded,
        /// so subscribing here alone does not pass the panel to that method.
        /// </summary>
        public event ScreenOrientationChangedEventHandler ScreenOrientationChanged
        {
            add
            {
                this.ScreenOrientationChangedEvent += value;
            }
            remove
            {
                this.ScreenOrientationChangedEvent -= value;
            }
        }
        // swipe
        event EventHandler SwipeDownEvent;
        event EventHandler SwipeUpEvent;
        event EventHandler SwipeLeftEvent;
        event EventHandler SwipeRightEvent;
        /// <summary>
        /// Each swipe direction has its own private backing event, so HaveSwipeEvent and
        /// FntCheckSwipeEvent can tell the directions apart.
        /// </summary>
        public event EventHandler SwipeDown
        {
            add
            {
                this.SwipeDownEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.SwipeDownEvent -= value;
            }
        }
        public event EventHandler SwipeUp
        {
            add
            {
                this.SwipeUpEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.SwipeUpEvent -= value;
            }
        }
        public event EventHandler SwipeLeft
        {
            add
            {
                this.SwipeLeftEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.SwipeLeftEvent -= value;
            }
        }
        public event EventHandler SwipeRight
        {
            add
            {
                this.SwipeRightEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove
            {
                this.SwipeRightEvent -= value;
            }
        }
        /// <summary>
        /// The swipe raisers pass null as the event arguments, so swipe handlers must not read
        /// their EventArgs parameter.
        /// </summary>
        public void OnSwipeDown()
        {
            if (SwipeDownEvent != null)
            {
                this.SwipeDownEvent(this, null);
            }
        }
        public void OnSwipeUp()
        {
            if (SwipeUpEvent != null)
            {
                this.SwipeUpEvent(this, null);
            }
        }
        /// <summary>
        /// Forwards the caller's arguments unchanged; it does nothing when no handler is attached.
        /// </summary>
        public void OnScreenOrientationChanged(PeldaVia.Public.ScreenOrientationChangedEventArgs e)
        {
            if (ScreenOrientationChangedEvent != null)
            {
                this.ScreenOrientationChangedEvent(this, e);
            }
        }
        public void OnSwipeLeft()
        {
            if (SwipeLeftEvent != null)
            {
                this.SwipeLeftEvent(this, null);
            }
        }
        public void OnSwipeRight()
        {
            if (SwipeRightEvent != null)
            {
                this.SwipeRightEvent(this, null);
            }
        }
        public void OnTouchOutSide()
        {
            // Unlike the swipe raisers, this passes a fresh EventArgs instance rather than null.
            TouchOutSideEvent?.Invoke(this, new EventArgs());
        }
        public void OnClicked(int intSameObject)
        {
            // Wraps the caller's intSameObject value in ClickedEventArgs for the handlers.
            ClickedEvent?.Invoke(this, new ClickedEventArgs(intSameObject));
        }
        #endregion

        #region "Sub New and Destroy Function"
        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        protected override void InvalidateLayout()
        {
            base.InvalidateLayout();
        }
        #endregion

        #region "Property Section"

        /// <summary>
        /// Base ID is the ID attribute for Style
        /// </summary>
        public string BaseID { get; set; }
        /// <summary>
        /// Base Class is the Class attribute for Style
        /// </summary>
        public string BaseClass { get; set; }
        /// <summary>
        /// Get and Set Start Swipe Time
        /// </summary>
        public long StartSwipeTime { get; set; }
        /// <summary>
        /// Get and Set Start Click Time
        /// </summary>
        public long StartClickTime { get; set; }

        /// <summary>
        /// Post data in the json
        /// </summary>
        public string JsonPostDataTableName
        {
            get { return varJsonPostDataTableName; }
            set
            {
                varJsonPostDataTableName = value;
            }
        }

        /// <summary>
        /// Left Right swipe distance for android only as the ipad can sense much better.
        /// </summary>
        [System.ComponentModel.DefaultValue(100)]
        public int SwipeLeftRightDistance
        {
            get { return intAndroidSwipeLeftRightDistance; }
            set
            {
                intAndroidSwipeLeftRightDistance = value;
            }
        }
        /// <summary>
        /// Up down swipe distance for android only as the ipad can sense much better.
        /// </summary>
        [System.ComponentModel.DefaultValue(100)]
        public int SwipeUpDowntDistance
        {
            get { return intAndroidSwipeUpDownDistance; }
            set
            {
                intAndroidSwipeUpDownDistance = value;
            }
        }

        public Xamarin.Forms.Point PointStart
        {
            get { return pStart; }
            set
            {
                pStart = value;
            }
        }

        /// <summary>
        /// These Have* flags only check whether a handler list is non-null; they become false again
        /// once the last handler is removed.
        /// </summary>
        public bool HaveTouchOutSideEvent
        {
            get { return TouchOutSideEvent != null; }
        }
        public bool HaveClickEvent
        {
            get { return ClickedEvent != null; }
        }
        public bool HaveSwipeEvent
        {
            get
            {
                // True when at least one direction has a handler, e.g. only SwipeLeft subscribed
                // still gives true.
                if (SwipeDownEvent != null || SwipeLeftEvent != null || SwipeRightEvent != null || SwipeUpEvent != null)
                {
                    return true;
                }
                else {
                    return false;
                }
            }
        }
        public bool HaveScreenOrientationChangedEvent
        {
            get { return ScreenOrientationChangedEvent != null; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int BorderRadius { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public double BorderWidth { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public double BorderShadowWidth { get; set; }
        public XForms.Color BorderColor
        {
            get { return clrBorderColor; }
            set
            {
                clrBorderColor = value;
            }
        }
        public XForms.Color BorderShadowColor
        {
            get { return clrBorderShadowColor; }
            set
            {
                clrBorderShadowColor = value;
            }
        }
        public bool TabCutDown
        {
            get
            {
                return blnTabCutDown;
            }
            set
            {
                blnTabCutDown = value;
            }
        }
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
        /// Declared without the new modifier, yet it hides and forwards to StackLayout.Spacing, so
        /// both paths read and write the same value.
        /// </summary>
        public double Spacing
        {
            get { return base.Spacing; }
            set { base.Spacing = value; }
        }


        /// <summary>
        /// Each assignment, including one with the current value, stores the enum first and then
        /// calls SubSetTheme.
        /// </summary>
        public EnmThemeOption Theme
        {
            get { return enmTheme; }
            set
            {
                enmTheme = value;
                this.SubSetTheme();
            }
        }
        #endregion

        #region "Function Section"
        /// <summary>
        /// Because this hides rather than overrides the inherited property, code that assigns
        /// BackgroundColor through a VisualElement reference bypasses this setter. The equality
        /// check only skips the base assignment when the colour is unchanged.
        /// </summary>
        public new Xamarin.Forms.Color BackgroundColor
        {
            get { return base.BackgroundColor; }
            set
            {
                if (value != this.BackgroundColor)
                {
                    base.BackgroundColor = value;
                }
            }
        }

        /// <summary>
        /// Find the Control that position next to the OBJ. If OBJ not found, return nothing. If OBJ is the last object, return nothing. If blnVisibleOnly = true, only return visible object.
        /// </summary>
        /// <param name="ctrl"></param>  
        /// <param name="blnVisibleOnly"></param>
        /// <returns></returns>
        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            bool blnFound = false;
            foreach (View v in Children)
            {
                // Once the target has been seen, every later child qualifies until one passes the
                // visibility test.
                if (blnFound || ctrl == null)
                {
                    var blnVisible = (blnVisibleOnly ? v.IsVisible : true);
                    if (blnVisible)
                    {
                        return v;
                    }
                }
                // The match is recorded after the check above, so ctrl itself is never returned.
                if (v == ctrl)
                {
                    blnFound = true;
                }
            }
            return null;
        }
        /// <summary>
        /// Find the Control by Type in the form. If not found, return an empty collection
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<View> FntFindControl<T>()
        {
            // Starts the recursive search at this panel's own children; an empty collection is
            // returned when nothing matches.
            return FntFindControl<T>(this.Children);
        }

        /// <summary>
        /// Depth-first, pre-order: a matching view is added before any matches found inside it. A
        /// container that is itself a T therefore appears together with its matching descendants.
        /// </summary>
        ObservableCollection<View> FntFindControl<T>(IList<View> vPass)
        {
            ObservableCollection<View> ctrlResult = new ObservableCollection<View>();

            if (vPass != null)
            {
                foreach (View v in vPass)
                {
                    if (v is T) { ctrlResult.Add(v);  }

                    if (v is InterContainerControl)
                    {
                        // Recurses through the InterContainerControl.Children list, so only
                        // containers exposing that interface are searched inside.
                        foreach (View vCtr in FntFindControl<T> ((v as InterContainerControl).Children))
                        {
                            ctrlResult.Add(vCtr);
                        }
                    }
                }
            }

            return ctrlResult;
        }
        /// <summary>
        /// Find the Control that has the correspond field name. If not found, return nothing
        /// </summary>
        /// <param name="varDatabaseFieldName"></param>      
        /// <returns></returns>
        public View FntFindMeteorControl(string varDatabaseFieldName)
        {
            View vResult = null;

            foreach (View v in this.Children)
            {
                // A fill control is only compared, never searched inside: because of the else
                // branch, a view that is both a fill control and a container has no children
                // examined.
                if (v is InterFillControl)
                {
                    if ((v as InterFillControl).DatabaseFieldName == varDatabaseFieldName)
                    {
                        vResult = v;
                    }
                }
                else if (v is InterContainerControl)
                {

                    // Delegates to the nested container's own implementation, which may use
                    // different rules than this one.
                    vResult = (v as InterContainerControl).FntFindMeteorControl(varDatabaseFieldName);

                }

                // Returning on the first non-null result makes the earliest match in child order
                // win when names repeat.
                if (vResult != null)
                {
                    return vResult;
                }
            }

            return vResult;
        }

        /// <summary>
        /// Find Control By ID
        /// </summary>
        /// <param name="varBaseID">field name to search</param>
        /// <returns></returns>
        public View FntFindControlByID(string varBaseID)
        {
            View vFind = null;

            foreach (View v in this.Children)
            {
                if (v is InterBaseControl)
                {
                    if ((v as InterBaseControl).BaseID == varBaseID)
                    {
                        return v;
                    }
                }

                if (v is InterContainerControl)
                {
                    vFind = (v as InterContainerControl).FntFindControlByID(varBaseID);
                    if (vFind != null)
                    {
                        return vFind;
                    }
                }
            }

            return vFind;
        }
        /// <summary>
        /// Find Control By Class
        /// </summary>
        /// <param name="varBaseClass">field name to search</param>
        /// <returns></returns>
        public ObservableCollection<View> FntFindControlByClass(string varBaseClass)
        {
            ObservableCollection<View> vList = new ObservableCollection<View> ();

            foreach (View v in this.Children)
            {
                if (v is InterBaseControl)
                {
                    if ((v as InterBaseControl).BaseClass != null)
                    {
                        // varBaseClass is inserted into a regular expression between word
                        // boundaries. A BaseClass of "btn primary" matches "primary", but
                        // "primaryBtn" does not. Characters in the argument are read as regex
                        // syntax, not literally.
                        var m = new Regex("(\\b" + varBaseClass + "\\b)", RegexOptions.Singleline).Match((v as InterBaseControl).BaseClass);
                        if (m.Success)
                        {
                            vList.Add(v);
                        }
                    }
                }

                // This is not an else branch, so a matching container is listed first and followed
                // by its matching descendants.
                if (v is InterContainerControl)
                {
                    var vLst = (v as InterContainerControl).FntFindControlByClass(varBaseClass);
                    foreach (View vForm in vLst)
                    {
                        vList.Add(vForm);
                    }
                }
            }

            return vList;
        }


        /// <summary>
        /// Any returns true without checking handlers, and so does any value not covered by a case.
        /// Up, Down, Left and Right return true only when that direction has a subscriber.
        /// </summary>
        public bool FntCheckSwipeEvent(EnmSwipeDirection enm)
        {
            switch (enm)
            {
                case EnmSwipeDirection.Any:
                    return true;
                case EnmSwipeDirection.Up:
                    if (SwipeUpEvent == null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case EnmSwipeDirection.Down:
                    if (SwipeDownEvent == null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case EnmSwipeDirection.Left:
                    if (SwipeLeftEvent == null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case EnmSwipeDirection.Right:
                    if (SwipeRightEvent == null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Find all enabled, visible and tabable controls in this container and its child containers.
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<View> FntFindFocusableControl()
        {
            ObservableCollection<View> colResult = new ObservableCollection<View>();

            foreach (View v in this.Children)
            {

                // A leaf needs a laid-out size above zero in both dimensions, so controls not yet
                // measured (Width and Height are -1 before layout) are excluded. It must also be
                // an InterFillControl whose TabSkip is false.
                if (v.IsEnabled && v.IsVisible && v.Width > 0 && v.Height > 0)
                {
                    if (v is InterFillControl && !(v as InterFillControl).TabSkip)
                    {
                        colResult.Add(v);
                    }
                }


                // Containers are entered when enabled and visible, whatever their size, and the
                // nested container applies its own filter.
                if (v is InterContainerControl && v.IsEnabled && v.IsVisible)
                {
                    var vLst = (v as InterContainerControl).FntFindFocusableControl();
                    foreach (View vForm in vLst)
                    {
                        colResult.Add(vForm);
                    }
                }
            }

            return colResult;
        }

        /// <summary>
        /// Find the focusable control after the target. If target is nothing, return the first focusable control.
        /// </summary>
        /// <param name="vwTarget"></param>
        /// <returns></returns>
        public View FntFindNextFocusableControl(View vwTarget = null)
        {
            try
            {
                ObservableCollection<View> colFocusable = FntFindFocusableControl();
                if (colFocusable.Count > 0)
                {
                    if (vwTarget == null)
                    {
                        // A null target means "start from the beginning", giving the first
                        // focusable control.
                        return colFocusable[0];
                    }
                    // IndexOf returns -1 for a target not in the list, so this yields element 0,
                    // the first control. For the last control, e.g. target C in [A, B, C], index 3
                    // is out of range, the exception is caught and null is returned.
                    return colFocusable[colFocusable.IndexOf(vwTarget) + 1];
                }
            }
            catch (Exception)
            {
                return null;
            }
            // Reached when the focusable list is empty.
            return null;
        }
        #endregion
    }
}
