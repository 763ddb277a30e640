/*
 * Builds a base page whose visible content sits in a shared relative layout, together with a
 * loading overlay, a message control, an optional theme editor and modal dialogs placed above it.
 * Assigning Content rebuilds that layout and places the overlays at the top or bottom of the page
 * according to the direction properties. Progress reports raised through SubRaiseProgressChanged
 * show or hide the loading overlay. A cancellation token is cancelled when the page disappears and
 * replaced with a fresh one when it appears again, and the back button consults that token before
 * leaving the page. Custom events such as Clicked, TouchOutSide, Appeared and ScannerEnter are
 * forwarded from public On methods to their subscribers.
 */
using TorroTec.Public;
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using static PeldaVia.Public.ModLibVariable;
namespace TorroTec.CustomControl
{
    public class CustomizeXContentPage : ContentPage, InterProgressControl, InterPage, InterOrientationControl, InterClickControl
    {
        #region methods implement 
        public event ScannerTextEventHandler ScannerEnter { add { ScannerEnterEvent += value; } remove { ScannerEnterEvent -= value; } }
        /// <summary>
        /// Adding a Clicked handler also notifies ModLibPublic.SubOnCustomEventAdded, and
        /// HaveClickEvent later reports whether any handler remains.
        /// </summary>
        public event ClickedEventHandler Clicked
        {
            add
            {
                ClickedEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove { ClickedEvent -= value; }
        }
        public event ProgressChangedEvenHandler ProgressChanged { add { EventProgressChanged += value; } remove { EventProgressChanged -= value; } }
        /// <summary>
        /// Subscribing to TouchOutSide registers the page with ModLibPublic in the same way as
        /// Clicked, and HaveTouchOutSideEvent reflects whether handlers are attached.
        /// </summary>
        public event EventHandler TouchOutSide
        {
            add
            {
                TouchOutSideEvent += value;
                ModLibPublic.SubOnCustomEventAdded(this);
            }
            remove { TouchOutSideEvent -= value; }
        }
        public event EventHandler Appeared { add { AppearedEvent += value; } remove { AppearedEvent -= value; } }
        public event EventHandler AfterFocusWhenAppearing { add { AfterFocusWhenAppearingEvent += value; } remove { AfterFocusWhenAppearingEvent -= value; } }
        public event EventHandler Disappeared { add { DisappearedEvent += value; } remove { DisappearedEvent -= value; } }
        public event ScreenOrientationChangedEventHandler ScreenOrientationChanged { add { ScreenOrientationChangedEvent += value; } remove { ScreenOrientationChangedEvent -= value; } }
        #endregion

        #region methods
        private event ScannerTextEventHandler ScannerEnterEvent;
        private event ClickedEventHandler ClickedEvent;
        private event ProgressChangedEvenHandler EventProgressChanged;
        private event EventHandler TouchOutSideEvent;
        private event EventHandler AppearedEvent;
        private event EventHandler DisappearedEvent;
        private event EventHandler AfterFocusWhenAppearingEvent;
        private event ScreenOrientationChangedEventHandler ScreenOrientationChangedEvent;
        #endregion

        #region public_property
        /// <summary>
        /// Bottom anchors the overlay to the bottom edge of the page, and any other direction
        /// places it at the top.
        /// </summary>
        public EnmStandardControlDirection LoadingControlDirection { get { return this.enmLoadingControlDirectionThis; } set { this.enmLoadingControlDirectionThis = value; } }
        EnmStandardControlDirection enmLoadingControlDirectionThis = EnmStandardControlDirection.Bottom;
        public EnmStandardControlDirection MessageControlDirection { get { return this.enmMessageControlDirectionThis; } set { this.enmMessageControlDirectionThis = value; } }
        EnmStandardControlDirection enmMessageControlDirectionThis = EnmStandardControlDirection.Bottom;
        #endregion

        #region property
        public bool FocusContolWhenAppering { get; set; } = true;
        public Point PointStart { get; set; } = new Point(-1, -1);
        public bool CancelTaskWhenDisappearing { get; set; } = true;
        public bool PopAsyncWhenBackButtonPressed { get; set; } = true;
        public long StartClickTime { get; set; }
        public bool ShowCustomNavigationBar { get; set; } = false;
        #endregion

        #region  properties use
        protected CustomizeXLoading LoadingControl { get { return this.lcForm; } }
        public PeldaVia.Class.clsCustomizeCTS CancelToken { get { return ctsForm; } }
        /// <summary>
        /// The editor is created and added to the layout only on first access, then reused on later
        /// reads. It starts hidden, follows MessageControlDirection for placement and is raised
        /// above the content.
        /// </summary>
        public CustomizeXThemeEditor ThemeEditor
        {
            get
            {
                if (teForm == null)
                {
                    teForm = new CustomizeXThemeEditor { IsVisible = false };
                    // teForm is already assigned at this point, so reading ThemeEditor inside its
                    // own getter returns the new instance instead of creating another.
                    ThemeEditor.ParentContainer = rlContent;
                    rlContent.Children.Add(ThemeEditor,
                    Constraint.Constant(0),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            switch (MessageControlDirection)
                            {
                                case EnmStandardControlDirection.Bottom:
                                    // For a bottom placement the top edge is the parent height
                                    // minus the editor height, so with a parent 800 high and an
                                    // editor 200 high the editor starts at 600.
                                    return Parent.Height - ThemeEditor.Height;
                                default:
                                    return 0;
                            }
                        }),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            return Parent.Width;
                        })
                        );
                 rlContent.RaiseChild(ThemeEditor);
                }
                return teForm;
            }
        }
        public InterMessageControl MessageControl { get { return this.msForm; } }
        public InterContainerControl MainLayout { get { return rlContent; } }
        public bool HaveSwipeEvent { get { return false; } }
        public bool HaveScreenOrientationChangedEvent { get { return ScreenOrientationChangedEvent != null; } }
        public bool HaveTouchOutSideEvent { get { return TouchOutSideEvent != null; } }
        /// <summary>
        /// Reads Xamarin's private hasAppeared field of Page through a ModLibPublic reflection
        /// helper, since the framework does not expose it publicly.
        /// </summary>
        public bool IsAppeared { get { return (bool)ModLibPublic.FntRetrievePrivateField(this, typeof(Page), "hasAppeared"); } }
        public bool HaveClickEvent { get { return ClickedEvent != null; } }
        /// <summary>
        /// The list is rebuilt on every read, so callers receive the views present at that moment,
        /// and it requires Content to be an InterContainerControl.
        /// </summary>
        public List<View> AllViews { get { SubRetrieveAllView(); return vAllView; } }
        /// <summary>
        /// The given view is wrapped in the relative layout rather than becoming the page content
        /// directly. The layout, not the view, is what the underlying ContentPage displays.
        /// </summary>
        public new View Content
        {
            get
            {
                return vValue;
            }

            set
            {

                if (value is Xamarin.Forms.Layout<View>)
                {
                    Xamarin.Forms.Layout<View> vCntentControl = (Xamarin.Forms.Layout<View>)value;
                } else if(value is CustomizeXScrollView){
                    Xamarin.Forms.Layout<View> vCntentControl = (Xamarin.Forms.Layout<View>)((CustomizeXScrollView)value).Content;
                }
                // Only the previous content view is removed, so the loading and message overlays
                // are added back to the layout on each assignment.
                if (vValue != null)
                {
                    rlContent.Children.Remove(vValue);
                }
                vValue = value;
                // The content fills the whole layout from the top-left corner, with width and
                // height tracking the parent.
                rlContent.Children.Add(value,
                    Constraint.Constant(0),
                    Constraint.Constant(0), 
                    Constraint.RelativeToParent((Parent)=>
                    {
                        return Parent.Width;
                    }),
                    Constraint.RelativeToParent((Parent)=>
                    {
                        return Parent.Height;
                    }));
                rlContent.Children.Add(LoadingControl,
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((Parent) =>
                        {
                            switch (LoadingControlDirection)
                            {
                                case EnmStandardControlDirection.Bottom:
                                    return Parent.Height - LoadingControl.Height;
                                default:
                                    return 0;
                            }
                        }),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            return Parent.Width;
                        })
                        );
                rlContent.Children.Add((View)MessageControl,
                    Constraint.Constant(0),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            switch (MessageControlDirection)
                            {
                                case EnmStandardControlDirection.Bottom:
                                    return Parent.Height - ((View)MessageControl).Height;
                                default:
                                    return 0;
                            }
                        }),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            return Parent.Width;
                        })
                        );
                // Raising the overlays after the content is added keeps them drawn above it, with
                // the message control on top of the loading overlay.
                rlContent.RaiseChild(LoadingControl);
                rlContent.RaiseChild((View)MessageControl);
                ((ContentPage)this).Content = rlContent;
            }
        }
        #endregion
        #region variable
        View vValue;           
        List<View> vAllView = new List<View>();

        /// <summary>
        /// Shared cancellation source for the page's work. The Disappearing handler cancels it, and
        /// SubReCreateCancelToken replaces a cancelled one.
        /// </summary>
        PeldaVia.Class.clsCustomizeCTS ctsForm = new PeldaVia.Class.clsCustomizeCTS();
        public enum EnmStandardControlDirection
        {
            Bottom,
            Up, Tab, Left
        }
        CustomizeXLoading lcForm = new CustomizeXLoading() { IsVisible = true };
        CustomizeXThemeEditor teForm;
        CustomizeXMessage msForm = new CustomizeXMessage() { IsVisible = true };
        /// <summary>
        /// Semi-transparent black layer placed under a dialog to cover the page while the dialog is
        /// open.
        /// </summary>
        CustomizeXPanel pnlBackDrop = new CustomizeXPanel() { BackgroundColor = Color.Black, Opacity = 0.7 };
        CustomizeXRelativeLayout rlContent = new CustomizeXRelativeLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BaseID = "pnlBig"
        };
        CustomizeXDialogContainer dlg;
        #endregion

        #region constructor
        public CustomizeXContentPage()
        {
            Disappearing += CustomizeXContentPage_Disappearing;
            // The page listens to its own ProgressChanged event, so SubRaiseProgressChanged always
            // has at least this handler and drives the loading overlay.
            ProgressChanged += CustomizeXContentPage_ProgressChanged;
            LayoutChanged += CustomizeXContentPage_LayoutChanged;
            PropertyChanged += CustomizeXContentPage_PropertyChanged;
            Appearing += CustomizeXContentPage_Appearing;
            Appeared += CustomizeXContentPage_Appeared;
            // Sets the text that a NavigationPage shows on the back button of pages pushed after
            // this one.
            NavigationPage.SetBackButtonTitle(this, "Back");
        }

        private void CustomizeXContentPage_Appeared(object sender, EventArgs e)
        {
        }

        private void CustomizeXContentPage_Appearing(object sender, EventArgs e)
        {
        }

        private void CustomizeXContentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion

        #region eventhandlers
        private void CustomizeXContentPage_Disappearing(object sender, EventArgs e)
        {
            try
            {

                // The token is cancelled only when it can be cancelled, is not already cancelled
                // and CancelTaskWhenDisappearing is true. Leaving the page therefore stops running
                // work by default.
                if (ctsForm.Token.CanBeCanceled == true)
                {
                    if (ctsForm.Token.IsCancellationRequested == false && CancelTaskWhenDisappearing == true)
                    {
                        ctsForm.Cancel();
                    }
                }
                if (MessageControl != null)
                {
                    if (((View)MessageControl).IsVisible == true)
                    {
                      ((View)MessageControl).IsVisible = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Progress is shown only for UserState values of type clsProgressState. InProgress true
        /// brings the overlay to the front and shows the text with the percentage, and false sends
        /// it behind and hides it.
        /// </summary>
        private void CustomizeXContentPage_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                if (e.UserState is clsProgressState)
                {
                    if (((clsProgressState)e.UserState).InProgress == true)
                    {
                        if (LoadingControl.Parent != null)
                        {
                            ((CustomizeXRelativeLayout)LoadingControl.Parent).RaiseChild(LoadingControl);
                        }
                        LoadingControl.IsVisible = true;
                        LoadingControl.LoadingPercent = e.ProgressPercentage;
                        // For a state text of "Saving" and 40 percent, the overlay reads "Saving"
                        // on one line and "40%" on the next.
                        LoadingControl.Text = ((clsProgressState)e.UserState).Text + "\n" + e.ProgressPercentage + "%";
                    }
                    else
                    {
                        if (LoadingControl.Parent != null)
                        {
                            ((CustomizeXRelativeLayout)LoadingControl.Parent).LowerChild(LoadingControl);
                        }
                        LoadingControl.IsVisible = false;
                    }
                }
            }
            catch (Exception EX)
            {
                throw EX;
            }
        }
        public void OnClicked(int intSameObject)
        {
            ClickedEvent?.Invoke(this, new ClickedEventArgs(intSameObject));
        }
        public virtual void OnAppeared()
        {
            if (AppearedEvent != null)
            {
                AppearedEvent(this, null);
            }
        }
        public virtual void OnAfterFocusWhenAppearing()
        {
            if (AfterFocusWhenAppearingEvent != null)
            {
                AfterFocusWhenAppearingEvent(this, null);
            }
        }
        /// <summary>
        /// The message is hidden on every appearance, but the loading overlay stays visible while
        /// the cancel token reports work still running. The token is renewed after the Appeared
        /// event, and the first control is focused only when the content is a container and
        /// FocusContolWhenAppering is true.
        /// </summary>
        protected override void OnAppearing()
        {
            ((View)MessageControl).IsVisible = false;
            if (CancelToken.IsRunning == false)
            {
                LoadingControl.IsVisible = false;
            }
            base.OnAppearing();
            OnAppeared();
            SubReCreateCancelToken();
            if (Content is InterContainerControl)
            {
                if (FocusContolWhenAppering == true)
                {
                    ModLibPublic.SubFocusFirstControl((InterContainerControl)this.Content);
                    OnAfterFocusWhenAppearing();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnDisappeared();
        }
        public virtual void OnDisappeared()
        {
            if (DisappearedEvent != null)
            {
                DisappearedEvent(this, null);
            }
        }
        public virtual void OnScannerEnter(String varText)
        {
            if (ScannerEnterEvent != null)
            {
                ScannerEnterEvent(this, new ScannerTextEventArgs(varText));
            }
        }
        public void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e)
        {
            if (ScreenOrientationChangedEvent != null)
            {
                ScreenOrientationChangedEvent(this, e);
            }
        }
        /// <summary>
        /// Any layout change redisplays a message that is flagged to appear, so it is placed again
        /// after size or orientation changes.
        /// </summary>
        private void CustomizeXContentPage_LayoutChanged(object sender, EventArgs e)
        {
            if (((CustomizeXMessage)MessageControl).MessageShouldAppear)
            {
                ((CustomizeXMessage)MessageControl).SubShowMessageBox();
            }
        }
        #endregion

        #region subroutines
        private void SubRetrieveAllView()
        {
            vAllView.Clear();
            ModLibPublic.SubRetrieveAllViewInner((InterContainerControl)this.Content, ref vAllView);
        }
        /// <summary>
        /// A new source is created only when none exists or the current one has been cancelled, so
        /// a live token and the work using it are kept.
        /// </summary>
        public void SubReCreateCancelToken()
        {
            if (ctsForm == null || ctsForm.IsCancellationRequested == true)
            {
                ctsForm = new clsCustomizeCTS();
            }
        }
        /// <summary>
        /// Wraps the percentage and state into ProgressChangedEventArgs, which reach
        /// CustomizeXContentPage_ProgressChanged through the page's own subscription.
        /// </summary>
        public void SubRaiseProgressChanged(clsProgressState cls, int i)
        {
            EventProgressChanged(this, new ProgressChangedEventArgs(i, cls));
        }
        /// <summary>
        /// Any open dialog is closed before the new one is built, so at most one dialog reference
        /// is held in dlg.
        /// </summary>
        public void SubShowDialog(View vDialog)
        {
            SubCloseDialog();
            dlg = new CustomizeXDialogContainer(vDialog, "Confirm?");
            SubShowDialogInner();
        }
        public void SubShowDialog(String varTitle, String varContentText,
            string varTrueButtonText = null,
            string varFalseButtonText = null,
            Action acTrue = null,
            Action acFalse = null,
            Action acIgnore = null
            )
        {
            SubCloseDialog();
            dlg = new CustomizeXDialogContainer(varTitle, varContentText, varTrueButtonText, varFalseButtonText, acTrue, acFalse, acIgnore);
            SubShowDialogInner();
        }
        private void SubShowDialogInner()
        {
            SubDisableMainScreen();
            // The dialog is centred from its measured size and given 80 percent of the device
            // width. For example, with a layout 400 wide and a dialog 320 wide, its left edge is
            // at (400 - 320) / 2 = 40.
            rlContent.Children.Add(dlg,
                        Constraint.RelativeToParent((Parent) =>
                        {
                            return (Parent.Width - dlg.Width) / 2;
                        }),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            return (Parent.Height - dlg.Height) / 2;
                        }),
                        Constraint.RelativeToParent((Parent) =>
                        {
                            return ModLibPublic.FntDeviceWidth() * 0.8;
                        }));
            // Forcing layout lets the centring constraints use the dialog's measured width and
            // height straight away.
            rlContent.ForceLayout();
            dlg.RaiseChild(dlg);

        }
        /// <summary>
        /// The backdrop is added before the dialog, so the dialog sits above it, and
        /// SubEnableMainScreen removes it again.
        /// </summary>
        private void SubDisableMainScreen()
        {
            rlContent.Children.Add(pnlBackDrop,
                           Constraint.Constant(0),
                            Constraint.Constant(0),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Width;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return parent.Height;
                            })
                           );

        }
        public void SubEnableMainScreen()
        {
            rlContent.Children.Remove(pnlBackDrop);
        }
        public void SubCloseDialog()
        {
            if (dlg != null){ dlg.SubCloseDialog(); }
        }
        public void OnTouchOutSide()
        {
            TouchOutSideEvent?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// The logout steps run only when the user confirms. They save the subscription through
        /// ModGenPub, drop the Login table and replace the main page with a navigation page rooted
        /// at the given login page.
        /// </summary>
        public void SubLogout(CustomizeXContentPage pgLogin)
        {
            try
            {
                SubShowDialog("Sure?", "Are you sure logout?",
                    "Yes",
                    "No",
                    () =>
                    {
                        ModGenPub.SubSaveGCMSubscription(this, true);
                        SQLiteDatabase.SubProcessData(EnmQueryType.DROPTABLE, "Login");
                        Application.Current.MainPage = new NavigationPage(pgLogin);
                    }
                    );
            }
            catch (Exception EX)
            {
                MessageControl.SubSetMessage("Warning", EX.Message, EnmMessageType.CloseButton, true);
            }
        }
        public void SubExiApp()
        {
            try
            {
                // Confirming calls ModLibPublic.SubExitApplication, and choosing No only closes
                // the dialog.
                SubShowDialog("Sure?", "Are you sure exit? please take note next time when you launch the app will auto login by exit.",
                    "Yes",
                    "No",
                    () =>
                    {
                        ModLibPublic.SubExitApplication();
                    }
                    );
            }
            catch (Exception EX)
            {
                MessageControl.SubSetMessage("Warning", EX.Message, EnmMessageType.CloseButton, true);
            }
        }
        /// <summary>
        /// Returning true stops the default back navigation. The page is popped later on the main
        /// thread, at once when no work is running, or after the user confirms cancelling running
        /// work, and not at all when PopAsyncWhenBackButtonPressed is false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (PopAsyncWhenBackButtonPressed == true)
                {
                    if (!CancelToken.IsRunning)
                    {
                        await this.Navigation.PopAsync();
                    }
                    else
                    {
                        if (CancelToken.IsRunning)
                        {
                            if (await this.DisplayAlert("Confirm?", "Process still in progress, are you sure cancel and leave the page?", "Yes", "No"))
                            {
                                await this.Navigation.PopAsync();
                            }
                        }
                    }
                }
            });
            return true;
        }
        #endregion

    }
}
