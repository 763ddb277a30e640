/*
 * A scroll view that joins the app's control tree and adds scroll, over-scroll and size
 * notifications. Each container query is forwarded to Content when Content implements the
 * container interface; otherwise it yields null or an empty collection. Scrolled events are passed
 * on to the ActionOnScrolled delegate. OnOverScroll raises OverScroll, which this view also
 * handles itself to flash a finger hint image on the page at the first over-scroll.
 * OnSizeAllocated and OnSizeRequest raise SizeAllocated and BeforeSizeChanged only when the size
 * or constraints change, comparing against the last values kept in two tuples.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using System.ComponentModel;
using System.Threading.Tasks;

namespace TorroTec.CustomControl
{
    public class CustomizeXScrollView : Xamarin.Forms.ScrollView, PeldaVia.Interface.InterContainerControl, PeldaVia.Interface.InterBaseControl
    {
        private ModLibVariable.EnmThemeOption enmTheme;
        /// <summary>
        /// Storing the value and then calling SubSetTheme reapplies styling on every assignment.
        /// </summary>
        public ModLibVariable.EnmThemeOption Theme { get { return enmTheme; } set { enmTheme = value; ModGenPub.SubSetTheme(this); } }

        private event ModLibVariable.OverScrollEventHandler OverScrollEvent;

        public event ModLibVariable.OverScrollEventHandler OverScroll
        {
            add
            {
                OverScrollEvent += value;
            }
            remove
            {
                OverScrollEvent -= value;
            }
        }

        /// <summary>
        /// Callers pass the over-scroll count and direction. The count reaches handlers as
        /// OverScrollTime, which the built-in handler compares against 1.
        /// </summary>
        public void OnOverScroll(int intOverScrollTime, ModLibVariable.EnmOverScrollDirection enmDirection)
        {
            if (OverScrollEvent != null)
            {
                OverScrollEvent(this, new OverScrollEventArgs(intOverScrollTime, enmDirection));
            }
        }

        /// <summary>
        /// Stays -1 until a tab position is assigned.
        /// </summary>
        private int intTabIndex = -1;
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

        private bool blnTabCutDown;
        public bool TabCutDown { get { return blnTabCutDown; } set { blnTabCutDown = value; } }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        private string varJsonPostDataTableName = "";
        public string JsonPostDataTableName { get { return varJsonPostDataTableName; } set { varJsonPostDataTableName = value; } }
        /// <summary>
        /// Both swipe distances default to 100 unless set.
        /// </summary>
        private int intAndroidSwipeLeftRightDistance = 100;
        [System.ComponentModel.DefaultValue(100)]
        public int SwipeLeftRightDistance { get { return intAndroidSwipeLeftRightDistance; } set { intAndroidSwipeLeftRightDistance = value; } }
        private int intAndroidSwipeUpDownDistance = 100;
        [System.ComponentModel.DefaultValue(100)]
        public int SwipeUpDowntDistance { get { return intAndroidSwipeUpDownDistance; } set { intAndroidSwipeUpDownDistance = value; } }

        private Action<object, EventArgs> acScrolled;
        public Action<object, EventArgs> ActionOnScrolled { get { return acScrolled; } set { acScrolled = value; } }
        /// <summary>
        /// Forwards each Scrolled event to the assigned delegate; with no delegate, the event is
        /// ignored.
        /// </summary>
        private async void CustomizeXScrollView_Scrolled(object sender, EventArgs e)
        {
            if (acScrolled != null)
            {
                acScrolled(sender, e);
            }            
        }

        /// <summary>
        /// The view subscribes to its own OverScroll, so the finger hint appears without any
        /// outside handler.
        /// </summary>
        public CustomizeXScrollView()
        {
            Scrolled += CustomizeXScrollView_Scrolled;
            OverScroll += CustomizeXScrollView_OverScroll;
        }
        /// <summary>
        /// Created once and reused, so repeated hints share one image control.
        /// </summary>
        private CustomizeXPictureBox picFingerHint;
        /// <summary>
        /// Runs only when DoubleFingerHint is set, for the first over-scroll (OverScrollTime 1),
        /// and when the view sits inside a content page. The page's MainLayout is cast to
        /// CustomizeXRelativeLayout and searched for a control with BaseID "picTF". If none is
        /// found, the hint is added, turned to face the scroll direction, brought to the front,
        /// switched between two images four times one second apart, and then removed. Any
        /// exception, including a failed cast, is swallowed.
        /// </summary>
        private async void CustomizeXScrollView_OverScroll(object sender, OverScrollEventArgs e)
        {
            try
            {
                if (this.DoubleFingerHint && e.OverScrollTime == 1 && ModLibPublic.ParentContentPage(this) != null)
                {
                    CustomizeXRelativeLayout rlCheck = (CustomizeXRelativeLayout)ModLibPublic.ParentContentPage(this).MainLayout;
                    CustomizeXPictureBox picTF = (CustomizeXPictureBox)rlCheck.FntFindControlByID("picTF");
                    if (picTF == null)
                    {
                        if (picFingerHint == null)
                        {
                            picFingerHint = new CustomizeXPictureBox() { Source = "tf1.png", WidthRequest = 37, HeightRequest = 56, BaseID = "picTF" };
                        }
                        // Centers the 37-wide image horizontally; for example, a parent width of
                        // 375 gives an X of 169.
                        rlCheck.Children.Add(picFingerHint, Constraint.RelativeToParent((Parent) => { return (Parent.Width - 37) / 2; }), null, null, null);
                        if (e.Direction == ModLibVariable.EnmOverScrollDirection.Top)
                        {
                            // The image faces 180 degrees for a top over-scroll and 0 for any
                            // other direction.
                            await picFingerHint.RotateTo(180, 100);
                        }
                        else
                        {
                            await picFingerHint.RotateTo(0, 100);
                        }

                        rlCheck.RaiseChild(picFingerHint);
                        // Four one-second steps alternate tf2 and tf1, so the hint ends on tf1
                        // after about four seconds.
                        for (int i = 1; i <= 4; i++)
                        {
                            await Task.Delay(1000);
                            picFingerHint.Source = (i % 2 == 1 ? "tf2.png" : "tf1.png");
                        }

                        // Removal is checked first because the image may already have been taken
                        // off the layout during the delays.
                        if (rlCheck.Children.IndexOf(picFingerHint) != -1)
                        {
                            rlCheck.Children.Remove(picFingerHint);
                        }
                    }
                    else
                    {
                        // Because the hint carries BaseID "picTF", an over-scroll arriving while
                        // it is still shown finds it and only turns it to the new direction.
                        if (e.Direction == ModLibVariable.EnmOverScrollDirection.Top)
                        {
                            await picTF.RotateTo(180, 100);
                        }
                        else
                        {
                            await picTF.RotateTo(0, 100);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Enables the finger hint on the first over-scroll; it is off by default.
        /// </summary>
        public bool DoubleFingerHint { get; set; }

        /// <summary>
        /// Exposes Content's children so callers can treat this view as a container. Returns null
        /// when Content is not a container, so callers must check.
        /// </summary>
        public IList<View> Children
        {
            get
            {
                if (Content is InterContainerControl)
                {
                    return ((InterContainerControl)(Content)).Children;
                }
                else
                {
                    return null;
                }
            }
        }

        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            if (Content is InterContainerControl)
            {
                return ((InterContainerControl)(Content)).FntFindNextControl(ctrl, blnVisibleOnly);
            }
            else
            {
                return null;
            }
        }

        public ObservableCollection<Xamarin.Forms.View> FntFindControl<T>()
        {
            ObservableCollection<View> ovwResult = new ObservableCollection<View>();
            if (Content is InterContainerControl)
            {
                return ((InterContainerControl)(Content)).FntFindControl<T>();
            }
            else
            {
                return ovwResult;
            }
        }
        public View FntFindMeteorControl(string varDatabaseFieldName)
        {
            View vwFound = null;
            if (Content is PeldaVia.Interface.InterContainerControl)
            {
                vwFound = ((PeldaVia.Interface.InterContainerControl)Content).FntFindMeteorControl(varDatabaseFieldName);

            }
            return vwFound;
        }

        /// <summary>
        /// Content itself is matched before the search descends into it. A non-container Content
        /// that does not match gives null.
        /// </summary>
        public Xamarin.Forms.View FntFindControlByID(string varBaseID)
        {
            if (Content is InterBaseControl && ((InterBaseControl)Content).BaseID == varBaseID)
            {
                return Content;
            }
            else
            {
                if(Content is InterContainerControl)
                {
                    return ((InterContainerControl)Content).FntFindControlByID(varBaseID);
                }                
                return null;
            }
        }

        public ObservableCollection<Xamarin.Forms.View> FntFindControlByClass(string varBaseClass)
        {
            ObservableCollection<View> ovwResult = new ObservableCollection<View>();
            // The class name goes into a word-boundary pattern, so "field required" matches
            // "required" but not "requir". A Content with a null BaseClass is skipped but still
            // searched inside.
            if (Content is PeldaVia.Interface.InterBaseControl && ((PeldaVia.Interface.InterBaseControl)Content).BaseClass != null && (new System.Text.RegularExpressions.Regex(@"(\b" + varBaseClass + @"\b)", System.Text.RegularExpressions.RegexOptions.Singleline)).Match(((PeldaVia.Interface.InterBaseControl)Content).BaseClass).Success == true)
            {
                ovwResult.Add(Content);
            }
            if (Content is PeldaVia.Interface.InterContainerControl)
            {
                foreach (View subCtrl in ((PeldaVia.Interface.InterContainerControl)Content).FntFindControlByClass(varBaseClass))
                {
                    ovwResult.Add(subCtrl);
                }
            }
            return ovwResult;
        }

        public ObservableCollection<Xamarin.Forms.View> FntFindFocusableControl()
        {
            if (Content is InterContainerControl)
            {
                return ((InterContainerControl)(Content)).FntFindFocusableControl();
            }
            else
            {
                return new ObservableCollection<View>();
            }
        }

        /// <summary>
        /// A null target returns the first control. If the target is the last control, the index
        /// runs past the end and the caught exception yields null; an empty list also gives null. A
        /// target not in the list gives IndexOf -1, so the first control is returned.
        /// </summary>
        public View FntFindNextFocusableControl(View vwTarget = null)
        {
            try
            {
                ObservableCollection<View> ovwObj = FntFindFocusableControl();
                if (ovwObj.Count > 0)
                {
                    if (vwTarget == null)
                    {
                        // Fresh Entry
                        return ovwObj[0];
                    }
                    else
                    {

                        return ovwObj[(ovwObj.IndexOf(vwTarget) + 1)];
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Last allocated width and height. The -1 starting values ensure the first real allocation
        /// counts as a change.
        /// </summary>
        Tuple<double, double> tplLastSizeAllocated = new Tuple<double, double>(-1, -1);
        /// <summary>
        /// Last finite width and height constraints, plus the last non-negative vertical scroll
        /// offset; it starts at -1, -1 and 0.
        /// </summary>
        Tuple<double, double, double> tplLastSizeRequest = new Tuple<double, double, double>(-1, -1, 0);
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // SizeAllocated is raised only when width or height differs from the last allocation,
            // so repeated layout passes at the same size stay silent.
            if (tplLastSizeAllocated.Item1 != width || tplLastSizeAllocated.Item2 != height)
            {
                if (SizeAllocatedEvent != null)
                {
                    SizeAllocatedEvent(this, null);
                }

                tplLastSizeAllocated = new Tuple<double, double>(width, height);
            }
        }
        private event EventHandler SizeAllocatedEvent;

        public event EventHandler SizeAllocated
        {
            add
            {
                SizeAllocatedEvent += value;
            }
            remove
            {
                SizeAllocatedEvent -= value;
            }
        }

        private event ModLibVariable.BeforeSizeChangedEventHandler BeforeSizeChangedEvent;

        public event ModLibVariable.BeforeSizeChangedEventHandler BeforeSizeChanged
        {
            add
            {
                BeforeSizeChangedEvent += value;
            }
            remove
            {
                BeforeSizeChangedEvent -= value;
            }
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            // Infinite constraints, as during unconstrained measuring, never count as a change and
            // leave the stored constraints as they are.
            if (!double.IsInfinity(heightConstraint) && !double.IsInfinity(widthConstraint) && (tplLastSizeRequest.Item1 != widthConstraint || tplLastSizeRequest.Item2 != heightConstraint))
            {
                tplLastSizeRequest = new Tuple<double, double, double>(widthConstraint, heightConstraint, (this.ScrollY >= 0 ? this.ScrollY : tplLastSizeRequest.Item3));
                if (BeforeSizeChangedEvent != null)
                {
                    // Handlers receive the height reduced by 8; for example, a height constraint
                    // of 600 is reported as 592.
                    BeforeSizeChangedEvent(this, new BeforeSizeChangedEventArgs(widthConstraint, heightConstraint - 8));
                }
            }
            else
            {
                // Unchanged or infinite constraints still refresh the stored scroll offset,
                // keeping the previous one when ScrollY is negative.
                tplLastSizeRequest = new Tuple<double, double, double>(tplLastSizeRequest.Item1, tplLastSizeRequest.Item2, (this.ScrollY >= 0 ? this.ScrollY : tplLastSizeRequest.Item3));
            }
            return base.OnSizeRequest(widthConstraint, heightConstraint);
        }
    }
}
