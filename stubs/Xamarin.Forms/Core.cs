// Stand-in of the Xamarin.Forms core object model: bindable objects, bindings, elements, visual elements, value types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    #region Bindable properties and bindings
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource }

    public sealed class BindableProperty
    {
        public delegate bool ValidateValueDelegate<in TPropertyType>(BindableObject bindable, TPropertyType value);
        public delegate void BindingPropertyChangedDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate void BindingPropertyChangingDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate TPropertyType CoerceValueDelegate<TPropertyType>(BindableObject bindable, TPropertyType value);
        public delegate TPropertyType CreateDefaultValueDelegate<in TDeclarer, TPropertyType>(TDeclarer bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal Func<BindableObject, object, bool> Validate;
        internal Func<BindableObject, object, object> Coerce;
        internal Func<BindableObject, object> CreateDefault;
        internal Action<BindableObject, object, object> Changing;
        internal Action<BindableObject, object, object> Changed;

        public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate<TPropertyType> validateValue = null, BindingPropertyChangedDelegate<TPropertyType> propertyChanged = null, BindingPropertyChangingDelegate<TPropertyType> propertyChanging = null,
            CoerceValueDelegate<TPropertyType> coerceValue = null, CreateDefaultValueDelegate<TDeclarer, TPropertyType> defaultValueCreator = null) where TDeclarer : BindableObject
        {
            var bp = Make(((MemberExpression)((getter.Body as UnaryExpression)?.Operand ?? getter.Body)).Member.Name, typeof(TPropertyType), defaultValue, null, defaultBindingMode);
            if (validateValue != null) bp.Validate = (b, v) => validateValue(b, (TPropertyType)v);
            if (propertyChanged != null) bp.Changed = (b, o, n) => propertyChanged(b, (TPropertyType)o, (TPropertyType)n);
            if (propertyChanging != null) bp.Changing = (b, o, n) => propertyChanging(b, (TPropertyType)o, (TPropertyType)n);
            if (coerceValue != null) bp.Coerce = (b, v) => coerceValue(b, (TPropertyType)v);
            if (defaultValueCreator != null) bp.CreateDefault = b => defaultValueCreator((TDeclarer)b);
            return bp;
        }

        internal static BindableProperty Make(string propertyName, Type returnType, object defaultValue = null, Action<BindableObject, object, object> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue, Changed = changed, DefaultBindingMode = mode };
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        internal abstract object FntEvaluate(object source, Type targetType);
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        /// <summary>
        /// Each dot-separated part is read as a public property, so an indexer part such as
        /// "Items[0]" gives null here, unlike Xamarin.Forms, which resolves indexers in binding
        /// paths.
        /// </summary>
        internal static object FntReadPath(object source, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return source;
            foreach (var varPart in path.Split('.'))
            {
                if (source == null) return null;
                var prop = source.GetType().GetProperty(varPart);
                if (prop == null) return null;
                source = prop.GetValue(source);
            }
            return source;
        }

        internal override object FntEvaluate(object source, Type targetType)
        {
            var objValue = FntReadPath(Source ?? source, Path);
            if (Converter != null) objValue = Converter.Convert(objValue, targetType, ConverterParameter, CultureInfo.CurrentUICulture);
            if (StringFormat != null) objValue = string.Format(StringFormat, objValue);
            return objValue;
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> dicValues = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingBase> dicBindings = new Dictionary<BindableProperty, BindingBase>();
        object objBindingContext;
        INotifyPropertyChanged objWatched;
        internal bool blnOwnContext;
        bool blnApplying;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get { return objBindingContext; }
            set { blnOwnContext = value != null; SubChangeContext(value); }
        }

        internal void SetInheritedBindingContext(object value)
        {
            if (!blnOwnContext) SubChangeContext(value);
        }

        void SubChangeContext(object value)
        {
            if (ReferenceEquals(value, objBindingContext)) return;
            objBindingContext = value;
            if (objWatched != null) objWatched.PropertyChanged -= SourcePropertyChanged;
            objWatched = value as INotifyPropertyChanged;
            if (objWatched != null) objWatched.PropertyChanged += SourcePropertyChanged;
            foreach (var kv in dicBindings.ToList()) SubApplyBinding(kv.Key, kv.Value);
            OnPropertyChanged("BindingContext");
            OnBindingContextChanged();
        }

        /// <summary>
        /// Only changes raised by the binding context are watched, and a binding is refreshed only
        /// when the first part of its path changes; Xamarin.Forms also follows changes on each
        /// object along the path and on a binding's explicit Source.
        /// </summary>
        void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var kv in dicBindings.ToList())
            {
                var b = kv.Value as Binding;
                if (b != null && b.Source == null && (string.IsNullOrEmpty(e.PropertyName) || (b.Path ?? "").Split('.')[0] == e.PropertyName)) SubApplyBinding(kv.Key, kv.Value);
            }
        }

        protected virtual void OnBindingContextChanged() { }

        public object GetValue(BindableProperty property)
        {
            object objValue;
            if (dicValues.TryGetValue(property, out objValue)) return objValue;
            if (property.CreateDefault != null) return dicValues[property] = property.CreateDefault(this);
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (value != null && !property.ReturnType.IsInstanceOfType(value)) value = FntConvert(value, property.ReturnType);
            if (property.Coerce != null) value = property.Coerce(this, value);
            if (property.Validate != null && !property.Validate(this, value)) throw new ArgumentException("Value was an invalid value for " + property.PropertyName, "value");
            var objOld = GetValue(property);
            if (Equals(objOld, value)) return;
            property.Changing?.Invoke(this, objOld, value);
            dicValues[property] = value;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, objOld, value);
            BindingBase binding;
            if (!blnApplying && dicBindings.TryGetValue(property, out binding) && binding is Binding b && (b.Mode == BindingMode.TwoWay || b.Mode == BindingMode.OneWayToSource || (b.Mode == BindingMode.Default && property.DefaultBindingMode == BindingMode.TwoWay)))
            {
                var varPath = b.Path ?? "";
                var objTarget = Binding.FntReadPath(b.Source ?? BindingContext, varPath.Contains('.') ? varPath.Substring(0, varPath.LastIndexOf('.')) : null);
                var prop = objTarget?.GetType().GetProperty(varPath.Split('.').Last());
                if (prop != null && prop.CanWrite) prop.SetValue(objTarget, b.Converter != null ? b.Converter.ConvertBack(value, prop.PropertyType, b.ConverterParameter, CultureInfo.CurrentUICulture) : FntConvert(value, prop.PropertyType));
            }
        }

        internal static object FntConvert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            if (type == typeof(ImageSource) && value is string) return (ImageSource)(string)value;
            if (type == typeof(Color) && value is string) return Color.FromHex((string)value);
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsEnum) return Enum.Parse(t, value.ToString());
            try { return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture); } catch { return type.IsValueType ? Activator.CreateInstance(type) : null; }
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            dicBindings[targetProperty] = binding;
            SubApplyBinding(targetProperty, binding);
        }

        void SubApplyBinding(BindableProperty property, BindingBase binding)
        {
            if (binding.Mode == BindingMode.OneWayToSource) return;
            var b = binding as Binding;
            if (b != null && b.Source == null && BindingContext == null) return;
            blnApplying = true;
            try { SetValue(property, binding.FntEvaluate(BindingContext, property.ReturnType)); }
            finally { blnApplying = false; }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }
        public TypeConverterAttribute(string typeName) { ConverterTypeName = typeName; }
        public string ConverterTypeName { get; private set; }
    }

    /// <summary>
    /// Has no conversion members here, unlike Xamarin.Forms, whose TypeConverter converts invariant
    /// strings; the two converters below convert nothing in this stub.
    /// </summary>
    public abstract class TypeConverter { }
    public sealed class ImageSourceConverter : TypeConverter { }
    public sealed class FontSizeConverter : TypeConverter { }
    #endregion

    #region Elements
    public class Element : BindableObject
    {
        Element elmParent;

        public Guid Id { get; } = Guid.NewGuid();

        public Element Parent
        {
            get { return elmParent; }
            set
            {
                if (ReferenceEquals(elmParent, value)) return;
                elmParent = value;
                SetInheritedBindingContext(value?.BindingContext);
                OnParentSet();
                OnPropertyChanged("Parent");
            }
        }

        /// <summary>The children the device walks to print the screen.</summary>
        public virtual IEnumerable<Element> LogicalChildren { get { return Enumerable.Empty<Element>(); } }

        protected virtual void OnParentSet() { }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren.ToList()) child.SetInheritedBindingContext(BindingContext);
            base.OnBindingContextChanged();
        }

        /// <summary>Raised when an element joins or leaves LogicalChildren (the renderer tree follows).</summary>
        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        internal void SubAdopt(Element child, bool blnLogical = true)
        {
            if (child == null) return;
            child.Parent = this;
            if (blnLogical) ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        internal void SubDisown(Element child, bool blnLogical = true)
        {
            if (child == null) return;
            if (ReferenceEquals(child.Parent, this)) child.Parent = null;
            if (blnLogical) ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        }
    }

    /// <summary>List of child elements that sets and clears their Parent.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element elmOwner;
        readonly Action actChanged;
        readonly bool blnLogical;

        internal ElementCollection(Element owner, Action changed = null, bool logical = true) { elmOwner = owner; actChanged = changed; blnLogical = logical; }

        protected override void InsertItem(int index, T item)
        {
            if (Contains(item)) return;
            base.InsertItem(index, item);
            elmOwner.SubAdopt(item, blnLogical);
            actChanged?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            elmOwner.SubDisown(item, blnLogical);
            actChanged?.Invoke();
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            elmOwner.SubDisown(old, blnLogical);
            elmOwner.SubAdopt(item, blnLogical);
            actChanged?.Invoke();
        }

        protected override void ClearItems()
        {
            var lstOld = this.ToList();
            base.ClearItems();
            foreach (var item in lstOld) elmOwner.SubDisown(item, blnLogical);
            actChanged?.Invoke();
        }
    }

    public class VisualElement : Element
    {
        static VisualElement elmFocused;
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Make("IsVisible", typeof(bool), true, (b, o, n) => ((VisualElement)b).SubInvalidateParent());
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Make("IsEnabled", typeof(bool), true);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Make("IsFocused", typeof(bool), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Make("BackgroundColor", typeof(Color), Color.Default);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Make("Opacity", typeof(double), 1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Make("WidthRequest", typeof(double), -1d, (b, o, n) => ((VisualElement)b).SubInvalidateParent());
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Make("HeightRequest", typeof(double), -1d, (b, o, n) => ((VisualElement)b).SubInvalidateParent());
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Make("MinimumWidthRequest", typeof(double), -1d);
        public static readonly BindableProperty XProperty = BindableProperty.Make("X", typeof(double));
        public static readonly BindableProperty YProperty = BindableProperty.Make("Y", typeof(double));
        public static readonly BindableProperty WidthProperty = BindableProperty.Make("Width", typeof(double), -1d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Make("Height", typeof(double), -1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Make("InputTransparent", typeof(bool), false);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Make("Scale", typeof(double), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Make("Rotation", typeof(double), 0d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Make("TranslationX", typeof(double), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Make("TranslationY", typeof(double), 0d);
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Make("AnchorX", typeof(double), 0.5d);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Make("AnchorY", typeof(double), 0.5d);
        INavigation navProxy;

        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public bool IsFocused { get { return (bool)GetValue(IsFocusedProperty); } }
        public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public double WidthRequest { get { return (double)GetValue(WidthRequestProperty); } set { SetValue(WidthRequestProperty, value); } }
        public double HeightRequest { get { return (double)GetValue(HeightRequestProperty); } set { SetValue(HeightRequestProperty, value); } }
        public double MinimumWidthRequest { get { return (double)GetValue(MinimumWidthRequestProperty); } set { SetValue(MinimumWidthRequestProperty, value); } }
        public double X { get { return (double)GetValue(XProperty); } }
        public double Y { get { return (double)GetValue(YProperty); } }
        public double Width { get { return (double)GetValue(WidthProperty); } }
        public double Height { get { return (double)GetValue(HeightProperty); } }
        public Rectangle Bounds { get { return new Rectangle(X, Y, Width, Height); } }
        public bool InputTransparent { get { return (bool)GetValue(InputTransparentProperty); } set { SetValue(InputTransparentProperty, value); } }
        public double Scale { get { return (double)GetValue(ScaleProperty); } set { SetValue(ScaleProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double TranslationX { get { return (double)GetValue(TranslationXProperty); } set { SetValue(TranslationXProperty, value); } }
        public double TranslationY { get { return (double)GetValue(TranslationYProperty); } set { SetValue(TranslationYProperty, value); } }
        public double AnchorX { get { return (double)GetValue(AnchorXProperty); } set { SetValue(AnchorXProperty, value); } }
        public double AnchorY { get { return (double)GetValue(AnchorYProperty); } set { SetValue(AnchorYProperty, value); } }

        public INavigation Navigation { get { return navProxy ?? (navProxy = new NavigationProxy(this)); } }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;
        public event EventHandler ChildrenReordered;

        /// <summary>
        /// Sets focus directly whenever the element is enabled and visible; in Xamarin.Forms, Focus
        /// asks the platform renderer, which decides whether the control gets focus.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible) return false;
            SetFocused(true);
            return true;
        }

        public void Unfocus()
        {
            SetFocused(false);
        }

        /// <summary>Sets IsFocused as the platform does and raises Focused/Unfocused.</summary>
        public void SetFocused(bool blnFocused)
        {
            if (IsFocused == blnFocused) return;
            if (blnFocused && elmFocused != null && elmFocused != this) elmFocused.SetFocused(false);
            elmFocused = blnFocused ? this : (elmFocused == this ? null : elmFocused);
            SetValue(IsFocusedProperty, blnFocused);
            if (blnFocused) Focused?.Invoke(this, new FocusEventArgs(this, true));
            else Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        /// <summary>Places the element; a new size runs OnSizeAllocated (and so the layout of its children).</summary>
        public void Layout(Rectangle bounds)
        {
            var blnSized = bounds.Width != Width || bounds.Height != Height;
            SetValue(XProperty, bounds.X);
            SetValue(YProperty, bounds.Y);
            SetValue(WidthProperty, bounds.Width);
            SetValue(HeightProperty, bounds.Height);
            if (blnSized)
            {
                SizeAllocated(bounds.Width, bounds.Height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void SizeAllocated(double width, double height)
        {
            OnSizeAllocated(width, height);
        }

        protected virtual void OnSizeAllocated(double width, double height) { }

        /// <summary>
        /// Applies only WidthRequest and HeightRequest over the measured size; Xamarin.Forms also
        /// applies the minimum size requests to the minimum it returns.
        /// </summary>
        public virtual SizeRequest GetSizeRequest(double widthConstraint, double heightConstraint)
        {
            var req = OnSizeRequest(widthConstraint, heightConstraint);
            var w = WidthRequest >= 0 ? WidthRequest : req.Request.Width;
            var h = HeightRequest >= 0 ? HeightRequest : req.Request.Height;
            return new SizeRequest(new Size(w, h), req.Minimum);
        }

        public SizeRequest Measure(double widthConstraint, double heightConstraint)
        {
            return GetSizeRequest(widthConstraint, heightConstraint);
        }

        /// <summary>
        /// Returns a fixed size, the width constraint (100 when unbounded) by 40, where
        /// Xamarin.Forms asks the platform to measure the native control. For example,
        /// Measure(double.PositiveInfinity, 500) with no requests set gives 100 by 40.
        /// </summary>
        protected virtual SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 40));
        }

        internal void SubInvalidateParent()
        {
            (Parent as VisualElement)?.SubChildInvalidated();
        }

        internal virtual void SubChildInvalidated()
        {
            SubInvalidateParent();
        }

        internal void SubChildrenReordered()
        {
            ChildrenReordered?.Invoke(this, EventArgs.Empty);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Make("HorizontalOptions", typeof(LayoutOptions), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Make("VerticalOptions", typeof(LayoutOptions), LayoutOptions.Fill);

        public LayoutOptions HorizontalOptions { get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); } set { SetValue(HorizontalOptionsProperty, value); } }
        public LayoutOptions VerticalOptions { get { return (LayoutOptions)GetValue(VerticalOptionsProperty); } set { SetValue(VerticalOptionsProperty, value); } }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new ObservableCollection<IGestureRecognizer>();
    }
    #endregion

    #region Templates, commands, gestures
    public class ElementTemplate
    {
        readonly Func<object> fncLoad;

        internal ElementTemplate(Func<object> loadTemplate) { fncLoad = loadTemplate; }

        public object CreateContent()
        {
            return fncLoad();
        }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate(Type type) : base(() => Activator.CreateInstance(type)) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
    }

    public sealed class Command : ICommand
    {
        readonly Action<object> actExecute;

        public Command(Action execute) { actExecute = o => execute(); }
        public Command(Action<object> execute) { actExecute = execute; }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Always true, and CanExecuteChanged is never raised; Xamarin.Forms Command also takes a
        /// canExecute delegate and raises the event from ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object parameter) { return true; }
        public void Execute(object parameter) { actExecute(parameter); }
    }

    public interface IGestureRecognizer : INotifyPropertyChanged { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get; set; }
        public event EventHandler Tapped;

        /// <summary>
        /// Runs Command with a null parameter and raises Tapped with empty EventArgs; Xamarin.Forms
        /// passes CommandParameter to both, wrapped in TappedEventArgs for the event.
        /// </summary>
        public void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(null)) Command.Execute(null);
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public sealed class PinchGestureRecognizer : GestureRecognizer
    {
        /// <summary>
        /// Never raised in this stub; in Xamarin.Forms the platform raises it while a pinch is in
        /// progress.
        /// </summary>
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class Easing { }

    public static class ViewExtensions
    {
        /// <summary>
        /// Sets Rotation at once, ignoring length and easing, and returns a finished task holding
        /// true; in Xamarin.Forms the rotation is animated over length milliseconds and true means
        /// the animation was canceled.
        /// </summary>
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
        {
            view.Rotation = rotation;
            return Task.FromResult(true);
        }
    }
    #endregion

    #region Event arguments
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public bool IsFocused { get; private set; }
        public VisualElement VisualElement { get; private set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; private set; }
        public string NewTextValue { get; private set; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; private set; }
        public DateTime NewDate { get; private set; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; private set; }
        public double NewValue { get; private set; }
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; private set; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; private set; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; private set; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        public object Group { get; private set; }
        public object Item { get; private set; }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
    }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale, Point origin) { Status = status; Scale = scale; ScaleOrigin = origin; }
        public GestureStatus Status { get; private set; }
        public double Scale { get; private set; }
        public Point ScaleOrigin { get; private set; }
    }
    #endregion
}

namespace Xamarin.Forms.Xaml
{
    internal static class XamlPlaceholder { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    internal static class AndroidSpecificPlaceholder { }
}
