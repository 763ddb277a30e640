// Stand-in of the Xamarin.Forms controls (Label, Button, Entry, Picker, Switch, Slider, pickers, Image, WebView, ListView, TableView, cells, menu items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    #region Text controls
    /// <summary>
    /// Imitates the Xamarin.Forms controls as thin wrappers over bindable properties, whose change
    /// callbacks raise the matching control events. Taps, key presses and other platform input
    /// arrive only through the public Send, On, Notify and Activate methods. ListView builds a cell
    /// for each item, and for each group header, as soon as its source, template or grouping
    /// changes. TableView adopts the cells of its sections, including cells added later.
    /// </summary>
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make("Text", typeof(string), null, (b, o, n) => ((Label)b).SubInvalidateParent());
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Make("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make("FontAttributes", typeof(FontAttributes));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Make("HorizontalTextAlignment", typeof(TextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Make("VerticalTextAlignment", typeof(TextAlignment));
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Make("LineBreakMode", typeof(LineBreakMode), LineBreakMode.WordWrap);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
        public TextAlignment VerticalTextAlignment { get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); } set { SetValue(VerticalTextAlignmentProperty, value); } }
        public LineBreakMode LineBreakMode { get { return (LineBreakMode)GetValue(LineBreakModeProperty); } set { SetValue(LineBreakModeProperty, value); } }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            // Unlike Xamarin.Forms, which measures text through the platform, this stub estimates
            // the size from the character count. Each character is taken as 0.55 of the font size
            // wide, and each line as 1.3 of it high. For example, "Hello World" at size 14 is 84.7
            // wide. With a width constraint of 50, the width becomes 50 and the text wraps to 2
            // lines, giving a height of 36.4.
            var decCharWidth = FontSize * 0.55;
            var decTextWidth = (Text ?? "").Length * decCharWidth;
            var decWidth = double.IsInfinity(widthConstraint) ? decTextWidth : Math.Min(decTextWidth, widthConstraint);
            var intLines = decWidth <= 0 || LineBreakMode != LineBreakMode.WordWrap && LineBreakMode != LineBreakMode.CharacterWrap ? 1 : (int)Math.Ceiling(decTextWidth / decWidth);
            return new SizeRequest(new Size(decWidth, Math.Max(1, intLines) * FontSize * 1.3));
        }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make("Text", typeof(string));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Make("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make("FontAttributes", typeof(FontAttributes));
        public static readonly BindableProperty FontProperty = BindableProperty.Make("Font", typeof(object));
        public static readonly BindableProperty ImageProperty = BindableProperty.Make("Image", typeof(FileImageSource));
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Make("BorderColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Make("BorderWidth", typeof(double));
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Make("BorderRadius", typeof(int), 5);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public FileImageSource Image { get { return (FileImageSource)GetValue(ImageProperty); } set { SetValue(ImageProperty, value); } }
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        public double BorderWidth { get { return (double)GetValue(BorderWidthProperty); } set { SetValue(BorderWidthProperty, value); } }
        public int BorderRadius { get { return (int)GetValue(BorderRadiusProperty); } set { SetValue(BorderRadiusProperty, value); } }
        public event EventHandler Clicked;

        /// <summary>A tap on the button (from the platform).</summary>
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make("Text", typeof(string), null, (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)), BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Make("Placeholder", typeof(string));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Make("Keyboard", typeof(Keyboard), Keyboard.Default);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string Placeholder { get { return (string)GetValue(PlaceholderProperty); } set { SetValue(PlaceholderProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public Keyboard Keyboard { get { return (Keyboard)GetValue(KeyboardProperty); } set { SetValue(KeyboardProperty, value); } }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Make("IsPassword", typeof(bool));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Make("FontSize", typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Make("FontFamily", typeof(string));
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Make("FontAttributes", typeof(FontAttributes));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Make("HorizontalTextAlignment", typeof(TextAlignment));

        public bool IsPassword { get { return (bool)GetValue(IsPasswordProperty); } set { SetValue(IsPasswordProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }

        public event EventHandler Completed;

        /// <summary>The return key on the soft keyboard (from the platform).</summary>
        public void SendCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SearchBar : InputView
    {
        public event EventHandler SearchButtonPressed;

        /// <summary>The search key on the soft keyboard (from the platform).</summary>
        public void OnSearchButtonPressed()
        {
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }
    #endregion

    #region Value controls
    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Make("Title", typeof(string));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make("TextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Make("SelectedIndex", typeof(int), -1, (b, o, n) => ((Picker)b).SelectedIndexChanged?.Invoke(b, EventArgs.Empty), BindingMode.TwoWay);

        public Picker()
        {
            var lst = new ObservableCollection<string>();
            lst.CollectionChanged += (s, e) => { if (SelectedIndex >= lst.Count) SelectedIndex = lst.Count - 1; OnPropertyChanged("Items"); };
            Items = lst;
        }

        public IList<string> Items { get; private set; }
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, Math.Max(-1, Math.Min(value, Items.Count - 1))); } }

        public event EventHandler SelectedIndexChanged;
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Make("IsToggled", typeof(bool), false, (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)), BindingMode.TwoWay);

        public bool IsToggled { get { return (bool)GetValue(IsToggledProperty); } set { SetValue(IsToggledProperty, value); } }

        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class Slider : View
    {
        public static readonly BindableProperty MinimumProperty = BindableProperty.Make("Minimum", typeof(double), 0d);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Make("Maximum", typeof(double), 1d);
        public static readonly BindableProperty ValueProperty = BindableProperty.Make("Value", typeof(double), 0d, (b, o, n) => ((Slider)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)), BindingMode.TwoWay);

        public Slider() { }

        /// <summary>
        /// Unlike Xamarin.Forms, this constructor does not throw when min is not below max. Maximum
        /// is set first, so the default Minimum of 0 is not briefly above it.
        /// </summary>
        public Slider(double min, double max, double val)
        {
            Maximum = max;
            Minimum = min;
            Value = val;
        }

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        /// <summary>
        /// Value is clamped only when it is set. Unlike Xamarin.Forms, changing Minimum or Maximum
        /// afterwards does not re-clamp Value, and the two limits are never checked against each
        /// other.
        /// </summary>
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, Math.Max(Minimum, Math.Min(Maximum, value))); } }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class DatePicker : View
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Make("Date", typeof(DateTime), DateTime.Today, (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)), BindingMode.TwoWay);
        public static readonly BindableProperty FormatProperty = BindableProperty.Make("Format", typeof(string), "d");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make("TextColor", typeof(Color), Color.Default);

        public DateTime Date { get { return (DateTime)GetValue(DateProperty); } set { SetValue(DateProperty, value.Date); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }

        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class TimePicker : View
    {
        /// <summary>
        /// Unlike Xamarin.Forms, which rejects a Time outside zero to 24 hours, this stub accepts
        /// any TimeSpan, including negative ones.
        /// </summary>
        public static readonly BindableProperty TimeProperty = BindableProperty.Make("Time", typeof(TimeSpan), TimeSpan.Zero, null, BindingMode.TwoWay);
        public static readonly BindableProperty FormatProperty = BindableProperty.Make("Format", typeof(string), "t");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Make("TextColor", typeof(Color), Color.Default);

        public TimeSpan Time { get { return (TimeSpan)GetValue(TimeProperty); } set { SetValue(TimeProperty, value); } }
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
    }
    #endregion

    #region Images, boxes, indicators, web
    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) { return new FileImageSource { File = file }; }
        public static ImageSource FromUri(Uri uri) { return new UriImageSource { Uri = uri }; }

        public static implicit operator ImageSource(string source)
        {
            Uri uri;
            // Only absolute URIs whose scheme starts with "http" become a UriImageSource here.
            // Xamarin.Forms treats any absolute non-file URI as a URI, whereas this stub turns
            // other schemes, such as ftp, into file sources.
            return Uri.TryCreate(source, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(source);
        }

        public static implicit operator ImageSource(Uri uri) { return FromUri(uri); }
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) { return (FileImageSource)FromFile(file); }
        public static implicit operator string(FileImageSource file) { return file?.File; }
        public override string ToString() { return "File: " + File; }
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; } = true;
        public override string ToString() { return "Uri: " + Uri; }
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Make("Source", typeof(ImageSource));
        public static readonly BindableProperty AspectProperty = BindableProperty.Make("Aspect", typeof(Aspect));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Aspect Aspect { get { return (Aspect)GetValue(AspectProperty); } set { SetValue(AspectProperty, value); } }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Make("Color", typeof(Color), Color.Default);
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Make("Color", typeof(Color), Color.Default);
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Make("IsRunning", typeof(bool));
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public bool IsRunning { get { return (bool)GetValue(IsRunningProperty); } set { SetValue(IsRunningProperty, value); } }
    }

    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Make("Progress", typeof(double));
        public double Progress { get { return (double)GetValue(ProgressProperty); } set { SetValue(ProgressProperty, Math.Max(0, Math.Min(1, value))); } }
    }

    public abstract class WebViewSource : BindableObject { }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Make("Source", typeof(WebViewSource));
        public WebViewSource Source { get { return (WebViewSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }
    #endregion

    #region Cells, ListView, TableView
    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Make("IsEnabled", typeof(bool), true);

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        public event EventHandler Tapped;

        /// <summary>A tap on the row (from the platform).</summary>
        public virtual void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ViewCell : Cell
    {
        View vwView;

        public View View
        {
            get { return vwView; }
            set
            {
                if (ReferenceEquals(vwView, value)) return;
                SubDisown(vwView);
                vwView = value;
                SubAdopt(value);
                OnPropertyChanged("View");
            }
        }

        public override IEnumerable<Element> LogicalChildren { get { return vwView == null ? Enumerable.Empty<Element>() : new[] { vwView }; } }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make("Text", typeof(string));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Make("ItemsSource", typeof(IEnumerable), null, (b, o, n) => ((ListView)b).SubRealise());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Make("ItemTemplate", typeof(DataTemplate), null, (b, o, n) => ((ListView)b).SubRealise());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Make("SelectedItem", typeof(object), null, (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)), BindingMode.OneWayToSource);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Make("IsRefreshing", typeof(bool));
        readonly List<Cell> lstCells = new List<Cell>();
        readonly List<object> lstRowItems = new List<object>();
        readonly List<object> lstRowGroups = new List<object>();
        readonly List<INotifyCollectionChanged> lstWatched = new List<INotifyCollectionChanged>();
        BindingBase bndGroupDisplay;
        object objHeader;
        DataTemplate dtGroupHeader;
        bool blnGrouping;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public bool IsRefreshing { get { return (bool)GetValue(IsRefreshingProperty); } set { SetValue(IsRefreshingProperty, value); } }
        public bool IsGroupingEnabled { get { return blnGrouping; } set { blnGrouping = value; SubRealise(); } }
        public BindingBase GroupDisplayBinding { get { return bndGroupDisplay; } set { bndGroupDisplay = value; SubRealise(); } }
        public DataTemplate GroupHeaderTemplate { get { return dtGroupHeader; } set { dtGroupHeader = value; SubRealise(); } }
        public bool HasUnevenRows { get; set; }
        public Color SeparatorColor { get; set; } = Color.Default;

        public object Header
        {
            get { return objHeader; }
            set
            {
                SubDisown(objHeader as Element, false);
                objHeader = value;
                SubAdopt(value as Element, false);
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>The realised rows: group header cells and item cells, in screen order.</summary>
        public override IEnumerable<Element> LogicalChildren { get { return lstCells.ToList(); } }

        public void BeginRefresh()
        {
            IsRefreshing = true;
        }

        public void EndRefresh()
        {
            IsRefreshing = false;
        }

        /// <summary>A tap on row <paramref name="index"/> of LogicalChildren (from the platform).</summary>
        public void NotifyRowTapped(int index)
        {
            if (index < 0 || index >= lstCells.Count || lstRowItems[index] == null) return;
            var objItem = lstRowItems[index];
            lstCells[index].OnTapped();
            SelectedItem = objItem;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(lstRowGroups[index], objItem));
        }

        void SubWatch(object source)
        {
            var ncc = source as INotifyCollectionChanged;
            if (ncc == null) return;
            ncc.CollectionChanged += SourceCollectionChanged;
            lstWatched.Add(ncc);
        }

        void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SubRealise();
        }

        Cell FntCreateCell(DataTemplate template, object item)
        {
            var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
            cell.BindingContext = item;
            SubAdopt(cell);
            return cell;
        }

        void SubAddRow(Cell cell, object item, object group)
        {
            lstCells.Add(cell);
            lstRowItems.Add(item);
            lstRowGroups.Add(group);
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which creates cells on demand as rows come into view, this stub
        /// eagerly rebuilds every row. It does so whenever the source, the templates or the
        /// grouping settings change, or whenever a watched collection reports a change. When
        /// grouping is enabled, each group adds a header row with a null item, followed by its
        /// child rows.
        /// </summary>
        void SubRealise()
        {
            foreach (var cell in lstCells) SubDisown(cell);
            lstCells.Clear();
            lstRowItems.Clear();
            lstRowGroups.Clear();
            foreach (var ncc in lstWatched) ncc.CollectionChanged -= SourceCollectionChanged;
            lstWatched.Clear();
            SubWatch(ItemsSource);
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource.Cast<object>().ToList())
                {
                    if (!blnGrouping)
                    {
                        SubAddRow(FntCreateCell(ItemTemplate, item), item, null);
                        continue;
                    }
                    var cellHeader = dtGroupHeader != null ? FntCreateCell(dtGroupHeader, item) : FntCreateCell(null, bndGroupDisplay != null ? bndGroupDisplay.FntEvaluate(item, typeof(string)) : item);
                    SubAddRow(cellHeader, null, item);
                    SubWatch(item);
                    foreach (var child in ((item as IEnumerable) ?? new object[0]).Cast<object>().ToList()) SubAddRow(FntCreateCell(ItemTemplate, child), child, item);
                }
            }
        }
    }

    public abstract class TableSectionBase : BindableObject
    {
        public string Title { get; set; }
    }

    public abstract class TableSectionBase<T> : TableSectionBase, IEnumerable<T> where T : BindableObject
    {
        readonly List<T> lstItems = new List<T>();
        internal Action<T> actAdded;

        public int Count { get { return lstItems.Count; } }
        public T this[int index] { get { return lstItems[index]; } }

        public void Add(T item)
        {
            lstItems.Add(item);
            actAdded?.Invoke(item);
        }

        public IEnumerator<T> GetEnumerator() { return lstItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class TableSection : TableSectionBase<Cell>
    {
        public TableSection() { }
        public TableSection(string title) { Title = title; }
    }

    public sealed class TableRoot : TableSectionBase<TableSection>
    {
        public TableRoot() { }
        public TableRoot(string title) { Title = title; }
    }

    public class TableView : View
    {
        TableRoot trRoot;

        public TableIntent Intent { get; set; }
        public bool HasUnevenRows { get; set; }

        public TableRoot Root
        {
            get { return trRoot; }
            set
            {
                trRoot = value;
                if (value != null)
                {
                    value.actAdded = SubWatch;
                    foreach (var sec in value) SubWatch(sec);
                }
                OnPropertyChanged("Root");
            }
        }

        void SubWatch(TableSection sec)
        {
            sec.actAdded = c => SubAdopt(c);
            foreach (var cell in sec) SubAdopt(cell);
        }

        public override IEnumerable<Element> LogicalChildren { get { return trRoot == null ? Enumerable.Empty<Element>() : trRoot.SelectMany(s => s).ToList(); } }
    }
    #endregion

    #region Menu items
    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make("Text", typeof(string));
        public static readonly BindableProperty IconProperty = BindableProperty.Make("Icon", typeof(FileImageSource));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public FileImageSource Icon { get { return (FileImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }
        public event EventHandler Clicked;

        /// <summary>A tap on the item (from the platform).</summary>
        public void Activate()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }

        /// <summary>
        /// Unlike Xamarin.Forms, which stores priority in a Priority property, this stub ignores
        /// the argument.
        /// </summary>
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name;
            if (!string.IsNullOrEmpty(icon)) Icon = icon;
            if (activated != null) Clicked += (s, e) => activated();
            Order = order;
        }

        public string Name { get { return Text; } set { Text = value; } }
        public ToolbarItemOrder Order { get; set; }
    }
    #endregion
}
