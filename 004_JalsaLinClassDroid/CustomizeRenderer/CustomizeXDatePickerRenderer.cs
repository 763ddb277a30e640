/*
 * Android date picker renderer that replaces the native control with an EditText showing the
 * formatted date. It opens a DatePickerDialog on a click or when the element raises FocusPopUp.
 * SubUpdateDate writes a chosen date to the element and refreshes the text. Closing a dialog calls
 * the parent's OnDateSelectCompleted. CustomizeXAndroidDatePickerDialog only passes date changes
 * through to the base dialog.
 */
using System;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TorroTec.CustomControl;
using Android.Views;
using Android.Widget;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    internal class CustomizeXDatePickerRenderer : global::Xamarin.Forms.Platform.Android.DatePickerRenderer
    {

        /// <summary>
        /// Reused dialog for clicks and FocusPopUp; it is built once per attach and re-synced with
        /// Element.Date before each show.
        /// </summary>
        private DatePickerDialog dpd;
        private EventHandler evtFocusPopUp;

        // コンストラクタ
        public CustomizeXDatePickerRenderer() : base()
        {
            // Nothing
        }

        // OnElementChanged
        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.DatePicker> e)
        {

            base.OnElementChanged(e);

            // The stored handler is detached from the previous element before the new one is
            // wired, so the old element stops calling into this renderer.
            if (e.OldElement != null)
            {
                ((CustomizeXDatePicker)e.OldElement).FocusPopUp -= evtFocusPopUp;
            }

            if (Control != null)
            {

                //★PopUp呼び出し
                ((CustomizeXDatePicker)Element).FocusPopUp += evtFocusPopUp = (sender, ea) =>
                 {

                     SubPopUpDateSelectDialog();

                 };

                EditText txtTemp = new EditText(Context);

                txtTemp.Focusable = false;
                txtTemp.FocusableInTouchMode = false;
                // Clickable is turned off here, but attaching the Click handler below makes the
                // view clickable again on Android, so taps still open the dialog.
                txtTemp.Clickable = false;

                //引数として取得したdatepickerを利用した場合、Controlを置き換えると、反映されない
                //Dialog直接呼び出しのスタイルを使う
                //itemをインスタンス変数として保持する場合は、下記にDateTextChangedイベントを登録する必要がある
                txtTemp.FocusChange += (sender, ea) =>
                {
                    if (ea.HasFocus)
                    {
                        // DatePickerDialog months start at 0, so a date in March (Month 3) is
                        // passed as 2.
                        DatePickerDialog dpd_t = new DatePickerDialog(Context, SubUpdateDate, Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
                        dpd_t.UpdateDate(Element.Date);
                        dpd_t.Show();

                        dpd_t.DismissEvent += Dpd_DismissEvent;
                    };

                };

                //ここから干渉なしで気になる項目。gotFocus デフォルトコントローラーのEditText表示エリアを押されたとき
                dpd = new DatePickerDialog(Context, SubUpdateDate, Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
                dpd.DismissEvent += Dpd_DismissEvent;
                txtTemp.Click += (sender, ea) =>
                {
                    SubPopUpDateSelectDialog();
                };

                //初期表示Text
                txtTemp.Text = Element.Date.ToString(Element.Format);

                // SetNativeControl makes the EditText the renderer's Control, which SubUpdateDate
                // later writes the formatted date into.
                SetNativeControl(txtTemp);

            };

        }

        // デストラクタ
        protected override void Dispose(bool disposing)
        {

            // The FocusPopUp handler is removed only on an explicit dispose with an element still
            // attached.
            if (disposing && Element != null)
            {
                ((CustomizeXDatePicker)Element).FocusPopUp -= evtFocusPopUp;
            }

            base.Dispose(disposing);

        }

        // カレンダーポップアップ
        void SubPopUpDateSelectDialog()
        {

            if (Element != null)
            {
                // Re-syncs the dialog with the element's current date, which may have changed
                // since the dialog was created.
                dpd.UpdateDate(Element.Date);
                dpd.Show();
            }

        }

        // カレンダー設定終了
        private void Dpd_DismissEvent(object sender, EventArgs e)
        {
            //閉じたときにイベント処理
            (Element as CustomizeXDatePicker).DateParent.OnDateSelectCompleted();
        }

        // 日付を更新
        void SubUpdateDate(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // e.Date is a DateTime with 1-based months, so its parts map straight into the new
            // DateTime without the offset used for the dialog constructor.
            Element.Date = new System.DateTime(e.Date.Year, e.Date.Month, e.Date.Day);
            // Uses the element's Format, the same as the initial text.
            Control.Text = Element.Date.ToString(Element.Format);
        }

    }

    // 日付選択ダイアログ
    internal class CustomizeXAndroidDatePickerDialog : DatePickerDialog
    {

        public CustomizeXAndroidDatePickerDialog(Context context, EventHandler<DatePickerDialog.DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context, callBack, year, monthOfYear, dayOfMonth)
        {
        }

        // 日付変更時
        public override void OnDateChanged(Android.Widget.DatePicker view, int year, int month, int day)
        {
            base.OnDateChanged(view, year, month, day);
        }

    }

}
