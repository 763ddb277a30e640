/*
 * A frame that carries a URL passed to its constructor, plus the identification and theme members
 * of the shared base-control interface.
 */
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
namespace TorroTec.CustomControl {
	public class CustomizeXLikeView : Frame, InterBaseControl {
		PeldaVia.Public.ModLibVariable.EnmThemeOption enmTheme;
		public PeldaVia.Public.ModLibVariable.EnmThemeOption Theme {
			get { return enmTheme; }
			// Stores the value before calling SubSetTheme, so the theme is applied with the new
			// value.
			set {
				enmTheme = value;
				ModGenPub.SubSetTheme(this);
			}
		}
		public string Url { get; set; }
		public string BaseClass { get; set; }
		public string BaseID { get; set; }
		public int TabIndex { get; set; }
		public CustomizeXLikeView(string varUrl) {
			Url = varUrl;
		}
	}
}
