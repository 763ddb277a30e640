/*
 * A panel subclass that adds nothing beyond calling the base constructor.
 */
using TorroTec.Public;
using PeldaVia.Interface;
using PeldaVia.Public;
using Xamarin.Forms;
namespace TorroTec.CustomControl {
	class CustomizeXNavigationBar :CustomizeXPanel {
		public CustomizeXNavigationBar() : base() {

		}
	}
}
