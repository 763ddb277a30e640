// Stand-in of Mono.Android's Android.Widget and Android.Webkit: text views, buttons, spinner with its adapter, scroll view, toasts, web view settings.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        string varText = "";

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get { return varText; }
            set
            {
                varText = value ?? "";
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(varText));
            }
        }
        public float TextSize { get; set; } = 14;
        public PaintFlags PaintFlags { get; set; }
        public Typeface Typeface { get; set; }
        public int CompoundDrawablePadding { get; set; }
        public ImeAction ImeOptions { get; set; }
        public int MinWidth { get; private set; }
        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetMinWidth(int minPixels)
        {
            MinWidth = minPixels;
        }

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables = new Drawable[] { left, top, right, bottom };
        }

        /// <summary>
        /// Does nothing in this stub, like SetSelectAllOnFocus and EditText.SelectAll.
        /// </summary>
        public void SetImeActionLabel(string label, ImeAction actionId)
        {
        }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
        }

        /// <summary>The listener XF sets; subscribing EditorAction replaces it, as in Xamarin.Android.</summary>
        internal Action<ImeAction> actEditorActionListener;

        /// <summary>The keyboard's action key (e.g. Next) was pressed.</summary>
        public void OnEditorAction(ImeAction actionCode)
        {
            if (EditorAction != null)
            {
                EditorAction(this, new EditorActionEventArgs(true, actionCode, null));
            }
            else
            {
                actEditorActionListener?.Invoke(actionCode);
            }
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public void SelectAll()
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal Spinner spnOwner;

        public abstract int Count { get; }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public void NotifyDataSetChanged()
        {
            // Only the spinner that last took this adapter hears the change. An Android adapter
            // notifies every registered observer.
            spnOwner?.SubDataChanged();
        }
    }

    /// <summary>Holds its own copy of the items (as the binding copies the list it is given).</summary>
    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly List<T> lstItem;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            lstItem = new List<T>(objects);
        }

        public override int Count
        {
            get { return lstItem.Count; }
        }

        public void Add(T item)
        {
            lstItem.Add(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            lstItem.Clear();
            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The layout resource given to the constructor is never used. Each row is a plain
            // TextView showing the item's ToString, reused when convertView is one.
            TextView txtItem = convertView as TextView ?? new TextView(context) { LayoutParameters = new ViewGroup.LayoutParams(-1, -2) };
            txtItem.Text = lstItem[position]?.ToString();
            return txtItem;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public enum SpinnerMode
    {
        Dialog = 0,
        Dropdown = 1
    }

    /// <summary>
    /// As on Android, ItemSelected is raised after a layout pass (here: posted to the UI loop) whenever the selected position
    /// differs from the one last reported, the first pass included. Picking row i in the dialog is SetSelection(i).
    /// </summary>
    public class Spinner : AdapterView
    {
        BaseAdapter adapter;
        int intSelected = -1;
        int intReported = -1;
        bool blnCheckPosted;

        /// <summary>
        /// The mode is ignored here.
        /// </summary>
        public Spinner(Context context, SpinnerMode mode) : base(context)
        {
        }

        public BaseAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                adapter.spnOwner = this;
                intSelected = -1;
                SubDataChanged();
            }
        }

        public int SelectedItemPosition
        {
            get { return adapter == null || intSelected >= adapter.Count ? -1 : intSelected; }
        }

        public virtual View SelectedView
        {
            get { return SelectedItemPosition < 0 ? null : adapter.GetView(SelectedItemPosition, null, this); }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual void SetSelection(int position)
        {
            intSelected = position;
            SubPostCheck();
        }

        public virtual void SetSelection(int position, bool animate)
        {
            // The animate flag is ignored.
            intSelected = position;
            SubPostCheck();
        }

        public override bool PerformClick()
        {
            // No list appears here; the click only records a line and raises Click.
            DeviceRecord.SubRecord("dialog", "spinner (" + (adapter == null ? 0 : adapter.Count) + " rows)");
            return base.PerformClick();
        }

        internal void SubDataChanged()
        {
            if (intSelected < 0 && adapter.Count > 0)
            {
                intSelected = 0;
            }
            else if (intSelected >= adapter.Count)
            {
                intSelected = adapter.Count - 1;
            }
            SubPostCheck();
        }

        void SubPostCheck()
        {
            if (!blnCheckPosted)
            {
                blnCheckPosted = true;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    blnCheckPosted = false;
                    if (SelectedItemPosition != intReported)
                    {
                        intReported = SelectedItemPosition;
                        if (intReported >= 0)
                        {
                            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, SelectedView, intReported, intReported));
                        }
                    }
                });
            }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        string varText;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // Context and duration are ignored here. Show only records the text, and nothing is
            // displayed or timed.
            return new Toast { varText = text };
        }

        public void Show()
        {
            DeviceRecord.Toasts.Add(varText);
            DeviceRecord.SubRecord("toast", varText);
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }
    }

    public class WebView : Android.Widget.FrameLayout
    {
        public WebView(Android.Content.Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
    }
}
