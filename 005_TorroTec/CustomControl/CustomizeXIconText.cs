/*
 * A panel that layers a font-icon button and a text label inside a relative layout. Most public
 * properties pass straight through to the button or the label, and TextChanged subscriptions go to
 * the label. Text values are written through the inner controls' FillControlValue and read back as
 * "" when null. The constructor places the button at the origin and the label near the horizontal
 * middle, 5 units from the top. It also sets input transparency per platform so taps reach the
 * button.
 */
using System;
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
namespace TorroTec.CustomControl {
	public class CustomizeXIconText : CustomizeXPanel {
		CustomizeXRelativeLayout lyIcon = new CustomizeXRelativeLayout();
		CustomizeXLabel lblIconText = new CustomizeXLabel() { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, FontSize = 15, Opacity = 0.8 };
		CustomizeXButton btnIcon = new CustomizeXButton() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, BackgroundColor = Color.Transparent, FontFamily = FontAwesome.FontFamily };
		public string IconFontFamily {
			get {
				return btnIcon.FontFamily;
			}
			set {
				btnIcon.FontFamily = value;
			}
		}
		public ImageSource ImageSource {
			get {
				return btnIcon.ImageSource;
			}
			set {
				btnIcon.ImageSource = value;
			}
		}
		public string BindFormat {
			get { return lblIconText.BindFormat; }
			set { lblIconText.BindFormat = value; }
		}
		/// <summary>
		/// Setting this updates both the panel and the button, so the icon's enabled state follows
		/// the panel.
		/// </summary>
		public bool IsEnabled {
			get {
				return base.IsEnabled;
			}
			set {
				base.IsEnabled = value;
				btnIcon.IsEnabled = value;
			}
		}
		public event EventHandler<TextChangedEventArgs> TextChanged {
			add {
				lblIconText.TextChanged += value;
			}
			remove {
				lblIconText.TextChanged -= value;
			}
		}
		/// <summary>
		/// The getter turns a null button text into "". The setter goes through the button's
		/// FillControlValue rather than setting Text directly.
		/// </summary>
		public string IconText {
			get {
				if (btnIcon.Text == null)
					return "";
				return btnIcon.Text;
			}
			set {
				btnIcon.FillControlValue = value;
			}
		}
		public Color IconTextColor {
			get {
				return btnIcon.TextColor;
			}
			set {
				btnIcon.TextColor = value;
			}
		}
		public double IconFontSize {
			get {
				return btnIcon.FontSize;
			}
			set {
				btnIcon.FontSize = value;
			}
		}
		public string Text {
			get {
				if (lblIconText.Text == null)
					return "";
				return lblIconText.Text;
			}
			set {
				lblIconText.FillControlValue = value;
			}
		}
		public Color TextBackgroundColor {
			get {
				return lblIconText.BackgroundColor;
			}
			set {
				lblIconText.BackgroundColor = value;
			}
		}
		public Action<object, EventArgs> ActionOnClicked {
			get {
				return btnIcon.ActionOnClicked;
			}
			set {
				btnIcon.ActionOnClicked = value;
			}
		}
		public CustomizeXIconText() : base() {
			this.Children.Add(lyIcon);
			lyIcon.Children.Add(btnIcon, Constraint.Constant(0), Constraint.Constant(0));
			// On iOS the label, which is added after the button and so sits over it, ignores input
			// so touches reach the button. On Android the button is explicitly left hit-testable.
			Device.OnPlatform(iOS: () => {
				lblIconText.InputTransparent = true;
			}, Android: () => {
				btnIcon.InputTransparent = false;
			});
			// X comes from this control's Width rather than the parent argument. For example,
			// Width 100 and icon font size 16 give 50 + 16 / 2 / 4 = 52. Y is fixed at 5.
			lyIcon.Children.Add(lblIconText, Constraint.RelativeToParent(parent => {
				return Width / 2 + btnIcon.FontSize / 2 / 4;
			}), Constraint.RelativeToParent(parent => {
				return 5;
			}));
		}
		public bool TabSkip {
			get {
				return btnIcon.TabSkip;
			}
			set {
				btnIcon.TabSkip = value;
			}
		}
	}
}
