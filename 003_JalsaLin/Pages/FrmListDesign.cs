/*
 * Builds a list page with a coloured header strip, a search bar that a toolbar button hides and
 * shows, and a list of generated sample items. The list starts refreshing when it is constructed,
 * and OnAppearing ends that refresh, so the indicator shows only until the page appears. Pressing
 * search shows the refresh indicator again for two seconds without changing the items. Each item
 * is drawn by ItemListCell, whose bindings read Item's properties by name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroTec.CustomControl;
using TorroTec.Public;
using Xamarin.Forms;

namespace JalsaLin.Pages
{
    public class FrmListDesign : CustomizeXContentPage
    {
        /// <summary>
        /// Holds the height that the search bar is toggled back to. It is read once in the
        /// constructor, before any layout has run.
        /// </summary>
        public double intSearchBarHeight { get; set; }

        SearchBar txtSearchBar { get; set; } = new SearchBar { Placeholder = "Search" };
        ItemListView vwItemList { get; set; } = new ItemListView();

        public FrmListDesign()
        {
            Title = "List Design";

            // Before layout, Xamarin.Forms reports Height as -1, so this stores -1, which is also
            // the default HeightRequest. The toggle in TbiSearch_Clicked relies on that match.
            intSearchBarHeight = txtSearchBar.Height;

            StackLayout vwMain = new StackLayout { Spacing = 0 };

            vwMain.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 5),
                BackgroundColor = ModGenPub.MeteorColor.Primary,
                Children = {
                    new Label{ Text = FontAwesome.FASearch, FontFamily = FontAwesome.FontFamily, TextColor = Color.White },
                    new Label{ Text = "123", TextColor = Color.White },
                    new Label{ Text = "result", TextColor = Color.White },
                }
            });
            vwMain.Children.Add(txtSearchBar);
            vwMain.Children.Add(vwItemList);

            Content = vwMain;


            // The action passed to this constructor is empty; the click behaviour comes from the
            // Clicked handler attached after the item is added.
            ToolbarItem tbiSearch = new ToolbarItem("Search", "", () => { }, ToolbarItemOrder.Default, 0);
            ToolbarItems.Add(tbiSearch);

            tbiSearch.Clicked += TbiSearch_Clicked;

            // The async lambda holds the refresh indicator for 2000 ms and then clears it, leaving
            // ItemsSource unchanged.
            txtSearchBar.SearchButtonPressed += async (sender, e) =>
            {
                vwItemList.BeginRefresh();
                await Task.Delay(2000);
                vwItemList.EndRefresh();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Ends the refresh started in the ItemListView constructor; without this call the
            // indicator would keep showing.
            vwItemList.EndRefresh();
        }

        private void TbiSearch_Clicked(object sender, EventArgs e)
        {
            // Trace with the -1 default: the first click finds HeightRequest at -1, equal to the
            // stored -1, and sets 0, which collapses the bar. The next click finds 0 and restores
            // -1, so the bar takes its natural height again.
            if (txtSearchBar.HeightRequest == intSearchBarHeight)
            {
                txtSearchBar.HeightRequest = 0;
            }
            else
            {
                txtSearchBar.HeightRequest = intSearchBarHeight;
            }
        }

        class ItemList : List<Item>
        {
            public ItemList()
            {
                // Runs for i = 1 to 19. The values are built by string concatenation, not
                // arithmetic: for i = 3, Price is "399.99" and Quantity is "30", which the cell
                // shows as "$: 399.99" and "Q: 30", and ImgQuantity is "3".
                for (int i = 1; i < 20; i++)
                {
                    this.Add(new FrmListDesign.Item
                    {
                        Title = "Test_Title_" + i,
                        Desc = "Test_Description_" + i,
                        M = "Test_M_" + i,
                        B = "Test_B1_" + i,
                        Price = i + "99.99",
                        Quantity = i + "0",
                        ImgQuantity = i.ToString(),
                    });
                }
            }
        }

        /// <summary>
        /// A plain holder of strings. The property names are the binding paths used in
        /// ItemListCell, so renaming a property means changing the matching path too.
        /// </summary>
        class Item
        {
            public string Title { get; set; }
            public string Desc { get; set; }
            public string M { get; set; }
            public string B { get; set; }
            public string Price { get; set; }
            public string Quantity { get; set; }
            public string ImgQuantity { get; set; }
        }

        class ItemListView : ListView
        {
            public ItemListView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand;
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground;
                SeparatorColor = ModGenPub.MeteorColor.Gray;

                // Uneven rows let each cell take the height of its four stacked text lines instead
                // of a fixed row height.
                HasUnevenRows = true;
                // A type-based template creates one ItemListCell per displayed item, with that
                // item as its BindingContext.
                ItemTemplate = new DataTemplate(typeof(ItemListCell));
                ItemsSource = new ItemList();

                // Starts the refresh indicator at construction; FrmListDesign.OnAppearing ends it.
                BeginRefresh();
            }
        }

        class ItemListCell : ViewCell
        {
            /// <summary>
            /// Lays out one row in three columns. The first holds the title, description, M and B
            /// lines and takes the spare width. The second is 100 wide and holds the price and
            /// quantity. The third is 40 wide and holds a cart button above an image badge with its
            /// count.
            /// </summary>
            public ItemListCell()
            {
                Label lblTitle = new Label { FontSize = 18, TextColor = Color.Black, LineBreakMode = LineBreakMode.TailTruncation };
                Label lblDesc = new Label { FontSize = 15, TextColor = ModGenPub.MeteorColor.Gray, LineBreakMode = LineBreakMode.TailTruncation };
                Label lblM = new Label { FontSize = 15, TextColor = ModGenPub.MeteorColor.Gray, LineBreakMode = LineBreakMode.TailTruncation };
                Label lblB = new Label { FontSize = 15, TextColor = ModGenPub.MeteorColor.Gray, LineBreakMode = LineBreakMode.TailTruncation };
                Label lblPrice = new Label { HorizontalOptions = LayoutOptions.End, FontSize = 18, TextColor = Color.Black };
                Label lblQuantity = new Label { HorizontalOptions = LayoutOptions.End, FontSize = 15, TextColor = Color.Black };

                CustomizeXLabel tapImage = new CustomizeXLabel
                {
                    Text = FontAwesome.FAFileImageO,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontAwesome.FontFamily,
                    TextColor = Color.White,
                    FontSize = 14,
                };
                Label lblImage = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.White, FontSize = 14
                };

                CustomizeXButton btnAction = new CustomizeXButton
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Text = FontAwesome.FAShoppingCart,
                    FontFamily = FontAwesome.FontFamily,
                    FontSize = 20,
                    BackgroundColor = Color.White,
                    TextColor = ModGenPub.MeteorColor.Primary,
                };

                // In this badge, the image icon and the ImgQuantity count sit side by side in
                // white on the primary colour.
                StackLayout vwImage = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(4, 2),
                    BackgroundColor = ModGenPub.MeteorColor.Primary,

                    Spacing = 2,
                    Children = { tapImage, lblImage },
                };

                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblDesc.SetBinding(Label.TextProperty, "Desc");
                // stringFormat puts a prefix before the bound value, so an M of "Test_M_2" shows
                // as "M: Test_M_2".
                lblM.SetBinding(Label.TextProperty, new Binding("M", stringFormat: "M: {0}"));
                lblB.SetBinding(Label.TextProperty, new Binding("B", stringFormat: "B: {0}"));
                lblPrice.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "$: {0}"));
                lblQuantity.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "Q: {0}"));
                lblImage.SetBinding(Label.TextProperty, new Binding("ImgQuantity"));

                StackLayout vwStackLayoutContent = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = 0,
                    Spacing = 0,

                    Children = { lblTitle, lblDesc, lblM, lblB }
                };

                StackLayout vwStackLayoutContent1 = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 100,
                    Padding = 0,
                    Spacing = 0,

                    Children = { lblPrice, lblQuantity }
                };

                StackLayout vwStackLayoutContent2 = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    Padding = 0,
                    Spacing = 5,

                    Children = { btnAction, vwImage }
                };

                StackLayout vwStackMain = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15, 5),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,

                    Children = { vwStackLayoutContent, vwStackLayoutContent1, vwStackLayoutContent2 }
                };

                View = vwStackMain;
            }

            void tapImage_Tapped(object sender, EventArgs e)
            {

            }
        }
    }
}
