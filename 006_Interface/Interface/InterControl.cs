/*
 * Contracts that the custom controls and platform code implement. ModLibPublic relies on several
 * of them: fill controls supply the field name and value that are posted or matched offline,
 * containers name the posted table for their subtree, listings supply row JSON, and the message
 * control shows warnings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using PeldaVia.Public;

namespace PeldaVia.Interface
{
    public interface InterBaseControl
    {
        string BaseID { get; set; }
        string BaseClass { get; set; }
        ModLibVariable.EnmThemeOption Theme { get; set; }
    }

    public interface InterFillControl
    {
        bool IsEnabled { get; set; }
        bool Focus();
        /// <summary>
        /// Key of the control's value in the posted row; an empty name keeps the control out of the
        /// request.
        /// </summary>
        string DatabaseFieldName { get; set; }
        /// <summary>
        /// Converted with FntToToken when posted, and compared through ToString when filtering
        /// cached rows offline.
        /// </summary>
        object FillControlValue { get; set; }
        bool TabSkip { get; }
        /// <summary>
        /// Only controls with IsSQLiteField true, an OffLineDatabaseFieldName and a non-empty value
        /// filter cached rows; the value must appear in that field of a row.
        /// </summary>
        bool IsSQLiteField { get; }
        string OffLineDatabaseFieldName { get; }
    }

    public interface InterContainerControl
    {
        IList<View> Children { get; }
        /// <summary>
        /// Table that this container's fill controls and descendants post into, unless a deeper
        /// container names another.
        /// </summary>
        string JsonPostDataTableName { get; set; }
        View FntFindNextControl(View ctrl, bool blnVisibleOnly = false);
        ObservableCollection<View> FntFindControl<T>();
        View FntFindMeteorControl(string varDatabaseFieldName);
        View FntFindControlByID(string varBaseID);
        ObservableCollection<View> FntFindControlByClass(string varBaseClass);
        ObservableCollection<View> FntFindFocusableControl();
        View FntFindNextFocusableControl(View vwTarget = null);
    }

    public interface InterMessageControl
    {
        /// <summary>
        /// The listing page and FntGeneralRetrieveData pass warnings here.
        /// </summary>
        void SubSetMessage(string varSubject, string varMessage, ModLibVariable.EnmMessageType enmMsgType, bool blnScrollToControl = false);
        void SubCloseMessage();
    }

    public interface InterFontControl
    {
        Color TextColor { get; set; }
        double FontSize { get; set; }
    }

    public interface InterClickControl
    {
        event ModLibVariable.ClickedEventHandler Clicked;
        event EventHandler TouchOutSide;
        bool HaveClickEvent { get; }
        bool HaveTouchOutSideEvent { get; }
        Point PointStart { get; set; }
        long StartClickTime { get; set; }
        void OnClicked(int intSameObject);
        void OnTouchOutSide();
    }

    /// <summary>Implemented by the platform renderers of the controls with custom touch events.</summary>
    public interface InterCustomEventControl
    {
        void OnCustomEventAdded();
    }

    public interface InterButton
    {
    }

    public interface InterComboBox : InterBaseControl
    {
    }

    public interface InterListing
    {
        /// <summary>
        /// Rows that FntPostTables posts, each deep-cloned; null posts nothing.
        /// </summary>
        JArray ItemSourceJSon { get; set; }
        void SubUpdateItem(int intCheckNo, bool blnUpdateViewCellControl, params View[] arrControl);
    }

    public interface InterDialogContainer
    {
    }

    public interface InterMasterDetailPage
    {
    }

    /// <summary>
    /// Implemented on Android by clsDeviceDroid.
    /// </summary>
    public interface InterDevice
    {
        void SetStatusBarColor(Color c);
        string GetOSVersion();
        bool ApplicationInstalled(string varApp);
    }
}
