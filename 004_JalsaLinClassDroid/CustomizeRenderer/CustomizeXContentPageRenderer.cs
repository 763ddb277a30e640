/*
 * Android page renderer that joins the shared custom event setup and collects incoming text in a
 * buffer. InsertText appends each piece until a newline arrives, then hands the buffered text to
 * the page's OnScannerEnter and clears the buffer. DeleteBackward removes the last buffered
 * character.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using TorroTec.CustomControl;
using PeldaVia.Interface;
using JalsaLin.Class.Droid.Public;
using Android.Runtime;
using Android.Views;
using Android.Gestures;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    //--------Custom Renderer
    internal class CustomizeXContentPageRenderer : PageRenderer, InterCustomEventControl
    {

        /// <summary>
        /// Holds the text received since the last newline; it starts empty and is never null.
        /// </summary>
        string varEnterText = "";

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {

            base.OnElementChanged(e);

            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);

        }

        // カスタマイズイベント追加時
        public void OnCustomEventAdded()
        {
            ModProjectDroidPublic.SubSetupCustomEventForAndroid(this);
        }

        // プロパティー変更
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);


        }

        // テキスト挿入
        public void InsertText(string text)
        {

            //--\nは特殊として処理
            if (text == '\n'.ToString())
            {

                (Element as CustomizeXContentPage).OnScannerEnter(varEnterText);

                //リセット
                varEnterText = "";

                // The newline itself is never added to the buffer.
                return;

            }

            varEnterText += text;

        }

        // デストラクタ
        protected override void Dispose(bool disposing)
        {

            //DispatchTouchイベント削除
            ModProjectDroidPublic.SubRemoveDispatchTouchMotionEvent(this);

            base.Dispose(disposing);

        }

        // テキスト削除
        public void DeleteBackward()
        {
            // Does nothing on an empty buffer, so extra deletes cannot make Substring throw.
            if (varEnterText.Length > 0)
            {
                varEnterText = varEnterText.Substring(0, varEnterText.Length - 1);
            }
        }

        // touchイベント
        public override bool DispatchTouchEvent(MotionEvent e)
        {

            // Only forwards to the base, so touch dispatch is unchanged.
            return base.DispatchTouchEvent(e);

        }


    }
}
