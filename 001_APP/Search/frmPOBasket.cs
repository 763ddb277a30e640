/*
 * Builds a page that collects an order quantity and remarks for an item and saves them as a PO
 * basket entry. The constructor calls SubInitProperties and FntGenerateMainPanel, wraps the
 * returned panel in a scroll view and sets that as the page content. It then passes jPass and the
 * content to ModLibPublic.SubFillControl. The panel is kept in pnlMain so the Save handler can
 * give the same control tree to ModLibPublic.FntGeneralRetrieveData. When the save throws nothing,
 * the page pops itself and shows a confirmation on the page beneath it.
 */
using JalsaLin.Public;
using TorroTec.CustomControl;
using PeldaVia.Public;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace IxroNix.Search
{
    class frmPOBasket : CustomizeXContentPage
    {
        /// <summary>
        /// Holds the panel returned by FntGenerateMainPanel; BtnSave_Clicked posts this field, so
        /// the constructor must assign it before the button can be pressed.
        /// </summary>
        private CustomizeXPanel pnlMain;

        public frmPOBasket(JObject jPass) : base()
        {
            // Both calls are virtual and run from the constructor, so an override in a derived
            // class runs before that class's own constructor body and cannot rely on fields that
            // body sets.
            SubInitProperties();
            pnlMain = FntGenerateMainPanel();

            CustomizeXScrollView scvContent = new CustomizeXScrollView()
            {
                Content = pnlMain,
            };

            this.Content = scvContent;

            // Runs after Content is assigned, so it receives the finished scroll view with every
            // control inside it.
            ModLibPublic.SubFillControl(jPass, null, null, this.Content);
        }

        protected virtual void SubInitProperties()
        {
            this.Title = "Add to PO Basket";
        }

        /// <summary>
        /// Each control names its field in DatabaseFieldName, and the panel's JsonPostDataTableName
        /// "InsertUpdate" matches the table name the Save handler passes for this panel.
        /// </summary>
        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            CustomizeXLabel lblItemCode = new CustomizeXLabel()
            {
                Text = "Item Code",
                DatabaseFieldName = "charItemCode",
                Theme = ModLibVariable.EnmThemeOption.Highlight,
                IsEnabled = false,
                FontSize = 18,
            };
            CustomizeXTextBox txtStatus = new CustomizeXTextBox()
            {
                Placeholder = "Status",
                DatabaseFieldName = "charStatus",
                FillControlValue = "A",
                IsVisible = false,
            };
            // Two decimal places allow quantities such as 2.50, and the value is selected on
            // focus, so typing replaces the starting value of 1.
            CustomizeXNumericUpDown nudOrderQty = new CustomizeXNumericUpDown()
            {
                Placeholder = "Order Qty",
                DecimalPlaces = 2,
                DatabaseFieldName = "decQty",
                FillControlValue = 1,
                Theme = ModLibVariable.EnmThemeOption.Highlight,
                SelectAllWhenFocus = true,
            };
            CustomizeXTextBox txtRemarks = new CustomizeXTextBox()
            {
                Placeholder = "Remarks",
                Theme = ModLibVariable.EnmThemeOption.Safe,
                DatabaseFieldName = "varRemarks",
            };
            // The key and status controls are hidden but still sit in pnlMain, so they remain part
            // of the control tree given to the fill and save calls.
            CustomizeXLabel lblKeyField = new CustomizeXLabel()
            {
                DatabaseFieldName = "intInvID",
                IsVisible = false,
            };
            CustomizeXButton btnSave = new CustomizeXButton()
            {
                Text = "Save",
                Theme = ModLibVariable.EnmThemeOption.Info,
            };
            // The handler reads the pnlMain field, not the local panel built below; they are the
            // same object only once the constructor stores this method's return value.
            btnSave.Clicked += BtnSave_Clicked;

            CustomizeXPanel pnlMain = new CustomizeXPanel()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(30),
                Spacing = 10,
                Children =
                {
                    lblKeyField,
                    lblItemCode,
                    txtStatus,
                    nudOrderQty,
                    txtRemarks,
                    btnSave,
                },

                JsonPostDataTableName = "InsertUpdate",
                BaseID = "pnlMain",
            };

            return pnlMain;
        }

        /// <summary>
        /// async void because it is an event handler; exceptions from the save and the navigation
        /// are caught here so none escapes the handler.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Each collection holds one entry, describing a single save of pnlMain under table
                // "InsertUpdate", key field "intPOBasketNo", method "FntSave" on the named class
                // and the current user's credentials. If the call throws, the catch shows the
                // message and the page stays open because PopAsync is not reached.
                await ModLibPublic.FntGeneralRetrieveData(this, base.CancelToken, "", ModLibVariable.EnmRetrieveDataBehaviour.Save,
                                                    new ObservableCollection<string>() { null },
                                                    new ObservableCollection<string>() { "InsertUpdate" },
                                                    new ObservableCollection<string>() { "intPOBasketNo" },
                                                    new ObservableCollection<string> { null },
                                                    new ObservableCollection<string> { "FntSave" },
                                                    new ObservableCollection<string> { "GARMENIXClass.clsPOBasket" },
                                                    new ObservableCollection<string> { ModLibVariable.charUserID },
                                                    new ObservableCollection<string> { ModLibVariable.charPassword },
                                                    new ObservableCollection<int> { 2 },
                                                    new ObservableCollection<string> { null },
                                                    new ObservableCollection<int> { 0 },
                                                    new ObservableCollection<int> { 0 },
                                                    new ObservableCollection<Layout<View>[]>() { new Layout<View>[] { pnlMain } });

                // Popping first matters: afterwards the last entry of the Detail navigation stack
                // is the page that opened this one, so the confirmation appears there and not on
                // the page being removed.
                await this.Navigation.PopAsync();
                // Expects the root to be a MasterDetailPage whose Detail is a NavigationPage; an
                // invalid cast here is also handled by the catch below.
                IReadOnlyList<Page> navigationStack = (((MasterDetailPage)ModProjectVariable.frmRootLoad).Detail as NavigationPage).Navigation.NavigationStack;
                (navigationStack[navigationStack.Count - 1] as CustomizeXContentPage).MessageControl.SubSetMessage("Saved!", "PO Basket Saved Successfully!", ModLibVariable.EnmMessageType.Notification);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Error);
            }
        }
    }
}
