/*
 * Android Entry renderer for CustomizeXTextBoxBase that turns the keyboard action key into Next,
 * which moves focus to the following control. When SelectAllWhenFocus is set, it also selects all
 * text on focus and opens the soft keyboard. OnElementChanged adds native-control handlers once
 * and element handlers per element. Dispose removes the element handlers using the same
 * SelectAllWhenFocus test.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using TorroTec.CustomControl;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JalsaLin.Class.Droid.CustomizeRenderer
{
    class CustomizeXTextBoxBaseRenderer : EntryRenderer
    {
        #region method


        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Detach from the outgoing element first, so a reused renderer stops receiving its
            // focus events.
            if (e.OldElement != null)
            {
                e.OldElement.Focused -= Element_Focused;
                e.OldElement.Unfocused -= Element_Unfocused;
            }

            if (e.NewElement == null)
            {
                return;
            }

            // Native-control handlers are added only on first attachment (OldElement null), so
            // they are not added twice to the same control.
            if (e.OldElement == null)
            {
                Control.TextChanged += Control_TextChanged;
                Control.KeyPress += Control_KeyPress;
            }
            // The flag is read at attachment time, so changing SelectAllWhenFocus later neither
            // adds nor removes the Focused handler. Dispose must see the same value to unhook it.
            if ((Element != null) && ((CustomizeXTextBoxBase)Element).SelectAllWhenFocus)
            {
                Control.SetSelectAllOnFocus(true);
                Element.Focused += Element_Focused;
            }

            Element.Unfocused += Element_Unfocused;

            Control.ImeOptions = ImeAction.Next;
            Control.SetImeActionLabel("Next", ImeAction.Next);
            if (e.OldElement == null)
            {
                // The lambda reads Element when the key is pressed, so after an element swap it
                // acts on the current element.
                Control.EditorAction += (object sender, TextView.EditorActionEventArgs args) =>
                {
                    ((CustomizeXTextBoxBase)Element).SubInvokeFocusNext();
                };
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (Element != null))
            {
                if (((CustomizeXTextBoxBase)Element).SelectAllWhenFocus)
                {
                    Element.Focused -= Element_Focused;
                }

                Element.Unfocused -= Element_Unfocused;
            }
            base.Dispose(disposing);
        }

        private void Element_Unfocused(object sender, FocusEventArgs e)
        {
        }

        private void Control_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            // Marking the key unhandled lets the EditText process it as usual.
            e.Handled = false;
        }

        private void Control_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
        }

        private void Element_Focused(object sender, FocusEventArgs e)
        {
            if ((Element != null) && (Control != null) && e.IsFocused)
            {
                // Forms.Context must be MainActivity, or the hard cast throws. The keyboard is
                // requested with the Implicit flag.
                InputMethodManager inputMethodManager = ((MainActivity)Xamarin.Forms.Forms.Context).GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputMethodManager.ShowSoftInput(Control, ShowFlags.Implicit);
            }
        }

        private async void CustomizeXTextBoxBaseRenderer_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (((Element as CustomizeXTextBoxBase).SelectAllWhenFocus) && (e.HasFocus))
            {
                await Task.Delay(1).ContinueWith(T => Device.BeginInvokeOnMainThread(() => Control.SelectAll()));
            }
        }

        #endregion
    }
}
