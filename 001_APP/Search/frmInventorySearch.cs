/*
 * Builds an inventory search page: a scrollable panel of item filter fields, a Search button and
 * hidden flag fields. On Search it opens frmInventoryListing and hands it that same panel. The
 * constructor builds the panel once, and the click handler finds it again by walking Content, so
 * both rely on the scroll view holding the panel directly. SubInitProperties and
 * FntGenerateMainPanel are virtual, so a derived page can change the title or the fields.
 */
using System;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using TorroTec;
using TorroTec.CustomControl;
using PeldaVia.Public;

using JalsaLin.ReportBase;

namespace IxroNix.Search
{
    public class frmInventorySearch : CustomizeXContentPage
    {
        public frmInventorySearch()
        {
            // As a virtual call made from the constructor, a derived override runs before the
            // derived class's own constructor body has run.
            SubInitProperties();
            CustomizeXScrollView pnlMainScroll = new CustomizeXScrollView();

            pnlMainScroll.Content = FntGenerateMainPanel();

            this.Content = pnlMainScroll;
        }

        protected virtual void SubInitProperties()
        {
            this.Title = "Inventory Search";
        }

        /// <summary>
        /// The button stays disabled for the whole navigation, so a second tap cannot push another
        /// listing while the first push is still awaited. The finally block enables it again
        /// whether the push succeeded or threw. Because the handler is async void, exceptions must
        /// be caught here, which is why the whole body is wrapped.
        /// </summary>
        protected virtual async void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                (sender as CustomizeXButton).IsEnabled = false;
                // Recovers the panel built in the constructor. If Content is not a
                // CustomizeXScrollView, the cast yields null and the member access throws. The
                // catch then shows a warning instead of navigating.
                var viewMain = (((this.Content as CustomizeXScrollView).Content as CustomizeXPanel));

                // The listing receives the live panel, not copied values, so it sees the fields as
                // they are at the moment of the tap.
                var pageTmp = new frmInventoryListing(viewMain);

                await Navigation.PushAsync(pageTmp);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.msgError);
            }
            finally
            {
                (sender as CustomizeXButton).IsEnabled = true;
            }
        }

        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            CustomizeXPanel pnlMain;

            CustomizeXTextBox txtItemCode = new CustomizeXTextBox() { Placeholder = "Item Code", Theme = ModLibVariable.EnmThemeOption.Entry, DatabaseFieldName = "charItemCode" };
            CustomizeXTextBox txtDesc = new CustomizeXTextBox() { Placeholder = "Description", Theme = ModLibVariable.EnmThemeOption.Entry, DatabaseFieldName = "varDesc" };
            CustomizeXTextBox txtModel = new CustomizeXTextBox() { Placeholder = "Model", Theme = ModLibVariable.EnmThemeOption.Entry, DatabaseFieldName = "varModel" };
            CustomizeXTextBox txtBrand = new CustomizeXTextBox() { Placeholder = "Brand", Theme = ModLibVariable.EnmThemeOption.Entry, DatabaseFieldName = "varBrandNm" };
            CustomizeXTextBox txtGroup = new CustomizeXTextBox() { Placeholder = "Group Name", Theme = ModLibVariable.EnmThemeOption.Entry, DatabaseFieldName = "varGrpNm" };
            CustomizeXTextBox txtItemType = new CustomizeXTextBox() { Placeholder = "Item Type Name", Theme = ModLibVariable.EnmThemeOption.Entry, DatabaseFieldName = "charItemTypeCode" };

            CustomizeXButton btnSearch = new CustomizeXButton { Text = "Search", Theme = ModLibVariable.EnmThemeOption.Button0 };

            // These hidden fields are preset to "true" and travel in the panel alongside the
            // visible filters; IsSQLiteField false sets them apart from the visible fields.
            CustomizeXTextBox txtMustShowNL = new CustomizeXTextBox() { FillControlValue = "true", DatabaseFieldName = "blnShowNL", IsVisible = false, IsSQLiteField = false };
            CustomizeXTextBox txtMustShowPO = new CustomizeXTextBox() { FillControlValue = "true", DatabaseFieldName = "blnShowPO", IsVisible = false, IsSQLiteField = false };
            CustomizeXTextBox txtMustShowPR = new CustomizeXTextBox() { FillControlValue = "true", DatabaseFieldName = "blnShowPR", IsVisible = false, IsSQLiteField = false };
            CustomizeXTextBox txtUseLongModel = new CustomizeXTextBox() { FillControlValue = "true", DatabaseFieldName = "blnUseLongModel", IsVisible = false, IsSQLiteField = false };
            CustomizeXTextBox txtUseLongDesc = new CustomizeXTextBox() { FillControlValue = "true", DatabaseFieldName = "blnUseLongDesc", IsVisible = false, IsSQLiteField = false };

            btnSearch.Clicked += btnSearch_Clicked;

            // Visible filters, the button and the hidden flags all share this one panel, tagged
            // with JsonPostDataTableName SearchProperty and BaseID pnlMain. It is the panel the
            // click handler later passes to the listing.
            pnlMain = new CustomizeXPanel()
            {
                //--pnlMain
                VerticalOptions = LayoutOptions.StartAndExpand,
                Theme = ModLibVariable.EnmThemeOption.Panel1,
                Children =
                {
                    txtItemCode,
                    txtDesc,
                    txtModel,
                    txtBrand,
                    txtGroup,
                    txtItemType,
                    btnSearch,
                    txtMustShowNL,
                    txtMustShowPO,
                    txtMustShowPR,
                    txtUseLongModel,
                    txtUseLongDesc
                },
                JsonPostDataTableName = "SearchProperty",
                BaseID = "pnlMain"
            };


            return pnlMain;
        }
    }
}
