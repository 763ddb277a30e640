/*
 * Declares the contracts shared by the custom Xamarin.Forms pages and controls: orientation and
 * swipe events, progress reporting, picture sizing, tab pages, text focus and SQLite connection
 * access. No logic lives here, so code can work with any control through these types instead of
 * its concrete class.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using PeldaVia.Public;
using PeldaVia.CustomObject;
using PeldaVia.Class;
using SQLite;

namespace PeldaVia.Interface
{
    public interface InterOrientationControl
    {
        event ModLibVariable.ScreenOrientationChangedEventHandler ScreenOrientationChanged;
        /// <summary>
        /// An event can't be read from outside its declaring type, so callers use this flag to ask
        /// whether any handler is attached.
        /// </summary>
        Boolean HaveScreenOrientationChangedEvent { get; }
        void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e);
    }
    public interface InterPage
    {
        List<View> AllViews { get;}
        Boolean IsAppeared { get;}
        /// <summary>
        /// These members share names and types with Xamarin.Forms members, such as
        /// ContentPage.Content and VisualElement.HeightRequest, so a derived class can meet the
        /// contract with what it already has.
        /// </summary>
        View Content { get; set; }
        InterContainerControl MainLayout { get; }
        void SubShowDialog(View vDialog);
        /// <summary>
        /// Defaults given here apply only when the call goes through an InterPage reference.
        /// </summary>
        void SubShowDialog(String varTitle, String varContentText, String varTrueButtonText = null, String varFalseButtonText = null, Action acTrue = null, Action acFalse = null, Action acIgnore = null);
        InterMessageControl MessageControl {
            get;
        }
    }
    public interface InterPanel
    {
        Double Spacing { get; set; }
    }
    public interface InterPictureBox
    {
        Double HeightRequest { get; set; }
        Double WidthRequest { get; set; }
        Boolean ReSize { get; set; }
        Boolean CacheEnabled { get; set; }
        Size UriImageOriginialSize { get; set; }
        ModLibVariable.EnmMeasurement ResizeMeasurement { get; set; }
        Double OverrideResizeMeasurement { get; set; }


        CustomizeXHttpClient SizeRequestClient { get; }
    }
    public interface InterProgressControl
    {
        event ModLibVariable.ProgressChangedEvenHandler ProgressChanged;
        void SubRaiseProgressChanged(clsProgressState cls, Int32 i);
    }
    public interface InterSQLite
    {
        SQLiteConnection GetConnection();
    }
    public interface InterSwipeControl
    {
        event EventHandler SwipeDown;
        event EventHandler SwipeUp;
        event EventHandler SwipeLeft;
        event EventHandler SwipeRight;

        Int32 SwipeLeftRightDistance { get; set; }
        Int32 SwipeUpDowntDistance { get; set; }
        void OnSwipeUp();
        void OnSwipeDown();
        void OnSwipeLeft();
        void OnSwipeRight();
        Boolean FntCheckSwipeEvent(ModLibVariable.EnmSwipeDirection enm);
        Boolean HaveSwipeEvent{get;}
        /// <summary>
        /// The start time and start point stay on the control between touch-down and touch-up, so
        /// the later call can work out the swipe.
        /// </summary>
        Int64 StartSwipeTime { get; set; }
        Point PointStart{ get; set; }
    }
    public interface InterTabControl
    {
        Rectangle HeaderBounds { get; }
    }
    public interface InterTabPagesCollection
    {
        ModLibVariable.EnmTabControlSwipeBehaviour SwipeBehaviour { get; }
        View View { get; }
        String Title { get; }
        InterButton TabHeaderButton { get; }
    }
    public interface InterTextBox
    {
        Boolean Focus();
    }
}
