using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using System;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    /// <summary>
    /// Dialog container, generate automatically when call dialog
    /// </summary>
    public class CustomizeXDialogContainer : CustomizeXPanel, InterDialogContainer
    {
        /// <summary>
        /// Set only by the confirm-box constructor. With the custom view constructor they stay
        /// null, and every handler just closes the dialog.
        /// </summary>
        private Action acTrue;
        private Action acFalse;
        private Action acIgnore;
        /// <summary>
        /// New Dialog Container with customize content view
        /// </summary>
        /// <param name="vDialog">Dialog content view</param>
        /// <param name="varTitle">title</param>
        public CustomizeXDialogContainer(Xamarin.Forms.View vDialog, string varTitle)
        {
            SubNewExtra(vDialog, varTitle);
        }
        /// <summary>
        /// New Dialog Container with generate confirm box
        /// </summary>
        /// <param name="varTitle">title need to customized</param>
        /// <param name="varContentText">content message need to show</param>
        /// <param name="varTrueButtonText">true button need to show</param>
        /// <param name="varFalseButtonText">false button need to show</param>
        /// <param name="acTrue">true button clicked event</param>
        /// <param name="acFalse">false button clicked event</param>
        /// <param name="acIgnore">ignore event</param>
        public CustomizeXDialogContainer(string varTitle, string varContentText, string varTrueButtonText = null, string varFalseButtonText = null, Action acTrue = null, Action acFalse = null, Action acIgnore = null)
        {
            this.acTrue = acTrue;
            this.acFalse = acFalse;
            this.acIgnore = acIgnore;

            // The content argument is evaluated before SubNewExtra, so FntGenerateDefaultContent
            // overrides run before SubInitProperties has set the theme or hooked TouchOutSide.
            SubNewExtra(FntGenerateDefaultContent(varContentText, varTrueButtonText, varFalseButtonText), varTitle);
        }

        /// <summary>
        /// Extra use to pass constructor calls
        /// </summary>
        /// <param name="vDialog">content view</param>
        /// <param name="varTitle">title need to customized</param>
        public void SubNewExtra(Xamarin.Forms.View vDialog, string varTitle)
        {
            // Runs virtual members during construction, so overrides execute before a derived
            // constructor body has run. Each call adds another header and content and another
            // TouchOutSide subscription.
            SubInitProperties();
            // The header is added before the content, so it is always the first child.
            Children.Add(FntGenerateHeader(varTitle));
            Children.Add(vDialog);
        }

        /// <summary>
        /// Close current dialog
        /// </summary>
        public virtual void SubCloseDialog()
        {
            // Removal from the layout clears Parent, so a second close does nothing. The owning
            // page must be a CustomizeXContentPage, otherwise the cast yields null and the call
            // throws.
            if (Parent != null)
            {
                (this.ParentContentPage() as CustomizeXContentPage).SubEnableMainScreen();
                (this.ParentContentPage() as CustomizeXContentPage).MainLayout.Children.Remove(this);
            }
        }

        /// <summary>
        /// Initialize container content properties
        /// </summary>
        protected virtual void SubInitProperties()
        {
            Theme = ModLibVariable.EnmThemeOption.Dialog;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            TouchOutSide += CustomizeXDialogContainer_TouchOutSide;
        }


        /// <summary>
        /// close button clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Closes without calling acIgnore or acFalse.
            SubCloseDialog();
        }
        /// <summary>
        /// Confirm box cancel button clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void BtnFalse_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The action runs first; if it throws, the dialog stays open and the exception
                // message is shown as a warning on the page.
                acFalse?.Invoke();
                SubCloseDialog();
            }
            catch (Exception exc)
            {
                this.ParentContentPage().MessageControl.SubSetMessage("Warning", exc.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Confirm box, ok button clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void BtnTrue_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Same order as the false button: a failing acTrue keeps the dialog open.
                acTrue?.Invoke();
                SubCloseDialog();
            }
            catch (Exception exc)
            {
                this.ParentContentPage().MessageControl.SubSetMessage("Warning", exc.Message, ModLibVariable.EnmMessageType.Warning, true);
            }
        }

        /// <summary>
        /// Click outside event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void CustomizeXDialogContainer_TouchOutSide(object sender, EventArgs e)
        {
            // Not wrapped like the buttons: an exception from acIgnore propagates and the dialog
            // stays open.
            acIgnore?.Invoke();
            SubCloseDialog();
        }

        /// <summary>
        /// Generate default content(confirm box)
        /// </summary>
        /// <param name="varContentText">content message</param>
        /// <param name="varTrueButtonText">True button message, default is null, and will not show true button, else will show</param>
        /// <param name="varFalseButtonText">false button message, default is null, and will not show false button, else will show</param>
        /// <returns></returns>
        protected virtual CustomizeXPanel FntGenerateDefaultContent(string varContentText, string varTrueButtonText = null, string varFalseButtonText = null)
        {
            CustomizeXPanel spContent = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.DialogContent };

            spContent.Children.Add(new CustomizeXLabel() { HorizontalTextAlignment = TextAlignment.Center, Text = varContentText });

            CustomizeXPanel spBottom = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.DialogContent, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Spacing = 5 };

            // Only null hides a button; an empty string still shows one. With both texts null the
            // bottom row is empty, and the dialog closes only through the close button or an
            // outside touch.
            if (varTrueButtonText != null)
            {
                CustomizeXButton btnTrue = new CustomizeXButton() { Theme = ModLibVariable.EnmThemeOption.Confirm, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Text = varTrueButtonText };

                spBottom.Children.Add(btnTrue);

                btnTrue.Clicked += BtnTrue_Clicked;
            }

            if (varFalseButtonText != null)
            {
                CustomizeXButton btnFalse = new CustomizeXButton() { Text = varFalseButtonText, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Theme = ModLibVariable.EnmThemeOption.DisCard };

                spBottom.Children.Add(btnFalse);

                btnFalse.Clicked += BtnFalse_Clicked;
            }

            CustomizeXPanel tbl = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.Dialog };

            tbl.Children.Add(spContent);
            tbl.Children.Add(spBottom);

            return tbl;
        }

        /// <summary>
        /// Generate dialog header(title bar)
        /// </summary>
        /// <param name="varTitle"></param>
        /// <returns></returns>
        protected virtual CustomizeXPanel FntGenerateHeader(string varTitle)
        {
            CustomizeXButton btnClose = new CustomizeXButton() { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.Transparent, FontFamily = FontAwesome.FontFamily, Text = FontAwesome.FATimes, TextColor = Color.White, HeightRequest = 35, TabSkip = true, FontSize = 14 };

            CustomizeXLabel lblHeader = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, FillControlValue = varTitle, Theme = ModLibVariable.EnmThemeOption.DialogTitle };

            btnClose.Clicked += BtnClose_Clicked;

            CustomizeXPanel tbl = new CustomizeXPanel() { Theme = ModLibVariable.EnmThemeOption.Header, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start };

            // In this horizontal row the label fills the width, leaving the close button at the
            // end.
            tbl.Children.Add(lblHeader);
            tbl.Children.Add(btnClose);

            return tbl;
        }


    }
}
