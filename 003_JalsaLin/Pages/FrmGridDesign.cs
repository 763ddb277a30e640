/*
 * Declares a page with a row model, a collection that fills itself with sample rows, and a view
 * that binds two labels to a row's Title and Desc. Each time the page appears, OnAppearing builds
 * a new collection of sample rows in a local variable.
 */
using System.Collections.ObjectModel;
using TorroTec.CustomControl;
using TorroTec.Public;
using Xamarin.Forms;

namespace JalsaLin.Pages
{
    public class FrmGridDesign : CustomizeXContentPage
    {
        CustomizeXGridView MainGrid { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            GridTask lsTask = new GridTask();
        }

        class GridModel
        {
            public string Title { get; set; }
            public string Desc { get; set; }
        }

        class GridTask : ObservableCollection<GridModel>
        {
            public GridTask()
            {
                // The loop starts at 1 and stops before 20, so the collection holds 19 rows, from
                // TITLE_1/DESC_1 to TITLE_19/DESC_19.
                for (int i = 1; i < 20; i++)
                {
                    this.Add(new GridModel { Title = "TITLE_" + i, Desc = "DESC_" + i });
                }
            }
        }

        class GridTemplate : AbsoluteLayout
        {
            Label lblTitle { get; set; } = new Label { TextColor = ModGenPub.MeteorColor.Primary, HorizontalOptions = LayoutOptions.Center, };
            Label lblDesc { get; set; } = new Label { TextColor = ModGenPub.MeteorColor.GrayDark, HorizontalOptions = LayoutOptions.Center};

            public GridTemplate()
            {
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground;

                HorizontalOptions = LayoutOptions.CenterAndExpand;
                VerticalOptions = LayoutOptions.CenterAndExpand;

                // These paths match GridModel's property names, so the labels show a row's values
                // once that row is the view's BindingContext.
                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblDesc.SetBinding(Label.TextProperty, "Desc");

                // With PositionProportional, 0.5 centres each label horizontally and 0.3 and 0.7
                // are fractions of the height, so the title sits above the description; AutoSize
                // sizes each label to its text.
                Children.Add(lblTitle, new Rectangle(0.5, 0.3, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
                Children.Add(lblDesc, new Rectangle(0.5, 0.7, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            }
        }
    }
}
