// Stand-in of Xamarin.Forms.Platform.Android (XF 2.3.3 API): Forms.Init, [assembly: ExportRenderer], FormsAppCompatActivity and the renderer tree.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        /// <summary>
        /// Only stores the context and reads the export attributes. The Init of Xamarin.Forms also
        /// sets Device.PlatformServices and Device.Info, which this stub leaves unset.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Platform.Android.Registrar.SubRegisterAll();
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Element type -> renderer type: the platform's defaults, then every [assembly: ExportRenderer] of the loaded assemblies.</summary>
    internal static class Registrar
    {
        static readonly Dictionary<Type, Type> dicRenderer = new Dictionary<Type, Type>
        {
            { typeof(Label), typeof(LabelRenderer) },
            { typeof(Button), typeof(AppCompat.ButtonRenderer) },
            { typeof(Entry), typeof(EntryRenderer) },
            { typeof(Image), typeof(ImageRenderer) },
            { typeof(DatePicker), typeof(DatePickerRenderer) },
            { typeof(WebView), typeof(WebViewRenderer) },
            { typeof(ScrollView), typeof(ScrollViewRenderer) },
            { typeof(Page), typeof(PageRenderer) },
        };

        internal static void SubRegisterAll()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (ExportRendererAttribute attr in asm.GetCustomAttributes<ExportRendererAttribute>())
                {
                    dicRenderer[attr.Handler] = attr.Target;
                }
            }
        }

        internal static Type FntGetRendererType(Type typElement)
        {
            for (Type t = typElement; t != null; t = t.BaseType)
            {
                if (dicRenderer.TryGetValue(t, out Type typRenderer))
                {
                    return typRenderer;
                }
            }
            return typeof(DefaultRenderer);
        }
    }

    /// <summary>The activity's root view; the shown page's renderer is its child.</summary>
    internal class PlatformRenderer : global::Android.Views.ViewGroup
    {
        public PlatformRenderer(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
        }
    }

    public class Platform : IDisposable
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> tblRenderer = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        IVisualElementRenderer rendererPage;

        internal Platform(Context context)
        {
            RootView = new PlatformRenderer(context);
        }

        internal PlatformRenderer RootView { get; }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return element != null && tblRenderer.TryGetValue(element, out IVisualElementRenderer renderer) ? renderer : null;
        }

        public static void SetRenderer(VisualElement element, IVisualElementRenderer value)
        {
            tblRenderer.Remove(element);
            if (value != null)
            {
                tblRenderer.Add(element, value);
            }
        }

        /// <summary>Creates the registered renderer and sets its element (-> OnElementChanged; children follow).</summary>
        public static IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer = (IVisualElementRenderer)Activator.CreateInstance(Registrar.FntGetRendererType(element.GetType()), true);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>As XF's tracker: a hidden element's view is Gone.</summary>
        internal static void SubUpdateVisibility(IVisualElementRenderer renderer)
        {
            renderer.ViewGroup.Visibility = renderer.Element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }

        internal void SubSetPage(Page page)
        {
            if (rendererPage != null)
            {
                RootView.RemoveView(rendererPage.ViewGroup);
                rendererPage.Dispose();
            }
            rendererPage = page == null ? null : CreateRenderer(page);
            if (rendererPage != null)
            {
                RootView.AddView(rendererPage.ViewGroup);
            }
        }

        public void Dispose()
        {
            SubSetPage(null);
        }
    }

    /// <summary>Keeps a renderer's child renderers in step with its element's LogicalChildren.</summary>
    internal sealed class VisualElementPackager : IDisposable
    {
        readonly IVisualElementRenderer renderer;
        readonly List<Element> lstWatched = new List<Element>();
        readonly Dictionary<VisualElement, IVisualElementRenderer> dicChild = new Dictionary<VisualElement, IVisualElementRenderer>();

        internal VisualElementPackager(IVisualElementRenderer renderer, Element element)
        {
            this.renderer = renderer;
            SubWatch(element);
        }

        void SubWatch(Element element)
        {
            lstWatched.Add(element);
            element.ChildAdded += Element_ChildAdded;
            element.ChildRemoved += Element_ChildRemoved;
            foreach (Element child in new List<Element>(element.LogicalChildren))
            {
                SubAddChild(child);
            }
        }

        void SubAddChild(Element child)
        {
            if (child is VisualElement vChild)
            {
                if (!dicChild.ContainsKey(vChild))
                {
                    IVisualElementRenderer rendererChild = Platform.CreateRenderer(vChild);
                    dicChild[vChild] = rendererChild;
                    // as XF's drawer renderer: the detail's view comes before the master's
                    renderer.ViewGroup.AddView(rendererChild.ViewGroup, (renderer.Element as MasterDetailPage)?.Detail == vChild ? 0 : renderer.ViewGroup.ChildCount);
                }
            }
            else if (child != null && !lstWatched.Contains(child))
            {
                SubWatch(child);
            }
        }

        void SubRemoveChild(Element child)
        {
            if (child is VisualElement vChild && dicChild.TryGetValue(vChild, out IVisualElementRenderer rendererChild))
            {
                dicChild.Remove(vChild);
                renderer.ViewGroup.RemoveView(rendererChild.ViewGroup);
                rendererChild.Dispose();
            }
            else if (child != null && lstWatched.Remove(child))
            {
                child.ChildAdded -= Element_ChildAdded;
                child.ChildRemoved -= Element_ChildRemoved;
                foreach (Element grandChild in new List<Element>(child.LogicalChildren))
                {
                    SubRemoveChild(grandChild);
                }
            }
        }

        void Element_ChildAdded(object sender, ElementEventArgs e)
        {
            SubAddChild(e.Element);
        }

        void Element_ChildRemoved(object sender, ElementEventArgs e)
        {
            SubRemoveChild(e.Element);
        }

        public void Dispose()
        {
            foreach (Element element in lstWatched)
            {
                element.ChildAdded -= Element_ChildAdded;
                element.ChildRemoved -= Element_ChildRemoved;
            }
            lstWatched.Clear();
            foreach (IVisualElementRenderer rendererChild in new List<IVisualElementRenderer>(dicChild.Values))
            {
                rendererChild.Dispose();
            }
            dicChild.Clear();
        }
    }

    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Application appLoaded;
        Platform platform;

        /// <summary>
        /// These are set but never read in this stub. Xamarin.Forms inflates the activity's toolbar
        /// and tab layout from these resource ids.
        /// </summary>
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        /// <summary>Shows the application's MainPage now and again whenever it changes.</summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            appLoaded = application;
            Application.Current = application;
            platform = new Platform(this);
            SetContentView(platform.RootView);
            Application.MainPageChanged += Application_MainPageChanged;
            platform.SubSetPage(application.MainPage);
        }

        void Application_MainPageChanged(object sender, EventArgs e)
        {
            platform.SubSetPage(appLoaded.MainPage);
        }

        public override void OnBackPressed()
        {
            if (appLoaded?.MainPage != null && appLoaded.MainPage.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            if (platform != null)
            {
                Application.MainPageChanged -= Application_MainPageChanged;
                platform.Dispose();
            }
            base.OnDestroy();
        }
    }
}
