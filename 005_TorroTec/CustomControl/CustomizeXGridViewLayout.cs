/*
 * Wraps one cell panel of a grid view. It tracks the cell's row and column indices and shows
 * selection in two ways: a check-mark label overlaid on the parent grid, or a darkened or striped
 * background. The constructor records the panel's starting background and listens for property
 * changes on the panel, so the check mark moves with the panel when it shifts vertically.
 * SubSetSelect adds or removes the check label and chooses the background. SubRaiseCheck puts the
 * label back on top when the panel has moved above it in child order. A second class holds named
 * grid options such as row colors, spacing, padding and an item template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorroTec.Public;
using PeldaVia.Public;
using Xamarin.Forms;
namespace TorroTec.CustomControl {
	public class CustomizeXGridViewLayout {
		CustomizeXGridView dgvParent;
		public CustomizeXPanel Layout { get; set; }
		/// <summary>
		/// Returns the panel's last child, or null when there is no panel or the panel has no
		/// children.
		/// </summary>
		public View View {
			get {
				if (Layout != null && Layout.Children.Count > 0)
					return Layout.Children[Layout.Children.Count - 1];
				return null;
			}
		}
		/// <summary>
		/// Check-mark glyph for this cell. It is added to the parent grid's children, not to the
		/// panel, so it is always positioned in grid coordinates taken from the panel's X and Y.
		/// </summary>
		private CustomizeXLabel lblCheck = new CustomizeXLabel() { HorizontalOptions = LayoutOptions.Center, FontFamily = FontAwesome.FontFamily, Text = FontAwesome.FACheckCircle, TextColor = ModGenVariable.MeteorColor.Success, BackgroundColor = Color.Transparent, FontSize = 20, IsVisible = true };
		/// <summary>
		/// -1 means unassigned. SubSetSelect uses Index + 1 for row parity, so Index 0 counts as
		/// row 1, which is odd.
		/// </summary>
		public int Index { get; set; } = -1;
		public int ColumnIndex { get; set; } = -1;
		public int CurrentRowNo { get; set; } = -1;
		public Color OriginalColor { get; set; } = Color.Transparent;
		public CustomizeXGridViewLayout(CustomizeXGridView dgv, CustomizeXPanel ly) {
			ly.BaseID = "pnlGridViewCell";
			Layout = ly;
			dgvParent = dgv;
			// Captured once here. SubSetSelect derives both the darkened selection color and the
			// reset color from this value.
			OriginalColor = ly.BackgroundColor;
			Layout.PropertyChanged += Layout_PropertyChanged;
		}
		void Layout_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Only Y changes trigger a re-sync, keeping the label at the panel's X and 3 units
			// below its top.
			if (e.PropertyName == "Y") {
				// Skips the layout call when the label is hidden, detached or already in place.
				if (lblCheck.IsVisible && lblCheck.Parent != null && (lblCheck.X != Layout.X || lblCheck.Y != Layout.Y + 3)) {
					AbsoluteLayout.SetLayoutBounds(lblCheck, new Rectangle(Layout.X, Layout.Y + 3, lblCheck.Width, lblCheck.Height));
				}
			}
		}
		public void SubSetSelect(bool blnIsSelected) {
			if (dgvParent != null && dgvParent.SelectedCheck) {
				if (blnIsSelected) {
					// Placed at the panel's X and Y + 3, then raised so it draws over the cell.
					dgvParent.Children.Add(lblCheck, new Point(Layout.X, Layout.Y + 3));
					dgvParent.RaiseChild(lblCheck);
				} else if (dgvParent.Children.IndexOf(lblCheck) != -1) {
					dgvParent.Children.Remove(lblCheck);
				}
			}
			// The branches run in order: selected, then the even-row color, then the odd-row color
			// (each used only when it is not Transparent), otherwise the original color. Example:
			// Index 3 gives 4 % 2 == 0, so the even color is used.
			if (dgvParent.SelectedHighlight) {
				if (blnIsSelected) {
					// Keeps hue, saturation and alpha, and scales luminosity by 0.75; for example,
					// 0.8 becomes 0.6.
					Layout.BackgroundColor = Color.FromHsla(OriginalColor.Hue, OriginalColor.Saturation, OriginalColor.Luminosity * 0.75, OriginalColor.A);
				} else if (dgvParent.AlternateEvenRowsColor != Color.Transparent && (Index + 1) % 2 == 0) {
					Layout.BackgroundColor = dgvParent.AlternateEvenRowsColor;
				} else if (dgvParent.AlternateOddRowsColor != Color.Transparent && (Index + 1) % 2 == 1) {
					Layout.BackgroundColor = dgvParent.AlternateOddRowsColor;
				} else if (Layout.BackgroundColor != OriginalColor) {
					Layout.BackgroundColor = OriginalColor;
				}
			}
			// This flag also gates the repositioning in Layout_PropertyChanged.
			lblCheck.IsVisible = blnIsSelected;

		}
		public void SubRaiseCheck() {
			// Raises the label only when it is present and sits below the panel in child order,
			// where the panel would otherwise cover it.
			if (dgvParent != null && dgvParent.SelectedCheck && dgvParent.Children.IndexOf(lblCheck) != -1 && dgvParent.Children.IndexOf(lblCheck) < dgvParent.Children.IndexOf(Layout)) {
				dgvParent.RaiseChild(lblCheck);
			}
		}
		/// <summary>
		/// Produces text such as "&lt;panel id&gt;: [3]".
		/// </summary>
		public override string ToString() {
			return Layout.Id + ": [" + Index + "]";
		}
	}
	/// <summary>
	/// Named bundle of grid options. Alternate colors default to Transparent and padding to zero;
	/// the other values take their type defaults.
	/// </summary>
	public class CustomizeXGridViewSetting {
		public string Name { get; set; } = "";
		public Color AlternateOddRowsColor { get; set; } = Color.Transparent;
		public Color AlternateEvenRowsColor { get; set; } = Color.Transparent;
		public ModLibVariable.EnmThemeOption Theme { get; set; }
		public int MaxColumns { get; set; }
		public double RowSpacing { get; set; }
		public double ColumnSpacing { get; set; }
		public Thickness GridPadding { get; set; } = new Thickness(0, 0, 0, 0);
		public DataTemplate ItemTemplate { get; set; }
		List<CustomizeXButton> MenuButton { get; set; } = new List<CustomizeXButton>();
		public double WidthExpect { get; set; }
		public CustomizeXGridViewSetting(string varName) {
			Name = varName;
		}
	}
}
