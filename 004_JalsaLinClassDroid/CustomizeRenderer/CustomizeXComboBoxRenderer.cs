/*
 * Android renderer that shows the Forms combo box as a dialog-mode Spinner, fed by an ArrayAdapter
 * over the element's items. Selection flows both ways. The spinner's ItemSelected writes
 * SelectedIndex to the element, and the element's SelectedIndexChanged moves the spinner when the
 * two differ. The spinner subclass reports each SetSelection to the combo box through
 * OnItemSelectCompleted. It skips the report while IsInitial is set during construction or while
 * the combo box is filling from JSON. An AndroidFocus event from the element opens the dialog by
 * simulating a click.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using TorroTec.CustomControl;
using System.Collections.Generic;
using Android.Views;
using Android.Content;
using System.ComponentModel;
using Android.Graphics.Drawables;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{

    //--------Custom Renderer
    internal class CustomizeXComboBoxRenderer : ViewRenderer<CustomizeXComboBox, Spinner>
    {

        /// <summary>
        /// Stays false until the first ItemSelected, which only applies the text size and leaves
        /// the selection alone.
        /// </summary>
        bool initialized;

        CustomizeXAndroidSpinner picker;
        CustomizeXSpinnerAdapter adapPicker;
        EventHandler evtPickerSelection;

        //先頭を除外が邪魔な時は-1にしておく
        static int selectedIndex = -1;

        //プロパティー変更
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            base.OnElementPropertyChanged(sender, e);

            //プロパティー変更
            if (e.PropertyName == "ItemsChanged")
            {

                //--差分のみ更新
                // SetNativeControlではForm側に影響が出てしまうため、アイテム数の差分だけ更新
                if (Element.Items.Count > adapPicker.Count)
                {
                    // A larger item count is treated as an append. For example, with 3 in the
                    // adapter and 5 in the element, items 3 and 4 are added.
                    for (int i = adapPicker.Count; i < Element.Items.Count; i++)
                    {
                        adapPicker.Add(Element.Items[i]);
                    }
                }
                //--中身が同じでも更新
                else
                {

                    //追加分挿入
                    adapPicker.Clear();
                    // An equal or smaller count rebuilds the adapter from the element's items,
                    // because counts alone cannot show which items were removed or replaced.
                    foreach (string item in Element.Items) { adapPicker.Add(item); }

                }

            }

        }

        //デストラクタ
        protected override void Dispose(bool disposing)
        {

            // Unsubscribes the three handlers attached in OnElementChanged, including the stored
            // anonymous delegate, so the element no longer calls into this renderer.
            if (disposing && Element != null)
            {
                Element.AndroidFocus -= Element_AndroidFocus;
                Element.SelectedIndexChanged -= Element_SelectedIndexChanged;
                Element.SelectedIndexChanged -= evtPickerSelection;
            }

            base.Dispose(disposing);

        }

        //Element Control Change Event
        protected override void OnElementChanged(ElementChangedEventArgs<CustomizeXComboBox> e)
        {

            try
            {

                base.OnElementChanged(e);

                // The spinner is built only on first attach, when there is no old element and no
                // control yet.
                if (e.OldElement == null && Control == null)
                {

                    //イベントの割り当て
                    Element.SelectedIndexChanged += Element_SelectedIndexChanged;
                    // The element's current index is recorded before the spinner exists, so the
                    // first SetSelection below starts from it.
                    selectedIndex = Element.SelectedIndex;

                    //Spinnerの職制は通常のPickerと同様
                    picker = new CustomizeXAndroidSpinner(this.Element, Xamarin.Forms.Forms.Context, SpinnerMode.Dialog);

                    //Adapterの割り当て
                    adapPicker = new CustomizeXSpinnerAdapter(Forms.Context, Android.Resource.Layout.SimpleSpinnerItem, Element.Items, Element);
                    picker.Adapter = adapPicker;

                    //Listen for selection event
                    picker.Focusable = true;
                    // IsInitial is still true here, so this SetSelection does not call
                    // OnItemSelectCompleted.
                    picker.SetSelection(selectedIndex);
                    picker.ItemSelected += picker_ItemSelected;

                    SetNativeControl(picker);

                    //選択位置の変更
                    Element.SelectedIndexChanged += evtPickerSelection = delegate (object s, EventArgs args)
                     {
                         // picker is visible and we need to update the selectedIndex
                         if (Element != null && picker.SelectedItemPosition != Element.SelectedIndex)
                         {
                             // The spinner moves only when it differs from the element, so an
                             // index the spinner just wrote back does not cause another
                             // SetSelection and completion call.
                             picker.SetSelection(Element.SelectedIndex);
                         }
                     };

                    //Paddingの調整
                    picker.SetPadding(0, 0, 0, 0);

                    //フォーカス時の動作
                    Element.AndroidFocus += Element_AndroidFocus;

                }

                return;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after setup or on any exit; from here on the spinner's SetSelection reports
                // completions.
                picker.IsInitial = false;
            }

        }

        // ピッカー作動
        void Element_AndroidFocus(object sender, EventArgs e)
        {
            // PerformClick opens the spinner's dialog as a tap would.
            picker.PerformClick();
        }

        // ピッカー値変更
        void picker_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

            //--初期化時処理
            if (!initialized && picker.SelectedView != null)
            {

                (picker.SelectedView as TextView).TextSize = Element.TextSize;

                // The first ItemSelected comes from the spinner's initial layout, so it only
                // styles the selected view and leaves the element's index unchanged.
                initialized = true;

            }
            //--通常選択時
            else
            {

                // Setting SelectedIndex raises the element's SelectedIndexChanged, which reaches
                // both handlers attached in OnElementChanged.
                Element.SelectedIndex = picker.SelectedItemPosition;

            }

        }

        // セレクトindex
        void Element_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Element != null)
            {
                // Only records the latest index in the shared static field; an unchanged index is
                // ignored.
                if (selectedIndex == this.Element.SelectedIndex) { return; }
                else { selectedIndex = this.Element.SelectedIndex; }
            }
        }

        //--コンストラクタ
        public CustomizeXComboBoxRenderer() : base()
        {
            // Nothing
        }

        //--Spinn設定のロジック
        internal class CustomizeXSpinnerAdapter : ArrayAdapter<string>
        {

            readonly CustomizeXComboBox cmb;

            public CustomizeXSpinnerAdapter(Context context, int id, IList<string> items, CustomizeXComboBox cmb) : base(context, id, items)
            {
                this.cmb = cmb;

            }

            //アイテムの見え方を設定
            public override Android.Views.View GetDropDownView(int position, Android.Views.View convertView, ViewGroup parent)
            {

                // Reuses the base row view, then forces it visible, 90 pixels high and as wide as
                // the dropdown list.
                convertView = base.GetDropDownView(position, convertView, parent);

                convertView.Visibility = ViewStates.Visible;

                var param = convertView.LayoutParameters;
                param.Height = 90;
                param.Width = parent.Width;

                //パラメーターを設定
                convertView.LayoutParameters = param;

                //フォントサイズ変更
                (convertView as TextView).TextSize = cmb.DropDownTextSize;

                return convertView;
            }

        }

    }

    //--Spinnerのロジックはここに
    internal class CustomizeXAndroidSpinner : Spinner
    {

        readonly CustomizeXComboBox cmb;

        private bool blnIsInitial = true;
        public bool IsInitial
        {
            get { return blnIsInitial; }
            set { blnIsInitial = value; }
        }

        public override Android.Views.View SelectedView
        {
            get
            {
                return base.SelectedView;
            }
        }


        public CustomizeXAndroidSpinner(CustomizeXComboBox cmb, Context context, SpinnerMode mode) : base(context, mode)
        {
            this.cmb = cmb;
        }

        //デストラクタ
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);

        }

        //セットメソッド
        public override void SetSelection(int position)
        {

            // -1 is not passed to the base spinner, but OnItemSelectCompleted below still receives
            // it.
            if (position != -1)
            {
                base.SetSelection(position);
            }

            // Every SetSelection after setup reports completion, unless the combo box is filling
            // from JSON.
            if (!IsInitial && !cmb.IsFillingJSon)
            {
                cmb.OnItemSelectCompleted(position);
            }

        }

        // セットメソッド（ジャストで入れていないので動かない）
        public override void SetSelection(int position, bool animate)
        {

            // The animated overload only selects and never calls OnItemSelectCompleted.
            base.SetSelection(position, animate);

        }

    }

}
