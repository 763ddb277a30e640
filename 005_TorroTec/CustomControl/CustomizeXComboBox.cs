/*
 * Wraps a Xamarin.Forms Picker as a combo box that can be filled either with plain strings or from
 * a JSON array, where each row supplies a display text under DisplayMember and a stored value
 * under ValueMember. Assigning ItemSourceJSon rebuilds the visible items and selects a default
 * row, and FillControlValue reads or sets the selection by stored value, falling back to the plain
 * item text when no JSON source was assigned. Every selection change calls
 * ModLibPublic.SubUpdateRepeaterJsonData. Finishing a selection through OnItemSelectCompleted
 * moves focus to the next control through ModLibPublic.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;
using TorroTec.Public;
using PeldaVia.Public;
using PeldaVia.Interface;
using System.ComponentModel;
namespace TorroTec.CustomControl
{
    public class CustomizeXComboBox : Picker, InterFillControl, InterComboBox
    {

        #region properties implements
        public ModLibVariable.EnmThemeOption Theme
        {
            get { return enmTheme; }
            // The theme is applied as soon as it is assigned, so the field is stored first for
            // SubSetTheme to read.
            set
            {
                enmTheme = value;
                ModGenPub.SubSetTheme(this);
            }
        }
        ModLibVariable.EnmThemeOption enmTheme;
        public ModLibVariable.EnmOffLineCondition OffLineCondition { get; set; }
        public string OffLineDatabaseFieldName { get; set; } = "";
        public bool IsSQLiteField { get; set; } = true;
        public String BaseID { get; set; }
        public String BaseClass { get; set; }
        #endregion

        #region properties use
        public new System.Collections.Generic.IList<String> Items { get { return base.Items; } }
        public virtual float TextSize { get { return this.intTextSize; } set { this.intTextSize = value; } }
        public virtual TextAlignment HorizontalTextAlignment { get; set; }
        public virtual float DropDownTextSize { get { return this.intDropDownTextSize; } set { this.intDropDownTextSize = value; } }
        [System.ComponentModel.DefaultValue(0)]
        public int FillControlSeat { get { return this.intFillControlSeat; } set { this.intFillControlSeat = value; } }
        /// <summary>
        /// Getter and setter both work against the JSON ValueMember column when ItemSourceJSon is
        /// set, and against the item text otherwise.
        /// </summary>
        public object FillControlValue
        {
            get { return FntRetrieveFillControlValue(); }
            set
            {
                // A null value leaves the selection unchanged, while a value that matches no row
                // selects index 0 because FntRetrieveValueIndex falls back to 0.
                if (value != null)
                {
                    SelectedIndex = FntRetrieveValueIndex(value);
                }
            }
        }
        public string DisplayMember { get { return this.varDisplayMember; } set { this.varDisplayMember = value; } }
        public string ValueMember { get { return this.varValueMember; } set { this.varValueMember = value; } }
        public String DatabaseFieldName
        {
            get { return this.varDatabaseFieldName; }
            set { this.varDatabaseFieldName = value; }
        }
        String varDatabaseFieldName = "";
        /// <summary>
        /// Default JSON keys read from each row when DisplayMember or ValueMember are not
        /// overridden; change them before assigning ItemSourceJSon, since the display text is
        /// copied at that point.
        /// </summary>
        String varDisplayMember = "strDisplayMember";
        String varValueMember = "lngValueMember";
        public Boolean IsFillingJSon { get { return this.blnIsFillingJSon; } }
        public JArray ItemSourceJSon
        {
            get { return this.JArrSource; }
            set
            {
                // The flag stays true while items are rebuilt and the default is selected, so
                // handlers fired by SelectedIndexChanged during the fill can check IsFillingJSon.
                blnIsFillingJSon = true;
                JArrSource = value;
                base.Items.Clear();
                // If no row has blnIsDefault set to true, the first row is selected; if several
                // do, the last one wins. For example, with three rows where only the second has
                // blnIsDefault true, SelectedIndex becomes 1.
                int intDefaultIndex = 0;
                for (int i = 0; i <= JArrSource.Count - 1; i++)
                {
                    base.Items.Add((string)JArrSource[i][DisplayMember]);
                    if (JArrSource[i]["blnIsDefault"] != null)
                    {
                        if ((Boolean)JArrSource[i]["blnIsDefault"])
                        {
                            intDefaultIndex = i;
                        }
                    }
                }
                // An empty array leaves the selection as it was after clearing the items.
                if (JArrSource.Count > 0)
                {
                    SelectedIndex = intDefaultIndex;
                }
                blnIsFillingJSon = false;
            }
        }
        public bool TabSkip
        {
            get { return this.blnTabSkip; }
            set => this.blnTabSkip = value;
        }
        public bool TabStop
        {
            get => this.blnTabStop;
            set => this.blnTabStop = value;
        }
        public int TabIndex
        {
            get => this.intTabIndex;
            set => this.intTabIndex = value;
        }
        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction { get { return this.enmInvokeCompletedAction; } set { this.enmInvokeCompletedAction = value; } }
        ModLibVariable.EnmOnCompletedAction enmInvokeCompletedAction = ModLibVariable.EnmOnCompletedAction.COMMIT;
        int intTabIndex = -1;
        #endregion

        #region event implements
        public event EventHandler AndroidFocus { add { EventAndroidFocus += value; } remove { EventAndroidFocus -= value; } }
        public event EventHandler ItemSelectCompleted { add { EventItemSelectCompleted += value; } remove { EventItemSelectCompleted -= value; } }
        #endregion

        #region event use
        event EventHandler EventAndroidFocus;
        event EventHandler EventItemSelectCompleted;
        #endregion

        #region variable use
        float intTextSize = 18;
        float intDropDownTextSize = 18;
        JArray JArrSource;
        bool blnTabSkip;
        bool blnTabStop;
        INotifyCollectionChanged nccItems;
        int intFillControlSeat = 0;
        bool blnIsFillingJSon = false;
        #endregion

        #region constructor
        public CustomizeXComboBox()
        {
            // The item collection is watched so that any add, remove or clear raises a
            // PropertyChanged named "ItemsChanged", which plain Picker item changes would not
            // otherwise report.
            PropertyChanged += CustomizeXComboBox_PropertyChanged;
            nccItems = base.Items as INotifyCollectionChanged;
            nccItems.CollectionChanged += NccItems_CollectionChanged;
            this.SelectedIndexChanged += CustomizeXComboBox_SelectedIndexChanged;
            // The control subscribes to its own completion event, so every completed selection
            // also advances focus to the next control.
            this.ItemSelectCompleted += CustomizeXComboBox_ItemSelectCompleted;
            this.Unfocused += CustomizeXComboBox_Unfocused;
        }
        #endregion

        #region event handlers private

        private void CustomizeXComboBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        private void CustomizeXComboBox_Unfocused(object sender, FocusEventArgs e)
        {
        }
        #endregion

        #region events handlers
        public void SubClearControl()
        {
            // Clearing selects the first item rather than leaving no selection.
            SelectedIndex = 0;
        }
        public void SubSelectNextControl()
        {
            ModLibPublic.SubSelectNextControlInvoke(this);
        }
        private void CustomizeXComboBox_ItemSelectCompleted(object sender, EventArgs e)
        {
            SubSelectNextControl();
        }
        private void CustomizeXComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ModLibPublic.SubUpdateRepeaterJsonData(this);
        }
        private void NccItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("ItemsChanged");
        }
        public void OnItemSelectCompleted(int intSelectedIndex = -1)
        {
            // Passing -1, the default, keeps the current selection and only raises the completion
            // event.
            if (intSelectedIndex != -1) { this.SelectedIndex = intSelectedIndex; }
            if (EventItemSelectCompleted != null)
            {
                EventItemSelectCompleted(this, null);
            }
        }
        #endregion

        #region subroutines
        public void SubFocusAndPopUp()
        {
            Focus();
        }
        /// <summary>
        /// Returns the named column of the selected JSON row as a string, so it needs
        /// ItemSourceJSon to be set and a row to be selected.
        /// </summary>
        public string SelectedItem(string varColNm)
        {
            return Convert.ToString(((JValue)JArrSource[SelectedIndex][varColNm]).Value);
        }
        public void SelectedIndexByColumnName(string varColNm, object objValue)
        {
            if (JArrSource != null)
            {
                // The loop does not stop at the first match, so when several rows hold the same
                // value the last matching row is selected, and no match leaves the selection
                // unchanged.
                for (int i = 0; i <= JArrSource.Count - 1; i++)
                {
                    if (JArrSource[i][varColNm].Equals(Newtonsoft.Json.Linq.JToken.FromObject(objValue)))
                    {
                        SelectedIndex = i;
                    }
                }
            }
        }
        #endregion

        #region subroutine  override
        /// <summary>
        /// Raises AndroidFocus before the platform focus call. Because this hides rather than
        /// overrides the base method, callers holding the control as a plain Picker or
        /// VisualElement skip the event.
        /// </summary>
        public new bool Focus()
        {
            if (EventAndroidFocus != null)
            {
                EventAndroidFocus(this, new EventArgs());
            }
            return base.Focus();
        }
        #endregion

        #region function
        private Object FntRetrieveFillControlValue()
        {
            if (JArrSource == null)
            {
                // Without a JSON source the selected item text is returned, or null when nothing
                // is selected or the list is empty.
                if (SelectedIndex >= 0 && Items.Count > 0)
                {
                    return Items[SelectedIndex];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (SelectedIndex >= 0)
                {
                    return ((JValue)JArrSource[SelectedIndex][ValueMember]).Value;
                }
                else
                {
                    // With a JSON source and no selection, the string "-1" is returned rather than
                    // null.
                    return "-1";
                }
            }
        }
        private int FntRetrieveValueIndex(object objValue)
        {
            if (JArrSource == null)
            {
                for (int i = 0; i <= Items.Count - 1; i++)
                {
                    // Plain items are matched by the string form of the value, so the integer 3
                    // matches an item whose text is "3".
                    if (Items[i] == objValue.ToString())
                    {
                        return i;
                    }
                }
                return 0;
            }
            else
            {
                for (int i = 0; i <= JArrSource.Count - 1; i++)
                {
                    if (JArrSource[i][ValueMember] != null)
                    {
                        // JSON rows are matched by JToken equality against the value converted
                        // with JToken.FromObject, and rows that lack the ValueMember key are
                        // skipped.
                        if (JArrSource[i][ValueMember].Equals(JToken.FromObject(objValue)))
                        {
                            return i;
                        }
                    }
                }
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// The interface property is implemented explicitly and forwards directly to the Picker's
        /// own IsEnabled.
        /// </summary>
        bool InterFillControl.IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }

            set
            {
                base.IsEnabled = value;
            }
        }
    }
}
