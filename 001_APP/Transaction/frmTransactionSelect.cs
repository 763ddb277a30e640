/*
 * Builds the Cart page: a scrollable column of buttons, each added only when the user holds the
 * matching access right. The buttons open the sales order, delivery order or cash sales forms, or
 * clear the locally stored cart. The page is assembled once in the constructor. Any exception
 * while building is shown as a warning message instead of being thrown.
 */
using TorroTec.CustomControl;
using TorroTec.Public;
using PeldaVia.Public;
using System;
using Xamarin.Forms;

namespace IxroNix.Transaction
{
    class frmTransactionSelect : CustomizeXContentPage
    {
        public frmTransactionSelect()
        {
            try
            {
                    // This is a virtual call from the constructor. An override runs before a
                    // subclass's own constructor body, so it must not depend on fields that body
                    // sets.
                    SubInitProperties();
                CustomizeXScrollView xScrollView = new CustomizeXScrollView();
                xScrollView.Content = FntGenerateMainPanel();
                Content = xScrollView;

                
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Alert, true);
            }
        }
        protected virtual void SubInitProperties()
        {
            Title = "Cart";
        }

        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            
            CustomizeXPanel MainPanel = new CustomizeXPanel() { HorizontalOptions = LayoutOptions.FillAndExpand, Theme = ModLibVariable.EnmThemeOption.Bg_BlackLight };

            // Each right is checked once while the page is built. A right granted later only shows
            // its button on a newly created page.
            if (ModLibPublic.FntCanAccessRight("charSO"))
            {
                CustomizeXButton btnSO = new CustomizeXButton() { Theme = ModLibVariable.EnmThemeOption.Btn1, Text = "Sales Order", BaseID = "btnSO" };
                btnSO.Clicked += (object sender, EventArgs e) =>
                {
                    Navigation.PushAsync(new frmSalesOrder());
                };
                MainPanel.Children.Add(btnSO);
            }
            if (ModLibPublic.FntCanAccessRight("charDO"))
            {
                CustomizeXButton btnDO = new CustomizeXButton() { Theme = ModLibVariable.EnmThemeOption.Btn1, Text = "Delivery Order", BaseID = "btnDO" };
                btnDO.Clicked += (object sender, EventArgs e) =>
                {
                    Navigation.PushAsync(new frmDeliveryOrder());
                };
                MainPanel.Children.Add(btnDO);
            }
            if (ModLibPublic.FntCanAccessRight("charCS"))
            {
                CustomizeXButton btnCS = new CustomizeXButton() { Theme = ModLibVariable.EnmThemeOption.Btn1, Text = "Cash Sales", BaseID = "btnCS" };
                btnCS.Clicked += (object sender, EventArgs e) =>
                {
                    Navigation.PushAsync(new frmCashSales());
                };
                MainPanel.Children.Add(btnCS);
            }
            if (ModLibPublic.FntCanAccessRight("charInventorySearch"))
            {
                // The sender is passed to SubClearCart so that this same button can be disabled
                // after the cart is cleared.
                CustomizeXButton btnCC = new CustomizeXButton() { Theme = ModLibVariable.EnmThemeOption.Btn1, Text = "Clear Cart", BaseID = "btnCC",IsEnabled=true };
                btnCC.Clicked += (object sender, EventArgs e) =>
                {
                    SubClearCart((CustomizeXButton)sender);
                };
                MainPanel.Children.Add(btnCC);
            }
                return MainPanel;
        }

        public async void SubClearCart( CustomizeXButton btn)
        {
            // The delete runs only inside the callback passed to the dialog.
            SubShowDialog("Confirm?", "Are you sure delete all items cart?", "Yes", "No", () =>
             {
                 // Deletes from the local SQLite Cart table, passing the column varServerUrl with
                 // the current ServiceUrl as its value.
                 ModLibVariable.SQLiteDatabase.SubProcessData(ModLibVariable.EnmQueryType.QT_DELETE, "Cart", null, new System.Collections.ObjectModel.ObservableCollection<string>() { "varServerUrl" }, new System.Collections.ObjectModel.ObservableCollection<object>() { ModLibVariable.ServiceUrl });
                 // The button stays disabled for this page instance, because the buttons are
                 // created only in the constructor.
                 btn.IsEnabled = false;
                 MessageControl.SubSetMessage("Cart Cleared", "Items in the cart has been cleared!", ModLibVariable.EnmMessageType.Done, true);
             }, null, null);
        }
    }
}
