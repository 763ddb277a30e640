/*
 * Shows a dashboard page whose only content is a half-transparent logo image centred in a padded
 * panel.
 */
using TorroTec.CustomControl;
using TorroTec.Public;
using Xamarin.Forms;

namespace JalsaLin.Pages
{
    public class FrmDashboard : CustomizeXContentPage
    {
        public FrmDashboard()
        {
            Title = "Dashboard";

            CustomizeXPanel vwMainPanel = new CustomizeXPanel { HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 15, Spacing = 5 };

            // Opacity 0.5 draws the logo at half strength, and the CenterAndExpand options keep it
            // centred while the panel fills the width.
            vwMainPanel.Children.Add(new CustomizeXPictureBox
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("logo_200.png"),
                Opacity = 0.5,
            });

            Content = vwMainPanel;
        }
    }
}
