// Stand-in of Mono.Android's Android.Views (+ .InputMethods) and Android.Text: a view tree with layout rectangles, touch dispatch, clicks and drawing.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        IOnTouchListener objTouchListener;
        bool blnWillNotDraw;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Resources Resources
        {
            get { return Context.Resources; }
        }
        public ViewGroup Parent { get; internal set; }
        public Java.Lang.Object Tag { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingBottom { get; private set; }
        public int ScrollY { get; internal set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Clickable { get; set; }
        public int MinimumWidth { get; private set; }
        public bool IsShown
        {
            // A view with no parent counts as shown when it is Visible. On Android a view that is
            // not attached to a window is never shown.
            get { return Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown); }
        }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;

        public void SetOnTouchListener(IOnTouchListener l)
        {
            objTouchListener = l;
        }

        public void SetMinimumWidth(int minWidth)
        {
            MinimumWidth = minWidth;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            // Left and right padding are dropped here.
            PaddingTop = top;
            PaddingBottom = bottom;
        }

        public void SetWillNotDraw(bool willNotDraw)
        {
            blnWillNotDraw = willNotDraw;
        }

        public void ForceLayout()
        {
        }

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>Places the view in its parent (what the phone's layout pass does); a new size raises OnSizeChanged.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int intOldWidth = Width, intOldHeight = Height;
            Left = l;
            Top = t;
            Width = r - l;
            Height = b - t;
            if (Width != intOldWidth || Height != intOldHeight)
            {
                OnSizeChanged(Width, Height, intOldWidth, intOldHeight);
            }
        }

        public void GetLocationOnScreen(int[] location)
        {
            // The root's Left and Top are taken as screen coordinates, with no window or status
            // bar offset added.
            location[0] = Left;
            location[1] = Top;
            for (ViewGroup vgParent = Parent; vgParent != null; vgParent = vgParent.Parent)
            {
                location[0] += vgParent.Left;
                location[1] += vgParent.Top - vgParent.ScrollY;
            }
        }

        public void GetDrawingRect(Rect outRect)
        {
            outRect.Set(0, ScrollY, Width, ScrollY + Height);
        }

        public virtual void Draw(Canvas canvas)
        {
            if (!blnWillNotDraw)
            {
                OnDraw(canvas);
            }
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // A touch the listener doesn't consume goes no further. There is no OnTouchEvent, so a
            // tap never raises Click; only PerformClick does.
            return objTouchListener != null && objTouchListener.OnTouch(this, e);
        }

        internal bool FntIsHit(MotionEvent e)
        {
            int[] arrLocation = new int[2];
            GetLocationOnScreen(arrLocation);
            return IsShown && e.RawX >= arrLocation[0] && e.RawX < arrLocation[0] + Width && e.RawY >= arrLocation[1] && e.RawY < arrLocation[1] + Height;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        protected virtual bool OverScrollBy(int deltaX, int deltaY, int scrollX, int scrollY, int scrollRangeX, int scrollRangeY, int maxOverScrollX, int maxOverScrollY, bool isTouchEvent)
        {
            // Only the vertical axis is handled, and the scroll is set here directly. Android's
            // OverScrollBy leaves that to OnOverScrolled.
            int intNewScrollY = scrollY + deltaY;
            bool blnClampedY = intNewScrollY < -maxOverScrollY || intNewScrollY > scrollRangeY + maxOverScrollY;
            int intOldScrollY = ScrollY;
            ScrollY = Math.Max(-maxOverScrollY, Math.Min(intNewScrollY, scrollRangeY + maxOverScrollY));
            if (ScrollY != intOldScrollY)
            {
                OnScrollChanged(0, ScrollY, 0, intOldScrollY);
            }
            return blnClampedY;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> lstChild = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
            SetWillNotDraw(true);
        }

        public int ChildCount
        {
            get { return lstChild.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < lstChild.Count ? lstChild[index] : null;
        }

        public void AddView(View child)
        {
            // A child that already has a parent is moved here. Android throws an
            // IllegalStateException unless the child is removed from its old parent first.
            child.Parent?.RemoveView(child);
            lstChild.Add(child);
            child.Parent = this;
        }

        public void AddView(View child, int index)
        {
            child.Parent?.RemoveView(child);
            lstChild.Insert(index, child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (lstChild.Remove(view))
            {
                view.Parent = null;
            }
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (View vChild in lstChild.ToArray())
            {
                vChild.Draw(canvas);
            }
        }

        /// <summary>Offers the touch to this group first (OnInterceptTouchEvent), then to the topmost child under it.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Each event is hit-tested afresh, so a Move or Up goes to whichever child is under it
            // now. Android keeps sending the gesture to the child that took the Down.
            if (!OnInterceptTouchEvent(e))
            {
                for (int i = lstChild.Count - 1; i >= 0; i--)
                {
                    if (lstChild[i].FntIsHit(e) && lstChild[i].DispatchTouchEvent(e))
                    {
                        return true;
                    }
                }
            }
            return base.DispatchTouchEvent(e);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Pointer2Down = 261
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent()
        {
        }

        public MotionEventActions Action { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, X = x, Y = y, RawX = x, RawY = y };
        }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Del = 67
    }

    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>Stand-in constructor: the character the key produces is given (10 for Enter, 0 for none).</summary>
        public KeyEvent(KeyEventActions action, Keycode code, int unicodeChar)
        {
            Action = action;
            KeyCode = code;
            UnicodeChar = unicodeChar;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int UnicodeChar { get; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        AllowLockWhileScreenOn = 1,
        KeepScreenOn = 128,
        ShowWhenLocked = 524288,
        TurnScreenOn = 2097152,
        DismissKeyguard = 4194304
    }

    public class Window : Java.Lang.Object
    {
        public void AddFlags(WindowManagerFlags flags)
        {
            DeviceRecord.WindowFlags |= flags;
            DeviceRecord.SubRecord("window", flags.ToString());
        }

        public void SetStatusBarColor(Color color)
        {
            DeviceRecord.StatusBarColor = color;
            DeviceRecord.SubRecord("status bar", "#" + ((int)color).ToString("X8"));
        }
    }

    public enum SoftInput
    {
        AdjustResize = 16
    }

    public enum GravityFlags
    {
        NoGravity = 0
    }

    public class GestureDetector : Java.Lang.Object
    {
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        Implicit = 1
    }

    public enum ImeAction
    {
        Next = 5,
        Done = 6
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(Android.Views.View view, ShowFlags flags)
        {
            // Only records a line and always reports success.
            DeviceRecord.SubRecord("keyboard", "shown");
            return true;
        }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
