/*
 * A slider that implements the fill and base-control interfaces, so form code can read and write
 * it generically. FillControlValue converts incoming values to double and applies them only inside
 * Minimum..Maximum; out-of-range values leave Value unchanged. The progress and thumb colors are
 * held in fields.
 */
using System;
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
namespace TorroTec.CustomControl {
	public class CustomizeXSlider : Slider, InterBaseControl, InterFillControl {
		public string BaseClass { get; set; } = "mts-slider ";
		public string OffLineDatabaseFieldName { get; set; } = "";
		public bool IsSQLiteField { get; set; } = true;
		private int intFillControlSeat;
		private int intTabIndex = -1;
		private Color clrProgressColor;
		private Color clrThumbColor;
		public string BaseID { get; set; }
		public string DatabaseFieldName { get; set; }
		public int FillControlSeat {
			get {
				return intFillControlSeat;
			}
			set {
				intFillControlSeat = value;
			}
		}
		public object FillControlValue {
			get {
				return Value;
			}
			set {
				double dblValue = Convert.ToDouble(value);
				if (dblValue >= Minimum && dblValue <= Maximum)
					Value = dblValue;
			}
		}
		public int TabIndex {
			get {
				return intTabIndex;
			}
			set {
				intTabIndex = value;
			}
		}
		public bool TabSkip { get; set; }
		public bool TabStop { get; set; }
		public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction { get; set; }
		public ModLibVariable.EnmOffLineCondition OffLineCondition { get; set; }
		public ModLibVariable.EnmThemeOption Theme { get; set; }
		public void SubClearControl() {
			// Clearing writes 0 through the same range check, so when Minimum is above 0 the value
			// stays as it is.
			FillControlValue = 0;
		}
		public void SubSelectNextControl() {
		}
		/// <summary>
		/// The explicit interface members forward to the Slider's own IsEnabled and Focus.
		/// </summary>
		bool InterFillControl.IsEnabled {
			get {
				return base.IsEnabled;
			}
			set {
				base.IsEnabled = value;
			}
		}
		public Color ProgressColor {
			get {
				return clrProgressColor;
			}
			set {
				clrProgressColor = value;
			}
		}
		public Color ThumbColor {
			get {
				return clrThumbColor;
			}
			set {
				clrThumbColor = value;
			}
		}
		bool InterFillControl.Focus() {
			return base.Focus();
		}
		public CustomizeXSlider() : base() {

		}
		public CustomizeXSlider(double min, double max, double val) : base(min, max, val) {
		}
	}
}
