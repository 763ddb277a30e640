/*
 * Holds app-wide settings as static properties: push-notification identifiers, two event-argument
 * classes for the data grid, and nested classes of default colors, font sizes, spacing and
 * padding. Every static property has a public setter, so any code can replace a value at run time,
 * and reads made afterwards see the new value. The event-argument classes only keep what their
 * constructors receive and expose it read-only.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TorroTec.CustomControl;
namespace TorroTec.Public
{
    public static class ModGenVariable
    {
        /// <summary>
        /// Null until assigned, since it has no initializer.
        /// </summary>
        public static string CurrentGCMDeviceToken { get; set; }

        public static string GCMSenderID { get; set; } = "YOUR_GCM_SENDER_ID";

        /// <summary>
        /// 資料網格元件項目被選取時事件所用的事件引數。
        /// </summary>
        public class DataGridItemSelectEventArgs : EventArgs
        {
            /// <summary>
            /// Keeps the caller's list reference rather than a copy, so later changes the caller
            /// makes to that list show through SelectedLayoutRange.
            /// </summary>
            List<int> intSelected;
            CustomizeXGridViewLayout lySelected;

            /// <summary>
            /// 取得使用者選取元素索引範圍。
            /// </summary>
            /// <value>使用者選取元素索引範圍。</value>
            public List<int> SelectedLayoutRange
            {
                get
                {
                    return intSelected;
                }
            }

            /// <summary>
            /// 取得使用者選取元素載入。
            /// </summary>
            /// <value>使用者選取元素載入。</value>
            public CustomizeXGridViewLayout SelectedLayout
            {
                get
                {
                    return lySelected;
                }
            }

            /// <summary>
            /// 初始化資料網格元件項目被選取時事件所用的事件引數物件。
            /// </summary>
            /// <param name="intSelected">使用者選取元素索引範圍。</param>
            /// <param name="lySelected">使用者選取元素載入。</param>
            public DataGridItemSelectEventArgs(List<int> intSelected, CustomizeXGridViewLayout lySelected)
            {
                // Both values are stored as given, null included; no getter here checks or
                // replaces them.
                this.intSelected = intSelected;
                this.lySelected = lySelected;
            }
        }

        /// <summary>
        /// 資料網格元件項目內容更新時所用的事件引數。
        /// </summary>
        public class DataGridItemUpdatedEventArgs : EventArgs
        {
            /// <summary>
            /// Set only by the constructor, so SelectedLayout cannot change after the arguments are
            /// built.
            /// </summary>
            CustomizeXGridViewLayout lySelected;
            /// <summary>
            /// 更新所在元素索引。
            /// </summary>
            /// <returns>更新所在元素索引。</returns>
            public int UpdateIndex
            {
                // The -1 initializer is overwritten by the only constructor, so -1 appears only
                // when a caller passes it.
                get; private set;
            } = -1;
            /// <summary>
            /// 取得更新內容元素載入。
            /// </summary>
            /// <value>更新內容元素載入。</value>
            public CustomizeXGridViewLayout SelectedLayout
            {
                get
                {
                    return lySelected;
                }
            }
            /// <summary>
            /// 取得更新後 JObject。
            /// </summary>
            /// <value>更新後 JObject。</value>
            public JObject UpdateJObject
            {
                get; private set;
            }
            /// <summary>
            /// 更新所在元素控制項。
            /// </summary>
            /// <returns>更新所在元素控制項。</returns>
            public View[] UpdateControl
            {
                get; private set;
            }
            /// <summary>
            /// 單一欄位更新所在欄位名稱。
            /// </summary>
            /// <returns>單一欄位更新所在欄位名稱。</returns>
            public string SingleUpdateColumnName
            {
                // Replaced by the constructor argument, which may be null, so readers cannot rely
                // on the empty-string default.
                get; private set;
            } = "";

            /// <summary>
            /// 初始化資料網格元件項目內容更新時所用的事件引數物件。
            /// </summary>
            /// <param name="intUpdatedIndex">項目被更新時之元素索引。</param>
            /// <param name="lySelected">項目被更新時之元素。</param>
            /// <param name="jobj">被更新之 JObject。</param>
            /// <param name="varSingleUpdateColumnName">此項更新僅為單一欄位時，此項為更新的欄位名稱。</param>
            /// <param name="arrControl">項目被更新時之控制項。</param>
            public DataGridItemUpdatedEventArgs(int intUpdatedIndex, CustomizeXGridViewLayout lySelected, JObject jobj, string varSingleUpdateColumnName, params View[] arrControl)
            {
                UpdateIndex = intUpdatedIndex;
                this.lySelected = lySelected;
                UpdateJObject = jobj;
                // Because of params, a call with no trailing controls stores an empty array rather
                // than null; passing an explicit null array stores null.
                UpdateControl = arrControl;
                SingleUpdateColumnName = varSingleUpdateColumnName;
            }
        }

        /// <summary>
        /// Each Color.FromHex string below is parsed once, during the type's static initialization,
        /// before the first property read.
        /// </summary>
        public static class MeteorColor
        {
            //Main Colors
            public static Color Default { get; set; } = Color.FromHex("#E0E0E0");
            /// <summary>
            /// Accent and PrimaryLight start from the same hex string, as do Separator and
            /// PrimaryFade. They are separate properties, so reassigning one leaves the other
            /// unchanged.
            /// </summary>
            public static Color Accent { get; set; } = Color.FromHex("#4DD0E1");
            public static Color Separator { get; set; } = Color.FromHex("#E0F7FA");
            public static Color WindowBackground { get; set; } = Color.FromHex("#F5F5F5");
            public static Color White { get; set; } = Color.FromHex("#FFFFFF");
            //Theamatic Colors
            public static Color Primary { get; set; } = Color.FromHex("#00BCD4");
            public static Color PrimaryLight { get; set; } = Color.FromHex("#4DD0E1");
            public static Color PrimaryDark { get; set; } = Color.FromHex("#0097A7");
            public static Color PrimaryFade { get; set; } = Color.FromHex("#E0F7FA");
            public static Color Warning { get; set; } = Color.FromHex("#EC971F");
            public static Color Info { get; set; } = Color.FromHex("#5BC0DE");
            public static Color Success { get; set; } = Color.FromHex("#449D44");
            public static Color Danger { get; set; } = Color.FromHex("#C9302C");
            public static Color Disabled { get; set; } = Color.FromHex("#DFDFDF");
            //Text Colors
            public static Color DefaultText { get; set; } = Color.FromHex("#212121");
            public static Color PrimaryText { get; set; } = Color.FromHex("#FFFFFF");
            public static Color WarningText { get; set; } = Color.FromHex("#FFFFFF");
            public static Color InfoText { get; set; } = Color.FromHex("#FFFFFF");
            public static Color SuccessText { get; set; } = Color.FromHex("#FFFFFF");
            public static Color DangerText { get; set; } = Color.FromHex("#FFFFFF");
            public static Color DisabledText { get; set; } = Color.FromHex("#A5A5A5");
            //Element color
            public static Color Title { get; set; } = Color.FromHex("#212121");
            public static Color Subtitle { get; set; } = Color.FromHex("#757575");
            public static Color Control { get; set; } = Color.FromHex("#212121");
            public static Color ControlField { get; set; } = Color.FromHex("#424242");
        }

        public static class MeteorFontSize
        {
            /// <summary>
            /// Sizes are doubles in Xamarin.Forms device-independent units. Primary and Large both
            /// start at 18, and several entries start at 14, yet each is an independent property.
            /// </summary>
            public static double Primary { get; set; } = 18;
            public static double Title { get; set; } = 16;
            public static double Subtitle { get; set; } = 14;
            public static double GroupTitle { get; set; } = 14;
            public static double Control { get; set; } = 14;
            public static double Small { get; set; } = 10;
            public static double Normal { get; set; } = 14;
            public static double Large { get; set; } = 18;

            /// <summary>
            /// Icon sizes are kept apart from the text sizes, so changing the text sizes leaves
            /// icons at 20.
            /// </summary>
            public static double MenuIcons { get; set; } = 20;
            public static double ControlIcons { get; set; } = 20;
        }

        public static class MeteorSpacing
        {
            /// <summary>
            /// Five of these eight spacing values start at zero; only MenuItems, GroupBody and
            /// SearchPanel begin non-zero.
            /// </summary>
            public static double Page { get; set; } = 0;
            public static double MenuGroup { get; set; } = 0;
            public static double MenuItems { get; set; } = 30;
            public static double RepeaterHeader { get; set; } = 0;
            public static double RepeaterItems { get; set; } = 0;
            public static double GroupTitle { get; set; } = 0;
            public static double GroupBody { get; set; } = 10;
            public static double SearchPanel { get; set; } = 5;
        }

        public static class MeteorPadding
        {
            /// <summary>
            /// Thickness(0) sets all four sides to zero.
            /// </summary>
            public static Thickness Page { get; set; } = new Thickness(0);
            /// <summary>
            /// The two-argument Thickness constructor takes horizontal then vertical values, so
            /// (15, 5) means 15 on the left and right and 5 on the top and bottom.
            /// </summary>
            public static Thickness GroupTitle { get; set; } = new Thickness(15, 5);
            public static Thickness GroupBody { get; set; } = new Thickness(15, 15);
            public static Thickness MenuGroup { get; set; } = new Thickness(15, 10);
            /// <summary>
            /// With the same ordering, (25, 14) gives 25 on the left and right and 14 on the top
            /// and bottom.
            /// </summary>
            public static Thickness MenuItems { get; set; } = new Thickness(25, 14);
            public static Thickness RepeaterHeader { get; set; } = new Thickness(15, 5);
            public static Thickness RepeaterItems { get; set; } = new Thickness(15, 10);
            public static Thickness SearchPanel { get; set; } = new Thickness(15, 5);
        }
    }
}
