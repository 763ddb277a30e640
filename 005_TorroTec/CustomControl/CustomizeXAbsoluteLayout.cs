/*
 * A container that stores theme, tab index, ID, class and JSON table name for itself, and offers
 * lookup helpers over its Children. Most of these helpers also search into any child that
 * implements InterContainerControl, so one call on the outermost layout covers the whole nested
 * tree. Lookups by ID or database field name return the first hit in child order. Lookups by type,
 * class and focusability collect every match in pre-order, with a container's own match ahead of
 * its descendants. FntFindNextFocusableControl builds on FntFindFocusableControl, and the two
 * events are raised only through OnScreenOrientationChanged and OnParentSet.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using PeldaVia;
using PeldaVia.Public;
using static PeldaVia.Public.ModLibPublic;
using static PeldaVia.Public.ModLibVariable;
using TorroTec.Public;
using Interface = PeldaVia.Interface;

namespace TorroTec.CustomControl
{
    /// <summary>
    /// 自定義絕對位置元件類別，此元件可顯示任何子控制項。此控制項可精確的決定子控制項的位置。
    /// </summary>
    public class CustomizeXAbsoluteLayout : AbsoluteLayout, Interface.InterContainerControl, Interface.InterOrientationControl, Interface.InterBaseControl
    {
        /// <summary>
        /// Backing field for Theme; assigning it directly skips the ModGenPub.SubSetTheme call that
        /// the property setter makes.
        /// </summary>
        EnmThemeOption enmTheme;
        /// <summary>
        /// Only stored and returned by TabCutDown; nothing else in this class reads it.
        /// </summary>
        bool blnTabCutDown = false;

        /// <summary>
        /// 獲得或設定元素的主題。
        /// </summary>
        /// <value>元素的主題。</value>
        public EnmThemeOption Theme
        {
            get
            {
                return enmTheme;
            }
            set
            {
                enmTheme = value;
                // Runs after the field is assigned, so Theme already returns the new value during
                // this call. Assigning the same theme again still runs it.
                ModGenPub.SubSetTheme(this);
            }
        }
		/// <summary>
		/// Private delegates behind the two public events; the custom add/remove accessors route
		/// subscriptions here so the class can test them for null.
		/// </summary>
		event ScreenOrientationChangedEventHandler ScreenOrientationChangedEvent;
        event EventHandler ParentSetEvent;
		public event ScreenOrientationChangedEventHandler ScreenOrientationChanged
		{
			add
			{
				ScreenOrientationChangedEvent += value;
			}
			remove
			{
				ScreenOrientationChangedEvent -= value;
			}
		}
		public bool HaveScreenOrientationChangedEvent
		{
			get
			{
                // True once at least one handler is attached, so a caller can check for listeners
                // before calling OnScreenOrientationChanged.
                return ScreenOrientationChangedEvent != null;
			}
		}
        public event EventHandler ParentSet
        {
            add
            {
                ParentSetEvent += value;
            }
            remove
            {
                ParentSetEvent -= value;
            }
        }
        /// <summary>
        /// 引發螢幕旋轉變更時事件。並回呼控制項的事件一次。
        /// </summary>
        /// <param name="e">事件引數物件。</param>
		public void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e)
		{
            // Skips the call when no handler is subscribed, avoiding a NullReferenceException;
            // otherwise each subscribed handler runs once per call.
            if (ScreenOrientationChangedEvent != null)
            {
                ScreenOrientationChangedEvent(this, e);
            }
		}

        /// <summary>
        /// Starts at -1 until a caller assigns a tab index; the setter takes any int without
        /// checks.
        /// </summary>
        int intTabIndex = -1;
        /// <summary>
        /// 獲得或設定 Tab 索引。
        /// </summary>
        /// <value>Tab 索引。</value>
        public int TabIndex
        {
            get
            {
                return intTabIndex;
            }
            set
            {
                intTabIndex = value;
            }
        }
        /// <summary>
        /// Defaults to an empty string rather than null, so JsonPostDataTableName returns "" when
        /// it was never set.
        /// </summary>
        string varJsonPostDataTableName = "";
        /// <summary>
        /// 建構 CustomizeXAbsoluteLayout 類別的新例項，以用於表單容器時。
        /// </summary>
        public CustomizeXAbsoluteLayout()
        {
        }
        /// <summary>
        /// 獲得或設定元件是否要被縮小處理。
        /// </summary>
        /// <value>如果設為 true，則元件會被縮小處理。</value>
        public bool TabCutDown
        {
            get
            {
                return blnTabCutDown;
            }
            set
            {
                blnTabCutDown = value;
            }
        }
        /// <summary>
        /// 獲得或設定元素ID。
        /// </summary>
        /// <value>元素ID。</value>
        public string BaseID
        {
            get;
            set;
        }
        /// <summary>
        /// 獲得或設定元素的類別。
        /// </summary>
        /// <value>元素的類別。</value>
        public string BaseClass
        {
            get;
            set;
        }
        /// <summary>
        /// 獲得或設定 JSON POST 資料轉為 JSON 物件時使用的 Table 名稱。
        /// </summary>
        /// <value> JSON POST 資料轉為 JSON 物件時使用的 Table 名稱。</value>
        public string JsonPostDataTableName
        {
            get
            {
                return varJsonPostDataTableName;
            }
            set
            {
                varJsonPostDataTableName = value;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Raised after the base class has handled the Parent change, with null event args.
            if (ParentSetEvent != null)
            {
                ParentSetEvent(this, null);
            }
        }
        /// <summary>
        /// 尋找此容器內下一個元素物件。
        /// </summary>
        /// <returns>找到的元素物件。</returns>
        /// <param name="ctrl">要搜尋目標之物件。</param>
        /// <param name="blnVisibleOnly">是否僅要求可視元素。</param>
        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            // Scans only direct Children and never searches nested containers. The flag becomes
            // true once the loop passes ctrl, so the next child that passes the visibility filter
            // is returned.
            bool blnNextView = false;
            foreach (View i in Children)
            {
                // With ctrl null, the first qualifying child is returned. Example: children A,
                // hidden B, C; ctrl A; blnVisibleOnly true. A sets the flag, B is skipped as
                // hidden, and C is returned.
                if ((blnNextView || ctrl == null) && (!blnVisibleOnly || i.IsVisible))
                {
                    return i;
                }
                if (i == ctrl)
                {
                    blnNextView = true;
                }
            }
            // Reached when no qualifying child follows ctrl, or when ctrl is not among Children.
            return null;
        }
        /// <summary>
        /// 尋找是否有包含特定類別的物件。
        /// </summary>
        /// <returns>以陣列觀念清單返回找到的物件。</returns>
        /// <typeparam name="T">要搜尋的類別。</typeparam>
        public ObservableCollection<View> FntFindControl<T>()
        {
            ObservableCollection<View> obcCheck = new ObservableCollection<View>();
            foreach (View i in Children)
            {
                // A child that is a T and also a container is added first, and its nested matches
                // follow it.
                if (i is T)
                {
                    obcCheck.Add(i);
                }
                if (i is Interface.InterContainerControl)
                {
                    foreach (View v in (i as Interface.InterContainerControl).FntFindControl<T>())
                    {
                        obcCheck.Add(v);
                    }
                }
            }
            return obcCheck;
        }
        /// <summary>
        /// 尋找後端編碼系統自動生成的元件。
        /// </summary>
        /// <returns>找到的元素物件。</returns>
        /// <param name="varDatabaseFieldName">後端編碼系統自動生成的 ID。</param>
        public View FntFindMeteorControl(string varDatabaseFieldName)
        {
            View obj = null;
            foreach (View i in Children)
            {
                // Only fill controls and containers are examined. For a child that is both, a
                // field name that does not match falls through to the recursive search.
                if (i is Interface.InterFillControl || i is Interface.InterContainerControl)
                {
                    if (i is Interface.InterFillControl && (i as Interface.InterFillControl).DatabaseFieldName == varDatabaseFieldName)
                    {
                        obj = i;
                    }
                    else if (i is Interface.InterContainerControl)
                    {
                        // The recursive result replaces obj, and the check below returns on the
                        // first non-null result, so the earliest match in child order wins.
                        obj = (i as Interface.InterContainerControl).FntFindMeteorControl(varDatabaseFieldName);
                    }
                }
                if (obj != null)
                {
                    return obj;
                }
            }
            return obj;
        }
        /// <summary>
        /// 尋找此版面中具有指定 ID 的元素。
        /// </summary>
        /// <returns>找到的元素物件。</returns>
        /// <param name="varBaseID">要搜尋的元素ID。</param>
        public View FntFindControlByID(string varBaseID)
        {
            View obj = null;
            foreach (View i in Children)
            {
                // Exact, case-sensitive comparison. A direct match returns before this child's own
                // descendants are searched.
                if (i is Interface.InterBaseControl && (i as Interface.InterBaseControl).BaseID == varBaseID)
                {
                    return i;
                }
                if (i is Interface.InterContainerControl)
                {
                    obj = (i as Interface.InterContainerControl).FntFindControlByID(varBaseID);
                    if (obj != null)
                    {
                        return obj;
                    }
                }
            }
            return obj;
        }
        /// <summary>
        /// 尋找此容器中具有指定類別的元素。
        /// </summary>
        /// <returns>找到的元素集合。</returns>
        /// <param name="varBaseClass">要搜尋的類別。</param>
        public ObservableCollection<View> FntFindControlByClass(string varBaseClass)
        {
            ObservableCollection<View> obcCheck = new ObservableCollection<View>();
            foreach (View i in Children)
            {
                // The class name is wrapped in a whole-word regex. Example: BaseClass "btn
                // primary" matches varBaseClass "primary", while "primaryBtn" does not. Children
                // with a null BaseClass are skipped before the regex runs.
                if (i is Interface.InterBaseControl && (i as Interface.InterBaseControl).BaseClass != null && new Regex(@"(\b" + varBaseClass + @"\b)").Match((i as Interface.InterBaseControl).BaseClass).Success)
                {
                    obcCheck.Add(i);
                }
                if (i is Interface.InterContainerControl)
                {
                    foreach (View v in (i as Interface.InterContainerControl).FntFindControlByClass(varBaseClass))
                    {
                        obcCheck.Add(v);
                    }
                }
            }
            return obcCheck;
        }
        /// <summary>
        /// 尋找此容器中所有可焦點元素。
        /// </summary>
        /// <returns>找到的元素集合。</returns>
        public virtual ObservableCollection<View> FntFindFocusableControl()
        {
            ObservableCollection<View> obcCheck = new ObservableCollection<View>();
            foreach (View i in Children)
            {
                // Collects only enabled, visible CustomizeXTextBox children for which
                // FntHaveParentHide returns false; other direct children are not added here.
                if (i.IsEnabled && i.IsVisible && !FntHaveParentHide(i))
                {
                    if (i is CustomizeXTextBox)
                    {
                        obcCheck.Add(i);
                    }
                }
                // Containers are searched regardless of their own enabled or visible state.
                if (i is Interface.InterContainerControl)
                {
                    foreach (View v in (i as Interface.InterContainerControl).FntFindFocusableControl())
                    {
                        obcCheck.Add(v);
                    }
                }
            }
            return obcCheck;
        }
        /// <summary>
        /// 尋找此容器內下一個可焦點或可操作元素物件。
        /// </summary>
        /// <returns>找到的元素物件。</returns>
        /// <param name="vwTarget">要搜尋目標之物件。</param>
        public View FntFindNextFocusableControl(View vwTarget = null)
        {
            try
            {
                // The list is rebuilt on every call, so it reflects the current enabled and
                // visible states.
                ObservableCollection<View> obcAllClickableControl = FntFindFocusableControl();
                if (obcAllClickableControl.Count > 0)
                {
                    if (vwTarget == null)
                    {
                        return obcAllClickableControl[0];
                    }
                    else
                    {
                        // IndexOf gives -1 for a target not in the list, so index 0 (the first
                        // control) is returned. Example: list [A, B, C], target B gives index 2,
                        // returning C; target C gives index 3, which throws and is caught below.
                        return obcAllClickableControl[obcAllClickableControl.IndexOf(vwTarget) + 1];
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one from FntFindFocusableControl, yields null. Null is
                // also returned when the list is empty.
                return null;
            }
            return null;
        }
    }
}
