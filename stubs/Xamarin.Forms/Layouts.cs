// Stand-in of the Xamarin.Forms layouts (StackLayout, AbsoluteLayout, RelativeLayout, Grid, ContentView, ScrollView, Frame) with a minimal layout pass.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    #region Layout base
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Make("Padding", typeof(Thickness), null, (b, o, n) => ((Layout)b).InvalidateLayout());

        int intLayoutCount;

        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        public event EventHandler LayoutChanged;

        internal virtual IEnumerable<View> ChildViews { get { return Enumerable.Empty<View>(); } }

        public override IEnumerable<Element> LogicalChildren { get { return ChildViews; } }

        public void ForceLayout()
        {
            if (Width >= 0 && Height >= 0) SizeAllocated(Width, Height);
        }

        public void RaiseChild(View view)
        {
            SubMoveChild(view, true);
        }

        public void LowerChild(View view)
        {
            SubMoveChild(view, false);
        }

        internal virtual void SubMoveChild(View view, bool blnToEnd) { }

        /// <summary>Children or their sizes changed: tell the parent, then lay the children out again unless the parent just did.</summary>
        protected virtual void InvalidateLayout()
        {
            var intBefore = intLayoutCount;
            SubInvalidateParent();
            if (intLayoutCount == intBefore && Width > 0 && Height > 0 && IsVisible) ForceLayout();
        }

        internal override void SubChildInvalidated()
        {
            InvalidateLayout();
        }

        protected abstract void LayoutChildren(double x, double y, double width, double height);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateChildrenLayout();
        }

        protected void UpdateChildrenLayout()
        {
            intLayoutCount++;
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, Width - p.HorizontalThickness), Math.Max(0, Height - p.VerticalThickness));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            double w = 0, h = 0;
            foreach (var v in ChildViews.Where(c => c.IsVisible))
            {
                var r = v.Measure(widthConstraint, heightConstraint).Request;
                w = Math.Max(w, r.Width);
                h = Math.Max(h, r.Height);
            }
            return new SizeRequest(new Size(w + Padding.HorizontalThickness, h + Padding.VerticalThickness));
        }

        /// <summary>Places a child in a region following its Horizontal/VerticalOptions and Margin.</summary>
        public static void LayoutChildIntoBoundingRegion(VisualElement child, Rectangle region)
        {
            var view = child as View;
            if (view == null)
            {
                child.Layout(region);
                return;
            }
            // The view's Margin is never read here, so the child is aligned inside the whole
            // region. Xamarin.Forms first shrinks the region by the Margin and only then aligns
            // the child.
            var req = child.Measure(region.Width, region.Height).Request;
            var w = view.HorizontalOptions.Alignment == LayoutAlignment.Fill ? region.Width : Math.Min(req.Width, region.Width);
            var h = view.VerticalOptions.Alignment == LayoutAlignment.Fill ? region.Height : Math.Min(req.Height, region.Height);
            child.Layout(new Rectangle(region.X + (region.Width - w) * FntFactor(view.HorizontalOptions), region.Y + (region.Height - h) * FntFactor(view.VerticalOptions), w, h));
        }

        static double FntFactor(LayoutOptions opt)
        {
            return opt.Alignment == LayoutAlignment.Center ? 0.5 : (opt.Alignment == LayoutAlignment.End ? 1 : 0);
        }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> lstChildren;

        protected Layout()
        {
            lstChildren = FntCreateChildren();
        }

        internal virtual ElementCollection<T> FntCreateChildren()
        {
            return new ElementCollection<T>(this, InvalidateLayout);
        }

        public IList<T> Children { get { return lstChildren; } }

        internal override IEnumerable<View> ChildViews { get { return lstChildren; } }

        internal override void SubMoveChild(View view, bool blnToEnd)
        {
            var intIndex = lstChildren.IndexOf(view as T);
            if (intIndex < 0) return;
            lstChildren.Move(intIndex, blnToEnd ? lstChildren.Count - 1 : 0);
            SubChildrenReordered();
        }
    }
    #endregion

    #region StackLayout
    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Make("Orientation", typeof(StackOrientation), StackOrientation.Vertical, (b, o, n) => ((StackLayout)b).InvalidateLayout());
        public static readonly BindableProperty SpacingProperty = BindableProperty.Make("Spacing", typeof(double), 6d, (b, o, n) => ((StackLayout)b).InvalidateLayout());

        public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public double Spacing { get { return (double)GetValue(SpacingProperty); } set { SetValue(SpacingProperty, value); } }

        bool IsVertical { get { return Orientation == StackOrientation.Vertical; } }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var lstVisible = Children.Where(c => c.IsVisible).ToList();
            var arrSize = lstVisible.Select(c => IsVertical ? c.Measure(width, double.PositiveInfinity).Request.Height : c.Measure(double.PositiveInfinity, height).Request.Width).ToArray();
            var intExpanders = lstVisible.Count(c => IsVertical ? c.VerticalOptions.Expands : c.HorizontalOptions.Expands);
            var decExtra = (IsVertical ? height : width) - arrSize.Sum() - Spacing * Math.Max(0, lstVisible.Count - 1);
            var decPos = IsVertical ? y : x;
            for (var i = 0; i < lstVisible.Count; i++)
            {
                var c = lstVisible[i];
                var decSize = arrSize[i];
                if (decExtra > 0 && intExpanders > 0 && (IsVertical ? c.VerticalOptions.Expands : c.HorizontalOptions.Expands)) decSize += decExtra / intExpanders;
                LayoutChildIntoBoundingRegion(c, IsVertical ? new Rectangle(x, decPos, width, decSize) : new Rectangle(decPos, y, decSize, height));
                decPos += decSize + Spacing;
            }
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            double decMain = 0, decCross = 0;
            var lstVisible = Children.Where(c => c.IsVisible).ToList();
            foreach (var c in lstVisible)
            {
                var r = IsVertical ? c.Measure(widthConstraint, double.PositiveInfinity).Request : c.Measure(double.PositiveInfinity, heightConstraint).Request;
                decMain += IsVertical ? r.Height : r.Width;
                decCross = Math.Max(decCross, IsVertical ? r.Width : r.Height);
            }
            decMain += Spacing * Math.Max(0, lstVisible.Count - 1);
            return new SizeRequest(IsVertical ? new Size(decCross + Padding.HorizontalThickness, decMain + Padding.VerticalThickness) : new Size(decMain + Padding.HorizontalThickness, decCross + Padding.VerticalThickness));
        }
    }
    #endregion

    #region AbsoluteLayout
    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.Make("LayoutBounds", typeof(Rectangle), new Rectangle(0, 0, AutoSize, AutoSize), (b, o, n) => ((VisualElement)b).SubInvalidateParent());
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.Make("LayoutFlags", typeof(AbsoluteLayoutFlags), AbsoluteLayoutFlags.None, (b, o, n) => ((VisualElement)b).SubInvalidateParent());

        public static double AutoSize { get { return -1; } }

        public interface IAbsoluteList<T> : IList<T> where T : View
        {
            void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None);
            void Add(View view, Point position);
        }

        class AbsoluteList : ElementCollection<View>, IAbsoluteList<View>
        {
            internal AbsoluteList(Element owner, Action changed) : base(owner, changed) { }

            public void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None)
            {
                SetLayoutBounds(view, bounds);
                SetLayoutFlags(view, flags);
                base.Add(view);
            }

            public void Add(View view, Point position)
            {
                SetLayoutBounds(view, new Rectangle(position.X, position.Y, AutoSize, AutoSize));
                base.Add(view);
            }
        }

        internal override ElementCollection<View> FntCreateChildren()
        {
            return new AbsoluteList(this, InvalidateLayout);
        }

        public new IAbsoluteList<View> Children { get { return (IAbsoluteList<View>)base.Children; } }

        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) { bindable.SetValue(LayoutBoundsProperty, bounds); }
        public static Rectangle GetLayoutBounds(BindableObject bindable) { return (Rectangle)bindable.GetValue(LayoutBoundsProperty); }
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) { bindable.SetValue(LayoutFlagsProperty, flags); }
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) { return (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty); }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in Children.Where(c => c.IsVisible).ToList()) c.Layout(FntChildBounds(c, width, height, x, y));
        }

        static Rectangle FntChildBounds(View c, double width, double height, double x0, double y0)
        {
            var b = GetLayoutBounds(c);
            var f = GetLayoutFlags(c);
            var req = (b.Width < 0 || b.Height < 0) ? c.Measure(width, height).Request : new Size();
            var w = f.HasFlag(AbsoluteLayoutFlags.WidthProportional) ? b.Width * width : (b.Width < 0 ? req.Width : b.Width);
            var h = f.HasFlag(AbsoluteLayoutFlags.HeightProportional) ? b.Height * height : (b.Height < 0 ? req.Height : b.Height);
            var x = f.HasFlag(AbsoluteLayoutFlags.XProportional) ? (width - w) * b.X : b.X;
            var y = f.HasFlag(AbsoluteLayoutFlags.YProportional) ? (height - h) * b.Y : b.Y;
            return new Rectangle(x0 + x, y0 + y, w, h);
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            double w = 0, h = 0;
            foreach (var c in Children.Where(c => c.IsVisible))
            {
                var r = FntChildBounds(c, double.IsInfinity(widthConstraint) ? 0 : widthConstraint, double.IsInfinity(heightConstraint) ? 0 : heightConstraint, 0, 0);
                w = Math.Max(w, r.Right);
                h = Math.Max(h, r.Bottom);
            }
            return new SizeRequest(new Size(w + Padding.HorizontalThickness, h + Padding.VerticalThickness));
        }
    }
    #endregion

    #region RelativeLayout
    public sealed class Constraint
    {
        Func<RelativeLayout, double> fncMeasure;

        public static Constraint Constant(double size) { return new Constraint { fncMeasure = p => size }; }
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) { return new Constraint { fncMeasure = measure }; }

        internal double Compute(RelativeLayout parent) { return fncMeasure(parent); }
    }

    public class RelativeLayout : Layout<View>
    {
        static readonly BindableProperty ConstraintsProperty = BindableProperty.Make("Constraints", typeof(Constraint[]));

        public interface IRelativeList<T> : IList<T> where T : View
        {
            void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
        }

        class RelativeList : ElementCollection<View>, IRelativeList<View>
        {
            internal RelativeList(Element owner, Action changed) : base(owner, changed) { }

            public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
            {
                view.SetValue(ConstraintsProperty, new[] { xConstraint, yConstraint, widthConstraint, heightConstraint });
                base.Add(view);
            }
        }

        internal override ElementCollection<View> FntCreateChildren()
        {
            return new RelativeList(this, InvalidateLayout);
        }

        public new IRelativeList<View> Children { get { return (IRelativeList<View>)base.Children; } }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in Children.Where(c => c.IsVisible).ToList())
            {
                var arr = (Constraint[])c.GetValue(ConstraintsProperty) ?? new Constraint[4];
                var w = arr[2]?.Compute(this);
                var h = arr[3]?.Compute(this);
                var req = (w == null || h == null) ? c.Measure(w ?? width, h ?? height).Request : new Size();
                c.Layout(new Rectangle(x + (arr[0]?.Compute(this) ?? 0), y + (arr[1]?.Compute(this) ?? 0), w ?? req.Width, h ?? req.Height));
            }
        }
    }
    #endregion

    #region Grid
    public interface IDefinition { }

    public sealed class ColumnDefinition : BindableObject, IDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public sealed class RowDefinition : BindableObject, IDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public class DefinitionCollection<T> : ObservableCollection<T> where T : IDefinition { }
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.Make("Row", typeof(int));
        public static readonly BindableProperty ColumnProperty = BindableProperty.Make("Column", typeof(int));
        public static readonly BindableProperty RowSpanProperty = BindableProperty.Make("RowSpan", typeof(int), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Make("ColumnSpan", typeof(int), 1);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
        }

        class GridList : ElementCollection<View>, IGridList<View>
        {
            internal GridList(Element owner, Action changed) : base(owner, changed) { }

            public void Add(View view, int left, int top)
            {
                Add(view, left, left + 1, top, top + 1);
            }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left);
                SetRow(view, top);
                SetColumnSpan(view, right - left);
                SetRowSpan(view, bottom - top);
                base.Add(view);
            }
        }

        internal override ElementCollection<View> FntCreateChildren()
        {
            return new GridList(this, InvalidateLayout);
        }

        public new IGridList<View> Children { get { return (IGridList<View>)base.Children; } }
        /// <summary>
        /// No handler is attached to these collections or to a definition's Width or Height.
        /// Adding, removing or resizing definitions therefore causes no re-layout until the next
        /// size allocation or ForceLayout, whereas Xamarin.Forms invalidates the grid on such
        /// changes.
        /// </summary>
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        /// <summary>
        /// ColumnSpacing and RowSpacing are plain properties in this stub, so setting them triggers
        /// no re-layout, unlike the bindable properties of Xamarin.Forms.
        /// </summary>
        public double ColumnSpacing { get; set; } = 6;
        public double RowSpacing { get; set; } = 6;

        public static void SetRow(BindableObject bindable, int value) { bindable.SetValue(RowProperty, value); }
        public static int GetRow(BindableObject bindable) { return (int)bindable.GetValue(RowProperty); }
        public static void SetColumn(BindableObject bindable, int value) { bindable.SetValue(ColumnProperty, value); }
        public static int GetColumn(BindableObject bindable) { return (int)bindable.GetValue(ColumnProperty); }
        public static void SetRowSpan(BindableObject bindable, int value) { bindable.SetValue(RowSpanProperty, value); }
        public static int GetRowSpan(BindableObject bindable) { return (int)bindable.GetValue(RowSpanProperty); }
        public static void SetColumnSpan(BindableObject bindable, int value) { bindable.SetValue(ColumnSpanProperty, value); }
        public static int GetColumnSpan(BindableObject bindable) { return (int)bindable.GetValue(ColumnSpanProperty); }

        double[] FntSizes(List<GridLength> lstDefs, double decTotal, double decSpacing, bool blnColumns)
        {
            var arr = new double[lstDefs.Count];
            for (var i = 0; i < arr.Length; i++)
            {
                if (lstDefs[i].IsAbsolute) arr[i] = lstDefs[i].Value;
                else if (lstDefs[i].IsAuto)
                    arr[i] = Children.Where(c => c.IsVisible && (blnColumns ? GetColumn(c) : GetRow(c)) == i && (blnColumns ? GetColumnSpan(c) : GetRowSpan(c)) == 1)
                        .Select(c => blnColumns ? c.Measure(double.PositiveInfinity, double.PositiveInfinity).Request.Width : c.Measure(double.PositiveInfinity, double.PositiveInfinity).Request.Height).DefaultIfEmpty(0).Max();
            }
            var decStars = lstDefs.Where(d => d.IsStar).Sum(d => d.Value);
            var decLeft = Math.Max(0, decTotal - arr.Sum() - decSpacing * Math.Max(0, arr.Length - 1));
            for (var i = 0; i < arr.Length; i++) if (lstDefs[i].IsStar) arr[i] = double.IsInfinity(decLeft) ? 0 : decLeft * lstDefs[i].Value / decStars;
            return arr;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var lstCols = ColumnDefinitions.Select(d => d.Width).DefaultIfEmpty(GridLength.Star).ToList();
            var lstRows = RowDefinitions.Select(d => d.Height).DefaultIfEmpty(GridLength.Star).ToList();
            var arrW = FntSizes(lstCols, width, ColumnSpacing, true);
            var arrH = FntSizes(lstRows, height, RowSpacing, false);
            foreach (var c in Children.Where(c => c.IsVisible).ToList())
            {
                // A Column or Row past the last definition is clamped onto the last column or row.
                // Xamarin.Forms instead adds implicit star definitions up to the highest index in
                // use, so with no definitions and Column 2 it lays out three columns where this
                // stub lays out one.
                int intCol = Math.Min(GetColumn(c), arrW.Length - 1), intRow = Math.Min(GetRow(c), arrH.Length - 1);
                int intColEnd = Math.Min(intCol + GetColumnSpan(c), arrW.Length), intRowEnd = Math.Min(intRow + GetRowSpan(c), arrH.Length);
                var decX = x + arrW.Take(intCol).Sum() + ColumnSpacing * intCol;
                var decY = y + arrH.Take(intRow).Sum() + RowSpacing * intRow;
                var decW = arrW.Skip(intCol).Take(intColEnd - intCol).Sum() + ColumnSpacing * (intColEnd - intCol - 1);
                var decH = arrH.Skip(intRow).Take(intRowEnd - intRow).Sum() + RowSpacing * (intRowEnd - intRow - 1);
                LayoutChildIntoBoundingRegion(c, new Rectangle(decX, decY, decW, decH));
            }
        }
    }
    #endregion

    #region ContentView, Frame, ScrollView
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make("Content", typeof(View), null, (b, o, n) => ((ContentView)b).SubSwap((Element)o, (Element)n));

        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<View> ChildViews { get { return Content == null ? Enumerable.Empty<View>() : new[] { Content }; } }

        void SubSwap(Element old, Element value)
        {
            SubDisown(old);
            SubAdopt(value);
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content != null && Content.IsVisible) LayoutChildIntoBoundingRegion(Content, new Rectangle(x, y, width, height));
        }
    }

    public class Frame : ContentView
    {
        public Frame() { Padding = 20; }
    }

    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make("Content", typeof(View), null, (b, o, n) => ((ScrollView)b).SubSwap((Element)o, (Element)n));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Make("Orientation", typeof(ScrollOrientation), ScrollOrientation.Vertical);
        public static readonly BindableProperty ScrollXProperty = BindableProperty.Make("ScrollX", typeof(double));
        public static readonly BindableProperty ScrollYProperty = BindableProperty.Make("ScrollY", typeof(double));
        public static readonly BindableProperty ContentSizeProperty = BindableProperty.Make("ContentSize", typeof(Size));

        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public ScrollOrientation Orientation { get { return (ScrollOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public double ScrollX { get { return (double)GetValue(ScrollXProperty); } }
        public double ScrollY { get { return (double)GetValue(ScrollYProperty); } }
        public Size ContentSize { get { return (Size)GetValue(ContentSizeProperty); } }

        public event EventHandler<ScrolledEventArgs> Scrolled;

        internal override IEnumerable<View> ChildViews { get { return Content == null ? Enumerable.Empty<View>() : new[] { Content }; } }

        void SubSwap(Element old, Element value)
        {
            SubDisown(old);
            SubAdopt(value);
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content == null) return;
            var req = Content.Measure(Orientation == ScrollOrientation.Vertical ? width : double.PositiveInfinity, Orientation == ScrollOrientation.Horizontal ? height : double.PositiveInfinity).Request;
            var w = Orientation == ScrollOrientation.Vertical ? width : Math.Max(width, req.Width);
            var h = Orientation == ScrollOrientation.Horizontal ? height : Math.Max(height, req.Height);
            LayoutChildIntoBoundingRegion(Content, new Rectangle(x, y, w, h));
            SetValue(ContentSizeProperty, new Size(Content.Width, Content.Height));
        }

        /// <summary>Scroll position reported by the platform (the device's scroll input).</summary>
        public void SetScrolledPosition(double x, double y)
        {
            if (ScrollX == x && ScrollY == y) return;
            SetValue(ScrollXProperty, x);
            SetValue(ScrollYProperty, y);
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }

        /// <summary>
        /// The animated argument is ignored: the position jumps at once and the returned task is
        /// already complete. Xamarin.Forms animates the scroll when animated is true and completes
        /// the task only when the scroll ends.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            if (Height > 0)
            {
                x = Math.Max(0, Math.Min(x, ContentSize.Width - Width));
                y = Math.Max(0, Math.Min(y, ContentSize.Height - Height));
            }
            SetScrolledPosition(x, y);
            return Task.CompletedTask;
        }

        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            double x = 0, y = 0;
            for (var e = element as VisualElement; e != null && e != this && e != Content; e = e.Parent as VisualElement)
            {
                x += Math.Max(0, e.X);
                y += Math.Max(0, e.Y);
            }
            var ve = element as VisualElement;
            double h = ve == null ? 0 : Math.Max(0, ve.Height), w = ve == null ? 0 : Math.Max(0, ve.Width);
            if (position == ScrollToPosition.Center) { y -= (Height - h) / 2; x -= (Width - w) / 2; }
            else if (position == ScrollToPosition.End) { y -= Height - h; x -= Width - w; }
            else if (position == ScrollToPosition.MakeVisible)
            {
                y = y < ScrollY ? y : (y + h > ScrollY + Height ? y + h - Height : ScrollY);
                x = x < ScrollX ? x : (x + w > ScrollX + Width ? x + w - Width : ScrollX);
            }
            if (Orientation == ScrollOrientation.Vertical) x = ScrollX;
            if (Orientation == ScrollOrientation.Horizontal) y = ScrollY;
            return ScrollToAsync(x, y, animated);
        }
    }
    #endregion
}
