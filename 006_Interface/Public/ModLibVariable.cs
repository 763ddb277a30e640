/*
 * Holds the application-wide static state shared by the public helpers: the lazily created local
 * database, service addresses, login credentials and the JSON arrays loaded for the user, such as
 * access rights and reference controls. It also declares event-handler delegate types and the
 * enumerations used across the program, for example EnmQueryType, which selects the branch in
 * clsSQLiteDatabase.SubProcessData, and EnmThemeComponentsType, whose names build theme class
 * names in SubSetThemeVariable.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using PeldaVia.Interface;

namespace PeldaVia.Public
{
    public enum EnmChangeActionType
    {
        Confirm = 3
    }

    public static class ModLibVariable
    {
        #region State
        private static clsSQLiteDatabase clsDatabase;
        /// <summary>
        /// The first read builds the database from the platform's InterSQLite connection via
        /// DependencyService; assigning null makes the next read build a new one.
        /// </summary>
        public static clsSQLiteDatabase SQLiteDatabase
        {
            get
            {
                if (clsDatabase == null)
                {
                    clsDatabase = new clsSQLiteDatabase(DependencyService.Get<InterSQLite>().GetConnection());
                }
                return clsDatabase;
            }
            set
            {
                clsDatabase = value;
            }
        }
        public static string ServiceUrl { get; set; } = "";
        /// <summary>
        /// A read-only alias that always returns the current ServiceUrl.
        /// </summary>
        public static string varServiceUrl
        {
            get
            {
                return ServiceUrl;
            }
        }
        public static string GalrelioServiceUrl { get; set; } = "http://galrelio.example/";
        public static string charUserID { get; set; } = "";
        public static string charPassword { get; set; } = "";
        public static JArray UserInfo { get; set; }
        /// <summary>
        /// Rows with varKeys and blnHaveAR, read by FntCanAccessRight; while null, every right
        /// check fails.
        /// </summary>
        public static JArray UserAccessRight { get; set; }
        public static JArray Language { get; set; }
        public static JArray Services { get; set; }
        /// <summary>
        /// Rows with varKeys and varValue, read by FntRetrieveRefControlValue; while null, every
        /// lookup returns null.
        /// </summary>
        public static JArray RefControl { get; set; }
        public static bool IsAdmin { get; set; }
        #endregion

        #region Delegate
        public delegate void ScreenOrientationChangedEventHandler(object sender, ScreenOrientationChangedEventArgs e);
        public delegate void ProgressChangedEvenHandler(object sender, ProgressChangedEventArgs e);
        public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
        public delegate void OverScrollEventHandler(object sender, OverScrollEventArgs e);
        public delegate void BeforeSizeChangedEventHandler(object sender, BeforeSizeChangedEventArgs e);
        public delegate void TabPageChangedEvenHandler(object sender, TabPageChangedEventArgs e);
        public delegate void VisibleChangedEvenHandler(object sender, VisibleChangedEventArgs e);
        public delegate void ScannerTextEventHandler(object sender, ScannerTextEventArgs e);
        #endregion

        #region Enum
        public enum EnmCheckRecordExistColumn
        {
            varReg_Device_ID
        }

        public enum EnmDataGridSelectMethod
        {
            NoSelect, Single, Multi, Row, CellSelect, CtrlClick, Highlight, DevicesOnlyTab, Disable
        }

        public enum EnmLoginMethod
        {
            UserID, Email, ValidateLogin
        }

        public enum EnmMeasurement
        {
            Actual, Height
        }

        public enum EnmMessageShowType
        {
            None
        }

        /// <summary>Value = index of the message colour (ControlField, Primary, Info, Warning, Danger, Success).</summary>
        public enum EnmMessageType
        {
            /// <summary>
            /// Several names share one value, so Error and FatalError compare equal; when a value
            /// has several names, Enum.ToString does not define which name it returns.
            /// </summary>
            Standard = 0, Message = 0, MessageBoxOnly = 0, CloseButton = 0,
            Notification = 1, Alert = 1,
            Information = 2, InformationSave = 2,
            Warning = 3,
            Error = 4, ErrorShow = 4, FatalError = 4, msgError = 4,
            Success = 5, Saved = 5, Done = 5
        }

        public enum EnmObserverCollectionIndex
        {
            SaveData = 2
        }

        public enum EnmOffLineCondition
        {
            Equal, OrEqual
        }

        public enum EnmOnCompletedAction
        {
            Default, NextControl, SelectNextControl, COMMIT
        }

        public enum EnmOverScrollDirection
        {
            /// <summary>
            /// top is an alias of Top with the same value 1, not a fifth direction.
            /// </summary>
            None, Top, Bottom, Inside, top = Top
        }

        public enum EnmQueryType
        {
            /// <summary>
            /// QT_DELETE shares Delete's value 3, so the members after it continue at 4:
            /// BulkRetrieve 4, BulkDelete 5, DROPTABLE 6. Select and BulkRetrieve both take the
            /// plain select path in SubProcessData.
            /// </summary>
            Select, Insert, Insert_Query, Delete, QT_DELETE = Delete, BulkRetrieve, BulkDelete, DROPTABLE
        }

        public enum EnmRetrieveDataBehaviour
        {
            None, Normal, Standard, Online, OnlineFirst, OfflineOnly, Local, FromServer, NoCache, NoDialogBox, NonQuery, ClearContainerFirst,
            DatabaseToJsonArray, InsertOrUpdateByClass, RetrieveOnly, Save, Select2, SelectMethodAndParameter, ServiceLatestData, Single,
            Behaviour_PrimaryKey_IDOnly
        }

        public enum EnmScreenOrientation
        {
            Portrait, Landscape
        }

        public enum EnmSwipeDirection
        {
            Any, Up, Down, Left, Right
        }

        public enum EnmTabControlSwipeBehaviour
        {
            Default, None, Left, LeftRight, UpDown, LeftRightUpDown, LeftToRight_Tag, ByEndScroll, ShowBothHeaderAndFooter,
            /// <summary>
            /// The aliases add no values: Horizontal and LeftRight are both 3, Vertical, UpDown and
            /// UpDow are all 4, Both is 5.
            /// </summary>
            Horizontal = LeftRight, Vertical = UpDown, Both = LeftRightUpDown, UpDow = UpDown
        }

        public enum EnmThemeComponentsType
        {
            /// <summary>
            /// The numbers must match the intTCompTypeID of theme rows, and each name must be the
            /// suffix of a Meteor class: 1 maps to MeteorColor.
            /// </summary>
            Color = 1, FontSize = 2, Padding = 3, Spacing = 4
        }

        public enum EnmThemeOption
        {
            /// <summary>
            /// Values are implicit positions starting at Default = 0, so inserting or reordering
            /// members changes every later number that may be stored or compared.
            /// </summary>
            Default, Auto, Accent, Background, Bg_BlackLight, Black, BlackOnWhite, BoldLabel, Btn1, Button0, ButtonSearch, Button_Primary,
            Card_BlueText_White, ClickableBackground, Colour3, Colour4, ComboBox_CBX7, Confirm, ContentPageBackground, ControlBackground,
            ControlBlack, ControlBlue, ControlYellow, Danger, DangerButton, Dark, DataGridRowTitle, DataGridText, DataGridView_View,
            DataGridView_ViewContentPanel, DefaultButton, DefaultLabelL, DefaultLabelXL, DefaultXGridView, DefaultXPanelVM, Dialog,
            DialogContent, DialogTitle, DisCard, DisabledButton, Entry, FormDetailHeader, FormHeader, FormInput, FormSubHeader,
            General_MainContentPanel, Grid, H1, H2, H3, Header, HeaderLabel, Highlight, IconLight, Info, InfoButton, Inner, LR1T1B, Label,
            Label1Bold, Label2Small, LabelBold_Nine, LabelListingMain, LabelListingSub, LabelX6Black, Label_Table_Cell, Label_Table_Cell_Value,
            LargeButton, Layout_LAY2, Light, LightGreen, Link, LinkDanger, LinkSuccess, MButtonClose, MButtonForward, MENU_GROUP, MENU_HEADER,
            MENU_ITEM, MENU_ITEM_LAYOUT, MENU_ITEM_TEXT, MLabelFocus, MPanelOther, MTextBoxInput, MainBoarderNormalText, MainFormGroupPanel,
            MainFormSubForm, MainPanel, Menu, MenuButton, MenuIcon, NoBorder, NormalButton, Page, Panel1, PanelGrid, PanelGridCell, PanelPurple,
            PanelSearch, Panel_Header, Panel_Search, PlainText, Presenter_PRS26, Primary, PrimaryButton, PrimaryDark, PrimaryDarkLine,
            PrimaryLabel, PrimaryLine, PrimaryMenu, PrimaryMenuGroup, PrimaryMenuIcon, PrimaryOutlineButton, PrimaryRepeaterHeader,
            PrimaryRepeaterTitle, PrimarySearchPanel, Remove, RepeaterItem, S1, Safe, Save, SearchPanel, Secondary, SecondaryLine, SmallButton,
            SmallLabel, Solid, StandardGreen, StandardGroupBody, StandardGroupBodyField, StandardGroupBodyIcon, StandardGroupBodyLabel,
            StandardGroupLabel, StandardGroupLabelText, Subtitle, SuccessButton, Tab, TableRow, Title, TitleBar, Toolbar, TopBar, Transparent,
            TransparentWhite, Txt_Body1_Bold, Txt_Body1_Medium, ViewCell, Warning, WarningButton, White, WhiteOnYellow, WindowBackground,
            XBtnDanger, XBtnPrimary, XLblCaption, XLblMessage, custom05Second, plainLight
        }
        #endregion
    }
}
