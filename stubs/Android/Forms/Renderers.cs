// Stand-in of Xamarin.Forms.Platform.Android's renderers (XF 2.3.3 shapes): element -> native view, element changes -> OnElementChanged / OnElementPropertyChanged.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views.InputMethods;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        global::Android.Views.ViewGroup ViewGroup { get; }
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        VisualElementPackager packager;

        protected VisualElementRenderer() : base(Forms.Context)
        {
        }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element
        {
            get { return Element; }
        }
        public global::Android.Views.ViewGroup ViewGroup
        {
            get { return this; }
        }

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        /// <summary>
        /// An element of the wrong type fails the cast here with InvalidCastException.
        /// Xamarin.Forms checks the type first and throws ArgumentException.
        /// </summary>
        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            TElement elmOld = Element;
            if (elmOld != null)
            {
                elmOld.PropertyChanged -= Element_PropertyChanged;
            }
            Element = element;
            Platform.SetRenderer(element, this);
            element.PropertyChanged += Element_PropertyChanged;
            Platform.SubUpdateVisibility(this);
            OnElementChanged(new ElementChangedEventArgs<TElement>(elmOld, element));
            packager?.Dispose();
            packager = new VisualElementPackager(this, element);
        }

        /// <summary>
        /// Apart from IsVisible, no appearance or transform property reaches the native view in
        /// this stub. Opacity, background color, rotation and scale are ignored, unlike the
        /// Xamarin.Forms renderer and tracker, which apply them.
        /// </summary>
        void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
            {
                Platform.SubUpdateVisibility(this);
            }
            OnElementPropertyChanged(sender, e);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= Element_PropertyChanged;
                packager?.Dispose();
                packager = null;
                if (Platform.GetRenderer(Element) == this)
                {
                    Platform.SetRenderer(Element, null);
                }
                Parent?.RemoveView(this);
            }
            base.Dispose(disposing);
        }
    }

    public class DefaultRenderer : VisualElementRenderer<View>
    {
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            AddView(control);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new TextView(Context));
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    public class EntryEditText : EditText
    {
        public EntryEditText(Context context) : base(context)
        {
        }
    }

    /// <summary>Keeps the Entry's Text and the EditText's text equal both ways; the Done key completes the Entry.</summary>
    public class EntryRenderer : ViewRenderer<Entry, EntryEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new EntryEditText(Context));
                Control.actEditorActionListener = (actionCode) =>
                {
                    if (actionCode == ImeAction.Done)
                    {
                        Element?.SendCompleted();
                    }
                };
                Control.TextChanged += (sender, args) =>
                {
                    if (Element != null && (Element.Text ?? "") != Control.Text)
                    {
                        Element.Text = Control.Text;
                    }
                };
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control.Text != (Element.Text ?? ""))
            {
                Control.Text = Element.Text;
            }
        }
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        /// <summary>
        /// The element's Source is never loaded into the ImageView, so the view stays empty.
        /// Xamarin.Forms resolves the source through an image handler and sets the bitmap.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new ImageView(Context));
            }
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        /// <summary>
        /// No click handler is attached, so tapping the field opens nothing. Xamarin.Forms shows a
        /// DatePickerDialog and writes the chosen date back to the element.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
                SetNativeControl(new EditText(Context) { Focusable = false, Clickable = true, Tag = this });
            }
            Control.Text = Element.Date.ToString(Element.Format);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        /// <summary>
        /// The element's Source is never loaded, so no URL or HTML is shown. Xamarin.Forms loads it
        /// into the native WebView.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new global::Android.Webkit.WebView(Context));
            }
        }
    }

    /// <summary>XF 2.3.3 shape: the renderer is itself an Android ScrollView; the content's renderer is its only child.</summary>
    public class ScrollViewRenderer : global::Android.Widget.ScrollView, IVisualElementRenderer
    {
        VisualElementPackager packager;

        public ScrollViewRenderer() : base(Forms.Context)
        {
        }

        public VisualElement Element { get; private set; }
        public global::Android.Views.ViewGroup ViewGroup
        {
            get { return this; }
        }

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        /// <summary>
        /// Calls to ScrollToAsync on the element never scroll this view. Xamarin.Forms answers them
        /// with a native scroll.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            VisualElement elmOld = Element;
            if (elmOld != null)
            {
                elmOld.PropertyChanged -= Element_PropertyChanged;
            }
            Element = element;
            Platform.SetRenderer(element, this);
            element.PropertyChanged += Element_PropertyChanged;
            Platform.SubUpdateVisibility(this);
            OnElementChanged(new VisualElementChangedEventArgs(elmOld, element));
            packager?.Dispose();
            packager = new VisualElementPackager(this, element);
        }

        void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
            {
                Platform.SubUpdateVisibility(this);
            }
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
            ElementChanged?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= Element_PropertyChanged;
                packager?.Dispose();
                packager = null;
                if (Platform.GetRenderer(Element) == this)
                {
                    Platform.SetRenderer(Element, null);
                }
                Parent?.RemoveView(this);
            }
            base.Dispose(disposing);
        }
    }

    public interface IImageSourceHandler
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken));
    }

    /// <summary>The stand-in loads no pictures from the network.</summary>
    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return Task.FromResult<Bitmap>(null);
        }
    }

    /// <summary>A drawable of the app named by the FileImageSource (a placeholder bitmap; nothing is drawn).</summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return Task.FromResult(string.IsNullOrEmpty((imagesource as FileImageSource)?.File) ? null : Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888));
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        /// <summary>
        /// Gives null for every stream, where Xamarin.Forms decodes the stream into a bitmap.
        /// </summary>
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return Task.FromResult<Bitmap>(null);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>Native button with Tag = renderer (as XF 2.3.3); a native click is the element's click.</summary>
    public class ButtonRenderer : ViewRenderer<Button, AppCompatButton>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new AppCompatButton(Context) { Tag = this });
                Control.Click += (sender, args) => Element?.SendClicked();
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }
}
