// Stand-in of the Xamarin.Forms pages, navigation and Application (appearing/disappearing, navigation stacks, alerts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    #region Application
    public class Application : Element
    {
        Page pgMain;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        /// <summary>Raised after MainPage changed (the platform rebuilds its view tree).</summary>
        public static event EventHandler MainPageChanged;

        public Page MainPage
        {
            get { return pgMain; }
            set
            {
                if (ReferenceEquals(pgMain, value)) return;
                var pgOld = pgMain;
                SubDisown(pgOld);
                pgMain = value;
                SubAdopt(value);
                OnPropertyChanged("MainPage");
                MainPageChanged?.Invoke(this, EventArgs.Empty);
                pgOld?.SendDisappearing();
                value?.SendAppearing();
            }
        }

        public override IEnumerable<Element> LogicalChildren { get { return pgMain == null ? Enumerable.Empty<Element>() : new[] { pgMain }; } }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() { OnStart(); }
        public void SendSleep() { OnSleep(); }
        public void SendResume() { OnResume(); }
    }
    #endregion

    #region Page
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Make("Title", typeof(string));
        public static readonly BindableProperty IconProperty = BindableProperty.Make("Icon", typeof(FileImageSource));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Make("Padding", typeof(Thickness));
        bool hasAppeared;
        bool blnLayoutPending;
        bool blnLayoutRunning;
        bool blnLayoutAgain;
        int intLayoutReruns;

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(this, null, false);
        }

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public FileImageSource Icon { get { return (FileImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public IList<ToolbarItem> ToolbarItems { get; private set; }

        internal bool IsShown { get { return hasAppeared; } }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        /// <summary>Raised by DisplayAlert (sender = page); a listener answers through AlertArguments.SetResult.</summary>
        public static event EventHandler<AlertArguments> AlertRequested;

        internal virtual IEnumerable<Page> ShownChildren { get { return Enumerable.Empty<Page>(); } }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var args = new AlertArguments(title, message, accept, cancel);
            if (AlertRequested == null) args.SetResult(false);
            else AlertRequested(this, args);
            return args.Result;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return DisplayAlert(title, message, null, cancel);
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }

        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        public void SendAppearing()
        {
            if (hasAppeared) return;
            hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var pg in ShownChildren.Where(p => p != null).ToList()) pg.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!hasAppeared) return;
            hasAppeared = false;
            foreach (var pg in ShownChildren.Where(p => p != null).ToList()) pg.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal void SubSwapShown(Page pgOld, Page pgNew)
        {
            if (!hasAppeared) return;
            pgOld?.SendDisappearing();
            pgNew?.SendAppearing();
        }

        public void ForceLayout()
        {
            if (Width >= 0 && Height >= 0) SizeAllocated(Width, Height);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, width - p.HorizontalThickness), Math.Max(0, height - p.VerticalThickness));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in LogicalChildren.OfType<VisualElement>().ToList()) Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(c, new Rectangle(x, y, width, height));
        }

        /// <summary>A child's size may have changed: one coalesced re-layout of the page, posted to the main thread (as the platform's next layout pass).</summary>
        internal override void SubChildInvalidated()
        {
            if (Width <= 0 || Height <= 0) return;
            if (blnLayoutRunning)
            {
                blnLayoutAgain = true;
                return;
            }
            if (blnLayoutPending) return;
            blnLayoutPending = true;
            Device.BeginInvokeOnMainThread(SubRunLayout);
        }

        void SubRunLayout()
        {
            blnLayoutPending = false;
            blnLayoutRunning = true;
            try { ForceLayout(); }
            finally { blnLayoutRunning = false; }
            if (!blnLayoutAgain || ++intLayoutReruns > 3)
            {
                blnLayoutAgain = false;
                intLayoutReruns = 0;
                return;
            }
            blnLayoutAgain = false;
            SubChildInvalidated();
        }
    }

    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Make("Content", typeof(View), null, (b, o, n) => ((ContentPage)b).SubSwap((Element)o, (Element)n));

        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        public override IEnumerable<Element> LogicalChildren { get { return Content == null ? Enumerable.Empty<Element>() : new[] { Content }; } }

        void SubSwap(Element old, Element value)
        {
            SubDisown(old);
            SubAdopt(value);
            SubChildInvalidated();
        }
    }
    #endregion

    #region Navigation
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
    }

    /// <summary>Navigation of an element: the nearest NavigationPage up its parent chain.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        readonly VisualElement elmOwner;

        internal NavigationProxy(VisualElement owner) { elmOwner = owner; }

        NavigationPage Target
        {
            get
            {
                for (Element e = elmOwner; e != null; e = e.Parent)
                {
                    var np = e as NavigationPage;
                    if (np != null) return np;
                }
                return null;
            }
        }

        NavigationPage RequiredTarget
        {
            get
            {
                var np = Target;
                if (np == null) throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
                return np;
            }
        }

        public IReadOnlyList<Page> NavigationStack { get { return Target?.Stack.ToList() ?? new List<Page>(); } }
        public Task PushAsync(Page page) { return RequiredTarget.PushAsync(page, true); }
        public Task PushAsync(Page page, bool animated) { return RequiredTarget.PushAsync(page, animated); }
        public Task<Page> PopAsync() { return RequiredTarget.PopAsync(true); }
        public Task<Page> PopAsync(bool animated) { return RequiredTarget.PopAsync(animated); }
        public Task PopToRootAsync() { return RequiredTarget.PopToRootAsync(true); }
        public Task PopToRootAsync(bool animated) { return RequiredTarget.PopToRootAsync(animated); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Make("HasNavigationBar", typeof(bool), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Make("HasBackButton", typeof(bool), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.Make("BackButtonTitle", typeof(string));
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Make("BarBackgroundColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Make("BarTextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty CurrentPageProperty = BindableProperty.Make("CurrentPage", typeof(Page));
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }

        public NavigationPage(Page root)
        {
            PushAsync(root);
        }

        public Color BarBackgroundColor { get { return (Color)GetValue(BarBackgroundColorProperty); } set { SetValue(BarBackgroundColorProperty, value); } }
        public Color BarTextColor { get { return (Color)GetValue(BarTextColorProperty); } set { SetValue(BarTextColorProperty, value); } }
        public Page CurrentPage { get { return (Page)GetValue(CurrentPageProperty); } }

        public override IEnumerable<Element> LogicalChildren { get { return Stack.ToList(); } }
        internal override IEnumerable<Page> ShownChildren { get { return new[] { CurrentPage }; } }

        public static void SetHasNavigationBar(BindableObject page, bool value) { page.SetValue(HasNavigationBarProperty, value); }
        public static void SetHasBackButton(Page page, bool value) { page.SetValue(HasBackButtonProperty, value); }
        public static void SetBackButtonTitle(BindableObject page, string value) { page.SetValue(BackButtonTitleProperty, value); }

        void SubSetCurrent(Page pgOld)
        {
            SetValue(CurrentPageProperty, Stack.LastOrDefault());
            SubSwapShown(pgOld, CurrentPage);
            SubChildInvalidated();
        }

        /// <summary>As XF: the page that goes disappears while it is still CurrentPage; then the new CurrentPage appears.</summary>
        void SubRemoveTop(int intKeep)
        {
            var pgOld = CurrentPage;
            if (IsShown) pgOld.SendDisappearing();
            var lstRemoved = Stack.Skip(intKeep).ToList();
            Stack.RemoveRange(intKeep, Stack.Count - intKeep);
            SetValue(CurrentPageProperty, Stack.LastOrDefault());
            if (IsShown) CurrentPage.SendAppearing();
            SubChildInvalidated();
            foreach (var page in lstRemoved) SubDisown(page);
        }

        /// <summary>
        /// The animated argument is ignored here and in PopAsync and PopToRootAsync, and each
        /// returns an already completed task. In Xamarin.Forms the transition is animated when
        /// asked and the task completes only after it has finished.
        /// </summary>
        public Task PushAsync(Page page, bool animated = true)
        {
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack.");
            var pgOld = CurrentPage;
            Stack.Add(page);
            SubAdopt(page);
            SubSetCurrent(pgOld);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync(bool animated = true)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            SubRemoveTop(Stack.Count - 1);
            return Task.FromResult(page);
        }

        public Task PopToRootAsync(bool animated = true)
        {
            if (Stack.Count > 1) SubRemoveTop(1);
            return Task.CompletedTask;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    #endregion

    #region MasterDetailPage, MultiPage
    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty MasterProperty = BindableProperty.Make("Master", typeof(Page), null, (b, o, n) => ((MasterDetailPage)b).SubSwap((Page)o, (Page)n));
        public static readonly BindableProperty DetailProperty = BindableProperty.Make("Detail", typeof(Page), null, (b, o, n) => ((MasterDetailPage)b).SubSwap((Page)o, (Page)n));
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Make("IsPresented", typeof(bool), false);
        public static readonly BindableProperty IsGestureEnabledProperty = BindableProperty.Make("IsGestureEnabled", typeof(bool), true);
        public static readonly BindableProperty MasterBehaviorProperty = BindableProperty.Make("MasterBehavior", typeof(MasterBehavior));

        public Page Master { get { return (Page)GetValue(MasterProperty); } set { SetValue(MasterProperty, value); } }
        public Page Detail { get { return (Page)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
        public bool IsPresented { get { return (bool)GetValue(IsPresentedProperty); } set { SetValue(IsPresentedProperty, value); } }
        public bool IsGestureEnabled { get { return (bool)GetValue(IsGestureEnabledProperty); } set { SetValue(IsGestureEnabledProperty, value); } }
        public MasterBehavior MasterBehavior { get { return (MasterBehavior)GetValue(MasterBehaviorProperty); } set { SetValue(MasterBehaviorProperty, value); } }

        public override IEnumerable<Element> LogicalChildren { get { return new Element[] { Master, Detail }.Where(p => p != null).ToList(); } }
        internal override IEnumerable<Page> ShownChildren { get { return new[] { Master, Detail }; } }

        void SubSwap(Page pgOld, Page pgNew)
        {
            SubDisown(pgOld);
            SubAdopt(pgNew);
            SubSwapShown(pgOld, pgNew);
            SubChildInvalidated();
        }

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
                return true;
            }
            return (Detail != null && Detail.SendBackButtonPressed()) || base.OnBackButtonPressed();
        }
    }

    public abstract class MultiPage<T> : Page where T : Page
    {
        public static readonly BindableProperty CurrentPageProperty = BindableProperty.Make("CurrentPage", typeof(Page), null, (b, o, n) => ((MultiPage<T>)b).SubCurrentChanged((Page)o, (Page)n));
        readonly ElementCollection<T> lstChildren;

        protected MultiPage()
        {
            lstChildren = new ElementCollection<T>(this, SubChildrenChanged);
        }

        public IList<T> Children { get { return lstChildren; } }
        public T CurrentPage { get { return (T)GetValue(CurrentPageProperty); } set { SetValue(CurrentPageProperty, value); } }

        public override IEnumerable<Element> LogicalChildren { get { return lstChildren.ToList(); } }
        internal override IEnumerable<Page> ShownChildren { get { return new Page[] { CurrentPage }; } }

        void SubChildrenChanged()
        {
            if (CurrentPage == null || !lstChildren.Contains(CurrentPage)) CurrentPage = lstChildren.FirstOrDefault();
            SubChildInvalidated();
        }

        void SubCurrentChanged(Page pgOld, Page pgNew)
        {
            SubSwapShown(pgOld, pgNew);
        }

        protected override bool OnBackButtonPressed()
        {
            return (CurrentPage != null && CurrentPage.SendBackButtonPressed()) || base.OnBackButtonPressed();
        }
    }

    public class TabbedPage : MultiPage<Page> { }

    public class CarouselPage : MultiPage<ContentPage> { }
    #endregion
}

namespace Xamarin.Forms.Internals
{
    /// <summary>What a DisplayAlert asks; the host answers with SetResult.</summary>
    public class AlertArguments
    {
        readonly TaskCompletionSource<bool> tcsResult = new TaskCompletionSource<bool>();

        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title; Message = message; Accept = accept; Cancel = cancel;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Accept { get; private set; }
        public string Cancel { get; private set; }
        public Task<bool> Result { get { return tcsResult.Task; } }

        public void SetResult(bool result)
        {
            tcsResult.TrySetResult(result);
        }
    }
}
