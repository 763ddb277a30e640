/*
 * Android scroll view renderer that reports overscroll to its CustomizeXScrollView element and
 * stops the outer scroll view from taking drags meant for nested scroll views or web views.
 * OverScrollBy counts consecutive overscroll calls and passes the count with a direction to the
 * element. The count resets to zero when the base call reports no overscroll. On each Move, while
 * no second pointer has gone down since the last Down, OnInterceptTouchEvent looks through the
 * element's content. If a scrollable CustomizeXScrollView of the same orientation, or a
 * CustomizeXWebView, lies under the finger, it declines to intercept.
 */
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaLin.Class.Droid.Public;
using TorroTec.CustomControl;
using PeldaVia.Common;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    class CustomizeXScrollViewRenderer : ScrollViewRenderer
    {
        #region definition

        /// <summary>
        /// Number of consecutive OverScrollBy calls in which the base reported overscroll; reset to
        /// zero on the first call that does not.
        /// </summary>
        private int intOverScrollTime = 0;
        /// <summary>
        /// Set when a second pointer goes down during the current gesture and cleared on each Down,
        /// so nested-view checks resume with the next gesture.
        /// </summary>
        private bool blnIsPointer2DownBefore = false;

        #endregion

        #region method

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
        }

        protected override bool OverScrollBy(int deltaX, int deltaY, int scrollX, int scrollY, int scrollRangeX, int scrollRangeY, int maxOverScrollX, int maxOverScrollY, bool isTouchEvent)
        {
            var blnReturn = base.OverScrollBy(deltaX, deltaY, scrollX, scrollY, scrollRangeX, scrollRangeY, maxOverScrollX, maxOverScrollY, isTouchEvent);
            // Element must be a CustomizeXScrollView; the hard cast throws InvalidCastException
            // otherwise.
            var objCustomizeXScrollView = (CustomizeXScrollView)Element;
            if (blnReturn)
            {
                // A negative deltaY (scrolling toward the top) is reported as Top, and zero also
                // falls here. Three overscroll calls in a row report counts 1, 2, 3.
                if (deltaY <= 0)
                {
                    intOverScrollTime += 1;
                    objCustomizeXScrollView.OnOverScroll(intOverScrollTime, ModLibVariable.EnmOverScrollDirection.Top);
                    return blnReturn;
                }
                else
                {
                    intOverScrollTime += 1;
                    objCustomizeXScrollView.OnOverScroll(intOverScrollTime, ModLibVariable.EnmOverScrollDirection.Bottom);
                    return blnReturn;
                }
            }
            else
            {
                // Reports None with count 0 before the reset, so the element sees where an
                // overscroll run ends.
                objCustomizeXScrollView.OnOverScroll(0, ModLibVariable.EnmOverScrollDirection.None);
                intOverScrollTime = 0;
                return blnReturn;
            }
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            var blnReturnFalse = false;
            if (ev.Action == MotionEventActions.Down)
            {
                blnIsPointer2DownBefore = false;
                return base.OnInterceptTouchEvent(ev);
            }
            else
            {
                // Nested checks only run while this view can scroll itself; otherwise the base
                // decides. Content must implement InterContainerControl, or the cast throws.
                if ((blnIsPointer2DownBefore == false) && (ev.Action == MotionEventActions.Move) && FntCanScroll(this))
                {
                    //case CustomizeXScrollView Child is scrollview
                    ((InterContainerControl)((CustomizeXScrollView)Element).Content).FntFindControl<CustomizeXScrollView>().Where(m => ((CustomizeXScrollView)m).Orientation == ((CustomizeXScrollView)Element).Orientation).ToList().ForEach(x =>
                    {
                        if (((CustomizeXScrollView)x).Content != null)
                        {
                            var objRenderer = Platform.GetRenderer(((CustomizeXScrollView)x).Content);
                            // A nested scroll view claims the drag only if it can also scroll and
                            // the raw screen touch lies inside its content's view.
                            if (FntCanScroll((Android.Widget.ScrollView)Platform.GetRenderer(x)) && ModProjectDroidPublic.FntIsTouchInView(objRenderer, ev, false))
                            {
                                blnReturnFalse = true;
                            }
                        }
                    });

                    //case CustomizeXScrollView Child is webview
                    ((InterContainerControl)((CustomizeXScrollView)Element).Content).FntFindControl<CustomizeXWebView>().ToList().ForEach(x =>
                    {
                        // Any web view under the finger claims the drag, whether it can scroll or
                        // not.
                        if (ModProjectDroidPublic.FntIsTouchInView(Platform.GetRenderer(x), ev, false))
                        {
                            blnReturnFalse = true;
                        }
                    });

                    if (blnReturnFalse == true)
                    {
                        // Returning false leaves the Move with the child, so the inner view
                        // scrolls instead of this one.
                        return false;
                    }
                    else
                    {
                        return base.OnInterceptTouchEvent(ev);
                    }
                }
                else
                {
                    // A second finger landing sets the flag, so later Moves in this gesture skip
                    // the nested checks and go to the base.
                    if (ev.Action == MotionEventActions.Pointer2Down)
                    {
                        blnIsPointer2DownBefore = true;
                        return base.OnInterceptTouchEvent(ev);
                    }
                    else
                    {
                        return base.OnInterceptTouchEvent(ev);
                    }
                }
            }
        }

        /// <summary>
        /// True when the first child is taller than the inner height. Example: height 800 with
        /// padding 10+10 and child 790 gives 800 &lt; 810, so it can scroll; a child of 780 gives
        /// false. With no child the result is false.
        /// </summary>
        private bool FntCanScroll(Android.Widget.ScrollView scrollView)
        {
            var child = scrollView.GetChildAt(0);
            if (child == null)
            {
                return false;
            }

            var childHeight = child.Height;
            return scrollView.Height < childHeight + scrollView.PaddingTop + scrollView.PaddingBottom;
        }

        #endregion


    }
}
